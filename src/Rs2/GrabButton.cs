/*
 * Drives a hold-to-charge gauge. enableGauge(true) starts a coroutine that fills grabGaugeSprite
 * over two seconds of game time while the shared _isPressing flag stays set, and
 * enableGauge(false) clears the flag so the loop stops. A full gauge shows grabMaxSprite. Either
 * way, half a second later the max sprite hides and the fill resets.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class GrabButton : SkillButton
    {
        [SerializeField]
        private UISprite grabGaugeSprite;

        [SerializeField]
        private UISprite grabMaxSprite;

        private bool _isPressing;


        public void enableGauge(bool on)
        {
            // The flag is set before the coroutine starts because the loop checks it every frame,
            // so passing false here ends a charge.
            _isPressing = on;
            if (on == true)
            {
                base.StartCoroutine(this.charging());
                return;
            }

        }

        private void showGrabMaxSprite(bool on)
        {
            if (on == true)
            {
                grabMaxSprite.cachedGameObject.SetActive(on);
                return;
            }

            grabMaxSprite.cachedGameObject.SetActive(on);
            this.grabGaugeSprite.fillAmount = 0f;
            return;
        }

        private IEnumerator charging()
        {
            showGrabMaxSprite(false);

            float percent = 0f;
            float invDiv = 0f;

            while (this._isPressing && percent < 1f)
            {
                invDiv += TimeManager.gameDeltaTime;
                // With one second of gameDeltaTime, percent is 0.5; at two seconds it reaches 1
                // and the loop ends.
                percent = invDiv / 2f;
                this.grabGaugeSprite.fillAmount = percent;
                yield return null;
            }

            if (percent >= 1f)
            {
                showGrabMaxSprite(true);
            }

            yield return new WaitForSeconds(0.5f);

            showGrabMaxSprite(false);
        }
    }
}
