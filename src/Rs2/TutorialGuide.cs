/*
 * Shows a tutorial guide panel with a title, two description labels and textures, then plays its
 * show animation. After that animation ends, the panel accepts one press, plays the hide animation
 * and raises eventGuidePressed. updateContents keeps the panel active only for Guide display
 * steps. setShow plays either animation and sets enablePressInput when it finishes, while OnEnable
 * clears that flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class TutorialGuide : TutorialBase
    {
        [SerializeField]
        private UILabel title;
        [SerializeField]
        private UITexture[] textures;
        [SerializeField]
        private UILabel[] desces;
        [SerializeField]
        private Animation _animation;

        //animation[0] is showAnimation, animation[1] is hideAnimation
        private List<string> animationStates = new List<string>();

        private bool enablePressInput;

        public event System.Action eventGuidePressed = delegate { };

        protected override void Awake()
        {
            base.Awake();

            title.text = string.Empty;
            for (int i = 0; i < desces.Length; i++)
            {
                desces[i].text = string.Empty;
            }

            // The order in which the component yields its states decides which state counts as
            // show and which as hide.
            foreach (AnimationState state in _animation)
            {
                animationStates.Add(state.name);
            }
        }

        void OnEnable()
        {
            // Each time the panel is re-enabled, presses are blocked until a show animation
            // completes.
            enablePressInput = false;
        }

        protected override void updateContents(DataCode.Value currCode)
        {
            if (stepData == null || stepData.commonData.displayType != TutorialDisplayType.Guide)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            TutorialGuideData guideData = stepData.guideData;

            for (int i = 0; i < textures.Length; i++)
            {
                // guideData.textureNames must have at least as many entries as there are textures.
                updateTexture(textures[i], guideData.textureNames[i]);
            }

            title.text = L10n.getDataCodeName(currCode);
            // desces must hold at least two labels.
            desces[0].text = L10n.getDataCodeDesc(currCode);
            desces[1].text = L10n.getDataCodeSubDesc(currCode);

            StartCoroutine(setShow(true));
        }

        void updateTexture(UITexture targetTexture, string assetName)
        {
            if (null == targetTexture) return;
            if (string.IsNullOrEmpty(assetName)) return;

            targetTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadTutorialTexture(assetName);
        }

        private IEnumerator setShow(bool show, System.Action callback = null)
        {
            WaitForEndOfFrame waitForASec = new WaitForEndOfFrame();

            string stateName = animationStates[show ? 0 : 1];

            _animation.Play(stateName);

            // At timeScale zero, WaitForSeconds would not elapse, so the state is advanced by hand
            // using unscaled time.
            if (Time.timeScale > 0.0f)
            {
                yield return new WaitForSeconds(_animation[stateName].length);
            }
            else
            {
                AnimationState state = _animation[stateName];

                float elapsedTime = 0.0f;
                bool playing = true;

                while (playing)
                {
                    elapsedTime += Time.unscaledDeltaTime;

                    // With a length of 0.5 and 0.1 per frame, normalizedTime goes 0.2, 0.4 and so
                    // on, reaching 1.0 on the fifth frame.
                    state.normalizedTime = elapsedTime / state.length;

                    _animation.Sample();

                    if (elapsedTime >= state.length)
                    {
                        playing = false;
                    }

                    yield return waitForASec;
                }
            }

            enablePressInput = true;

            if (null != callback)
            {
                callback();
            }
        }

        public void gevPressGuide()
        {
            if (enablePressInput == false) return;

            // The flag is cleared before the hide animation starts, so further presses are ignored
            // until a later show finishes.
            enablePressInput = false;

            StartCoroutine(setShow(false, eventGuidePressed));
        }
    }
}
