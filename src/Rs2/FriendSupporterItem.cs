/*
 * Shows one friend supporter entry in one of three states: ready, selected, or cooling down.
 * setFriendSupporterData picks the state from the data, then refreshes the buttons, the card and
 * the labels. updateButtonState is the single place that maps the state to visible labels, the
 * release button and the click collider. It also starts and stops the cooldown countdown
 * coroutine, which returns the entry to ready when the release time passes. A click toggles
 * between ready and selected and then reports this entry through the click callback. setReady
 * clears a selection without ending a cooldown.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Rs2
{
	public class FriendSupporterItem : MonoBehaviour
	{
        public FriendSupporterData supporterData
        {
            get;
            private set;
        }

        /// <summary>
        /// Uses the representative battle power from the supporter's info, so supporterData must be
        /// set before this is read.
        /// </summary>
        public int battlePower
        {
            get { return supporterData.info.representBattlePower; }
        }

        public FriendSupporterItemState state { get; private set; }

        [SerializeField] FriendSupporterItemUI _guiLinker;
        [SerializeField] Transform _avatarCardTransform;

        AvatarCard _avatarCard;
        GameObject _avatarCardObject;
        Action<FriendSupporterItem> _clickAction;
        Coroutine _updateUseTimeCoroutine;
        /// <summary>
        /// Cached in Awake, so setFriendSupporterData depends on Awake having run first.
        /// </summary>
        Account _account;

        void Awake()
        {
            _account = Account.instance;
        }

        public void setFriendSupporterData(FriendSupporterData data)
        {
            supporterData = data;

            // Cooldown is checked first. An entry that is both on cooldown and the account's
            // selected supporter therefore shows as cooling down.
            if (data.hasCoolTime)
            {
                state = FriendSupporterItemState.hasCooltime;
            }
            else if (_account.selectedFriendSupporterAccountId() == data.info.accountId)
            {
                state = FriendSupporterItemState.selected;
            }
            else
            {
                state = FriendSupporterItemState.ready;
            }

            updateButtonState();
            setSupporterUI();
        }

        public void setClickAction(Action<FriendSupporterItem> clickAction)
        {
            _clickAction = clickAction;
        }

        public void setReady()
        {
            // A cooling entry keeps its state here. Only the countdown reaching zero moves it to
            // ready.
            if (state == FriendSupporterItemState.hasCooltime)
            {
                return;
            }

            state = FriendSupporterItemState.ready;
            updateButtonState();
        }

        void setSupporterUI()
        {
            setAvatarCard(supporterData);

            _guiLinker.accountName.text = supporterData.accountName;
            _guiLinker.supporterBattlePower.text = string.Format("{0} : {1}", L10n.getText("txt_ui_battlepower"), L10n.toIntString(battlePower));
        }

        void setAvatarCard(FriendSupporterData data)
        {
            _avatarCard = GUIObject.activate<AvatarCard>(
                ref _avatarCardObject, "AvatarCardMini", _avatarCardTransform);

            _avatarCard.updateFriendSupporterInfo(
                data.info.representSupporterId, data.info.representExperience, false);
        }

        void updateButtonState()
        {
            // Any running countdown is stopped first, so a state change or restart never leaves
            // two coroutines writing the cooldown label.
            if (_updateUseTimeCoroutine != null)
            {
                StopCoroutine(_updateUseTimeCoroutine);
                _updateUseTimeCoroutine = null;
            }

            switch (state)
            {
                case FriendSupporterItemState.ready:
                    _guiLinker.selectLabelObject.SetActive(true);
                    _guiLinker.releaseLabelObject.SetActive(false);
                    _guiLinker.coolTimeLabel.gameObject.SetActive(false);
                    _guiLinker.releaseBtnObject.SetActive(false);
                    _guiLinker.buttonCollider.enabled = true;
                    break;

                case FriendSupporterItemState.selected:
                    _guiLinker.selectLabelObject.SetActive(false);
                    _guiLinker.releaseLabelObject.SetActive(true);
                    _guiLinker.coolTimeLabel.gameObject.SetActive(false);
                    _guiLinker.releaseBtnObject.SetActive(true);
                    _guiLinker.buttonCollider.enabled = true;
                    break;

                case FriendSupporterItemState.hasCooltime:
                    _guiLinker.selectLabelObject.SetActive(false);
                    _guiLinker.releaseLabelObject.SetActive(false);
                    _guiLinker.coolTimeLabel.gameObject.SetActive(true);
                    _guiLinker.releaseBtnObject.SetActive(true);
                    // The collider is turned off, so clicks cannot reach gevSelectFriendSupporter
                    // during cooldown, while the release button stays visible.
                    _guiLinker.buttonCollider.enabled = false;
                    _updateUseTimeCoroutine = StartCoroutine(updateUseTime());
                    break;
            }
        }

        IEnumerator updateUseTime()
        {
            // One wait object is reused on every pass. Sampling every 0.45 seconds, more than once
            // a second, keeps the whole-second countdown from skipping a value.
            WaitForSeconds wait = new WaitForSeconds(0.45f);

            while (true)
            {
                // Truncated toward zero. A release time 90.7 seconds after server time gives 90,
                // and a release time already passed gives 0 or a negative number.
                int secondsLeft = (int)supporterData.releaseTimeUTC.Subtract(TimeManager.serverTimeUTC).TotalSeconds;
                _guiLinker.coolTimeLabel.text = GUITime.elapsedTimeToString(secondsLeft);

                // The label is written before this check, so the final value of zero or below is
                // shown before the state switches.
                if (secondsLeft <= 0)
                {
                    break;
                }

                yield return wait;
            }

            // _updateUseTimeCoroutine still refers to this coroutine, so the updateButtonState
            // call below stops and clears it while moving the entry to ready.
            state = FriendSupporterItemState.ready;
            updateButtonState();
        }

        public void gevSelectFriendSupporter()
        {
            // A click on a cooling entry leaves its state unchanged but still reaches the click
            // callback.
            if (state == FriendSupporterItemState.ready)
            {
                state = FriendSupporterItemState.selected;
            }
            else if (state == FriendSupporterItemState.selected)
            {
                state = FriendSupporterItemState.ready;
            }

            updateButtonState();
            // The click callback is invoked without a null check, so setClickAction must be called
            // first.
            _clickAction(this);
        }
    }
}
