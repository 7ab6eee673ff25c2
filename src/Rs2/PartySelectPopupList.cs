/*
 * Drives a party dropdown: a base label names the current party, and toggling shows a list of
 * PartySelectPopupButton entries. Each opening refills the buttons from the category of the
 * serialized _partyType. Picking a button reports its type through the callback set by
 * setSelectParty, then relabels and closes the list.
 */
using UnityEngine;

namespace Rs2
{
    public class PartySelectPopupList : MonoBehaviour
    {
        public delegate void dSelectParty(PartyType partyType);

        [SerializeField]
        private GameObject _popupList;
        [SerializeField]
        private UILabel _poupListBaseLabel;
        [SerializeField]
        private PartyType _partyType;
        [SerializeField]
        private PartySelectPopupButton[] _popupListButtons;

        private dSelectParty _selectParty;

        public void setPartyType(PartyType partyType)
        {
            selectPartytypeUI(partyType);
        }

        public void setSelectParty(dSelectParty selectParty)
        {
            _selectParty = selectParty;
        }

        public void gevOpenFilterPopup()
        {
            if (!_popupList.activeInHierarchy)
            {
                // Refreshed on every opening so the dots and selection sprites reflect the current
                // SupporterManager state.
                initPartyType();
                _popupList.SetActive(true);
            }
            else
                _popupList.SetActive(false);
        }

        /// <summary>
        /// Without a registered callback nothing happens and the list stays open; with one, the
        /// callback runs before the label update.
        /// </summary>
        public void gevSelectParty(PartySelectPopupButton button)
        {
            if (null != _selectParty)
            {
                _selectParty(button.partyType);
                selectPartytypeUI(button.partyType);
            }
        }

        private void selectPartytypeUI(PartyType partyType)
        {
            if (PartyDef.isNormalParty(partyType))
            {
                int idx = (int)partyType - 1 + 1;
                _poupListBaseLabel.text = string.Format("{0} {1}", L10n.getText("txt_ui_normal_party"), idx.ToString());
            }
            else if (PartyDef.isRaidParty(partyType))
            {
                int idx = (int)partyType - 11 + 1;
                _poupListBaseLabel.text = string.Format("{0} {1}", L10n.getText("txt_ui_raid_party"), idx.ToString());
            }
            // Closes the list for any type, so setPartyType also hides an open list; a type of
            // neither kind leaves the label unchanged.
            _popupList.SetActive(false);
        }

        private void initPartyType()
        {
            // Only the category of _partyType matters: the buttons start at the first party of
            // that kind, or at None if it is neither; setPartyType does not change _partyType.
            PartyType partyType = PartyType.None;
            if (PartyDef.isNormalParty(_partyType))
                partyType = PartyType.NormalParty1;
            else if (PartyDef.isRaidParty(_partyType))
                partyType = PartyType.RaidParty1;

            int count = _popupListButtons.Length;
            for (var i = 0; i < count; i++)
            {
                _popupListButtons[i].setType(partyType);
                // Button i gets the first type plus i, so with three raid buttons they show
                // RaidParty1 and the next two enum values.
                partyType += 1;
            }
        }
    }
}
