/*
 * Floating bonfire label that tracks a world transform on the main camera and switches between a
 * go-to button and a host-name line by scaling each to zero or one. The button's handler sends the
 * player toward the stored bonfire.
 */
using UnityEngine;

namespace Rs2 {

	public class SquareBonfireHeadMessageHelper : MonoBehaviour {

		[SerializeField] private GameObject bonfireBtn;
		[SerializeField] private UILabel hostNameLabel;

		private SquareBonfire _bonfire;

		public void hideBtn()
		{
			bonfireBtn.transform.localScale = Vector.zero3;
			hostNameLabel.gameObject.transform.localScale = Vector.zero3;
		}

		public void showBtn()
		{
			bonfireBtn.transform.localScale = Vector.one3;
			hostNameLabel.gameObject.transform.localScale = Vector.zero3;
		}

		public void showHostName(string name, bool big)
		{
			string text = string.Format(Rs2.Colors.bonfireHost, name);
			// The localized template's second placeholder is left empty for a normal bonfire and
			// filled with the big-bonfire text otherwise.
			if(!big)
				hostNameLabel.text = string.Format(L10n.getText(ID.TXT_MSG_CAMPFIRE_INFO_2), text, string.Empty);
			else
				hostNameLabel.text = string.Format(L10n.getText(ID.TXT_MSG_CAMPFIRE_INFO_2), text, L10n.getText(ID.TXT_UI_CAMPFIRE_BIG));

			bonfireBtn.transform.localScale = Vector.zero3;

			hostNameLabel.gameObject.transform.localScale = Vector.one3;
		}

		public void setBonfire(SquareBonfire bonfire)
		{
			_bonfire = bonfire;
		}

		public void setTarget(Transform target)
		{
			UIFollowTarget followTarget = GetComponent<UIFollowTarget>();
			if(MonoSingleton<MainPlayCamera>.hasInstance())
				followTarget.gameCamera = MonoSingleton<MainPlayCamera>.instance.mainCamera;
			followTarget.target = target;
		}

		/// <summary>
		/// Needs setBonfire first; it enables the bonfire's trigger collider, then asks the square
		/// manager, when one exists, to move there.
		/// </summary>
		public void gevGotoBonfire()
		{
			_bonfire.enableTriggerCollider(true);

			if(MonoSingleton<SquareManager>.hasInstance())
			{
				MonoSingleton<SquareManager>.instance.tryToGoToBonfire(_bonfire);
			}
		}
	}
}
