using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 자동장착 설정 팝업 데이터 및 UI 클래스
    /// </summary>
    public class AutoEquipRulesPopup : MonoBehaviour
    {
        // 장비 잠금 토글
        [SerializeField]
        private UIToggle _lockEquipmentSlot = null;

        // 인벤토리 잠금 토글
        [SerializeField]
        private UIToggle _lockInventoryItem = null;

        // 팝업 종료 시 콜백액션
        private event Action _eventCallBack = null;

        // 팝업에서 보여줄 자동장착 유저 설정 값 리스트
        private Dictionary<AutoEquipRules, bool> _autoEquipRules = null;

        // 팝업 열기, 팝업에서 보여줄 유저 설정 값 리스트, 콜백액션
        public void open(Dictionary<AutoEquipRules, bool> rules, Action callback)
        {
            // The dictionary is kept by reference, so the toggles below write straight into the
            // caller's rules.
            gameObject.SetActive(true);
            _autoEquipRules = rules;
            _eventCallBack = callback;

            // 토글 상태 갱신
            _lockEquipmentSlot.Set(_autoEquipRules[AutoEquipRules.LockEquipmentSlot]);
            // Both keys must already be in the dictionary or the indexer throws.
            _lockInventoryItem.Set(_autoEquipRules[AutoEquipRules.LockInventoryItem]);
        }


        #region Event

        // 장비 잠금 토글 클릭 시 호출
        public void gevToggleLockEquipmentSlot()
        {
            // The current rule set is saved on every toggle change, not when the popup closes.
            _autoEquipRules[AutoEquipRules.LockEquipmentSlot] = _lockEquipmentSlot.value;
            Settings.setAutoEquipRules(_autoEquipRules);
        }

        // 인벤토리 잠금 토글 클릭 시 호출
        public void gevToggleLockInventoryItem()
        {
            _autoEquipRules[AutoEquipRules.LockInventoryItem] = _lockInventoryItem.value;
            Settings.setAutoEquipRules(_autoEquipRules);
        }

        public void gevResetAutoEquipRules() // 자동장착 기본값 복원
        {
            // Defaults are both locks off. The toggles are set first and the dictionary is filled
            // from their values, keeping the two in step.
            _lockEquipmentSlot.Set(false);
            _lockInventoryItem.Set(false);

            // 토글 값을 유저 설정에 반영
            _autoEquipRules[AutoEquipRules.LockEquipmentSlot] = _lockEquipmentSlot.value;
            _autoEquipRules[AutoEquipRules.LockInventoryItem] = _lockInventoryItem.value;

            Settings.setAutoEquipRules(_autoEquipRules);
        }

        #endregion Event
    }
}
