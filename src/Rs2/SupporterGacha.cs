/*
 * Plays the supporter gacha animation, showing the cash cube or the gold cube depending on isCash,
 * and lets the "SupporterGacha" clip be skipped through the animation event handler.
 */
using UnityEngine;

namespace Rs2
{
	public class SupporterGacha : MonoBehaviour
	{
		[SerializeField]
		private GuiAnimationEventHandler animationEvent;
		[SerializeField]
		private GameObject cubeCash;
		[SerializeField]
		private GameObject cubeGold;
		private void Awake()
		{
			MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();
			this.animationEvent.setSkippableClipName("SupporterGacha");
		}
		public void play(bool isCash)
		{
			this.cubeCash.SetActive(isCash);
			this.cubeGold.SetActive(!isCash);
			this.animationEvent.playClip("SupporterGacha");
		}
		public void skip()
		{
			this.animationEvent.gevSkip();
		}
	}
}
