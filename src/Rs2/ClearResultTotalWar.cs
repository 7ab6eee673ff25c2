/*
 * Shows a total war result by writing the coin amount to a label, switching the result sprite to
 * its defeat variant on a loss, and passing a caller's callback to the animation event handler.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class ClearResultTotalWar : MonoBehaviour
	{
		[SerializeField]
		private UILabel _adventureCoin;

		[SerializeField]
		private UISprite _result;

		private GuiAnimationEventHandler _animationEventHandler;

		public void setResult(bool isWin, int amount)
		{
			this._adventureCoin.text = amount.ToString();
			this._result.MakePixelPerfect();
			if (!isWin)
			{
				// This only changes sprite names containing "Victory", and a later win never
				// switches the sprite back.
				this._result.spriteName = this._result.spriteName.Replace("Victory", "Defeat");
			}
		}

		public void setAnimationEvent(GuiAnimationEventHandler.dAnimationFunc animationEvent)
		{
			this._animationEventHandler = base.GetComponent<GuiAnimationEventHandler>();
			this._animationEventHandler.setSkippableClipName("TotalWarResultAni");
			this._animationEventHandler.animationEvent = animationEvent;
		}
	}
}
