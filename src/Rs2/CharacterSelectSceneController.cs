/*
 * Runs the character select screen: it loads the account and its avatars from the server, shows
 * one slot per character slot and a 3D preview of the selected avatar, and sends the player on to
 * the lobby, the tutorial or character creation. On Start it either reuses account data already
 * held by the Account singleton or requests it; the reply fills Account and, once account settings
 * load, a coroutine issues follow-up requests in groups and enables the start button at the end.
 * Slot building, avatar selection, delayed emotes and the base info chain each run as coroutines
 * kept in fields, so starting one again stops the previous run and OnDisable stops all four.
 * Delete, create and start actions come from UI event handlers whose names begin with gev.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Rs2;
using Rs2.Protocol;
using DarkTonic.MasterAudio;

namespace Rs2
{

    public class CharacterSelectSceneController : MonoBehaviour
    {
        /// <summary>
        /// Serialized references set in the scene; the code uses them directly without null checks,
        /// except startButton in updateButtonState.
        /// </summary>
        [SerializeField] UIRoot uiRoot;
        /// <summary>
        /// Its transform is passed to initializeForGui for every preview model that loadModel
        /// creates.
        /// </summary>
        [SerializeField] GameObject showWindowPosition;
        /// <summary>
        /// Activated when the account reply has no nickname; that path stores the reply in
        /// saveAccountInfoTemp for setAvatarInfoAfterSettingNick.
        /// </summary>
        [SerializeField] GameObject dlgNickName;
        /// <summary>
        /// Second step of deletion, opened after the yes/no box; Back closes it instead of quitting
        /// while it is active.
        /// </summary>
        [SerializeField] GameObject dlgDeleteAvatar;
        /// <summary>
        /// Its value must equal the active avatar's name exactly before reqDeleteAvatar is sent.
        /// </summary>
        [SerializeField] UIInput inputDeleteAvatarName;
        /// <summary>
        /// Holds one item per character slot, built by updateSlotUI; gevSelectionSlot and
        /// getSloatState look items up by index.
        /// </summary>
        [SerializeField] GridController _avatarSlotGridController;
        [SerializeField] UIScrollView _avatarSlotScrollView;
        [SerializeField] UILabel _createdCount;
        [SerializeField] Emblem _emblem;
        [SerializeField] UILabel _battlePower;
        [SerializeField] UILabel accountName;
        /// <summary>
        /// Handed to HomeRotate and AvatarLookAt on each preview model so the model can be rotated
        /// and faces this camera.
        /// </summary>
        [SerializeField] UICamera entityCamera;
        /// <summary>
        /// Enabled only once Account.alreadyHasAccountInfo is true; see updateButtonState.
        /// </summary>
        [SerializeField] UIButton startButton;
        [SerializeField] GameObject returnToTitleBtn;

        /// <summary>
        /// Scale applied to the preview model only when needForceCameraRatio is set: this one for a
        /// screen aspect of 2.165 or wider, closeUpPlayerRatioGalaxy8 for anything narrower.
        /// </summary>
        [SerializeField] Vector3 closeUpPlayerRatioIPhoneX;
        [SerializeField] Vector3 closeUpPlayerRatioGalaxy8;

        /// <summary>
        /// Preview model of the selected avatar; selectAvatar destroys it before loading the next
        /// one, so at most one exists.
        /// </summary>
        Player _selectedPlayer;
        /// <summary>
        /// Account reply kept only on the empty-nickname path; setAvatarInfoAfterSettingNick writes
        /// the chosen nickname into it.
        /// </summary>
        Rs2.Protocol.AccountInfo saveAccountInfoTemp;

        /// <summary>
        /// Created by the first showGuiWaiting(true) and reused by later calls.
        /// </summary>
        GuiWaiting _guiWaiting;
        Coroutine _setAvatarSlotsCoroutine = null;
        Coroutine _applyAvatarInfoCoroutine = null;
        Coroutine _requestBaseInfosCoroutine = null;
        /// <summary>
        /// Names of the DynamicSoundGroup children of the "sfx_start" resource, filled in Awake and
        /// handed to playAndRemoveGroups when the start voice plays.
        /// </summary>
        List<string> _removeAudioGroup = new List<string>();

        Coroutine _waitAndEmotionCoroutine = null;

        /// <summary>
        /// Data tables load before anything reads them; updateButtonState here leaves the start
        /// button disabled unless an earlier visit already set alreadyHasAccountInfo.
        /// </summary>
        void Awake()
        {
            Singleton<DataTableLoader>.instance.loadAll();
            updateButtonState();
            setAccountName();

            _removeAudioGroup.Clear();

            Transform trans;
            // If the resource does not load, the list stays empty and playStartVoice passes an
            // empty list.
            GameObject soundGroupInfo = MonoSingleton<ResourceManager>.instance.loadPlayersSfxByName("sfx_start", true);
            if (soundGroupInfo != null)
            {
                trans = soundGroupInfo.transform;

                DynamicSoundGroup group;
                for (int i = 0; i < trans.childCount; ++i)
                {
                    // Children without a DynamicSoundGroup component are skipped, so only real
                    // sound groups are recorded by name.
                    group = trans.GetChild(i).GetComponent<DynamicSoundGroup>();
                    if (group == null)
                        continue;

                    _removeAudioGroup.Add(group.transform.name);
                }
            }
        }
		
		/// <summary>
		/// Without cached account info it only sends the request and returns; slots are then built
		/// through ackAccountInfo and applyAvatarInfo. With cached info the slots are built
		/// straight from Account.
		/// </summary>
		void Start()
		{
            MonoSingleton<GameManager>.instance.forceUpdateCameraRatio();

			if (Singleton<Account>.instance.alreadyHasAccountInfo == false)
            {
				reqAccountInfo();
                return;
            }

            //SetAvatarSlots()가 두번 실행되는 것을 방지
            if(_setAvatarSlotsCoroutine != null)
            {
                StopCoroutine(_setAvatarSlotsCoroutine);
                _setAvatarSlotsCoroutine = null;
            }
            // StartCoroutine runs setAvatarSlots up to its first yield at once, so updateSlotUI
            // has finished when this line returns.
            _setAvatarSlotsCoroutine = StartCoroutine(setAvatarSlots());
        }

		/// <summary>
		/// Pending server callbacks are not coroutines and are not stopped here; OnLoadAVH checks
		/// whether this component still exists before starting a coroutine.
		/// </summary>
		void OnDisable()
		{
            if(_setAvatarSlotsCoroutine != null)
            {
                StopCoroutine(_setAvatarSlotsCoroutine);
                _setAvatarSlotsCoroutine = null;
            }

            if(_applyAvatarInfoCoroutine != null)
            {
                StopCoroutine(_applyAvatarInfoCoroutine);
                _applyAvatarInfoCoroutine = null;
            }

            if(_requestBaseInfosCoroutine != null)
            {
                StopCoroutine(_requestBaseInfosCoroutine);
                _requestBaseInfosCoroutine = null;
            }

            if(_waitAndEmotionCoroutine != null)
            {
                StopCoroutine(_waitAndEmotionCoroutine);
                _waitAndEmotionCoroutine = null;
            }
		}

        /// <summary>
        /// Closes the delete-name dialog first if it is open; only otherwise does it ask to quit
        /// the application.
        /// </summary>
        public void Back()
        {
            if (dlgDeleteAvatar.activeInHierarchy == true)
            {
                gevCloseDeleteDialog();
            }
            else
            {
                GameManager.queryAndQuitApplication();
            }
        }

        private void setAccountName()
        {
            // A null or empty nickname leaves the label blank.
            if (string.IsNullOrEmpty(Singleton<Account>.instance.accountNick) == false)
            {
                accountName.text = string.Format("{0}", Singleton<Account>.instance.accountNick);
                return;
            }

            accountName.text = string.Empty;
        }

        /// <summary>
        /// The request is sent only with a nonzero account id and a logged-in session; otherwise
        /// nothing happens and no waiting indicator is shown. Token and secret are sent as empty
        /// strings.
        /// </summary>
        void reqAccountInfo()
        {
            ulong id = Singleton<Account>.instance.id;
            string token = string.Empty;
            string token_secret = string.Empty;
            if (id != 0 && MonoSingleton<SessionManager>.instance.isLoggedIn)
            {
                MonoSingleton<SessionManager>.instance.getAccountInfo(id, token, token_secret, onAccountInfoReceived);
                // The waiting indicator opened here is hidden by the last callback of
                // requestBaseInfos.
                showGuiWaiting(true);
            }
        }

        /// <summary>
        /// Resets Account and copies every field of the reply into it before choosing what to show,
        /// so later code sees the server's values, not ones left from before.
        /// </summary>
        void ackAccountInfo(Rs2.Protocol.AccountInfo result)
        {
            Account account = Singleton<Account>.instance;

            account.reset();
            // 주의!!! 유료캐시의 총합이 아니라 subcash1이 유료캐시 플래그이다.
            account.setCash(result.cash_real + result.cash_free);
            account.setGold(result.gold);
            account.setBait(result.bait);
            account.setSubCash(result.subcash1);
            account.setEquipExpandCount(result.inventoryExpand);
            account.setPrefixBagExpandCount(result.prefixBagExpand);
            account.setPetBagExpandCount(result.petExpand);
            // raidTicket is cast to uint before storing.
            account.setRaidTicket((uint)result.raidTicket);
            account.clearedRegion = result.clearedRegion;
            account.setLastAttendanceRecord(result.lastAttendanceRecord);
            account.setLastAttendanceEventRecord(result.lastAttendanceEventRecord);
            account.setTutorial(result.tutorial);
            account.setPushOptions(result.pushOption);
            account.totalwarTicket = result.totalwarTicket;
            account.totalwarTicketUseTime = result.totalwarTicketUseTime;
            account.totalwarTicketChargeCount = result.totalwarTicketChargeCount;
            account.totalwarRefreshCount = result.totalwarRefreshCount;
            account.totalwarRefreshTime = result.totalwarRefreshTime;
            account.setAdventureCoin(result.adventureCoin);
            account.totalwarShopRefreshCount = result.totalwarShopRefreshCount;
            account.totalwarShopRefreshTime = result.totalwarShopRefreshTime;
            account.setGuildCoin(result.guildCoin);
            account.setReflectingShard(result.reflectingShard);
            account.setRaidCoin(result.raidCoin);
            account.setExpandFatigueCount(result.extraFatigue);
            account.guildShopRefreshCount = result.guildShopRefreshCount;
            account.guildShopRefreshTime = result.guildShopRefreshTime;
            account.setGuildTotalWarCompeteRewardTime(result.guildTotalWarCompetRewardDate);
            account.setTowerChargedKeyCount(result.blueKey);
            account.setTowerFreeKeyCount(result.redKey);
            account.setTowerMaxFreeKeyCount(result.maxRedKey);
            account.setTowerFreeKeyUpdateTime(result.redKeyUpdateTimeUTC);
            account.setPetSlotCount(result.petSlot);
            account.attainmentList = result.attainmentList;

            HashSet<DataCode.Value> _achieve = new HashSet<DataCode.Value>();
            // A null achievements list leaves the set empty; repeated ids collapse into one entry.
            for (int i = 0; (result.achievements != null && i < result.achievements.Count); ++i)
            {
                var id = result.achievements[i];
                _achieve.Add(id);
            }

            // The record is assigned after initAchievements and before
            // checkAllAchievementClearable, which runs last so it can see both.
            account.achieveMgr.initAchievements(_achieve);
            account.achieveMgr.achievementRecord = result.achievementRecord;
            account.achieveMgr.checkAllAchievementClearable();

            // Read by updateSlotUI as the number of slots to show when online.
            account._slotCount = result.slot;

            // Three outcomes: no nickname opens the nickname dialog, a nickname with characters
            // builds the avatars, and a nickname without characters goes to character creation.
            // The steps after this branch run in all three cases.
            if (string.IsNullOrEmpty(result.nickname))
            {
                saveAccountInfoTemp = result;
                dlgNickName.SetActive(true);
            }
            else if (result.charList.Count != 0)
            {
                account.accountNick = result.nickname;

                if (_applyAvatarInfoCoroutine != null)
                {
                    StopCoroutine(_applyAvatarInfoCoroutine);
                    _applyAvatarInfoCoroutine = null;
                }
                // Avatars are added to Account one frame later inside the coroutine, not here.
                _applyAvatarInfoCoroutine = StartCoroutine(applyAvatarInfo(result));
            }
            else
            {
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterCreate);
            }

            setAccountName();

            account.initCashPoints(result.cash_point, result.cash_point_used, result.cash_point_time);
            account.costumeInventory.initCostumeInventory(result.costumeList);

            SupporterManager supporterMgr = Singleton<SupporterManager>.instance;
            supporterMgr.setParties(result.partyInfoList.list);
            // The server's party numbers start at 1: currentPartyNumber 1 selects NormalParty1, 3
            // selects NormalParty1 + 2, and the raid party is mapped the same way.
            supporterMgr.selectNormalParty((PartyType)(result.currentPartyNumber + PartyType.NormalParty1 - 1), null, "ackaccount");
            supporterMgr.selectRaidParty((PartyType)(result.currentRaidPartyNumber + PartyType.RaidParty1 - 1), null, "ackaccount");
            account.setStall((DataCode.Value)436207617);

            // When settings finish loading, OnLoadAVH starts the requestBaseInfos chain.
            Singleton<AccountSettingManager>.instance.load(OnLoadAVH);
        }

        /// <summary>
        /// Expects saveAccountInfoTemp to be the reply stored on the empty-nickname path; after
        /// setting the nickname it goes to character creation instead of building slots.
        /// </summary>
        public void setAvatarInfoAfterSettingNick(string _newNick)
        {
            saveAccountInfoTemp.nickname = _newNick;
            Singleton<Account>.instance.accountNick = _newNick;
            setAccountName();

            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterCreate);
        }

        /// <summary>
        /// Creates the preview model for one avatar, attaches rotate and look-at behaviour, starts
        /// the close-up pose and schedules the delayed emote; the caller owns the returned player
        /// and must destroy it.
        /// </summary>
        Player loadModel(Avatar avatar)
        {
            Player player = MonoSingleton<ResourceManager>.instance.loadPlayer(avatar);
            player.initializeForGui(avatar, showWindowPosition.transform, true);
            HomeRotate rotate;
            AvatarLookAt lookAt;

            if (MonoSingleton<GameManager>.instance.needForceCameraRatio)
            {
                // Layer 18 is set only on this forced-ratio path, together with the scale.
                NGUITools.SetLayer(player.gameObject, 18);

                float width = Screen.width, height = Screen.height; 
                //iphone X
                if (width / height >= 2.165f)
                {
                    player.transform.localScale = closeUpPlayerRatioIPhoneX;
                }
                //galaxy8
                else
                {
                    player.transform.localScale = closeUpPlayerRatioGalaxy8;
                }
            }

            rotate = player.gameObject.AddComponent<HomeRotate>();
            rotate.setEntityCamera(entityCamera);

            lookAt = player.gameObject.AddComponent<AvatarLookAt>();
            lookAt.lookAt(entityCamera.transform);

            player.cachedCharacterAnimation.closeUp();
            player.changeWeaponPositionForEmotion();

            // 캐릭터 등신에 따라 모델 크기가 들쭉날쭉하기 때문에 애니메이션 재생 전에 카메라에 타겟을 설정해도 원하는 프레임이 제대로 나오지 않는 경우가 있어서 코루틴으로 처리함
            if (_waitAndEmotionCoroutine != null)
            {
                StopCoroutine(_waitAndEmotionCoroutine);
                _waitAndEmotionCoroutine = null;
            }

            // 여기에서 감정표현용 사운드 리소스 로딩
            MonoSingleton<ResourceManager>.instance.loadSfxForEmotion(player.playerTemplate);

            _waitAndEmotionCoroutine = StartCoroutine(waitAndEmotion(player));

            return player;
        }

        /// <summary>
        /// Waits 0.2 seconds, stops playing voices, then plays an emote; Random.Range with int
        /// bounds excludes the maximum, so the emote number is 1 to 4.
        /// </summary>
        IEnumerator waitAndEmotion(Player player)
        {
            yield return new WaitForSeconds(0.2f);

            MonoSingleton<AudioManager>.instance.stopVoices();
            player.cachedCharacterAnimation.emote(UnityEngine.Random.Range(1, 5));
        }

        /// <summary>
        /// Rebuilds every slot item from scratch in sorted avatar order; each index below the slot
        /// count shows an avatar or, once avatars run out, an empty slot.
        /// </summary>
        void updateSlotUI()
        {
            List<Avatar> sortedAvatars;
            int sortedAvatarCount;


            _avatarSlotGridController.removeAllItem();
            sortedAvatars = Singleton<Account>.instance.sortAvatarsForSelect();
            sortedAvatarCount = sortedAvatars.Count;

            int slotCount;
            // 보여질 슬롯의 숫자는 캐릭슬롯, 캐릭터 숫자를 다 봐야함
            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                // Online, the count comes from the server's slot number, so avatars past that
                // count are not shown; offline, one slot per avatar is made.
                slotCount = (int)Singleton<Account>.instance._slotCount;
            }
            else
            {
                slotCount = Singleton<Account>.instance.avatars.Count;
            }

            for (int i = 0; i < slotCount; ++i)
            {
                if (sortedAvatarCount <= i)
                    createCharacterSlot(null);
                else
                    createCharacterSlot(sortedAvatars[i]);
            }

            // Online and below the maximum avatar count, one more empty slot is appended. Example:
            // slot count 3 with 2 avatars gives avatar, avatar, empty, then this extra empty slot,
            // four items in all.
            if (Singleton<Account>.instance._slotCount < PropertyTable.maxAvatarCount
                && MonoSingleton<GameManager>.instance.isOnline)
            {
                createCharacterSlot(null);
            }

            // Items are laid out first, then the scroll view is reset to show the top of the list.
            _avatarSlotGridController.reposition();

            _avatarSlotScrollView.ResetPosition();
        }

        // selectedAvatarInfo가 null이면 선택 해제.
        void selectAvatar(Avatar avatar)
        {
            Avatar prevAvatar;
            int index;
            GameObject go;
            UIToggle toggle;

            if (null != _selectedPlayer)
            {
                if (null != _selectedPlayer.cachedCharacterFx.mecanimEffect)
                    _selectedPlayer.cachedCharacterFx.mecanimEffect.release();

                Destroy(_selectedPlayer.gameObject);
                _selectedPlayer = null;
            }

            if (avatar != null)
            {
                Singleton<Account>.instance.selectAvatar(avatar.id);
                // Applies only to the avatar just made in character creation; createdAvatarId is
                // zeroed after the message so it shows once.
                if (Singleton<Account>.instance.createdAvatarId == avatar.id)
                {
                    prevAvatar = Singleton<Account>.instance.findAvatarFromID(Singleton<Account>.instance.createdAvatarId);
                    if (prevAvatar != null)
                    {
                        MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_create_avatar"), prevAvatar.name), null);
                        Singleton<Account>.instance.createdAvatarId = 0;
                        MonoSingleton<AudioManager>.instance.playEffectSound("UI_Benefit_001");
                    }
                }

                _selectedPlayer = loadModel(avatar);

                // selectedAvatarId was set by Account.selectAvatar above, so the index is the one
                // for this avatar.
                index = Singleton<Account>.instance.findAvatarIndexFromID(Singleton<Account>.instance.selectedAvatarId);
                go = _avatarSlotGridController.getItemObject(index);
                toggle = go.GetComponent<UIToggle>();
                toggle.Set(true);
            }

            applyEmblem(avatar);
            applyBattlePower(avatar);
            applyCreatedCount();
            updateButtonState();
        }

        /// <summary>
        /// Waits one frame, then turns each avatar in the reply into an Avatar, adds it to Account
        /// and requests its passive skills and battle power without waiting for them. It selects
        /// the server's active avatar and then rebuilds the slots.
        /// </summary>
        IEnumerator applyAvatarInfo(Rs2.Protocol.AccountInfo result)
        {
            yield return null;

            List<Rs2.Protocol.AvatarInfo> charList = result.charList;
            if (charList != null)
            {
                Account account = Singleton<Account>.instance;
                for (int i = 0; i < charList.Count; ++i)
                {
                    Avatar avatar = new Avatar(charList[i], account.achieveMgr.achievementRecord);
                    account.avatars.Add(avatar);
                    reqAvatarPassiveSkills(avatar.id);
                    reqAvatarCachedBattlePower(avatar.id);
                }

                Singleton<Account>.instance.selectAvatar(result.asAvatarId);
            }

            if (_setAvatarSlotsCoroutine != null)
            {
                StopCoroutine(_setAvatarSlotsCoroutine);
                _setAvatarSlotsCoroutine = null;
            }
            _setAvatarSlotsCoroutine = StartCoroutine(setAvatarSlots());
        }

        // 한번 설정된 슬롯을 갱신할 때 이용.
        IEnumerator setAvatarSlots()
        {
            // selectAvatar runs one frame after the slot items are created, and it looks its slot
            // item up by index in the grid.
            updateSlotUI();
            yield return null;
            selectAvatar(Singleton<Account>.instance.activeAvatar);
        }

        void applyCreatedCount()
        {
            _createdCount.text = Singleton<Account>.instance.avatars.Count.ToString();
        }

        /// <summary>
        /// A cached battle power of 0 is treated as not yet received: stats are computed from the
        /// current preview model and the base battle power is shown instead. A null avatar shows 0.
        /// </summary>
        void applyBattlePower(Avatar avatar)
        {
            int battlePower;

            if (avatar != null)
            {
                battlePower = avatar.cachedBattlePower;
                if (0 == battlePower)
                {
                    avatar.updateStats(_selectedPlayer, true);
                    battlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatar);
                }
            }
            else
            {
                battlePower = 0;
            }

            _battlePower.text = L10n.toIntString(battlePower);
        }

        /// <summary>
        /// Every slot item's click event is wired to gevSelectionSlot.
        /// </summary>
        GameObject appendCharacterSlot()
        {
            GameObject go = _avatarSlotGridController.addItem(false);
            GridItemClick gridItemClick = go.GetComponent<GridItemClick>();
            gridItemClick.eventClicked += gevSelectionSlot;
            return go;
        }

        void createCharacterSlot(Avatar avatarInfo)
        {
            GameObject go = appendCharacterSlot();
            CharSelectSlot slot = go.GetComponent<CharSelectSlot>();
            // slotindex is the grid's child count read after the new item was added.
            slot.slotindex = _avatarSlotGridController.grid.GetChildList().Count;
            slot.updateData(avatarInfo);
        }

        /// <summary>
        /// Only the job icon is hidden for a null avatar; the role sprite and labels keep their
        /// previous values.
        /// </summary>
        void applyEmblem(Avatar avatar)
        {
            bool result;

            result = avatar != null;

            _emblem.jobIcon.gameObject.SetActive(result);

            if (result)
            {
                _emblem.roleSprite.spriteName = ContentHelper.Supporter.getMarkByType(avatar.playerTemplate.roleType);
                _emblem.roleLabel.text = string.Format("{0} {1}", SubRoleType.getString(avatar.playerTemplate.subRoleType), RoleType.getString(avatar.playerTemplate.roleType));
                _emblem.jobIcon.spriteName = avatar.playerTemplate.entry.emblem_name;
                _emblem.jobNameKor.text = L10n.getDataCodeName(avatar.dataCode);
            }
        }

        /// <summary>
        /// Maps the job to its start voice track; an unmapped job gives an empty track name, which
        /// is still passed on. The current effect sound is stopped before the voice plays.
        /// </summary>
        void playStartVoice(JobType.Value job)
        {
            string trackName;
            switch (job)
            {
                case JobType.Value.Swordsman:
                    trackName = "Voice_SM_Start";
                    break;

                case JobType.Value.Mercenary:
                    trackName = "Voice_MC_Start";
                    break;

                case JobType.Value.Priest:
                    trackName = "Voice_PT_Start";
                    break;

                case JobType.Value.Archer:
                    trackName = "Voice_AC_Start";
                    break;

                case JobType.Value.Fighter:
                    trackName = "Voice_FT_Start";
                    break;

                case JobType.Value.Bard:
                    trackName = "Voice_BD_Start";
                    break;

                case JobType.Value.Magician:
                    trackName = "Voice_MN_Start";
                    break;

                case JobType.Value.Secretary:
                    trackName = "Voice_SC_Start";
                    break;

                default:
                    trackName = string.Empty;
                    break;
            }

            MonoSingleton<AudioManager>.instance.stopCurrentEffectSound();
            MonoSingleton<AudioManager>.instance.playAndRemoveGroups(trackName, _removeAudioGroup, "sfx_start", "sfx_players/");
        }

        /// <summary>
        /// Called with the server's reply to selectAvatar; updates that avatar, fires its stage and
        /// quest requests without waiting, then goes to the prologue and tutorial if the lobby has
        /// never been loaded, or straight to the lobby.
        /// </summary>
        void startGame(Rs2.Protocol.AvatarInfo info)
        {
            Account account = Singleton<Account>.instance;
            Avatar avatar = account.findAvatarFromID(info.asAvatarId);
            avatar.updateInfo(info);
            avatar.reqClearStateList();
            avatar.reqHiddenStageList(null);
            avatar.reqWorldClearRewardedList();
            account.questMgr.checkLocalAddableQuest();
            account.questMgr.refreshCharacterReachLevel();

            if (MonoSingleton<GameManager>.instance.wasLobbySceneLoadedOnce == false)
            {
                playPrologueMovie(beginTutorial);
            }
            else
            {
                MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Lobby);
            }
        }
        
        /// <summary>
        /// The movie plays only if Settings allows the prologue and the basic tutorial is not done;
        /// the callback runs in both cases, right after playFullscreenMovie returns.
        /// </summary>
        void playPrologueMovie(Action callback)
        {
            bool playMovie;
            if (Settings.shouldPlayPrologue() == false)
            {
                playMovie = false;
            }
            else
            {
                playMovie = !Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.Basic);
            }

            if (playMovie)
            {
                // 스킵 불가능은 튜토리얼 진행 중일 때의 경우로, 시청 후 바로 튜토리얼을 진행시킨다.
                bool allowSkip = false;

                Mobile.playFullscreenMovie("prologue.mp4", allowSkip, false);
                Settings.setProloguePlayed();
            }

            callback();
        }

        /// <summary>
        /// Without the basic tutorial it asks the server to begin it; otherwise it loads the lobby.
        /// </summary>
        void beginTutorial()
        {
            Account account = Singleton<Account>.instance;
            if (account.isPlayedTutorial(TutorialCategory.Basic) == false)
            {
                reqBeginTutorial();
                return;
            }

            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Lobby);
        }

        /// <summary>
        /// On success the tutorial scene is started; on failure the session's error action gets the
        /// retry callback.
        /// </summary>
        void reqBeginTutorial()
        {
            Account account = Singleton<Account>.instance;
            MonoSingleton<SessionManager>.instance.beginTutorial(account.id, account.activeAvatar.id
                , (RequestResultCode requestResultCode, Rs2.Protocol.PublicResult value, System.Action retryCallback) =>
                {
                    if (false == SessionManager.isOK(requestResultCode))
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    else
                    {
                        MonoSingleton<GameManager>.instance.playGame(PropertyTable.tutorialSceneCode, false);
                    }
                }
            );
        }

        /// <summary>
        /// Showing reuses the existing indicator if there is one; hiding does nothing if none was
        /// ever created.
        /// </summary>
        void showGuiWaiting(bool on)
        {
            if (on)
            {
                if (null == _guiWaiting)
                {
                    _guiWaiting = MonoSingleton<WaitingController>.instance.show(GuiWaiting.TextType.waiting, false);
                }
                else
                {
                    _guiWaiting.show(false);
                }
            }
            else
            {
                if (null != _guiWaiting)
                {
                    _guiWaiting.hide();
                }
            }
        }

        // 튜토리얼 실행 가능하면 false, 불가능하면 true를 반환
        bool checkTutorialLimit()
        {
            // With no avatars creation is never blocked; with avatars, it is blocked until the
            // prefixComposite tutorial is done, and the message box explains why.
            if (0 >= Singleton<Account>.instance.avatars.Count)
            {
                return false;
            }

            if (Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.prefixComposite))
            {
                return false;
            }
            
            MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_tutorial_impossible"));
            return true;
        }

        /// <summary>
        /// Sends requests in groups and counts finished callbacks in requestCount; each group must
        /// report all of its callbacks before the next group starts, and the counter is zeroed
        /// between groups. Order: supporters and roulette, shop bonus and chat notice, fish bowl
        /// and guild info, relationships and attendance reward, then the representative alone.
        /// </summary>
        IEnumerator requestBaseInfos()
        {
            int requestCount = 0;

            yield return null;

            requestCount = 0;

            Account account = Singleton<Account>.instance;

            account.reqSupporters(
            false,
            delegate()
            {
                ++requestCount;
            }
            );

            account.reqRouletteUseInfo(delegate()
            {
                ++requestCount;
            }
            );

            while (requestCount < 2)
                yield return null;

            requestCount = 0;

            account.reqShopBonusInfo(delegate()
            {
                ++requestCount;
            }
            );

            account.reqChatNotice(delegate()
            {
                ++requestCount;
            }
            );

            while (requestCount < 2)
                yield return null;

            requestCount = 0;

            account.reqFishBowl(delegate()
                {
                    ++requestCount;
                }
            );

            ContentHelper.Guild.reqGetMyGuildInfoAndSetAttendance(delegate()
                {
                    ++requestCount;
                }, false
            );
            // 정보를 요청한 상태에서 동영상이 나가면 문제가 생기기 때문에 끝나기를 대기한다.
            while (requestCount < 2)
                yield return null;

            requestCount = 0;

            account.reqGetRelationshipList(delegate()
                {
                    ++requestCount;
                }
            );

            MonoSingleton<GameManager>.instance.attendanceCheckManager.reqAttendanceReward(delegate()
            {
                ++requestCount;
            }
            );

            while (requestCount < 2)
                yield return null;

            requestCount = 0;

            account.getRepresentative(delegate()
                {
                    ++requestCount;
                }
            );

            while (requestCount < 1)
                yield return null;

            // This last callback is the only place that sets alreadyHasAccountInfo, enables the
            // start button and hides the waiting indicator; the coroutine does not wait for it.
            account.reqGetHasSurvey(1, delegate()
                {
                    account.alreadyHasAccountInfo = true;
                    updateButtonState();
                    showGuiWaiting(false);
                }
            );
        }

        /// <summary>
        /// The button is enabled only after account info is complete; a null startButton is
        /// skipped.
        /// </summary>
        void updateButtonState()
        {
            bool enable = false;
            Account account = Singleton<Account>.instance;
            if (account.alreadyHasAccountInfo)
                enable = true;

            if (startButton != null)
                startButton.isEnabled = enable;
        }

        /// <summary>
        /// Does nothing when no avatar is active. A slot without an avatar stores its slot state in
        /// Account and goes through gevCreateAvatar; clicking the already selected avatar does not
        /// reload its model.
        /// </summary>
        public void gevSelectionSlot(int index)
        {
            Avatar activeAvatarInfo = Singleton<Account>.instance.activeAvatar;
            if (null == activeAvatarInfo)
                return;

            Avatar targetAvatarInfo = Singleton<Account>.instance.getAvatar(index);

            if (null == targetAvatarInfo) // 생성 슬롯일 때.
            {
                charSelectState sloatState = getSloatState(index);
                Singleton<Account>.instance.curCharSelectState = sloatState;

                gevCreateAvatar();
                return;
            }

            if (activeAvatarInfo.id == targetAvatarInfo.id)
            {
                return;
            }


            selectAvatar(targetAvatarInfo);
        }

        public void gevReturnToTitle()
        {
            GameManager.resetApplication();
        }

        /// <summary>
        /// The start voice plays before the server request, so it plays even if selecting the
        /// avatar fails; startGame runs only on success.
        /// </summary>
        public void gevGameStart()
        {
            Avatar activeAvatarInfo = Singleton<Account>.instance.activeAvatar;
            if (activeAvatarInfo == null)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_do_create_avatar"));
                return;
            }

            playStartVoice(activeAvatarInfo.jobType);

            MonoSingleton<SessionManager>.instance.selectAvatar(Singleton<Account>.instance.id, activeAvatarInfo.id
                , (RequestResultCode requestResultCode, Rs2.Protocol.AvatarInfo value, System.Action retryCallback) =>
                {
                    if (false == SessionManager.isOK(requestResultCode))
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    else
                    {
                        startGame(value);
                    }
                }
            );
        }

        /// <summary>
        /// Goes to character creation only when checkTutorialLimit allows it and the avatar count
        /// is below PropertyTable.maxAvatarCount.
        /// </summary>
        public void gevCreateAvatar()
        {
            if (checkTutorialLimit())
                return;

            if (Singleton<Account>.instance.avatars.Count >= PropertyTable.maxAvatarCount)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_do_not_create_avatar"));
                return;
            }

            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterCreate);
        }

        /// <summary>
        /// Deletion takes two confirmations: a yes/no box naming the avatar, then the dialog where
        /// the name must be typed.
        /// </summary>
        public void gevDeleteAvatar()
        {
            if (checkTutorialLimit())
            {
                return;
            }
            Avatar activeAvatarInfo = Singleton<Account>.instance.activeAvatar;
            string message = string.Empty;
            if (Singleton<Account>.instance.avatars.Count > 0 && activeAvatarInfo != null)
            {
                message = string.Format("\"{0}\"\n{1}", activeAvatarInfo.name, L10n.getText("txt_msg_ask_delete_avatar"));
            }
            else
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_create_avatar_unselect_or_empty"));
                return;
            }

            MonoSingleton<CommonMessageBox>.instance.showYesNo(
                message,
                (MessageBoxAction actionType) =>
                {
                    if (actionType == MessageBoxAction.Yes)
                    {
                        dlgDeleteAvatar.SetActive(true);
                    }
                }
            );
        }

        public void gevConfirmDeleteAvatar()
        {
            // An empty entry is rejected before comparing names.
            if (String.IsNullOrEmpty(inputDeleteAvatarName.value))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_input_empty"));
                return;
            }

            Avatar avatar = Singleton<Account>.instance.activeAvatar;
            // The comparison is exact and case-sensitive; a mismatch also clears the input.
            if (inputDeleteAvatarName.value != avatar.name)
            {
                inputDeleteAvatarName.value = string.Empty;
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_delete_avatar_discord"));
                return;
            }

            reqDeleteAvatar(avatar);
        }

        public void gevCloseDeleteDialog()
        {
            dlgDeleteAvatar.SetActive(false);
        }

        /// <summary>
        /// On success removes the avatar from Account, rebuilds the slots and, if none remain,
        /// resets the select state and goes to character creation. The dialog closes and the
        /// success message shows in both cases; on failure nothing changes.
        /// </summary>
        void reqDeleteAvatar(Avatar activeAvatar)
        {
            MonoSingleton<SessionManager>.instance.deleteAvatar(Singleton<Account>.instance.id, activeAvatar.id,
                (RequestResultCode requestResultCode, System.Action retryCallback) =>
                {
                    if (false == SessionManager.isOK(requestResultCode))
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                        return;
                    }

                    Singleton<Account>.instance.deleteAvatar(activeAvatar.id);
                    MonoSingleton<AudioManager>.instance.playEffectSound("UI_Decomposition_001");

                    if (_setAvatarSlotsCoroutine != null)
                    {
                        StopCoroutine(_setAvatarSlotsCoroutine);
                        _setAvatarSlotsCoroutine = null;
                    }

                    // updateSlotUI runs inside StartCoroutine before it returns, so the scroll
                    // reset below acts on the rebuilt list.
                    _setAvatarSlotsCoroutine = StartCoroutine(setAvatarSlots());

                    _avatarSlotScrollView.ResetPosition();

                    if (Singleton<Account>.instance.avatars.Count == 0)
                    {
                        Singleton<Account>.instance.curCharSelectState = charSelectState.none; // 캐릭터를 삭제했을 때 다시 none상태로 돌아오도록
                        MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterCreate);
                    }

                    gevCloseDeleteDialog();
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_delete_avatar_succeed"));
                }
            );
        }

        private void OnLoadAVH()
        {
            // Unity's overloaded null check: true once this component is destroyed, so a settings
            // load that finishes after leaving the scene starts nothing.
            if (this == null)
                return;

            if(_requestBaseInfosCoroutine != null)
            {
                StopCoroutine(_requestBaseInfosCoroutine);
                _requestBaseInfosCoroutine = null;
            }
            _requestBaseInfosCoroutine = StartCoroutine(requestBaseInfos());
        }

        /// <summary>
        /// Failure goes to the session's error action with a retry callback; success fills Account
        /// through ackAccountInfo.
        /// </summary>
        void onAccountInfoReceived(RequestResultCode requestResultCode, Rs2.Protocol.AccountInfo result, System.Action retryCallback)
        {
            if (false == SessionManager.isOK(requestResultCode))
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
            else
            {
                ackAccountInfo(result);
            }
        }

        /// <summary>
        /// Returns the slot state of the grid item at this index, or none when the grid returns no
        /// child.
        /// </summary>
        charSelectState getSloatState(int index)
        {
            Transform child = _avatarSlotGridController.grid.GetChild(index);
            if (child == null)
            {
                return charSelectState.none;
            }
            CharSelectSlot slot = child.GetComponent<CharSelectSlot>();
            return slot.slotState;
        }

        /// <summary>
        /// Skips id 0, ids not in Account and avatars that already have passive skills; on success
        /// the server's list is stored on the avatar.
        /// </summary>
        void reqAvatarPassiveSkills(ulong avatarId)
        {
            if (avatarId == 0)
                return;

            Avatar avatar = Singleton<Account>.instance.findAvatarFromID(avatarId);
            if (avatar == null)
                return;

            if (avatar.hasPassiveSkills(avatarId))
                return;

            MonoSingleton<SessionManager>.instance.getAvatarPassiveSkills(Singleton<Account>.instance.id, avatarId
            , (RequestResultCode requestResultCode, Rs2.Protocol.PassiveSkillList value, System.Action retryCallback) =>
                {
                    if (false == SessionManager.isOK(requestResultCode))
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    else
                    {
                        avatar.setSkillList(value.list);
                    }
                }
            );
        }

        /// <summary>
        /// Skips for the same cases as reqAvatarPassiveSkills, including an avatar that already has
        /// passive skills.
        /// </summary>
        void reqAvatarCachedBattlePower(ulong avatarId)
        {
            if (avatarId == 0)
                return;

            var account = Singleton<Account>.instance;
            var avatar = account.findAvatarFromID(avatarId);
            if (avatar == null)
                return;

            if (avatar.hasPassiveSkills(avatarId))
                return;

            MonoSingleton<SessionManager>.instance.getBattlePower(account.id, avatarId
                , (RequestResultCode requestResultCode, Rs2.Protocol.PublicResult value, System.Action retryCallback) =>
                {
                    if (false == SessionManager.isOK(requestResultCode))
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    else
                    {
                        // The label is refreshed only if this avatar is still the selected one, so
                        // a late reply does not overwrite another avatar's number.
                        avatar.setBattlePower(value.result);
                        if (account.selectedAvatarId == avatarId)
                            applyBattlePower(avatar);
                    }
                }
                , false
            );
        }
    }
}
