/*
 * Drives the guild total war lobby dialog: it shows the leader avatar and three team stands, and
 * switches between a cooperation panel and a competition panel. Both panels are fed by server
 * requests, and the replies are cached in fields. Entering a battle runs through a chain of
 * checks: the party is checked for emptiness, the late-night entry window is checked, tickets are
 * bought if none remain, and gold and item limits are checked. After that the party is saved if
 * needed and the start request is sent. Several callbacks run this chain, and each step only moves
 * on to the next one on success.
 */
using System;
using Rs2.Protocol;

namespace Rs2
{
    public class DialogGuildTotalWarLobby : DialogBase
    {
        [UnityEngine.SerializeField]
        private UnityEngine.Transform[] _teamStand;
        [UnityEngine.SerializeField]
        private UnityEngine.Transform _avatarCardTransform;
        [UnityEngine.SerializeField]
        private UILabel _levelLabel;
        [UnityEngine.SerializeField]
        private UILabel _accountNickLabel;
        [UnityEngine.SerializeField]
        private UILabel _guildTotalWarStartButtonLabel;
        [UnityEngine.SerializeField]
        private GuildTotalWarCooperation _guildTotalWarCooperation;
        [UnityEngine.SerializeField]
        private GuildTotalWarCompetition _guildTotalWarCompetition;
        [UnityEngine.SerializeField]
        private UIToggle[] _guildTab;
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject[] _guildTabNewIcon;
        [UnityEngine.SerializeField]
        private UILabel _autoSkillCost;
        [UnityEngine.SerializeField]
        private UIToggle _autoSkillToggle;
        #region pet
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject[] enablePetContent;
        public UnityEngine.GameObject petCautionAP;
        #endregion pet

        private UnityEngine.GameObject _avatarCardObject;
        /// <summary>
        /// Cached icon objects, so that repeated setTeamIcons calls can hand the same slot back to
        /// GUIObject.activate by reference.
        /// </summary>
        private UnityEngine.GameObject[] _teamIconObjects;
        private TotalWarTeamIcon[] _teamIcons;

        private SupporterManager _supporterManager;
        private Account _account;

        /// <summary>
        /// Stays Invalid until a cooperation info reply arrives; gevShowGuildCooperation uses its
        /// validity to decide whether cached cooperation data can be shown without a new request.
        /// </summary>
        private DataCode.Value _guildTotalWarCode;
        private int _rewardCount;
        private int _maxReceivableReward;
        /// <summary>
        /// Summed from the cooperation damage list: the player's own entry goes here and every
        /// entry is added into _guildTotalDamage.
        /// </summary>
        private UInt64 _playerTotalDamage;
        private UInt64 _guildTotalDamage;
        private UInt32 _weeklyGuildTotalDamage;
        /// <summary>
        /// A nonzero current or previous rank makes gevShowGuildCompetition reuse the cached
        /// competition data instead of asking the server again.
        /// </summary>
        private int _guildRank;
        private int _prevRank;

        private int _remainTicketCount;
        /// <summary>
        /// Server value treated as a flag: anything above zero means a previous battle exists,
        /// which gates the competition reward icon.
        /// </summary>
        private int _hasPrevBattle;

        /// <summary>
        /// Entry window edges, computed once in Awake from the server date at that moment: 23:00,
        /// 23:30 and the following midnight.
        /// </summary>
        private DateTime alertEnterTimeStart;
        private DateTime limitEnterTimeStart;
        private DateTime limitEnterTimeEnd;

        public DialogGuildTotalWarLobby()
        {
        }

        /// <summary>
        /// Caches the singletons, fixes the entry window times and sizes the team icon arrays
        /// before any activation uses them.
        /// </summary>
        void Awake()
        {
            _supporterManager = Singleton<SupporterManager>.instance;
            _account = Singleton<Account>.instance;

            {
                DateTime currentTime = TimeManager.serverTime;
                // For example, a server time of 14:20 on some day gives an alert at 23:00 that
                // day, a limit start at 23:30 and a limit end at 00:00 the next day.
                alertEnterTimeStart = currentTime.Date.AddHours(23);
                limitEnterTimeStart = currentTime.Date.AddHours(23).AddMinutes(30);
                limitEnterTimeEnd = currentTime.Date.AddDays(1);
            }

            int weeklyTeamCount = _teamStand.Length;
            _teamIconObjects = new UnityEngine.GameObject[weeklyTeamCount];
            _teamIcons = new TotalWarTeamIcon[weeklyTeamCount];

            #region pet
            // The pet objects are optional, so a null array just skips the toggle; each object is
            // shown or hidden by the global pet setting.
            if (enablePetContent != null)
            {
                for (int i = 0; i < enablePetContent.Length; i++)
                {
                    enablePetContent[i].SetActive(PropertyTable.enablePetContent);
                }
            }
            #endregion pet
        }

        /// <summary>
        /// Runs on every activation. It restores the auto skill toggle, rebuilds the team icons,
        /// selects the cooperation tab and warns about the entry time limit if needed.
        /// </summary>
        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            init(L10n.getText("txt_ui_guild_totalwar"), gameObject);

            uint guildTotalWarEnterCostAmount = PropertyTable.autoSkillCost;
            _autoSkillCost.text = guildTotalWarEnterCostAmount.ToString();

            // The toggle is only restored as on when the saved preference is on and the player can
            // still pay the auto skill gold cost; otherwise it is forced off.
            if (isUseAutoSkill() && _account.hasEnoughGold(guildTotalWarEnterCostAmount))
            {
                _autoSkillToggle.Set(true, true);
            }
            else
            {
                _autoSkillToggle.Set(false, true);
            }

            setTeamIcons();
            _guildTab[0].Set(true, true);
            gevShowGuildCooperation();

            {
                // The bottom warning shows only between 23:00 and the next midnight of the day
                // fixed in Awake; before 23:00 the alert span is still positive, and after
                // midnight the limit span is no longer positive.
                TimeSpan alertEnterTime = alertEnterTimeStart.Subtract(TimeManager.serverTime);
                if (alertEnterTime.Ticks <= 0)
                {
                    TimeSpan limitEnterTime = limitEnterTimeEnd.Subtract(TimeManager.serverTime);
                    if (limitEnterTime.Ticks > 0)
                    {
                        AlertMessage.showBottomMessage(
                            L10n.getText("txt_msg_guild_totalwar_time_limit"),
                            Colors.alertCampfireTitleColor,
                            1.0f
                        );
                    }
                }
            }

            #region pet
            updatePetCautionAPFlag();
            #endregion
        }

        /// <summary>
        /// Leaving the dialog saves any unsaved party edits, with no callback, so swaps made here
        /// are not lost.
        /// </summary>
        public override void onDeactivateDialogMenu()
        {
            base.onDeactivateDialogMenu();

            if (_supporterManager.isGuildTotalWarPartyChanged() == true)
            {
                _supporterManager.reqSaveGuildTotalWarParty(null);
            }
        }

        /// <summary>
        /// Clears the cached cooperation data, then fills the leader card; since _guildTotalWarCode
        /// becomes Invalid, the next cooperation view fetches fresh data.
        /// </summary>
        public void open()
        {
            resetGuildTotaWarLobbyInfo();
            setGuildTotalWarLeaderInfo();
        }

        /// <summary>
        /// Fetches general info and the damage list in sequence, then redraws the cooperation
        /// panel.
        /// </summary>
        public void refreshCoopInfo()
        {
            reqGetGuildTotalWarInfo(delegate()
            {
                openGuildTotalWarCoopInfo();
            });
        }

        /// <summary>
        /// Updates only the reward count, for example after a reward is claimed, and redraws from
        /// cached totals without a server call.
        /// </summary>
        public void refreshCoopInfo(int rewardCount)
        {
            _rewardCount = rewardCount;
            openGuildTotalWarCoopInfo();
        }

        public void refreshCompeteInfo()
        {
            reqGetGuildTotalWarCompeteLobbyInfo(delegate()
            {
                openGuildTotalWarCompeteInfo();
            });
        }

        /// <summary>
        /// Refreshes the tab icon and ticket label before swapping panels, so the cooperation panel
        /// opens with the current counts.
        /// </summary>
        private void openGuildTotalWarCoopInfo()
        {
            setCoopRewardNewIconInfo();
            setGuildTotalWarRemainCountInfo();

            _guildTotalWarCompetition.close();
            _guildTotalWarCooperation.open(_rewardCount, _maxReceivableReward, _playerTotalDamage, _guildTotalDamage, this);
        }

        private void openGuildTotalWarCompeteInfo()
        {
            _guildTotalWarCooperation.close();
            _guildTotalWarCompetition.open(_weeklyGuildTotalDamage, _guildRank, _prevRank, (_hasPrevBattle > 0), this);
        }

        private void setGuildTotalWarLeaderInfo()
        {
            // Reuses or creates the mini avatar card under its anchor and fills it from the active
            // avatar.
            AvatarCard avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", _avatarCardTransform);
            avatarCard.setAvatarCard(_account.activeAvatar, false, PartyType.None, true);

            _levelLabel.text = "Lv" + _account.activeAvatar.currentLevel;
            _accountNickLabel.text = _account.accountNick;
        }

        private void setGuildTotalWarRemainCountInfo()
        {
            string format = L10n.getText("txt_ui_guild_totalwar_enter_2");
            // The localized format receives the remaining tickets and the configured maximum as
            // its two arguments.
            _guildTotalWarStartButtonLabel.text = String.Format(format, _remainTicketCount, PropertyTable.countMaxGuildTotalWarTicket);
        }

        private void setCoopRewardNewIconInfo()
        {
            // The icon is lit while _rewardCount is at most _maxReceivableReward; for example, a
            // count of 2 with a max index of 2 lights it, and a count of 3 hides it.
            _guildTabNewIcon[0].SetActive((_rewardCount < _maxReceivableReward + 1) ? true : false);
        }

        /// <summary>
        /// Lights the competition tab icon when a reward date is recorded, that date falls before
        /// the start of the current week, and a previous battle exists.
        /// </summary>
        private void setCompeteRewardNewIconInfo()
        {
            if (Singleton<Account>.instance.guildTotalWarCompeteRewardDate == DateTime.MinValue)
            {
                _guildTabNewIcon[1].SetActive(false);
                return;
            }

            DateTime now = TimeManager.serverTime;
            // Sunday is remapped from 0 to 7 so that weeks start on Monday: on a Sunday, stepping
            // back 6 days lands on Monday, and on a Wednesday (3), stepping back 2 days also lands
            // on Monday.
            int dayOfWeek = (int)now.DayOfWeek;
            if (dayOfWeek == 0)
            {
                dayOfWeek = 7;
            }

            // Taking Date gives Monday at 00:00, so a reward date any time before that Monday
            // counts as an earlier week.
            DateTime nowWeek = now.AddDays(-(dayOfWeek - 1)).Date;
            TimeSpan rewardDayAgo = nowWeek.Subtract(_account.guildTotalWarCompeteRewardDate);
            _guildTabNewIcon[1].SetActive(rewardDayAgo.Ticks > 0 ? (_hasPrevBattle > 0) : false);
        }

        /// <summary>
        /// First makes sure every stand has an icon, then walks the three party types in enum order
        /// and maps each one to an icon index.
        /// </summary>
        private void setTeamIcons()
        {
            int teamMaxCount = _teamStand.Length;
            for (int teamCount = 0; teamCount < teamMaxCount; ++teamCount)
            {
                _teamIcons[teamCount] = GUIObject.activate<TotalWarTeamIcon>(ref _teamIconObjects[teamCount], "TotalWarTeamIcon", _teamStand[teamCount]);
            }

            PartyType partyType = PartyType.GuildTotalWarParty1;
            while (partyType <= PartyType.GuildTotalWarParty3)
            {
                // Party1 maps to index 0, Party2 to 1 and Party3 to 2, which relies on the three
                // party values being consecutive in the enum.
                int idx = (int)partyType - (int)PartyType.GuildTotalWarParty1;
                RaidParty party = _supporterManager.getGuildTotalWarParty(partyType);
                _teamIcons[idx].setAvatars(partyType, party);
                partyType = partyType + 1;
            }
        }

        private bool isUseAutoSkill()
        {
            bool isUse = false;

            isUse = _account.isUseAutoSkill(AutoValueType.GuildTotalWar);

            return isUse;
        }

        private void setAutoSkill(bool value)
        {
            _account.saveAutoSkill(AutoValueType.GuildTotalWar, value);
        }

        /// <summary>
        /// Clears the cooperation values only; ranks, weekly damage and _hasPrevBattle keep their
        /// earlier values.
        /// </summary>
        private void resetGuildTotaWarLobbyInfo()
        {
            _guildTotalWarCode = DataCode.Value.Invalid;
            _rewardCount = 0;
            _maxReceivableReward = 0;
            _playerTotalDamage = 0;
            _guildTotalDamage = 0;
            _remainTicketCount = 0;
        }

        #region pet
        /// <summary>
        /// Shows the pet caution marker when the main pet or the sub pet, whichever exist, has an
        /// active point of 3 or less; with no pets it is hidden.
        /// </summary>
        private void updatePetCautionAPFlag()
        {
            bool isPetActivePointErr = false;
            if (Singleton<Account>.instance.mainPet != null)
            {
                isPetActivePointErr |= Singleton<Account>.instance.mainPet.activePoint <= 3;
            }
            if (Singleton<Account>.instance.subPet != null)
            {
                isPetActivePointErr |= Singleton<Account>.instance.subPet.activePoint <= 3;
            }

            petCautionAP.SetActive(isPetActivePointErr);
        }
        #endregion pet

        /// <summary>
        /// On success it replaces the cached cooperation values, updates the competition icon, and
        /// then chains into the damage list request, which is the one that finally runs callback.
        /// </summary>
        private void reqGetGuildTotalWarInfo(Action callback)
        {
            MonoSingleton<SessionManager>.instance.getGuildTotalWarInfo(_account.id, delegate(RequestResultCode requestResultCode, GuildTotalWarInfo value, Action retryCallback)
                {
                    // On a failed result, control passes to the session manager's error handling
                    // with the retry callback, and neither this chain nor the callback continues.
                    if (!SessionManager.isOK(requestResultCode))
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                        return;
                    }

                    // The reset zeroes both damage totals, which the damage list handler relies on
                    // because it adds onto _guildTotalDamage instead of assigning it.
                    resetGuildTotaWarLobbyInfo();

                    _guildTotalWarCode = value.guildTotalWarCode;
                    _rewardCount = value.rewardCount;

                    _remainTicketCount = value.ticket;
                    _hasPrevBattle = value.hasPrevBattle;
                    setCompeteRewardNewIconInfo();

                    reqGetGuildTotalWarCoopDamageList(callback);
                });
        }

        private void reqGetGuildTotalWarCoopDamageList(Action callback)
        {
            MonoSingleton<SessionManager>.instance.getGuildTotalWarCoopDamageList(_account.id, delegate(RequestResultCode requestResultCode, GuildTotalWarCoopDamageList value, Action retryCallback)
                {
                    if (!SessionManager.isOK(requestResultCode))
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                        return;
                    }

                    // For example, entries of 100 for this account and 250 for another give a
                    // player total of 100 and a guild total of 350.
                    int count = 0;

                    count = value.totalDamageList.Count;

                    for (int i = 0; i < count; ++i)
                    {
                        Rs2.Protocol.GuildTotalWarDamageInfo damageInfo = value.totalDamageList[i];
                        if ((ulong)damageInfo.accountId == _account.id)
                        {
                            _playerTotalDamage = (UInt64)damageInfo.totalDamage;
                        }
                        _guildTotalDamage += (UInt64)damageInfo.totalDamage;
                    }

                    // The highest reward index reachable with the summed guild damage, later
                    // compared with _rewardCount to decide the tab icon.
                    _maxReceivableReward = BaseDataTable<GuildTotalWarCoopRewardTable, GuildTotalWarCoopRewardTemplate, DataCode.Value>.instance.getRewardMaxIndex(_guildTotalDamage);

                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// After the server confirms the purchase, the price is deducted locally through
        /// usePaymentMethod before the continuation runs.
        /// </summary>
        private void reqBuyGuildTotalWarTicket(PaymentMethod paymentMethod, UInt32 cost, Action callback)
        {
            MonoSingleton<SessionManager>.instance.buyGuildTotalWarTicket(_account.id, paymentMethod, delegate(RequestResultCode requestResultCode, PublicResult value, Action retryCallback)
                {
                    if (!SessionManager.isOK(requestResultCode))
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                        return;
                    }

                    usePaymentMethod(paymentMethod, cost);

                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        private void pushGameConfigToUse(ConsumableItemType.Value type, UInt32 amount)
        {
            MonoSingleton<ContentManager>.instance.pushGameConfigToUse(type, amount);
        }

        /// <summary>
        /// Only Cash and SubCash lead to a local deduction; any other payment method passes through
        /// without one.
        /// </summary>
        private void usePaymentMethod(PaymentMethod paymentMethod, UInt32 amount)
        {
            switch (paymentMethod)
            {
                case PaymentMethod.Cash:
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.Cash, amount);
                    }
                    break;
                case PaymentMethod.SubCash:
                    {
                        pushGameConfigToUse(ConsumableItemType.Value.SubCash, amount);
                    }
                    break;
                default:
                    break;
            }
        }

        private void reqGetGuildTotalWarCompeteLobbyInfo(Action callback)
        {
            MonoSingleton<SessionManager>.instance.getGuildTotalWarCompetLobbyInfo(_account.id, delegate(RequestResultCode requestResultCode, GuildTotalWarCompetLobbyInfo value, Action retryCallback)
                {
                    if (!SessionManager.isOK(requestResultCode))
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                        return;
                    }

                    // Stores the current rank, the weekly damage and the previous rank for the
                    // competition panel; the damage is narrowed to a 32 bit value.
                    _guildRank = value.rank;

                    _weeklyGuildTotalDamage = (uint)value.totalDamage;

                    _prevRank = value.prevRank;

                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// With no tickets left, it offers a purchase priced in SubCash or Cash and continues to
        /// the ready check after a successful buy; any other choice ends the flow.
        /// </summary>
        private void checkGuildTotalWarTicket()
        {
            if (_remainTicketCount <= 0)
            {
                MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(
                PaymentMethod.SubCash,
                PropertyTable.costGuildTotalWarRetrySubcash,
                PaymentMethod.Cash,
                PropertyTable.costGuildTotalWarRetryCash,
                L10n.getText("txt_ui_guild_totalwar_enter_title"),
                L10n.getText("txt_msg_guild_totalwar_out_of_ticket"),
                delegate(PaymentMessageBoxAction action)
                {
                    if (action == PaymentMessageBoxAction.UsePaymentType1)
                    {
                        reqBuyGuildTotalWarTicket(PaymentMethod.SubCash, PropertyTable.costGuildTotalWarRetrySubcash, delegate()
                        {
                            checkReadyToGuildTotalWar();
                        });
                    }
                    else if (action == PaymentMessageBoxAction.UsePaymentType2)
                    {
                        reqBuyGuildTotalWarTicket(PaymentMethod.Cash, PropertyTable.costGuildTotalWarRetryCash, delegate()
                        {
                            checkReadyToGuildTotalWar();
                        });
                    }
                }
                );
            }
            else
            {
                checkReadyToGuildTotalWar();
            }
        }

        /// <summary>
        /// The last gate before starting: the gold check for auto skill, then two item maximum
        /// checks, then saving the preference and the party.
        /// </summary>
        private void checkReadyToGuildTotalWar()
        {
            // Gold is only required while the auto skill toggle is on.
            if (_autoSkillToggle.value && !_account.hasEnoughGold(PropertyTable.autoSkillCost))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), null);
                return;
            }

            DataCode.Value guildTotalWarEnterCostCode = ConsumableItemCode.getDataCode(9, 101);
            DataCode.Value guildPointCode = ConsumableItemCode.getDataCode(9, 102);

            // The second check runs inside the first check's continuation, so both must pass
            // before anything is saved or started.
            ContentHelper.Item.checkMaxAmountProperty(guildTotalWarEnterCostCode, 0, delegate()
            {
                ContentHelper.Item.checkMaxAmountProperty(guildPointCode, 0, delegate()
                {
                    // The toggle choice is stored only once entry is certain, not when the player
                    // flips it.
                    setAutoSkill(_autoSkillToggle.value);

                    // A changed party must be saved before starting, so the start request runs in
                    // the save callback.
                    if (_supporterManager.isGuildTotalWarPartyChanged() == true)
                    {
                        _supporterManager.reqSaveGuildTotalWarParty(delegate()
                            {
                                reqStartGuildTotalWar();
                            }
                        );
                    }
                    else
                    {
                        reqStartGuildTotalWar();
                    }
                });
            });
        }

        /// <summary>
        /// The battle code comes from the server day of week (0 for Sunday up to 6), and auto
        /// transform is always sent as off.
        /// </summary>
        private void reqStartGuildTotalWar()
        {
            DataCode.Value guildTotalWarCode = GuildTotalWarCode.makeCode((int)TimeManager.serverTime.DayOfWeek);
            bool useAutoSkill = _autoSkillToggle.value;
            bool useAutoTransform = false;

            // The start request only runs after the pet active point warning popup continues.
            MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(false, () =>
            {
                MonoSingleton<SessionManager>.instance.startGuildTotalWar(_account.id, _account.activeAvatar.id, guildTotalWarCode, useAutoSkill, useAutoTransform, delegate(RequestResultCode requestResultCode, GuildTotalWarStartResult value, Action retryCallback)
                {
                    if (!SessionManager.isOK(requestResultCode))
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                        return;
                    }

                    // On success it marks the party group for the fight, takes the server's
                    // remaining ticket count and sets the in-game pet, all before the scene
                    // starts.
                    _supporterManager.setGuildTotalWarGroupToFight();

                    _remainTicketCount = value.leftTicket;

                    GameManager gameManager = MonoSingleton<GameManager>.instance;

                    Singleton<Account>.instance.setInGamePet(value.pet);
                    gameManager.playGame(value.sceneCode, useAutoSkill, TeamType.none);

                    // The code is stored on the game manager after playGame is called.
                    gameManager.currentGuildTotalWarCode = guildTotalWarCode;
                });
            });
        }

        #region UIEvent_
        public void gevEditGuildTotalWarParty()
        {
            // Does nothing when no dialog menu manager exists; otherwise it opens the editor at
            // the first party.
            if (MonoSingleton<DialogMenuManager>.hasInstance() == false)
                return;

            MonoSingleton<DialogMenuManager>.instance.openGuildTotalWarEditParty(PartyType.GuildTotalWarParty1);
        }

        /// <summary>
        /// Swaps the two parties in the supporter manager and redraws the icons; the change is
        /// saved later when the dialog closes or the battle starts.
        /// </summary>
        public void gevSwapTeam1Team2()
        {
            _supporterManager.swapGuildTotalWarParty(PartyType.GuildTotalWarParty1, PartyType.GuildTotalWarParty2);
            setTeamIcons();
        }

        public void gevSwapTeam2Team3()
        {
            _supporterManager.swapGuildTotalWarParty(PartyType.GuildTotalWarParty2, PartyType.GuildTotalWarParty3);
            setTeamIcons();
        }

        /// <summary>
        /// Cached data is used when a valid code has been received; otherwise both cooperation
        /// requests run first.
        /// </summary>
        public void gevShowGuildCooperation()
        {
            if (DataCode.isValid(_guildTotalWarCode) == true)
            {
                openGuildTotalWarCoopInfo();
            }
            else
            {
                refreshCoopInfo();
            }
        }

        /// <summary>
        /// If both ranks are zero, for example for a guild with no ranking yet, every visit to this
        /// tab asks the server again.
        /// </summary>
        public void gevShowGuildCompetition()
        {
            if (_guildRank != 0)
            {
                openGuildTotalWarCompeteInfo();
                return;
            }

            if (_prevRank != 0)
            {
                openGuildTotalWarCompeteInfo();
                return;
            }

            refreshCompeteInfo();
        }

        /// <summary>
        /// Called when the toggle changes: if gold is short and the toggle is now on, a message is
        /// shown and closing it switches the toggle back off.
        /// </summary>
        public void gevUseAutoSkill()
        {
            if (!_account.hasEnoughGold(PropertyTable.autoSkillCost))
            {
                if (_autoSkillToggle.value)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(
                        L10n.getText("txt_msg_not_enough_gold"),
                        delegate(MessageBoxAction action)
                        {
                            _autoSkillToggle.Set(false, true);
                        }
                    );
                }
            }
        }

        public void gevAutoSkillSetting()
        {
            MonoSingleton<AutoSkillSettingController>.instance.openAutoSkillSetting(base.transform.parent);
        }

        /// <summary>
        /// An empty party needs a Yes confirmation before the time check; a non-empty party goes
        /// straight to it.
        /// </summary>
        public void gevGotoGuildTotalWar()
        {
            if (_supporterManager.isGuildTotalWarPartyEmpty())
            {
                string message;
                message = L10n.getText("txt_msg_guild_totalwar_party_empty");
                MonoSingleton<CommonMessageBox>.instance.showYesNo(message, delegate(MessageBoxAction action)
                {
                    if (action == MessageBoxAction.Yes)
                    {
                        checkGuildTotalWarTime();
                    }
                });
                return;
            }

            checkGuildTotalWarTime();
        }

        /// <summary>
        /// Sorts the current time into a window. Before 23:00 it goes straight to the ticket check.
        /// From 23:00 to midnight it asks for confirmation first. From midnight on it proceeds
        /// again.
        /// </summary>
        private void checkGuildTotalWarTime()
        {
            const int errorResult_Disable = 0;
            const int errorResult_LastDay = 1;

            int errorResult = 0;
            string message = "";

            DateTime currentTime;
            TimeSpan alertEnterTime;
            TimeSpan limitEnterTime;

            errorResult = errorResult_Disable;
            currentTime = TimeManager.serverTime;
            alertEnterTime = alertEnterTimeStart.Subtract(currentTime);

            if (alertEnterTime.Ticks <= 0)
            {
                errorResult = errorResult_LastDay;
                message = L10n.getText("txt_msg_guild_totalwar_time_limit");
            }

            switch (errorResult)
            {
                case errorResult_Disable:
                    {
                        checkGuildTotalWarTicket();
                    }
                    break;

                case errorResult_LastDay:
                    {
                        // Between 23:00 and midnight, a Yes only proceeds if it is still before
                        // 23:30 when pressed; for example, Yes at 23:10 continues, while Yes at
                        // 23:40 does nothing.
                        limitEnterTime = limitEnterTimeEnd.Subtract(currentTime);
                        if (limitEnterTime.Ticks <= 0)
                        {
                            checkGuildTotalWarTicket();
                        }
                        else
                        {
                            MonoSingleton<CommonMessageBox>.instance.showYesNo(
                                message,
                                delegate(MessageBoxAction action)
                                {
                                    if (action == MessageBoxAction.Yes)
                                    {
                                        // The time is read again here because the player may
                                        // answer the prompt well after it was shown.
                                        TimeSpan limitEnterStartTime = limitEnterTimeStart.Subtract(TimeManager.serverTime);
                                        if (limitEnterStartTime.Ticks > 0)
                                        {
                                            checkGuildTotalWarTicket();
                                        }
                                    }
                                }
                            );
                        }
                    }
                    break;
            }
        }

        #region pet
        public void gevPetManagement()
        {
            MonoSingleton<DialogMenuManager>.instance.openPetManagement();
        }
        #endregion pet

        public void gevShowHelp()
        {
            // Opens the help page for the guild total war tutorial category.
            openHelpPage(Protocol.TutorialCategory.guildTotalwar);
        }

        #endregion UIEvent_
    }
}
