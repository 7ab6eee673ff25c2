/*
 * Alternates the cinema fader between a fade-in and a fade-out each time this object is enabled or
 * disabled. Enabling queues the fade on MainThreadManager; disabling runs it at once, only if the
 * CinemaManager singleton exists and its canDisable allows it.
 */
using UnityEngine;

namespace Rs2
{
	public class FadeSwitchAgent : MonoBehaviour {
		#region Inspector

		[SerializeField]private Color startFadeInColor;
		[SerializeField]private Color targetFadeInColor;
		[SerializeField]private Color startFadeOutColor;
		[SerializeField]private Color targetFadeOutColor;
		[SerializeField]private float duration;
		[SerializeField]private bool fadeInFirst;
		
		#endregion

		private Fader _fader;
		
		private Fader fader {
			get {
				if(null == _fader) {
					// Cached after the first non-null lookup.
					_fader = MonoSingleton<CinemaManager>.instance.fader;
				}
				return _fader;
			}
		}


		#region Unity callbacks
		
		private void OnEnable() {
			if(null == fader) {
				return;
			}
			MainThreadManager.Run(() => {
				fadeAnSwitch();
			});
		}

		private void OnDisable() {
			if(!MonoSingleton<CinemaManager>.hasInstance()) {
				return;
			}
			if(!MonoSingleton<CinemaManager>.instance.canDisable()) {
				return;
			}
			if(null == fader) {
				return;
			}
			fadeAnSwitch();
		}
		
		#endregion

		private void fadeAnSwitch() {
			if(fadeInFirst) {
				fadeIn();
			} else {
				fadeOut();
			}
			// Flipping the flag makes the next call play the opposite fade, so starting true gives
			// in, out, in.
			fadeInFirst = !fadeInFirst;
		}

		private void fadeIn() {
			fader.SetScreenOverlayColor(startFadeInColor);
			fader.StartFade(targetFadeInColor, duration);
		}

		private void fadeOut() {
			fader.SetScreenOverlayColor(startFadeOutColor);
			fader.StartFade(targetFadeOutColor, duration);
		}
	}
}
