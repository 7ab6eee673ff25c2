/*
 * Wraps the shared post-reward notice dialog in the same way. Init loads the
 * CommonPostRewardNoticeBox GUI prefab under this singleton and keeps its
 * DialogPostRewardNoticeBox. Each public method forwards to that dialog and does nothing while
 * none was found, in which case isOpen reads false.
 */
using UnityEngine;
using System;

namespace Rs2
{
	public class CommonPostRewardNoticeBox : MonoSingleton<CommonPostRewardNoticeBox>
	{
		private DialogPostRewardNoticeBox _postRewardNoticeBox;
		public bool isOpen { get { return _postRewardNoticeBox != null && _postRewardNoticeBox.isOpen; } }

		public override void Init()
		{
			loadPrefab();
		}

		public void showOk(string title, string body, DataCode.Value itemCode, Action<PostRewardNoticeAction> callback, int amount = 0)
		{
			if(_postRewardNoticeBox != null) _postRewardNoticeBox.showOk(title, body, itemCode, callback, amount);
		}

		public void showOk(string title, string body, string ok, DataCode.Value itemCode, Action<PostRewardNoticeAction> callback, int amount = 0)
		{
			if(_postRewardNoticeBox != null) _postRewardNoticeBox.showOk(title, body, ok, itemCode, callback, amount);
		}

		public void gotoMenu(string title, string body, string gotoMenuText, DataCode.Value itemCode, Action<PostRewardNoticeAction> callback, int amount = 0)
		{
			if(_postRewardNoticeBox != null) _postRewardNoticeBox.gotoMenu(title, body, gotoMenuText, itemCode, callback, amount);
		}

		public void hide()
		{
			if(_postRewardNoticeBox != null) _postRewardNoticeBox.hide();
		}

		/// <summary>
		/// Calls the dialog's stored backBtnAction directly instead of hide(), so back runs
		/// whatever handler the dialog has put there.
		/// </summary>
		public void back()
		{
			if(_postRewardNoticeBox != null) _postRewardNoticeBox.backBtnAction.Invoke();
		}
		
		private void loadPrefab()
		{
			// Prevents a second copy of the prefab from being loaded once a dialog is held.
			if(_postRewardNoticeBox != null)
				return;

			GameObject hit;
			hit = MonoSingleton<ResourceManager>.instance.loadGui("CommonPostRewardNoticeBox");

			hit.transform.parent = this.gameObject.transform;

			// Setting the parent keeps the world position, so the local position is reset here to
			// sit at the parent's origin.
			hit.transform.localPosition = Vector.zero3;

			// Stays null if no DialogPostRewardNoticeBox is on hit or its children.
			_postRewardNoticeBox = hit.GetComponentInChildren<DialogPostRewardNoticeBox>();
		}
	}
}
