/*
 * Shows one active buff's icon in the lobby and drains a fill sprite as the buff runs out.
 * initializeBuffIcon looks up the icon, stores the end time and total duration, and restarts a
 * coroutine that recomputes the elapsed fraction against server UTC time. Once the buff has
 * expired, the coroutine calls the supplied callback with the buff code and stops.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Rs2
{
    public class BuffIconInLobby : MonoBehaviour
    {
        [SerializeField] private UISprite icon = null;
        [SerializeField] private UITweener tweenerAttached = null;
        [SerializeField] private UITweener tweenerAlert = null;
        [SerializeField] private UISprite spendTime = null;

        private DataCode.Value _buffCode;
        private Coroutine _updateRemainTime;
        private double _totalTime;
        private DateTime _endTime;
        private float _interval;
        private Action<DataCode.Value> _refreshList;

        public DataCode.Value buffCode
        {
            get
            {
                return _buffCode;
            }
        }

        void Awake()
        {

        }

        void OnDestroy()
        {
            if (_updateRemainTime != null)
            {
                StopCoroutine(_updateRemainTime);
                _updateRemainTime = null;
            }
        }

        public void initializeBuffIcon(DataCode.Value buffCode, DateTime startTime, DateTime endTime, Action<DataCode.Value> callback)
        {
            _buffCode = buffCode;

            // If the buff has no template or its template has no icon, the method returns before
            // any timing state or coroutine is set up, so only the code is stored.
            BuffTemplate buffTemplate = BuffTable.instance.getTemplate(buffCode);

            if (buffTemplate == null)
            {
                return;
            }

            string iconHash = buffTemplate.entry.icon;

            if (string.IsNullOrEmpty(iconHash) == true)
            {
                return;
            }

            icon.spriteName = iconHash;

            _endTime = endTime;

            // Total duration in seconds is the denominator of the fill; a one-hour buff gives
            // 3600.
            _totalTime = _endTime.Subtract(startTime).TotalSeconds;

            // Campfire buffs refresh every second, while all other buffs refresh once a minute.
            if (buffCode == PropertyTable.campfireSmallbuff || buffCode == PropertyTable.campfireBigbuff)
            {
                _interval = 1f;
            }
            else
            {
                _interval = 60f;
            }

            _refreshList = callback;

            // Stopping any earlier coroutine keeps a re-initialised icon from running two
            // countdowns at once.
            if (_updateRemainTime != null)
            {
                StopCoroutine(_updateRemainTime);
                _updateRemainTime = null;
            }

            _updateRemainTime = StartCoroutine(updateRemainTime());
        }

        private void playTween(UITweener tweener)
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }

        private IEnumerator updateRemainTime()
        {
            // The wait is built once, from the interval in effect when the coroutine starts, and
            // is reused on every pass.
            WaitForSeconds wait = new WaitForSeconds(_interval);

            while (true)
            {
                DateTime curTime = TimeManager.serverTimeUTC;

                // The end time is converted to UTC so that it matches the server clock it is
                // compared with.
                double remainTime = _endTime.ToUniversalTime().Subtract(curTime).TotalSeconds;

                // The fill is elapsed time over total time: with 3600 s in total and 900 s
                // remaining it is 2700/3600 = 0.75.
                spendTime.fillAmount = (float) (_totalTime - remainTime) / (float)_totalTime;

                if (remainTime <= 0)
                {
                    _refreshList(_buffCode);

                    yield break;
                }

                yield return wait;
            }
        }
    }
}
