/*
 * Draws a number as digit sprites: one large sprite for 1 to 9, and separate hundreds, tens and
 * ones sprites from 10 up. show activates the object, redraws only the digits that changed, so
 * only those replay their animation, and starts a short shake; hide clears the remembered digits
 * and deactivates the object.
 */
using UnityEngine;

namespace Rs2 {
	public class DigitCounter : MonoBehaviour
	{
		public UISprite                     bigNumber1;		// full number 1..9

		public UISprite 					number100;		
		public UISprite						number10;
		public UISprite 					number1;

		Transform							_transform;
		
		Animation							_animBigNumber1;

		Animation							_animNumber100;
		Animation							_animNumber10;
		Animation							_animNumber1;

		/// <summary>
		/// Last digit drawn in each slot, with -1 meaning none, so showNumbers skips sprites whose
		/// digit is unchanged and does not replay their animation.
		/// </summary>
		int									_prevDigit100 = -1;
		int									_prevDigit10 = -1;
		int									_prevDigit1 = -1;

		bool                                _isShaking;        

		protected virtual void Awake()
		{
            _animBigNumber1 = bigNumber1.GetComponent<Animation>();
            _animNumber100 = number100.GetComponent<Animation>();
            _animNumber10 = number10.GetComponent<Animation>();
			_animNumber1 = number1.GetComponent<Animation>();

            _transform = transform;

            // Starts hidden; show activates it on the first count.
            gameObject.SetActive(false);
		}

        public void setPosition(Vector3 position)
        {
            _transform.localPosition = position;
        }

		////////////////////////////////////////////////////////////////////////////////////////////////////////////
		// methods
		protected void show(int count)
		{            
			if (!gameObject.activeSelf)
			{
                // counter was inactive, needs to be activated
				gameObject.SetActive(true);
			}

            showNumbers(count);

            shake();
		}

		protected void hide()
		{
            // set digits to initial state
            resetDigits();

			gameObject.SetActive(false);

			_isShaking = false;
		}


        void shake()
        {
            if (_isShaking)
                return;

            _isShaking = true;

            // remember position, so it can be restored after the shake
            Vector3 prevPosition = _transform.localPosition;

            // StartCoroutine needs an active object; if it is inactive here, _isShaking stays true
            // until hide clears it.
            if(gameObject.activeInHierarchy) {
                StartCoroutine(Position.shake(_transform, 0.05f, 0.1f, ()=> {
                    _isShaking = false;
                    _transform.localPosition = prevPosition;
                }));
            }
        }

		void showNumbers(int count)
		{
			// Counts below 10 use the big sprite; the small sprites are cleared only once, on the
			// switch back, which is detected by number1 being enabled.
			if (count < 10)
			{
				// hide other counters
				if (number1.enabled)
				{
					number100.enabled = false;
					number10.enabled = false;
					number1.enabled = false;
					resetDigits();
				}

				setDigit(count, bigNumber1, _animBigNumber1);
				return;
			}

			bigNumber1.enabled = false;

			// For 305: n100 is 3, d10 is 5, n10 is 0 and n1 is 5; the tens slot still shows 0
			// because n100 is positive.
			int n100 = count/100;
			int d10 = count%100;
			int n10 = d10/10;
			int n1 = count%10;

			if (n100 > 0)
			{
				if (_prevDigit100 != n100)
				{
					setDigit(n100, number100, _animNumber100);
					_prevDigit100 = n100;
				}
			}
			else
			{
				number100.enabled = false;
			}

			if (n10 > 0 || n100 > 0)
			{
				if (_prevDigit10 != n10)
				{
					setDigit(n10, number10, _animNumber10);
					_prevDigit10 = n10;
				}
			}
			else
			{
				number10.enabled = false;
			}

			if (_prevDigit1 != n1)
			{
				setDigit(n1, number1, _animNumber1);
				_prevDigit1 = n1;
			}
		}

		void setDigit(int digit, UISprite sprite, Animation anim)
		{
			sprite.spriteName = getSpriteName(digit);
			sprite.enabled = true;
			
			anim.Play();
		}

		/// <summary>
		/// Setting -1 makes the next showNumbers redraw every digit it shows.
		/// </summary>
		void resetDigits()
		{
            _prevDigit100 = -1;
            _prevDigit10 = -1;
            _prevDigit1 = -1;
        }

        string getSpriteName(int n)
        {
            return "BT_Combo_"+n;
        }
	}
}
