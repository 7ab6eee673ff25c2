/*
 * Turns its object off once the sibling Animation stops playing, checking every frame; without an
 * Animation the object stays active.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
	public class DeactivateAfterPlayAnimation : MonoBehaviour
	{
		private Animation _animation;
		
		void Awake()
		{
			this._animation = this.GetComponent<Animation>();
		}
		
		void OnEnable()
		{
			if (this._animation != null)
				this.StartCoroutine(doWaitAnimation());
		}
		
		IEnumerator doWaitAnimation()
		{
			yield return null;
			
			while (this._animation.isPlaying) {
				yield return null;
			}
			
			this.gameObject.SetActive(false);
		}
	}
}
