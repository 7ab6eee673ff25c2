/*
 * Tracks one incoming raid or friendly-duel invitation at a time and shows a clickable mark for
 * it. The static invited or dualInvited entry points reject the invite, or store it and set a
 * 60-second expiry in invitedTime. They also start a coroutine that keeps showing or hiding the
 * mark according to the current menu. The shared static state is invitationInfo, invitedTime, the
 * cached mark instance and the coroutine handle. Clicking the mark opens an accept/reject prompt,
 * which leads to entering the raid lobby, starting the duel matcher or sending a reject message.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Rs2
{
	public class InvitationMark : MonoBehaviour
	{
		[SerializeField]
		private UISprite icon;
		[SerializeField]
		private UILabel labelRaid;
		[SerializeField]
		private UILabel labelFriendlyDual;
		/// <summary>
		/// Expiry of the pending invitation; DateTime.MinValue means none, since isInviting
		/// compares the current time against it.
		/// </summary>
		private static DateTime invitedTime;
		/// <summary>
		/// Last accepted invitation; the instance methods read this static value, so the mark
		/// always reflects the most recent invite.
		/// </summary>
		private static Protocol.InvitationMessageInfo invitationInfo;
		private static InvitationMark _instance;
		private static Coroutine _checkCoroutine;

		public static void invited(Protocol.InvitationMessageInfo info)
		{
			bool canAccept;
			// During multiplayer an invite is acceptable only once a PlayManager exists and
			// reports isFinished; outside multiplayer it always is.
			if (MonoSingleton<SceneManager>.instance.isMultiPlay)
			{
				if (MonoSingleton<PlayManager>.hasInstance())
				{
					canAccept = MonoSingleton<PlayManager>.instance.isFinished;
				}
				else
				{
					canAccept = false;
				}
			}
			else
			{
				canAccept = true;
			}
			if (!canAccept)
			{
				rejectRaid(info, InvitationRejectReason.MultiPlaying);
				return;
			}
			if (MonoSingleton<MatchingManager>.instance.isConnected())
			{
				rejectRaid(info, InvitationRejectReason.AlreadyEntered);
				return;
			}
			if (isInviting())
			{
				rejectRaid(info, InvitationRejectReason.AlreadyInviting);
				return;
			}
			// isRaidableLevel sends its own LowLevel rejection, so this branch just returns
			// without a second message.
			if (!isRaidableLevel(info, Singleton<Account>.instance.activeAvatar.currentLevel))
			{
				return;
			}
			// Stops any earlier timeout coroutine before the new one starts, so only one coroutine
			// runs.
			hideMark(true);
			DateTime now = DateTime.Now;
			// With the invite arriving at 12:00:00, isInviting stays true until 12:01:00.
			invitedTime = now.AddSeconds(60.0);
			invitationInfo = info;
			_checkCoroutine = MonoSingleton<GameManager>.instance.StartCoroutine(doCheckTimeout());
			if (canShow())
			{
				showMark();
			}
			string raidName = L10n.getDataCodeName(invitationInfo.asRaidCode);
			string fromNickname = string.Format(Colors.accountNameColor, invitationInfo.fromNickname);
			string message = string.Format(L10n.getText("txt_msg_raid_invitation"), fromNickname, raidName);
			AlertMessage.showBottomMessage(message, Color.white, 1f);
			MonoSingleton<ChatManager>.instance.addUserMessage(message, true);
		}

		public static void inviteCancelled(string fromNickname)
		{
			hideMark(true);
			if (MonoSingleton<CommonMessageBox>.hasInstance())
			{
				MonoSingleton<CommonMessageBox>.instance.hide(MessageBoxType.Small);
			}
		}

		public static void inviteRejected(Protocol.RejectMessageInfo info)
		{
			MonoSingleton<MultiPlayRaidManager>.instance.invitationRejected(info);
		}

		public static void dualInvited(Protocol.InvitationMessageInfo info)
		{
			// Unlike raids, a duel invite is refused for the whole multiplayer scene, with no
			// PlayManager check.
			bool canAccept = !MonoSingleton<SceneManager>.instance.isMultiPlay;
			if (!canAccept)
			{
				rejectDual(info, InvitationRejectReason.MultiPlaying);
				return;
			}
			if (MonoSingleton<MatchingManager>.instance.isConnected())
			{
				rejectDual(info, InvitationRejectReason.AlreadyEntered);
				return;
			}
			if (isInviting())
			{
				rejectDual(info, InvitationRejectReason.AlreadyInviting);
				return;
			}
			hideMark(true);
			DateTime now = DateTime.Now;
			invitedTime = now.AddSeconds(60.0);
			invitationInfo = info;
			_checkCoroutine = MonoSingleton<GameManager>.instance.StartCoroutine(doCheckTimeout());
			if (canShow())
			{
				showMark();
			}
			string fromNickname = string.Format(Colors.accountNameColor, invitationInfo.fromNickname);
			string message = string.Format(L10n.getText("txt_msg_friendlydual_invitation_1"), fromNickname);
			AlertMessage.showBottomMessage(message, Color.white, 1f);
			MonoSingleton<ChatManager>.instance.addUserMessage(message, true);
		}

		public static void dualInviteCancelled(string fromNickname)
		{
			hideMark(true);
			if (MonoSingleton<CommonMessageBox>.hasInstance())
			{
				MonoSingleton<CommonMessageBox>.instance.hide(MessageBoxType.Small);
			}
		}

		public static void showMark()
		{
			if (!isInviting())
			{
				return;
			}
			// When neither HUD nor lobby exists this returns quietly; the timeout coroutine calls
			// again every 0.1 s, so the mark appears once a parent exists.
			Transform guiParent = getGuiParent();
			if (guiParent == null)
			{
				return;
			}
			// The prefab is instantiated once and cached; later calls only toggle its active
			// state.
			if (_instance == null)
			{
				_instance = loadPrefab(guiParent);
			}
			_instance.show(true);
		}

		/// <summary>
		/// Passing false only hides the visual and keeps the expiry and coroutine, which the
		/// coroutine uses when the current menu doesn't allow the mark.
		/// </summary>
		public static void hideMark(bool resetInvitedTime = true)
		{
			if (resetInvitedTime)
			{
				invitedTime = DateTime.MinValue;
				if (_checkCoroutine != null)
				{
					MonoSingleton<GameManager>.instance.StopCoroutine(_checkCoroutine);
					_checkCoroutine = null;
				}
			}
			if (_instance != null)
			{
				_instance.show(false);
			}
		}

		private static InvitationMark loadPrefab(object parent)
		{
			GameObject original = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("invitation_mark");
			GameObject gameObject = NGUITools.AddChild(((Component)parent).gameObject, original);
			return gameObject.GetComponent<InvitationMark>();
		}

		/// <summary>
		/// Also false after any reset, because the current time is never earlier than
		/// DateTime.MinValue.
		/// </summary>
		private static bool isInviting()
		{
			return DateTime.Now < invitedTime;
		}

		private static bool canShow()
		{
			SceneSubType currnetMenu = MonoSingleton<DialogMenuManager>.instance.currnetMenu;
			// SceneSubType.None counts only while in the square scene; every other menu not listed
			// hides the mark.
			return currnetMenu == SceneSubType.WorldMapMenu || currnetMenu == SceneSubType.DailyWorldMapMenu || currnetMenu == SceneSubType.DailyDungeonsMenu || currnetMenu == SceneSubType.FishingMenu || (currnetMenu == SceneSubType.None && MonoSingleton<SceneManager>.instance.isSquare) || currnetMenu == SceneSubType.BattleMenu;
		}

		private static Transform getGuiParent()
		{
			// The HUD parent takes priority over the lobby parent when both exist.
			if (MonoSingleton<HudController>.hasInstance())
			{
				return MonoSingleton<HudController>.instance.invitationParent;
			}
			if (DialogLobby.instance != null)
			{
				return DialogLobby.instance.invitationParent;
			}
			return null;
		}

		private static IEnumerator doCheckTimeout()
		{
			// The deadline is half a second short of the 60-second expiry, so the final
			// hideMark(true) runs while the invitation is still nominally valid and clears it.
			float deadline = Time.timeSinceLevelLoad + 60f - 0.5f;
			WaitForSeconds wait = new WaitForSeconds(0.1f);
			while (Time.timeSinceLevelLoad < deadline)
			{
				if (canShow())
				{
					showMark();
				}
				else
				{
					hideMark(false);
				}
				yield return wait;
			}
			// Cleared before hideMark so that call does not try to stop the coroutine that is
			// currently running.
			_checkCoroutine = null;
			hideMark(true);
		}

		private void show(bool on = true)
		{
			base.gameObject.SetActive(on);
			if (on)
			{
				// Both labels are switched off first so that switching between raid and duel never
				// leaves the other label visible.
				labelRaid.gameObject.SetActive(false);
				labelFriendlyDual.gameObject.SetActive(false);
				if (invitationInfo.isForRaid)
				{
					icon.spriteName = "BTM_Raid";
					labelRaid.gameObject.SetActive(true);
				}
				else if (invitationInfo.isForDual)
				{
					icon.spriteName = "BTM_PVP";
					labelFriendlyDual.gameObject.SetActive(true);
				}
			}
		}

		private bool checkRaidTicket(DataCode.Value raidCode)
		{
			RaidTemplate template = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(raidCode);
			// With 2 tickets and a raid needing 3 this returns false and offers to open the item
			// shop.
			if (Singleton<Account>.instance.raidTicket >= template.ticketCount)
			{
				return true;
			}
			MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_raid_ticket"), delegate(MessageBoxAction actionType)
			{
				if (actionType == MessageBoxAction.Yes)
				{
					MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Item);
				}
			});
			return false;
		}

		private static void rejectRaid(object info, InvitationRejectReason reason)
		{
			MonoSingleton<ChatManager>.instance.sendRaidPartyRejectMessage(((Protocol.InvitationMessageInfo)info).asRaidCode, ((Protocol.InvitationMessageInfo)info).asFromAccountId, reason);
			// AlreadyInviting keeps invitedTime so the pending invitation survives a second
			// invite; every other reason clears it.
			if (reason != InvitationRejectReason.AlreadyInviting)
			{
				invitedTime = DateTime.MinValue;
			}
		}

		private static void rejectDual(object info, InvitationRejectReason reason)
		{
			MonoSingleton<ChatManager>.instance.sendFriendlyDualRejectMessage(((Protocol.InvitationMessageInfo)info).asFromAccountId, reason);
			if (reason != InvitationRejectReason.AlreadyInviting)
			{
				invitedTime = DateTime.MinValue;
			}
		}

		private void acceptRaid()
		{
			if (!checkRaidTicket(invitationInfo.asRaidCode))
			{
				return;
			}
			// The raid lobby is entered only after the ticket check passes, and the invitation
			// state is cleared first.
			hideMark(true);
			MonoSingleton<MultiPlayRaidManager>.instance.enterRaidLobby(invitationInfo.asRaidCode, invitationInfo.asFromAccountId, invitationInfo.lobbyKey);
			invitedTime = DateTime.MinValue;
		}

		private void acceptFriendlyDual()
		{
			MonoSingleton<ChatManager>.instance.sendFriendyDualAcceptMessage(invitationInfo.asFromAccountId);
			// The matcher is shown under the UI root that contains this mark.
			UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(base.gameObject);
			FriendlyDualMatcher.show(uiRoot, invitationInfo.asFromAccountId, invitationInfo.fromNickname, invitationInfo.asFromAvatarId);
		}

		private void queryIfAccept(Action yesCallback, Action rejectCallback)
		{
			string fromNickname = string.Format(Colors.accountNameColor, invitationInfo.fromNickname);
			string message = null;
			if (invitationInfo.isForRaid)
			{
				// The level is checked again at click time. On failure rejectRaid sends a LowLevel
				// message, an OK box is shown and the invitation is cleared.
				if (!isRaidableLevel(invitationInfo, Singleton<Account>.instance.activeAvatar.currentLevel))
				{
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_raid_level_low_active_player"), null);
					hideMark(true);
					return;
				}
				string dataCodeName = L10n.getDataCodeName(invitationInfo.asRaidCode);
				message = string.Format(L10n.getText("txt_msg_raid_invitation"), fromNickname, dataCodeName);
			}
			else
			{
				// An invitation that is neither raid nor duel opens no prompt.
				if (!invitationInfo.isForDual)
				{
					return;
				}
				message = string.Format(L10n.getText("txt_query_friendlydual_invitation_1"), fromNickname);
			}
			string acceptLabel = L10n.getText("txt_ui_accept");
			string rejectLabel = L10n.getText("txt_ui_reject");
			// Yes accepts and Another rejects. The plain No button only closes the box, so the
			// invitation stays pending until it times out.
			MonoSingleton<CommonMessageBox>.instance.showYesNoAnother(MessageBoxType.Small, message, acceptLabel, L10n.getText("txt_ui_no"), rejectLabel, delegate(MessageBoxAction action)
			{
				if (action == MessageBoxAction.Yes)
				{
					yesCallback();
					return;
				}
				if (action == MessageBoxAction.Another)
				{
					rejectCallback();
				}
			});
		}

		private void invitationAccepted()
		{
			// The invitation is cleared before either accept path, so a duel waiting on the pet
			// warning popup is no longer pending.
			hideMark(true);
			if (invitationInfo.isForRaid)
			{
				acceptRaid();
			}
			else if (invitationInfo.isForDual)
			{
				// The duel accept is deferred into the warning popup's callback and runs only when
				// that callback is invoked.
				MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(false, delegate
				{
					acceptFriendlyDual();
				});
			}
		}

		private void queryToCancelFishing(Action yesCallback)
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_fishing_exit"), delegate(MessageBoxAction action)
			{
				if (action == MessageBoxAction.Yes)
				{
					yesCallback();
				}
			});
		}

		private static bool isRaidableLevel(object info, int level)
		{
			// Has the side effect of sending a LowLevel rejection when the level is below
			// level_min, for example level 20 against a minimum of 25.
			RaidTemplate template = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(((Protocol.InvitationMessageInfo)info).asRaidCode);
			if (level < template.level_min)
			{
				rejectRaid(info, InvitationRejectReason.LowLevel);
				return false;
			}
			return true;
		}

		public void gevClicked()
		{
			queryIfAccept(delegate
			{
				// Outside the fishing menu acceptance is immediate. In the fishing menu the player
				// must first confirm leaving, and fishing is closed before accepting.
				if (!(SceneSubType.FishingMenu == MonoSingleton<DialogMenuManager>.instance.currnetMenu))
				{
					invitationAccepted();
					return;
				}
				queryToCancelFishing(delegate
				{
					MonoSingleton<FishingController>.instance.closeFishing();
					invitationAccepted();
				});
			}, delegate
			{
				// The reject path clears the invitation and then sends the reject message matching
				// the invitation type.
				hideMark(true);
				if (invitationInfo.isForRaid)
				{
					rejectRaid(invitationInfo, InvitationRejectReason.Reject);
				}
				else if (invitationInfo.isForDual)
				{
					rejectDual(invitationInfo, InvitationRejectReason.Reject);
				}
			});
		}
	}
}
