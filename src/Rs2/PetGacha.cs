/*
 * Plays, rewinds or skips one named clip through the GuiAnimationEventHandler on the same object,
 * and registers that clip as skippable in Awake.
 */
using UnityEngine;

namespace Rs2
{
	public class PetGacha : MonoBehaviour {

		[SerializeField]
		string animationName;

		GuiAnimationEventHandler animEventHdler = null;

		void Awake ()
		{
			MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();

			animEventHdler = GetComponent<GuiAnimationEventHandler>();
			
			if(!string.IsNullOrEmpty(animationName))
			{
				animEventHdler.setSkippableClipName(animationName);
			}
		}

		public void play ()
		{
			rewind();

			// With an empty clip name, play and rewind do nothing, but skip still calls the
			// handler.
			if(!string.IsNullOrEmpty(animationName))
			{
				animEventHdler.playClip(animationName);
			}
		}

		public void rewind()
		{
			if(!string.IsNullOrEmpty(animationName))
			{
				animEventHdler.rewindClip(animationName);
			}
		}

		public void skip()
		{
			animEventHdler.gevSkip();
		}
	}
}
