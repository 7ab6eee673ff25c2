/*
 * Plays one clip on the sibling Animation each time the object is enabled, either through normal
 * Unity playback or, when useTimeScale is false, by stepping it manually with unscaled time. In
 * manual mode, pause and resume set a flag the coroutine checks each frame. eventFinish fires only
 * when a manual, non-looping playback ends.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
	public class AnimationPlayer : MonoBehaviour
	{
		private FinishDelegate _eventFinish;
		public event FinishDelegate eventFinish {
			add { FinishDelegate tmp = this._eventFinish;
				while(true) { 
					// Retries until no other thread swapped the delegate between the read and the
					// write, so concurrent subscriptions are not lost.
					var tmp2 = System.Threading.Interlocked.CompareExchange(ref this._eventFinish, tmp+value, tmp);
					if (tmp2 == tmp) {
						break;
					}
					tmp = tmp2;
				}
			}
			remove { FinishDelegate tmp = this._eventFinish;
				while(true) { 
					var tmp2 = System.Threading.Interlocked.CompareExchange(ref this._eventFinish, tmp-value, tmp);
					if (tmp2 == tmp) {
						break;
					}
					tmp = tmp2;
				}
			}
		}
		
		public AnimationClip animationClip;
		public bool useTimeScale = false;
		private Animation _animation;
		private bool _isPaused = false;
		
		public delegate void FinishDelegate();
		
		void Awake()
		{
			this._animation = this.GetComponent<Animation>();
			// Keeps Unity from starting the default clip on its own, so playback begins only from
			// play().
			this._animation.playAutomatically = false;
			if(this.animationClip == null)
				this.animationClip = this._animation.clip;
		}

		void OnEnable()
		{
			this.StartCoroutine(play());
		}
		
		public void pause()
		{
			this._isPaused = true;
		}
		
		public void resume()
		{
			this._isPaused = false;
		}
		
		IEnumerator play()
		{
			this._animation.Rewind();
			this._isPaused = false;

			WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();
			yield return waitEndOfFrame;
			
			this._animation.Play(this.animationClip.name);

			// Here the engine advances the clip with scaled time, and eventFinish is never raised.
			if (this.useTimeScale)
				yield break;

			var state = this._animation[this.animationClip.name];
			
			// wait take too long so just add update time and use notmalizedTime
			float sec = 0;
			bool isPlaying = true;
			while (isPlaying) {
				// sec stays frozen while paused, so resume continues from the same pose.
				if (this._isPaused) {
					yield return null;
					continue;
				}

				sec += Time.unscaledDeltaTime;
				// For example, sec 0.5 and length 2 give normalizedTime 0.25; Sample then applies
				// that pose.
				state.normalizedTime = sec / state.length;
				this._animation.Sample();

				// Looping clips restart at zero and never leave the loop.
				if (sec >= state.length) {
					if (state.wrapMode == WrapMode.Loop)
						sec = 0;
					else
						isPlaying = false;
				}

				yield return waitEndOfFrame;
			}
			
			if (this._eventFinish != null)
				this._eventFinish();
		}
	}
}
