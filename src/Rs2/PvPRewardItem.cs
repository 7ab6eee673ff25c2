/*
 * Displays one reward entry (icon, grade background and "x" count) and forwards hold and release
 * events from the UI_HoldController on the same object to its own onHoldReward and onReleaseReward
 * delegates. Awake caches that controller, so setData must run after Awake. setData wires the
 * callbacks, stores the code and count, and redraws. An invalid code blanks the entry, and holds
 * and releases on a blank entry are ignored.
 */
using UnityEngine;


namespace Rs2
{
	public class PvPRewardItem : MonoBehaviour
	{
		[System.Serializable]
		private struct GUIRewardItem
		{
			public UISprite rewardIcon;
			public UISprite rewardBG;
			public UILabel rewardAmount;
		}

		public delegate void OnHoldReward(GameObject target, DataCode.Value rewardCode);
		public delegate void OnReleaseReward();
		
		public         OnHoldReward    onHoldReward;
		public         OnReleaseReward onReleaseReward;
		[SerializeField]
		private        GUIRewardItem   guiLinker;
		private        DataCode.Value  _itemCode;
		private        uint            _itemCount = 0;
		private        UI_HoldController holdCtrl = null;
		/// <summary>
		/// True after the last redraw found no valid code. Both hold handlers return early while it
		/// is set.
		/// </summary>
		private        bool              isBlankItem = false;
		
		private void Awake()
		{
			if (null == holdCtrl) { holdCtrl = gameObject.GetComponent<UI_HoldController>(); }
		}

		// set data
		public void setData(int index, DataCode.Value itemCode, uint itemCount)
		{
			holdCtrl.index = index;
			holdCtrl.OnHold = new UI_HoldController.onHold(holdCtrl_OnHold);
			holdCtrl.OnRelease = new UI_HoldController.onRelease(holdCtrl_OnRelease);

			_itemCode = itemCode;
			_itemCount = itemCount;
			updateContents();
		}

		// update contents
		private void updateContents()
		{
			// This is set to blank first so that the early return for an invalid code leaves it
			// true. It is cleared only after every widget has been filled.
			isBlankItem = true;

			if (false == DataCode.isValid(_itemCode))
			{
				// The icon is written without a null check, so it must be linked. The background
				// and amount widgets are optional.
				guiLinker.rewardIcon.spriteName = string.Empty;
				if (null != guiLinker.rewardBG)     { guiLinker.rewardBG.spriteName = string.Empty; }
				if (null != guiLinker.rewardAmount) { guiLinker.rewardAmount.text = string.Empty; }
				return;
			}

			guiLinker.rewardIcon.atlas      = ContentHelper.Item.getAtlas(_itemCode);
			guiLinker.rewardIcon.spriteName = ContentHelper.Item.getIconName(_itemCode);

			if (null != guiLinker.rewardBG)
			{
				guiLinker.rewardBG.spriteName = ContentHelper.Item.getGradeSpriteName(_itemCode);
			}

			if (null != guiLinker.rewardAmount)
			{
				// For example, a count of 1500 becomes "x" followed by L10n.toIntString's text for
				// 1500.
				guiLinker.rewardAmount.text = string.Format("x{0}", L10n.toIntString(_itemCount));
			}

			isBlankItem = false;
		}

		// hold controller
		private void holdCtrl_OnHold(int index)
		{
			if (isBlankItem) { return; }

			// The delegate is invoked without a null check, so the owner must assign onHoldReward
			// before a valid entry can be held.
			onHoldReward(gameObject, _itemCode);
		}
		private void holdCtrl_OnRelease()
		{
			if (isBlankItem) { return; }
			Debug.Log("<color=yellow>PvPRewardItem : holdCtrl_OnRelease</color>");

			onReleaseReward();
		}
	}
}
