/*
 * Shows a confirmation box for moving or swapping experience between two supporters, checks the
 * preconditions when the player confirms, and sends the matching server request. open stores both
 * avatar codes, the change type and the payment method, then fills the labels; it must run before
 * gevReqExpChange, which reads those same fields. On confirm, ReqExpChange runs the check for the
 * current type and, if it passes, asks the server to unequip both supporters and then to change or
 * move experience. On success, the reply's experience values are written to the local supporters,
 * the cost is applied, the box hides itself and the callback registered through ExpChangeResult
 * runs.
 */
using UnityEngine;
using Rs2;
using Rs2.Protocol;
using System;

namespace Rs2
{
    /// <summary>
    /// One instance is reused: each open call overwrites the stored avatars, type and payment
    /// method, so a later confirm acts on the most recent open.
    /// </summary>
    public class ExpChangePayBox : MonoBehaviour
    {
        #region Serialize Field
        [SerializeField]
        private GUIExpChangePayBox guiLinker;
        [SerializeField]
        private GameObject exchangeArrow;
        [SerializeField]
        private GameObject movementArrow;
        #endregion

        #region private Field
        private DataCode.Value _leftAvatar;
        private DataCode.Value _rightAvatar;        
        /// <summary>
        /// Set through ExpChangeResult and invoked only after a successful change or movement
        /// reply, right after the box is hidden; it may stay null.
        /// </summary>
        private Action _callback;

        private ExpChangePopup.ExpChangeType _currentChangeType;
        private PaymentMethod _currentPaymentMethod;
        #endregion

        #region LifeCycle

        public void open(DataCode.Value left, DataCode.Value right, ExpChangePopup.ExpChangeType type, PaymentMethod paymentMethod)
        {
            _leftAvatar = left;           
            _rightAvatar = right;
            _currentChangeType = type; 
            _currentPaymentMethod = paymentMethod;
            updateUI();
        }
        #endregion

        /// <summary>
        /// Only stores the callback; it can be set before or after open because it is read only
        /// when a server reply arrives.
        /// </summary>
        public void ExpChangeResult(Action callback)
        {
            _callback = callback;
        }

        #region UI
        /// <summary>
        /// Any type other than ExChange takes the movement branch, and any payment method other
        /// than Cash shows the potion icon with a cost of "1", because one item is consumed per
        /// request.
        /// </summary>
        private void updateUI()
        {
            if (_currentChangeType == ExpChangePopup.ExpChangeType.ExChange)
            {
                guiLinker.title.text = L10n.getText("txt_msg_expchange_exchange");
                exchangeArrow.SetActive(true);
                movementArrow.SetActive(false);
                guiLinker.typeInfo.text = L10n.getText("txt_msg_expchange_exp_exchange");
                if (_currentPaymentMethod == PaymentMethod.Cash)
                {
                    guiLinker.paymentIcon.spriteName = "Cash";
                    guiLinker.cost.text = PropertyTable.costExpchangeExchange.ToString();
                }
                else
                {
                    guiLinker.paymentIcon.spriteName = "EXP_Switch";
                    guiLinker.cost.text = "1";
                }
            }
            else
            {
                guiLinker.title.text = L10n.getText("txt_msg_expchange_movement");
                exchangeArrow.SetActive(false);
                movementArrow.SetActive(true);
                guiLinker.typeInfo.text = L10n.getText("txt_msg_expchange_exp_movement");
                if (_currentPaymentMethod == PaymentMethod.Cash)
                {
                    guiLinker.paymentIcon.spriteName = "Cash";
                    guiLinker.cost.text = PropertyTable.costExpchangeMovement.ToString();
                }
                else
                {
                    guiLinker.paymentIcon.spriteName = "EXP_Giveall";
                    guiLinker.cost.text = "1";
                }
            }

            // Both supporters are looked up without a null check, so open must be given avatar
            // codes the account already holds.
            Supporter leftSupporter = Account.instance.getSupporter(_leftAvatar);
            Supporter rightSupporter = Account.instance.getSupporter(_rightAvatar);
            ItemGrade.Value leftGrade = NpcCode.getNpcGrade(NpcCode.getNpcGroupIndex(leftSupporter.dataCode));
            guiLinker.leftName.text = Colors.makeColorNGUIText(L10n.getDataCodeName(leftSupporter.dataCode), Colors.getGradeColor(leftGrade));
            ItemGrade.Value rightGrade = NpcCode.getNpcGrade(NpcCode.getNpcGroupIndex(rightSupporter.dataCode));
            guiLinker.rightName.text = Colors.makeColorNGUIText(L10n.getDataCodeName(rightSupporter.dataCode), Colors.getGradeColor(rightGrade));

            guiLinker.message.text = L10n.getText("txt_msg_expchange_unequipall");
        }
        #endregion

        #region CheckConditions
        /// <summary>
        /// Counts every equipped item on both supporters, for slot values from MainWeapon while the
        /// slot's integer value stays below 10, and reports full when the free space is smaller
        /// than that count. Example: 100 slots holding 95 items leaves 5 free, so 6 equipped items
        /// in total makes this return true and blocks the request.
        /// </summary>
        private bool checkInventoryIsFull(Supporter lSupporter, Supporter rSupporter)
        {
            int unequipslotcount = 0;
            EquipSlot.Value equipSlot = EquipSlot.Value.MainWeapon;
            for (; (int)equipSlot < 10; ++equipSlot)
            {
                if (lSupporter.getEquippedItem(equipSlot) != null)
                    ++unequipslotcount;
                if (rSupporter.getEquippedItem(equipSlot) != null)
                    ++unequipslotcount;
            }
            // Free space is the inventory's equip slot count minus its current item count; an
            // exact fit (free space equal to the count) still passes.
            return Account.instance.inventory.getEquipSlotCount() - Account.instance.inventory.getItemCount() < unequipslotcount;
        }

        /// <summary>
        /// Checks run in a fixed order and only the first failing one is shown to the player as an
        /// OK message. A swap is refused when both supporters have the same experience, because
        /// swapping would change nothing.
        /// </summary>
        private bool checkContenInfoExchange(PaymentMethod payment)
        {
            Account account = Account.instance;
            Supporter rightSupporter = account.getSupporter(_leftAvatar);
            Supporter leftSupporter = account.getSupporter(_rightAvatar);
            if (rightSupporter.currentExperience == leftSupporter.currentExperience)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_expchange_sameexp"), null);
                return false;
            }
            if(checkInventoryIsFull(rightSupporter, leftSupporter) )
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_expchange_inventoryfull"), null);
                return false;
            }

            // The cash cost checked here is the same table value updateUI shows for an exchange.
            if (payment == PaymentMethod.Cash && !account.hasEnoughPayment(PaymentMethod.Cash, PropertyTable.costExpchangeExchange))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_prefix_not_enough_cash"), null);
                return false;
            }
            // Only a count of exactly zero fails; this is the item code that useCost consumes for
            // this payment method.
            if (payment == PaymentMethod.ExpExchangePotion && account.inventory.getItemAmount(ConsumableItemCode.getDataCode(1, 401)) == 0)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_expchange_nothingexchangepotion"), null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The checks treat the right supporter as the receiver and the left as the giver. Movement
        /// is refused when the receiver is already at or above the table's max experience, or when
        /// the giver has none. Both messages format the supporter's name in its grade colour.
        /// </summary>
        private bool checkContenInfoMovement(PaymentMethod payment)
        {
            Account account = Account.instance;
            Supporter leftSupporter = account.getSupporter(_leftAvatar);
            Supporter rightSupporter = account.getSupporter(_rightAvatar);

            var experienceMgr = BaseDataTable<ExpTable, ExpTemplate, int>.instance;
            if (rightSupporter.currentExperience >= experienceMgr.getMaxExp())
            {
                ItemGrade.Value rightGrade = NpcCode.getNpcGrade(NpcCode.getNpcGroupIndex(rightSupporter.dataCode));
                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_expchange_maxexp"), Colors.makeColorNGUIText(L10n.getDataCodeName(rightSupporter.dataCode), Colors.getGradeColor(rightGrade))), null);
                return false;
            }
            if (leftSupporter.currentExperience == 0)
            {
                ItemGrade.Value leftGrade = NpcCode.getNpcGrade(NpcCode.getNpcGroupIndex(leftSupporter.dataCode));
                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_expchange_nothingexp"), Colors.makeColorNGUIText(L10n.getDataCodeName(leftSupporter.dataCode), Colors.getGradeColor(leftGrade))), null);
                return false;
            }
            if (checkInventoryIsFull(leftSupporter, rightSupporter))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_expchange_inventoryfull"), null);
                return false;
            }

            // Potion payments skip this block; the potion check below applies only to
            // ExpMovementPotion.
            if (payment == PaymentMethod.Cash)
            {
                if (!account.hasEnoughPayment(PaymentMethod.Cash, PropertyTable.costExpchangeMovement))
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_prefix_not_enough_cash"), null);
                    return false;
                }
            }
            if (payment == PaymentMethod.ExpMovementPotion && account.inventory.getItemAmount(ConsumableItemCode.getDataCode(1, 402)) == 0)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_expchange_nothingmovepotion"), null);
                return false;
            }
            return true;
        }
        #endregion

        #region ReqExp
        /// <summary>
        /// Both unequip requests are sent before the change request, and this method does not wait
        /// for their replies before sending it. The supporters are looked up by the stored avatars
        /// and passed by supporterId.
        /// </summary>
        private void reqExpExChange(PaymentMethod payment)
        {
            Supporter rs = Account.instance.getSupporter(_leftAvatar);
            Supporter ls = Account.instance.getSupporter(_rightAvatar);

            reqUnequipAll(_leftAvatar);
            reqUnequipAll(_rightAvatar);

            MonoSingleton<SessionManager>.instance.changeExp(
                Account.instance.id,
                payment,
                rs.supporterId,
                ls.supporterId,
                delegate (RequestResultCode requestResultCode, MetastasizeResult value, Action retryCallback) {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        // The cost applied comes from the server reply's goods field rather than
                        // from the table value shown in the UI.
                        useCost(payment, (uint)value.goods);

                        for (int i = 0; i < value.list.Count; ++i)
                        {
                            // Reply entries are matched by supporterId through findNpcByGroupCode;
                            // an entry with no local match is skipped, not treated as an error.
                            Supporter supporter = Account.instance.findNpcByGroupCode(value.list[i].supporterId);
                            if (supporter == null)
                                continue;
                            supporter.setExp((ulong)value.list[i].exp);
                        }
                        gevClose();
                        if (_callback != null)
                            _callback();
                    }
                    else
                    {
                        // On failure the box stays open and the callback is not run; the retry
                        // callback from the reply is passed to the shared error handler.
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    }
                }
            );
        }

        /// <summary>
        /// Follows the same steps as reqExpExChange but calls metastasizeExp. Both request methods
        /// share one reply type, and the updated experience values come from the reply list.
        /// </summary>
        private void reqExpMovement(PaymentMethod payment)
        {
            Supporter rs = Account.instance.getSupporter(_leftAvatar);
            Supporter ls = Account.instance.getSupporter(_rightAvatar);

            reqUnequipAll(_leftAvatar);
            reqUnequipAll(_rightAvatar);

            MonoSingleton<SessionManager>.instance.metastasizeExp(
                Account.instance.id,
                payment,
                rs.supporterId,
                ls.supporterId, 
                delegate (RequestResultCode requestResultCode, MetastasizeResult value, Action retryCallback) {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        uint goods = (uint)value.goods;

                        useCost(payment, goods);

                        for (int i = 0; i < value.list.Count; ++i)
                        {
                            Supporter supporter = Account.instance.findNpcByGroupCode(value.list[i].supporterId);
                            if (supporter == null)
                                continue;
                            supporter.setExp((ulong)value.list[i].exp);
                        }

                        gevClose();

                        if (_callback != null)
                            _callback();
                    }
                    else
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    }
                }
            );
        }
        #endregion

        /// <summary>
        /// Dispatches on the type stored by open. When a check fails, its message has already been
        /// shown and no request is sent.
        /// </summary>
        private void ReqExpChange()
        {
            if (_currentChangeType == ExpChangePopup.ExpChangeType.ExChange)
            {
                if (!checkContenInfoExchange(_currentPaymentMethod))
                    return;
                reqExpExChange(_currentPaymentMethod);
            }
            else
            {
                if (!checkContenInfoMovement(_currentPaymentMethod))
                    return;
                reqExpMovement(_currentPaymentMethod);
            }
        }

        /// <summary>
        /// The local supporter is updated only from the server's list of unequipped item uids. For
        /// each uid the slot is looked up and cleared into the account inventory, then stats are
        /// recalculated once at the end.
        /// </summary>
        private void reqUnequipAll(DataCode.Value supporterid)
        {
            Supporter supporter = Account.instance.getSupporter(supporterid);
            MonoSingleton<SessionManager>.instance.unequipAll(
                Account.instance.id,
                supporter.supporterId,
                1,
                delegate (RequestResultCode requestResultCode, UnEquipAllResult value, Action retryCallback) {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        for (int i = 0; i < value.unequips.Count; ++i)
                        {
                            ItemIdStruct itemIdStruct = value.unequips[i];
                            EquipSlot.Value slot = supporter.getItemSlot(itemIdStruct.uid);
                            supporter.unequip(slot, Account.instance.inventory);
                        }
                        supporter.updateStats(null, false, false);
                    }
                    else
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    }
                }
            );
        }

        /// <summary>
        /// For Cash the amount is passed on as the server returned it; for either potion, exactly
        /// one item is used and the cost argument is ignored. Any other payment method changes
        /// nothing here.
        /// </summary>
        private void useCost(PaymentMethod payment, uint cost)
        {
            if (payment == PaymentMethod.Cash)
            {
                MonoSingleton<ContentManager>.instance.setCashwithUIEffect(cost);
            }
            else if (payment == PaymentMethod.ExpMovementPotion)
            {
                Account.instance.inventory.use(ConsumableItemCode.getDataCode(1, 402), 1);
            }
            else if (payment == PaymentMethod.ExpExchangePotion)
            {
                Account.instance.inventory.use(ConsumableItemCode.getDataCode(1, 401), 1);
            }
        }

        #region Event
        /// <summary>
        /// Public entry for the confirm button; all checking and sending happens in ReqExpChange.
        /// </summary>
        public void gevReqExpChange()
        {
            ReqExpChange();
        }

        /// <summary>
        /// Hides the box without clearing the stored state; it is also called after a successful
        /// reply, before the callback runs.
        /// </summary>
        public void gevClose()
        {
            gameObject.SetActive(false);
        }
        #endregion

        /// <summary>
        /// Serialized so the label and sprite references can be assigned in the inspector through
        /// the guiLinker field; updateUI writes to every one of them.
        /// </summary>
        [Serializable]
        public struct GUIExpChangePayBox
        {
            public UILabel title;
            public UILabel leftName;
            public UILabel rightName;
            public UILabel message;
            public UISprite paymentIcon;
            public UILabel cost;
            public UILabel typeInfo;
        }

    }
}
