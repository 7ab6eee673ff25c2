/*
 * Shows queued sales popups one after another inside one dialog. onActivateDialogMenu resets the
 * counter, caps the number shown at the smaller of the account's popup count and
 * PropertyTable.maxSalesPopup, and opens the first. Each closeDialogMenu hides the current popup,
 * advances the counter and either opens the next or really closes the dialog once the cap is
 * reached. Each popup appears a frame later from a coroutine, which close and reactivation both
 * stop.
 */
namespace Rs2
{
    using System.Collections;
    using UnityEngine;

    public class DialogSalesPopup : DialogBase
    {
        private GameObject _salesPopupObject;
        private SalesPopup _salesPopup;
        private int _openCount;
        private int _maxCount;
        private DataCode.Value _thisShopItemCode;
        private Coroutine _popSalesPopupCoroutine;

        public override void closeDialogMenu()
        {
            if (this._popSalesPopupCoroutine != null)
            {
                base.StopCoroutine(this._popSalesPopupCoroutine);
                this._popSalesPopupCoroutine = null;
            }
            if (null != this._salesPopup)
            {
                this._salesPopup.gameObject.SetActive(false);
                this._salesPopup = null;
            }
            // Every close counts, including the one openPopup makes for an invalid code; with
            // _maxCount 2 the second close calls the base close.
            this._openCount++;
            if (this._openCount >= this._maxCount)
            {
                base.closeDialogMenu();
            }
            else
            {
                // The shown item is handed to removeItemFromSalesPopup only when another popup
                // follows.
                if (DataCode.isValid(this._thisShopItemCode))
                {
                    Singleton<Account>.instance.removeItemFromSalesPopup(this._thisShopItemCode);
                }
                this.openPopup();
            }
        }

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            if (this._popSalesPopupCoroutine != null)
            {
                base.StopCoroutine(this._popSalesPopupCoroutine);
                this._popSalesPopupCoroutine = null;
            }
            this._openCount = 0;
            this._thisShopItemCode = DataCode.Value.Invalid;
            int count = Singleton<Account>.instance.getSalesPopupsCount();
            // Five queued with a limit of 3 gives 3; two queued gives 2.
            this._maxCount = PropertyTable.maxSalesPopup <= count ? ((int) PropertyTable.maxSalesPopup) : count;
            Settings.setOpenSalesPopupFlag(false);
            this.openPopup();
        }

        private IEnumerator popSalesPopup(DataCode.Value shopItemCode)
        {
            // The popup is built on the next frame, after the calling method has returned.
            yield return null;
            this._salesPopup = GUIObject.activate<SalesPopup>(ref this._salesPopupObject, "SalesPopup_Single", base.transform);
            this._salesPopup.setSalesPopupInfo(shopItemCode, false);
            this._salesPopup.setDialogSalesPopup(this);
        }

        private void openPopup()
        {
            DataCode.Value salesPopup = Singleton<Account>.instance.getSalesPopup(this._openCount);
            if (DataCode.isValid(salesPopup))
            {
                this._popSalesPopupCoroutine = base.StartCoroutine(this.popSalesPopup(salesPopup));
                // The order and code are recorded when the coroutine starts, before the popup is
                // visible; _thisShopItemCode is what the next close removes.
                Settings.setSalesPopupOrder(this._openCount, salesPopup);
                this._thisShopItemCode = salesPopup;
            }
            else
            {
                // closeDialogMenu still increments the counter, so repeated invalid codes end once
                // _maxCount is reached.
                this.closeDialogMenu();
            }
        }
    }
}
