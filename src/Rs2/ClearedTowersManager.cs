/*
 * Tracks the highest cleared floor per tower and the tower reset time. The dictionary exists only
 * after setTowerClearList has run, which rebuilds it with exactly towers 1 to 5 from the server
 * packet. The query, add and reset methods read the dictionary directly, so setTowerClearList must
 * be called first. Later clears raise a tower's floor through addClearFloor, and the reset methods
 * put a tower back to floor 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// 허수아비의 탑에서 클리어한 층 정보를 관리하는 클래스
    /// </summary>
    public class ClearedTowersManager
    {
        #region member variable
        private Dictionary<int /*towerId*/, int /*maxClearedFloor*/> _towerClearList;
        private DateTime _resetTowerTime;
        #endregion

        #region properties
        public DateTime resetTowerTime
        {
            get { return _resetTowerTime; }
            set { _resetTowerTime = value; }
        }
        #endregion

        #region function
        /// <summary>
        /// 탑 Code로서 해당타워의 floor가 클리어 되었는지 확인
        /// </summary>
        public bool isClearedFloor(TowerTemplate floorTemplate)
        {
            // A floor counts as cleared when it is at or below the stored maximum, e.g. a maximum
            // of 7 clears floors 1 to 7.
            if (!_towerClearList.ContainsKey(floorTemplate.towerID) || _towerClearList[floorTemplate.towerID] < floorTemplate.floor) return false;
            return true;
        }
        public int getMaxClearedFloor(TowerTemplate floorTemplate)
        {
            if (!_towerClearList.ContainsKey(floorTemplate.towerID)) return 0;
            return _towerClearList[floorTemplate.towerID];
        }

        /// <summary>
        /// 탑 Code로서 해당탑의 층을 클리어한 것으로 처리
        /// </summary>
        public void addClearFloor(DataCode.Value floorCode)
        {
            // Only raises the stored floor, so clearing floor 3 after floor 5 leaves 5; an unknown
            // tower id gets a new entry.
            if (!_towerClearList.ContainsKey(TowerCode.getTowerId(floorCode)) || _towerClearList[TowerCode.getTowerId(floorCode)] < TowerCode.getFloor(floorCode))
            {
                _towerClearList[TowerCode.getTowerId(floorCode)] = TowerCode.getFloor(floorCode);
            }
        }
        #endregion function

        #region Packet
        public void setTowerClearList(AvatarTowerClearList clearList)
        {
            if (_towerClearList == null)
                _towerClearList = new Dictionary<int, int>();
            _towerClearList.Clear();
            _towerClearList.Add(1, (int)clearList.towerFloor1);
            _towerClearList.Add(2, (int)clearList.towerFloor2);
            _towerClearList.Add(3, (int)clearList.towerFloor3);
            _towerClearList.Add(4, (int)clearList.towerFloor4);
            _towerClearList.Add(5, (int)clearList.towerFloor5);
            _resetTowerTime = clearList.resetTowerTime;
        }
        #endregion
        #region DummyData

        public int getMaxClearedFloor()
        {
            int returnValue = 0;
            // Returns the highest floor over all towers, or 0 when the dictionary is empty.
            foreach (KeyValuePair<int, int> pair in _towerClearList)
            {
                returnValue = Mathf.Max(returnValue, pair.Value);
            }
            return returnValue;
        }
        public Dictionary<int, int> getClearedList()
        {
            // Hands out the live dictionary, so changes by callers alter this manager's state.
            return _towerClearList;
        }
        /// <summary>
        /// 최고층까지 클리어한 첫 번째 탑을 초기화
        /// </summary>
        public void resetMaxClearedFloor()
        {
            int towerID = -1;
            foreach (KeyValuePair<int, int> pair in _towerClearList)
            {
                // Compares against the tower table's maximum floor for that tower and stops at the
                // first match in enumeration order; nothing changes if no tower is complete.
                if (pair.Value >= BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getMaxFloor(pair.Key))
                {
                    towerID = pair.Key;
                    break;
                }
            }

            if (towerID == -1) return;
            _towerClearList[towerID] = 0;
        }

        public void resetClearedFloor(int towerId)
        {
            if (_towerClearList.ContainsKey(towerId))
            {
                _towerClearList[towerId] = 0;
                // The reset time is stamped only when the tower id is known.
                resetTowerTime = TimeManager.serverTime;
            }
        }
        #endregion
    }
}
