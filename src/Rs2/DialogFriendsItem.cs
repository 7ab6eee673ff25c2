/*
 * A friend-list row that shows one account's portrait, nickname, job name and last update time,
 * shows only the button group matching its inspector-set type, and turns button clicks into yes/no
 * dialogs that raise events carrying the row's ids. setData fills the fields every click handler
 * reads, so it has to run before any handler is used. For game-friend rows it also starts a
 * coroutine that locks the fatigue button until one day after the last send time. Subscribers act
 * on the events, and the fatigue event hands them setFatigueButtonRestTime so they can report the
 * new send time.
 */
namespace Rs2
{
	using System;
	using System.Collections;
	using Rs2.Protocol;
	using UnityEngine;

	public class DialogFriendsItem : MonoBehaviour
	{
		#region Enum

		/// <summary>
		/// Picks which button group initButtons shows and which dialog gevDeleteOrReject opens;
		/// MessengerFriend and Boundary match no group, so such rows show no buttons.
		/// </summary>
		public enum FriendsItemType
		{
			Recommend = 0,
			GameFriend,
			MessengerFriend,
			AcceptFriend,
			RequestFriend,
			Boundary,
		}

		#endregion
		////////////////////////////////////////////////////////////
		#region Variables

		[SerializeField] private GUIFriendCommon			guiCommon;
		[SerializeField] private GUIFriendItemRecommend		guiRecommend;
		[SerializeField] private GUIFriendItemGame			guiGameFriend;
		[SerializeField] private GUIFriendItemAccept		guiAcceptFriend;
		[SerializeField] private GUIFriendItemRequest		guiRequestFriend;
		[SerializeField] private FriendsItemType			itemType;

		/// <summary>
		/// accountId goes out with every event except eventFriendDetail, which receives avatarId.
		/// </summary>
		private ulong					accountId;
		private ulong					avatarId;
		private string					nickName;
		private DateTime				sendTime;

		#endregion
		////////////////////////////////////////////////////////////
		#region Events

		public event Action<ulong>						eventProposeFriend		= (id) => { };
		/// <summary>
		/// Like every event here it starts with an empty handler, so raising it with no subscribers
		/// does not throw.
		/// </summary>
		public event Action<ulong>						eventFriendDetail		= (id) => { };
		public event Action<ulong>						eventFriendlyMatch		= (id) => { };
		public event Action<ulong>						eventDeleteFriend		= (id) => { };
		public event Action<ulong, Action<DateTime>>	eventSendFatigue		= (id, callback) => { };
		public event Action<ulong>						eventAcceptFriend		= (id) => { };
		public event Action<ulong>						eventRejectFriend		= (id) => { };
		public event Action<ulong>						eventWithdrawFriend		= (id) => { };

		#endregion
		////////////////////////////////////////////////////////////
		#region Methods

		/////////////////////////////////////////
		public void							setData(FriendAccountInfo info)
		{
			// Buttons are set before the null check, so a null info still gets the right button
			// group while the labels keep whatever they showed before.
			initButtons();

			if (info == null)
			{
				return;
			}

			accountId	= info.accountId;
			avatarId	= info.avatarId;
			nickName	= info.nickname;

			// With no template for the code the portrait stays unchanged and the job label is
			// blanked below.
			var template	= BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(info.playerCode);
			if (template != null && !string.IsNullOrEmpty(template.portraitName))
			{
				guiCommon.portrait.mainTexture	= MonoSingleton<ResourceManager>.instance.loadCardIconTexture(template.portraitName);
			}

			guiCommon.levelAndName.text		= info.nickname;
			guiCommon.lastLoginTime.text	= info.updateTime.ToString("yyyy-MM-dd HH:mm:ss");

			if (template != null)
			{
				// The localized job name comes from a code rebuilt from the template's job type
				// and step, not from info.playerCode itself.
				var playerCode	= PlayerCode.make(template.jobType, template.jobStepType);
				guiCommon.jobName.text		= L10n.getDataCodeName(playerCode);
			}
			else
			{
				guiCommon.jobName.text		= string.Empty;
			}

			if (itemType == FriendsItemType.GameFriend)
			{
				setFatigueButtonRestTime(info.sendTime);
				// The coroutine rereads sendTime on every pass, so later calls to
				// setFatigueButtonRestTime apply while it runs; once it has exited, only another
				// setData restarts it.
				StartCoroutine(updateRestTime());
			}
		}

		/////////////////////////////////////////
		public void							setFatigueButtonRestTime(DateTime newSendTime)
		{
			sendTime	= newSendTime;
		}

		/////////////////////////////////////////
		private void						initButtons()
		{
			for (int i = 0; i < guiRecommend.buttons.Length; i++)
			{
				guiRecommend.buttons[i].SetActive(FriendsItemType.Recommend == itemType);
			}

			for (int i = 0; i < guiGameFriend.buttons.Length; i++)
			{
				guiGameFriend.buttons[i].SetActive(FriendsItemType.GameFriend == itemType);
			}

			for (int i = 0; i < guiAcceptFriend.buttons.Length; i++)
			{
				guiAcceptFriend.buttons[i].SetActive(FriendsItemType.AcceptFriend == itemType);
			}

			for (int i = 0; i < guiRequestFriend.buttons.Length; i++)
			{
				guiRequestFriend.buttons[i].SetActive(FriendsItemType.RequestFriend == itemType);
			}
		}

		/////////////////////////////////////////
		private IEnumerator					updateRestTime()
		{
			while (true)
			{
				// The wait is one day from sendTime, converted to UTC to match server time: sent
				// at 10:00 with the server at 20:30 the same day gives 13h30m left.
				DateTime restTime		= sendTime.AddDays(1);
				TimeSpan timeSpan		= restTime.ToUniversalTime() - TimeManager.serverTimeUTC;
				// Once the day has passed the button is enabled, the label hidden and cleared, and
				// the coroutine ends.
				if (timeSpan.TotalMilliseconds < 0)
				{
					guiGameFriend.sendFatigueButton.enabled	= true;
					guiGameFriend.timeLabel.gameObject.SetActive(false);
					guiGameFriend.timeLabel.enabled	= false;
					guiGameFriend.timeLabel.text	= string.Empty;
					yield break;
				}

				guiGameFriend.sendFatigueButton.enabled	= false;
				guiGameFriend.timeLabel.gameObject.SetActive(true);
				guiGameFriend.timeLabel.enabled	= true;
				// Only hours and minutes are shown, so 45 seconds left reads "00:00".
				guiGameFriend.timeLabel.text	= string.Format("{0:D2}:{1:D2}", timeSpan.Hours, timeSpan.Minutes);

				yield return new WaitForSeconds(0.5f);
			}
		}

		/////////////////////////////////////////
		public void							gevSendFatigue()
		{
			// The message gets 1, the cash points text and the nickname; on Yes the listener also
			// receives setFatigueButtonRestTime to report the new send time.
			MonoSingleton<CommonMessageBox>.instance.showYesNo(String.Format(L10n.getText("txt_msg_friends_send_fatigue"), 1, L10n.getText("txt_ui_cash_points"), nickName), (clickedType) =>
			{
				if (clickedType == MessageBoxAction.Yes)
				{
					eventSendFatigue(accountId, setFatigueButtonRestTime);
				}
			});
		}

		/////////////////////////////////////////
		public void							gevDeleteOrReject()
		{
			// Recommend and other types open no dialog here.
			if (itemType == FriendsItemType.GameFriend)
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(String.Format(L10n.getText("txt_msg_friends_delete"), nickName), (clickedType) =>
				{
					if (clickedType == MessageBoxAction.Yes)
					{
						eventDeleteFriend(accountId);
					}
				});
			}
			else
			if (itemType == FriendsItemType.AcceptFriend)
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(String.Format(L10n.getText("txt_msg_friends_reject"), nickName), (clickedType) =>
				{
					if (clickedType == MessageBoxAction.Yes)
					{
						eventRejectFriend(accountId);
					}
				});
			}
			else
			if (itemType == FriendsItemType.RequestFriend)
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(String.Format(L10n.getText("txt_msg_friends_give_up"), nickName), (clickedType) =>
				{
					if (clickedType == MessageBoxAction.Yes)
					{
						eventWithdrawFriend(accountId);
					}
				});
			}
		}

		/////////////////////////////////////////
		public void							gevProposeFriend()
		{
			// This check runs first, so an existing friend gets the already-friends message rather
			// than the limit message.
			if (Singleton<Account>.instance.isFriend(accountId))
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(String.Format("{0}\n{1}", nickName, L10n.getText("txt_msg_friends_already")), null);
				return;
			}

			// With a limit of 10, nine pending requests pass (10 is not over 10) but ten are
			// blocked (11 > 10).
			var friendsCountLimit	= (int)PropertyTable.getUint32("count.max.propose.friend.count");
			if ((Singleton<Account>.instance.requestFriendsByMe.Count + 1) > friendsCountLimit)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(String.Format(L10n.getText("txt_msg_friends_full_request"), friendsCountLimit), null);
				return;
			}

			MonoSingleton<CommonMessageBox>.instance.showYesNo(String.Format(L10n.getText("txt_msg_friends_request"), nickName), (clickedType) =>
			{
				if (clickedType == MessageBoxAction.Yes)
				{
					eventProposeFriend(accountId);
				}
			});
		}

		/////////////////////////////////////////
		public void							gevFriendDetail()
		{
			// Opens no dialog, and sends avatarId rather than accountId.
			eventFriendDetail(avatarId);
		}

		/////////////////////////////////////////
		public void							gevFriendlyMatch()
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo(String.Format(L10n.getText("txt_msg_friends_match"), nickName), (clickedType) =>
			{
				if (clickedType == MessageBoxAction.Yes)
				{
					eventFriendlyMatch(accountId);
				}
			});
		}

		/////////////////////////////////////////
		public void							gevAcceptFriend()
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo(String.Format(L10n.getText("txt_msg_friends_accept"), nickName), (clickedType) =>
			{
				if (clickedType == MessageBoxAction.Yes)
				{
					eventAcceptFriend(accountId);
				}
			});
		}

		#endregion
	}
}
