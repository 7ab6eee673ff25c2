/*
 * Runs the lobby dialog for a multiplayer raid party, in which each avatar slot shows a party
 * member or a pending invitation. open() stores the raid manager callback, fills the title from
 * the raid template, sets up the slots and registers the dialog with the manager. After that,
 * manager events such as userEntered, userLeft, masterChanged and the matching messages drive the
 * slot contents and the matching popup. Slot 0 is the master's slot, and the local player holds
 * master rights when the master avatar id equals the active avatar id; those rights allow invite,
 * kick and matching. Closing always goes through quit, which sets _shouldQuit before re-entering
 * closeDialogMenu. When continuous battle is active, a three-second countdown starts matching on
 * its own.
 */
using System.Collections;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;
using UnityEngine;
using JetBrains.Annotations;

namespace Rs2
{
    public class DialogMultiPlayRaidLobby : DialogBase, IMultiPlayRaidInvitationPopupCallback
    {
        /// <summary>
        /// Serialized view bundle; the order of its slots array sets each slot's index, and index 0
        /// is the master slot.
        /// </summary>
        [SerializeField]
        GUIRaid guiLinker;
        [SerializeField]
        Animation countDownAnimation;

        /// <summary>
        /// Seconds counted by waitAndRetryMatch. retryMatch sets it back to 0, and matching starts
        /// once it reaches 3.
        /// </summary>
        float _countDownTime;
        /// <summary>
        /// Kept so that stopCountDown can stop the running countdown coroutine.
        /// </summary>
        Coroutine _waitAndRetryMatchCoroutine;
        [SerializeField]
        GameObject stopCountDownBtn;

        /// <summary>
        /// Set in open; most handlers dereference it, so open must run before any of them.
        /// </summary>
        IMultiPlayRaidManagerCallback _raidCallback;
        MultiPlayRaidInvitationPopup _invitationPopup;
        /// <summary>
        /// The matching popup currently shown, if any; showPartyMatcher closes it before replacing
        /// it.
        /// </summary>
        MultiPlayRaidPartyMatcher _matcher;
        RaidTemplate _raidTemplate;

        ulong _masterAvatarId;
        /// <summary>
        /// True when the local active avatar is the master. It gates slot clicks, slot buttons and
        /// the matching button.
        /// </summary>
        bool _isMaster;
        /// <summary>
        /// Set by quit just before it calls closeDialogMenu, so that the override does the real
        /// teardown; cleared again each time the dialog is activated.
        /// </summary>
        bool _shouldQuit;

        ulong masterAvatarId
        {
            get { return _masterAvatarId; }
        }

        #region LifeCycles

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            guiLinker.bottomInfo.text = L10n.getText("txt_ui_raid_bottominfo");

            _shouldQuit = false;
        }

        /// <summary>
        /// A close request that does not come through quit finds the flag false and is redirected
        /// to quit(true), which asks the user first. Only after confirmation does this method run
        /// again to notify the manager, reset the slots, hide the avatar info and close.
        /// </summary>
        public override void closeDialogMenu()
        {
            if (_shouldQuit)
            {
                _raidCallback.lobbyDialogClosed();
                // reset runs resetAvatarSlots, which cancels pending invitations through chat
                // before the slots forget the invited accounts.
                reset();
                if (MonoSingleton<CommonAvatarInfo>.hasInstance())
                {
                    MonoSingleton<CommonAvatarInfo>.instance.hide();
                }
                base.closeDialogMenu();
            }
            else
            {
                quit(true);
            }
        }

        #endregion

        #region View Events

        [UsedImplicitly]
        public void gevClose()
        {
            quit();
        }

        [UsedImplicitly]
        public void gevChat()
        {
            MonoSingleton<ChatManager>.instance.toggleChatDialog();
        }

        [UsedImplicitly]
        public void gevSlot1Clicked()
        {
            slotClicked(1);
        }

        [UsedImplicitly]
        public void gevSlot2Clicked()
        {
            slotClicked(2);
        }

        [UsedImplicitly]
        public void gevSlot3Clicked()
        {
            slotClicked(3);
        }

        [UsedImplicitly]
        public void gevSlot4Clicked()
        {
            slotClicked(4);
        }

        [UsedImplicitly]
        public void gevMatching()
        {
            startMatching();
        }

        /// <summary>
        /// Refuses to start when the equipment bag or the prefix inventory is full, because
        /// shouldStopContinuousBattle then shows its own prompt. Otherwise it turns on the
        /// continuous-battle option, which retryMatch reads when a lobby opens, and starts
        /// matching.
        /// </summary>
        [UsedImplicitly]
        public void gevSweepMatchingBattle()
        {
            ContinuousBattleOption continuousBattleOption;

            if (shouldStopContinuousBattle())
            {
                return;
            }
            else
            {
                continuousBattleOption = new ContinuousBattleOption();
                continuousBattleOption.activated = true;
                MonoSingleton<ContinuousBattleManager>.instance.setContinuousBattleOption(continuousBattleOption);
                startMatching();
            }
        }

        #endregion

        #region RaidPartyManager Events

        /// <summary>
        /// The callback must be stored before getRaidCode is called. The slots are given their
        /// indices before the dialog registers with the manager. With level_min 30 the title reads
        /// "Name (Lv30)". retryMatch does nothing unless continuous battle is active.
        /// </summary>
        public void open(IMultiPlayRaidManagerCallback raidCallback)
        {
            DataCode.Value raidCode;
            _raidCallback = raidCallback;
            raidCode = _raidCallback.getRaidCode();
            _raidTemplate = RaidTable.instance.getTemplate(raidCode);
            guiLinker.title.text = string.Format("{0} (Lv{1})", L10n.getDataCodeName(raidCode), _raidTemplate.level_min);
            initAvatarSlots();
            _raidCallback.lobbyDialogOpened(this);
            stopCountDownBtn.SetActive(false);
            retryMatch();
        }

        /// <summary>
        /// A disconnect that arrives while the dialog is already quitting is ignored. Otherwise the
        /// user sees a message, and pressing OK quits with no further question.
        /// </summary>
        public void disconnectedFromMatchingServer()
        {
            if (_shouldQuit)
            {
                return;
            }
            string text;
            text = L10n.getText("txt_msg_raid_disconnected");
            MonoSingleton<CommonMessageBox>.instance.showOk(text, delegate (MessageBoxAction action)
            {
                quit(false);
            });
        }

        /// <summary>
        /// Picks a slot in this order: the slot at prevSlotIndex if it is in range (the default of
        /// -1 yields null), then the slot inviting this account, then the first slot that is
        /// neither entered nor inviting. For example, with prevSlotIndex -1 and the user invited in
        /// slot 2, slot 2's invitation is cleared, the user is placed there and 2 is returned.
        /// Returns -1 when no slot is free.
        /// </summary>
        public int userEntered(MultiPlayUserInfo userInfo, int prevSlotIndex = -1, bool isPlaying = false)
        {
            var slot = getSlot(prevSlotIndex);
            if (slot == null)
            {
                slot = getInvitingSlot(userInfo.accountId);
            }

            if (null != slot)
            {
                slot.invited(false);
            }
            else
            {
                slot = getEmptySlot();
            }

            if (null == slot)
            {
                return -1;
            }

            // A user placed in slot 0 becomes the master, and setMaster then recomputes local
            // permissions.
            if (slot == getMasterSlot())
            {
                setMaster(userInfo.avatarInfo.asAvatarId);
            }
            slot.entered(userInfo, isPlaying);
            setButton();
            return slot.slotIndex;
        }

        /// <summary>
        /// Empties the slot that holds this avatar, then refreshes the matching button label, which
        /// can switch from ready back to match.
        /// </summary>
        public void userLeft(ulong avatarId)
        {
            var slot = getSlotByAvatarId(avatarId);
            slot.left();
            setButton();
        }

        /// <summary>
        /// Moves the new master's user info into slot 0 and keeps its playing flag. The info is
        /// captured before left(), because left() clears it. entered overwrites whatever slot 0
        /// showed; this method does not move the previous occupant anywhere.
        /// </summary>
        public void masterChanged(ulong newMasterAvatarId)
        {
            Slot slot;
            Slot masterSlot;
            MultiPlayUserInfo masterUserInfo;
            bool masterIsPlaying;

            slot = getSlotByAvatarId(newMasterAvatarId);
            masterUserInfo = slot.userInfo;
            masterIsPlaying = slot.isPlaying;
            if (slot.isEntered())
            {
                slot.left();
            }

            masterSlot = getMasterSlot();
            masterSlot.entered(masterUserInfo, masterIsPlaying);
            setMaster(masterSlot.avatarId);
        }

        public void kicked()
        {
            string text;
            text = L10n.getText("txt_msg_raid_deport_player");
            MonoSingleton<CommonMessageBox>.instance.showOk(text, delegate (MessageBoxAction action)
            {
                quit(false);
            });
        }

        /// <summary>
        /// Shows the rejection text, then clears the invitation on the slot still waiting on the
        /// sender's account, if such a slot exists.
        /// </summary>
        public void invitationRejected(RejectMessageInfo info)
        {
            string message;
            Slot slot;
            message = info.getMessage();
            MonoSingleton<CommonMessageBox>.instance.showOk(message);

            slot = getInvitingSlot(info.asFromAccountId);
            if (slot == null)
            {
                return;
            }
            if (!slot.isInviting())
            {
                return;
            }
            slot.invited(false);
        }

        /// <summary>
        /// Clears the playing flag of the slot holding this avatar, so its button can appear again;
        /// an unknown avatar is ignored.
        /// </summary>
        public void returned(ulong avatarId)
        {
            var slot = getSlotByAvatarId(avatarId);
            if (slot == null)
            {
                return;
            }
            slot.returned();
        }

        /// <summary>
        /// Ping updates for avatars not in any slot are ignored.
        /// </summary>
        public void pong(ulong avatarId, uint pingTime)
        {
            Slot slot;
            slot = getSlotByAvatarId(avatarId);
            if (slot == null)
            {
                return;
            }
            slot.pong(pingTime);
        }

        public void matchingStarted(RaidMatchStart startInfo)
        {
            showPartyMatcher(true);
        }

        /// <summary>
        /// A cancel id of 0, or the local account's own id, gets the generic message. Another id
        /// gets the player's name when a slot matches that id, and the generic text when none does.
        /// The matching popup closes in every case.
        /// </summary>
        public void matchingCancelled(RaidMatchCancel cancelInfo)
        {
            string text;
            if (cancelInfo.asCancelAccountId == 0 || cancelInfo.asCancelAccountId == Account.instance.id)
            {
                text = L10n.getText("txt_msg_raid_cancel_match");
            }
            else
            {
                Slot slot;
                slot = getSlot(cancelInfo.asCancelAccountId);
                if (slot == null)
                {
                    text = L10n.getText("txt_msg_raid_cancel_match");
                }
                else
                {
                    text = string.Format(L10n.getText("txt_msg_raid_cancel_match_player"), slot.userInfo.avatarInfo.name);
                }
            }

            showPartyMatcher(false);
            MonoSingleton<CommonMessageBox>.instance.showOk(text);
        }

        public void playStarted()
        {
            showPartyMatcher(false);
        }

        #endregion

        #region AvatarSlots

        /// <summary>
        /// Gives slots indices 0..n-1 in array order and hands each one this dialog, which runs its
        /// invitation timeout coroutine.
        /// </summary>
        void initAvatarSlots()
        {
            int slotIndex;
            slotIndex = 0;
            foreachAvatarSlots(delegate (Slot slot)
            {
                slot.init(this, slotIndex);
                slotIndex++;
            });
        }

        void resetAvatarSlots()
        {
            // Invitations are cancelled before reset, because reset calls setInviting(0) and the
            // invited account id would be lost.
            foreachAvatarSlots(delegate (Slot slot)
            {
                if (slot.isInviting())
                {
                    cancelInvitation(slot.slotIndex);
                }
                slot.reset();
            });
        }

        void updateAvatarSlots()
        {
            foreachAvatarSlots(delegate (Slot slot)
            {
                slot.updateState(_isMaster);
            });
        }

        /// <summary>
        /// Passing firstIndex 1 skips the master slot; isInvitingAny and isSlotFull do this.
        /// </summary>
        void foreachAvatarSlots(System.Action<Slot> action, int firstIndex = 0)
        {
            int count;
            Slot slot;
            count = guiLinker.slots.Length;
            for (int i = firstIndex; i < count; i++)
            {
                slot = guiLinker.slots[i];
                action(slot);
            }
        }

        #endregion

        #region ViewControl

        /// <summary>
        /// Example: the active avatar id is 42 and the master id is 42, so _isMaster is true, the
        /// slots show their buttons and the matching button is enabled with its label from
        /// setButton. For any other master id the button is disabled and shows the waiting text.
        /// </summary>
        void setMaster(ulong masterAvatarId)
        {
            _masterAvatarId = masterAvatarId;
            _isMaster = masterAvatarId == Account.instance.activeAvatar.id;
            updateAvatarSlots();
            guiLinker.buttonMatching.isEnabled = _isMaster;

            var label = guiLinker.buttonMatching.GetComponentInChildren<UILabel>();
            // The sprite is reset to the matching sprite first, and setButton may then swap in the
            // ready sprite.
            guiLinker.buttonMatching.normalSprite = guiLinker.matchingButtonSprite;
            if (_isMaster)
            {
                setButton();
            }
            else
            {
                label.text = L10n.getText("txt_ui_raid_match_waiting");
            }
        }

        /// <summary>
        /// Only the master's label changes. Example with four slots: slots 1 and 2 are entered and
        /// slot 3 is empty, so the slots are not full and the button shows the party-match text
        /// with the matching sprite.
        /// </summary>
        void setButton()
        {
            UILabel label;

            if (!_isMaster)
            {
                return;
            }

            label = guiLinker.buttonMatching.GetComponentInChildren<UILabel>();
            if (!isSlotFull())
            {
                label.text = L10n.getText("txt_ui_raid_party_match");
                guiLinker.buttonMatching.normalSprite = guiLinker.matchingButtonSprite;
            }
            else
            {
                label.text = L10n.getText("txt_ui_raid_party_ready");
                guiLinker.buttonMatching.normalSprite = guiLinker.readyButtonSprite;
            }
        }

        void reset()
        {
            resetAvatarSlots();
            showPartyMatcher(false);
            if (_invitationPopup != null)
            {
                _invitationPopup.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Non-masters cannot act on slots. For the master, an occupied slot asks before kicking,
        /// an inviting slot cancels its invitation, and an empty slot opens the invitation popup.
        /// </summary>
        void slotClicked(int slotIndex)
        {
            Slot slot;
            if (_isMaster == false)
            {
                return;
            }
            slot = getSlot(slotIndex);
            if (slot.isEntered())
            {
                kick(slotIndex);
            }
            else if (slot.isInviting())
            {
                cancelInvitation(slotIndex);
            }
            else
            {

                popupInvitation(slotIndex);
            }
        }

        /// <summary>
        /// The popup is created once and subscribed to eventInvite once; later calls only
        /// reactivate it. It is re-initialized every time with the target slot index and this
        /// dialog as its callback.
        /// </summary>
        void popupInvitation(int slotIndex)
        {
            if (_invitationPopup != null)
            {
                _invitationPopup.gameObject.SetActive(true);
            }
            else
            {
                GameObject gameObj = null;
                _invitationPopup = GUIObject.activate<MultiPlayRaidInvitationPopup>(ref gameObj, "MultiPlayRaidInvitationPopup", transform);
                _invitationPopup.eventInvite += onInvited;
            }
            _invitationPopup.initialize(_raidTemplate, slotIndex, this);
        }

        void cancelInvitation(int slotIndex)
        {
            Slot slot;
            ulong accountId;

            slot = getSlot(slotIndex);
            // The invited account is read before invited(false) sets it to 0.
            accountId = slot.invitingAccountId;
            MonoSingleton<ChatManager>.instance.sendRaidPartyCancelInvitationMessage(accountId);
            slot.invited(false);
        }

        void kick(int slotIndex)
        {
            string text;
            Slot slot;

            text = L10n.getText("txt_msg_raid_banish");
            slot = getSlot(slotIndex);
            // slot.avatarId is read when the user answers, so the kick targets whoever occupies
            // that slot at that moment.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(text, delegate (MessageBoxAction action)
            {
                if (action == MessageBoxAction.Yes)
                {
                    _raidCallback.kickMember(slot.avatarId);
                }
            });
        }

        /// <summary>
        /// Always closes any existing matcher first, so at most one is referenced. A new one is
        /// parented under the nearest UIRoot and reports cancel clicks to onMatchingCancelClicked.
        /// </summary>
        void showPartyMatcher(bool on)
        {
            UIRoot root;

            if (_matcher != null)
            {
                _matcher.close(false, false);
                _matcher = null;
            }

            if (on)
            {
                root = NGUITools.FindInParents<UIRoot>(gameObject);
                _matcher = MultiPlayRaidPartyMatcher.show(root);
                _matcher.eventCancelClicked += onMatchingCancelClicked;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Rejects an account that some slot is already inviting and shows a message. Otherwise it
        /// asks the manager to invite the account, marks the slot as inviting (which starts its
        /// 60-second timeout) and returns true.
        /// </summary>
        bool onInvited(MultiPlayRaidInvitationPopup.TabIndex tabIndex, int slotIndex, ulong accountId)
        {
            string text;
            Slot slot;

            if (isInviting(accountId))
            {
                text = L10n.getText("txt_msg_raid_inviting");
                MonoSingleton<CommonMessageBox>.instance.showOk(text);
                return false;
            }
            _raidCallback.invitePlayer(accountId);
            slot = getSlot(slotIndex);
            slot.invited(true, accountId);
            return true;
        }

        /// <summary>
        /// Ignored while the manager reports play in progress. On a timeout only the master sees a
        /// message and no cancel is sent to the manager; a user click asks the manager to cancel
        /// matching.
        /// </summary>
        void onMatchingCancelClicked(bool isTimeout)
        {
            if (_raidCallback.isPlaying())
            {
                return;
            }
            _matcher = null;
            if (isTimeout)
            {
                if (_isMaster)
                {
                    string message;

                    message = L10n.getText("txt_msg_raid_cancel_match");
                    MonoSingleton<CommonMessageBox>.instance.showOk(message);
                }
                return;
            }
            _raidCallback.cancelMatching();
        }
        #endregion

        #region ViewLogic

        /// <summary>
        /// Matching is blocked while any non-master slot still has a pending invitation.
        /// </summary>
        void startMatching()
        {
            string text;
            if (isInvitingAny())
            {
                text = L10n.getText("txt_msg_raid_start_inviting");
                MonoSingleton<CommonMessageBox>.instance.showOk(text);
                return;
            }
            _raidCallback.startMatching();
        }

        /// <summary>
        /// With shouldQuery the user confirms first, and only Yes closes. The flag must be set
        /// before closeDialogMenu is called; otherwise the override would send the request back
        /// here.
        /// </summary>
        void quit(bool shouldQuery = true)
        {
            if (shouldQuery)
            {
                string text;
                text = L10n.getText("txt_msg_raid_cancel_partymatch");
                MonoSingleton<CommonMessageBox>.instance.showYesNo(text, delegate (MessageBoxAction action)
                {
                    if (action == MessageBoxAction.Yes)
                    {
                        _shouldQuit = true;
                        closeDialogMenu();
                    }
                });
            }
            else
            {
                _shouldQuit = true;
                closeDialogMenu();
            }
        }

        bool isInviting(ulong accountId)
        {
            return null != getInvitingSlot(accountId);
        }

        /// <summary>
        /// Checks invitingAccountId rather than a running coroutine, and skips slot 0, where
        /// invitations are never set.
        /// </summary>
        bool isInvitingAny()
        {
            bool result;

            result = false;
            foreachAvatarSlots(delegate (Slot slot)
            {
                if (slot.invitingAccountId != 0)
                {
                    result = true;
                }
            }, 1);
            return result;
        }

        /// <summary>
        /// True when every slot from index 1 onward is entered. If only the master slot exists, the
        /// loop never runs and the result stays true.
        /// </summary>
        bool isSlotFull()
        {
            bool result;

            result = true;
            foreachAvatarSlots(delegate (Slot slot)
            {
                if (slot.isEntered() == false)
                {
                    result = false;
                }
            }, 1);
            return result;
        }

        #endregion

        #region Inventory

        Slot getMasterSlot()
        {
            return getSlot(0);
        }

        /// <summary>
        /// Example: slot 0 is entered, slot 1 is inviting and slot 2 is empty, so slot 2 is
        /// returned. Slot 0 itself counts when it is free. Returns null when every slot is taken or
        /// reserved.
        /// </summary>
        Slot getEmptySlot()
        {
            int i = 0;
            int count;
            Slot slot;

            count = guiLinker.slots.Length;
            while (i < count)
            {
                slot = guiLinker.slots[i];
                if (slot.isEntered())
                {
                    i++;
                    continue;
                }
                if (slot.invitingAccountId != 0)
                {
                    i++;
                    continue;
                }
                return slot;
            }
            return null;
        }

        /// <summary>
        /// 0 is the "not inviting" value, so an accountId of 0 matches the first slot with no
        /// pending invitation.
        /// </summary>
        Slot getInvitingSlot(ulong accountId)
        {
            int i = 0;
            int count;
            Slot slot;

            count = guiLinker.slots.Length;
            while (i < count)
            {
                slot = guiLinker.slots[i];
                if (slot.invitingAccountId == accountId)
                {
                    return slot;
                }
                i++;
            }

            return null;
        }

        /// <summary>
        /// Out-of-range indices, including -1, give null rather than an exception.
        /// </summary>
        Slot getSlot(int slotIndex)
        {
            if (0 <= slotIndex && slotIndex < guiLinker.slots.Length)
            {
                return guiLinker.slots[slotIndex];
            }
            return null;
        }

        /// <summary>
        /// Empty slots report avatar id 0, so an id of 0 matches the first empty slot.
        /// </summary>
        Slot getSlotByAvatarId(ulong avatarId)
        {
            int i = 0;
            int count;
            Slot slot;

            count = guiLinker.slots.Length;
            while (i < count)
            {
                slot = guiLinker.slots[i];
                if ((slot.avatarId == avatarId))
                {
                    return slot;
                }
                i++;
            }

            return null;
        }

        /// <summary>
        /// Finds a slot by occupant account id; C# picks this overload over the index overload for
        /// a ulong argument.
        /// </summary>
        Slot getSlot(ulong accountId)
        {
            int i = 0;
            int count;
            Slot slot;

            count = guiLinker.slots.Length;
            while (i < count)
            {
                slot = guiLinker.slots[i];
                if (slot.accountId == accountId)
                {
                    return slot;
                }
                i++;
            }

            return null;
        }
        #endregion

        #region Count Down

        public void gevStopCountDown()
        {
            stopCountDown();
        }

        /// <summary>
        /// Does nothing unless the continuous-battle option is active. Otherwise it restarts the
        /// countdown animation at normal speed from a count of 0, starts the three-second coroutine
        /// and shows the stop button.
        /// </summary>
        void retryMatch()
        {
            ContinuousBattleOption continuousBattleOption;

            continuousBattleOption = MonoSingleton<ContinuousBattleManager>.instance.getContinuousBattleOption();
            if (!continuousBattleOption.activated)
            {
                return;
            }
            _countDownTime = 0;
            countDownAnimation["CountDown"].speed = 1;
            countDownAnimation.Play("CountDown");
            _waitAndRetryMatchCoroutine = StartCoroutine(waitAndRetryMatch());
            stopCountDownBtn.SetActive(true);
        }

        /// <summary>
        /// _countDownTime is not reset here, so the new coroutine goes on from the time already
        /// counted, and setting speed back to 1 resumes the frozen animation.
        /// </summary>
        void resumeCountDown()
        {
            stopCountDownBtn.SetActive(true);
            _waitAndRetryMatchCoroutine = StartCoroutine(waitAndRetryMatch());
            countDownAnimation["CountDown"].speed = 1;
        }

        /// <summary>
        /// Pauses the countdown, stopping the coroutine and freezing the animation at speed 0, and
        /// then asks. No resumes from where it stopped. Yes stops and hides the animation, resets
        /// the continuous-battle option so later lobbies do not start on their own, and restores
        /// screen dimming from the settings.
        /// </summary>
        void stopCountDown()
        {
            StopCoroutine(_waitAndRetryMatchCoroutine);
            stopCountDownBtn.SetActive(false);
            countDownAnimation["CountDown"].speed = 0;
            MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_stop_continuous_battle"), delegate (MessageBoxAction action)
            {
                if (action == MessageBoxAction.No)
                {
                    resumeCountDown();
                    return;
                }
                else if (action == MessageBoxAction.Yes)
                {
                    countDownAnimation.Stop();
                    countDownAnimation.gameObject.SetActive(false);
                    MonoSingleton<ContinuousBattleManager>.instance.resetContinuousBattleOption();
                    Mobile.setScreenDimmingBySettings();
                }
            });
        }

        #endregion

        #region Sub classes

        [System.Serializable]
        public struct GUIRaid
        {
            public UILabel title;
            public Slot[] slots;
            public string matchingButtonSprite;
            public string readyButtonSprite;
            public UIButton buttonMatching;
            public UILabel bottomInfo;
        }

        [System.Serializable]
        public class Slot
        {
            public Transform cardParent;
            public UILabel accountName;
            public UISprite pingSprite;
            public GameObject aiIcon;
            public GameObject inviting;
            public UILabel battlePoint;
            public UIButton button;
            public GameObject playing;

            MonoBehaviour _mb;
            int _slotIndex;
            AvatarCard _avatarCard;
            bool _hasPermission;
            Coroutine _invitingCoroutine;
            ulong _invitingAccountId;
            UILabel _buttonLabel;


            /// <summary>
            /// 0 when the slot is empty; the lookups by account rely on this.
            /// </summary>
            public ulong accountId
            {
                get { return userInfo == null ? 0 : userInfo.accountId; }
            }

            public ulong avatarId
            {
                get { return userInfo == null ? 0 : userInfo.avatarInfo.asAvatarId; }
            }

            public MultiPlayUserInfo userInfo { get; private set; }

            public ulong invitingAccountId
            {
                get { return _invitingAccountId; }
            }

            /// <summary>
            /// A slot with no button is treated as the master slot, and invited() ignores it.
            /// </summary>
            public bool isMasterSlot
            {
                get { return button == null; }
            }

            public int slotIndex
            {
                get
                {
                    return _slotIndex;
                }
            }

            public bool isPlaying { get; private set; }

            /// <summary>
            /// The button label is looked up once and cached. reset then clears occupant,
            /// invitation and permission.
            /// </summary>
            public void init(MonoBehaviour mb, int slotIndex)
            {
                if (button != null)
                {
                    if (_buttonLabel == null)
                    {
                        _buttonLabel = button.GetComponentInChildren<UILabel>();
                    }
                    _buttonLabel.text = L10n.getText("txt_ui_raid_invite");
                }

                _mb = mb;
                _slotIndex = slotIndex;
                reset();
            }

            public void reset()
            {
                empty();
                _hasPermission = false;
                updateButtonLabel();
            }

            /// <summary>
            /// Shows the button according to permission, then updateButtonLabel may hide it again
            /// while the occupant is playing.
            /// </summary>
            public void updateState(bool hasPermission)
            {
                _hasPermission = hasPermission;

                if (button != null)
                {
                    button.gameObject.SetActive(_hasPermission);
                }

                updateButtonLabel();
            }

            /// <summary>
            /// The avatar card is created on first entry and reused after that; its active state is
            /// what isEntered checks. The ping sprite is shown only for non-bots, so pong ignores
            /// bots.
            /// </summary>
            public void entered(MultiPlayUserInfo userInfo, bool isPlaying)
            {
                GameObject cardObj;
                if (null != aiIcon)
                {
                    aiIcon.SetActive(userInfo.isBot);
                }

                if (null == _avatarCard)
                {
                    cardObj = null;
                    _avatarCard = GUIObject.activate<AvatarCard>(ref cardObj, "AvatarCard", cardParent);
                }
                _avatarCard.updatePlayerContents(userInfo.avatarInfo, true);
                _avatarCard.gameObject.SetActive(true);

                accountName.text = userInfo.nickname;
                // userInfo must be set before setBattlePoint, which builds an Avatar from it.
                this.userInfo = userInfo;
                this.isPlaying = isPlaying;
                updateButtonLabel();
                battlePoint.gameObject.SetActive(true);
                setBattlePoint();
                pingSprite.gameObject.SetActive(!userInfo.isBot);
            }

            public void left()
            {
                empty();
                updateButtonLabel();
            }

            /// <summary>
            /// Called with on false and the default id, setInviting(0) hides the indicator and
            /// clears the account. Called with on true, it records the account and starts the
            /// 60-second timeout.
            /// </summary>
            public void invited(bool on, ulong accountId = 0)
            {
                if (isMasterSlot)
                {
                    return;
                }

                setInviting(accountId);

                if (on)
                {
                    _invitingCoroutine = _mb.StartCoroutine(doInviting());
                }
                else if (_invitingCoroutine != null)
                {
                    _mb.StopCoroutine(_invitingCoroutine);
                    _invitingCoroutine = null;
                }

                updateButtonLabel();
            }

            /// <summary>
            /// Updates only while the ping sprite is visible, which is the case for an entered
            /// non-bot.
            /// </summary>
            public void pong(uint pingTime)
            {
                if (pingSprite.gameObject.activeInHierarchy == false)
                {
                    return;
                }
                pingSprite.spriteName = Ping.getPingSpriteName(pingTime);
            }

            public void returned()
            {
                isPlaying = false;
                updateButtonLabel();
            }

            public bool isEntered()
            {
                return (_avatarCard != null && _avatarCard.isActiveAndEnabled);
            }

            public bool isInviting()
            {
                return _invitingCoroutine != null;
            }

            /// <summary>
            /// Also clears any invitation, which lets a running doInviting loop end early.
            /// </summary>
            void empty()
            {
                if (_avatarCard != null)
                {
                    _avatarCard.gameObject.SetActive(false);
                }
                accountName.text = string.Empty;
                if (null != aiIcon)
                {
                    aiIcon.SetActive(false);
                }
                battlePoint.gameObject.SetActive(false);
                pingSprite.gameObject.SetActive(false);
                userInfo = null;
                isPlaying = false;
                setInviting(0);
            }

            void setBattlePoint()
            {
                Avatar avatar;
                int battlePower;

                avatar = new Avatar(userInfo);
                battlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatar);
                battlePoint.text = L10n.toIntString(battlePower);
            }

            /// <summary>
            /// The playing marker is always refreshed. Slots without a cached label (the master
            /// slot) stop there. Without permission the button is hidden. While the occupant is
            /// playing the button is hidden, but the label is still set: deport if entered, cancel
            /// if inviting, otherwise invite.
            /// </summary>
            void updateButtonLabel()
            {
                playing.SetActive(isPlaying);

                if (_buttonLabel == null)
                {
                    return;
                }

                if (!_hasPermission)
                {
                    button.gameObject.SetActive(false);
                    return;
                }
                button.gameObject.SetActive(!isPlaying);


                if (isEntered())
                {
                    _buttonLabel.text = L10n.getText("txt_ui_raid_deport");
                    return;
                }

                if (isInviting())
                {
                    _buttonLabel.text = L10n.getText("txt_ui_raid_cancel_invite");
                    return;
                }

                _buttonLabel.text = L10n.getText("txt_ui_raid_invite");
            }

            /// <summary>
            /// A nonzero id shows the inviting indicator; 0 hides it.
            /// </summary>
            void setInviting(ulong accountId)
            {
                bool on;

                on = accountId != 0;
                activateInviting(on);
                _invitingAccountId = accountId;
            }

            void activateInviting(bool on)
            {
                if (inviting != null)
                {
                    inviting.SetActive(on);
                }
            }

            /// <summary>
            /// Checks every 0.1 s for up to 60 seconds of level time, and ends early once
            /// invitingAccountId becomes 0. The handle is cleared before invited(false) so that
            /// call does not try to stop this coroutine.
            /// </summary>
            IEnumerator doInviting()
            {
                WaitForSeconds wait;
                float waitUntilTick;

                waitUntilTick = Time.timeSinceLevelLoad + 60;
                wait = new WaitForSeconds(0.1f);
                while (Time.timeSinceLevelLoad < waitUntilTick && _invitingAccountId != 0)
                {
                    yield return wait;
                }
                _invitingCoroutine = null;
                invited(false);
            }
        }

        /// <summary>
        /// An account cannot be invited while a slot is already inviting it or while it already
        /// occupies a slot.
        /// </summary>
        public virtual bool canInvite(ulong accountId)
        {
            if (isInviting(accountId))
            {
                return false;
            }
            if (getSlot(accountId) != null)
            {
                return false;
            }
            return true;
        }

        #endregion
        #region CorounineFunction
        /// <summary>
        /// Adds each frame's deltaTime until the total reaches 3 seconds, which is about 180 frames
        /// at 60 fps. startMatching may still refuse if invitations are pending.
        /// </summary>
        IEnumerator waitAndRetryMatch()
        {
            while (_countDownTime < 3)
            {
                yield return null;
                _countDownTime += Time.deltaTime;
            }
            startMatching();
            stopCountDownBtn.SetActive(false);
        }
        #endregion
        #region CheckPrefixAndSlots 

        /// <summary>
        /// A full equipment bag is checked before a full prefix inventory. Each case offers a
        /// shortcut to the matching inventory tab and returns true so the caller aborts.
        /// </summary>
        bool shouldStopContinuousBattle()
        {
            var account = Account.instance;
            if (account.isFullEquip())
            {
                MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_full_inven_equip_prefix"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty, (action) =>
                {
                    if (action == MessageBoxAction.Yes)
                    {
                        MonoSingleton<DialogMenuManager>.instance.openInventory(Account.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.BagTab);
                    }
                });
                return true;
            }
            else if (account.isFullPrefix())
            {
                MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_full_prefix"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty, (action) =>
                {
                    if (action == MessageBoxAction.Yes)
                    {
                        MonoSingleton<DialogMenuManager>.instance.openInventory(Account.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.PrefixTab);
                    }
                });
                return true;
            }
            else
                return false;
        }
        #endregion
    }
}
