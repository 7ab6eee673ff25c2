/*
 * Counts consecutive combo hits, shows them through the inherited digit display and hides them
 * after resetTimeout seconds without a hit. increase bumps the count, records the maximum and
 * stamps the time that Update checks every frame.
 */
using UnityEngine;

namespace Rs2 {
    public class ComboCounter : DigitCounter
    {
        public static ComboCounter instance;

		public float resetTimeout = 8;		// in seconds

        public int maxComboCount { get; private set; }

        int _currentCount;

        float _lastComboTime;

        protected override void Awake()
        {
            base.Awake();

            instance = this;
        }

        void Update()
        {
            // reset combo after resetTimeout seconds
			if (_currentCount>0 && (Time.timeSinceLevelLoad-_lastComboTime)>=resetTimeout)
            {
				resetCount();
            }
		}

        public void resetCount()
        {
            _currentCount = 0;

            hide();
        }

        public void increase()
        {
			// Wraps 999 to 1, because the display has only hundreds, tens and ones sprites;
			// maxComboCount keeps 999.
			if ((_currentCount+=1)>999)
            {
                _currentCount = 1;
            }

            // display combo number
            show(_currentCount);

            // remember max combo count
            if (_currentCount > maxComboCount)
                maxComboCount = _currentCount;
            
            // remember time
			_lastComboTime = Time.timeSinceLevelLoad;
        }
    }
}
