/*
 * Fetches notices through SessionManager, instantiates the notice prefab under the given UIRoot,
 * and runs the event banner and game notice panels in the order that NoticeType selects. The
 * static instance and next fields track the open screen and its completion callback, so hide can
 * finish the flow from outside. doCallback closes the open screen before invoking a callback.
 */
using System;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2 {
/// <summary>
/// Four33Noticeクラス
/// </summary>
public class Four33Notice : MonoBehaviour {
    [SerializeField]
    private EventNotice eventNotice;
    [SerializeField]
    private GameNotice gameNotice;

    private static Four33Notice instance;
    private static System.Action next;

    public enum NoticeType {
        Both,
        Main,
        Event,
    }

    /// <summary>
    /// Escape closes the event banner if it is showing, otherwise presses OK on the game notice,
    /// acting on one panel per key release.
    /// </summary>
    private void Update() {
        if (!Input.GetKeyUp(KeyCode.Escape))
        {
            return;
        }

        if (eventNotice.isActiveAndEnabled)
        {
            eventNotice.gevClose();
            return;
        }

        if (gameNotice.isActiveAndEnabled)
        {
            gameNotice.gevOk();
        }
    }

    /// <summary>
    /// The request is skipped when the manager reports notices disabled; next keeps the callback so
    /// hide can complete the flow.
    /// </summary>
    public static void show(UIRoot uiRoot, System.Action callback, NoticeType noticeType = NoticeType.Both)
    {
        if (MonoSingleton<Four33Manager>.instance.isNoticeDisabled)
        {
            callback();
            return;
        }

        next = callback;

        MonoSingleton<SessionManager>.instance.get433Notice((requestResultCode, result, retryCallback) =>
        {
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
                Four33Notice.doCallback(callback);
                return;
            }

            // For Main with no text notice, a message is shown with no completion action and the
            // callback is not run on this path.
            if (noticeType == NoticeType.Main && !result.Text.hasNotice())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_has_no_notice"), null);
                return;
            }

            if (result.hasNotice())
            {
                instance = loadPrefab(uiRoot);
                instance.showNotices(result, noticeType, () =>
                    {
                    Four33Notice.doCallback(callback);
                    });
                return;
            }

            Four33Notice.doCallback(callback);
        });
    }

    public static void hide()
    {
        if (instance != null)
        {
            doCallback(next);
        }
    }

    /// <summary>
    /// Deactivating first hides the screen at once, since Destroy takes effect only at the end of
    /// the frame.
    /// </summary>
    public void close() {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    /// <summary>
    /// Closes the open screen, if any, before invoking, so the callback runs after the prefab is
    /// deactivated.
    /// </summary>
    private static void doCallback(object callback) {
        if (instance != null)
        {
            instance.close();
        }

        ((System.Action)callback).Invoke();
    }

    private static Four33Notice loadPrefab(object uiRoot)
    {
        // Adds the prefab as a child of the UIRoot's GameObject via NGUITools and returns its
        // Four33Notice component.
        GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("dormenia_notice");
        GameObject inst = NGUITools.AddChild(((UIRoot)uiRoot).gameObject, prefab);
        inst.SetActive(true);
        return inst.GetComponent<Four33Notice>();
    }

    private void showNotices(NoticeOutput notices, NoticeType noticeType, System.Action callback)
    {
        // Both chains the panels: finishing the event banner opens the game notice, whose
        // completion runs callback; the banner gets false here and true when shown alone for
        // Event.
        if (noticeType == NoticeType.Both)
        {
            eventNotice.show(notices.Banner, () =>
                {
                gameNotice.show(notices.Text, callback);
                }, false);
            return;
        }

        if (noticeType == NoticeType.Main)
        {
            gameNotice.show(notices.Text, callback);
            return;
        }

        if (noticeType == NoticeType.Event)
        {
            eventNotice.show(notices.Banner, callback, true);
        }
    }
}
}
