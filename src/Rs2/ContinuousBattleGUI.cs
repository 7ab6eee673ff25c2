/*
 * Holds the continuous-battle button, its status object, a count label and a hidden-stage flag,
 * and switches them on or off. setActive toggles the status object and the button together.
 * setCount writes "current / max" and hides the label in multiplayer raid stages.
 * setHiddenStageFlag does nothing while the button is inactive, so call setActive(true) first.
 */
namespace Rs2
{
	using System;
	using UnityEngine;

	[Serializable]
	public class ContinuousBattleGUI
	{
		public GameObject continuousBattleButton;
		public GameObject buttonStatus;
		public UILabel lblCount;
		public GameObject hiddenStageFlag;

		public void setActive(bool value)
		{
			this.setButtonState(value);
			this.continuousBattleButton.SetActive(value);
		}

		public void setButtonState(bool value)
		{
			this.buttonStatus.SetActive(value);
		}

		public void setCount(int currCount, int maxCount)
		{
			// A missing label is skipped; otherwise it is shown or hidden by stage type.
			if (null == this.lblCount)
			{
				return;
			}
			// For example, setCount(3, 10) shows "3 / 10".
			this.lblCount.text = string.Format("{0} / {1}", currCount, maxCount);

			if (MonoSingleton<SceneManager>.instance.currentStageType != StageType.Value.MultiPlayRaid)
			{
				this.lblCount.gameObject.SetActive(true);
			}
			else
			{
				this.lblCount.gameObject.SetActive(false);
			}
		}

		public void setHiddenStageFlag(bool value)
		{
			// The flag only changes while the button is active, so a hidden button keeps whatever
			// flag state it last had.
			if (!this.continuousBattleButton.activeSelf)
			{
				return;
			}
			if (null == this.hiddenStageFlag)
			{
				return;
			}
			this.hiddenStageFlag.SetActive(value);
		}
	}
}
