/*
 * A raid-invitation list row that fills its labels and portrait from either a friend record or
 * another user's profile, keeping the account id, avatar id and level for later actions. Each
 * initializer blanks the labels the other one fills, then both share the private update step for
 * the portrait and job text. Two public handlers either fetch and open a profile by avatar id or
 * raise the invite and select events with the stored values, so an initializer must run first or
 * those values stay zero.
 */
using Rs2;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class MultiPlayRaidInvitationItem : MonoBehaviour
	{
		public delegate void InviteDelegate(ulong id, int level);

		public delegate void SelectDelegate(ulong id, MultiPlayRaidInvitationItem item);

		[SerializeField]
		private UITexture uiPortrait;

		[SerializeField]
		private UILabel uiJob;

		[SerializeField]
		private UILabel uiLevelName;

		[SerializeField]
		private UILabel uiBattlePoint;

		[SerializeField]
		private UILabel uiAccountName;

		[SerializeField]
		private UILabel uiFriendName;

		[SerializeField]
		private UILabel uiFriendLastLoginTime;

		[SerializeField]
		private GameObject takeLabelObject;

		[SerializeField]
		private GameObject selectedFriendObject;

		private ulong _accountId;

		private ulong _avatarId;

		private int _level;

		public event InviteDelegate eventInvite;

		public event SelectDelegate eventSelect;

		public MultiPlayRaidInvitationItem()
		{
		}

		public void initialize(FriendAccountInfo friendInfo)
		{
			uiFriendName.text = friendInfo.nickname;
			_accountId = friendInfo.accountId;
			_avatarId = friendInfo.avatarId;
			_level = friendInfo.level;
			uiAccountName.text = string.Empty;
			uiLevelName.text = string.Empty;
			uiBattlePoint.text = string.Empty;
			// HH gives a 24-hour clock, and month, day and time parts are zero-padded to two
			// digits.
			uiFriendLastLoginTime.text = friendInfo.updateTime.ToString("yyyy-MM-dd HH:mm:ss");
			// The friend record carries only a player code, so the template is looked up here,
			// whereas the other initializer receives it from its caller.
			PlayerTemplate template = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(friendInfo.playerCode);
			update(template);
		}

		public void initialize(ulong accountId, OtherUserInfo userInfo, PlayerTemplate playerTemplate)
		{
			_accountId = accountId;
			_avatarId = userInfo.avatarId;
			uiAccountName.text = userInfo.nickname;
			uiLevelName.text = $"Lv{userInfo.avatarInfo.level} {userInfo.avatarName}";
			_level = userInfo.avatarInfo.level;
			Avatar @object = new Avatar(userInfo);
			// Battle power is computed from an Avatar built from the profile, then formatted as an
			// integer string.
			uiBattlePoint.text = L10n.toIntString(MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(@object));
			uiFriendName.text = string.Empty;
			uiFriendLastLoginTime.text = string.Empty;
			update(playerTemplate);
		}

		public void friendSelect(bool selected)
		{
			// The two objects are toggled in opposite states, so exactly one of them is shown.
			takeLabelObject.SetActive(!selected);
			selectedFriendObject.SetActive(selected);
		}

		private void update(PlayerTemplate playerTemplate)
		{
			uiPortrait.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(playerTemplate.portraitName);
			uiJob.text = L10n.getJobName(playerTemplate.jobType);
		}

		private void showUserInfo(ulong id)
		{
			// On failure only an error is logged, no dialog opens, and the retry callback is left
			// unused.
			MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(id, (requestResultCode, userInfo, retryCallback) =>
			{
				if (!SessionManager.isOK(requestResultCode))
				{
					MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
				}
				else
				{
					MonoSingleton<DialogMenuManager>.instance.openUserInfo(userInfo);
				}
			});
		}

		public void gevInfo()
		{
			showUserInfo(_avatarId);
		}

		public void gevInvite()
		{
			// Invite is raised before select, and each is raised only when it has subscribers;
			// both receive the account id, not the avatar id.
			if (this.eventInvite != null)
			{
				this.eventInvite(_accountId, _level);
			}
			if (this.eventSelect != null)
			{
				this.eventSelect(_accountId, this);
			}
		}
	}
}
