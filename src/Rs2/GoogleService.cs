/*
 * Handles Google Play sign-in for the game as a singleton kept across scenes. init registers the
 * device for cloud messaging and drops any open Play connection. login clears earlier state,
 * subscribes to connection events and starts a connect. The handlers then carry the flow from a
 * connected player to a server auth code, which goes to a game login or, when login or link got a
 * callback, to platform linking. sendGcmId separately sends the messaging registration id to the
 * session server.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public class GoogleService : MonoSingleton<GoogleService>
    {
        /// <summary>
        /// Checked at the start of login, set there, and cleared by logout, by a disconnect after
        /// authentication and when the auth code arrives.
        /// </summary>
        private bool _isLoggingIn;
        /// <summary>
        /// If non-null when the auth code arrives, the account is linked instead of logged in.
        /// </summary>
        private System.Action _linkCallback;

        public override void Init()
        {
            // Keeps the object alive across scene loads, so handlers subscribed during a login
            // keep receiving events.
            GameObject.DontDestroyOnLoad(this);
        }

        public bool isAuthenticated
        {
            get;
            private set;
        }
        /// <summary>
        /// GCMサーバへ接続、ClientIdを取得
        /// </summary>
        public void init()
        {
            SA_Singleton<GoogleCloudMessageService>.Instance.Init();
            SA_Singleton<GoogleCloudMessageService>.Instance.RgisterDevice();

            if (GooglePlayConnection.CheckState())
            {
                SA_Singleton<GooglePlayConnection>.Instance.Disconnect();
            }

            _isLoggingIn = false;
        }

        /// <summary>
        /// Googleサーバへ接続（新規）
        /// </summary>
        public void login(System.Action linkCallback = null)
        {
            if (_isLoggingIn)
            {
                return;
            }
            _isLoggingIn = true;

            _linkCallback = linkCallback;

            // Within this class, only the failure path in onConnectionResultReceived unlocks the
            // GUI again.
            PlatFormService.lockGui(true);

            //以前の接続を破棄
            logout();

            // subscribing for async events;
            setCallbacks();

            // Req our user data
            SA_Singleton<GooglePlayConnection>.Instance.Connect();
        }

        /// <summary>
        /// Googleサーバからログアウト
        /// </summary>
        public void logout()
        {
            // Clearing isAuthenticated lets onServerAuthCodeLoaded accept the next auth code.
            _isLoggingIn = false;
            isAuthenticated = false;

            // Handlers are removed before sign-out, so events raised by the sign-out don't reach
            // this class.
            resetCallbacks();
            AN_GMSGeneralProxy.signOut();
            SA_Singleton<GooglePlusAPI>.Instance.ClearDefaultAccount();
        }

        /// <summary>
        /// Googleサーバへアカウント連携
        /// </summary>
        public void link(System.Action callback)
        {
            login(callback);
        }

        public void sendGcmId()
        {
            string id = SA_Singleton<GoogleCloudMessageService>.Instance.registrationId;
            // Nothing is sent until a registration id exists.
            if ( id == null || id.Equals(string.Empty) )
            {
                return;
            }

            MonoSingleton<SessionManager>.instance.send_push_token(Singleton<Account>.instance.id, id,
                (requestResultCode, result, retryCallback) => 
            {
                // Only failures show a message, its dismiss action is empty, and the send isn't
                // retried.
                if (!SessionManager.isOK(requestResultCode))
                {
                    string message = MonoSingleton<SessionManager>.instance.getErrorMessage(requestResultCode);

                    PlatFormService.showMessage(message, () => 
                    {
                    
                    });
                }
            });
        }



        #region Private

        private void setCallbacks()
        {
            // login calls logout, and with it resetCallbacks, before this, so repeated logins
            // don't stack duplicate handlers.
            GooglePlayManager.ActionServerAuthCodeLoaded += onServerAuthCodeLoaded;
            GooglePlayConnection.ActionPlayerDisconnected += onPlayerDisconnected;
            GooglePlayConnection.ActionConnectionResultReceived += onConnectionResultReceived;
            GooglePlayConnection.ActionPlayerConnected += onPlayerConnected;
        }

        private void resetCallbacks()
        {
            GooglePlayManager.ActionServerAuthCodeLoaded -= onServerAuthCodeLoaded;
            GooglePlayConnection.ActionPlayerDisconnected -= onPlayerDisconnected;
            GooglePlayConnection.ActionConnectionResultReceived -= onConnectionResultReceived;
            GooglePlayConnection.ActionPlayerConnected -= onPlayerConnected;
        }

        private void onPlayerConnected()
        {
            GooglePlayerTemplate player = SA_Singleton<GooglePlayManager>.Instance.player;

            // Requests a server auth code for the web client id; the result comes back through
            // onServerAuthCodeLoaded.
            AN_GMSGeneralProxy.GetGamesServerAuthCode((string)AppSettings.instance.androidWebClientId);
        }

        private void onPlayerDisconnected()
        {
            // Only an authenticated session is torn down here, but the lobby is told about the
            // sign-out either way.
            if (isAuthenticated)
            {
                resetCallbacks();

                _isLoggingIn = false;
                isAuthenticated = false;
            }

            if (DialogLobby.instance != null)
            {
                DialogLobby.instance.googleLoggedOut();
            }
        }

        private void onConnectionResultReceived(GooglePlayConnectionResult result)
        {
            // Success needs nothing here because onPlayerConnected continues the flow.
            if (result.code == GP_ConnectionResultCode.SUCCESS)
            {
                return;
            }

            PlatFormService.lockGui(false);

            this.logout();

            string message = null;
            if (result.code == GP_ConnectionResultCode.CANCELED)
            {
                message = L10n.getText("txt_msg_googleplay_link_cancelled"); 
            }
            else
            {
                message = string.Format(L10n.getText("txt_msg_googleplay_link_failed"), result.code);
            }

            PlatFormService.showMessage(message, () =>
            {
                // A failure other than cancel, on an account whose linked platform is Unknown,
                // also logs out of the game; a cancel just closes the message.
                if (result.code != GP_ConnectionResultCode.CANCELED && Singleton<Account>.instance.getCurrentLinkedPlatform() == Rs2AppInfo.PlatformCode.Unknown)
                {
                    MonoSingleton<GameManager>.instance.logout();
                }
            });
        }

        private void onServerAuthCodeLoaded(GooglePlayResult result, string authCode)
        {
            _isLoggingIn = false;

            // Auth codes delivered after the first are ignored until logout clears the flag.
            if (isAuthenticated)
            {
                return;
            }
            isAuthenticated = true;

            var playerId = SA_Singleton<GooglePlayManager>.Instance.player.playerId;

            if (null == _linkCallback)
            {
                PlatFormService.gameLogin("google", Rs2AppInfo.PlatformCode.googlePlus, playerId, authCode);
            }
            else
            {
                PlatFormService.linkPlatform("google", Rs2AppInfo.PlatformCode.googlePlus, playerId, authCode, _linkCallback);
                // Cleared so a later plain login goes to gameLogin.
                _linkCallback = null;
            }
        }
        #endregion
    }
}
