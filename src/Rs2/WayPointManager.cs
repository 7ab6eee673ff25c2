using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Rs2
{
    public class WayPointManager : MonoSingleton<WayPointManager>
    {
        private List<WayPoint> _wayPoints = new List<WayPoint>();

        public WayPoint currentWaypoint { get; private set; }

        [SuppressMessage("ReSharper", "UnusedVariable")]
        public void initialize()
        {
            _wayPoints.Clear();

            var waypoints = MonoSingleton<LevelConfigManager>.instance.getConfigRoot(ConfigList.WayPoints);
            var i = 0;
            var childNum = waypoints.childCount;

            //ERROR in the for-loop? Check if you have waypoints somewhere nested in your hierarchy (but not as child directly with the LevelConfig[Duel] root)!
            for (i = 0; i < childNum; ++i)
            {
                var current = waypoints.GetChild(i);

                // Adds null when a direct child has no WayPoint component; only direct children of
                // the config root are read, in hierarchy order.
                _wayPoints.Add(current.GetComponent<WayPoint>());                    
            }
            _checkCount = _wayPoints.Count;
        }

        public void setNextWayPoint()
        {
            //increase waypoint and avoid overflows... 
            if (_currentIndex < getLastIndex()) {
                // Stops at the last index, so extra calls never run past the end of the list.
                _currentIndex++;
            }
            
            // Reselects even when already on the last checkpoint, so every player is pointed at it
            // again. With an empty list the last index is -1 and this indexing throws.
            selectWayPoint(_currentIndex);
        }

        public void enableGateEffects(bool on)
        {
            for (var i = 0; i < _wayPoints.Count; ++i)
            {
                var current = _wayPoints[i]; //current waypoint
                // Inactive waypoints are skipped, so their gate effects stay in whatever state
                // they had.
                if (!current.gameObject.activeSelf) continue;

                var gate = current.GetComponent<Gate>(); //the gate in this waypoint
                if (gate == null) continue; // no gate attached... no need to call it :)

                gate.enableEffect(on);
            }
        }

        private void selectWayPoint(int index)
        {            
            currentWaypoint = _wayPoints[index];
            //just tell each player the position where to move...
            foreach (var p in MonoSingleton<PlayManager>.instance.players)
            {
                var player = p.Value;
                player.cachedPlayerMovement.setWayPoint(currentWaypoint.transform);
            }
        }

        private bool isReady() { return _checkCount == _wayPoints.Count; }
        private int getLastIndex() { return _wayPoints.Count - 1; }

        private int _currentIndex;
        /// <summary>
        /// Static, so it keeps its value across instances; -1 means initialize has not run yet.
        /// </summary>
        private static int _checkCount = -1;
    }
}
