/*
 * Shows the skip button only while the current step asks for it; pressing it asks TutorialManager
 * to skip the tutorial.
 */
using UnityEngine;

namespace Rs2
{
	public class TutorialSkip : TutorialBase
	{
		[SerializeField]
		GameObject root = null;

		Vector3 defaultPos;



		protected	override	void	Awake()
		{
			base.Awake();

		}

		protected	override	void			updateContents(DataCode.Value currCode)
		{
			// With no step the button is hidden. This reads commonData.showSkipBtn, not
			// TutorialStep.showSkipButton.
			bool bShowSkipBtn = stepData != null && stepData.commonData.showSkipBtn;
			root.SetActive(bShowSkipBtn);
		}

		public void gevPressedTutorialSkip()
		{
			MonoSingleton<TutorialManager>.instance.skipTutorial();
		}
	}
}
