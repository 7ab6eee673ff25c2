/*
 * Holds the state and callbacks behind the item tooltip's delayed actions. Each nested class pairs
 * the tooltip (owner) with the values it needs later, when a server response, a message box choice
 * or a payment choice arrives. Server callbacks check the result code with SessionManager.isOK,
 * apply the change locally on success, and otherwise pass the code and retry callback to
 * requestErrorAction. Confirmation callbacks act only on the Yes choice. A hand-written enumerator
 * waits frame by frame until the myth option effect stops, and the file also declares a compare
 * enum and the tooltip's delegate types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    public partial class ItemTooltip : MonoBehaviour
    {
        private sealed partial class ThirdCombatPowerAlertScope
        {
            internal int currentBattlePower;

            internal ItemTooltip owner;

            internal void showCombatPowerChange()
            {
                // Shows the signed change against the value stored on the owner beforehand; for
                // example 1200 now against 1000 before shows +200. The owner's _beforeBattlePower
                // must be set before this runs.
                AlertMessage.showCombatPower(currentBattlePower - owner._beforeBattlePower);
            }
        }

        private sealed class CombatPowerAlertScope
        {
            internal int currentBattlePower;

            internal ItemTooltip owner;

            internal void showCombatPowerChange()
            {
                AlertMessage.showCombatPower(currentBattlePower - owner._beforeBattlePower);
            }
        }

        private sealed class EquipCostumeScope
        {
            internal AvatarBase avatar;

            internal ItemTooltip owner;

            /// <summary>
            /// On success the avatar wears the returned costume code, inventory slots are
            /// refreshed, the result is shown and the tooltip closes. On failure nothing local
            /// changes, and retryCallback lets the error handler resend the request.
            /// </summary>
            internal void onEquipCostumeResult(RequestResultCode requestResultCode, Rs2.Protocol.EquipCostumeResult value, Action retryCallback)
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    avatar.wearCostume(value.costume_code);
                    owner.inventorySlotUpdate(true);
                    owner.showEquipResult();
                    owner.closeTooltip(null);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }
            }
        }

        private sealed class UnequipCostumeScope
        {
            internal AvatarBase avatar;

            internal ItemTooltip owner;

            /// <summary>
            /// Mirrors the equip callback but removes the costume; the PublicResult value is not
            /// read.
            /// </summary>
            internal void onUnequipCostumeResult(RequestResultCode requestResultCode, Rs2.Protocol.PublicResult value, Action retryCallback)
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    avatar.unwearCostume();
                    owner.inventorySlotUpdate(true);
                    owner.showEquipResult();
                    owner.closeTooltip(null);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }
            }
        }

        private sealed class SellConfirmScope
        {
            internal EquipmentItem item;

            internal ItemTooltip owner;

            /// <summary>
            /// Any choice other than Yes, such as No or closing the box, leaves the item unsold.
            /// </summary>
            internal void onSellConfirm(MessageBoxAction action)
            {
                if (action == MessageBoxAction.Yes)
                {
                    owner.doSellItem(item);
                }
            }
        }

        private sealed class DisassembleConfirmScope
        {
            internal EquipmentItem item;

            internal ItemTooltip owner;

            /// <summary>
            /// Passes only the item's id, so the item must still be the one the confirmation was
            /// opened for.
            /// </summary>
            internal void onDisassembleConfirm(MessageBoxAction action)
            {
                if (action == MessageBoxAction.Yes)
                {
                    owner.doDisassemble(item.itemId);
                }
            }
        }

        private sealed class SecondCombatPowerAlertScope
        {
            internal int currentBattlePower;

            internal ItemTooltip owner;

            internal void showCombatPowerChange()
            {
                AlertMessage.showCombatPower(currentBattlePower - owner._beforeBattlePower);
            }
        }

        private sealed class DetachPrefixScope
        {
            internal PrefixSlot slot;

            internal ItemTooltip owner;

            /// <summary>
            /// The first payment button detaches with SubCash and the second with Cash. Any other
            /// choice sends no request.
            /// </summary>
            internal void onPaymentSelected(PaymentMessageBoxAction clickedType)
            {
                if (clickedType == PaymentMessageBoxAction.UsePaymentType1)
                {
                    owner.reqDetachPrefix(slot, PaymentMethod.SubCash);
                }
                else if (clickedType == PaymentMessageBoxAction.UsePaymentType2)
                {
                    owner.reqDetachPrefix(slot, PaymentMethod.Cash);
                }
            }
        }

        /// <summary>
        /// Coroutine that dims the screen while the myth option effect plays, then clears the dim
        /// and runs the result callback once the effect has stopped.
        /// </summary>
        private sealed class MythOptionEffectRoutine : IEnumerator, IDisposable, IEnumerator<object>
        {
            internal Action result;

            internal ItemTooltip owner;

            internal object current;

            internal bool disposing;

            /// <summary>
            /// Zero means not yet started, one means waiting on the effect, and -1 means finished
            /// or disposed.
            /// </summary>
            internal int state;

            public bool MoveNext()
            {
                int previousState = state;
                // State is set to -1 before the work runs, so only an explicit assignment below
                // keeps the routine alive.
                state = -1;
                switch (previousState)
                {
                    case 0:
                        // The dim is turned on only on the first step; later steps skip straight
                        // to the playing check.
                        owner.mythEffectDim.SetActive(true);
                        break;
                    case 1:
                        break;
                    default:
                        return false;
                }

                // While the effect plays, yielding null makes Unity call MoveNext again on the
                // next frame. If Dispose has run, state stays -1 and the following MoveNext ends
                // the routine.
                if (owner.mythOptionEffect.isPlaying)
                {
                    current = null;
                    if (!disposing)
                    {
                        state = 1;
                    }

                    return true;
                }

                owner.mythEffectDim.SetActive(false);
                // The result callback runs before stopOptionCoroutine, so it sees the owner's
                // coroutine state unchanged.
                result();
                owner.stopOptionCoroutine();
                state = -1;
                return false;
            }

            object IEnumerator<object>.Current
            {
                get
                {
                    return current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            public void Dispose()
            {
                // Any later MoveNext falls to the default case and returns false without running
                // result.
                disposing = true;
                state = -1;
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }
        }

        private sealed class ConsumableItemScope
        {
            /// <summary>
            /// Shared by UseConsumableScope, which reaches the item and the owner through this
            /// object.
            /// </summary>
            internal ConsumableItem consumableitem;

            internal ItemTooltip owner;
        }

        private sealed class UseConsumableScope
        {
            internal Account account;

            internal Avatar avatar;

            internal ConsumableItemScope itemScope;

            internal void onUseResult(RequestResultCode requestResultCode, Action retryCallback)
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    // Removes exactly one of the used item from the inventory by item code.
                    account.inventory.decreaseAmount(itemScope.consumableitem.itemCode, 1);
                    uint maxFatigueLimit = avatar.getMaxFatigueLimit();
                    // Grants the Shoes value equal to the avatar's maximum fatigue limit.
                    account.gain(ConsumableItemType.Value.Shoes, maxFatigueLimit);
                    // actionSlotUpdate is optional, so it is invoked only when a handler is set.
                    if (itemScope.owner.actionSlotUpdate != null)
                    {
                        itemScope.owner.actionSlotUpdate(false);
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }
            }
        }

        private sealed class LevelupPaymentScope
        {
            internal uint levelupCost;

            internal EquipmentItem item;

            internal ItemTooltip owner;

            internal void onPaymentSelected(PaymentMessageBoxAction clickedType)
            {
                if (clickedType == PaymentMessageBoxAction.UsePaymentType1)
                {
                    // Cash is checked on the client first. For example, with a cost of 50 and 30
                    // cash the shop opens on its Cash tab and no level-up request is sent.
                    if (levelupCost <= Singleton<Account>.instance.cash)
                    {
                        MonoSingleton<ContentManager>.instance.reqItemLevelUp(owner, item, false, DataCode.Value.Invalid);
                    }
                    else
                    {
                        MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Cash);
                    }
                }
                else if (clickedType == PaymentMessageBoxAction.UsePaymentType2)
                {
                    // The coupon popup is activated under the tooltip's parent, and
                    // _equipLevelupObject is passed by ref so that an already created popup object
                    // can be reused.
                    owner._levelupCouponPopup = GUIObject.activate<DialogEquipItemLevelupCouponPopup>(ref owner._equipLevelupObject, "EquipLevelup_Popup", owner.transform.parent);
                    owner._levelupCouponPopup.openLevelupCouponPopup(item, owner);
                }
            }
        }

        private sealed class LockResultScope
        {
            internal EquipmentItem item;

            internal ItemTooltip owner;

            internal void onLockResult(RequestResultCode requestResultCode, Rs2.Protocol.LockResult value, Action retryCallback)
            {
                if (!SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    return;
                }

                // A response whose uid is not this item's id is ignored, so the lock state of a
                // different item is never overwritten.
                if (item.itemId != value.uid)
                {
                    return;
                }

                item.lockState = value.lockState;
                // Redraws the tooltip with the new lock state, then refreshes the equipment
                // dialog's inventory if such a dialog exists in the scene.
                owner.showStatusofItem(owner._avatarBase, item, true);
                DialogEquipment dialogEquipment = UnityEngine.Object.FindObjectOfType<DialogEquipment>();
                if (dialogEquipment != null)
                {
                    dialogEquipment.refreshInventory();
                }
            }
        }

        private sealed class LockConfirmScope
        {
            internal EquipmentItem item;

            /// <summary>
            /// The lock state to request, fixed when the confirmation box was opened.
            /// </summary>
            internal byte targetState;

            internal ItemTooltip owner;

            internal void onLockConfirm(MessageBoxAction clickedType)
            {
                if (clickedType == MessageBoxAction.Yes)
                {
                    owner.reqSetLockState(item, targetState);
                }
            }
        }

        /// <summary>
        /// Marks which side of an item comparison the tooltip shows, or None when it shows no
        /// comparison.
        /// </summary>
        public enum CompareType
        {
            None,
            Base,
            Target
        }

        /// <summary>
        /// Callback for showing two items side by side for one equip slot; isRightRingCompare
        /// defaults to false.
        /// </summary>
        public delegate void dDisplayCompare(EquipSlot.Value equipSlot, InventoryItem left, InventoryItem right, BaseCharacter character, AvatarBase avatarBase, bool myInfo, bool isRightRingCompare = false);

        public delegate ItemEnhance dOpenItemEnhance();

        public delegate PrefixController dOpenPrefixController();

        public delegate CostumeEnhance dOpenCostumeEnhance();
    }
}
