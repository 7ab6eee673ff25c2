/*
 * Shows a popup about another player's avatar, with its name, level, four base stats and battle
 * power, built together with that player's representative supporter. Opening runs two server
 * requests in a fixed order: first the supporter for an account, then the user info for a target
 * avatar. Only when both succeed is the dialog shown and filled. Each request is skipped when the
 * cached result already matches the requested id, so reopening for the same player reuses earlier
 * data. While visible, the dialog's own camera replaces the main UI camera in the input manager,
 * and hiding swaps them back.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using HedgehogTeam.EasyTouch;
using Rs2.Protocol;
using System;
using UnityEngine;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
    public class DialogAvatarInfo : MonoBehaviour
    {
        [SerializeField]
        private CharacterSlot characterSlot;
        [SerializeField]
        private AvatarStatusMini characterStatusUI;
        [SerializeField]
        private UILabel exName;
        [SerializeField]
        private UILabel levelName;
        [SerializeField]
        private UILabel battlePower;
        [SerializeField]
        private Camera uiCamera;
        [SerializeField]
        private GameObject dimBase;
        /// <summary>
        /// Set true as soon as opening starts, before any request returns, and kept in step with
        /// visibility by setVisible afterwards.
        /// </summary>
        private bool _isOpen;
        public Action backBtnAction;
        private AvatarBase _currentAvatar;
        private OtherUserInfo _otherUserInfo;
        private Camera _mainUICamera;
        /// <summary>
        /// Zero means no supporter data is cached yet, so the cache check in
        /// reqGetRepresentativeOtherUser cannot match on the first open.
        /// </summary>
        private ulong _accountId;
        private Value _representativeSupporterCode;
        private short _representativeSupporterLevel;

        public bool isOpen
        {
            get
            {
                return this._isOpen;
            }
        }

        public void openAvatarInfo(ulong accountId, ulong targetId)
        {
            this._isOpen = true;
            // Gives the back button a close action for as long as this popup is open.
            this.backBtnAction = (Action) (() => this.gevClosePopup());
            // The nesting keeps the order: setAvatarInfo reads the supporter fields and
            // _otherUserInfo, so it runs only after both requests have stored them. If a request
            // fails, the chain stops there and the dialog stays hidden.
            this.reqGetRepresentativeOtherUser(accountId, (Action) (() =>
            {
                this.reqGetOtherUserInfo(targetId, (Action) (() =>
                {
                    this.setVisible(true);
                    this.setAvatarInfo();
                }));
            }));
        }

        public void hide()
        {
            this.setVisible(false);
        }

        private void setVisible(bool on)
        {
            this.gameObject.SetActive(on);
            // The dim background is turned off on every show or hide, so it never stays active
            // behind this dialog.
            if (this.dimBase.activeInHierarchy)
                this.dimBase.SetActive(false);
            if (on)
            {
                // Keeps the first EasyTouch NGUI camera so hiding can register it again. Only this
                // dialog's camera is registered with the input manager while it is open.
                this._mainUICamera = EasyTouch.instance.nGUICameras[0];
                if ((UnityEngine.Object) null != (UnityEngine.Object) this._mainUICamera)
                    MonoSingleton<InputManager>.instance.removeUICamera(this._mainUICamera);
                MonoSingleton<InputManager>.instance.addUICamera(this.uiCamera);
            }
            else
            {
                MonoSingleton<InputManager>.instance.removeUICamera(this.uiCamera);
                if ((UnityEngine.Object) null != (UnityEngine.Object) this._mainUICamera)
                    MonoSingleton<InputManager>.instance.addUICamera(this._mainUICamera);
            }
            this._isOpen = on;
        }

        private void setAvatarInfo()
        {
            this.characterSlot.setCommonPopup(true);
            // The slot gets the battle power refresher as a callback, so the battle power label is
            // updated through the slot rather than directly here.
            this.characterSlot.setBattlePowerLabel(new DialogEquipment.dBattlePowerUpdate(this.updateOtherUserBattlePower));
            // The avatar combines the other user's info with the cached supporter code and level.
            this._currentAvatar = (AvatarBase) new Rs2.Avatar(this._otherUserInfo, this._representativeSupporterCode, this._representativeSupporterLevel);
            this.characterSlot.apply(this._currentAvatar, false, true);
            // Stats must be recomputed on the loaded character before setCommonStatus reads
            // avatarStats; without this the stat labels could show stale values.
            this._currentAvatar.updateStats(this.characterSlot.showWindowAvatar.loadedCharacter, true, false);
            this.exName.text = string.Format(Colors.accountNameColor, (object) this._otherUserInfo.nickname);
            // A level of 35 gives "Lv35" wrapped in the level colour format, and the next line
            // appends the avatar name after a space.
            string str = string.Format(Colors.characterLevelColor, (object) ("Lv" + _currentAvatar.currentLevel.ToString()));
            this.levelName.text = string.Format("{0} {1}", (object) str, (object) this._currentAvatar.name);
            this.setCommonStatus(this._currentAvatar);
        }

        private void setCommonStatus(AvatarBase avatarBase)
        {
            this.characterStatusUI.hpLabelValue.text = L10n.toIntString((ObscuredInt) avatarBase.avatarStats.maxHp);
            this.characterStatusUI.physicalAttackValue.text = L10n.toIntString((ObscuredInt) avatarBase.avatarStats.physicalAp);
            this.characterStatusUI.magicalAttackValue.text = L10n.toIntString((ObscuredInt) avatarBase.avatarStats.magicAp);
            this.characterStatusUI.defenceValue.text = L10n.toIntString((ObscuredInt) avatarBase.avatarStats.defense);
        }

        private void reqGetOtherUserInfo(ulong avatarId, Action callback)
        {
            // A repeat request for the same avatar id reuses the stored info and runs the callback
            // at once, with no server call.
            if (this._otherUserInfo != null && this._otherUserInfo.avatarId == avatarId)
            {
                if (callback == null)
                    return;
                callback();
                return;
            }
            MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(avatarId, (System.Action<RequestResultCode, OtherUserInfo, System.Action>) ((requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    this._otherUserInfo = value;
                    if (callback == null)
                        return;
                    callback();
                }
                else
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, (Action) null);
            }));
        }

        private void updateOtherUserBattlePower()
        {
            // Clears the old value while the new request is pending, so a previous player's number
            // is not left on screen.
            this.battlePower.text = string.Empty;
            MonoSingleton<SessionManager>.instance.getOtherBattlePower(this._otherUserInfo.avatarInfo.asAvatarId, new Action<RequestResultCode, PublicResult, Action>(this.onGetOtherBattlePower), true);
        }

        private void reqGetRepresentativeOtherUser(ulong targetId, Action callback)
        {
            // The cache is keyed by account id; because _accountId starts at zero, an id of zero
            // always goes to the server.
            if (this._accountId != 0UL && targetId == this._accountId)
            {
                if (callback == null)
                    return;
                callback();
                return;
            }
            MonoSingleton<SessionManager>.instance.getRepresentSupporter(Singleton<Account>.instance.id, targetId, (Action<RequestResultCode, RepresentSupporterInfo, Action>) ((requestResultCode, result, retryCallback) =>
            {
                if (!SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, (Action) null);
                }
                else
                {
                    // The cached id is updated only on success, so a failed request leaves the
                    // previous cache in place.
                    this._accountId = targetId;
                    this._representativeSupporterCode = NpcCode.getDataCode(result.supporterId, result.grade);
                    // Supporter level is not sent directly; it is looked up from the experience
                    // total in the exp table and narrowed to short.
                    ExpTemplate template = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(result.experience);
                    this._representativeSupporterLevel = (short) template.level;
                    if (callback == null)
                        return;
                    callback();
                }
            }));
        }

        public void gevClosePopup()
        {
            this.setVisible(false);
        }

        private void onGetOtherBattlePower(RequestResultCode requestResultCode, PublicResult value, Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode))
                this.battlePower.text = string.Format("{0} {1:N0}", (object) L10n.getText("txt_ui_battlepower"), (object) value.result);
            else
                this.battlePower.text = string.Format("{0} {1:N0}", (object) L10n.getText("txt_ui_battlepower"), (object) MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(this._currentAvatar));
        }
    }
}
