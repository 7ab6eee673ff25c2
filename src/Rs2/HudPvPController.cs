/*
 * Drives the heads-up display of a two-player PvP duel through three panels: a ready screen, an
 * in-play HUD and a result screen. load builds the prefab once under the HUD's UIRoot, keeps it in
 * the static instance and points the ready-screen viewports at the given camera.
 * runDualReadyContents fills the ready panel from the multiplayer user list and plays its
 * animation. In multiplayer it freezes that animation after reporting readiness until
 * resumeDualReadyContents is called, then swaps to the play HUD and runs the caller's callback.
 * After play, startResultUI and updateMultiPvPClearReward fill the result panel, and the remaining
 * public handlers serve its buttons and send the matching server requests.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Rs2.Protocol;
using Rs2;

namespace Rs2
{
    public class HudPvPController : MonoBehaviour
    {
        /// <summary>
        /// Number of wins needed for the win bonus: setWinBonus lights cups up to it and enables
        /// the bonus once the count reaches it, gevGetWinBonus refuses to claim below it, and both
        /// bonus messages format it into their text.
        /// </summary>
        private const int maxWinRewardCount = 5;

        [System.Serializable]
        public class ReadyPortrait
        {
            public UILabel playerName;
            public UISprite icon;
            public UILabel levelLabel;
            public UILabel battlePoint;
            public UISprite typeIcon;

            public UILabel jobLabel;
            public GameObject gradeRoot;
            public UISprite pvpGrade;
            public UILabel pvpGradeLabel;

            /// <summary>
            /// Clears each text and sprite name so no prefab placeholder shows before update runs;
            /// unassigned widgets are skipped here, and gradeRoot is left untouched.
            /// </summary>
            public void initialize()
            {
                if (null != playerName)
                {
                    playerName.text = string.Empty;
                }
                if (null != icon)
                {
                    icon.spriteName = string.Empty;
                }
                if (null != levelLabel)
                {
                    levelLabel.text = string.Empty;
                }
                if (null != battlePoint)
                {
                    battlePoint.text = string.Empty;
                }
                if (null != typeIcon)
                {
                    typeIcon.spriteName = string.Empty;
                }

                if (null != jobLabel)
                {
                    jobLabel.text = string.Empty;
                }
                if (null != pvpGrade)
                {
                    pvpGrade.spriteName = string.Empty;
                }
                if (null != pvpGradeLabel)
                {
                    pvpGradeLabel.text = string.Empty;
                }
            }

            /// <summary>
            /// The private overload runs first because it blanks battlePoint; only afterwards is
            /// the battle power written, formatted with group separators and no decimals (12345.6
            /// becomes "12,346"). A grade of 0 means no league is shown, so the grade sprite and
            /// label keep their previous values, which initialize leaves empty.
            /// </summary>
            public void update(Rs2.Avatar avatar, PlayerTemplate playerTemplate, string name, int level, int grade)
            {
                update(playerTemplate, name, level);
                float battlePower = MonoSingleton<Rs2.GameManager>.instance.getAvatarBaseBattlePower(avatar);
                battlePoint.text = string.Format("{0} {1:N0}", L10n.getText("txt_ui_battlepower"), battlePower);
                if (grade != 0)
                {
                    pvpGrade.spriteName = ContentHelper.PvP.getGradeSpriteName(grade);
                    pvpGradeLabel.text = ContentHelper.PvP.getGradeName(grade);
                }
            }

            /// <summary>
            /// Unlike initialize, this overload does not null-check, so every widget it touches
            /// must be assigned in the inspector.
            /// </summary>
            private void update(PlayerTemplate playerTemplate, string name, int level)
            {
                // The name colour is forced to white only while the limit stored in PropertyTable
                // is greater than the PvP limited-contents version that GameManager reports;
                // otherwise the label keeps its prefab colour.
                if (PropertyTable.limitContentPvPNewVersion > MonoSingleton<GameManager>.instance.getLimitedContentsVersion(LimitedContentsType.PvP))
                {
                    playerName.color = Color.white;
                }
                playerName.text = name;
                icon.spriteName = playerTemplate.portraitName;
                levelLabel.text = string.Format("Lv{0}", level);
                battlePoint.text = string.Empty;
                typeIcon.spriteName = ContentHelper.Supporter.getMarkByType(playerTemplate.roleType);

                // The job name comes from a data code built from the job type and job step, which
                // is then localised.
                DataCode.Value jobDataCode = Rs2.PlayerCode.make(playerTemplate.jobType, playerTemplate.jobStepType);
                jobLabel.text = L10n.getDataCodeName(jobDataCode);
                // Each time the card is filled, the grade block is hidden and the icon's parent
                // object is made visible.
                gradeRoot.SetActive(false);
                this.icon.transform.parent.gameObject.SetActive(true);
            }
        }

        [System.Serializable]
        public class ReadySupporter
        {
            public GameObject root;

            public UITexture portrait;
            public UILabel level;
            public UILabel name;
            public UILabel battlePower;
            public UISprite roleType;

            /// <summary>
            /// Becomes true the first time update runs, and nothing in this class sets it back to
            /// false.
            /// </summary>
            public bool isUpdated { get; private set; }

            public void update(Supporter supporter)
            {
                NpcTemplate npcTemplate = supporter.npcTemplate;

                // The portrait texture is loaded by the NPC template's icon name, and the battle
                // power uses the same N0 format as the player card.
                portrait.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(npcTemplate.iconName);
                name.text            = L10n.getDataCodeName(npcTemplate.npcCode);
                level.text           = string.Format("Lv{0}", supporter.currentLevel);
                battlePower.text     = string.Format("{0} {1:N0}", L10n.getText("txt_ui_battlepower"), MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(supporter));
                roleType.spriteName = ContentHelper.Supporter.getMarkByType(npcTemplate.roleType);

                root.SetActive(true);
                isUpdated = true;
            }
        }

        [System.Serializable]
        public class GUIDualReady
        {
            [SerializeField] GameObject root;
            public ReadyPortrait blueTeamPlayerPortrait;

            public ReadySupporter[] blueTeamSupporters;
            public ReadyPortrait redTeamPlayerPortrait;
            public ReadySupporter[] redTeamSupporters;
            public Animation animation;
            public UIViewport[] viewPorts;
            public Transform[] vsCameras;

            /// <summary>
            /// Turning the panel on also hides eight HUD widgets through hideGameObjects. Turning
            /// it off only hides the root, and activateGameObjectsAtStartTime later shows top,
            /// topLeft, bottomLeft and bottomRight again.
            /// </summary>
            public void setActive(bool on)
            {
                root.SetActive(on);
                if (true == on)
                {
                    hideGameObjects();
                }
            }

            /// <summary>
            /// Builds an Avatar and looks up the player template from the user info, then fills the
            /// card of the given team. Any team other than blue or red fills nothing. Each
            /// supporter card is written only when its valid flag is set, so a team's supporter
            /// array needs two entries whenever supporter2 is valid.
            /// </summary>
            public void updateContents(MultiPlayUserInfo userInfo, TeamType teamType, int grade)
            {
                BaseAvatarInfo baseAvatarInfo = userInfo.avatarInfo;

                // The Avatar is built before the team check and also serves as the fallback source
                // of the name below.
                Avatar         avatar         = new Avatar(userInfo);
                PlayerTemplate playerTemplate = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(baseAvatarInfo.playerDataCode);
                string         userName       = userInfo.nickname;
                if (string.IsNullOrEmpty(userName))
                {
                    // 로컬로 유저정보를 탐색하여 보여준다.
                    userName = avatar.name;
                }

                if (teamType == TeamType.blue)
                {
                    blueTeamPlayerPortrait.update(avatar, playerTemplate, userName, (int)baseAvatarInfo.level, grade);
                    if(userInfo.isValidSupporter1 == true)
                    {
                        this.blueTeamSupporters[0].update(new Supporter(userInfo.supporter1));
                    }
                    if(userInfo.isValidSupporter2 == true)
                    {
                        this.blueTeamSupporters[1].update(new Supporter(userInfo.supporter2));
                    }
                }
                else if (teamType == TeamType.red)
                {
                    redTeamPlayerPortrait.update(avatar, playerTemplate, userName, (int)baseAvatarInfo.level, grade);
                    if(userInfo.isValidSupporter1 == true)
                    {
                        this.redTeamSupporters[0].update(new Supporter(userInfo.supporter1));
                    }
                    if(userInfo.isValidSupporter2 == true)
                    {
                        this.redTeamSupporters[1].update(new Supporter(userInfo.supporter2));
                    }
                }
            }

            void hideGameObjects()
            {
                HudWidgets hud = MonoSingleton<HudController>.instance.hudWidgets;
                hud.chatButton.SetActive(false);
                hud.gold.SetActive(false);
                hud.top.SetActive(false);
                hud.playTime.SetActive(false);
                hud.pauseButton.SetActive(false);
                hud.cpPotion.SetActive(false);
                hud.playerInfo.SetActive(false);
                hud.hpPotion.SetActive(false);
            }
        }

        [System.Serializable]
        public class GUIDualPlay
        {
            public GameObject root;
            public PlayerPortrait blueTeamPlayerPortrait;
            public PlayerPortrait redTeamPlayerPortrait;
            public SupporterPortrait[] remoteSupporters;

            public UILabel playTime;

            public Vector3 comboCounterPosition;
            public GameObject dragTargetSelectorPrefab;
        }

        /// <summary>
        /// Set to true when the ready sequence in runDualReadyContents completes and the play HUD
        /// has been shown; nothing in this class clears it.
        /// </summary>
        public bool isPlayFinished { get; private set; }

        [System.Serializable]
        public class GUIDualResult
        {
            [System.Serializable]
            public struct GUIPvPWinBonus
            {
                public GameObject   winBonusRoot;
                public GameObject[] winBonusCups;
                public GameObject[] winBonusCupFx;
                public UIButton     winBonusRewardButton;
                public GameObject   winBonusEnableMark;
                public UISprite     winBonusReward;
                public UILabel      winBonusRewardName;
            }

            public GameObject root;
            public GameObject scoreRoot;
            public UISprite result;

            public UISprite gradeImage;
            public UILabel gradeValue;

            public UILabel pointTitle;
            public UILabel pointValue;

            public GameObject winContinueRoot;
            public UILabel winCountinueLabel;

            public GameObject keepWinContinueRoot;
            public UILabel keepWinContinueCostLabel;

            public GameObject upgradedRoot;
            public UISprite beforeGradeImage;
            public UILabel beforeGradeValue;
            public UISprite afterGradeImage;
            public UILabel afterGradeValue;

            public UIButton retryButton;

            public SimpleAnimationEventHandler animEventHandler;

            /// <summary>
            /// Set by setWinBonus and read by animEventOccured to decide whether the win-bonus
            /// alert appears.
            /// </summary>
            bool enableWinBonus;

            public GUIPvPWinBonus winBonus;

            /// <summary>
            /// Always hides the keep-streak block and resets the bonus display with no reward code,
            /// which clears the reward name, hides the cups and disables the reward button. Only
            /// for a friendly dual does it go on to hide the score, the retry button and the whole
            /// bonus block.
            /// </summary>
            public void initialize()
            {
                this.keepWinContinueRoot.SetActive(false);
                initWinBonus(DataCode.Value.Invalid);

                if (false == StageType.isFriendlyDual(MonoSingleton<SceneManager>.instance.currentStageType))
                {
                    return;
                }
                scoreRoot.SetActive(false);
                retryButton.gameObject.SetActive(false);
                winBonus.winBonusRoot.SetActive(false);
            }

            public void update(PvPMyInfo afterPvPInfo, bool isWin, uint point)
            {
                // On a defeat, "Victory" in the sprite name is replaced by "Defeat", and
                // MakePixelPerfect resizes the sprite to the new image.
                if (isWin == false)
                {
                    this.result.spriteName = this.result.spriteName.Replace("Victory", "Defeat");
                    this.result.MakePixelPerfect();
                }
                // The streak label is cleared before the friendly-dual exit, so a friendly dual
                // shows no streak text and skips everything below.
                this.winCountinueLabel.text = string.Empty;
                if (true == MonoSingleton<SceneManager>.instance.isFriendlyDual)
                {
                    return;
                }
                int newLeague = (int)afterPvPInfo.league;
                this.gradeImage.enabled = true;
                this.gradeImage.spriteName = ContentHelper.PvP.getGradeSpriteName(newLeague);
                this.gradeValue.text = ContentHelper.PvP.getGradeName(newLeague);
                this.pointTitle.text = string.Format("PVP {0}", L10n.getText("txt_ui_winning_score"));
                this.pointValue.text = point.ToString();
                // The streak block is shown only when the streak is above one (2 shows it, 1 hides
                // it), but its label text is written either way.
                this.winContinueRoot.SetActive(1 < afterPvPInfo.winContinue);
                // 연승 횟수 갱신
                this.winCountinueLabel.text = string.Format(L10n.getText("txt_ui_win_continue!"), afterPvPInfo.winContinue);
                // The animation callback is subscribed only on this ranked path, so
                // animEventOccured never fires for a friendly dual result.
                this.animEventHandler.animationEvent += new SimpleAnimationEventHandler.AnimationEventFunc(this.animEventOccured);
                this.setWinBonus(afterPvPInfo, isWin);
            }

            /// <summary>
            /// The popup is shown only when the grade number rises. For example, 3 to 4 shows grade
            /// 3 before and grade 4 after, while an equal or lower grade hides it.
            /// </summary>
            public void updateUpgradeDisplay(int prevGrade, int nextGrade)
            {
                if (prevGrade < nextGrade)
                {
                    this.upgradedRoot.SetActive(true);

                    this.beforeGradeImage.spriteName = ContentHelper.PvP.getGradeSpriteName(prevGrade);
                    this.beforeGradeValue.text = ContentHelper.PvP.getGradeName(prevGrade);
                    this.afterGradeImage.spriteName = ContentHelper.PvP.getGradeSpriteName(nextGrade);
                    this.afterGradeValue.text = ContentHelper.PvP.getGradeName(nextGrade);
                }
                else
                {
                    this.upgradedRoot.SetActive(false);
                }
            }

            /// <summary>
            /// Uses the account's win count unless a win reward is already pending, in which case
            /// the count is forced to the maximum so every cup lights. The bonus is enabled once
            /// the count reaches the maximum.
            /// </summary>
            public void setWinBonus(PvPMyInfo pvpMyInfo, bool isWin)
            {
                int winCount;

                if (Singleton<Account>.instance.hasPvpWinReward == false)
                {
                    winCount = pvpMyInfo.winRewardCount;
                }
                else
                {
                    winCount = maxWinRewardCount;
                }

                enableWinBonus = (maxWinRewardCount <= winCount);

                DataCode.Value rewardCode = Singleton<Account>.instance.prevPvpRankRewardCode;

                // With a valid rank-reward code the reward icon is set here and its name after the
                // loop; without one, only the name is cleared and the icon sprite stays as it was.
                if (DataCode.Value.Invalid != rewardCode)
                {
                    winBonus.winBonusReward.spriteName = ContentHelper.Item.getIconName(rewardCode);
                }
                else
                {
                    winBonus.winBonusRewardName.text = string.Empty;
                }

                int i = 0;
                for (; i < winBonus.winBonusCups.Length; i++)
                {
                    // Cup i is lit when i is below winCount. With a count of 3, cups 0 to 2 light;
                    // with 0, none do. A cup's effect plays only when that cup is lit and this
                    // match was won.
                    bool isWinnedBonus = i <= (winCount - 1);
                    winBonus.winBonusCups[i].SetActive(isWinnedBonus);
                    winBonus.winBonusCupFx[i].SetActive((true == isWinnedBonus) && isWin);
                }

                if (DataCode.Value.Invalid != rewardCode)
                {
                    winBonus.winBonusRewardName.text = L10n.getDataCodeName(rewardCode);
                }
            }

            /// <summary>
            /// Hides every cup, though not the cup effects, shows the given reward's name or blanks
            /// it for Invalid, disables the reward button and hides the enable mark. It runs from
            /// initialize and again after a bonus has been claimed.
            /// </summary>
            public void initWinBonus(DataCode.Value rewardCode)
            {
                for(int i = 0; i < winBonus.winBonusCups.Length; i++)
                {
                    winBonus.winBonusCups[i].SetActive(false);
                }

                if(rewardCode != DataCode.Value.Invalid)
                {
                    winBonus.winBonusRewardName.text = L10n.getDataCodeName(rewardCode);
                }
                else
                {
                    winBonus.winBonusRewardName.text = string.Empty;
                }

                winBonus.winBonusRewardButton.enabled = false;

                winBonus.winBonusEnableMark.SetActive(false);
            }

            /// <summary>
            /// Runs on the result animation's event. It does nothing in a friendly dual. It shows
            /// the bonus alert when the bonus is enabled, then opens the post-reward notice only
            /// when the account has both the after-animation notice flag and a pending win reward
            /// set.
            /// </summary>
            private void animEventOccured()
            {
                if (MonoSingleton<SceneManager>.instance.isFriendlyDual)
                {
                    return;
                }
                if (enableWinBonus)
                {
                    AlertMessage.showPvPWinBonus();
                }
                Account account = Singleton<Account>.instance;
                if (account.noticeAfterClearAnimation == false)
                {
                    return;
                }
                if (account.hasPvpWinReward == false)
                {
                    return;
                }
                string message = string.Format(L10n.getText("txt_ui_pvp_max_win_bonus"), maxWinRewardCount);
                // Pressing Ok requests the mail list, and the PvP dialog is refreshed only after
                // that request completes.
                MonoSingleton<CommonPostRewardNoticeBox>.instance.showOk(message, L10n.getText("txt_msg_post_send_reward"), account.prevPvpRankRewardCode, delegate (PostRewardNoticeAction action)
                {
                    if (action == PostRewardNoticeAction.Ok)
                    {
                        account.reqUpdateMailList(delegate
                        {
                            DialogPVP.refresh(true);
                        });
                    }
                }, 0);

            }
        }
        /// <summary>
        /// The three panels, assigned in the prefab; Awake and every public method reach their
        /// widgets through these fields.
        /// </summary>
        [SerializeField] GUIDualPlay guiPlay;
        [SerializeField] GUIDualReady guiReady;
        [SerializeField] GUIDualResult guiResult;

        /// <summary>
        /// Blanks all four player portraits and resets the result panel so no placeholder content
        /// shows before the first update.
        /// </summary>
        private void Awake()
        {
            this.guiPlay.blueTeamPlayerPortrait.initialize();
            this.guiPlay.redTeamPlayerPortrait.initialize();
            this.guiReady.blueTeamPlayerPortrait.initialize();
            this.guiReady.redTeamPlayerPortrait.initialize();
            this.guiResult.initialize();
        }



        /// <summary>
        /// The rank info after the match, stored by updateMultiPvPClearReward. gevGetWinBonus
        /// dereferences it, so it must be set before the bonus button can be used.
        /// </summary>
        Rs2.Protocol.PvPMyInfo _myPvPInfo;

        /// <summary>
        /// Set by resumeDualReadyContents and polled by runDualReadyContents while the ready
        /// animation is frozen. This class never sets it back to false, so once set, a later wait
        /// passes at once.
        /// </summary>
        bool _shouldResumePlay;

        /// <summary>
        /// These properties pass straight through to the panel fields so outside code can reach
        /// them without the serialized panel objects.
        /// </summary>
        public SupporterPortrait[] remoteSupporters
        {
            get
            {
                return this.guiPlay.remoteSupporters;
            }
            set
            {
                this.guiPlay.remoteSupporters = value;
            }
        }

        public ReadySupporter[] blueTeamReadySupporeters
        {
            get
            {
                return this.guiReady.blueTeamSupporters;
            }
            set
            {
                this.guiReady.blueTeamSupporters = value;
            }
        }

        public ReadySupporter[] redTeamReadySupporeters
        {
            get
            {
                return this.guiReady.redTeamSupporters;
            }
            set
            {
                this.guiReady.redTeamSupporters = value;
            }
        }

        public UILabel playTime
        {
            get
            {
                return this.guiPlay.playTime;
            }
            set
            {
                this.guiPlay.playTime = value;
            }
        }

        /// <summary>
        /// React카메라 UIViewport 캐시
        /// </summary>
        public UIViewport[] viewPorts
        {
            get
            {
                return this.guiReady.viewPorts;
            }
        }

        /// <summary>
        /// 싱글톤 인스턴스
        /// </summary>
        public static HudPvPController instance { get; private set; }

        /// <summary>
        /// 리소스에서 HUD PvP UI를 로드합니다.
        /// </summary>
        /// <param name="guiCamera">React 카메라</param>
        /// <returns>HUD PvP UI 인스턴스</returns>
        public static HudPvPController load(Camera guiCamera)
        {
            // A second call returns the existing instance and ignores the camera argument.
            if (instance != null)
            {
                return instance;
            }

            GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("hud_pvp");

            if (prefab == null)
            {
                return null;
            }

            UIRoot uiRoot = MonoSingleton<HudController>.instance.GetComponentInChildren<UIRoot>();
            // The prefab is instantiated as a child of the UIRoot found under HudController, and
            // the HudPvPController on its root becomes the instance.
            GameObject hudRoot = NGUITools.AddChild(uiRoot.gameObject, prefab);
            instance = hudRoot.GetComponent<HudPvPController>();

            UIViewport[] viewPorts = instance.viewPorts;
            // Every ready-screen viewport renders from the camera passed in.
            for(int i = 0; i < viewPorts.Length; i++)
            {
                viewPorts[i].sourceCamera = guiCamera;
            }

            return instance;
        }

        /// <summary>
        /// Turning the HUD off only hides the play root. Turning it on also restores the start-time
        /// widgets, which re-activate the same root, and places the combo counter.
        /// </summary>
        public void startPlayUI(bool on)
        {
            this.guiPlay.root.SetActive(on);
            if (on == true)
            {
                this.activateGameObjectsAtStartTime(true);
                ComboCounter.instance.setPosition(this.guiPlay.comboCounterPosition);
            }
        }

        /// <summary>
        /// Fills the result panel at once, waits one second, then shows the grade-upgrade popup by
        /// comparing the league before and after the match. That popup step is skipped when there
        /// is no after-match info.
        /// </summary>
        public IEnumerator updateMultiPvPClearReward(Rs2.Protocol.PvPMyInfo beforePvPInfo, Rs2.Protocol.PvPMyInfo afterPvPInfo, bool isWin, uint point)
        {
            this._myPvPInfo = afterPvPInfo;
            this.guiResult.update(this._myPvPInfo, isWin, point);
            yield return new WaitForSeconds(1.0f);

            if (afterPvPInfo == null)
            {
                yield break;
            }

            this.guiResult.updateUpgradeDisplay((int)beforePvPInfo.league, (int)afterPvPInfo.league);
        }

        /// <summary>
        /// Switches from the ready or play panels to the result panel.
        /// </summary>
        public void startResultUI()
        {
            this.guiReady.setActive(false);
            this.guiPlay.root.SetActive(false);
            this.guiResult.root.SetActive(true);
        }

        /// <summary>
        /// Coroutine that runs the whole ready sequence. It disables input through InputManager
        /// when one exists, hides the start-time widgets and shows the ready panel before filling
        /// any cards.
        /// </summary>
        public IEnumerator runDualReadyContents(System.Action callback)
        {
            if (MonoSingleton<InputManager>.hasInstance())
            {
                MonoSingleton<InputManager>.instance.setEventHandlers(false, false);
            }

            this.activateGameObjectsAtStartTime(false);
            this.guiReady.setActive(true);

            // Cards are filled only when a MultiPlayManager exists; otherwise the animation plays
            // over the empty cards.
            if (MonoSingleton<Rs2.Multi.MultiPlayManager>.hasInstance())
            {
                // 나와 상대의 모습을 그린다.
                Account account = Singleton<Account>.instance;
                Rs2.Protocol.PvPMyInfo myPvPInfo = account.pvpRankInfo;
                Avatar avatar = account.activeAvatar;
                ulong avatarId = avatar.id;

                TeamType teamType = MonoSingleton<GameManager>.instance.teamType;

                Dictionary<ulong, Rs2.Protocol.MultiPlayUserInfo> userInfos = MonoSingleton<Rs2.Multi.MultiPlayManager>.instance.gameUserInfos;
                Dictionary<ulong, Rs2.Protocol.MultiPlayUserInfo>.Enumerator userInfoEnumerator = userInfos.GetEnumerator();

                while (userInfoEnumerator.MoveNext())
                {
                    KeyValuePair<ulong, MultiPlayUserInfo> userInfo = userInfoEnumerator.Current;
                    MultiPlayUserInfo readyUserInfo = userInfo.Value;

                    // The entry whose key matches the active avatar's id goes on this client's
                    // team with its league as the grade, or 0 without rank info. Every other entry
                    // goes on the opposite team with grade 0: if this client is red, the others
                    // are blue, and any other team puts them on red.
                    if (userInfo.Key == avatarId)
                    {
                        int gradeValue = 0;
                        if (myPvPInfo != null)
                        {
                            gradeValue = (int)myPvPInfo.league;
                        }
                        this.guiReady.updateContents(readyUserInfo, teamType, gradeValue);
                    }
                    else
                    {
                        TeamType otherTeamType = (teamType == TeamType.red) ? TeamType.blue : TeamType.red;
                        this.guiReady.updateContents(readyUserInfo, otherTeamType, 0);
                    }
                }
            }

            // Waits one frame before reading the clip's AnimationState.
            yield return null;

            AnimationState readyAnimation = this.guiReady.animation[this.guiReady.animation.clip.name];

            // In multiplayer the coroutine waits for the clip to start and reach 40%, reports
            // readiness through hudReadied, then freezes the clip at speed 0 until
            // resumeDualReadyContents is called and restores speed 1.
            if (true == MonoSingleton<GameManager>.instance.isMultiPlaying())
            {
                while (this.guiReady.animation.isPlaying == false)
                {
                    yield return null;
                }

                while (readyAnimation.normalizedTime < 0.4f)
                {
                    yield return null;
                }

                // 내 정보가 갱신되면, 전투 대기 상태로 전환한다.
                MonoSingleton<Rs2.Multi.MultiPlayManager>.instance.hudReadied();
                readyAnimation.speed = 0.0f;

                while (this._shouldResumePlay == false)
                {
                    yield return null;
                }

                readyAnimation.speed = 1.0f;
            }

            // Both modes wait for 90% of the clip, then hide the ready panel, restore the HUD, set
            // isPlayFinished and call the callback, which must not be null.
            while (readyAnimation.normalizedTime < 0.9f)
            {
                yield return null;
            }

            this.guiReady.setActive(false);
            this.activateGameObjectsAtStartTime(true);
            this.isPlayFinished = true;
            callback();
        }

        /// <summary>
        /// Shows or hides the four HUD corner and top widgets together with the play root.
        /// </summary>
        private void activateGameObjectsAtStartTime(bool on)
        {
            HudWidgets hud = MonoSingleton<HudController>.instance.hudWidgets;
            hud.top.SetActive(on);
            hud.topLeft.SetActive(on);
            hud.bottomLeft.SetActive(on);
            hud.bottomRight.SetActive(on);
            this.guiPlay.root.SetActive(on);
        }

        public void resumeDualReadyContents()
        {
            this._shouldResumePlay = true;
        }

        /// <summary>
        /// Any team other than blue, including none, returns the red portrait.
        /// </summary>
        public PlayerPortrait getPlayerPortrait(TeamType teamType)
        {
            return (teamType == TeamType.blue) ? this.guiPlay.blueTeamPlayerPortrait : this.guiPlay.redTeamPlayerPortrait;
        }

        /// <summary>
        /// Maps a touched object to a team by comparing it with each play portrait's icon sprite
        /// object. Anything else returns none.
        /// </summary>
        public TeamType getTeamType(GameObject go)
        {
            if (go == this.guiPlay.redTeamPlayerPortrait.iconSprite.gameObject)
            {
                return TeamType.red;
            }
            else if (go == this.guiPlay.blueTeamPlayerPortrait.iconSprite.gameObject)
            {
                return TeamType.blue;
            }

            return TeamType.none;
        }

        /// <summary>
        /// Asks the server to restore the win streak. On success the returned streak is copied into
        /// the account's rank info; on failure only the error is logged.
        /// </summary>
        void tryWinCountReturn()
        {
            Account account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.requestPvPWincontinueReturn(account.id, account.activeAvatar.id, delegate (RequestResultCode requestResultCode, PvPReturnWinContinue result, System.Action retryCallback)
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    account.pvpRankInfo.winContinue = (int)result.winContinue;
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
                }
            });
        }

        /// <summary>
        /// Hides the result panel, clears the play-try type and leaves for the lobby's PvP menu.
        /// </summary>
        public void gevRetry()
        {
            this.guiResult.root.SetActive(false);

            MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;

            MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.PvPMenu);
        }

        /// <summary>
        /// Clears the play-try type and leaves for the lobby with no sub-screen, leaving the result
        /// panel as it is.
        /// </summary>
        public void gevGoToLobby()
        {
            MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;

            MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.None);
        }

        /// <summary>
        /// Ends a friendly dual whose result cannot be used: the result panel is closed and play
        /// returns to the lobby, as the lobby button of the panel does.
        /// </summary>
        public void pvpDualEnd()
        {
            this.guiResult.root.SetActive(false);

            this.gevGoToLobby();
        }

        /// <summary>
        /// Closes the grade-upgrade popup shown by updateUpgradeDisplay.
        /// </summary>
        public void gevConfirmUpgraded()
        {
            this.guiResult.upgradedRoot.SetActive(false);
        }

        public void gevKeepWinContinue()
        {
            // The prompt shows the cost read from the property table next to the localised cash
            // name, and only a Yes answer sends the streak request.
            string msg = string.Format(L10n.getText("txt_ui_ask_keep_win_continue"), PropertyTable.getUint32("cost.keep.pvp.win.continue"), L10n.getText("txt_ui_cash"));
            MonoSingleton<CommonMessageBox>.instance.showOk(msg, (action) =>
            {
                if(action == MessageBoxAction.Yes)
                {
                    this.tryWinCountReturn();
                }
            });
        }

        public void gevGetWinBonus()
        {
            // Checks the stored after-match count, not the account's current info, and returns
            // without a request below the maximum.
            if (_myPvPInfo.winRewardCount < maxWinRewardCount)
            {
                return;
            }
            Account account = Singleton<Account>.instance;
            // 보상 요청 및 창 오픈.
            MonoSingleton<SessionManager>.instance.requestPvPWinReward(account.id, account.activeAvatar.id, delegate (RequestResultCode requestResultCode, PvPWinReward result, System.Action retryCallback)
            {
                // On success the claimed count resets to 0, the next reward code is stored, the
                // info is assigned back to the account, and the display is updated.
                if (SessionManager.isOK(requestResultCode))
                {
                    PvPMyInfo myPvPInfo = account.pvpRankInfo;

                    myPvPInfo.winRewardItemDataCode = result.nextRewardDataCode;
                    myPvPInfo.winRewardCount        = 0;

                    account.pvpRankInfo = myPvPInfo;

                    this.showWinBonusRewardInfo(result);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
                }
            });
        }

        /// <summary>
        /// Resets the cups to show the next reward, then shows one message of three lines: the
        /// max-win text, the claimed item's name and the sent-by-post text.
        /// </summary>
        private void showWinBonusRewardInfo(PvPWinReward result)
        {
            this.guiResult.initWinBonus(result.nextRewardDataCode);
            MonoSingleton<CommonMessageBox>.instance.showOk(string.Format("{0}\n{1}\n{2}", string.Format(L10n.getText("txt_ui_pvp_max_win_bonus"), maxWinRewardCount), L10n.getDataCodeName(result.item.itemDataCode), L10n.getText("txt_msg_post_send_reward")), null);
        }

        /// <summary>
        /// Opens the chat dialog if closed, or closes it if open.
        /// </summary>
        public void gevOpenChatDialog()
        {
            MonoSingleton<ChatManager>.instance.toggleChatDialog();
        }
    }
}
