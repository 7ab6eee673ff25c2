/*
 * Builds a scrollable panel of battle-power icons for an equipment item, with party members in one
 * grid and supporters in another; focusing an icon shows that avatar's data in the shared tooltip.
 * openSupportersAndGetItemBattlePower stores the selected avatar code before rebuilding, because
 * both the supporter sort and the focus logic read it. Each rebuild clears the icon list and both
 * grids. The first icon added takes focus, and focus then moves to the icon whose code matches the
 * selected avatar, if any.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
    public class AvatarBattlePowerIconList : MonoBehaviour
    {
        [SerializeField]
        private GridController _partyGridController;
        [SerializeField]
        UIScrollView _scrollView;
        [SerializeField]
        GridController _supportersGridController;
        [SerializeField]
        private ItemTooltip itemTooltip;

        private List<AvatarBattlePowerIcon> _avatarIcons = new List<AvatarBattlePowerIcon>();
        private bool _isIconFocused = false;

        DataCode.Value _selectedAvatarCode;

        //원정대의 현재 무기/방어구/반지별 전투력 정보를 출력.
        public void openSupportersAndGetItemBattlePower(EquipmentItem item, List<AvatarBase> members, List<Supporter> supporters, DataCode.Value selectedAvatar)
        {
            // Keeps the supporters grid's x and zeroes its local y and z.
            _supportersGridController.transform.localPosition = new Vector3(_supportersGridController.transform.localPosition.x, 0f, 0f);
            _selectedAvatarCode = selectedAvatar;
            updateAvatarLsit(item, members, supporters);
        }

        private void updateAvatarLsit(EquipmentItem item, List<AvatarBase> members, List<Supporter> supporters)
        {
            _avatarIcons.Clear();

            _partyGridController.removeAllItem();
            _supportersGridController.removeAllItem();
            _isIconFocused = false;

            // The scroll view is reset and disabled while both grids are filled, then re-enabled
            // and reset once they have repositioned.
            _scrollView.Press(true);
            _scrollView.ResetPosition();
            _scrollView.enabled = false;

            //원정파티보여주기.
            for (int i = 0, size = members.Count; i < size; ++i)
            {
                setAvatarIconForTooltip(members[i], item, _partyGridController);
            }
            _partyGridController.reposition();

            //추가 파티보여주기.
            supporters.Sort(sortSelectedSupporterFirst);
            for (int i = 0, size = supporters.Count; i < size; ++i)
            {
                setAvatarIconForTooltip(supporters[i], item, _supportersGridController);
            }
            _supportersGridController.reposition();

            _scrollView.enabled = true;
            _scrollView.ResetPosition();
        }

        /// <summary>
        /// With codes [A, S, B] and S selected, S is the only one that compares as smaller, so it
        /// sorts to the front. Any two non-selected codes compare equal.
        /// </summary>
        int sortSelectedSupporterFirst(Supporter lhs, Supporter rhs)
        {
            //선택된 Supporter의 정보제 1의 자리로 보냄.
            if (lhs.dataCode == _selectedAvatarCode && rhs.dataCode != _selectedAvatarCode)
            {
                return -1;
            }
            else if (lhs.dataCode != _selectedAvatarCode && rhs.dataCode == _selectedAvatarCode)
            {
                return 1;
            }

            return 0;
        }

        private void setAvatarIconForTooltip(AvatarBase avatarBase, EquipmentItem item, GridController gridController)
        {
            // A null entry adds no icon.
            if (avatarBase == null)
            {
                return;
            }

            GameObject iconObject = gridController.addItem(true);
            AvatarBattlePowerIcon icon = iconObject.GetComponent<AvatarBattlePowerIcon>();
            icon.setItem(avatarBase, item);

            _avatarIcons.Add(icon);

            // Clicking an icon later calls setFocusSlot through this delegate.
            icon.selectIcon = setFocusSlot;

            //서포터 타입을 선택한경우 첫번째 슬롯 1유닛을 풋커싱 해제시간다.
            if (DataCode.isValid(_selectedAvatarCode) == true)
            {
                if (avatarBase.dataCode == _selectedAvatarCode)
                {
                    // Icon 0 was focused when it was first added, so it is unfocused before the
                    // matching icon, which is last in the list, takes focus.
                    _avatarIcons[0].setFocus(false);
                    setFocusSlot(_avatarIcons[_avatarIcons.Count - 1]);
                }
            }

            //처음 열린 경우에는 첫번째 아이템을 포커싱한다.
            if (!_isIconFocused && _avatarIcons.Count > 0)
            {
                setFocusSlot(_avatarIcons[0]);
            }
        }

        private void setFocusSlot(AvatarBattlePowerIcon icon)
        {
            //링인경우.
            if (EquipSlot.isSlotRing(icon.equipSlot))
            {
                itemTooltip.setTargetEquipSlot(icon.equipSlot);
            }

            itemTooltip.displayEquipmentItem(icon.currentEquipItem, icon.currentAvatar, true);

            _isIconFocused = true;

            // _isIconFocused is always true at this point.
            icon.setFocus(_isIconFocused);
        }

        public void gevClose()
        {
            itemTooltip.gevClose();
        }
    }
}
