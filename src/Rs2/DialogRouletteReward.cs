/*
 * Shows one roulette prize: update fills the icon and its caption, keeps a callback and replays
 * the fade-in, and gevClose runs that callback before hiding the dialog.
 */
namespace Rs2
{
    using System;
    using Rs2.Protocol;
    using UnityEngine;

    public class DialogRouletteReward : MonoBehaviour
    {
        [SerializeField]
        private ItemIconManager itemIcon;
        [SerializeField]
        private TweenAlpha _tweenAlpha;
        private Action _callback;

        public void gevClose()
        {
            // The callback is never cleared, so a second gevClose without a new update runs the
            // same callback again.
            if (this._callback != null)
            {
                this._callback();
            }
            base.gameObject.SetActive(false);
        }

        public void update(ItemInfo itemInfo, Action callback)
        {
            this.itemIcon.setItemInfo(itemInfo.itemDataCode);
            this.setIconName(itemInfo.itemDataCode, (uint) itemInfo.itemCount);
            this._callback = callback;
            // Resetting first makes the fade restart from its start value each time the dialog is
            // reused.
            this._tweenAlpha.ResetToBeginning();
            this._tweenAlpha.PlayForward();
        }

        private void setIconName(DataCode.Value itemDataCode, uint amount)
        {
            // Counts of 0 or 1 show the bare item name; a count of 3 puts the localized number and
            // the name into the reward text.
            if (amount > 1)
            {
                this.itemIcon.setItemDesc(string.Format(L10n.getText("txt_msg_roulette_getreward"), L10n.toIntString<uint>(amount), ContentHelper.Item.getItemName(itemDataCode)));
            }
            else
            {
                this.itemIcon.setItemDesc(ContentHelper.Item.getItemName(itemDataCode));
            }
        }
    }
}
