/*
 * Displays one guild hall object in the development list with its name and description. When it is
 * the guild's current upgrade object, it shows the next level's text with a countdown and progress
 * bar instead. setItemIcon picks the display from the guild's objectId and upgrade state, and
 * starts updateTimeCount while an upgrade is running; that coroutine polls the time until the end
 * time passes. gevGotoGuildItem closes the list and jumps to the matching hall item, which needs
 * setContriller to have been called first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Rs2.Protocol;
using Rs2;

namespace Rs2
{
    public class GuildHallItemDevelopmentIcon : MonoBehaviour 
    {
        [SerializeField] UILabel _itemName;
        [SerializeField] UILabel _itemDesc;
        [SerializeField] UILabel _levelUpTimeLabel;
        [SerializeField] UIProgressBar _levelUpProgressBar;
        [SerializeField] UIButton _moveBtn;
        [SerializeField] UILabel _moveBtnLabel;

        GuildHallItemController _guildHallItemController;
        Rs2.Protocol.GuildObjectInfo _guildItemInfo;
        GuildHallItemDevelopmentList _guildHallItemDevelopmentList;

        /// <summary>
        /// Kept so OnDestroy can stop a running countdown; the coroutine clears it itself when it
        /// finishes.
        /// </summary>
        Coroutine _updateTimeCountCoroutine;

        Account _account;

        /// <summary>
        /// Template time times 60; it is the denominator of the progress fraction.
        /// </summary>
        uint _levelUpTime;

        void Awake()
        {
            _account = Singleton<Account>.instance;
        }

		void OnDestroy()
		{
			if(_updateTimeCountCoroutine != null)
			{
				StopCoroutine(_updateTimeCountCoroutine);
				_updateTimeCountCoroutine = null;
			}
		}

        public void setContriller(GuildHallItemController controller)
        {
            _guildHallItemController = controller;
        }

        public void setItemIcon(Rs2.Protocol.GuildObjectInfo info, GuildHallItemDevelopmentList list)
        {
            DataCode.Value mineTemplateCode,nextTemplateCode;
            GuildHallTemplate template;

            _guildItemInfo = info;

            mineTemplateCode = GuildHallCode.makeCode(info.itemType ,info.lv);
            nextTemplateCode = GuildHallCode.makeCode(info.itemType ,info.lv+1);



            _guildHallItemDevelopmentList = list;

            template = GuildHallTable.instance.getTemplate(mineTemplateCode);

            _itemName.text = L10n.getDataCodeName(mineTemplateCode);
            _itemDesc.text = L10n.getDataCodeDesc(mineTemplateCode);

            _levelUpTime = template.levelUpTime * 60;

            // Only the object whose type matches the guild's objectId shows upgrade progress. Any
            // other object hides the time label and shows an empty bar.
            if(_account.guild.guildInfo.objectId == (byte)info.itemType)
            {
      
                GuildHallIconState iconState;

                _itemName.text =  L10n.getDataCodeName(nextTemplateCode);
                _itemDesc.text =  L10n.getDataCodeDesc(nextTemplateCode);

                _levelUpTimeLabel.enabled = true;

                iconState = _account.guild.guildInfo.getUpgradeState(info);

                // A state other than LevelUp or Complete leaves the bar value unchanged.
                if(iconState == GuildHallIconState.LevelUp)
                {
                    _updateTimeCountCoroutine = StartCoroutine(updateTimeCount());
                }
                else if(iconState == GuildHallIconState.Complete)
                {
                    _levelUpProgressBar.value = 1;
                }

            }
            else
            {
                _levelUpTimeLabel.enabled = false;
                _levelUpProgressBar.value = 0;
            }
        }

        IEnumerator updateTimeCount()
        {
            int nextLeftSecTime;

            while(true)
            {
                // Remaining seconds are the guild's upgrade end time minus the server time
                // converted to local time, truncated to an int.
                nextLeftSecTime = (int)_account.guild.guildInfo.upgradeEndTime.Subtract(TimeManager.serverTimeUTC.ToLocalTime()).TotalSeconds;

                _levelUpTimeLabel.text = GUITime.elapsedTimeToString(nextLeftSecTime);

                // Progress is the elapsed fraction: with _levelUpTime 600 and 150 seconds left, 1
                // - 150/600 = 0.75.
                _levelUpProgressBar.value = 1f - ((float)nextLeftSecTime / (float)_levelUpTime);
                    
                // The label and bar are updated before this check, so the last pass shows zero or
                // negative time. Then the loop ends and the bar is set to exactly 1.
                if(nextLeftSecTime <= 0)
                    break;

                yield return new WaitForSeconds(0.5f);
            }

            _levelUpTimeLabel.enabled = false;
            _levelUpProgressBar.value = 1;
            _updateTimeCountCoroutine = null;
        }

        public void gevGotoGuildItem()
        {
            GuildHallItem guildHallItme;

            guildHallItme = _guildHallItemController.getGuildHallItem(_guildItemInfo);

            // Returns without closing the list if the controller has no item for this info or the
            // item has no head message.
            if(guildHallItme == null)
                return;

            if(null == guildHallItme.headMessage)
                return;

            _guildHallItemDevelopmentList.gevClose();
            guildHallItme.headMessage.gevGotoItemPosition();
        }
    }
}
