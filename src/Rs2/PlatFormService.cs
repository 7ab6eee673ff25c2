using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2.Protocol;
using Facebook.Unity;

namespace Rs2
{
public class PlatFormService
{
	public static string s_advertisingId;


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void initialize()
	{
		MonoSingleton<GoogleService>.instance.init();
		MonoSingleton<FacebookService>.instance.init();
		requestAdvertisingId();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void gameLogin(string type, Rs2AppInfo.PlatformCode platform,
			string platformUsn, string token, List<KeyValue> keyValues = null)
	{
		MonoSingleton<SessionManager>.instance.login_by_platform(type, token, platform,
			keyValues, (requestResultCode, result, retryCallback) =>
		{
			// Login API를 요청할 때 플랫폼info를 parameter로 사용하였으므로, 그 코드도 함께 넘긴다.
			ackLogin(requestResultCode, result, platform, platformUsn);
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void linkDefaultPlatform(Action callback = null)
	{
		MonoSingleton<GoogleService>.instance.link(delegate
		{
			// callback runs only if the default platform ended up linked; a failed or cancelled
			// link calls nothing.
			if(Singleton<Account>.instance.isDefaultPlatformLinked() && callback != null)
				callback();
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void linkPlatform(string type, Rs2AppInfo.PlatformCode platform,
			string platformUsn, string token, Action linkCallback, List<KeyValue> keyValues = null)
	{
		ulong accountId = Singleton<Account>.instance.id;
		MonoSingleton<SessionManager>.instance.platform_link(accountId, type, token,
			platform, keyValues, (requestResultCode, result, retryCallback) =>
		{
			// On a failed request the platform session is logged out after the message is queued,
			// so the next link attempt starts from a signed-out platform.
			if(!SessionManager.isOK(requestResultCode))
			{
				MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
				string msg = string.Format("{0}\n({1})",
						L10n.getText("txt_msg_platform_fail_linkage"), requestResultCode.errorCode);
				showMessage(msg, linkCallback);
				// linkCallback is handed to the message box and runs only when it is dismissed,
				// not here.
				unlinkPlatform(platform);
			}
			else if(result.isSucceeded)
			{
				platformLinked(platform, platformUsn);
				// LINK 완료후 콜백 호출
				linkCallback();
			}
			// 다른 계정에 이미 연결 되있는 경우이다. 이경우 서버가 yes/no 경고 메시지를 결과로 보냄
			else if(result.isAnotherAccountLinked)
			{
				anotherLinkedPlatformLinkTried(platform, platformUsn, result, linkCallback);
			}
			// 클라이언트가 연결하려는 플랫폼이 이미 연결 되있는 경우이다. 이경우 서버가 기본계정으로 로긴할지에 대한 경고 메시지를 결과로 보냄
			else if(result.isAlreadyLinked)
			{
				alreadyLinkedPlatformLinkTried(platform, platformUsn, result, linkCallback);
			}
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void logout()
	{
		if(MonoSingleton<GoogleService>.hasInstance())
			MonoSingleton<GoogleService>.instance.logout();
		if(MonoSingleton<FacebookService>.hasInstance())
			MonoSingleton<FacebookService>.instance.logout();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void sendAdId()
	{
		if(Application.platform != RuntimePlatform.Android
			&& Application.platform != RuntimePlatform.IPhonePlayer)
			return;
		// The id is filled asynchronously by requestAdvertisingId; until that callback succeeds it
		// stays empty and nothing is sent.
		if(string.IsNullOrEmpty(s_advertisingId))
			return;

		MonoSingleton<SessionManager>.instance.send_ad_id(
				Singleton<Account>.instance.id, s_advertisingId,
				(requestResultCode, result, retryCallback) =>
		{
			if(!SessionManager.isOK(requestResultCode))
			{
				MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
			}
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void showMessage(string msg, Action callback = null)
	{
		// Prompts go through the title scene while it exists, otherwise through the common message
		// box; callbacks stay optional in both paths.
		if(MonoSingleton<TitleSceneController>.hasInstance())
		{
			MonoSingleton<TitleSceneController>.instance.showMessage(msg, delegate
			{
				if(callback != null)
					callback();
			});
		}
		else
		{
			MonoSingleton<CommonMessageBox>.instance.showOk(msg, delegate(MessageBoxAction action)
			{
				if(callback != null)
					callback();
			});
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void queryMessage(string msg, Action<bool> callback, string yesText = null)
	{
		if(MonoSingleton<TitleSceneController>.hasInstance())
		{
			MonoSingleton<TitleSceneController>.instance.queryMessage(msg, callback, yesText);
		}
		else
		{
			// Default button labels are only needed on the message box path; the title scene
			// receives yesText as given, possibly null.
			if(yesText == null)
				yesText = L10n.getText("txt_ui_yes");
			string noText = L10n.getText("txt_ui_no");
			MonoSingleton<CommonMessageBox>.instance.showYesNo(msg, yesText, noText, delegate(MessageBoxAction action)
			{
				// Any action other than Yes, including closing the box, counts as no.
				callback(action == MessageBoxAction.Yes);
			});
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void lockGui(bool on)
	{
		if(MonoSingleton<TitleSceneController>.hasInstance())
			MonoSingleton<TitleSceneController>.instance.lockGui(on);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void ackLogin(
		RequestResultCode requestResultCode,
		RS2M_LoginResult result,
		Rs2AppInfo.PlatformCode platform,
		string platformUsn)
	{
		// 머신 잠금을 먼저 풀어주어야 한다. 안그러면 클릭이 안되는 문제가 발생한다.
		lockGui(false);

		if(SessionManager.isOK(requestResultCode) == false)
		{
			string msg = MonoSingleton<SessionManager>.instance.getErrorMessage(requestResultCode);
			showMessage(msg, delegate
			{
				// 토큰 관련 오류일때는 로그아웃 시키고 타이틀로 이동한다.
				MonoSingleton<GameManager>.instance.logout();
			});
			return;
		}

		// 게스트로 로그인 했을 때는 accountId를 platformUsn로 대신 기록한다.
		if(platform == Rs2AppInfo.PlatformCode.Guest)
		{
			// Guest logins have no platform user number, so the server account id is stored in its
			// place, e.g. account 1052 is saved as "1052".
			platformUsn = result.accountId.ToString();
		}

		// Read before setLoginInfo below, so it reflects whether a login was recorded before this
		// one.
		bool wasLoggedIn = Settings.wasLoggedIn();

		// 게임에서 관리할 계정 정보를 갱신한다.
		Account account = Singleton<Account>.instance;
		account.id = result.accountId;

		// 현재 이용 가능한 플랫폼의 정보를 갱신한다.
		account.setLinkedPlatforms(result.linkedPlatforms);

		// 플랫폼 정보를 기록해 둔다.
		Settings.setLoginInfo(platform, platformUsn);

		// Account id, linked platforms and login info are already stored at this point, so the
		// restore prompt runs on the updated account; the normal success path is skipped.
		if(result.wasWithdrawn)
		{
			// 복원 과정
			restoreAccount(result.accountId);
			return;
		}

		// 인증 성공. 계정 정보를 갱신한다.
		loginSucceeded(result, platform, wasLoggedIn);
	}


	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void loginSucceeded(RS2M_LoginResult result, Rs2AppInfo.PlatformCode platform, bool wasLoggedIn)
	{
		if(MonoSingleton<TitleSceneController>.hasInstance() == false)
			return;

		// 페이스북에 로그인한 경우에 구글 계정을 연결하라고 경고 메시지를 띄워준다.
		if(platform == Rs2AppInfo.PlatformCode.Facebook)
		{
			// A Facebook login without the default platform linked detours through a Google link
			// prompt; the title scene's loginSucceeded is then called from that prompt instead of
			// here.
			bool hasDeviceLoggedIn = Singleton<Account>.instance.isDefaultPlatformLinked();
			if(hasDeviceLoggedIn == false)
			{
				tryToLinkGoogleWithFacebook(result);
				return;
			}
		}

		MonoSingleton<TitleSceneController>.instance.loginSucceeded(result);
	}

	// 플랫폼 연결(PlatformLink) 완료
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void platformLinked(Rs2AppInfo.PlatformCode platform, string platformUsn)
	{
		// 현재 로그인 상태의 플랫폼에서 로그아웃 한다.
		Rs2AppInfo.PlatformCode lastAutoLoginPlatform = Settings.getAutoLoginPlatform();
		// Linking switches the remembered auto-login platform; the previous platform is logged out
		// unless it is the same one being linked.
		if(platform != lastAutoLoginPlatform)
		{
			unlinkPlatform(lastAutoLoginPlatform);
		}

		// 플랫폼 정보를 기록해 둔다.
		Settings.setLoginInfo(platform, platformUsn);

		// 연결된 정보를 추가
		if(Singleton<Account>.instance.isPlatformLinked(platform) == false)
		{
			Singleton<Account>.instance.addLinkedPlatform(platform);

			string msg = string.Format("{0} 계정 연결에 성공하였습니다.", getPlatformL10nName(platform));
			showMessage(msg);
		}

		// 갱신이 완료 됬음을 알림
		Messenger.Broadcast("settingsUpdate");
	}

	// 계정 연결(Link) 시에 다른 플랫폼에 이미 연결 된 경우
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void anotherLinkedPlatformLinkTried(Rs2AppInfo.PlatformCode platform, 
		string platformUsn, RS2M_PlatformLinkResult result, Action callback)
	{
		// 이전에 연결한 계정으로 재시도 해야 한다.
		// 이전 계정의 플랫폼으로 로그인 하도록 한다.
		if(platform == Rs2AppInfo.PlatformCode.Facebook
			|| platform == Rs2AppInfo.PlatformCode.gameCenter
			|| platform == Rs2AppInfo.PlatformCode.googlePlus)
		{
			string platformName, yesText, msg;

			platformName = getPlatformL10nName(platform);
			yesText = L10n.getText("txt_msg_platform_load");
			msg = string.Format(L10n.getText("txt_msg_platform_gameinfo_2"), platformName, result.nickname);

			queryMessage(msg, delegate(bool yes)
				{
					if(yes)
					{
						// 플랫폼 정보를 기록해 둔다.
						Settings.setLoginInfo(platform, platformUsn);

						string msg2 = L10n.getText("txt_msg_platform_load_gameinfo");
						showMessage(msg2, delegate
							{
								// 재로그인 시도
								GameManager.resetApplication();
							});
					}
					else
					{
						// Declining keeps the current account, so the platform session is logged
						// out before returning to the caller.
						unlinkPlatform(platform);
						callback();
					}
				},
				yesText);
		}
		else
		{
			callback();
		}
	}

	// 계정 연결(Link) 시에 이미 자기계정에 연결 된 경우
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void alreadyLinkedPlatformLinkTried(Rs2AppInfo.PlatformCode platform,
		string platformUsn, RS2M_PlatformLinkResult result, Action callback)
	{
		// The message box callback is empty, so callback below runs at once, without waiting for
		// the player to close the message.
		if(platform == Rs2AppInfo.PlatformCode.gameCenter
			|| platform == Rs2AppInfo.PlatformCode.googlePlus)
		{
			string platformName = getPlatformL10nName(platform);
			string msg;

			msg = string.Format(L10n.getText("txt_msg_platform_account_connected_2"), platformName, platformName);

			showMessage(msg, delegate
			{
			});

			// 계정 연결 시도가 통과될 수 있도록 플레이 게임 서비스 상태를 클리어한다.
			unlinkPlatform(platform);
		}

		callback();
	}

	// 현재 연결 상태의 플랫폼에서 로그아웃 한다.
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void unlinkPlatform(Rs2AppInfo.PlatformCode platform)
	{
		switch(platform)
		{
		case Rs2AppInfo.PlatformCode.Facebook:
			if(MonoSingleton<FacebookService>.hasInstance())
			{
				MonoSingleton<FacebookService>.instance.logout();
			}
			break;
		case Rs2AppInfo.PlatformCode.googlePlus:
			if(MonoSingleton<GoogleService>.hasInstance())
			{
				MonoSingleton<GoogleService>.instance.logout();
			}
			break;
		}
	}

	// 계정 복원
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void restoreAccount(ulong accountId)
	{
		// The key text contains a space as written; it must match the localization table exactly.
		string msg = L10n.getText("txt_msg_platform_account_ dropout"); //탈퇴 계정 복구
		queryMessage(msg, delegate(bool yes)
		{
			// 거절했을때는 재 로그인한다
			if(!yes)
			{
				// 게임을 다시 시작한다. (=로그인)
				MonoSingleton<GameManager>.instance.logout();
				return;
			}
			// 복원처리 api 를 요청한다
			MonoSingleton<SessionManager>.instance.restoreAccount(accountId,
				delegate(RequestResultCode requestResultCode, PublicResult result, Action retryCallback)
				{
					if(!SessionManager.isOK(requestResultCode))
					{
						string failMsg = MonoSingleton<SessionManager>.instance.getErrorMessage(requestResultCode);
						// Uses the native popup rather than showMessage, so it does not depend on
						// the title scene or CommonMessageBox instance.
						CommonMessageBox.showNativeOkPoup(failMsg, delegate()
							{
								MonoSingleton<GameManager>.instance.logout();
							});
						return;
					}
					// 복원에 성공했을때 설명 메세지를 다시 띄워준다.
					string succMsg = L10n.getText("txt_msg_platform_account_rollback"); // 탈퇴 계정 복구 성공
					// A restored account is picked up by restarting the application, which logs in
					// again.
					CommonMessageBox.showNativeOkPoup(succMsg, delegate() { GameManager.resetApplication(); } );
				});
		});
	}

	// 페이스북 계정으로 로그인 했을 때 구글 계정을 연동할지 물어본다
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void tryToLinkGoogleWithFacebook(RS2M_LoginResult result)
	{
		string msg = L10n.getText("txt_msg_platform_facebook_on_android");
		string yesText = L10n.getText("txt_msg_platform_android_connect");
		queryMessage(msg, delegate(bool yes)
		{
			if(yes)
			{
				// 구글 플레이 게임과 연결 작업을 진행한다.
				MonoSingleton<GoogleService>.instance.link(delegate()
					{
						// 계정 연결에 실패했더라도 로그인에는 성공한다.
						MonoSingleton<TitleSceneController>.instance.loginSucceeded(result);
					});
				return;
			}
			// 계정 연결에 실패했더라도 로그인에는 성공한다.
			MonoSingleton<TitleSceneController>.instance.loginSucceeded(result);
		},
		yesText);
	}

	// 광고 아이디 요청
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void requestAdvertisingId()
	{
		if(Application.platform != RuntimePlatform.Android
			&& Application.platform != RuntimePlatform.IPhonePlayer)
		{
			// Platforms without an advertising id get a fixed placeholder value; sendAdId returns
			// early on these platforms anyway.
			s_advertisingId = "1234567890";
			return;
		}

		// Cleared before the request so a failed or pending request leaves it empty rather than
		// stale.
		s_advertisingId = string.Empty;

		Application.AdvertisingIdentifierCallback callback =
				delegate(string advertisingId, bool trackingEnabled, string errorMsg)
		{
			// On error the id is left empty.
			if(!String.IsNullOrEmpty(errorMsg))
				return;

			s_advertisingId = advertisingId;
		};
		Application.RequestAdvertisingIdentifierAsync(callback);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string getPlatformL10nName(Rs2AppInfo.PlatformCode platform)
	{
		switch(platform)
		{
		case Rs2AppInfo.PlatformCode.Facebook:
			return L10n.getText("txt_msg_platform_facebook_name");
		case Rs2AppInfo.PlatformCode.gameCenter:
			return L10n.getText("txt_msg_platform_gamecenter_name");
		case Rs2AppInfo.PlatformCode.googlePlus:
			return L10n.getText("txt_msg_platform_android_name");
		case Rs2AppInfo.PlatformCode.Guest:
			return L10n.getText("txt_msg_platform_guest_name");
		default:
			// Unknown platforms get an empty name, so messages built from it show a blank platform
			// name.
			return string.Empty;
		}
	}
}
}
