using UnityEngine;

namespace Rs2
{
    // 아바타의 장비창에서 표시되는 배틀파워
    public class AvatarBattlePowerIcon : MonoBehaviour
    {
        /// <summary>
        /// Called with the clicked icon so the owner can tell which avatar and slot were picked.
        /// </summary>
        public delegate void dSelectIcon(AvatarBattlePowerIcon icon);

        public dSelectIcon selectIcon;

        // 배틀파워 증감 텍스트
        [SerializeField]
        private UILabel battlePowerLabel = null;

        // 선택 포커스 테두리
        [SerializeField]
        private UIToggle focusBorder = null;

        // 아바타 카드 크기 지정용 트랜스폼
        [SerializeField]
        private Transform scaler = null;

        // 장착 라벨
        [SerializeField]
        private UILabel equipLabel = null;

        // 아바타 카드 오브젝트
        private GameObject _avatarCardObject = null;

        // 아바타 카드
        private AvatarCard _avatarCard = null;

        // 아바타 정보
        public AvatarBase currentAvatar { get; private set; } = null;

        // 현재 아이템 정보
        public EquipmentItem currentEquipItem { get; private set; } = null;

        // 장착할 슬롯
        private EquipSlot.Value _equipSlot = EquipSlot.Value.Invalid;
        
        // 장착 슬롯 접근 용
        public EquipSlot.Value equipSlot => _equipSlot;

        /// <summary>
        /// equipLabel is optional on the prefab, so it is null-checked.
        /// </summary>
        private void Awake()
        {
            if (null != equipLabel)
                equipLabel.text = L10n.getText("txt_ui_avatar_equip");
        }

        public void setFocus(bool isFocused)
        {
            focusBorder.Set(isFocused);
        }

        // 아이템 설정 조건 검사 후 배틀 파워 증감 텍스트 설정
        public bool setItem(AvatarBase avatarBase, EquipmentItem item)
        {
            // 배틀파워 차이 0으로 초기화
            int calculatedBattlePower = 0;

            // The card is opened and the avatar and item are stored before the checks, so even an
            // unequippable pair shows a card and keeps its item.
            openAvatarCard(avatarBase); // 아바타 카드 오픈

            currentAvatar = avatarBase;

            currentEquipItem = item; // 장비 정보 세팅

            // 장비 착용조건 체크
            if (!item.canEquip(avatarBase))
            {
                // A dark grey tint marks an avatar that cannot equip the item at all. The battle
                // power text is cleared.
                _avatarCard.getAvatarPortrait().color = new Color32(68, 68, 68, byte.MaxValue); // 착용 불가 흑백 처리
                battlePowerLabel.text = string.Empty;
                return false;
            }

            // 아이템 레벨 체크
            if (!item.CheckLevel(avatarBase.currentLevel))
            {
                // Failing the level check only tints the portrait. Unlike the branch above, the
                // label is not cleared, so text from an earlier call stays.
                _avatarCard.getAvatarPortrait().color = new Color32(68, 68, 68, byte.MaxValue); // 착용 불가 흑백 처리
                return false;
            }

            // 서포터의 장비인지 유저의 장비인지 구분하기 위해 설정
            calculatedBattlePower = avatarBase.isSupporter ? getItemBattlePowerSupporter(avatarBase, item) : getItemBattlePowerPlayer(avatarBase, item);

            return setBattlePowerLabelText(calculatedBattlePower); // 텍스트 설정 결과값 반환
        }

        // 유저 장비 배틀파워 비교값 계산 반환
        private int getItemBattlePowerPlayer(AvatarBase avatarBase, EquipmentItem item)
        {
            // _equipSlot is reset from the item on every call, so a slot changed by an earlier
            // ring comparison does not carry over.
            _equipSlot = item.getEquipSlot();
            GameManager gm = MonoSingleton<GameManager>.instance;
            if (_equipSlot == EquipSlot.Value.LeftRing)
            {
                // Rings go through the ring comparison, which may move _equipSlot by ref to the
                // slot actually compared. equipSlot then reports that slot.
                return gm.comparePlayerRingBattlePower(avatarBase as Avatar, item, ref _equipSlot);
            }
            else
            {
                // Uses an as-cast, so a non-Avatar passed here reaches the comparison as null.
                return gm.comparePlayerEquipmentBattlePower(avatarBase as Avatar, item, _equipSlot);
            }
        }

        // 서포터 배틀파워 비교값 계산 반환
        private int getItemBattlePowerSupporter(AvatarBase avatarBase, EquipmentItem item)
        {
            _equipSlot = item.getEquipSlot();
            GameManager gm = MonoSingleton<GameManager>.instance;
            if (_equipSlot == EquipSlot.Value.LeftRing)
            {
                // Same ring handling as the player path, but for supporters; the cast to Supporter
                // is an as-cast too.
                return gm.compareNpcRingBattlePower(avatarBase as Supporter, item, ref _equipSlot);
            }
            else
            {
                return gm.compareNpcEquipmentBattlePower(avatarBase as Supporter, item, _equipSlot);
            }
        }

        // 아바타 카드 오픈
        private void openAvatarCard(AvatarBase avatarBase)
        {
            // 아바타 카드 활성화
            _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", scaler);
            // activate reuses _avatarCardObject through ref, so repeated setItem calls fill the
            // same card under scaler.
            _avatarCard.setAvatarCard(avatarBase, false, PartyType.None, true);
        }


        // 값 비교 후 텍스트 설정하는 함수, 배틀파워가 오를 때만 참 반환
        private bool setBattlePowerLabelText(int calculatedBattlePower)
        {
            // 배틀타워 증감량계산 시 음수 처리
            if (calculatedBattlePower < 0)
            {
                // 증감량 계산값에 절대값 설정해서 양수로 만듬
                calculatedBattlePower = Mathf.Abs(calculatedBattlePower);

                // 하락 화살표와 수치 같이 붙여서 텍스트 설정
                battlePowerLabel.text = Colors.makeColorNGUIText(L10n.getLowerArrowNumber<int>(calculatedBattlePower), Colors.itemLower);
                // A drop shows the size with a down arrow in the lower colour, e.g. -120 shows as
                // a down arrow with 120.
                return false;
            }
            // 일반 양수일 경우
            else if (calculatedBattlePower > 0)
            {
                // 상승 화살표 삽입해서 텍스트 설정
                battlePowerLabel.text = Colors.makeColorNGUIText(L10n.getUpperArrowNumber<int>(calculatedBattlePower), Colors.itemUpper);
                // Only a gain returns true, so callers can treat true as "this item is an
                // upgrade".
                return true;
            }

            // No change gives an empty label and false, the same result as a drop.
            battlePowerLabel.text = string.Empty;
            return false;
        }

        // 장비선택 이벤트
        public void gevSelectIcon()
        {
            // 선택된 객체를 전달
            selectIcon(this);
        }
    }
}
