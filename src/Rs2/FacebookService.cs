/*
 * Drives Facebook SDK login for the game. init starts the SDK, and onInit activates the app. login
 * blocks re-entry, locks the GUI, then reuses a current token or opens a read-permission login. A
 * token goes to logInWithAccessToken, which either links the account (when link supplied a
 * callback) or performs game login. Failures unlock the GUI, reset state through logout and show a
 * localized message.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

namespace Rs2 {
	public class FacebookService : MonoSingleton<FacebookService> {
		/// <summary>
		/// True from the start of a login until the token is handed off or the attempt fails.
		/// </summary>
		private bool _isLoggingIn;
		/// <summary>
		/// Non-null marks the current attempt as a link; it is used once and then cleared.
		/// </summary>
		private System.Action _linkCallback;

		public bool initialized {
			get {
				return FB.IsInitialized;
			}
		}

		/// <summary>
		/// Only keeps the object across scenes; the SDK itself is started by init().
		/// </summary>
		public override void Init()
		{
			DontDestroyOnLoad(this);
		}

		public void init()
		{
			if (FB.IsInitialized)
			{
				return;
			}
			FB.Init (onInit);
		}

		public void login(System.Action linkCallback = null)
		{
			if(_isLoggingIn)
			{
				return;
			}

			if(false == FB.IsInitialized)
			{
				// The GUI is not locked and the flag is not set on this path; the application is
				// reset after the message.
				PlatFormService.showMessage("페이스북 초기화에 실패하였습니다.", () => {
					GameManager.resetApplication();
				});
				return;
			}

			PlatFormService.lockGui(true);

			_isLoggingIn = true;
			_linkCallback = linkCallback;

			var accessToken = AccessToken.CurrentAccessToken;
			if (FB.IsLoggedIn)
			{
				// With a token, the dialog is skipped; logged in without a token forces a logout
				// and a fresh login.
				if (accessToken != null)
				{
					facebookLoggedIn(accessToken);
					return;
				}

				// logout logic.
				FB.LogOut ();
			}

			try
			{
				// Exceptions undo the lock and flag, show a failure message, then log the game
				// out.
				FB.LogInWithReadPermissions (null, onLoginResult);
			}
			catch(System.Exception)
			{
				PlatFormService.lockGui(false);
				_isLoggingIn = false;

				var text = L10n.getText("txt_msg_facebook_fail_login");
				PlatFormService.showMessage(text, () => {
					MonoSingleton<GameManager>.instance.logout();
				});
			}
		}

		public void logout()
		{
			// Clearing the callback keeps a later plain login from linking.
			_isLoggingIn = false;
			_linkCallback = null;
			FB.LogOut ();
		}

		public void link(System.Action linkCallback)
		{
			login(linkCallback);
		}

		public void onApplicationPause (bool pauseStatus)
		{
			// Only on resume (pauseStatus false) and after initialization.
			if (false == pauseStatus && true == FB.IsInitialized) {
				FB.ActivateApp ();
			}
		}

		public void logPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
			if (!FB.IsInitialized)
			{
				return;
			}
			FB.LogPurchase(logPurchase, currency, parameters);
		}

		#region private methods

		void logInWithAccessToken(AccessToken accessToken)
		{
			var userId = accessToken.UserId;
			var accessTokenString = accessToken.TokenString;

			// Passed on and cleared so it serves a single link.
			if(_linkCallback != null) {
				PlatFormService.linkPlatform ("facebook" , Rs2AppInfo.PlatformCode.Facebook , userId, accessTokenString , _linkCallback, null);
				_linkCallback = null;
			} else {
				PlatFormService.gameLogin ("facebook", Rs2AppInfo.PlatformCode.Facebook, userId, accessTokenString , null);
			}
		}

		void facebookLoggedIn(AccessToken aToken)
		{
			_isLoggingIn = false;

			logInWithAccessToken (aToken);
		}

		private void onInit()
		{
			if (FB.IsInitialized)
			{
				FB.ActivateApp();
			}
		}

		void onLoginResult(ILoginResult result)
		{
			var accessToken = AccessToken.CurrentAccessToken;
			if (FB.IsLoggedIn && accessToken != null)
			{
				facebookLoggedIn (accessToken);
				return;
			}

			// logout clears the flag and link callback before the GUI is unlocked.
			logout();
			PlatFormService.lockGui(false);

			if(result.Cancelled)
			{
				var cancelMessage = L10n.getText("txt_msg_facebook_cancel_login");
				PlatFormService.showMessage(cancelMessage, () => { });
			}
			else
			{
				var errorMessage = L10n.getText("txt_msg_facebook_fail_login");
				// For example, an error "X" yields the failure text followed by "\n(X)"; a
				// cancellation only informs and does not reset.
				if (!string.IsNullOrEmpty(result.Error))
				{
					errorMessage += string.Format("\n({0})", result.Error);
				}

				PlatFormService.showMessage(errorMessage, () => {
					GameManager.resetApplication();
				});
			}
		}

		#endregion
	}
}
