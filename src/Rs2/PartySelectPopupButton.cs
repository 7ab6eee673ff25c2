/*
 * Shows one party choice in a dropdown: its localized numbered name, a row of role-coloured dots
 * for its members, and a background sprite marking whether it is the party currently chosen in
 * SupporterManager. setType does all of this in one call: it stores the type, then
 * getMemberFormation fetches the party from SupporterManager and asks getRoleColor for each
 * member's dot. Normal and raid parties take separate branches throughout.
 */
using UnityEngine;

namespace Rs2
{
    public class PartySelectPopupButton : MonoBehaviour
    {
        [SerializeField]
        public UILabel partyName;
        [SerializeField]
        public string selectedSpriteName;
        [SerializeField]
        public string deselectedSpriteName;
        [SerializeField]
        private UILabel _formationLabel;
        [SerializeField]
        private UIButton _bgSprite;
        
        private PartyType _partyType;

        public PartyType partyType
        {
            get { return _partyType; }
            private set { _partyType = value; }
        }

        public void setType(PartyType type)
        {
            partyType = type;
            _formationLabel.text = getMemberFormation();
            // Default to the selected sprite; each party branch below replaces it, so a type that
            // is neither normal nor raid keeps this sprite and also leaves the name label
            // untouched.
            _bgSprite.normalSprite = selectedSpriteName;

            var supporterManager = Singleton<SupporterManager>.instance;
            if (PartyDef.isNormalParty(partyType))
            {
                // The -1 and +1 cancel, so the shown number is the enum value itself, e.g. an enum
                // value of 3 shows as 3.
                int idx = (int)partyType - 1 + 1;
                partyName.text = string.Format("{0} {1}", L10n.getText("txt_ui_normal_party"), idx.ToString());

                if (supporterManager.selectedNormalPartyType != partyType) _bgSprite.normalSprite = deselectedSpriteName;
                else _bgSprite.normalSprite = selectedSpriteName;
            }
            else if (PartyDef.isRaidParty(partyType))
            {
                // Shifts raid values so that an enum value of 11 is shown as 1 and 12 as 2.
                int idx = (int)partyType - 11 + 1;
                partyName.text = string.Format("{0} {1}", L10n.getText("txt_ui_raid_party"), idx.ToString());

                if (supporterManager.selectedRaidPartyType != partyType) _bgSprite.normalSprite = deselectedSpriteName;
                else _bgSprite.normalSprite = selectedSpriteName;
            }
        }
        
        private string getMemberFormation()
        {
            var supporterManager = Singleton<SupporterManager>.instance;

            // Stays empty when the type is neither normal nor raid, giving a blank formation
            // label.
            string memberFormation = "";
            if (PartyDef.isNormalParty(partyType))
            {
                NormalParty normalParty = supporterManager.getNormalParty(partyType);
                // Normal parties show two slots and raid parties five; an empty slot gets a white
                // hollow circle in NGUI colour markup, so the row always has one mark per slot.
                for (int i = 0; i < 2; i++)
                {
                    var supporterCode = normalParty.getMemberCode(i);
                    if (!DataCode.isValid(supporterCode))
                    {
                        memberFormation+="[ffffff]○[-]";
                        continue;
                    }
                    memberFormation += getRoleColor(supporterCode);
                }
            }
            else if (PartyDef.isRaidParty(partyType))
            {
                RaidParty raidParty = supporterManager.getRaidParty(partyType);
                // Same per-slot logic as the normal branch, over five raid slots.
                for (int i = 0; i < 5; i++)
                {
                    var supporterCode = raidParty.getMemberCode(i);
                    if (!DataCode.isValid(supporterCode))
                    {
                        memberFormation += "[ffffff]○[-]";
                        continue;
                    }
                    memberFormation += getRoleColor(supporterCode);
                }
            }

            return memberFormation;
        }

        private string getRoleColor(DataCode.Value supporterCode)
        {
            NpcTemplate template = NpcTable.instance.getTemplate(supporterCode);
            // A member code with no template is drawn like an empty slot rather than failing.
            if (null == template)
                return "[ffffff]○[-]";
                
            // The filled dot's colour comes from the member's role type, so members with the same
            // role share a colour.
            return Colors.makeColorNGUIText("●", ContentHelper.Supporter.getColorByType(template.roleType));
        }
    }
}
