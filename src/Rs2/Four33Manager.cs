/*
 * Asks SessionManager's request433UDW whether the app may continue. On success it records the
 * notice-disabled flag and the game, chat and match server endpoints parsed from the result Url.
 * Failure, under-construction, app-updated and other results go through a replaceable message
 * callback; its button action resets the application or opens the result Url. checkUDW runs when
 * called directly and also silently when the app resumes outside play. The endpoint properties and
 * isNoticeDisabled are set only after a check that passed an okCallback succeeds, and
 * showInitialNotices reads that flag.
 */
using System;
using UnityEngine;
using Rs2;
using Rs2.Protocol;

namespace Rs2 {
public class Four33Manager : MonoSingleton<Four33Manager> {
    public NoticeBoardInfoOutput.FrontData[] frontDatas;
    private int _latestTimestamp;
    private System.Action<string, System.Action> _messageCallback;

    public bool isNoticeDisabled { get; private set; }
    public string gameServerUrl { get; private set; }
    public string chatServerAddress { get; private set; }
    public string chatServerPort { get; private set; }
    public string matchServerUrl { get; private set; }

    /// <summary>
    /// Keeps the object alive across scene loads and installs the standard message box as the
    /// message callback.
    /// </summary>
    public override void Init()
    {
        UnityEngine.Object.DontDestroyOnLoad(this);
        setMessageCallback(showMessageBox);
    }

    /// <summary>
    /// On resume only, and not while connected to live from the editor or while a PlayManager
    /// exists, this re-checks with no error display and no okCallback, so the stored endpoints and
    /// flag stay unchanged.
    /// </summary>
    private void OnApplicationPause(bool pauseState)
    {
        if (GameManager.isConnectToLiveOnEditor())
        {
            return;
        }

        if (pauseState)
        {
            return;
        }

        if (MonoSingleton<PlayManager>.hasInstance())
        {
            return;
        }

        checkUDW(false);
    }

    public void nop() {
    }

    public void setMessageCallback(System.Action<string, System.Action> messageCallback)
    {
        _messageCallback = messageCallback;
    }

    public void checkUDW(bool shouldDisplayErrorMessage, System.Action<string> okCallback = null)
    {
        // The callback is captured before the request, so setMessageCallback during the request
        // does not affect this check; a null callback falls back to showMessageBox.
        System.Action<string, System.Action> messageCallback = _messageCallback;
        if (messageCallback == null)
        {
            messageCallback = showMessageBox;
        }

        MonoSingleton<SessionManager>.instance.request433UDW((requestResultCode, result, retryCallback) =>
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                // Request failures are dropped silently during play; otherwise they are logged and
                // shown only when the caller asked for messages.
                if (MonoSingleton<PlayManager>.hasInstance())
                {
                    return;
                }

                MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);

                if (shouldDisplayErrorMessage)
                {
                    string message = L10n.getText("txt_msg_check_network");
                    messageCallback(message, () => GameManager.resetApplication());
                }
                return;
            }

            if (result.isOk())
            {
                if (okCallback != null)
                {
                    // Flag and endpoints are stored only when an okCallback is given, right before
                    // handing it result.ext.
                    isNoticeDisabled = result.isNoticeDisabled();
                    parseUdwUrl(result.Url);
                    okCallback(result.ext);
                }
                return;
            }

            if (result.isUnderConstruction())
            {
                messageCallback(result.Msg, () => GameManager.resetApplication());
                return;
            }

            if (result.isAppUpdated())
            {
                messageCallback(result.Msg, () => UnityEngine.Application.OpenURL(result.Url));
                return;
            }

            // Any remaining non-OK result is shown as a checking message, with a default text when
            // the server sent none.
            if (string.IsNullOrEmpty(result.Msg))
            {
                result.Msg = L10n.getText("txt_msg_433_checking");
            }

            messageCallback(result.Msg, () => GameManager.resetApplication());
        });
    }

    public void showTerms(UIRoot uiRoot, System.Action callback)
    {
        if (Settings.isTermsAgreed())
        {
            callback();
            return;
        }

        Four33Terms.show(uiRoot, callback);
    }

    public void showInitialNotices(UIRoot uiRoot, System.Action callback)
    {
        if (!isNoticeDisabled)
        {
            Four33Notice.show(uiRoot, callback, Four33Notice.NoticeType.Both);
            return;
        }

        callback();
    }

    /// <summary>
    /// Url holds three parts joined by "||", the second being host:port; for example "a||b:9000||c"
    /// gives gameServerUrl "a", chatServerAddress "b", chatServerPort "9000" and matchServerUrl
    /// "c".
    /// </summary>
    private void parseUdwUrl(string url)
    {
        string[] splitServerInfos = url.Split(new[]{"||"}, StringSplitOptions.None);
        gameServerUrl = splitServerInfos[0];

        string[] chatServer = splitServerInfos[1].Split(':');
        chatServerAddress = chatServer[0];
        chatServerPort = chatServer[1];

        matchServerUrl = splitServerInfos[2];
    }

    /// <summary>
    /// The OK button's action type is ignored; the callback runs after the box is dismissed.
    /// </summary>
    private void showMessageBox(string msg, System.Action callback)
    {
        MonoSingleton<CommonMessageBox>.instance.showOk(msg, actionType =>
            {
            callback();
            });
    }
}
}
