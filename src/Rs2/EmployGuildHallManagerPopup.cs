/*
 * Shows the cost, duration and next-level description for upgrading a guild hall object and, on
 * confirmation, asks the server to start the upgrade. openEmployManagerPopup fills the labels and
 * stores the controller, object info and cost. gevEmployGuildHallManager then checks master rights
 * and guild points before reqEmployGuildManager sends the request. On success the result is either
 * sent out through chat when connected, or applied locally with the item's head message refreshed,
 * and the popup hides itself.
 */
using UnityEngine;
using System;

using Rs2.Protocol;
using Rs2;

namespace Rs2
{
    public class EmployGuildHallManagerPopup : MonoBehaviour 
    {
        [SerializeField] UILabel _descLabel;
        [SerializeField] UILabel _employTimeLabel;
        [SerializeField] UISprite _purchaseIcon; 
        [SerializeField] UILabel _purchaseCostLabel;
        [SerializeField] UILabel _guildPointLabel;

        /// <summary>
        /// Cached in Awake from the account singleton; every method reads guild state through it.
        /// </summary>
        Account _account;
        /// <summary>
        /// Set by openEmployManagerPopup from the current level's template, so the popup must be
        /// opened before the employ button's point check means anything.
        /// </summary>
        uint _cost;

        GuildHallItemController _guildHallItemController;
        Rs2.Protocol.GuildObjectInfo _guildItemInfo;

        void Awake()
        {
            _account = Singleton<Account>.instance;
            // Routes the depth object's close event to gevClose, which only deactivates the
            // GameObject.
            base.gameObject.GetComponent<GUIDepthObject>().closeEvent = () => gevClose();
        }

        public void openEmployManagerPopup(GuildHallItemController controller, Rs2.Protocol.GuildObjectInfo info)
        {
            _guildHallItemController = controller;

            DataCode.Value templateCode, nextTemplateCode;
            GuildHallTemplate template; 


            templateCode = GuildHallCode.makeCode(info.itemType, info.lv);

            _guildItemInfo = info;
         
            _guildPointLabel.text = L10n.toIntString(_account.guild.guildInfo.guildPoint);

            // The description uses the next level's code (lv + 1) to show what the upgrade gives,
            // while the time and cost come from the current level's template.
            nextTemplateCode = GuildHallCode.makeCode(info.itemType, info.lv + 1);
            _descLabel.text = L10n.getDataCodeDesc(nextTemplateCode);


            template = GuildHallTable.instance.getTemplate(templateCode);
            // The template time is multiplied by 60 before formatting, so a value of 30 is passed
            // on as 1800.
            _employTimeLabel.text = GUITime.elapsedTimeToString((int)template.levelUpTime * 60);
            _cost = template.levelUpCost;

            _purchaseCostLabel.text = L10n.toIntString(_cost);
        }

        void reqEmployGuildManager()
        {
            SessionManager.instance.upgradeObject(_account.id, _account.guild.guildId, (byte)GuildHallItemType.GuildManager,
           (requestResultCode, value, retryCallback) =>
            {
                if(SessionManager.isOK(requestResultCode))
                {
                    // With chat connected, local guild state is not touched here and the change
                    // goes out as a guild message. Otherwise the end time and points are written
                    // into the local guild info and the head message is redrawn.
                    if(ChatManager.instance.isConnected)
                        sendGuildGUIMessage(GuildHallItemType.GuildHall, value.upgradeEndTimeUTC, value.point);
                    else
                    {
                        _account.guild.guildInfo.setUpgradeObjectInfo((byte)_guildItemInfo.itemType , value.upgradeEndTimeUTC, value.point);

                        _guildHallItemController.refershGuildHallItemHeadMessage(_guildItemInfo);
                    }

                    gevClose();

                }
                else
                {
                    // On failure the result code and retry callback go to the session manager, and
                    // the popup stays open.
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        void sendGuildGUIMessage(GuildHallItemType type, System.DateTime endTime, long point)
        {
            Rs2.Protocol.GuildHistory.NonHistoryType nonHistoryType;
            string param;

            nonHistoryType = GuildHistory.NonHistoryType.upgradeGuildHallStart;

            // The parameter is the end time and the point joined by a comma, each in its default
            // ToString format.
            param = System.String.Format("{0},{1}",endTime.ToString(), point.ToString());
            ChatManager.instance.sendGuildGUIMessageNonHistoryType(nonHistoryType , _account.guild.guildId, param);

        }

        public void gevEmployGuildHallManager()
        {
            // Master rights are checked before guild points; each failed check shows an OK box and
            // returns without sending a request.
            if(!_account.guild.guildInfo.isMaster(_account.id))
            {
                string msg = L10n.getText("txt_msg_guildhall_employ_only_allowed_guild_master");
                MonoSingleton<CommonMessageBox>.instance.showOk(msg);
                return;
            }

            if (!_account.guild.guildInfo.hasEnoughGuildPoint(_cost))
            {
                string msg = L10n.getText("txt_msg_guildhall_short_of_guild_point");
                MonoSingleton<CommonMessageBox>.instance.showOk(msg);
                return;
            }

      
            reqEmployGuildManager();
        }

        public void gevClose()
        {
            base.gameObject.SetActive(false);
        }
    }
}
