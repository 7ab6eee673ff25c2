/*
 * Popup that reports a PvP league change after a season result. updateContents reads the account's
 * current league and its change, works out the previous league, and sets both grade icons. It
 * chooses up or down titles and messages and plays one of the icon animations. Awake must run
 * first, because it collects the animation names that updateContents picks from by index.
 * Confirming destroys the popup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class PvPLeagueGradePopup : MonoBehaviour
	{
		[System.Serializable]
		private struct GUIPvPLeagueGrade
		{
			public UILabel title;
			public UILabel updownInfo;
			public UISprite prevLeagueIcon;
			public UISprite leagueIcon;
			public Animation iconAnim;

            /// <summary>
            /// Meant to show extra information when it is needed.
            /// </summary>
            public UILabel updnwoInfoExtend;    //추가 정보가 필요한 경우 해당 레이블에 출력할 예정
		}
		[SerializeField]
		private GUIPvPLeagueGrade guiLinker;
        private List<string> animNames = new List<string>();

        /// <summary>
        /// Records the icon animation's states in iteration order. Index 0 plays for a promotion or
        /// no change, and index 1 plays for a demotion, so at least two states are needed.
        /// </summary>
        void Awake()
        {
			foreach (AnimationState item in guiLinker.iconAnim)
			{
				animNames.Add(item.name);
			}
		}

        public void updateContents()
        {
			var info = Singleton<Account>.instance.pvpRankInfo;
			uint league = info.league;

            // Derives the previous league from the current one and the change value, so both icons
            // can be shown side by side.
            uint prevLeague = ContentHelper.PvP.getPreviousLeague(league, info.leagueChange);
            guiLinker.prevLeagueIcon.spriteName = ContentHelper.PvP.getGradeSpriteName((int)prevLeague);

			guiLinker.leagueIcon.spriteName = ContentHelper.PvP.getGradeSpriteName((int)league);
            string currLeague = ContentHelper.PvP.getGradeName((int)league);

            int index = 0;

            // A lower league number than before counts as a demotion. The labels use NGUI color
            // tags around the league name and the up or down word.
            if (league < prevLeague)
            {
                index = 1;

                guiLinker.title.text = string.Format("{0} {1}", L10n.getText("txt_ui_pvp_league"), L10n.getText("txt_ui_pvp_down_grade"));
                guiLinker.updownInfo.text = string.Format(L10n.getText("txt_msg_pvp_change_league"),
                                             string.Format("[FCD240]{0}[-]", currLeague), string.Format("[F96363]{0}[-]", L10n.getText("txt_ui_pvp_down_grade")));
                guiLinker.updnwoInfoExtend.text = getLeagueUpDownInfo(prevLeague, league, false );
            }
            else if (prevLeague < league)
            {
                guiLinker.title.text = string.Format("{0} {1}", L10n.getText("txt_ui_pvp_league"), L10n.getText("txt_ui_pvp_up_grade"));
                guiLinker.updownInfo.text = string.Format(L10n.getText("txt_msg_pvp_change_league"),
                                             string.Format("[FCD240]{0}[-]", currLeague), string.Format("[A2F84E]{0}[-]", L10n.getText("txt_ui_pvp_up_grade")));

                // A promotion from league 0 gets no extra line. When the leagues are equal,
                // neither branch runs, the labels keep their old text, and animation 0 plays.
                if (prevLeague >= 1)
                {
                    guiLinker.updnwoInfoExtend.text = getLeagueUpDownInfo(prevLeague, league, true );
                }
                else
                {
                    guiLinker.updnwoInfoExtend.text = string.Empty;
                }
            }

			guiLinker.iconAnim.Play(animNames[index]);
        }

        /// <summary>
        /// When the PvP limited-content version reaches the configured threshold, the message
        /// includes a ratio read from the property table. Promotions out of league 1 and demotions
        /// out of league 6 have their own keys, and every other league uses the shared key. The
        /// arguments are previous name, ratio, current name. Below the threshold, an older template
        /// with only the two league names is used.
        /// </summary>
        private string getLeagueUpDownInfo( uint prevLeague, uint currLeague, bool isUp )
        {
            string currLeagueName = ContentHelper.PvP.getGradeName((int)currLeague);
            string prevLeagueName = ContentHelper.PvP.getGradeName((int)prevLeague);
            string upgradeTabSwitchRatio;

            if( PropertyTable.limitContentPvPNewVersion <= MonoSingleton<GameManager>.instance.getLimitedContentsVersion(Rs2.Protocol.LimitedContentsType.PvP) )
            {
                if( isUp )
                {
                    if( prevLeague == 1 )
                    {
                        upgradeTabSwitchRatio = PropertyTable.getUint32("ratio.pvp.up.league.bronze").ToString();
                    }
                    else
                    {
                        upgradeTabSwitchRatio = PropertyTable.getUint32("ratio.pvp.change.league.rest.grades").ToString();
                    }
                    return string.Format( L10n.getText("txt_msg_pvp_upgrade_league_info_2nd"), prevLeagueName, upgradeTabSwitchRatio, currLeagueName );
                }

                if( prevLeague == 6 )
                {
                    upgradeTabSwitchRatio = PropertyTable.getUint32("ratio.pvp.down.league.grandmaster").ToString();
                }
                else
                {
                    upgradeTabSwitchRatio = PropertyTable.getUint32("ratio.pvp.change.league.rest.grades").ToString();
                }
                return string.Format( L10n.getText("txt_msg_pvp_downgrade_league_info_2nd"), prevLeagueName, upgradeTabSwitchRatio, currLeagueName );
            }

            if( isUp )
            {
                return string.Format( L10n.getText("txt_msg_pvp_upgrade_league_info"), prevLeagueName, currLeagueName );
            }
            return string.Format( L10n.getText("txt_msg_pvp_downgrade_league_info"), prevLeagueName, currLeagueName );
        }

		/// <summary>
		/// Confirm button handler. It destroys the whole popup object rather than hiding it.
		/// </summary>
		public void gevConfirm()
		{
			Destroy(gameObject);
		}
	}
}
