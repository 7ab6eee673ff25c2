/*
 * Shows a progress window while a friendly duel match with another avatar is arranged. show builds
 * the window from a prefab, and start wires the close buttons, writes the message, registers
 * MatchingManager callbacks, connects and starts a 20-second timer. onConnected then sends the
 * match request. Cancel, timeout, error, matched and room info all pass through close, which
 * clears the static callbacks, disconnects and destroys the window. The static instance points at
 * the live window between show and close.
 */
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
    public class FriendlyDualMatcher : MonoBehaviour
    {
        /// <summary>
        /// Awake fills this when AddChild instantiates the prefab, which is before start runs.
        /// </summary>
        ProgressBox _progressBox = null;
        /// <summary>
        /// This is set before connect so onConnected can name the target avatar in its request.
        /// </summary>
        ulong _toAvatarId;

        /// <summary>
        /// close clears this after destroying the window. Because close checks it first, a second
        /// close only disconnects again.
        /// </summary>
        public static FriendlyDualMatcher instance
        {
            get;
            private set;
        }

        void Awake()
        {
            _progressBox = GetComponent<ProgressBox>();
            _progressBox.setProgress(0f, null);
        }

        /// <summary>
        /// Both the depth object's close event and the progress box's close event call this.
        /// Matching is cancelled only if the user answers Yes.
        /// </summary>
        void closeClicked()
        {
            var messageText = L10n.getText("txt_query_friendlydual_cancel_match");
            MonoSingleton<CommonMessageBox>.instance.showYesNo(
                                                            messageText,
                                                            delegate(MessageBoxAction action) {
                                                                if (action == MessageBoxAction.Yes) {
                                                                    cancelMatching();
                                                                }
                                                            });
        }

        public static void show(UIRoot uiRoot, ulong accountId, string nickname, ulong avatarId)
        {
            instance = loadPrefab(uiRoot);
            instance.start(accountId, nickname, avatarId);
        }

        public void matched()
        {
            close();
        }

        /// <summary>
        /// The uiRoot argument is cast to Component, so it must be a Unity component. The prefab
        /// must carry both FriendlyDualMatcher and ProgressBox.
        /// </summary>
        static FriendlyDualMatcher loadPrefab(object uiRoot)
        {
            var prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("progress_box");
            var window = NGUITools.AddChild(((UnityEngine.Component)uiRoot).gameObject, prefab);
            window.SetActive(true);

            return window.GetComponent<FriendlyDualMatcher>();
        }

        void start(ulong accountId, string nickname, ulong avatarId)
        {
            var guiDepth = base.gameObject.GetComponent<GUIDepthObject>();
            guiDepth.closeEvent = this.closeClicked;

            var box = base.GetComponent<ProgressBox>();
            box.eventClose += this.closeClicked;

            _progressBox.setTitle(L10n.getText("txt_ui_friendly_dual"));
            var accountName = string.Format(Colors.accountNameColor, nickname);
            var msg = string.Format(L10n.getText("txt_msg_friendlydual_matching_1"), accountName);
            _progressBox.setMessage(msg);

            _toAvatarId = avatarId;

            connect();

            StartCoroutine(this.doProgressTimer());
        }

        void close()
        {
            disconnect();

            if (instance != null)
            {
                Destroy(base.gameObject);
                instance = null;
            }
        }

        void cancelMatching()
        {
            close();
        }

        /// <summary>
        /// After 7.5 seconds the bar reads "7 / 20" and shows 0.375 progress. At 20 seconds the
        /// timer cancels the match. If close runs first, destroying the object stops this
        /// coroutine.
        /// </summary>
        IEnumerator doProgressTimer()
        {
            var timer = 0f;
            while (true)
            {
                timer += Time.deltaTime;
                var textProgress = string.Format("{0} / {1}", (int)timer, 20);
                _progressBox.setProgress(
                    timer / 20f,
                    textProgress);

                if (timer >= 20f)
                    break;

                yield return null;
            }

            cancelMatching();
        }

        void connect()
        {
            // These handlers are static, so assigning them replaces whatever was registered
            // before. disconnect clears them.
            MatchingManager.onError = this.onError;
            MatchingManager.onConnected = this.onConnected;
            MatchingManager.onRoomInfo = this.onRoomInfo;
            MatchingManager.onMatchTimedOver = this.onMatchTimedOver;

            MonoSingleton<MatchingManager>.instance.connect();
        }

        void disconnect()
        {
            MatchingManager.resetEventHandlers();
            MonoSingleton<MatchingManager>.instance.disconnect();
        }

        void onConnected()
        {
            var account = Account.instance;
            var partyType = (int)SupporterManager.instance.selectedNormalPartyType;

            // The request pairs this account's active avatar with _toAvatarId and passes the
            // selected normal party type. If the request is not sent, the window closes without
            // any message.
            bool sent = MonoSingleton<MatchingManager>.instance.requestFriendlyStartMatch(
                account.id,
                account.activeAvatar.id,
                _toAvatarId,
                partyType,
                false,
                1);

            if (!sent)
                close();
        }

        void onError(ErrorResult error)
        {
            string message;

            // The window closes before the message is shown. A null error gets the generic
            // internal-error text.
            close();

            if (error == null)
            {
                message = L10n.getText("txt_msg_pvp_error_internal");
                MonoSingleton<CommonMessageBox>.instance.showOk(message, null);
            }
            else
            {
                MatchingManager.showMatchingErrorMessage(error.asErrorDataCode, null);
            }
        }

        void onRoomInfo(MultiPlayRoomInfo result)
        {
            // The window closes on every result, successful or failed.
            close();

            if (result.isFailed)
            {
                MatchingManager.showMatchingErrorMessage(result.asErrorDataCode, null);
                return;
            }

            if (result.pets != null)
            {
                var pets = new List<PetInfo>();
                var count = result.pets.Count;
                for (var i = 0; i < count; ++i)
                {
                    var petInfo = new PetInfo(result.pets[i]);
                    // Entries with a zero pet id or slot -1 are not kept in the account's in-game
                    // pet list.
                    if (petInfo.petId == 0)
                        continue;

                    if (petInfo.slot == -1)
                        continue;

                    pets.Add(petInfo);
                }

                Account.instance.setInGamePet(pets);
            }

            MonoSingleton<Rs2.Multi.MultiPlayManager>.instance.login(
                result.address,
                result.port,
                result.roomId,
                result.secret,
                StageType.Value.MultiPlayFriendly,
                DataCode.Value.Invalid);
        }

        /// <summary>
        /// A timeout reported by the matching server closes the window without showing a message.
        /// </summary>
        void onMatchTimedOver()
        {
            close();
        }
    }
}
