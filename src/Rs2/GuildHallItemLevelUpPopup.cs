/*
 * Runs a popup for upgrading one guild hall object. Opening it reads the object's upgrade state
 * and then shows the cost and requirement view, shows a running countdown, or closes at once.
 * Level data comes from GuildHallTable templates keyed by item type and level: the current level
 * gives the present description and level plus one gives the next. The level-up and cancel buttons
 * send server requests. On success the result is broadcast through guild chat when chat is
 * connected; otherwise guild state is updated locally and the controller refreshes the head
 * message and this popup. setPopupInfo must run before setRequireInfo or setProgressInfo, because
 * both read the stored object info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Needs a GUIDepthObject on the same GameObject, and a controller set through setController
    /// before any refresh, progress or detail call.
    /// </summary>
    public class GuildHallItemLevelUpPopup : MonoBehaviour
    {
        [SerializeField]
        private UILabel _desc1Label;

        [SerializeField]
        private UILabel _desc2Label;

        [SerializeField]
        private UILabel _qualificationLabel;

        [SerializeField]
        private UILabel _levelUpTimeLabel;

        [SerializeField]
        private UIProgressBar _levelUpProgressBar;

        [SerializeField]
        private UISprite _purchaseIcon;

        [SerializeField] 
        private UILabel _purchaseCostLabel;

        [SerializeField]
        private GameObject _levelUpButton;

        [SerializeField]
        private GameObject _cancelButton;

        [SerializeField]
        private UILabel _guildPointLabel;

        private Account _account;
        /// <summary>
        /// Full upgrade duration in seconds for the current level, set by setProgressInfo and used
        /// as the divisor of the progress ratio.
        /// </summary>
        private uint _levelUpTime;
        /// <summary>
        /// Guild point cost stored by setRequireInfo and checked by gevLevelUp; it stays zero until
        /// setRequireInfo has run.
        /// </summary>
        private uint _cost;
        /// <summary>
        /// True while the guild hall level is below the template's required guild hall level;
        /// gevLevelUp refuses to send a request while it is set.
        /// </summary>
        private bool _isRequireLevel;
        private GuildObjectInfo _guildItemInfo;
        private GuildHallItemController _itemController;
        /// <summary>
        /// Handle of the running countdown, or null when none runs, so stopTimeCounting knows
        /// whether there is anything to stop.
        /// </summary>
        private Coroutine _updateTimeCountCoroutine;
        
        void Awake()
        {
            // Routes the depth object's close event through gevClose, so closing the popup that
            // way also stops the countdown.
            gameObject.GetComponent<GUIDepthObject>().closeEvent = (() =>
            {
                gevClose();
            });
            _account = Singleton<Account>.instance;
        }
        
        public void setController(GuildHallItemController controller)
        {
            _itemController = controller;
        }

        public void openLevelUpPopup(GuildObjectInfo info)
        {
            // Runs first because every state branch reads _guildItemInfo. A Complete state closes
            // the popup right after the labels are filled.
            setPopupInfo(info);

            GuildHallIconState state = _account.guild.guildInfo.getUpgradeState(info);
            switch (state)
            {
                case GuildHallIconState.Ready:
                    setRequireInfo();
                    break;

                case GuildHallIconState.Complete:
                    gevClose();
                    break;

                case GuildHallIconState.LevelUp:
                    setProgressInfo();
                    break;
            }
        }
        
        private void setPopupInfo(GuildObjectInfo info)
        {
            _guildItemInfo = info;

            // The third makeCode argument is zero throughout. This current-level code keys both
            // the template and the first description.
            DataCode.Value code = GuildHallCode.makeCode(info.itemType, info.lv, 0);
            GuildHallTemplate template = GuildHallTable.instance.getTemplate(code);

            // Example: a guild hall at level 2 against a template requiring 3 gives true, which
            // shows the qualification label and blocks gevLevelUp.
            _isRequireLevel = _account.guild.guildInfo.getGuildObjectLevel(GuildHallItemType.GuildHall) < template.requireGuildHallLevel;

            _desc1Label.text = L10n.getDataCodeDesc(code);

            if (_isRequireLevel)
            {
                _qualificationLabel.enabled = true;
                _qualificationLabel.text = string.Format(L10n.getText("txt_ui_guildhall_qualification_level_1"), template.requireGuildHallLevel.ToString());
            }
            else
            {
                _qualificationLabel.enabled = false;
            }
            
            // Builds the code for the next level, so the second label describes the effect after
            // the upgrade.
            DataCode.Value nextCode = GuildHallCode.makeCode(info.itemType, info.lv + 1, 0);
            _desc2Label.text = L10n.getDataCodeDesc(nextCode);
        }

        public void setRequireInfo()
        {
            DataCode.Value code = GuildHallCode.makeCode(_guildItemInfo.itemType, _guildItemInfo.lv, 0);
            GuildHallTemplate template = GuildHallTable.instance.getTemplate(code);

            // No upgrade is running in this view, so the bar is reset to empty.
            _levelUpProgressBar.value = 0;

            // Template time is in minutes and is converted to seconds for display; for example, 30
            // becomes 1800.
            _levelUpTimeLabel.text = GUITime.elapsedTimeToString((int)template.levelUpTime * 60);
            _cancelButton.SetActive(false);

            long point = _account.guild.guildInfo.guildPoint;
            _guildPointLabel.text = L10n.toIntString(point);

            _cost = template.levelUpCost;

            // Example: 900 points against a cost of 1000 marks the cost with Colors.itemLower. The
            // button stays active anyway, because gevLevelUp checks points again through
            // hasEnoughGuildPoint.
            Color costColor = (point < template.levelUpCost) ? Colors.itemLower : Colors.normalColor;
            _purchaseCostLabel.text = Colors.makeColorNGUIText(L10n.toIntString(_cost), costColor);

            _levelUpButton.SetActive(true);
        }

        public void setProgressInfo()
        {
            DataCode.Value code = GuildHallCode.makeCode(_guildItemInfo.itemType, _guildItemInfo.lv, 0);
            GuildHallTemplate template = GuildHallTable.instance.getTemplate(code);
            // Uses the same minutes-to-seconds conversion as setRequireInfo, stored so the
            // coroutine can measure progress against the full duration.
            _levelUpTime = template.levelUpTime * 60;

            _itemController.refershGuildHallItemHeadMessage(_guildItemInfo);

            _guildPointLabel.text = L10n.toIntString(_account.guild.guildInfo.guildPoint);
            // The handle is kept so that cancel or close can stop this coroutine later.
            _updateTimeCountCoroutine = StartCoroutine(updateTimeCount());

            _cancelButton.SetActive(true);
            _levelUpButton.SetActive(false);
        }
        
        private void reqUpgradeObject()
        {
             // The object id is narrowed to byte for the request. On success with chat connected,
             // the start is only broadcast and no local state changes here. Without chat, the
             // reply's end time and point total are applied directly and the controller refreshes
             // the views. Failures go to requestErrorAction together with the retry callback.
             MonoSingleton<SessionManager>.instance.upgradeObject(_account.id, _account.guild.guildId, (byte)_guildItemInfo.objectId, (requestResultCode, value, retryCallback) =>
             {
                if (SessionManager.isOK(requestResultCode))
                {
                    if (MonoSingleton<ChatManager>.instance.isConnected)
                    {
                        sendGuildGUIMessageLevelUp(_guildItemInfo.itemType, value.upgradeEndTimeUTC, value.point);
                    }
                    else
                    {
                        _account.guild.guildInfo.setUpgradeObjectInfo((byte)_guildItemInfo.itemType, value.upgradeEndTimeUTC, value.point);

                        _itemController.refershGuildHallItemHeadMessage(_guildItemInfo);

                        _itemController.refreshGuildHallLevelUpPopup(_guildItemInfo);
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
             });
        }

        /// <summary>
        /// Maps the item type to its upgrade-start message type. A type with no branch is sent as
        /// None.
        /// </summary>
        private void sendGuildGUIMessageLevelUp(GuildHallItemType type, DateTime endTimeUTC, long point)
        {
            Rs2.Protocol.GuildHistory.NonHistoryType nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.None;
            // The text carries the end time and the new point total, separated by a comma.
            string text = string.Format("{0},{1}", endTimeUTC.ToString(), point.ToString());

            if (type == GuildHallItemType.GuildHall)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeGuildHallStart;
            }
            else if (type == GuildHallItemType.WeaponHolder)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeWeaponHolderStart;
            }
            else if (type == GuildHallItemType.GuildShop)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeShopStart;
            }
            else if (type == GuildHallItemType.Flag)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeFlagStart;
            }
            else if (type == GuildHallItemType.BonFire)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeCampfireStart;
            }
            else if (type == GuildHallItemType.FireWood)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeFirewoodStart;
            }
            else if (type == GuildHallItemType.Orb)
            {
				nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeOrbStart;
			}

            MonoSingleton<ChatManager>.instance.sendGuildGUIMessageNonHistoryType(nonHistoryType, _account.guild.guildId, text);
        }


        private void reqCancelUpgrade()
        {
            // Unlike the upgrade request, no object id is sent, only the account and guild ids.
            MonoSingleton<SessionManager>.instance.upgradeCancel(_account.id, _account.guild.guildId, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    if (MonoSingleton<ChatManager>.instance.isConnected)
                    {
                        sendGuildGUIMessageCancel(_guildItemInfo.itemType, value.point);
                    }
                    else
                    {
                        _account.guild.guildInfo.cancelUpgradeObjecInfo(value.point);

                        _itemController.refershGuildHallItemHeadMessage(_guildItemInfo);

                        _itemController.refreshGuildHallLevelUpPopup(_guildItemInfo);
                    }

                    // Runs on every successful reply, whether or not chat is connected, so the
                    // countdown stops in both paths.
                    stopTimeCounting();
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }
        
        /// <summary>
        /// Uses the same type mapping as the start message but selects cancel types; the text is
        /// only the new point total.
        /// </summary>
        private void sendGuildGUIMessageCancel(GuildHallItemType type, long point)
        {
            Rs2.Protocol.GuildHistory.NonHistoryType nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.None;

            if (type == GuildHallItemType.GuildHall)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeGuildHallCancel;
            }
            else if (type == GuildHallItemType.WeaponHolder)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeWeaponHolderCancel;
            }
            else if (type == GuildHallItemType.GuildShop)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeShopCancel;
            }
            else if (type == GuildHallItemType.Flag)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeFlagCancel;
            }
            else if (type == GuildHallItemType.BonFire)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeCampfireCancel;
            }
            else if (type == GuildHallItemType.FireWood)
            {
                nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeFirewoodCancel;
            }
            else if (type == GuildHallItemType.Orb)
            {
				nonHistoryType = Rs2.Protocol.GuildHistory.NonHistoryType.upgradeOrbCancel;
			}

            MonoSingleton<ChatManager>.instance.sendGuildGUIMessageNonHistoryType(nonHistoryType, _account.guild.guildId, point.ToString());
        }
        
        private IEnumerator updateTimeCount()
        {
            // One WaitForSeconds instance is reused, so the loop ticks about every 0.1 seconds
            // without allocating a new one each time.
            WaitForSeconds wait = new WaitForSeconds(0.1f);

            while (true)
            {
                // Remaining seconds are measured from the guild's upgrade end time against the
                // server time converted to local time.
                int sec = (int)(_account.guild.guildInfo.upgradeEndTime.Subtract(TimeManager.serverTimeUTC.ToLocalTime()).TotalSeconds);

                _levelUpTimeLabel.text = GUITime.elapsedTimeToString(sec);
                
                // Example: 450 of 1800 seconds left gives 1 - 0.25 = 0.75. Once time has passed,
                // sec is negative and the ratio goes above 1 on the last update.
                float ratio = 1 - ((float)sec / (float)_levelUpTime);
                _levelUpProgressBar.value = ratio;

                // The loop exits only after a negative value has already been shown on the label
                // and bar; the popup then closes itself.
                if (sec < 0)
                {
                    break;
                }

                yield return wait;
            }

            gevClose();
            _updateTimeCountCoroutine = null;
        }
        
        /// <summary>
        /// Works whether or not a countdown is running, so the require view and repeated closes can
        /// call it without a separate check.
        /// </summary>
        private void stopTimeCounting()
        {
            if (_updateTimeCountCoroutine != null)
            {
                StopCoroutine(_updateTimeCountCoroutine);
            }
            
            _updateTimeCountCoroutine = null;
        }

        public void gevClose()
        {
            stopTimeCounting();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Checks run in order: first the level requirement, then guild points against the cost
        /// stored by setRequireInfo. Each failure shows an OK message and sends nothing.
        /// </summary>
        public void gevLevelUp()
        {
            if (_isRequireLevel)
            {
                string message = L10n.getText("txt_msg_guildhall_short_of_guildhall_level");
                MonoSingleton<CommonMessageBox>.instance.showOk(message);
                return;
            }

            if (!_account.guild.guildInfo.hasEnoughGuildPoint(_cost))
            {
                string message = L10n.getText("txt_msg_guildhall_short_of_guild_point");
                MonoSingleton<CommonMessageBox>.instance.showOk(message);
                return;
            }

            reqUpgradeObject();
        }

        public void gevShowDetailInfo()
        {
            // Passes only the item type to the controller, which opens the detail popup.
            _itemController.openGuildHallDetailInfoPopup(_guildItemInfo.itemType);
        }
        
        public void gevCancel()
        {
            string str = L10n.getText("txt_msg_guildhall_cancel_upgrade");
            // Asks for confirmation first; only Yes sends the cancel request, and any other answer
            // does nothing.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(str, action =>
            {
                if (action == MessageBoxAction.Yes)
                {
                    reqCancelUpgrade();
                }
            });
        }
    }
}
