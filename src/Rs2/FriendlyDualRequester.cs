/*
 * Shows a progress popup while a friendly duel invitation sent to another account waits for a
 * reply. show runs the pet active point warning first, then creates the progress_box prefab under
 * the given UIRoot, stores it in instance and calls start, which sends the invitation, fills the
 * box, hooks the close controls and starts a 60-second timer. The popup ends on acceptance (opens
 * the matcher), rejection (shows the reason), a confirmed cancel, or timeout; the last two also
 * send a cancel to the stored account. Each of these paths ends in close, which destroys the
 * object and clears instance.
 */
using System;
using System.Collections;

using UnityEngine;

using Rs2.Protocol;

namespace Rs2
{
    //
    // 対戦申請中ポップアップ
    //
    public class FriendlyDualRequester : MonoBehaviour
    {
        /// <summary>
        /// Set by show after the prefab is created and reset to null by close.
        /// </summary>
        public static FriendlyDualRequester instance { get; private set; }

        private ProgressBox _progressBox;
        /// <summary>
        /// Stored in start before the invitation goes out, so cancelRequest later cancels toward
        /// the same account.
        /// </summary>
        private ulong       _toAccountId;     // 再戦申請を送った相手のAccount ID


        //---------------------------------------------------------------



        private void Awake()
        {
            this._progressBox = this.GetComponent<ProgressBox>();
            // Starts the bar empty before start fills in the box.
            this._progressBox.setProgress(0f, null);
        }

        /**
        * Xボタン押下
        */
        private void closeClicked()
        {
            var message = L10n.getText("txt_query_friendlydual_cancel_request");

            MonoSingleton<CommonMessageBox>.instance.showYesNo(message,
                delegate(MessageBoxAction action) {
                    if (action == MessageBoxAction.Yes)
                    {
                        // The cancel is sent before close destroys this object, while _toAccountId
                        // is still reachable.
                        this.cancelRequest();

                        this.close();
                    }
                });
        }

        /**
        * 必要であれば警告を出してから開く
        * @param   accountId   再戦申請を送る相手のAccount ID
        */
        static public void show(UIRoot uiRoot, ulong accountId, string nickname)
        {
            MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(false, delegate()
            {
                // Runs only when the warning callback fires; instance is assigned before start so
                // it is already set during start.
                FriendlyDualRequester.instance = FriendlyDualRequester.loadPrefab(uiRoot);
                FriendlyDualRequester.instance.start(accountId, nickname);
            });
        }

        /**
        * マッチメーキング成功( = 相手が再戦申請を受領した)
        */
        public void inviteAccepted(AcceptMessageInfo info)
        {
            // The UIRoot is looked up before close destroys this object, so the matcher popup can
            // be parented to the same root.
            UIRoot uiRoot = NGUITools.FindInParents<UIRoot>( this.gameObject );

            this.close();
            FriendlyDualMatcher.show(uiRoot, info.asFromAccountId, info.fromNickname, info.asFromAvatarId);
        }

        /**
        * 再戦申請が拒否された
        */
        public void inviteRejected(RejectMessageInfo info)
        {
            string message = info.getMessage();

            this.close();
            MonoSingleton<CommonMessageBox>.instance.showOk(message, null);
        }


        //---------------------------------------------------------------


        static private FriendlyDualRequester loadPrefab(System.Object uiRoot)
        {
            var prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("progress_box");
            var result = (GameObject)NGUITools.AddChild((uiRoot as UIRoot).gameObject, prefab);
            result.SetActive(true);

            return result.GetComponent<FriendlyDualRequester>();
        }


        /**
        * プログレス処理オン
        * 処理後プレハブは消去する。
        */
        private void start(ulong accountId, string nickname)
        {
            // Colors.accountNameColor is used as a format string that wraps the nickname, and the
            // result is inserted into the localized message.
            string displayName = string.Format(Colors.accountNameColor, nickname);     // ユーザーネーム
            string messageFormat   = string.Format(L10n.getText("txt_msg_friendlydual_requesting_1"), displayName);
            

            // マッチメーキング送出する
            this._toAccountId = accountId;
            MonoSingleton<ChatManager>.instance.sendFriendlyDualInvitationMessage(accountId);

            // The same ProgressBox component that Awake cached in _progressBox.
            var progressBox  = this.GetComponent<ProgressBox>();
            // The close button and this GUIDepthObject close event both lead to closeClicked, so
            // either one asks for confirmation first.
            var guiDepthObject =  gameObject.GetComponent<GUIDepthObject>();

            // 画面のタイトルを設定する
            this._progressBox.setTitle(L10n.getText("txt_ui_friendly_dual"));

            // 画面のメッセージを設定する
            this._progressBox.setMessage(messageFormat);

            // 画面を閉じるボタンのメソッドを登録する
            progressBox.eventClose += new ProgressBox.CloseDelegate(this.closeClicked);

            // 画面を閉じるボタンのメソッドを登録する
            guiDepthObject.closeEvent = this.closeClicked;

            // プログレス処理オン
            this.StartCoroutine( this.doProgressTimer() );
        }

        private void close()
        {
            UnityEngine.Object.Destroy(this.gameObject);

            FriendlyDualRequester.instance = null;
        }

        /**
        * 再戦申請取り消し
        */
        private void cancelRequest()
        {
            MonoSingleton<ChatManager>.instance.sendFriendlyDualCancelInvitationMessage(this._toAccountId);
        }

        /// <summary>
        /// マッチメーキング待機
        /// マッチメーキングを申請して60秒経ってもマッチしなかったら、申請を取り消して閉じる
        /// </summary>
        /// <returns></returns>
        private IEnumerator doProgressTimer()
        {
            const int   timeout = 60;   // タイムアウト60秒

            float  time = 0f;

            while(true)
            {
                // Time.deltaTime is scaled frame time, so the timeout follows game time.
                time += Time.deltaTime;

                string  message  = string.Format("{0} / {1}", (int)time, timeout);
                // Example: after 30 seconds the bar is 30 / 60 = 0.5 and the label reads "30 /
                // 60".
                this._progressBox.setProgress(time / timeout, message);

                // 時間内にマッチメーキングできなかったら閉じる
                if(time >= timeout)
                {
                   // On timeout the invitation is withdrawn before the popup is destroyed.
                   this.cancelRequest();
                   this.close();
                   yield break;
                }

                // Waits one frame per loop, so the bar and label update each frame.
                yield return null;
            }            
        }
    }
}
