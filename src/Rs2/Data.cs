/*
 * Keeps per-account, per-avatar on/off flags for automatic skill use and automatic movement, with
 * one flag per AutoValueType, and persists them through Settings as a JSON string. Reads and
 * writes both go through ensureLoaded, which reads the stored string the first time it runs while
 * the game is online. Before that point, values saved offline live only in memory. On that first
 * online load they are merged over the stored data. Every save rewrites the whole list for that
 * AutoType, but only while online. Skill and move flags use separate maps, separate loaded flags
 * and separate Settings entries.
 */
using SimpleJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class AutoValues
    {
        /// <summary>
        /// JSON property names shared by saveAutoList and loadAutoList; renaming one makes entries
        /// stored under the old name be skipped on load.
        /// </summary>
        private static string ACCOUNT_ID = "accountID";
        private static string ACCOUNT_DATA = "accountData";
        private static string AVATAR_ID = "avatarID";
        private static string AVATAR_DATA = "avatarData";

        /// <summary>
        /// Account id to avatar id to flag per AutoValueType. Stays null until a load finds data or
        /// a save creates it.
        /// </summary>
        private Dictionary<ulong /*account id*/,
            Dictionary<ulong /*avatar id*/,
            Dictionary<AutoValueType /*type*/, bool /*value*/>>> autoSkillList;
        private Dictionary<ulong /*account id*/,
            Dictionary<ulong /*avatar id*/,
            Dictionary<AutoValueType /*type*/, bool /*value*/>>> autoMoveList;
        /// <summary>
        /// Set once ensureLoaded has run while online; after that the stored string is never read
        /// again for that AutoType.
        /// </summary>
        private bool autoSkillLoaded;
        private bool autoMoveLoaded;

        public AutoValues()
        {
        }
           /// <summary>
           /// Several stage types, and any stage not listed here, fall through to Boundary, so
           /// those share one stored flag. For example, MultiPlayFriendly and Tutorial read and
           /// write the same entry.
           /// </summary>
           public static AutoValueType getAutoValueType(StageType.Value stageType)
        {
            if (stageType == StageType.Value.Mission)
            {
                return AutoValueType.Scenario;
            }
            if (stageType == StageType.Value.Raid)
            {
                return AutoValueType.Raid;
            }
            if (stageType == StageType.Value.Dual)
            {
                return AutoValueType.PvP;
            }
            if (stageType == StageType.Value.MultiPlayFriendly)
            {
                return AutoValueType.Boundary;
            }
            if (stageType == StageType.Value.MultiPlayRaid)
            {
                return AutoValueType.Boundary;
            }
            if (stageType == StageType.Value.DailyDungeon)
            {
                return AutoValueType.DailyDungeon;
            }
            if (stageType == StageType.Value.MultiPlayDual)
            {
                return AutoValueType.PvP;
            }
            if (stageType == StageType.Value.GuildTotalWar)
            {
                return AutoValueType.GuildTotalWar;
            }
            if (stageType == StageType.Value.JobExperience)
            {
                return AutoValueType.Boundary;
            }
            if (stageType == StageType.Value.Tower)
            {
                return AutoValueType.Tower;
            }
            if (stageType == StageType.Value.Tutorial)
            {
                return AutoValueType.Boundary;
            }
            if (stageType == StageType.Value.EventDungeon)
            {
                return AutoValueType.EventDungeon;
            }
            if (stageType == StageType.Value.ExpeditionBattle)
            {
                // The split depends on GameManager's state when this is called, so the same
                // expedition stage type can map to HiddenStage or Expedition.
                if (MonoSingleton<GameManager>.instance.isHiddenStage)
                {
                    return AutoValueType.HiddenStage;
                }
                return AutoValueType.Expedition;
            }
            return AutoValueType.Boundary;
        }

        /// <summary>
        /// Public wrappers that fix the AutoType; every read and write acts on whichever account
        /// and avatar is active at call time.
        /// </summary>
        public bool isUseAutoSkill(AutoValueType valueType)
        {
            return this.isUseAuto(AutoType.Skill, valueType);
        }

        public void saveAutoSkill(AutoValueType valueType, bool value)
        {
            this.saveAutoValue(AutoType.Skill, valueType, value);
        }

        public bool isUseAutoMove(AutoValueType valueType)
        {
            return this.isUseAuto(AutoType.Move, valueType);
        }

        public void saveAutoMove(AutoValueType valueType, bool value)
        {
            this.saveAutoValue(AutoType.Move, valueType, value);
        }

        /// <summary>
        /// A missing list, account, avatar or type entry all give false, so automatic mode defaults
        /// to off until it is saved as true.
        /// </summary>
        private bool isUseAuto(AutoType autoType, AutoValueType valueType)
        {
            var templist = getAutoList(autoType);
            if (templist == null)
                return false;

            Account activeAccount = Singleton<Account>.instance;

            ulong accountID = activeAccount.id;
            ulong avatarID;

            avatarID = activeAccount.activeAvatar.avatarId;
            if (!templist.ContainsKey(accountID))
                return false;

            if (!templist[accountID].ContainsKey(avatarID))
                return false;

            if (!templist[accountID][avatarID].ContainsKey(valueType))
                return false;

            return templist[accountID][avatarID][valueType];
        }

        /// <summary>
        /// Each call may trigger the lazy load, so a read can end up replacing the in-memory list.
        /// </summary>
        private Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>> getAutoList(AutoType autoType)
        {
            if (autoType == AutoType.Skill)
            {
                ensureLoaded(autoType);

                return autoSkillList;
            }
            else if (autoType == AutoType.Move)
            {
                ensureLoaded(autoType);

                return autoMoveList;
            }

            return null;
        }

        /// <summary>
        /// Runs at most once per AutoType, and only online. Values saved offline are set aside, the
        /// stored data is loaded into a fresh list, and then the set-aside values are written over
        /// it. Example: offline, Raid=true was saved for account 1, avatar 5. The stored data has
        /// Raid=false and Tower=true. After the merge, that avatar holds Raid=true and Tower=true.
        /// </summary>
        private void ensureLoaded(AutoType autoType)
        {
            bool loaded = autoType == AutoType.Skill ? autoSkillLoaded : autoMoveLoaded;
            if (loaded || !MonoSingleton<GameManager>.instance.isOnline)
                return;

            Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>> pending;
            if (autoType == AutoType.Skill)
            {
                // The flag is set before loading, so an exception or empty result still counts as
                // loaded and no second read happens. The list is nulled so loadAutoList, which
                // only Adds, starts from empty and does not hit duplicate keys.
                autoSkillLoaded = true;
                pending = autoSkillList;
                autoSkillList = null;
            }
            else
            {
                autoMoveLoaded = true;
                pending = autoMoveList;
                autoMoveList = null;
            }

            loadAutoList(autoType);
            if (pending == null)
                return;

            Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>> target = autoType == AutoType.Skill ? autoSkillList : autoMoveList;
            // Nothing was stored, so the offline values become the whole list.
            if (target == null)
            {
                if (autoType == AutoType.Skill)
                    autoSkillList = pending;
                else
                    autoMoveList = pending;
                return;
            }

            foreach (var accountData in pending)
            {
                if (!target.ContainsKey(accountData.Key))
                    target.Add(accountData.Key, new Dictionary<ulong, Dictionary<AutoValueType, bool>>());
                foreach (var avatarData in accountData.Value)
                {
                    if (!target[accountData.Key].ContainsKey(avatarData.Key))
                        target[accountData.Key].Add(avatarData.Key, new Dictionary<AutoValueType, bool>(new AutoValueTypeComparer()));
                    foreach (var volume in avatarData.Value)
                        target[accountData.Key][avatarData.Key][volume.Key] = volume.Value;
                }
            }
        }

        /// <summary>
        /// Loads first so the new value lands in the merged list rather than one that a later load
        /// would overwrite. Missing nesting levels are created on demand.
        /// </summary>
        private void saveAutoValue(AutoType autoType, AutoValueType valueType, bool value)
        {
            Account activeAccount = Singleton<Account>.instance;

            ulong accountID = activeAccount.id;
            ulong avatarID;

            avatarID = activeAccount.activeAvatar.avatarId;

            Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>> targetList;


            ensureLoaded(autoType);
            if (autoType == AutoType.Skill && autoSkillList == null)
                autoSkillList = new Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>>();
            if (autoType == AutoType.Move && autoMoveList == null)
                autoMoveList = new Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>>();

            if (autoType == AutoType.Skill)
                targetList = autoSkillList;
            else if (autoType == AutoType.Move)
                targetList = autoMoveList;
            else
                targetList = null;

            if (!targetList.ContainsKey(accountID))
                targetList.Add(accountID, new Dictionary<ulong, Dictionary<AutoValueType, bool>>());

            if (!targetList[accountID].ContainsKey(avatarID))
                targetList[accountID].Add(avatarID, new Dictionary<AutoValueType, bool>(new AutoValueTypeComparer()));

            targetList[accountID][avatarID][valueType] = value;
            // The whole list for this AutoType is serialized after each change; offline, the value
            // stays only in memory until a later online save.
            saveAutoList(autoType);
        }

        private void saveAutoList(AutoType autoType)
        {
            if (!MonoSingleton<GameManager>.instance.isOnline)
                return;

            Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>> saveList;

            JsonArray saveJsonArray = new JsonArray();
            JsonObject avatarObj;

            if (autoType == AutoType.Skill)
                saveList = autoSkillList;
            else if (autoType == AutoType.Move)
                saveList = autoMoveList;
            else
                saveList = null;

            // An empty list writes nothing, so the previously stored string is left as it was.
            if (saveList.Count <= 0)
                return;

            // Output shape: an array of objects each holding accountID and accountData.
            // accountData is an array of objects holding avatarID and avatarData, which maps enum
            // names to bools.
            foreach(var accountData in saveList)
            {
                JsonObject saveAccountObject = new JsonObject();
                saveAccountObject.Add(ACCOUNT_ID, accountData.Key);

                JsonArray saveAvatarArray = new JsonArray();
                foreach (var avatarData in accountData.Value)
                {
                    avatarObj = new JsonObject();
                    avatarObj.Add(AVATAR_ID, avatarData.Key);

                    JsonObject saveAvatarData = new JsonObject();
                    foreach(var volume in avatarData.Value)
                    {
                        // Keys are the enum member names, which loadAutoList looks up by name
                        // again; renaming a member orphans its stored value.
                        saveAvatarData.Add(volume.Key.ToString(), volume.Value);
                        
                    }
                    avatarObj.Add(AVATAR_DATA, saveAvatarData);
                    saveAvatarArray.Add(avatarObj);
                }
                saveAccountObject.Add(ACCOUNT_DATA, saveAvatarArray);

                saveJsonArray.Add(saveAccountObject);
            }

            String saveString = saveJsonArray.ToString();
            if (autoType == AutoType.Skill)
                Settings.setAutoSkills(saveString);
            else if (autoType == AutoType.Move)
                Settings.setAutoMoves(saveString);

        }

        /// <summary>
        /// Rebuilds the list from the stored JSON. Entries missing a key or of the wrong shape are
        /// skipped one by one. Avatars with no readable flags, and accounts with no readable
        /// avatars, are left out entirely.
        /// </summary>
        private void loadAutoList(AutoType autoType)
        {
            // When offline nothing is loaded, so the list stays null. getAutoList will try to load
            // again on later calls until one of them runs online.
            if (!MonoSingleton<GameManager>.instance.isOnline)
                return;

            String saveString = null;
            if (autoType == AutoType.Skill)
                saveString = Settings.getAutoSkills();
            else if (autoType == AutoType.Move)
                saveString = Settings.getAutoMoves();

            if (string.IsNullOrEmpty(saveString))
                return;

            JsonArray jsonArray;
            try
            {
                jsonArray = SimpleJson.SimpleJson.DeserializeObject(saveString) as JsonArray;

                if (jsonArray == null)
                    return;

                for (int i = 0; i < jsonArray.Count; i++)
                {
                    // Each element is turned back into text and parsed again to get a JsonObject.
                    JsonObject savedAccountData = SimpleJson.SimpleJson.DeserializeObject(jsonArray[i].ToString()) as JsonObject;
                    if (savedAccountData == null)
                        continue;

                    object accountID, arrayData;
                    if (!savedAccountData.TryGetValue(ACCOUNT_ID, out accountID))
                        continue;
                    if (!savedAccountData.TryGetValue(ACCOUNT_DATA, out arrayData))
                        continue;

                    JsonArray avatarArray = arrayData as JsonArray;
                    if (avatarArray == null)
                        continue;

                    Dictionary<ulong, Dictionary<AutoValueType, bool>> avatarDictionary = new Dictionary<ulong, Dictionary<AutoValueType, bool>>();
                    for (int k = 0; k < avatarArray.Count; k++)
                    {
                        JsonObject avatarObject = SimpleJson.SimpleJson.DeserializeObject(avatarArray[k].ToString()) as JsonObject;
                        if (avatarObject == null)
                            continue;
                        object avatarDataID, avatarData;
                        if (!avatarObject.TryGetValue(AVATAR_ID, out avatarDataID))
                            continue;
                        if (!avatarObject.TryGetValue(AVATAR_DATA, out avatarData))
                            continue;

                        Dictionary<AutoValueType, bool> volumeData = new Dictionary<AutoValueType, bool>(new AutoValueTypeComparer());
                        JsonObject volumeObject = SimpleJson.SimpleJson.DeserializeObject(avatarData.ToString()) as JsonObject;
                        if (volumeObject == null)
                            continue;

                        // Only AutoValueType values 0 through 9 are looked up, each by its enum
                        // name; stored keys for any other value are ignored.
                        for (int j = 0; j < 10; j++)
                        {
                            AutoValueType valueType = (AutoValueType)j;
                            object saveValue;
                            if (!volumeObject.TryGetValue(valueType.ToString(), out saveValue))
                                continue;
                            // Convert.ToBoolean or Convert.ToUInt64 throwing on an unexpected
                            // stored value jumps to the catch below.
                            volumeData.Add((AutoValueType)j, Convert.ToBoolean(saveValue));
                        }
                        if (volumeData.Count <= 0)
                            continue;

                        avatarDictionary.Add(Convert.ToUInt64(avatarDataID), volumeData);
                    }

                    if (avatarDictionary.Count <= 0)
                        continue;

                    if (autoType == AutoType.Skill)
                    {
                        if (autoSkillList == null)
                            autoSkillList = new Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>>();
                        // Add throws if the same account id appears twice in the stored array,
                        // which also ends in the catch.
                        autoSkillList.Add(Convert.ToUInt64(accountID), avatarDictionary);
                    }
                    else if (autoType == AutoType.Move)
                    {
                        if (autoMoveList == null)
                            autoMoveList = new Dictionary<ulong, Dictionary<ulong, Dictionary<AutoValueType, bool>>>();
                        autoMoveList.Add(Convert.ToUInt64(accountID), avatarDictionary);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure clears the stored string, so a later saveAutoList rewrites it from
                // memory. Accounts added before the failure stay in the in-memory list.
                if (autoType == AutoType.Skill)
                    Settings.setAutoSkills(string.Empty);
                else if (autoType == AutoType.Move)
                    Settings.setAutoMoves(string.Empty);
            }
        }
    }

    /// <summary>
    /// Equality and hashing for the inner dictionaries: enum == for equality and the enum's own
    /// hash code.
    /// </summary>
    public class AutoValueTypeComparer : IEqualityComparer<AutoValueType>
    {
        public bool Equals(AutoValueType x, AutoValueType y)
        {
            return (x == y);
        }

        public int GetHashCode(AutoValueType obj)
        {
            return obj.GetHashCode();
        }
    }
}
