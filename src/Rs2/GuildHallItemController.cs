/*
 * Builds, refreshes and removes the guild hall's placed objects from the guild object info held on
 * the account. createGuillHallItems first fetches campfire data from the session, then createItems
 * sets up each item's menu icon and spawns a model for every item above level 0. After each
 * rebuild a copy of each item's id and level is kept, so the next rebuild can compare against it
 * and decide whether to reuse, replace or reload. Popups are opened through GUIObject.activate
 * into cached fields. A level-up plays an effect and then rebuilds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
// 길드 홀에 배치될 아이템들 제어

namespace Rs2 {

    public class GuildHallItemController : MonoBehaviour {

        /// <summary>
        /// Spawn settings per item type, set in the inspector. Lookups take the first entry whose
        /// itemType matches, so a duplicate type after it is never used.
        /// </summary>
        [SerializeField] private GuildItemGenInfo[] _itemGenInfo;
        [SerializeField] private GameObject         menuHeadMessagePrefab;
        public GuildBonFire                         guildBonFire     { get; private set; }
        private Account                             _account;

        /// <summary>
        /// Copy of each item's objectId and lv from the last rebuild. It is null until the first
        /// rebuild, and createItems and createGuildItem treat null as "spawn everything fresh".
        /// </summary>
        private Dictionary<GuildHallItemType, Protocol.GuildObjectInfo> _guildItemInfoMap;


        /// <summary>
        /// Popup objects kept between calls and passed by ref to GUIObject.activate;
        /// refreshGuildHallLevelUpPopup reads the level-up one directly.
        /// </summary>
        private GameObject                          _guildHallITemDevelopmentListObject;
        private GameObject                          _employGuildHallManagerPopupObject;
        private GameObject                          _guildHallDetailInfoPopupObject;
        private GameObject                          _guildHallItemInfoPopupObject;
        private GameObject                          _guildHallLevelUpPopupObject;


        private void Awake() {
            _account = Singleton<Account>.instance;
        }

        /// <summary>
        /// Does nothing outside a square scene. Otherwise it builds items only after the campfire
        /// request succeeds, so the campfire info the bonfire reads is up to date.
        /// </summary>
        public void createGuillHallItems() {

            if(!MonoSingleton<SquareManager>.hasInstance()) {
                return;
            }

            reqMakeGuildCampFire(() => createItems());
        }

        /// <summary>
        /// Returns without effect when the guild, its info or its campfire info is missing.
        /// Otherwise it hands the campfire data to the GuildBonFire component on the bonfire's
        /// spawned object.
        /// </summary>
        public void makeCampfire() {

            if(_account.guild == null || _account.guild.guildInfo == null){
                return;
            }

            Protocol.GuildCampfireInfo guildCampfireInfo = _account.guild.guildInfo.campfireInfo;
            if(guildCampfireInfo == null) {
                return;
            }

            GuildItemGenInfo genInfo = getGenInfo(GuildHallItemType.BonFire);

            guildBonFire = genInfo.itemObject.GetComponent<GuildBonFire>();
            guildBonFire.makeFire(guildCampfireInfo, genInfo.guildHallItem);
        }

        public void openGuildHallItemDevelopmentListPopup() {
            var itemDevelopmentListObject = GUIObject.activate<GuildHallItemDevelopmentList>(ref _guildHallITemDevelopmentListObject, "GuildhallItemDevelopmentListPopup", DialogLobby.instance.transform);
            itemDevelopmentListObject.openList(_account.guild.guildInfo.guildObjectInfo, this);
        }

        public void openEmployGuildHallManagerPopup(Protocol.GuildObjectInfo info) {
            var employGuildHallManagerPopup = GUIObject.activate<EmployGuildHallManagerPopup>(ref _employGuildHallManagerPopupObject, "EmployGuildHallManagerPopup", DialogLobby.instance.transform);
            employGuildHallManagerPopup.openEmployManagerPopup(this, info);
        }

        public void openGuildHallDetailInfoPopup(GuildHallItemType itemType) {
            var guildHallDetailInfo = GUIObject.activate<GuildHallDetailInfoPopup>(ref _guildHallDetailInfoPopupObject, "GuildHallDetailInfoPopup", DialogLobby.instance.transform);
            guildHallDetailInfo.openDetailInfoPopup(itemType);
        }

        public void openGuildHallItemInfoPopup(Protocol.GuildObjectInfo info) {
            var guildItemInfo = GUIObject.activate<GuildHallItemInfoPopup>(ref _guildHallItemInfoPopupObject, "GuildHallItemInfoPopup", DialogLobby.instance.transform);
            guildItemInfo.setController(this);
            guildItemInfo.openGuildHallItemInfo(info);
        }

        public void openGuildHallLevelUpPopup(Protocol.GuildObjectInfo info) {
            var guildItemLevelUp = GUIObject.activate<GuildHallItemLevelUpPopup>(ref _guildHallLevelUpPopupObject, "GuildHallItemLevelUpPopup", DialogLobby.instance.transform);
            guildItemLevelUp.setController(this);
            guildItemLevelUp.openLevelUpPopup(info);            
        }

        /// <summary>
        /// Returns null when no spawn entry exists for the info's item type.
        /// </summary>
        public GuildHallItem getGuildHallItem(Protocol.GuildObjectInfo info) {
            var genInfo = getGenInfo(info);
            if(genInfo == null) {
                return null;
            }

            return genInfo.guildHallItem;
        }

        /// <summary>
        /// Leaves the scene unchanged when the table has no template for the item's current level.
        /// Otherwise it plays the effect at the item's spawn point and then runs a full createItems
        /// rebuild.
        /// </summary>
        public void levelUpGuildItem(Protocol.GuildObjectInfo info) {

            DataCode.Value code = GuildHallCode.makeCode(info.itemType, info.lv, 0);
            GuildHallTemplate template = GuildHallTable.instance.getTemplate(code);
            if(template == null) {
                return;
            }

            StartCoroutine(playLevelUpEffect(getGenInfo(info).generatePos, () => createItems()));
        }

        public void refershGuildHallItemHeadMessage(Protocol.GuildObjectInfo info) {

            GuildItemGenInfo genInfo = getGenInfo(info);
            if(genInfo == null) {
                return;
            }
            
            genInfo.guildHallItem.refreshHeadMessage();
        }

        /// <summary>
        /// Updates the level-up popup only while it exists and is active in the hierarchy, by
        /// calling openLevelUpPopup again with the new info.
        /// </summary>
        public void refreshGuildHallLevelUpPopup(Protocol.GuildObjectInfo info) {

            if(_guildHallLevelUpPopupObject == null || !_guildHallLevelUpPopupObject.activeInHierarchy) {
                return;
            }

            GuildHallItemLevelUpPopup popup = _guildHallLevelUpPopupObject.GetComponent<GuildHallItemLevelUpPopup>();
            popup.openLevelUpPopup(info);
        }

        public void refreshAllItems() {
            createItems();
            makeCampfire();
        }

        /// <summary>
        /// Clears the account's lobby type before switching to the Lobby scene.
        /// </summary>
        public void exitGuildHall() {
            _account.setLobbyType(false);
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Lobby, SceneSubType.None, null, true);
        }

        /// <summary>
        /// Returns true only when the level is above 1, both levels have templates, the item types
        /// match, and the two templates name different assets. For example, going from level 2 to
        /// level 3 gives true only if those two templates use different asset names. Level 1 or
        /// lower always gives false.
        /// </summary>
        private bool isAssetNeedToChange(Protocol.GuildObjectInfo info, Protocol.GuildObjectInfo prevInfo) {

            if(info.lv <= 1) {
                return false;
            }

            DataCode.Value code = GuildHallCode.makeCode(info.itemType, info.lv, 0);
            GuildHallTemplate template = GuildHallTable.instance.getTemplate(code);
            if(template == null) {
                return false;
            }

            if(info.itemType != prevInfo.itemType){
                return false;
            }

            DataCode.Value prevCode = GuildHallCode.makeCode(prevInfo.itemType, prevInfo.lv, 0);
            GuildHallTemplate prevTemplate = GuildHallTable.instance.getTemplate(prevCode);
            if(prevTemplate == null){
                return false;
            }

            return template.assetName != prevTemplate.assetName; 
        }

        /// <summary>
        /// Without guild data, it leaves the guild hall instead of building.
        /// </summary>
        private void createItems() {
            
            if(_account.guild == null || _account.guild.guildInfo == null) {
                exitGuildHall();
                return;
            }

            Dictionary<GuildHallItemType, Protocol.GuildObjectInfo> guildObjectInfo = _account.guild.guildInfo.guildObjectInfo;
            // The dictionary must hold a GuildHall entry, because the indexer throws otherwise.
            Protocol.GuildObjectInfo guildHall = guildObjectInfo[GuildHallItemType.GuildHall];
            // While the hall itself is level 0, only the hall's menu icon is set up and no models
            // spawn. The snapshot is still updated.
            if(guildHall.lv == 0) {
                createGuildMenuIcon(guildHall);
                updateGuildItemInfo(guildObjectInfo);
                return;
            }

            // When the hall's model asset changes, the whole GuildHall scene is reloaded instead
            // of swapping objects. No snapshot is taken, so the reloaded controller starts fresh.
            if(_guildItemInfoMap != null && isAssetNeedToChange(guildHall, _guildItemInfoMap[GuildHallItemType.GuildHall])) {
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.GuildHall, SceneSubType.None, null, true);
                return;
            }

            // Every item gets its menu icon, even at level 0, but only items with level 1 or
            // higher get a model.
            foreach(var pair in guildObjectInfo) {
                Protocol.GuildObjectInfo info = pair.Value;
                createGuildMenuIcon(info);
                if(info.lv == 0) {
                    continue;
                }
                createGuildItem(info);
            }

            // This runs after spawning, so createGuildItem compared against the previous rebuild's
            // values.
            updateGuildItemInfo(guildObjectInfo);
        }

        private void updateGuildItemInfo(Dictionary<GuildHallItemType, Protocol.GuildObjectInfo> guildItemInfo) {
            if(_guildItemInfoMap == null) {
                _guildItemInfoMap = new Dictionary<GuildHallItemType, Protocol.GuildObjectInfo>(new GuildHallItemTypeComparer());
            }

            foreach(var pair in guildItemInfo) {
                // Only objectId and lv are copied into a new object, so later changes to the
                // account's info do not reach the snapshot.
                Protocol.GuildObjectInfo info = new Protocol.GuildObjectInfo();
                info.objectId = pair.Value.objectId;
                info.lv = pair.Value.lv;
                if(!_guildItemInfoMap.ContainsKey(pair.Key)){
                    _guildItemInfoMap.Add(pair.Key, info);
                }
                else {
                    _guildItemInfoMap[pair.Key] = info;
                }
            }
        }

        private GuildItemGenInfo getGenInfo(Protocol.GuildObjectInfo info) {
            int i = 0;
            int length = _itemGenInfo.Length;
            while(i < length) {
                if(_itemGenInfo[i].itemType != info.itemType) {
                    i++;
                    continue;
                }
                return _itemGenInfo[i];
            }
            return null;
        }

        private GuildItemGenInfo getGenInfo(GuildHallItemType itemType) {
            int i = 0;
            int length = _itemGenInfo.Length;
            while(i < length) {
                if(_itemGenInfo[i].itemType != itemType) {
                    i++;
                    continue;
                }
                return _itemGenInfo[i];
            }
            return null;
        }

        /// <summary>
        /// Sets up the item's trigger area, head message and controller link. Item types without a
        /// spawn entry are skipped.
        /// </summary>
        private void createGuildMenuIcon(Protocol.GuildObjectInfo info) {
            GuildItemGenInfo genInfo = getGenInfo(info);
            if(genInfo == null) {
                return;
            }

            genInfo.guildHallItem.initialize(genInfo.areaTrigger, menuHeadMessagePrefab, info, genInfo.offset);
            genInfo.guildHallItem.setController(this);
        }

        /// <summary>
        /// Items without a spawn entry or a level template are skipped.
        /// </summary>
        private void createGuildItem(Protocol.GuildObjectInfo info) {

            GuildItemGenInfo genInfo = getGenInfo(info);
            if(genInfo == null) {
                return;
            }

            DataCode.Value code = GuildHallCode.makeCode(info.itemType, info.lv, 0);
            GuildHallTemplate template = GuildHallTable.instance.getTemplate(code);
            if(template == null) {
                return;
            }

            // A new model is spawned on the first rebuild, when no object exists yet, or when the
            // asset changes. Otherwise the existing object is reused.
            if(null == genInfo.itemObject || _guildItemInfoMap == null || isAssetNeedToChange(info, _guildItemInfoMap[info.itemType])) {
                // On the first rebuild the map is null, so any object already placed in the scene
                // is replaced by reference without being destroyed.
                if(null != genInfo.itemObject && _guildItemInfoMap != null) {
                    UnityEngine.Object.Destroy(genInfo.itemObject);
                }

                // The hall uses a fixed manager model turned 180 degrees around Y instead of its
                // template asset. It returns early, so the flag and bonfire steps below never run
                // for it.
                if(info.itemType == GuildHallItemType.GuildHall) {
                    genInfo.itemObject = instantiateObject(PropertyTable.assetGuildhallManagerModel, genInfo.generatePos);
                    genInfo.itemObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
                    return;
                }

                genInfo.itemObject = instantiateObject(template.assetName, genInfo.generatePos);
            }

            // These steps also run on reused objects, so the flag emblem and the campfire are
            // refreshed on every rebuild.
            if(info.itemType == GuildHallItemType.Flag) {
                GuildFlag flag = genInfo.itemObject.GetComponent<GuildFlag>();
                string guildEmblem = _account.guild.guildInfo.guildEmblem;
                flag.setTexture(guildEmblem);
            }
            else if(info.itemType == GuildHallItemType.BonFire) {
                makeCampfire();
            }
        }

        private GameObject instantiateObject(string assetName, Transform spawnPoint) {
            GameObject original = MonoSingleton<ResourceManager>.instance.loadSquareNpcPrefab(assetName);
            GameObject npcObject = Unity.instantiate(original, spawnPoint);
            return npcObject;
        }

        private void reqMakeGuildCampFire(Action callback) {
            // The response can arrive after the scene has changed, so it is dropped unless a guild
            // hall square is still active.
            MonoSingleton<SessionManager>.instance.getCampfire(_account.id, _account.guild.guildId, (requestResultCode, value, retryCallback) => {
                if(!MonoSingleton<SquareManager>.hasInstance() || !MonoSingleton<SquareManager>.instance.isGuildHall) {
                    return;
                }

                if(!SessionManager.isOK(requestResultCode)) {
                    // On failure the callback is not run; requestErrorAction gets the retry
                    // callback instead.
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    return;
                }

                // A null value keeps the previous campfire info, but the callback still runs.
                if(value != null) {
                    _account.guild.guildInfo.setCampfireInfo(value);
                }

                callback?.Invoke();
            });
        }

        /// <summary>
        /// Particle at the spawn point, then after 0.78 s a one-shot 3D sound, then after 0.5 s
        /// more the callback, about 1.28 s in total.
        /// </summary>
        private IEnumerator playLevelUpEffect(Transform spawnPoint, Action callback) {
            // When the main camera exists but is disabled, it stops at once and the callback never
            // runs, so no rebuild happens.
            if(MonoSingleton<MainPlayCamera>.hasInstance() && !MonoSingleton<MainPlayCamera>.instance.mainCamera.enabled) {
                yield break;
            }

            ObjectPool pool = ObjectPoolManager.getParticlePool("fx_e_guilditem_lvup");
            Particle particle = pool.acquire<Particle>();
            particle.setPosition(spawnPoint.position);
            particle.play();
            yield return new WaitForSeconds(.78f);

            MonoSingleton<AudioManager>.instance.playSound3DAtTransformAndForget("UI_Success_001", spawnPoint);
            yield return new WaitForSeconds(.5f);
            callback?.Invoke();
        }
    }
}
