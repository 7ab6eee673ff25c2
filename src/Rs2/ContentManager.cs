/*
 * Applies currency and item changes to the shared Account and then refreshes whichever game-info
 * dialogs exist, and wraps many server requests (inventory, prefixes, parties, job change,
 * roulette, enchanting, campfire buffs, fatigue, pet slots, composing) in callbacks that update
 * local state only after the server reports success. Most request methods share one pattern: the
 * SessionManager call receives a lambda that checks SessionManager.isOK, applies the result to
 * Account or a caller-supplied UI object, and otherwise hands the result code and retry callback
 * to requestErrorAction. Spending paths end in pushGameConfigToUse, and gains end in
 * pushGameConfig, so balance changes and dialog refreshes stay in step. The two dialog fields are
 * filled lazily and shared by every refresh path, and one private flag keeps party-save requests
 * from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Rs2.Protocol;
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    //콘텐츠에 대한 매니저, 싱글톤으로 해서 게임 시작부터 계속있어도 된다.
    public class ContentManager : MonoSingleton<ContentManager>
    {
        /// <summary>
        /// Cached in-game info dialog; when null it is looked up with FindObjectOfType on the next
        /// balance change, and if none exists the UI step is skipped.
        /// </summary>
        public DialogGameInfoUI dialogUI;
        /// <summary>
        /// Cached lobby info dialog, found lazily the same way as dialogUI and refreshed alongside
        /// it after every gain, use or set.
        /// </summary>
        public DialogGameInfoLobby dialogLobby;

        /// <summary>
        /// True while a party-save request is waiting for its response; reqSetParty returns at once
        /// while it is set, and the response callback clears it on both success and failure.
        /// </summary>
        private bool _requsetSetPartyNow;

        /// <summary>
        /// Merges the item list by data code and then credits each code once, routing it by
        /// consumable type: shoes are ignored, adventure coin goes straight to Account, gold-type
        /// codes are split by their index, and every other type goes through pushGameConfig with UI
        /// refresh.
        /// </summary>
        public void pushGameConfig(List<ItemData> datas)
        {
            // Keyed with DataCodeComparer so equal codes land in the same entry; for example two
            // entries of one code with counts 3 and 4 end up as one credit of 7.
            Dictionary<DataCode.Value, ItemData> resultDatas = new Dictionary<DataCode.Value, ItemData>(new DataCodeComparer());
            Account account = Account.instance;
            for (int data_index = 0; data_index < datas.Count; ++data_index)
            {
                DataCode.Value code = datas[data_index].code;
                ItemData data = null;
                // The first occurrence of a code stores the caller's own ItemData as the
                // dictionary value; a later occurrence finds that stored object and adds its count
                // onto it, so the caller's list element for that code is changed in place.
                if (false == resultDatas.TryGetValue(code, out data))
                {
                    data = new ItemData();
                    resultDatas.Add(code, datas[data_index]);
                }

                data.code = code;
                data.count += datas[data_index].count;
            }

            foreach (var data in resultDatas)
            {
                // The merged code decides both the consumable type and, for gold-type codes, which
                // sub-kind is meant.
                ConsumableItemType.Value type = ConsumableItemCode.getType(data.Key);
                // The merged count is cast to uint, so a negative total would wrap to a very large
                // amount rather than subtract.
                uint amount = (uint)data.Value.count;

                if (ConsumableItemType.Value.Shoes == type)
                {
                }
                else if (ConsumableItemType.Value.AdventureCoin == type)
                {
                    // A zero adventure coin amount is skipped so no increase call is made for an
                    // empty credit.
                    if (amount != 0)
                        account.increaseAdventureCoin(amount);
                }
                else if (ConsumableItemType.Value.Gold == type)
                {
                    // Gold-type codes carry their sub-kind in the code index: plain gold gets the
                    // UI-updating path, while guild coin, guild point and reflecting shard are
                    // added directly to Account with no dialog refresh.
                    ConsumableItemType.GoldType goldType = (ConsumableItemType.GoldType)ConsumableItemCode.getIndex(data.Key);
                    if (goldType == ConsumableItemType.GoldType.Gold)
                    {
                        pushGameConfig(ConsumableItemType.Value.Gold, amount);
                    }
                    else if (goldType == ConsumableItemType.GoldType.GuildCoin)
                    {
                        account.increaseGuildCoin(amount);
                    }
                    else if (goldType == ConsumableItemType.GoldType.GuildPoint)
                    {
                        // Guild points go onto the account's guild info, so this path needs
                        // account.guild and its guildInfo to be set when a guild point code
                        // arrives.
                        account.guild.guildInfo.increaseGuildPoint(amount);
                    }
                    else if (goldType == ConsumableItemType.GoldType.ReflectingShard)
                    {
                        account.increaseReflectingShard(amount);
                    }
                }
                else
                {
                    // Only positive amounts are forwarded, so zero-count entries of other types
                    // cause neither an Account.gain call nor a dialog refresh.
                    if (amount > 0)
                        pushGameConfig(type, amount);
                }
            }
        }

        /// <summary>
        /// Adds the amount to Account first and then updates the dialogs, so any dialog that reads
        /// Account while refreshing already sees the new balance.
        /// </summary>
        public void pushGameConfig(ConsumableItemType.Value type, uint amount)
        {
            //dialogUI와 UI가 붙지 않은 애는 따로 처리해줘야 한다. common으로 빠질 수도 있겠지만 일단 boss 기준으로 처리하자
            //Find로 dialogUI를 구하는건 애매하다... dialogUI나 Account에서 찾아서 처리하는 방법도 있기 때문에 잘 하자.
            Account.instance.gain(type, amount);

            // Unity's overloaded null check also treats a destroyed dialog as null, so a dialog
            // lost with its scene is searched for again instead of being used.
            if (null == dialogUI)
                dialogUI = UnityEngine.Object.FindObjectOfType<DialogGameInfoUI>();

            if (null == dialogLobby)
                dialogLobby = UnityEngine.Object.FindObjectOfType<DialogGameInfoLobby>();

            if (null != dialogUI)
            {
                // A visible dialog plays the gain animation for just this amount; a hidden one
                // only redraws its content from current data, so no animation is queued for later.
                if (dialogUI.gameObject.activeInHierarchy)
                {
                    dialogUI.gainUIUpdate(type, amount);
                }
                else
                {
                    dialogUI.updateContent();
                }
            }

            // Both dialogs are checked on their own, so when both exist they are each updated for
            // the same change.
            if (null != dialogLobby)
            {
                if (dialogLobby.gameObject.activeInHierarchy)
                {
                    dialogLobby.gainUIUpdate(type, amount);
                }
                else
                {
                    dialogLobby.updateContent();
                }
            }
        }

        /// <summary>
        /// Mirror of pushGameConfig for spending: Account.use runs first, then visible dialogs play
        /// the use animation and hidden ones redraw.
        /// </summary>
        public void pushGameConfigToUse(ConsumableItemType.Value type, uint amount)
        {
            //dialogUI와 UI가 붙지 않은 애는 따로 처리해줘야 한다. common으로 빠질 수도 있겠지만 일단 boss 기준으로 처리하자
            //Find로 dialogUI를 구하는건 애매하다... dialogUI나 Account에서 찾아서 처리하는 방법도 있기 때문에 잘 하자.
            Account.instance.use(type, amount);

            if (null == dialogUI)
                dialogUI = UnityEngine.Object.FindObjectOfType<DialogGameInfoUI>();

            if (null == dialogLobby)
                dialogLobby = UnityEngine.Object.FindObjectOfType<DialogGameInfoLobby>();

            if (null != dialogUI)
            {
                if (dialogUI.gameObject.activeInHierarchy)
                {
                    dialogUI.useUIUpdate(type, amount);
                }
                else
                {
                    dialogUI.updateContent();
                }
            }

            if (null != dialogLobby)
            {
                if (dialogLobby.gameObject.activeInHierarchy)
                {
                    dialogLobby.useUIUpdate(type, amount);
                }
                else
                {
                    dialogLobby.updateContent();
                }
            }
        }

        /// <summary>
        /// Sets gold to an absolute value and derives the change for the animation from the old and
        /// new balances, choosing gain or use by which one is larger.
        /// </summary>
        public void setGoldwithUIEffect(uint amount)
        {
            uint beforeGold = Account.instance.gold;
            Account.instance.setGold(amount);
            bool isUse = beforeGold > amount;
            // Subtracting the smaller value from the larger keeps the unsigned result from
            // wrapping; for example 500 before and 300 after gives isUse true and effect 200,
            // while 300 before and 500 after gives isUse false and effect 200.
            uint effectGold = isUse == false ? amount - beforeGold : beforeGold - amount;

            if (null == dialogUI)
                dialogUI = UnityEngine.Object.FindObjectOfType<DialogGameInfoUI>();
            if (null == dialogLobby)
                dialogLobby = UnityEngine.Object.FindObjectOfType<DialogGameInfoLobby>();

            if (null != dialogUI)
            {
                if (dialogUI.gameObject.activeInHierarchy)
                {
                    // When the balance did not change the effect is zero and a visible dialog
                    // shows nothing, while a hidden dialog still redraws through the else branch.
                    if (effectGold != 0)
                    {
                        if (isUse)
                        {
                            dialogUI.useUIUpdate(ConsumableItemType.Value.Gold, effectGold);
                        }
                        else
                        {
                            dialogUI.gainUIUpdate(ConsumableItemType.Value.Gold, effectGold);
                        }
                    }
                }
                else
                {
                    dialogUI.updateContent();
                }
            }

            if (null != dialogLobby)
            {
                if (dialogLobby.gameObject.activeInHierarchy)
                {
                    if (effectGold != 0)
                    {
                        if (isUse)
                        {
                            dialogLobby.useUIUpdate(ConsumableItemType.Value.Gold, effectGold);
                        }
                        else
                        {
                            dialogLobby.gainUIUpdate(ConsumableItemType.Value.Gold, effectGold);
                        }
                    }
                }
                else
                {
                    dialogLobby.updateContent();
                }
            }
        }

        /// <summary>
        /// Same flow as setGoldwithUIEffect applied to cash: the new value is set first, then the
        /// difference picks a use or gain animation of that size.
        /// </summary>
        public void setCashwithUIEffect(uint amount)
        {
            uint beforeCash = Account.instance.cash;
            Account.instance.setCash(amount);
            bool isUse = beforeCash > amount;
            // As with gold, 1000 before and 1200 after gives isUse false and effect 200; equal
            // balances give 0 and skip the animation on visible dialogs.
            uint effectCash = isUse == false ? amount - beforeCash : beforeCash - amount;

            if (null == dialogUI)
                dialogUI = UnityEngine.Object.FindObjectOfType<DialogGameInfoUI>();
            if (null == dialogLobby)
                dialogLobby = UnityEngine.Object.FindObjectOfType<DialogGameInfoLobby>();

            if (null != dialogUI)
            {
                if (dialogUI.gameObject.activeInHierarchy)
                {
                    if (effectCash != 0)
                    {
                        if (isUse)
                        {
                            dialogUI.useUIUpdate(ConsumableItemType.Value.Cash, effectCash);
                        }
                        else
                        {
                            dialogUI.gainUIUpdate(ConsumableItemType.Value.Cash, effectCash);
                        }
                    }
                }
                else
                {
                    dialogUI.updateContent();
                }
            }

            if (null != dialogLobby)
            {
                if (dialogLobby.gameObject.activeInHierarchy)
                {
                    if (effectCash != 0)
                    {
                        if (isUse)
                        {
                            dialogLobby.useUIUpdate(ConsumableItemType.Value.Cash, effectCash);
                        }
                        else
                        {
                            dialogLobby.gainUIUpdate(ConsumableItemType.Value.Cash, effectCash);
                        }
                    }
                }
                else
                {
                    dialogLobby.updateContent();
                }
            }
        }

        /// <summary>
        /// Fetches the full inventory from the server and rebuilds the local one through the given
        /// controller once the response arrives.
        /// </summary>
        public void reqInventoryItemList(InventoryController inventoryController)
        {
            var cachedInventoryController = inventoryController;
            // On failure requestErrorAction receives the retry callback, so any retry is driven by
            // the session layer and not by this method.
            SessionManager.instance.getInventory(Account.instance.id, (requestResultCode, inventory, retryCallback) =>
            {
                //성공한 경우
                if (SessionManager.isOK(requestResultCode))
                {
                    // The account inventory is initialized before items are created, so the
                    // rebuilt contents come only from this response.
                    Account.instance.inventory.init();

                    // 서버에서 준 걸로 에센스 앤 장비 등록
                    for (int index = 0; index < inventory.items.Count; ++index)
                    {
                        // Item stacks with a count of zero or less are skipped, while every
                        // equipment entry is created without a count check.
                        if (inventory.items[index].itemCount <= 0)
                            continue;

                        cachedInventoryController.createItem(inventory.items[index]);
                    }

                    for (int index = 0; index < inventory.equipments.Count; ++index)
                    {
                        cachedInventoryController.createItem(inventory.equipments[index]);
                    }

                    // initInventory runs only after all items and equipments have been created
                    // from the response.
                    cachedInventoryController.initInventory();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Requests one more step of equipment inventory space; on success the expand count is
        /// raised and the caller-supplied expandCost is charged as cash before the view refreshes.
        /// </summary>
        public void expandEquipmentInvnetory(InventoryController inventoryController, uint expandCost)
        {
            var account = Account.instance;
            SessionManager.instance.expandEquipmentInventory(account.id, (requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    uint cost = (uint)(result.cost / PropertyTable.equipExpandAmount);

                    account.addEquipExpandCount();

                    pushGameConfigToUse(ConsumableItemType.Value.Cash, expandCost);
                    inventoryController.updateInventory(false);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Loads the prefix scroll list into the account's prefix inventory, then calls the given
        /// action so the caller can build its view from the loaded data.
        /// </summary>
        public void reqGetPrefixScrollList(Action initInventory)
        {
            SessionManager.instance.getPrefixes(Account.instance.id, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    Account.instance.prefixInventory.GetPrefixScrollList(value.list);
                    initInventory();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Attaches the prefix with the given uid to the equipment slot; on success the controller
        /// shows the result using the prefix uid and slot sent back by the server.
        /// </summary>
        public void reqAttachPrefix(PrefixController prefixController,
            ulong uid, ulong equipId, PrefixSlot slot)
        {
            SessionManager.instance.attachPrefix(Account.instance.id, uid, equipId, slot, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    prefixController.showAttachedResult(value.prefix_uid, value.slot);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            }
            );
        }

        /// <summary>
        /// Detaches a prefix from equipment for the prefix controller; the request is not sent when
        /// the prefix inventory is full, since the detached prefix would need a free place.
        /// </summary>
        public void reqDetachPrefix(PrefixController controller, ulong equipId, PrefixSlot slot, PaymentMethod paymentMethod)
        {
            if (Account.instance.isFullPrefix()) {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_prefix_inventory"), null);
                return;
            }
            SessionManager.instance.dttachPrefix(Account.instance.id, equipId, slot, paymentMethod, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    controller.showDetachedResult(value.prefix, value.slot);
                    // Cash pays as Cash and every other payment method is charged as SubCash,
                    // using the amount the server returns in value.cash.
                    if (paymentMethod == PaymentMethod.Cash)
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.Cash, (uint)value.cash);
                    }
                    else
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.SubCash, (uint)value.cash);
                    }
                    // Equipment detaches add one to the extract-prefix quest count; the costume
                    // detach variants below do not touch quests.
                    Account.instance.questMgr.addCount(QuestTargetType.ExtractPrefixCount, 1);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }
        /// <summary>
        /// Same detach flow as the controller overload, but the result is shown on an item tooltip.
        /// </summary>
        public void reqDetachPrefix(ItemTooltip tooltip, ulong equipId, PrefixSlot slot, PaymentMethod paymentMethod)
        {
            if (Account.instance.isFullPrefix())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_prefix_inventory"), null);
                return;
            }
            SessionManager.instance.dttachPrefix(Account.instance.id, equipId, slot, paymentMethod, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    tooltip.showDetachedResult(value.prefix, value.slot);
                    if (paymentMethod == PaymentMethod.Cash)
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.Cash, (uint)value.cash);
                    }
                    else
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.SubCash, (uint)value.cash);
                    }
                    Account.instance.questMgr.addCount(QuestTargetType.ExtractPrefixCount, 1);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Costume counterpart of reqAttachPrefix: the target is named by costume data code instead
        /// of an equipment id.
        /// </summary>
        public void reqAttachPrefixCostume(PrefixController prefixController,
          ulong uid, DataCode.Value costumeCode, PrefixSlot slot)
        {
            SessionManager.instance.attachPrefixCostume(
                Account.instance.id, uid, costumeCode, slot, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    prefixController.showAttachedResult(value.prefix_uid, value.slot);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            }
            );
        }

        /// <summary>
        /// Detaches a prefix from a costume slot with the same full-inventory guard and payment
        /// split as the equipment detach, but without the quest count.
        /// </summary>
        public void reqDetachPrefixCostume(PrefixController controller, DataCode.Value costumeCode, PrefixSlot slot, PaymentMethod paymentMethod)
        {
            if (Account.instance.isFullPrefix())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_prefix_inventory"), null);
                return;
            }
            SessionManager.instance.detachPrefixCostume(Account.instance.id, costumeCode, slot, paymentMethod, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    controller.showDetachedResult(value.prefix, value.slot);
                    if (paymentMethod == PaymentMethod.Cash)
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.Cash, (uint)value.cash);
                    }
                    else
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.SubCash, (uint)value.cash);
                    }
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Same costume detach flow, with the result shown on an item tooltip.
        /// </summary>
        public void reqDetachPrefixCostume(ItemTooltip tooltip, DataCode.Value costumeCode, PrefixSlot slot, PaymentMethod paymentMethod)
        {
            if (Account.instance.isFullPrefix())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_prefix_inventory"), null);
                return;
            }
            SessionManager.instance.detachPrefixCostume(Account.instance.id, costumeCode, slot, paymentMethod, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    tooltip.showDetachedResult(value.prefix, value.slot);
                    if (paymentMethod == PaymentMethod.Cash)
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.Cash, (uint)value.cash);
                    }
                    else
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.SubCash, (uint)value.cash);
                    }
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Same costume detach flow, with the result shown on the costume dialog.
        /// </summary>
        public void reqDetachPrefixCostume(DialogCostume dialogcostume, DataCode.Value costumeCode, PrefixSlot slot, PaymentMethod paymentMethod)
        {
            if (Account.instance.isFullPrefix())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_prefix_inventory"), null);
                return;
            }
            SessionManager.instance.detachPrefixCostume(Account.instance.id, costumeCode, slot, paymentMethod, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    dialogcostume.showDetachedResult(value.prefix, value.slot);
                    if (paymentMethod == PaymentMethod.Cash)
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.Cash, (uint)value.cash);
                    }
                    else
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.SubCash, (uint)value.cash);
                    }
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Sends the resource prefix ids and current grade for a rank-up; on success the field is
        /// blocked while the effect plays and the server's gold cost is spent, and on failure the
        /// block is lifted so the user can act again.
        /// </summary>
        public void reqPromotePrefix(PrefixRankUpField prefixRankUpField, List<UInt64> resourceIds, PrefixData.Grade current_grade)
        {
            SessionManager.instance.rankupPrefix(Account.instance.id, resourceIds, current_grade, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    prefixRankUpField.setBlock(true);
                    prefixRankUpField.showRankUpEffect(value);
                    pushGameConfigToUse(ConsumableItemType.Value.Gold, (uint)value.gold);

                    // A successful rank-up adds one to the composite-prefix quest count.
                    Account.instance.questMgr.addCount(QuestTargetType.CompositPrefixCount, 1);
                }
                else
                {
                    prefixRankUpField.setBlock(false);
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Rerolls the promoted prefix; on success the field shows the new result for that uid and
        /// a cash use is recorded from the response.
        /// </summary>
        public void reqRerollPrefix(PrefixRankUpField prefixRankUpField, System.UInt64 uid)
        {
            SessionManager.instance.rerollPrefix(Account.instance.id, uid, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    prefixRankUpField.showRerollResult(value, uid);
                    pushGameConfigToUse(ConsumableItemType.Value.Cash, (uint)value.subCash);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Confirms the rank-up result and passes the uid sent back by the server to the field as
        /// the promoted prefix.
        /// </summary>
        public void reqConfirmPromotedPrefix(PrefixRankUpField prefixRankUpField, System.UInt64 uid)
        {
            SessionManager.instance.rankupConfirmPrefix(Account.instance.id, uid, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    prefixRankUpField.setPromotedPrefix(value.uid);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Sells a prefix and credits the server's gold amount through pushGameConfig, so gold
        /// dialogs play a gain animation.
        /// </summary>
        public void reqSellPrefix(PrefixController prefixController, System.UInt64 uid)
        {
            SessionManager.instance.sellPrefix(Account.instance.id, uid, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    prefixController.showSellResult(value);
                    pushGameConfig(ConsumableItemType.Value.Gold, (uint)value.gold);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Same sale flow as the controller overload, with the result shown on the rank-up screen.
        /// </summary>
        public void reqSellPrefix(PrefixRankUp prefixRankUp, System.UInt64 uid)
        {
            SessionManager.instance.sellPrefix(Account.instance.id, uid, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    prefixRankUp.showSellResult(value);
                    pushGameConfig(ConsumableItemType.Value.Gold, (uint)value.gold);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Prefix bag counterpart of expandEquipmentInvnetory: raises the prefix bag expand count,
        /// charges expandCost as cash, then refreshes the rank-up inventory with true.
        /// </summary>
        public void expandPrefixInvnetory(PrefixRankUp prefixRankUp, uint expandCost)
        {
            var account = Account.instance;
            SessionManager.instance.expandPrefixInventory(account.id, (requestResultCode, result, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    uint cost = (uint)(result.cost / PropertyTable.equipExpandAmount);

                    account.addPrefixBagExpandCount();

                    pushGameConfigToUse(ConsumableItemType.Value.Cash, expandCost);

                    prefixRankUp.updateInventory(true);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Loads every party of the given type from the server into SupporterManager, normal and
        /// raid parties going to separate stores.
        /// </summary>
        public void reqGetParty(PartyType partyType, Action resetParty)
        {
            var account = Account.instance;
            var supporterManager = SupporterManager.instance;
            SessionManager.instance.getPartyAll(account.id, partyType, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    if (PartyDef.isNormalParty(partyType))
                    {
                        supporterManager.setNormalParty(value);

                        // Square supporters are respawned only when a SquareManager exists, so
                        // they reflect the newly loaded normal party.
                        if (MonoSingleton<SquareManager>.hasInstance())
                            MonoSingleton<SquareManager>.instance.respawnSupporters();
                    }
                    else if (PartyDef.isRaidParty(partyType))
                    {
                        supporterManager.setRaidParty(value);
                    }

                    // A supplied resetParty takes precedence; without one the menu manager, if
                    // present, reverts its party info display.
                    if (resetParty != null)
                        resetParty.Invoke();
                    else if (MonoSingleton<DialogMenuManager>.hasInstance())
                        MonoSingleton<DialogMenuManager>.instance.revertPartyInfo();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Saves the current party of the given type only when it changed; offline, the change is
        /// kept locally without a server call, and online the request is sent and the party stores
        /// are updated from its response.
        /// </summary>
        public void reqSetParty(PartyType partyType, Action resetParty, string from )
        {
            // Skipping here, rather than queuing, means a save attempted while another is in
            // flight is dropped.
            if (_requsetSetPartyNow)
                return;

            var account = Account.instance;
            var supporterManager = SupporterManager.instance;

            if (PartyDef.isNormalParty(partyType))
            {
                // An unchanged normal party returns before any request, so repeated calls with no
                // edits cost nothing.
                if (supporterManager.isNormalPartyChanged(partyType) == false)
                    return;

                if (MonoSingleton<GameManager>.instance.isOnline == false)
                {
                    // The offline update passes false and an empty source, marking the change as
                    // not confirmed by the server.
                    supporterManager.updateNormalParties(partyType, false, string.Empty);
                    return;
                }

                var memberCodes = supporterManager.getNormalParty(partyType).getMemberCodes();
                // Normal parties are sent as exactly two members in slots 1 and 2, so
                // getMemberCodes is expected to return at least two codes.
                SessionManager.instance.setPartyTwo(account.id, partyType,
                    1, memberCodes[0], 2, memberCodes[1],
                    (requestResultCode, value, retryCallback) =>
                    {
                        if (SessionManager.isOK(requestResultCode))
                        {
                            supporterManager.updateNormalParties(partyType, true, from);
                        }
                        else
                        {
                            // Timed-out failures send no error report; other failures log and send
                            // one naming each member's NPC group, and both kinds then go to
                            // requestErrorAction.
                            if (MonoSingleton<SessionManager>.instance.isTimedOut(requestResultCode.state) == false)
                            {
                                string errMsg = String.Empty;
                                // The report names each slot by position, for example " 1 :
                                // <group>, 2 : <group>".
                                errMsg = errMsg + " 1 : " + NpcCode.getNpcGroupCode(memberCodes[0]) + ", 2 : " + NpcCode.getNpcGroupCode(memberCodes[1]);

                                string title = "파티 세팅 도중에 문제발생 " + errMsg;
                                string body = "일반 파티";
                                Debug.logger.Log("<color=#00ffff>" + account.id + " " + title + " " + body + "</color>");
                                SessionManager.instance.sendError(account.id, title, body, (requestResultCode2, value2, retryCallback2) =>
                                {
                                });
                            }
                            SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        }

                        // The flag is cleared inside the response so any response, success or
                        // failure, allows the next save.
                        _requsetSetPartyNow = false;
                    }
                );
                // The flag is raised only after the request has been handed to SessionManager, and
                // only on the online path; early returns leave it untouched.
                _requsetSetPartyNow = true;
            }
            else if (PartyDef.isRaidParty(partyType))
            {
                // Raid changes are checked with no party type argument, unlike the normal party
                // check above.
                if (supporterManager.isRaidPartyChanged() == false)
                    return;

                if (MonoSingleton<GameManager>.instance.isOnline == false)
                {
                    supporterManager.updateRaidParties(partyType, false, string.Empty);
                    return;
                }

                var memberCodes = supporterManager.getRaidParty(partyType).getMemberCodes();

                // The raid member array is copied into a list because setPartyFive takes the
                // members as a List.
                List<DataCode.Value> DCL = new List<DataCode.Value>();
                for (int i = 0; i < memberCodes.Length; i++)
                {
                    DCL.Add(memberCodes[i]);
                }

                SessionManager.instance.setPartyFive(account.id, partyType, DCL,
                    (requestResultCode, value, retryCallback) =>
                    {
                        if (SessionManager.isOK(requestResultCode))
                        {
                            supporterManager.updateRaidParties(partyType, true, from);
                        }
                        else
                        {
                            if (MonoSingleton<SessionManager>.instance.isTimedOut(requestResultCode.state) == false)
                            {
                                string errMsg = String.Empty;
                                // Each member adds one " n : <group>," piece, numbered from 1, so
                                // a five-member raid report lists five slot entries.
                                for (int index = 0; index < memberCodes.Length; ++index)
                                {
                                    errMsg += " " + (index + 1) + " : " + NpcCode.getNpcGroupCode(memberCodes[index]) + ",";
                                }

                                string title = "파티 세팅 도중에 문제발생 " + errMsg;
                                string body = "레이드 파티";
                                Debug.logger.Log("<color=#00ffff>" + account.id + " " + title + " " + body + "</color>");
                                SessionManager.instance.sendError(account.id, title, body, (requestResultCode2, value2, retryCallback2) =>
                                {
                                });
                            }
                            SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        }
                        _requsetSetPartyNow = false;
                    }
                );
                _requsetSetPartyNow = true;
            }
        }

        /// <summary>
        /// Resets the avatar's job; on success the dialog is told of the new player code, and the
        /// fixed cost from PropertyTable is charged as Cash or SubCash by useCash instead of a
        /// server-returned amount.
        /// </summary>
        public void reqInitJob(DialogJobChange dialogJobChange, ulong avatarId, bool useCash)
        {
            SessionManager.instance.initJob(Account.instance.id, avatarId, useCash,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        Rs2.Protocol.JobChangeResult jobChangeResult = value;
                        dialogJobChange.jobChanged(jobChangeResult.playerCode, true);

                        if (useCash)
                        {
                            pushGameConfigToUse(ConsumableItemType.Value.Cash, PropertyTable.jobChangeCashCost);
                        }
                        else
                        {
                            pushGameConfigToUse(ConsumableItemType.Value.SubCash, PropertyTable.jobChangeSubCashCost);
                        }

                        // After a job change the auto-skill settings are reinitialized, and the
                        // message shown tells the user about that.
                        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_autoskill_jobchange"), null);

                        MonoSingleton<AutoSkillSettingController>.instance.skillInitialze(true);
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });
        }

        /// <summary>
        /// Changes the avatar to the target job and adds the supply equipment from the response to
        /// the account inventory, with no currency charge on this path.
        /// </summary>
        public void reqJobChange(DialogJobChange dialogJobChange, ulong avatarId, DataCode.Value targetPlayerCode)
        {
            SessionManager.instance.changeJob(Account.instance.id, avatarId, targetPlayerCode,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        Rs2.Protocol.JobChangeResult jobChangeResult = value;

                        dialogJobChange.jobChanged(jobChangeResult.playerCode, false);

                        //매니저는 안갖고 있으니 여기서 줄처럼 인벤에 넣어줌.
                        for (int index = 0; index < jobChangeResult.supplyItems.Count; ++index)
                        {
                            EquipTemplate template = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.
                                instance.getTemplate(jobChangeResult.supplyItems[index].itemDataCode);

                            // Supply items whose data code has no equip template are skipped
                            // instead of being added.
                            if (null == template)
                                continue;

                            // Each supply item keeps the id, level, lock state, rarity and
                            // revision point sent by the server.
                            EquipmentItem equipmentItem = new EquipmentItem(jobChangeResult.supplyItems[index].itemId, template,
                                jobChangeResult.supplyItems[index].level, jobChangeResult.supplyItems[index].lockState,
                                jobChangeResult.supplyItems[index].getRarity(), jobChangeResult.supplyItems[index].revisionPoint);

                            InventoryItem inventoryItem = equipmentItem;

                            Account.instance.inventory.addItem(inventoryItem);
                        }

                        MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_autoskill_jobchange"), null);

                        MonoSingleton<AutoSkillSettingController>.instance.skillInitialze(true);
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });
        }

        /// <summary>
        /// Uses an item on a pet; the request takes the item id before the pet id, and the optional
        /// callback runs only after success.
        /// </summary>
        public void reqUsePetItem(System.UInt64 petId, System.UInt64 itemId, Action callback)
        {
            SessionManager.instance.useItemPet(Account.instance.id, itemId, petId, (requestResultCode, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    if (null != callback) callback();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Loads the roulette reward list into the dialog; on failure the error is handled and the
        /// dialog closes.
        /// </summary>
        public void reqGetRouletteRewardList(DialogRoulette dialogRoulette)
        {
            SessionManager.instance.getRouletteRewards(Account.instance.id, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    dialogRoulette.setRewardList(value.items);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                    dialogRoulette.gevClose();
                }
            });
        }

        /// <summary>
        /// Loads the accrued weekly rewards; an empty list closes the dialog as a failure would.
        /// </summary>
        public void reqGetRouletteAccrueRewardList(DialogRoulette dialogRoulette)
        {
            SessionManager.instance.getRouletteWeeklyRewardInfo(Account.instance.id,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        if (value.list.Count == 0) //이 경우가 나오면안된다.
                            dialogRoulette.gevClose();
                        else
                            dialogRoulette.setAccrueRewardList(value.list);
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        dialogRoulette.gevClose();
                    }
                });
        }

        /// <summary>
        /// Plays the roulette with the account's current use count; on success the result goes to
        /// the dialog, the vending-machine quest count rises by one, and the optional callback
        /// runs.
        /// </summary>
        public void reqPlayRoulette(DialogRoulette dialogRoulette, Action playRoulette)
        {
            SessionManager.instance.playRoulette(Account.instance.id,
                Account.instance.rouletteInfo.useCount,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        dialogRoulette.setRouletteResult(value);
                        Account.instance.questMgr.addCount(QuestTargetType.OperateVendingMachineCount, 1);
                        if (playRoulette != null) playRoulette();
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        dialogRoulette.gevClose();
                    }
                });
        }

        /// <summary>
        /// Cash roulette variant: the same result and quest handling as reqPlayRoulette, with the
        /// cash cost read from the response.
        /// </summary>
        public void reqPlayCashRoulette(DialogRoulette dialogRoulette, Action playRoulette)
        {
            SessionManager.instance.playRouletteCash(Account.instance.id,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        dialogRoulette.setRouletteResult(value);
                        Account.instance.questMgr.addCount(QuestTargetType.OperateVendingMachineCount, 1);
                        if (playRoulette != null)
                        {
                            playRoulette();
                            pushGameConfigToUse(ConsumableItemType.Value.Cash, (uint) value.cashCost);
                        }
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        dialogRoulette.gevClose();
                    }
                });
        }

        /// <summary>
        /// Requests an enchant to the target level item.enchant plus increasedLevel, for example
        /// enchant 3 plus 2 asks for level 5.
        /// </summary>
        public void reqEnchantEquipment(ItemEnhance itemEnhance, EquipmentItem item, int increasedLevel)
        {
            SessionManager.instance.enchantEquipment(Account.instance.id, item.itemId, item.enchant + increasedLevel,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        // The consumed shard type is found by looking up the shard item the server
                        // names and comparing its code with the three shard codes from
                        // PropertyTable.
                        InventoryItem resultItme = Account.instance.inventory.getItemByItemId(value.shardId);
                        if (PropertyTable.weaponShardCode == resultItme.itemCode)
                        {
                            Account.instance.decreaseWeaponShard(value.shard_cost);
                        }
                        else if (PropertyTable.armorShardCode == resultItme.itemCode)
                        {
                            Account.instance.decreaseArmorShard(value.shard_cost);
                        }
                        else if (PropertyTable.accessoryShardCode == resultItme.itemCode)
                        {
                            // When the shard code matches none of the three, no shard count is
                            // lowered, while gold is still spent below.
                            Account.instance.decreaseAccessoryShard(value.shard_cost);
                        }

                        // Gold cost comes from the server response, and the effect is shown after
                        // the balances change.
                        pushGameConfigToUse(ConsumableItemType.Value.Gold, value.gold_cost);
                        itemEnhance.showEnhanceEffect(value.uid);
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                }
            );
        }

        /// <summary>
        /// Maximum-enchant variant: the same shard and gold deductions, and the maximum enhance
        /// popup closes before the effect shows.
        /// </summary>
        public void reqMaxEnchantEquipment(ItemEnhance itemEnhance, EquipmentItem item, int increasedLevel)
        {
            SessionManager.instance.maxEnchantEquipment(Account.instance.id, item.itemId, item.enchant + increasedLevel,
                (requestResultCode, value, retryCallBack) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    InventoryItem resultItme = Account.instance.inventory.getItemByItemId(value.shardId);
                    if (PropertyTable.weaponShardCode == resultItme.itemCode)
                    {
                        Account.instance.decreaseWeaponShard(value.shard_cost);
                    }
                    else if (PropertyTable.armorShardCode == resultItme.itemCode)
                    {
                        Account.instance.decreaseArmorShard(value.shard_cost);
                    }
                    else if (PropertyTable.accessoryShardCode == resultItme.itemCode)
                    {
                        Account.instance.decreaseAccessoryShard(value.shard_cost);
                    }

                    pushGameConfigToUse(ConsumableItemType.Value.Gold, value.gold_cost);
                    itemEnhance.gevCloseMaximumEnhance();
                    itemEnhance.showEnhanceEffect(value.uid);
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallBack);
                }
            }
            );
        }

        /// <summary>
        /// Levels up equipment either by spending one coupon of the given code or by paying the
        /// server-returned cash cost.
        /// </summary>
        public void reqItemLevelUp(ItemTooltip tooltip, EquipmentItem item, bool useCoupon, DataCode.Value couponCode)
        {
            SessionManager.instance.levelUpEquipment(Account.instance.id, item.itemId, useCoupon, couponCode,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        if (useCoupon)
                        {
                            Account.instance.inventory.decreaseAmount(couponCode, 1);
                        }
                        else
                        {
                            MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, value.cost);
                        }

                        // The local item takes the server's level, counts one more level-up and
                        // returns its enchant to 0, then the tooltip and inventory slot are
                        // redrawn.
                        item.level = value.level;
                        item.levelup_count++;
                        item.enchant = 0;

                        tooltip.updateItemInfo(item);
                        tooltip.inventorySlotUpdate(false);
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                }
            );
        }

        /// <summary>
        /// Asks for the buff of a campfire in a channel slot; nothing is sent unless the chat
        /// connection is up.
        /// </summary>
        public void reqGetCampfireBuff(Player player, ulong avatarId, uint channerId, byte slot)
        {
            if (MonoSingleton<ChatManager>.instance.isConnected)
            {
                SessionManager.instance.getCampfireBuff(Account.instance.id, avatarId, channerId, slot,
                    (requestResultCode, value, retryCallback) =>
                    {
                        if (SessionManager.isOK(requestResultCode))
                        {
                            // A response flagged invalid puts out the player's bonfire and returns
                            // before buffs are refreshed or any effect is shown.
                            if (value.isValid == false)
                            {
                                player.extinguishBonfire();
                                return;
                            }

                            if (MonoSingleton<BuffIconListInLobby>.hasInstance())
                                MonoSingleton<BuffIconListInLobby>.instance.reqBuffList();
                            // Both buff codes come back as numbers and are cast through int to
                            // data codes for the effect display.
                            AlertMessage.showCampfireEffect((DataCode.Value)(int)value.buffCode1, (DataCode.Value)(int)value.buffCode2);
                        }
                        else
                        {
                            SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        }
                    });
            }
        }

        /// <summary>
        /// Receives the guild campfire buff for the account's guild, then refreshes lobby buff
        /// icons if present and shows the guild campfire effect.
        /// </summary>
        public void reqRecvGuildCampfireBuff()
        {
            var account = Account.instance;
            SessionManager.instance.recvGuildCampfireBuff(account.id, account.guild.guildId,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        if (MonoSingleton<BuffIconListInLobby>.hasInstance())
                            MonoSingleton<BuffIconListInLobby>.instance.reqBuffList();
                        
                        AlertMessage.showGuildCampfireEfgfect((DataCode.Value)value.buffCode);
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });
        }

        /// <summary>
        /// Offers a fatigue recharge with two payment choices taken from the recharge shop item,
        /// refusing when fatigue is already at its maximum.
        /// </summary>
        public void tryRechargeFatigue()
        {
            var shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(PropertyTable.rechargeFatigue);
            var avatar = Account.instance.activeAvatar;
            if (avatar.fatigue >= avatar.getMaxFatigueLimit())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(
                    string.Format(L10n.getText("txt_msg_cant_charge_fatigue_full"), L10n.getText("txt_ui_fatigue")), null);
                return;
            }

            MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(
                shopItemTemplate.paymentMethod, shopItemTemplate.itemCost, 
                shopItemTemplate.paymentMethod2, shopItemTemplate.itemCost2,
                L10n.getText("txt_ui_purchase_charge_fatigue"),
                string.Format(L10n.getText("txt_msg_charge_fatigue"), L10n.getText("txt_ui_fatigue")), (actionType) =>
                {
                    // Only the two payment choices send a purchase; any other box action does
                    // nothing.
                    if (actionType == PaymentMessageBoxAction.UsePaymentType1)
                    {
                        reqChargeFatigue(PropertyTable.rechargeFatigue, shopItemTemplate.paymentMethod, shopItemTemplate.itemCost);
                    }
                    else if (actionType == PaymentMessageBoxAction.UsePaymentType2)
                    {
                        reqChargeFatigue(PropertyTable.rechargeFatigue, shopItemTemplate.paymentMethod2, shopItemTemplate.itemCost2);
                    }
                }, null);
        }

        /// <summary>
        /// Buys the shop item, spends the chosen currency, and credits the purchased item when the
        /// success message's callback runs.
        /// </summary>
        private void reqChargeFatigue(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint cost)
        {
            SessionManager.instance.buyItem(Account.instance.id, Account.instance.activeAvatar.id, shopItemCode, paymentMethod, cost,
            (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    // Only Cash and SubCash are charged here; any other payment method leaves
                    // balances unchanged.
                    if (paymentMethod == PaymentMethod.Cash)
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.Cash, cost);
                    }
                    else if (paymentMethod == PaymentMethod.SubCash)
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.SubCash, cost);
                    }

                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_shop_purchase_succeed"), (action) =>
                    {
                        DataCode.Value itemCode = (DataCode.Value)(int)value.item.itemCode;
                        uint amount = (uint)value.item.itemCount;

                        ShopItemTemplate rechargeFatigueTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(PropertyTable.rechargeFatigue);
                        // When the purchased item is the recharge target, the credited amount
                        // becomes the avatar's maximum fatigue instead of the server count; for
                        // example a count of 1 with a limit of 100 credits 100.
                        if (rechargeFatigueTemplate != null && rechargeFatigueTemplate.targetItemCode == itemCode)
                        {
                            amount = Account.instance.activeAvatar.getMaxFatigueLimit();
                        }

                        ConsumableItemType.Value type = ConsumableItemCode.getType((DataCode.Value)(int)value.item.itemCode);
                        this.pushGameConfig(type, amount);
                    });
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// Looks up the tutorial template for the category and returns its input data codes.
        /// </summary>
        public DataCode.Value[] getInputDataCodes(TutorialCategory category)
        {
            DataCode.Value tutorialCode = getTutorialCode(category);
            TutorialTemplate template = BaseDataTable<TutorialTable, TutorialTemplate, DataCode.Value>.instance.getTemplate(tutorialCode);

            return template.getInputDataCodes();
        }
        /// <summary>
        /// Returns the first input code, or Invalid when the template has no input array.
        /// </summary>
        public DataCode.Value getGetFirstInputDataCode(TutorialCategory category)
        {
            DataCode.Value[] codes = getInputDataCodes(category);

            if (null == codes)
                return DataCode.Value.Invalid;

            return codes[0]; //현재 세팅상으로 배열이 아니라 쓰면 그대로 선행되는거니 아닌지 잘 찾자.
        }

        /// <summary>
        /// Looks up the tutorial template for the category and returns its output data code.
        /// </summary>
        public DataCode.Value getOutputDataCode(TutorialCategory category)
        {
            DataCode.Value tutorialCode = getTutorialCode(category);
            TutorialTemplate template = BaseDataTable<TutorialTable, TutorialTemplate, DataCode.Value>.instance.getTemplate(tutorialCode);

            return template.outputDataCode;
        }

        /// <summary>
        /// Builds the tutorial code from a fixed type, the category cast to a byte, and step 0, so
        /// every category maps to its step-0 template.
        /// </summary>
        DataCode.Value getTutorialCode(TutorialCategory category)
        {
            byte type = 1; //Type은 1로 고정이다.
            byte ct = (byte)category;
            short no = 0; //아마 튜토 단계로 보이는데 여기선 0
            return TutorialCode.makeTutorialCode(type, ct, no);
        }
        /// <summary>
        /// Recomputes a player avatar's battle power and, only when it differs from the cached
        /// value, stores it locally and sends it to the server; non-player avatars are ignored.
        /// </summary>
        public void changedBattlePower(AvatarBase avatarbase)
        {
            int battlepower = 0;

            if (avatarbase.isPlayer)
            {

                battlepower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatarbase);
                if (battlepower != avatarbase.cachedBattlePower)
                {
                    // The local value is set before the request, so it stays changed even when the
                    // server call fails.
                    avatarbase.setBattlePower(battlepower);

                    SessionManager.instance.setBattlePower(Account.instance.id,
                            avatarbase.id, battlepower,
                            (requestResultCode, value, retryCallback) =>
                            {

                                if (SessionManager.isOK(requestResultCode))
                                {

                                }
                                else
                                {
                                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                                }
                            });
                }
            }
        }

        /// <summary>
        /// Slot 1 opens the gold purchase popup and slot 2 the cash or subcash one; the callback
        /// always receives null after a successful purchase, and other slot numbers show nothing.
        /// </summary>
        public void petSlotBuyPopup(int slot, Action<PetData> callback)
        {
            if (slot == 1)
            {
                petBuySlotPopupGold(() =>
                {
                    callback(null);
                });
            }
            else if (slot == 2)
            {
                petBuySlotPopupCash(() =>
                {
                    callback(null);
                });
            }
        }

        /// <summary>
        /// Offers the pet slot for SubCash or Cash with costs from PropertyTable; Exit cancels, the
        /// second choice buys with Cash and any other action buys with SubCash.
        /// </summary>
        void petBuySlotPopupCash(Action callback)
        {
            PaymentMethod payment1 = PaymentMethod.SubCash;
            PaymentMethod payment2 = PaymentMethod.Cash;

            uint cost1 = PropertyTable.getUint32("cost.pet.slot.open.subcash");
            uint cost2 = PropertyTable.getUint32("cost.pet.slot.open.cash");

            MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(payment1, cost1, payment2, cost2,
                L10n.getText("txt_ui_petinventoryexpand_title"), L10n.getText("txt_ui_petinventoryexpand_body"),
                (action) =>
                {
                    if (action == PaymentMessageBoxAction.Exit)
                        return;

                    if (action == PaymentMessageBoxAction.UsePaymentType2)
                    {
                        reqBuyPetSlot(payment2, cost2, callback);
                    }
                    else
                    {
                        reqBuyPetSlot(payment1, cost1, callback);
                    }
                }, null);
        }

        /// <summary>
        /// Offers the first pet slot for gold only, buying only when the box returns PurchaseOk.
        /// </summary>
        void petBuySlotPopupGold(Action callback)
        {
            //첫번째는 골드
            uint cost = PropertyTable.getUint32("cost.pet.first.slot.open.gold");
            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Gold, cost, L10n.getText("txt_ui_petinventoryexpand_title"), L10n.getText("txt_ui_petinventoryexpand_body"),
                (action) =>
                {
                    if (action == PaymentMessageBoxAction.PurchaseOk)
                    {
                        reqBuyPetSlot(PaymentMethod.Gold, cost, callback);
                    }
                }, null);
        }

        /// <summary>
        /// Buys a pet slot, telling the server only whether payment is Cash, so gold and subcash
        /// are both sent as false.
        /// </summary>
        void reqBuyPetSlot(PaymentMethod payment, uint cost, Action callback)
        {
            SessionManager.instance.buySlotPet(Account.instance.id, payment == PaymentMethod.Cash,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        // The slot count comes from the server result cast to a byte, and the cost
                        // is spent locally only after that update.
                        Account.instance.petSlot = (byte)value.result;
                        usePaymentMethod(payment, cost);
                        if (null != callback) callback();
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });
        }

        /// <summary>
        /// Spends the amount in the given payment method: gold, cash and subcash go through
        /// pushGameConfigToUse with dialog refresh, shards are lowered directly on Account, and
        /// unlisted methods change nothing.
        /// </summary>
        void usePaymentMethod(PaymentMethod paymentMethod, uint amount)
        {
            switch (paymentMethod)
            {
                case PaymentMethod.Gold:
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, amount);
                    break;
                case PaymentMethod.Cash:
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Cash, amount);
                    break;
                case PaymentMethod.SubCash:
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.SubCash, amount);
                    break;
                case PaymentMethod.WeaponShard:
                    Account.instance.decreaseWeaponShard(amount);
                    break;
                case PaymentMethod.ArmorShard:
                    Account.instance.decreaseArmorShard(amount);
                    break;
                case PaymentMethod.AccessoryShard:
                    Account.instance.decreaseAccessoryShard(amount);
                    break;
                case PaymentMethod.ReflectingShard:
                    Account.instance.decreaseReflectingShard(amount);
                    break;
            }
        }

        /// <summary>
        /// Warns about pets with no active points before running the callback; the names of the
        /// main and sub pet are added when their active points are zero or less.
        /// </summary>
        public void petActivePointWarningPopup(bool noPopup, Action callback) {
            string msg = "";
            Account account = Account.instance;
            if (null != account.mainPet && account.mainPet.activePoint <= 0)
            {
                msg += string.Format("[{0}]", L10n.getDataCodeName(account.mainPet.getNpcCode()));
            }
            if (null != account.subPet && account.subPet.activePoint <= 0) {
                msg += string.Format("[{0}]", L10n.getDataCodeName(account.subPet.getNpcCode()));
            }
            // With noPopup the callback runs at once, even when pets are depleted.
            if (noPopup)
            {
                callback();
                return;
            }

            if (msg == string.Empty)
            {
                callback();
                return;
            }

            msg += L10n.getText("txt_msg_pet_warningactivepoint");
            // The callback runs only when the user answers Yes; any other answer drops it.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(msg, (action) => {
                if (action == MessageBoxAction.Yes)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Composes a summon of the given grade; on success the compose stack for that grade is
        /// removed, the summon stone count is set to the server's absolute value, and the callback
        /// receives the resulting item code.
        /// </summary>
        public void reqSupporterCompose(ItemGrade.Value grade, Action<DataCode.Value> callback)
        {
            ItemGrade.Value gradeTemp = grade;
            Action<DataCode.Value> callbackTemp = callback;
            SessionManager.instance.composeSummon(Account.instance.id, (byte)gradeTemp,
                    (requestResultCode, value, retryCallback) =>
                    {
                        if (SessionManager.isOK(requestResultCode))
                        {
                            Account.instance.extinctionComposeStack(gradeTemp); //합성카드 갯수

                            //sstone 갱신
                            var summonStoneItem = Account.instance.getSummonStoneItem();
                            if (summonStoneItem != null)
                                summonStoneItem.setAmount(value.summonStone);

                            if (callbackTemp != null)
                                callbackTemp((DataCode.Value)value.itemCode);
                        }
                        else
                        {
                            SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        }
                    });
        }

        /// <summary>
        /// Sends the chosen cards and grade for composing and passes the whole server result to the
        /// callback, with no local state change here.
        /// </summary>
        public void reqCompose(ItemGrade.Value grade, List<ComposeCardItem> supporter_list, Action<ComposeResult> callback)
        {
            Action<ComposeResult> callbackTemp = callback;
            SessionManager.instance.compose(Account.instance.id, supporter_list, (byte)grade,
                    (requestResultCode, value, retryCallback) =>
                    {
                        if (SessionManager.isOK(requestResultCode))
                        {
                            if (callbackTemp != null)
                                callbackTemp(value);
                        }
                        else
                        {
                            SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                        }
                    });
        }
    }

}
