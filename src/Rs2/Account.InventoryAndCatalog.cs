/*
 * Keeps the account's inventory, costumes, prefix scrolls, daily dungeon data, relationships,
 * catalogs, stage-clear progress and in-game pets in step with the server, and answers questions
 * about them. Each request method calls SessionManager with a lambda that first passes the result
 * code to RequestResult.checkResultOrigin. On failure the lambda returns without running the
 * caller's callback; on success it stores the data and then runs the callback. Several requests
 * skip the server when cached data is present or still fresh. The inventory requests share the
 * _inventoryUpdated timestamp, and the catalog methods share the supporter and equipment
 * dictionaries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Rs2;
using System.Runtime.CompilerServices;

namespace Rs2
{

    public partial class Account : Singleton<Account>
    {
        /// <summary>
        /// Routes a single item by the code type of its itemCode: costumes and consumables each
        /// have a handler, and every other code type is dropped without effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addItem(Protocol.ItemInfo item)
        {
            DataCode.Value dataCode = (DataCode.Value)item.itemCode;
            CodeType.Value codeType = DataCode.getCodeType(dataCode);
            switch (codeType)
            {
                case CodeType.Value.Costume:
                    addCostumeItem(item);
                    break;
                case CodeType.Value.ConsumableItem:
                    addConsumableItem(item);
                    break;
                default:
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addCostumeItem(Protocol.ItemInfo item)
        {
            // The costume is registered as new before it is created.
            costumeInventory.addNewCostume(item.itemDataCode);
            costumeInventory.createCostume(item, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addConsumableItem(Protocol.ItemInfo item)
        {
            DataCode.Value dataCode = (DataCode.Value)item.itemCode;
            // The consumable type picks where the item goes. Stackable properties become inventory
            // items. A raid ticket with index 2 adds its count to the tower charged keys. Every
            // other type, including any other raid ticket, is sent to ContentManager as a game
            // config value with the item count.
            ConsumableItemType.Value itemType = ConsumableItemCode.getType(dataCode);
            switch (itemType)
            {
                case ConsumableItemType.Value.HP:
                case ConsumableItemType.Value.CP:
                case ConsumableItemType.Value.EXP:
                case ConsumableItemType.Value.Shoes:
                case ConsumableItemType.Value.ManaShard:
                case ConsumableItemType.Value.ElementEssence:
                    inventory.createItem(item, true);
                    break;
                case ConsumableItemType.Value.RaidTicket:
                    if (ConsumableItemCode.getIndex(dataCode) == 2)
                    {
                        increaseTowerChargedKeyCount((UInt32)item.itemCount);
                    }
                    else
                    {
                        MonoSingleton<ContentManager>.instance.pushGameConfig(itemType, (uint)item.itemCount);
                    }
                    break;
                default:
                    MonoSingleton<ContentManager>.instance.pushGameConfig(itemType, (uint)item.itemCount);
                    break;
            }
        }

        /// <summary>
        /// Refreshes the inventory from the server only when it is empty or when at least 15
        /// minutes have passed since the last update. Example: updated at 10:00 and entered at
        /// 10:14, the callback runs at once; entered at 10:15, a request is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqInventoryInfoEnterLobby(Action callback)
        {
            bool needUpdate = inventory.getItemCount() <= 0;
            if (needUpdate == false)
            {
                needUpdate = 15.0 <= (TimeManager.serverTime - _inventoryUpdated).TotalMinutes;
            }

            if (needUpdate)
            {
                // The timestamp is set before the request is sent, so calls made while it is in
                // flight fall inside the window and send no second request. If the request fails,
                // the stamp stays and a non-empty inventory waits out the full window before it
                // retries.
                _inventoryUpdated = TimeManager.serverTime;
                reqInventoryInfo(callback);
            }
            else if (null != callback)
            {
                callback();
            }
        }

        /// <summary>
        /// Works like the lobby variant, but with a one-minute window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqInventoryInfoEnterInventory(Action callback)
        {
            bool needUpdate = inventory.getItemCount() <= 0;
            if (needUpdate == false)
            {
                needUpdate = 1.0 <= (TimeManager.serverTime - _inventoryUpdated).TotalMinutes;
            }

            if (needUpdate)
            {
                _inventoryUpdated = TimeManager.serverTime;
                reqInventoryInfo(callback);
            }
            else if (null != callback)
            {
                callback();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqInventoryInfo(Action callback)
        {
            // Always asks the server, with no freshness check. On success it stamps the update
            // time again and rebuilds the inventory before the callback runs. On failure the
            // callback is never invoked.
            MonoSingleton<SessionManager>.instance.getInventory(id, (RequestResultCode resultCode, Protocol.InventoryInfo itemList, Action failureCallback) =>
            {
                if (false == RequestResult.checkResultOrigin(resultCode, failureCallback))
                {
                    return;
                }

                _inventoryUpdated = TimeManager.serverTime;

                setInventoryItemsAndEquipments(itemList.items, itemList.equipments);

                if (null != callback)
                {
                    callback();
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void setInventoryItemsAndEquipments(List<Protocol.ItemInfo> items, List<Protocol.ItemInfo> equipments)
        {
            // Rebuilds from scratch: init empties the inventory first, so items that are missing
            // from the server lists disappear.
            inventory.init();

            for (int i = 0; i < items.Count; ++i)
            {
                Protocol.ItemInfo itemInfo = items[i];

                // Items with a count of zero or less are skipped. Equipment in the second loop is
                // added whatever its count.
                if (itemInfo.itemCount > 0)
                {
                    inventory.createItem(itemInfo, true);
                }
            }

            for (int i = 0; i < equipments.Count; ++i)
            {
                inventory.createItem(equipments[i], true);
            }

            // Runs once, after both lists are loaded, so it sees the complete inventory.
            inventory.updateNewItems();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqPrefixInventoryInfo()
        {
            // Prefix scrolls are fetched only while none are held, and there is no completion
            // callback, so callers cannot wait for the result.
            if (0 < prefixInventory.getScrollCount())
            {
                return;
            }

            MonoSingleton<SessionManager>.instance.getPrefixes(Singleton<Account>.instance.id, (RequestResultCode resultCode, Protocol.PrefixList prefixList, Action failureCallback) =>
            {
                if (false == RequestResult.checkResultOrigin(resultCode, failureCallback))
                {
                    return;
                }

                Singleton<Account>.instance.prefixInventory.GetPrefixScrollList(prefixList.list);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqCostumeInfo(Action callback)
        {
            // Any cached costume counts as loaded. An account whose server list is empty therefore
            // sends a request on every call.
            if (costumeInventory.getCostumes().Length > 0)
            {
                if (null != callback)
                {
                    callback();
                }

                return;
            }

            MonoSingleton<SessionManager>.instance.getCostumeList(id, (RequestResultCode resultCode, Protocol.costumeFromServer costumes, Action failureCallback) =>
            {
                if (false == RequestResult.checkResultOrigin(resultCode, failureCallback))
                {
                    return;
                }

                costumeInventory.initCostumeInventory(costumes.list);

                if (null != callback)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Set once the daily dungeon data has been received from the server.
        /// </summary>
        bool dailyDungeonInfoUpdated;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqDailyDungeonData(Action callback)
        {
            // Cached daily dungeon data is reused until DateTimeUtil.isPassedMoreADay reports that
            // its today value is more than a day old. Without cached data the server is always
            // asked.
            if (null != dailyDungeonData)
            {
                if (false == DateTimeUtil.isPassedMoreADay(dailyDungeonData.today))
                {
                    if (null != callback)
                    {
                        callback();
                    }

                    return;
                }
            }

            MonoSingleton<SessionManager>.instance.getDailyDungeonInitData((RequestResultCode resultCode, Protocol.DailyDungeonInitData dailyDungeonInitData, Action failureCallback) =>
            {
                if (false == RequestResult.checkResultOrigin(resultCode, failureCallback))
                {
                    return;
                }

                dailyDungeonInfoUpdated = true;
                dailyDungeonData = dailyDungeonInitData;

                if (null != callback)
                {
                    callback();
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void checkMaxAmountAllProperties(Action callback)
        {
            // The three property types start at zero and use a custom comparer. The filled
            // dictionary and the callback are handed to
            // ContentHelper.Item.checkMaxAmountProperties.
            Dictionary<ConsumableItemType.Value, UInt32> properties = new Dictionary<ConsumableItemType.Value, UInt32>(new ConsumableItemTypeComparer());

            properties.Add(ConsumableItemType.Value.Shoes, 0);
            properties.Add(ConsumableItemType.Value.ManaShard, 0);
            properties.Add(ConsumableItemType.Value.ElementEssence, 0);

            ContentHelper.Item.checkMaxAmountProperties(properties, callback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqGetRelationshipList(Action callback)
        {
            // Relationships are never cached here: every call goes to the server and replaces the
            // list in RelationshipTable.
            MonoSingleton<SessionManager>.instance.getRelationship(id, (RequestResultCode resultCode, Protocol.RelationshipList relationshipList, Action failureCallback) =>
            {
                if (false == RequestResult.checkResultOrigin(resultCode, failureCallback))
                {
                    return;
                }

                RelationshipTable.instance.setReceivedList(relationshipList);

                if (null != callback)
                {
                    callback();
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool shouldShowDialogEvent(DataCode.Value sceneCode)
        {
            // Only scenario missions, tutorials and event dungeons can show a dialog event; every
            // other scene returns false.
            if (false == SceneCode.isScenarioMission(sceneCode) && false == SceneCode.isTutorial(sceneCode) && false == SceneCode.isEventDungeon(sceneCode))
            {
                return false;
            }

            // A scenario or tutorial stage that has not been cleared always shows its dialog,
            // whatever the settings say. Event dungeons never take this branch.
            if (false == isCleardStage(sceneCode) && false == SceneCode.isEventDungeon(sceneCode))
            {
                return true;
            }

            // For replayed stages and event dungeons, an active continuous battle, or one that was
            // activated earlier, suppresses the dialog.
            if (MonoSingleton<ContinuousBattleManager>.hasInstance())
            {
                if (MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle() == true)
                {
                    return false;
                }

                if (wasContinuousBattleActivated)
                {
                    return false;
                }
            }

            // Event dungeons follow their own setting; cleared scenario and tutorial stages follow
            // showDialogEvent.
            if (SceneCode.isEventDungeon(sceneCode))
            {
                return Singleton<AccountSettingManager>.instance.setting.showEventDungeonScenario;
            }

            return Singleton<AccountSettingManager>.instance.setting.showDialogEvent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isDialogEventStage(DataCode.Value sceneCode)
        {
            // True only for a cleared stage whose scene template exists and has a dialog event.
            if (!isCleardStage(sceneCode))
            {
                return false;
            }

            SceneTemplate template = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(sceneCode);
            if (null == template)
            {
                return false;
            }

            return template.hasDialogEvent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void saveClearStageSceneCode(DataCode.Value sceneCode)
        {
            // The recorded code only moves forward: a stage at or before the recorded one leaves
            // it unchanged.
            if (isCleardStage(sceneCode))
            {
                return;
            }

            // Only scenario missions are recorded; clearing a tutorial or an event dungeon stores
            // nothing.
            if (SceneCode.isScenarioMission(sceneCode))
            {
                AccountSettingManager accountSettingManager = Singleton<AccountSettingManager>.instance;

                accountSettingManager.setting.largestClearedMissionSceneCode = sceneCode;
                accountSettingManager.save(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isCleardStage(DataCode.Value sceneCode)
        {
            // Compares the scene with the largest recorded mission by nation, then region, then
            // index, in that order. Example: recorded nation 2, region 3, index 5; a scene at
            // 2/3/4 or 2/1/9 is cleared, 2/3/6 is not, and any scene in nation 3 is not. When no
            // valid code is recorded, no stage counts as cleared.
            DataCode.Value clearedSceneCode = Singleton<AccountSettingManager>.instance.setting.largestClearedMissionSceneCode;
            if (DataCode.isValid(clearedSceneCode) == false)
            {
                return false;
            }

            StageNation nation = SceneCode.getNation(sceneCode);
            StageNation clearedNation = SceneCode.getNation(clearedSceneCode);
            if (clearedNation > nation)
            {
                return true;
            }
            else if (clearedNation == nation)
            {
                byte dungeonRegion = SceneCode.getRegion(sceneCode);
                byte clearedDungeonRegion = SceneCode.getRegion(clearedSceneCode);
                if (dungeonRegion < clearedDungeonRegion)
                {
                    return true;
                }
                else if (dungeonRegion == clearedDungeonRegion)
                {
                    byte dungeonStage = SceneCode.getIndex(sceneCode);
                    byte clearedDungeonStage = SceneCode.getIndex(clearedSceneCode);
                    if (dungeonStage <= clearedDungeonStage)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasCatalogReward()
        {
            // True as soon as any supporter or equipment catalog entry has a nonzero hasReward.
            foreach (KeyValuePair<int, Protocol.CatalogData> data in _supporterCatalogs)
            {
                if (data.Value.hasReward == 0)
                {
                    continue;
                }

                return true;
            }

            foreach (KeyValuePair<DataCode.Value, Protocol.CatalogData> data in _equipCatalogs)
            {
                if (data.Value.hasReward == 0)
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Protocol.CatalogData getSupporterCatalogData(int supporterId)
        {
            // Scans the entries' supporterId fields instead of looking up the key, and returns
            // null when there is no match.
            foreach (KeyValuePair<int, Protocol.CatalogData> data in _supporterCatalogs)
            {
                if (data.Value.supporterId != supporterId)
                {
                    continue;
                }

                return data.Value;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateReceivedCatalogRewerd(int supporterId)
        {
            // Clears the reward flag so that hasCatalogReward stops counting this entry; an
            // unknown id is ignored.
            if (false == _supporterCatalogs.ContainsKey(supporterId))
            {
                return;
            }

            _supporterCatalogs[supporterId].hasReward = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateReceivedCatalogRewerd(DataCode.Value equipCode)
        {
            // The equipment-code overload works the same way on the equipment dictionary.
            if (false == _equipCatalogs.ContainsKey(equipCode))
            {
                return;
            }

            _equipCatalogs[equipCode].hasReward = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateCatalogData(List<Protocol.CatalogData> catalogData)
        {
            // Both dictionaries are rebuilt from the full server list on each call.
            _supporterCatalogs.Clear();
            _equipCatalogs.Clear();

            for (int i = 0; i < catalogData.Count; ++i)
            {
                Protocol.CatalogData data = catalogData[i];
                // A nonzero dataCode makes the entry an equipment entry even when it also has a
                // supporterId. Entries with both fields zero are dropped. A duplicate key makes
                // Dictionary.Add throw.
                if (data.dataCode != 0)
                {
                    _equipCatalogs.Add(data.dataCode, data);
                }
                else if (data.supporterId != 0)
                {
                    _supporterCatalogs.Add(data.supporterId, data);
                }
            }

            // The quest counters receive the number of distinct catalog entries of each kind.
            _questManager.updateCount(QuestTargetType.CatalogEquipCount, (UInt32)_equipCatalogs.Count);
            _questManager.updateCount(QuestTargetType.CatalogSupporterCount, (UInt32)_supporterCatalogs.Count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reqCatalogData(Action callback)
        {
            MonoSingleton<SessionManager>.instance.getCatalogList(Singleton<Account>.instance.id, (RequestResultCode resultCode, Protocol.CatalogList catalogList, Action failureCallback) =>
            {
                if (false == RequestResult.checkResultOrigin(resultCode, failureCallback))
                {
                    return;
                }

                updateCatalogData(catalogList.list);

                if (null != callback)
                {
                    callback();
                }
            });
        }

        public DataCode.Value mainPetDataCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Invalid stands for having no main pet.
                if (null == mainPet)
                {
                    return DataCode.Value.Invalid;
                }

                return mainPet.getDataCode();
            }
        }

        public DataCode.Value subPetDataCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (null == subPet)
                {
                    return DataCode.Value.Invalid;
                }

                return subPet.getDataCode();
            }
        }

        public PetData ingameMainPet
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Index 0 holds the main pet and index 1 the sub pet, as filled by setInGamePet.
                return _ingamePetData[0];
            }
        }

        public PetData ingameSubPet
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _ingamePetData[1];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setInGamePet(List<Protocol.PetInfo> petinfo)
        {
            // Both slots are cleared first, so a null list leaves no in-game pets.
            clearIngamePet();
            if (petinfo == null)
            {
                return;
            }
            for(int i = 0; i < petinfo.Count; i++)
            {
                PetData petdata = petInventory.getPetByPetId(petinfo[i].petId);
                // Server slots are 1-based: slot 1 fills the main pet and slot 2 the sub pet. A
                // pet id that petInventory cannot find leaves a null in that slot and gets no
                // active point info.
                _ingamePetData[petinfo[i].slot - 1] = petdata;
                if(petdata != null)
                {
                    petdata.setActivePointInfo(petinfo[i]);
                }
            }
        }
    }
}
