/*
 * Lists the party members a new equipment item can go on, one battle-power icon per non-null
 * member, and equips the item on whichever icon is picked. Each icon's select delegate routes to
 * equipItem, which records the target avatar, the slot and the avatar's battle power before the
 * change. When online, the equip is sent as a request, and its completion callback finishes the
 * flow. When offline, the avatar equips the item locally at once. Both paths end in
 * showEquipResult, which reports the battle-power change and hides the equipped item on the result
 * menu passed to openMembersAndGetItemBattlePower.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class EquipablePartyMemberList : MonoBehaviour
    {
        [SerializeField]
        private DialogItemboxGotcha itemBoxGotcha = null;
        [SerializeField]
        private GridController partyGridController = null;

        private List<AvatarBattlePowerIcon> _avatarIcons = new List<AvatarBattlePowerIcon>();
        private Coroutine _updateListCoroutine;
        private AvatarBase _targetAvatar;
        private EquipSlot.Value _targetEquipSlot;
        private int _beforeBattlePower;
        private ClearResultMenu _clearResultMenu;
        private bool _isUpperItem;

        public void openMembersAndGetItemBattlePower(EquipmentItem item, List<AvatarBase> members, ClearResultMenu clearResultMenu)
        {
            // The result menu is stored after the list is built; it is first used only when an
            // icon is selected.
            updateMembersList(item, members);

            _clearResultMenu = clearResultMenu;
        }

        public void closeMembers()
        {
            _avatarIcons.Clear();
            partyGridController.removeAllItem();
        }

        /// <summary>
        /// This is true when at least one member's icon reported the item as an upgrade during the
        /// last list build.
        /// </summary>
        public bool isUpperItem()
        {
            return _isUpperItem;
        }

        private void updateMembersList(EquipmentItem item, List<AvatarBase> members)
        {
            _avatarIcons.Clear();
            partyGridController.removeAllItem();
            // The flag is reset before the loop so that it reflects only the current members.
            _isUpperItem = false;
            for(int i = 0, count = members.Count; i < count; i++)
            {
                if (setAvatarIconForItemBox(members[i], item, partyGridController) == true)
                {
                    _isUpperItem = true;
                }
            }

            partyGridController.reposition();
        }

        private bool setAvatarIconForItemBox(AvatarBase avatarBase, EquipmentItem item, GridController gridController)
        {
            // A null member gets no grid entry and counts as no upgrade.
            if (avatarBase == null)
            {
                return false;
            }

            GameObject iconObject = gridController.addItem(true);
            AvatarBattlePowerIcon icon = iconObject.GetComponent<AvatarBattlePowerIcon>();
            // The icon's setItem result decides whether the item is an upgrade for this avatar.
            bool isUpgrade = icon.setItem(avatarBase, item);

            _avatarIcons.Add(icon);

            icon.selectIcon = new AvatarBattlePowerIcon.dSelectIcon(equipItem);

            return isUpgrade;
        }

        private void equipItem(AvatarBattlePowerIcon icon)
        {
            _targetAvatar = icon.currentAvatar;
            _targetEquipSlot = icon.equipSlot;

            // The battle power is captured before equipping so that showEquipResult can show the
            // difference afterwards.
            _beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_targetAvatar);

            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                if (_targetAvatar.isPlayer)
                {
                    // The player and supporters go through separate requests, and each has its own
                    // completion callback.
                    Singleton<EquipController>.instance.reqEquip(_targetAvatar, icon.currentEquipItem, _targetEquipSlot, doAfterEquip);
                }
                else
                {
                    Singleton<EquipController>.instance.reqEquipSupporter(_targetAvatar, icon.currentEquipItem, _targetEquipSlot, doAfterEquipSupporter);
                }
                // When online, the rest of the flow waits for the request callback, so nothing
                // further runs here.
                return;
            }

            // When offline, the equip is applied immediately; supporters skip the chat and square
            // updates and go straight to the result.
            _targetAvatar.equip(icon.currentEquipItem, _targetEquipSlot, Singleton<Account>.instance.inventory, true);

            if (_targetAvatar.isPlayer)
            {
                sendEquipMessage();
                equipSquarePlayerModel();
            }

            showEquipResult();
        }

        /// <summary>
        /// 보유 아이템 창에서 장착됐을 때
        /// </summary>
        private void doAfterEquip()
        {
            sendEquipMessage();
            equipSquarePlayerModel();
            showEquipResult();
            itemBoxGotcha.doAfterEquipItemDirectly();
        }

        /// <summary>
        /// 서포터 창에서 장착됐을 떄
        /// </summary>
        private void doAfterEquipSupporter()
        {
            showEquipResult();
            itemBoxGotcha.doAfterEquipItemDirectly();
        }

        private void sendEquipMessage()
        {
            // Only a main or sub weapon change sends the respawn message.
            if (_targetEquipSlot != EquipSlot.Value.MainWeapon && _targetEquipSlot != EquipSlot.Value.SubWeapon)
            {
                return;
            }

            MonoSingleton<ChatManager>.instance.sendRespwanMessage();
        }

        private void equipSquarePlayerModel()
        {
            MonoSingleton<ChatManager>.instance.sendRespwanMessage();

            // Without a square scene there is no local player model to respawn.
            if(MonoSingleton<SquareManager>.hasInstance() == false)
            {
                return;
            }

            if (_targetEquipSlot != EquipSlot.Value.MainWeapon && _targetEquipSlot != EquipSlot.Value.SubWeapon)
            {
                return;
            }

            // Only weapon slot changes cause the local player to respawn.
            MonoSingleton<SquareManager>.instance.respawnLocalPlayer(true);
        }

        //네트워크 전투력 갱신 후 변경 전투력을 보여준다
        private void showEquipResult()
        {
            int currentBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_targetAvatar);
            // The difference is computed now but shown only in the callback; for example, 1200
            // before and 1350 after gives +150.
            Singleton<Account>.instance.checkUpdateRepresentativeSupporter(_targetAvatar, delegate
            {
                AlertMessage.showCombatPower(currentBattlePower - _beforeBattlePower);
            });

            _clearResultMenu.hideEquippedItem();
        }
    }
}
