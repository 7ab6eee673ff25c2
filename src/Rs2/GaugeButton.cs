/*
 * Drives a button's cooldown display: a short fill phase, then a timed refill with a countdown
 * label, a flash at the end, and optional effect objects that show whether the button can be used.
 * pressed starts the sequence. consumeCoolDownTime runs the fill phase and then hands off to
 * refillCoolDownTime, and the current coroutine is kept in _coroutine so resetEffects can stop it.
 * OnDisable clears the flags and visuals, but the elapsed-time fields survive, so OnEnable can
 * resume a cooldown that was running. Derived classes report usability through updateState(bool),
 * which is also the only place the button is turned back on after a cooldown.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// <para>Base class for buttons that have cooldown bars and effects (onGauge).</para>
    /// </summary>
    public abstract class GaugeButton : MonoBehaviour
    {
        /****************************
           Edit-able in Inspector
        *****************************/
        public UISprite iconSprite;
        public UITexture iconTexture;
        /// <summary>
        /// When true, updateState tints iconSprite and iconTexture with the disabled colour
        /// whenever the button is not usable.
        /// </summary>
        [SerializeField] private bool changableIconSprite;
        public UISprite cooldownSprite;
        public UISprite cooldownIcon;
        public UISprite flashSprite;
        public UILabel cooldownLabel;
        public GameObject availableEffect;
        public GameObject availableEffect2;	// Additional available effect
        /// <summary>
        /// When assigned, the fill phase is skipped. After the refill ends, this animation plays
        /// once and is then hidden.
        /// </summary>
        public UI2DSpriteAnimation activeEffect;
        public GameObject cooldownEffect;

        /****************************
            Internal use only
        *****************************/
        protected UIButton _button;
        /// <summary>
        /// Cached copy of _button.isEnabled so enableButton only writes on a change. OnEnable
        /// re-reads it from the button.
        /// </summary>
        private bool _isButtonEnabled;
        private float _cooldownTime;
        public bool isCoolingDown { get; private set; }
        /// <summary>
        /// Set by pressed and cleared by reset or by the first refill that consumes it. It makes
        /// the refill count time that passed while the object was inactive, and colours the label
        /// with the idle colour.
        /// </summary>
        private bool _isIdleCooldown;
        private float _idleCooldownStartTime;
        /// <summary>
        /// Measured in cooldown units rather than seconds, because it grows at _cooldownTime * 4
        /// per second of game time.
        /// </summary>
        private float _consumeElapsedTime;
        /// <summary>
        /// Seconds of refill already elapsed. It is not cleared by reset, so a refill cut short by
        /// disabling resumes from here.
        /// </summary>
        private float _refillElapsedTime;
        /// <summary>
        /// Holds the coroutine that resetEffects stops. The nested refill overwrites it while it
        /// runs.
        /// </summary>
        private Coroutine _coroutine;


        /************************
           Unity Methods
        ************************/
        protected virtual void Awake()
        {
            _button = GetComponent<UIButton>();
            cooldownSprite.fillAmount = 1.0f;
            isCoolingDown = false;
        }

        private void OnEnable()
        {
            resetEffects();

            if (null != _button)
            {
                // Re-syncs the cache, because the button may have been changed while this object
                // was inactive.
                _isButtonEnabled = _button.isEnabled;
            }

            // Resumes a fill phase that was interrupted mid-way. A value of 0 means no fill phase
            // was in progress.
            if (_consumeElapsedTime != 0 && _consumeElapsedTime < _cooldownTime)
            {
                _coroutine = StartCoroutine(consumeCoolDownTime());
            }

            // Set only if pressed was called with isIdleCooldown while inactive, because
            // OnDisable's reset clears this flag.
            if (_isIdleCooldown)
            {
                _coroutine = StartCoroutine(refillCoolDownTime(true));
            }
            else if (_refillElapsedTime != 0 && _refillElapsedTime < _cooldownTime)
            {
                _coroutine = StartCoroutine(refillCoolDownTime(true));
            }
        }

        private void OnDisable()
        {
            // reset flags
            reset();
        }


        /************************
          Update During Idle
        ************************/
        public virtual void updateState(BaseCharacter owner, bool defaultUsable = true) { }


        /******************
           On Pressed
        *******************/
        public virtual void pressed(float cooldownTime, bool isIdleCooldown = false)
        {
            _cooldownTime = cooldownTime;
            _isIdleCooldown = isIdleCooldown;
            // A start time of 0 means no idle start was recorded, which refillCoolDownTime treats
            // as nothing to subtract.
            _idleCooldownStartTime = 0;

            resetEffects();

            // An inactive object cannot start coroutines. For an idle cooldown, the press time is
            // recorded instead, so OnEnable can count the time that passed.
            if (isActiveAndEnabled)
            {
                _coroutine = StartCoroutine(consumeCoolDownTime());
            }
            else if (_isIdleCooldown)
            {
                _idleCooldownStartTime = TimeManager.gameTime;
            }
        }


        /****************************************
          Reset interface on idle cooldown mode
        *****************************************/
        public void reset()
        {
            resetEffects();
            isCoolingDown = false;
            _isIdleCooldown = false;
            _idleCooldownStartTime = 0;
        }


        /******************
           doFlash Effect
        *******************/
        public void flash()
        {
            doFlash();
        }


        /*************
           Helper
        **************/
        protected void updateState(bool usable)
        {
            if (null != _button)
            {
                enableButton(usable);

                if (changableIconSprite)
                {
                    if (null != iconSprite)
                    {
                        iconSprite.color = !usable ? Colors.disabledColor : Color.white;
                    }

                    if (null != iconTexture)
                    {
                        iconTexture.color = !usable ? Colors.disabledColor : Color.white;
                    }
                }
            }

            enableAvailableEffects(usable);
        }

        private void enableAvailableEffects(bool on)
        {
            if (null != availableEffect)
            {
                availableEffect.SetActive(on);
            }

            if (null != availableEffect2)
            {
                availableEffect2.SetActive(on);
            }
        }

        private void enableCooldownEffect(bool on)
        {
            if (null != cooldownEffect)
            {
                cooldownEffect.SetActive(on);
            }
        }

        private void enableButton(bool on)
        {
            // Skips the write when the cached state already matches. This relies on nothing else
            // changing _button.isEnabled while enabled.
            if (_isButtonEnabled != on)
            {
                _button.isEnabled = on;
                _isButtonEnabled = on;
            }
        }


        /*******************
           Clear up UI
        *******************/
        private void resetEffects()
        {
            if (null != _coroutine)
            {
                // Stops only the coroutine tracked in _coroutine. Flash coroutines started by
                // doFlash are not stored there.
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            if (null != activeEffect && activeEffect.isActiveAndEnabled)
            {
                activeEffect.gameObject.SetActive(false);
            }

            //reset flags
            enableAvailableEffects(false);
            enableCooldownEffect(false);

            cooldownSprite.enabled = false;
            cooldownLabel.enabled = false;

            if (null != cooldownIcon)
            {
                cooldownIcon.enabled = false;
            }

            flashSprite.enabled = false;
        }


        /***************************
           Update Cooldown Sprite
        ***************************/
        private IEnumerator consumeCoolDownTime()
        {
            isCoolingDown = true;

            if (null != _button)
            {
                enableButton(false);
            }

            cooldownSprite.enabled = true;

            if (null != activeEffect)
            {
                // With an active effect, the refill always starts from zero, and no fill phase is
                // run.
                _refillElapsedTime = 0;
                _consumeElapsedTime = 0;

                _coroutine = StartCoroutine(refillCoolDownTime());
                yield return _coroutine;

                activeEffect.gameObject.SetActive(true);
                activeEffect.ResetToBeginning();
                activeEffect.Play();

                while (activeEffect.isPlaying)
                {
                    yield return null;
                }

                activeEffect.gameObject.SetActive(false);
                _coroutine = null;
                yield break;
            }

            // Fill rises by 4 * gameDeltaTime per frame whatever the cooldown, so it takes about
            // 0.25 s. For example, with a cooldown of 10 and a frame of 0.02, the elapsed value
            // grows by 0.8 and the fill by 0.08.
            while (_consumeElapsedTime < _cooldownTime)
            {
                _consumeElapsedTime += _cooldownTime * 4.0f * TimeManager.gameDeltaTime;
                cooldownSprite.fillAmount = _consumeElapsedTime / _cooldownTime;

                yield return null;
            }

            // Converts the fill phase back into seconds already spent: elapsed / cooldown is about
            // 1, and dividing by 4 gives about 0.25 s. For example, 10.4 / 10 / 4 gives 0.26 s,
            // which the refill then starts from.
            _refillElapsedTime = _consumeElapsedTime / _cooldownTime / 4.0f;
            _consumeElapsedTime = 0;

            _coroutine = StartCoroutine(refillCoolDownTime());
            yield return _coroutine;

            _coroutine = null;
        }

        private IEnumerator refillCoolDownTime(bool shouldResetCoroutine = false)
        {
            cooldownLabel.color = Color.white;

            if (_isIdleCooldown)
            {
                cooldownLabel.color = Colors.idleCooldown;

                // Adds the game time that passed since the press made while inactive, so the
                // remaining cooldown reflects that gap.
                if (0 < _idleCooldownStartTime)
                {
                    _refillElapsedTime = TimeManager.gameTime - _idleCooldownStartTime;
                    _idleCooldownStartTime = 0;
                }

                _isIdleCooldown = false;
            }

            cooldownSprite.enabled = true;
            cooldownLabel.enabled = true;

            if (null != cooldownIcon)
            {
                cooldownIcon.enabled = true;
            }

            var cooldown = -1;

            while (_refillElapsedTime < _cooldownTime)
            {
                _refillElapsedTime += TimeManager.gameDeltaTime;
                cooldownSprite.fillAmount = 1.0f - (_refillElapsedTime / _cooldownTime);

                // The label shows whole seconds left, rounded up. With a cooldown of 5 and 2.3
                // elapsed, it shows 3. Once nothing remains, the text is left unchanged and the
                // loop ends.
                cooldown = Mathf.CeilToInt(_cooldownTime - _refillElapsedTime);

                if (0 < cooldown)
                {
                    cooldownLabel.text = cooldown.ToString();
                }

                yield return null;
            }

            cooldownLabel.enabled = false;
            cooldownSprite.enabled = false;

            if (null != cooldownIcon)
            {
                cooldownIcon.enabled = false;
            }

            doFlash();
            // isCoolingDown is cleared here, but the button stays disabled until updateState(true)
            // is called.
            enableCooldownEffect(false);

            isCoolingDown = false;
            _refillElapsedTime = 0;

            // Set when OnEnable starts the refill directly. No outer consumeCoolDownTime is
            // waiting to null _coroutine in that case.
            if (shouldResetCoroutine)
            {
                _coroutine = null;
            }
        }

        /***************
           doFlash
        ***************/
        private void doFlash()
        {
            StartCoroutine(Gui.flashWidget(flashSprite, 1.0f));
        }
    }
}
