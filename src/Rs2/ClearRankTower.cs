using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 스페셜 타워 연전을 클리어한 경우 보여준다.
    /// </summary>
    public class ClearRankTower : MonoBehaviour
    {
        /// <summary>
        /// 클리어 메세지
        /// </summary>
        [SerializeField]
        UILabel clearMessage;

        /// <summary>
        /// 보상 아이템의 오브젝트
        /// </summary>
        [SerializeField]
        GameObject rewardItem;

        /// <summary>
        /// 보상 아이템의 위치
        /// </summary>
        [SerializeField]
        Transform itemIcon;

        /// <summary>
        /// 클리어한 타워의 데이터 코드 값
        /// </summary>
        public DataCode.Value clearTowerCode { get; private set; }

        /// <summary>
        /// 아이템 아이콘
        /// </summary>
        InventoryItemIcon _inventoryItemIcon;

        /// <summary>
        /// 아이템 아이콘의 오브젝트
        /// </summary>
        GameObject _inventoryItemIconObject;
        GuiAnimationEventHandler _animationEventHandler;

        //------------------------------------------------------------------------
        /// <summary>
        /// 클리어 메세지를 설정한다.
        /// </summary>
        public void setClearMessage(DataCode.Value towerCode)
        {
            clearTowerCode = towerCode;
            // Floor and tower id are read from the same code; the floor becomes the number shown
            // in the message.
            byte floor = TowerCode.getFloor(towerCode);
            int towerId = TowerCode.getTowerId(towerCode);

            // Floor 1 of the same tower is built so the message names the tower itself rather than
            // the cleared floor.
            var nextTowerCode = TowerCode.makeTowerCode((ushort)towerId, 1);

            clearMessage.text = string.Format(L10n.getText("txt_msg_five_towers_clearmsg"), L10n.getDataCodeName(nextTowerCode), floor);

            setItemInfo(towerCode);
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 애니메이션 이벤트 핸들러에 이벤트를 설정한다.
        /// </summary>
        public void setAnimationEvent(GuiAnimationEventHandler.dAnimationFunc animationEvent)
        {
            // The handler lookup and skippable clip setup happen once; repeated calls only swap
            // the callback.
            if (null == _animationEventHandler)
            {
                _animationEventHandler = GetComponent<GuiAnimationEventHandler>();
                _animationEventHandler.setSkippableClipName("FiveTowerAni");
            }
            _animationEventHandler.animationEvent = animationEvent;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 보상될 아이템 정보를 받아온다.
        /// </summary>
        void setItemInfo(DataCode.Value towerCode)
        {
            // A tower code with no template hides the reward slot instead of showing a stale item.
            TowerTemplate towerTemplate = TowerTable.instance.getTemplate(towerCode);
            if (null == towerTemplate)
            {
                rewardItem.SetActive(false);
                return;
            }
            rewardItem.SetActive(true);

            // The icon object is created on first use and reused after that, so repeated calls
            // don't stack icons.
            if (null == _inventoryItemIcon)
            {
                _inventoryItemIcon = GUIObject.activate<InventoryItemIcon>(ref _inventoryItemIconObject, "InventoryItemIcon", itemIcon);
            }
            _inventoryItemIcon.setItemInfo(towerTemplate.reward_code);
        }
    }
}
