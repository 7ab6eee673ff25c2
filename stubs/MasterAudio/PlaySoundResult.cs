// Stand-in for Dark Tonic's Master Audio PlaySoundResult and SoundGroupVariation: what a play call
// reports. The stand-in plays nothing, so SoundPlayed stays false and there is no acting variation.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class PlaySoundResult
	{
		public bool SoundPlayed;
		public SoundGroupVariation ActingVariation;
	}

	public class SoundGroupVariation : MonoBehaviour
	{
		public void FadeOutNow(float fadeTime)
		{
		}
	}
}
