/*
 * Fills a supporter panel from a Supporter record. It hides the object when there is no supporter
 * or its code is None. Otherwise it shows the object, activates an avatar card under the
 * configured transform, and writes experience, battle power, role and element into whichever
 * guiLinker widgets are assigned. Registration stores a slot that the detail-view handler later
 * hands to openDetailView subscribers.
 */
using UnityEngine;
using System;

namespace Rs2 {
    public class DialogMainSupporter : MonoBehaviour {
        [SerializeField]
        Transform avatarCardTransform;
        GameObject _avatarCardObject;
        AvatarCard _avatarCard;

        public SupporterMain guiLinker;

        NormalPartySlot slot;

        public DataCode.Value supporterCode;

        /// <summary>
        /// Starts with an empty delegate so raising it with no subscribers does not throw.
        /// </summary>
        public event System.Action<NormalPartySlot> openDetailView = delegate { };

        public void registWithoutLoadAvatar(NormalPartySlot slotValue, DataCode.Value value) {
            slot = slotValue;
            supporterCode = value;
        }

        public void regist(NormalPartySlot slotValue, DataCode.Value value) {
            slot = slotValue;
            supporterCode = value;
        }

        /// <summary>
        /// isLongCard is passed straight to the avatar card.
        /// </summary>
        public void update(Supporter supporter, bool isLongCard = true) {
            if (supporter == null || DataCode.Value.None == supporter.dataCode) {
                gameObject.SetActive (false);
                return;
            }

            gameObject.SetActive (true);
            var master = supporter.npcTemplate;

            _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCard", avatarCardTransform);
            _avatarCard.updateSupporterContents (supporter.npcTemplate, supporter, isLongCard);

            // Each widget is optional and checked for null, but guiLinker itself is used
            // unchecked, so it must be assigned.
            if (null != guiLinker.exp) {
                guiLinker.exp.value = supporter.currentExpRatio;
            }

            if (null != guiLinker.expValue) {
                // A ratio of 0.4567 becomes "45.67%".
                guiLinker.expValue.text = string.Format ("{0:F2}%", supporter.currentExpRatio * 100.0f);
            }

            if (null != guiLinker.battlePower) {
                // N0 adds digit grouping with no decimals, so 12345 shows as "12,345" under an
                // English culture.
                guiLinker.battlePower.text = string.Format("{0} {1:N0}", L10n.getText("txt_ui_battlepower"), MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(supporter));
            }

            if (null != guiLinker.roleSprite) {
                guiLinker.roleSprite.spriteName = ContentHelper.Supporter.getMarkByType(master.roleType);
            }

            if (null != guiLinker.roleLabel) {
                 guiLinker.roleLabel.text = string.Format("{0} {1}", SubRoleType.getString(master.subRoleType), ContentHelper.Supporter.getTextByType(master.roleType));
            }

            if (null != guiLinker.elementSprite) {
                guiLinker.elementSprite.spriteName = Elements.getIconName(master.elementType);
            }

            if (null != guiLinker.elementLabel) {
                ContentHelper.Etc.getElementName(ElementType.neutral, true);
                guiLinker.elementLabel.text = ContentHelper.Etc.getElementName(master.elementType, true);
            }
        }

        public void gevEquip()
        {
        }

        public void gevUnRegist()
        {
        }

        public void gevOpenDetailView()
        {
            // Passes null if neither registration method has run yet.
            openDetailView(slot);
        }
    }
}
