/*
 * Drives one row in an event-quest list. `init` stores the quest info and resolves a quest code by
 * matching target type in the quest table. It then shows the given texture or downloads one, and
 * fills in the name, description, reward icon and starting progress. `updateInfo` later refreshes
 * progress and the reward and clear buttons from live quest state, and relies on `init` having
 * stored the quest info first. Subscribers to `callback` get a downloaded texture with its quest
 * code, and `rewardCallback` receives the quest code when `gevClicked` runs.
 */
using UnityEngine;
using System;
using System.Collections;
using Rs2.Protocol;
using System.Collections.Generic;

namespace Rs2
{
    public class EventQuestItem : MonoBehaviour
    {
        [SerializeField]
        GUIEvenQuestItem guiLinker;

        /// <summary>
        /// Raised only after a download finishes, and it is invoked directly, so it needs a
        /// subscriber by then.
        /// </summary>
        event Action<int, Texture> _callback;
        event Action<int> _rewardCallback;

        CommonEventQuestInfo _eventQuestInfo = null;
        /// <summary>
        /// Starts at 0 and is set at most once by `getQuestCode`. It stays 0 when no event quest
        /// matches, and it keys the localized name and description lookups.
        /// </summary>
        DataCode.Value _questcode;
        
        public event Action<int, Texture> callback
        {
            add { _callback += value; }
            remove { _callback -= value; }
        }
        
        public event Action<int> rewardCallback
        {
            add { _rewardCallback += value; }
            remove { _rewardCallback -= value; }
        }

        /// <summary>
        /// Reads the stored quest info, so it is only usable after `init` has received non-null
        /// info.
        /// </summary>
        public int eventQuestCode
        {
            get { return _eventQuestInfo.quest_code; }
        }

        /// <summary>
        /// A null `questinfo` leaves the item untouched. The quest code must be resolved before
        /// `setItemInfo`, because the name and description text are looked up by it.
        /// </summary>
        public void init(CommonEventQuestInfo questinfo, Texture texture)
        {
            if (questinfo == null)
                return;

            _eventQuestInfo = questinfo;
            getQuestCode();
            setTexture(texture);
            setItemInfo();
        }

        public void updateInfo(EventQuestInfo questinfo)
        {
            // For target type 202, progress and buttons are not refreshed until the quest is
            // cleared; every other type refreshes on each call.
            if (questinfo.target_type == 202 && !questinfo.iscleared)
                return;

            setProgressbarLable(questinfo.currentCount, _eventQuestInfo.target_value);
            setButtonState(questinfo);
        }

        /// <summary>
        /// Coroutine started by `setTexture` when no texture was supplied. An empty URL ends it
        /// without raising `callback`; otherwise the downloaded texture is shown and handed to
        /// subscribers with the quest code.
        /// </summary>
        IEnumerator getQuestImage()
        {
            string url = _eventQuestInfo.url;
            if (string.IsNullOrEmpty(url))
                yield break;

            WWW www = new WWW(url);
            yield return www;

            guiLinker.image.mainTexture = www.textureNonReadable;
            _callback(_eventQuestInfo.quest_code, www.textureNonReadable);
        }

        void getQuestCode()
        {
            // Once a code is resolved, later `init` calls with different info keep the first code.
            if (_questcode != 0)
                return;

            List<QuestTemplate> quests = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getEventQuest();
            // The first event quest whose `targetType` matches wins; later matches are ignored.
            for (int i = 0; i < quests.Count; i++)
            {
                if (quests[i].targetType == _eventQuestInfo.target_type)
                {
                    _questcode = quests[i].questCode;
                    return;
                }
            }
        }

        void setTexture( Texture texture)
        {
            if (texture != null)
                guiLinker.image.mainTexture = texture;
            else
                StartCoroutine(getQuestImage());
        }

        void setItemInfo()
        {
            if (_eventQuestInfo == null)
                return;

            guiLinker.name.text = L10n.getDataCodeName(_questcode);
            setEventTypeName(_eventQuestInfo.target_type);
            setRewardItem(_eventQuestInfo.itemCode, _eventQuestInfo.itemCount);

            // Supporter quests show the supporter's current level from the account as progress;
            // every other type starts at 0 of the target.
            EventQuestType questType = (EventQuestType)_eventQuestInfo.target_type;
            if (questType != EventQuestType.Supporter)
            {
                setProgressbarLable(0, _eventQuestInfo.target_value);
                return;
            }

            int level = 0;
            Supporter supporter = Singleton<Account>.instance.findNpcByGroupCode(_eventQuestInfo.condition_value1);
            if (supporter != null && supporter.currentLevel != 0)
                level = supporter.currentLevel;

            setProgressbarLable(level, _eventQuestInfo.target_value);
            // Shows the reward button once the level meets the target, e.g. target 10 and level 12
            // shows it, level 9 hides it.
            guiLinker.rewardButton.SetActive(_eventQuestInfo.target_value <= level);
        }

        void setRewardItem( int itemCode, int amount)
        {
            UIAtlas atlas = ContentHelper.Item.getAtlas((DataCode.Value)itemCode);
            string iconName = ContentHelper.Item.getIconName((DataCode.Value)itemCode);
            guiLinker.rewardIcon.atlas = atlas;
            guiLinker.rewardIcon.spriteName = iconName;

            // An amount of 1 or less leaves the amount label as it was.
            if (amount > 1)
                guiLinker.rewardAmount.text = amount.ToString();
        }

        /// <summary>
        /// Progress is current divided by target, e.g. 3 and 10 gives label "3/10" and bar 0.3. A
        /// current value of 0 skips the division, so the bar reads 0.
        /// </summary>
        void setProgressbarLable(int curValue, int targetValue)
        {
            float progress = 0f;
            if (curValue != 0)
                progress = (float)curValue / (float)targetValue;

            guiLinker.progressbarLabel.text = string.Format("{0}/{1}", curValue, targetValue);
            guiLinker.progressbar.value = progress;
        }

        void setButtonState( EventQuestInfo questinfo)
        {
            // A cleared quest hides the reward button and shows the clear button; otherwise the
            // reward button follows `isReward`.
            if (questinfo.iscleared)
                guiLinker.rewardButton.SetActive(false);
            else
                guiLinker.rewardButton.SetActive(questinfo.isReward);

            guiLinker.celarButton.SetActive(questinfo.iscleared);
        }

        void setEventTypeName( int eventType)
        {
            EventQuestType questType = (EventQuestType)eventType;
            switch (questType)
            {
                case EventQuestType.Stage:
                    setStageType();
                    break;
                case EventQuestType.Supporter:
                    setSupporterType();
                    break;
                default:
                    setDefaultType();
                    break;
            }
        }

        void setStageType()
        {
            string nationName = ContentHelper.WorldMap.getNationName((StageNation)(byte)_eventQuestInfo.condition_value1);
            // Five stages per nation, e.g. nation value 2 and stage value 3 gives (2-1)*5+3 = 8.
            // The description format takes nation name, stage number, level text and target as {0}
            // to {3}.
            int stageNumber = (_eventQuestInfo.condition_value1 - 1) * 5 + _eventQuestInfo.condition_value2;
            int level = _eventQuestInfo.condition_value3;
            int targetValue = _eventQuestInfo.target_value;

            guiLinker.type.text = string.Format(L10n.getDataCodeDesc(_questcode), nationName, stageNumber, getLevelText(level), targetValue);
        }

        void setSupporterType()
        {
            DataCode.Value npcCode = NpcCode.getDataCode(_eventQuestInfo.condition_value1, 25);
            string npcName = L10n.getDataCodeName(npcCode);
            int targetValue = _eventQuestInfo.target_value;

            // The description format takes the NPC name as {0} and the target as {1}.
            guiLinker.type.text = string.Format(L10n.getDataCodeDesc(_questcode), npcName, targetValue);
        }

        void setDefaultType()
        {
            int targetValue = _eventQuestInfo.target_value;
            // The description format takes only the target as {0}.
            guiLinker.type.text = string.Format(L10n.getDataCodeDesc(_questcode), targetValue);
        }

        /// <summary>
        /// Levels outside 1 to 3 yield an empty string, so the description shows nothing in that
        /// slot.
        /// </summary>
        string getLevelText( int level)
        {
            switch (level)
            {
                case 1:
                    return L10n.getText("txt_ui_complexity_normal");
                case 2:
                    return L10n.getText("txt_ui_complexity_hard");
                case 3:
                    return L10n.getText("txt_ui_complexity_very_hard");
                default:
                    return string.Empty;
            }
        }

        public void gevClicked()
        {
            // Invoked directly, so a `rewardCallback` subscriber must exist, and `init` must have
            // run with non-null info.
            _rewardCallback(_eventQuestInfo.quest_code);
        }
    } // class EventQuestItem
} // namespace Rs2
