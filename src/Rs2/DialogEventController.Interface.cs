/*
 * Plays one dialog group as a sequence of lines. startDialog fills a queue with the group's
 * templates and shows the first line. nextDialog dequeues one line at a time, and updateDialog
 * draws it: background, front-layer effect, text, voice, title cards and speaker portraits. When
 * the queue runs out, nextDialog either runs the reward step or calls finishDialog. finishDialog
 * restores music, ambient sound, the target indicator and play, hides the panel, calls and clears
 * finishEvent and resets the GUI. Pages are turned by the button handlers, by the auto-play
 * coroutine waitAndNextDialog, or by the continuous-battle timer in LateUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rs2;
using Schemas;
using Rs2.Protocol;

namespace Rs2
{
    public partial class DialogEventController : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Callbacks are added by each startDialog and called once in finishDialog, which then sets
        /// the event to null, so each caller must subscribe again for every dialog.
        /// </summary>
        public event System.Action finishEvent;

        /// <summary>
        /// Returns true when a reward is being shown and finishing must wait for the reward popup
        /// to close. Only subscribed for rewarded dialogs, and removed again in finishDialog;
        /// without a subscriber there is none.
        /// </summary>
        public event System.Func<bool> rewardEvent;

        #endregion Events

        #region Public Functions

        /// <summary>
        /// True from the end of startDialog's main-thread setup until finishDialog.
        /// </summary>
        public bool isPlaying
        {
            get { return _isPlaying; }
        }

        /// <summary>
        /// Only the two flags are reset on the calling thread. The rest runs through
        /// MainThreadManager.Run, so _isStarted stays false and skip/next are ignored until the
        /// first line is on screen.
        /// </summary>
        public void startDialog(int groupId, DialogEventType eventType, int rewardGroup, float duration, System.Action callback)
        {
            _isStarted = false;
            _isDialogFinished = false;

            MainThreadManager.Run(() => {
                HudController.blackOut(false);

                if (MonoSingleton<HudController>.hasInstance())
                    MonoSingleton<HudController>.instance.hideAllPetSkillBalloons();

                MonoSingleton<AudioManager>.instance.muteAmbientSounds();

                if (MonoSingleton<TargetIndicator>.hasInstance())
                    MonoSingleton<TargetIndicator>.instance.activate(false);

                _currnetEventType = eventType;

                // A reward is only hooked up for StageEnd and Tutorial dialogs that have a nonzero
                // reward group.
                if (rewardGroup != 0 && (eventType == DialogEventType.StageEnd || eventType == DialogEventType.Tutorial))
                {
                    this.dialogRewardGroup = rewardGroup;
                    // finishDialog removes it again, so each rewarded dialog runs the reward once.
                    this.rewardEvent += doTalkReward;
                }
                // The callback is added with +=, not assigned, so it joins any handler already
                // subscribed.
                this.finishEvent += callback; //마지막 대사에서 finish를 보내줌

                // Lines left over from an earlier run are dropped before the new group is queued
                // in table order.
                _dialogEvents.Clear();

                List<DialogGroupTemplate> eventGroup = BaseDataTable<DialogGroupTable, DialogGroupTemplate, DataCode.Value>.instance.getTemplateListByGroupId(groupId);
                for (int i = 0; i < eventGroup.Count; ++i)
                    _dialogEvents.Enqueue(eventGroup[i]);

                _activeAvatar = Singleton<Account>.instance.activeAvatar;

                // StageEnd and Tutorial dialogs leave gameplay running; every other type pauses
                // it, and finishDialog calls continuePlay.
                if (eventType != DialogEventType.StageEnd && eventType != DialogEventType.Tutorial)
                    MonoSingleton<PlayManager>.instance.pausePlay();

                // The skip button is hidden when the tutorial manager reports that its own skip is
                // enabled.
                bool tutorialSkip = MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.enableSkip();
                guiLinkers.skip.SetActive(!tutorialSkip);

                _isPlaying = true;

                // The voice object is only loaded while the field is null. Whether it is non-null
                // decides both voice playback in updateDialog and which timing rule
                // waitAndNextDialog uses.
                if (null == _dialogVoice)
                    _dialogVoice = MonoSingleton<ResourceManager>.instance.loadDialogVoice(groupId);

                // The first line is shown before _isStarted is set, so no button press can turn a
                // page before the dialog has drawn anything.
                nextDialog();
                _isStarted = true;
            });
        }

        /// <summary>
        /// Continues after an episode or location title card. It brings back the skip button and
        /// the auto-play toggle, which updateDialog hid for title lines, and the toggle stays
        /// hidden for tutorial groups.
        /// </summary>
        public void hideTitleAndNextDialog()
        {
            guiLinkers.episodeName.hide(); 
            guiLinkers.localName.hide(); 
            guiLinkers.skip.SetActive(true);

            if(null != guiLinkers.autoPlayToggle)
                guiLinkers.autoPlayToggle.gameObject.SetActive(!isTutorialDialog());

            nextDialog();
        }
        #endregion Public Functions
        #region Private Functions

        /// <summary>
        /// The per-character wait is read from localized text with the invariant culture, so a
        /// value like "0.05" parses the same way in every locale.
        /// </summary>
        private void Awake()
        {
            initGUI();
            // Starting value for the continuous-battle timer, checked by updateContinuousBattle
            // before it measures any interval.
            lastUpdateTime = System.DateTime.MinValue;

            _GUIDepthObject = gameObject.GetComponent<GUIDepthObject>();
            if(null != _GUIDepthObject)
            {
                // The close handler is replaced with an empty action, so closing through the depth
                // object does nothing for this panel.
                _GUIDepthObject.closeEvent = () => { };
            }

            _waittimePerText = 0.1f;
            float.TryParse(L10n.getText("txt_value_dialog_wait"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _waittimePerText);
        }

        /// <summary>
        /// The talk camera is registered as a UI camera only while the panel is enabled, and
        /// OnDisable removes it again. Its aspect ratio is forced first when the game requires it.
        /// </summary>
        private void OnEnable()
        {
            if (MonoSingleton<GameManager>.instance.needForceCameraRatio && null != npcTalkCamera)
                MonoSingleton<ForceCameraRatioManager>.instance.CalculateAndSetCameraRatios(npcTalkCamera);
            
            if(MonoSingleton<InputManager>.hasInstance())
                MonoSingleton<InputManager>.instance.addUICamera(npcTalkCamera);
        }

        private void OnDisable()
        {
            if (MonoSingleton<InputManager>.hasInstance())
                MonoSingleton<InputManager>.instance.removeUICamera(npcTalkCamera);

            hideAvatarTextures();
        }

        private void LateUpdate()
        {
            updateContinuousBattle();
        }

        /// <summary>
        /// Returns the panel to a blank state; it is used in Awake and again after each
        /// finishDialog. The toggle is set to the saved auto-play value but stays hidden until a
        /// talk line shows it.
        /// </summary>
        private void initGUI()
        {
            guiLinkers.bgTexture.gameObject.SetActive(false);
            guiLinkers.dialogText.text = string.Empty;

            updateTalkBox(false);
            guiLinkers.skip.SetActive(false);

            if(null != guiLinkers.autoPlayToggle)
            {
                guiLinkers.autoPlayToggle.Set(Singleton<AccountSettingManager>.instance.setting.scenarioAutoPlay, true);
                guiLinkers.autoPlayToggle.gameObject.SetActive(false);
            }

            hideAvatarTextures();
        }

        /// <summary>
        /// Checks run in this order: lines still queued; reward already handled; tutorial stage;
        /// reward step; finish. Example: the queue is empty after the last line of a rewarded
        /// stage-end dialog. The first call runs doTalkReward, which sets _isDialogFinished, shows
        /// the popup and returns true. Later calls return at the _isDialogFinished check, and the
        /// dialog ends through gevRewardClose. A tutorial stage skips the reward check and finishes
        /// at once.
        /// </summary>
        private void nextDialog()
        {
            if( _dialogEvents.Count > 0 )
            {
                _currentEvent = _dialogEvents.Dequeue();

                updateDialog();
            }

            else if (_isDialogFinished)
                return;

            else if (MonoSingleton<SceneManager>.instance.currentStageType == StageType.Value.Tutorial)
                finishDialog();

            else if (rewardEvent != null && rewardEvent())
                return;

            else
                finishDialog();
        }

        /// <summary>
        /// Chooses the music to resume. The transform track plays if the local player is
        /// transformed. Otherwise the scene track plays, unless a boss has been met or this was a
        /// StageEnd dialog. The lobby track plays when there is no PlayManager.
        /// </summary>
        private void finishDialog()
        {
            if (MonoSingleton<PlayManager>.hasInstance())
            {
                Player _localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;

                if (_localPlayer != null && _localPlayer.isTransformed)
                {
                    AudioManager.playBgm("BGMs_Transform_001");
                }
                else if ( MonoSingleton<PlayManager>.instance.isBossEncountered == false )
                {
                    if (_currnetEventType != DialogEventType.StageEnd)
                        MonoSingleton<SceneManager>.instance.playSceneBgm();
                }
            }
            else
            {
                AudioManager.playBgm("BGMs_Lobby_001");
            }

            MonoSingleton<AudioManager>.instance.unmuteAmbientSounds();

            // The target indicator is turned back on only when no cutscene is playing.
            if (MonoSingleton<CinemaManager>.hasInstance() == false || MonoSingleton<CinemaManager>.instance.isPlayingCutScene() == false)
            {
                if (MonoSingleton<TargetIndicator>.hasInstance())
                    MonoSingleton<TargetIndicator>.instance.activate(true);
            }

            if(MonoSingleton<PlayManager>.hasInstance())
            {
                MonoSingleton<PlayManager>.instance.continuePlay();
            }

            MainThreadManager.Run(() => {
                gameObject.SetActive(false);
            });

            // Callbacks run before the event is cleared and the reward handler is removed.
            if (finishEvent != null)
                finishEvent();

            finishEvent = null;
            // Removing a handler that was never added has no effect, so this line is harmless for
            // dialogs without a reward.
            rewardEvent -= doTalkReward;

            initGUI();

            _isPlaying = false;

            MonoSingleton<DialogEventManager>.instance.completeTalk();
        }

        /// <summary>
        /// Sets _isDialogFinished first, so a page request after the last line never runs the
        /// reward twice. Online, the reward is requested from the server and shown in the response
        /// callback; the method returns true at once, so finishing waits for the popup. Offline,
        /// rewards come from the local table, keyed by the reward group and the active avatar's
        /// data code. An empty or missing list returns false, and nextDialog then finishes straight
        /// away.
        /// </summary>
        private bool doTalkReward()
        {
            List<DialogEventRewardTemplate> rewards = null;
            List<ItemInfo> items = null;

            _isDialogFinished = true;

            if (dialogRewardGroup == 0)
            {
                return false;
            }
            else if (MonoSingleton<GameManager>.instance.isOnline)
            {
                MonoSingleton<SessionManager>.instance.dialogEventReward(Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id, MonoSingleton<SceneManager>.instance.currentSceneCode, (_requestResultCode, value, retryCallback) => {
                    if (SessionManager.isOK(_requestResultCode))
                    {
                        showReward(value.rewards);
                    }
                    else
                    {
                        // When the request fails, error handling and retries go to SessionManager,
                        // and no popup is shown from this call.
                        MonoSingleton<SessionManager>.instance.requestErrorAction(_requestResultCode, retryCallback, null);
                    }
                });
                return true;
            }

            rewards = BaseDataTable<DialogEventRewardTable, DialogEventRewardTemplate, DataCode.Value>.instance.getRewardList(dialogRewardGroup, Singleton<Account>.instance.activeAvatar.dataCode);

            if (null == rewards || 0 >= rewards.Count)
            {
                return false;
            }

            items = new List<ItemInfo>();
            for (int k = 0; k < rewards.Count; ++k)
            {
                // Table fields are cast to the item code and count types that ItemInfo takes.
                DataCode.Value item = (DataCode.Value)((int)rewards[k].entry.item_code);
                int item_count = (int)rewards[k].entry.item_count;

                items.Add(new ItemInfo(item, item_count));
            }

            showReward(items);

            return true;
        }

        // 보상 목록 미니팝업 호출
        private void showReward(List<ItemInfo> items)
        {
            string title = string.Format("{0} {1}", L10n.getText("txt_ui_scenario"), L10n.getText("txt_ui_reward"));

            GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(guiLinkers.rewardPopupName);
            if (null != prefab)
            {
                GameObject popup = NGUITools.AddChild(guiLinkers.rewardPopupRoot, prefab);

                DialogEventRewardPopup c = popup.GetComponent<DialogEventRewardPopup>();
                if (null != c)
                    c.setReward(title, items.ToArray(), () => { });
            }
        }

        /// <summary>
        /// The dim layer is always turned on; updateLayerEffect then sets its color and alpha.
        /// </summary>
        private void updateBG()
        {
            string background = getBGName(_currentEvent.entry.bg_image_name);

            if (false == string.IsNullOrEmpty(background))
            {
                guiLinkers.bgTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadDialogBgTexture(background);
                guiLinkers.bgTexture.gameObject.SetActive(true);
            }
            else
                guiLinkers.bgTexture.gameObject.SetActive(false);

            guiLinkers.dim.gameObject.SetActive(true);

            updateLayerEffect();
        }

        /// <summary>
        /// A name containing '/' holds one image per job, picked by jobType - 1. Example: "a/b/c"
        /// with jobType 2 gives "b". With jobType 4 the list has no entry, so an empty name comes
        /// back and the background is hidden.
        /// </summary>
        private string getBGName(string bgName)
        {
            if (string.IsNullOrEmpty(bgName))
                return bgName;

            if (bgName.Contains("/"))
            {
                var result = bgName.Split('/');
                int jobIndex = (byte)_activeAvatar.jobType - 1;

                if (result.Length > jobIndex)
                    return result[jobIndex];
                else ///아발론의 신전에서는 직업별로 그림을 그리지 않으니 마땅히 보일 그림이 없음
                    return string.Empty;
            }
            else
                return bgName;
        }

        /// <summary>
        /// The table alpha is a percentage: 60 becomes 0.6. For Flash, the tween lerps from 0 to 1
        /// along the curve, so the dim reads 0 at the start, 0.8 at 70% of the time and 0.6 at the
        /// end. FadeIn goes from fully opaque down to 0.6, and FadeOut goes from 0.6 up to fully
        /// opaque.
        /// </summary>
        private void updateLayerEffect()
        {
            Schemas.dialog_group_t dialog = _currentEvent.entry;
            FrontLayerEffect effect = (FrontLayerEffect)dialog.bg_layer_effect;
            guiLinkers.dim.color = getFrontLayerColor((DialogFxColor)dialog.front_layer_color);

            float alpha = dialog.front_layer_alpha / 100f;

            switch (effect)
            {
                case FrontLayerEffect.Flash:
                    effectAlpha(guiLinkers.dim.gameObject, 0f, 1f, EFFECT_FLASH_TIME, new Keyframe(0, 0), new Keyframe(0.7f, 0.8f), new Keyframe(1f, alpha));
                    break;
                case FrontLayerEffect.FadeIn:
                    effectAlpha(guiLinkers.dim.gameObject, 1f, alpha, EFFECT_FADE_INOUT_TIME);
                    break;
                case FrontLayerEffect.FadeOut:
                    effectAlpha(guiLinkers.dim.gameObject, alpha, 1f, EFFECT_FADE_INOUT_TIME);
                    break;
                default: guiLinkers.dim.alpha = alpha; break;
            }
        }

        /// <summary>
        /// Splits the event code into group and order, then packs them again with the given job.
        /// The default Invalid job gives the key for text that does not depend on job.
        /// </summary>
        private DataCode.Value getCurrentEventDialogCode(JobType.Value jobType = JobType.Value.Invalid)
        {
            if (_currentEvent == null)
                return DataCode.Value.Invalid;

            DataCode.Value key = _currentEvent.eventGroupCode;
            var groupId = (int)DialogEventCode.getGroupId(key);
            var order = DialogEventCode.getOrder(key);

            return makeDialogWordsCode(groupId, order, (byte)jobType);
        }

        /// <summary>
        /// Tries the key for the avatar's job first, then the key without a job, and returns an
        /// empty string when neither has localized text.
        /// </summary>
        private string getTitle()
        {
            DataCode.Value key = getCurrentEventDialogCode(_activeAvatar.jobType);
            string value;

            if (L10n.hasDataCodeDesc(key))
                value = L10n.getDataCodeDesc(key);
            else
            {
                key = getCurrentEventDialogCode(JobType.Value.Invalid);
                if (L10n.hasDataCodeDesc(key))
                    value = L10n.getDataCodeDesc(key);
                else
                    value = string.Empty;
            }

            return value;
        }

        /// <summary>
        /// Uses the same two-key lookup as getTitle, but returns the sub-description, which holds
        /// the spoken line.
        /// </summary>
        private string getDialogMent()
        {
            DataCode.Value key = getCurrentEventDialogCode(_activeAvatar.jobType);
            string value;

            if (L10n.hasDataCodeDesc(key))
                value = L10n.getDataCodeSubDesc(key);
            else
            {
                key = getCurrentEventDialogCode(JobType.Value.Invalid);
                if (L10n.hasDataCodeDesc(key))
                    value = L10n.getDataCodeSubDesc(key);
                else
                    value = string.Empty;
            }

            return value;
        }

        private void updateEpisodeName(DialogDisplayType displayType)
        {
            if (displayType != DialogDisplayType.EpisodeName)
                guiLinkers.episodeName.hide();
            else
                guiLinkers.episodeName.updateContents(getTitle(), getDialogMent());
        }

        private void updateLocalName(DialogDisplayType displayType)
        {
            if (displayType == DialogDisplayType.LocalName)
            {
                guiLinkers.localName.updateContents(getTitle(), getDialogMent());
            }
            else
            {
                guiLinkers.localName.hide();
            }
        }

        private void updateTalkBox(bool show)
        {
            for (int i = 0; i < guiLinkers.objTalkBox.Length; ++i)
                guiLinkers.objTalkBox[i].SetActive(show);
        }

        private void updateActiveAvatar()
        {
            Schemas.dialog_group_t dialog = _currentEvent.entry;
            AvatarPosition position = (AvatarPosition)dialog.avatar_position;
            AvatarType type = (AvatarType)dialog.avatar_type;

            if (isNarration(type) || hasDisplayType((DialogDisplayType)dialog.display_type))
            {
                hideAvatarTextures();
                return;
            }

            switch (position)
            {
                case AvatarPosition.Left:
                    updateActiveAvatar(guiLinkers.left);
                    updateDeactiveAvatar(guiLinkers.right);
                    break;

                default:
                    updateActiveAvatar(guiLinkers.right);
                    updateDeactiveAvatar(guiLinkers.left);
                    break;
            }
        }

        /// <summary>
        /// Packs the key as min + group×2048 + order×32 + job. This gives the job 5 bits (0–31) and
        /// the order 6 bits (0–63) before the fields overlap. Example: group 3, order 2, job 1 is
        /// 6144 + 64 + 1 = 6209 above min.
        /// </summary>
        private DataCode.Value makeDialogWordsCode(int groupId, int order, int job)
        {
            DataCode.Value min = DataCode.getMinDataCode(CodeType.Value.StageEventWords);
            return (DataCode.Value)((int)min + (groupId << 11) + (order << 5) + job);
        }

        /// <summary>
        /// Replaces the newline tag, a literal backslash-n and &lt;pc_name&gt;, which becomes the
        /// avatar name in yellow. The length is measured after these replacements, so the inserted
        /// name and its color markup count toward the auto-play wait.
        /// </summary>
        private void updateTalk()
        {
            string talk = getDialogMent();

            if (talk.Contains(newLineTag))
                talk = talk.Replace(newLineTag, "\n");

            if (talk.Contains("\\n")) // ios의 경우 \\n 이 \n으로 전환된다.
                talk = talk.Replace("\\n", "\n");

            if (talk.Contains("<pc_name>"))
                talk = talk.Replace("<pc_name>", Colors.makeColorNGUIText(_activeAvatar.name, Color.yellow));

            _textLength = talk.Length;

            UILabel dialogText = guiLinkers.dialogText;

            dialogText.text = talk;
            // Disabling and then enabling the label runs its disable and enable handlers again
            // after the text is set.
            dialogText.enabled = false;
            dialogText.enabled = true;
        }

        /// <summary>
        /// The voice clip name is "group_order_job". The job part is the avatar's job only when
        /// job-specific text exists, and Invalid otherwise. Example: group 12, order 3, job 2 with
        /// job text gives "12_3_2". The clip length is stored for waitAndNextDialog.
        /// </summary>
        private void updateVoice()
        {
            DataCode.Value key = getCurrentEventDialogCode(_activeAvatar.jobType);
            DataCode.Value dialogEventCode = _currentEvent.eventGroupCode;
            var groupId = (int)DialogEventCode.getGroupId(dialogEventCode);
            var order = DialogEventCode.getOrder(dialogEventCode);
            var job = (byte)(L10n.hasDataCodeDesc(key) ? _activeAvatar.jobType : JobType.Value.Invalid);
            string file = string.Format("{0}_{1}_{2}", groupId, order, job);

            MonoSingleton<AudioManager>.instance.playEffectSound(file);
            _voiceLength = MonoSingleton<AudioManager>.instance.getSoundLength(file);
        }

        /// <summary>
        /// Lines with a display type other than None are title cards: the talk box, skip button and
        /// toggle are hidden until hideTitleAndNextDialog brings them back. Talk lines restart the
        /// auto-play timer, so the wait is counted from this line.
        /// </summary>
        private void updateDialog()
        {
            if (_currentEvent == null)
                return;

            Schemas.dialog_group_t dialog = _currentEvent.entry;

            if (false == string.IsNullOrEmpty(dialog.bg_sound_name))
                AudioManager.playBgm(dialog.bg_sound_name);

            if (false == string.IsNullOrEmpty(dialog.sound_effect_name))
            {
                MonoSingleton<AudioManager>.instance.stopVoices();
                MonoSingleton<AudioManager>.instance.playEffectSound(dialog.sound_effect_name);
            }

            updateBG();

            DialogDisplayType displayType = (DialogDisplayType)dialog.display_type;

            if (displayType != DialogDisplayType.None)
            {
                updateTalkBox(false);
                guiLinkers.skip.SetActive(false);

                if (null != guiLinkers.autoPlayToggle)
                    guiLinkers.autoPlayToggle.gameObject.SetActive(false);
            }
            else
            {
                updateTalkBox(true);
                updateTalk();

                if (null != _dialogVoice)
                    updateVoice();

                if (Singleton<AccountSettingManager>.instance.setting.scenarioAutoPlay)
                {
                    // The old coroutine is stopped before a new one starts, so at most one advance
                    // is pending.
                    if (null != _waitAndNextDialogCoroutine)
                    {
                        StopCoroutine(_waitAndNextDialogCoroutine);
                        _waitAndNextDialogCoroutine = null;
                    }

                    if (false == isTutorialDialog())
                        _waitAndNextDialogCoroutine = StartCoroutine(waitAndNextDialog());
                }

                guiLinkers.skip.SetActive(true);

                if (null != guiLinkers.autoPlayToggle)
                    guiLinkers.autoPlayToggle.gameObject.SetActive(!isTutorialDialog());
            }

            updateEpisodeName(displayType);
            updateLocalName(displayType);
            updateActiveAvatar();
        }

        #endregion Private Functions
        #region Update Avatar UI

        /// <summary>
        /// Hides both portrait sides at their roots; used for narration and title lines, on disable
        /// and in initGUI.
        /// </summary>
        private void hideAvatarTextures()
        {
            guiLinkers.right.root.SetActive(false);
            guiLinkers.left.root.SetActive(false);
        }

        // 엑티브 캐릭터의 애니메이션 연출량이 많아서 함수 분리했음
        private void updateActiveAvatar(GUIAvatar guiAvatar)
        {
            guiAvatar.activateUIs(true);

            Schemas.dialog_group_t dialog = _currentEvent.entry;
            AvatarType type = (AvatarType)dialog.avatar_type;
            bool enabledPC = (type == AvatarType.PC || type == AvatarType.NPC);

            guiAvatar.root.SetActive(true);
            guiAvatar.nameBox.enabled = enabledPC;
            guiAvatar.name.enabled = enabledPC;
            guiAvatar.texture.gameObject.SetActive(enabledPC);

            guiAvatar.texture.color = enabledPC ? Color.white : Color.black;
            guiAvatar.nameBox.color = Color.white;
            guiAvatar.name.color = Color.white;

            IllustEffect effect = (IllustEffect)dialog.illust_effect;

            switch (effect)
            {
                // Each line with an effect starts a new shake or fade on the portrait.
                case IllustEffect.Shake:StartCoroutine(Position.shake2D(guiAvatar.texture.gameObject.transform, 10f, 0.2f, null)); break;
                case IllustEffect.FadeIn: effectAlpha(guiAvatar.texture.gameObject, 0f, 1f, EFFECT_FADE_INOUT_TIME); break;
                case IllustEffect.FadeOut: effectAlpha(guiAvatar.texture.gameObject, 1f, 0f, EFFECT_FADE_INOUT_TIME); break;
            }

            // The PC portrait comes from the player table entry for the avatar's data code, and
            // the label shows the avatar's name.
            if (type == AvatarType.PC)
            {
                PlayerTemplate player = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(_activeAvatar.dataCode);
                if (player != null)
                {
                    string textureName = player.entry.dialog_portrait_name;

                    if (false == string.IsNullOrEmpty(textureName))
                    {
                        guiAvatar.texture.enabled = true;
                        guiAvatar.texture.mainTexture = MonoSingleton<ResourceManager>.instance.loadTalkTexture(textureName);
                    }
                    else
                    {
                        guiAvatar.texture.enabled = false;
                    }
                }

                guiAvatar.name.text = _activeAvatar == null ? "pc : ???" : _activeAvatar.name;
                guiAvatar.texture.gameObject.SetActive(true);
            }
            else if (type == AvatarType.NPC)
            {
                // 화자가 NPC 일때 Illust Npc Code가 있으면 NPC를 출력 시킨다.
                NpcTemplate npc = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate((DataCode.Value)(int)dialog.illust_npc_code);
                // The portrait is loaded only when the NPC template exists and names a portrait;
                // the label falls back to "npc : ???" when no localized name is found.
                if (npc != null)
                {
                    string IllustPortraitName = npc.entry.dialog_portrait_name;

                    if (false == string.IsNullOrEmpty(IllustPortraitName))
                    {
                        guiAvatar.texture.enabled = true;
                        guiAvatar.texture.mainTexture = MonoSingleton<ResourceManager>.instance.loadTalkTexture(IllustPortraitName);
                    }
                    else
                    {
                        guiAvatar.texture.enabled = false;
                    }
                }

                string nameFromLocalText = L10n.getDataCodeName((DataCode.Value)(int)dialog.illust_npc_code);
                guiAvatar.name.text = string.IsNullOrEmpty(nameFromLocalText) ? "npc : ???" : nameFromLocalText;
                guiAvatar.texture.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// In a monologue the other side is hidden. Otherwise it stays visible but darkened; its
        /// texture is not changed, so it keeps whatever it showed last.
        /// </summary>
        private void updateDeactiveAvatar(GUIAvatar avatar)
        {
            if (_currentEvent.entry.monologue == (byte)Monologue.Use)
            {
                avatar.activateUIs(false);
                return;
            }

            avatar.activateUIs(true);

            avatar.texture.color = Colors.dialogFxDark;
            avatar.name.color = Colors.dialogFxDark;
            avatar.nameBox.color = Colors.dialogFxDark;
        }

        #endregion Update Avatar UI

        #region Util & etc

        /// <summary>
        /// The coroutine handle is not stored, so a new effect on the same widget runs alongside
        /// any earlier one that is still going.
        /// </summary>
        private void effectAlpha(GameObject target, float from, float to, float duration, params Keyframe[] keyFrames)
        {
            StartCoroutine(tweenAlpha(target, from, to, duration, keyFrames));
        }

        /// <summary>
        /// Time advances by Time.fixedDeltaTime once per frame, not by the frame's real length.
        /// With a fixed step of 0.02 and a duration of 0.5, the tween lasts 25 frames. The last
        /// step runs with time ≥ duration, and Mathf.Lerp clamps t, so a tween without a curve ends
        /// exactly at 'to'.
        /// </summary>
        private IEnumerator tweenAlpha(GameObject target, float from, float to, float duration, params Keyframe[] keyFrames)
        {
            UIWidget widget = target.GetComponent<UIWidget>();
            AnimationCurve curve = null;

            if (keyFrames.Length > 0)
                curve = new AnimationCurve(keyFrames);

            float time = 0;
            float percent = 0;

            while (true)
            {
                percent = time / duration;
                percent = (null != curve) ? curve.Evaluate(percent) : percent;

                widget.alpha = Mathf.Lerp(from, to, percent);

                if (time >= duration)
                    break;

                yield return null;

                time += Time.fixedDeltaTime;
            }
        }

        /// <summary>
        /// NotUse and any unlisted value give white.
        /// </summary>
        private Color getFrontLayerColor(DialogFxColor fxColor)
        {
            switch (fxColor)
            {
                case DialogFxColor.Dark: return Color.black;
                case DialogFxColor.Red: return Color.red;
            }

            return Color.white;
        }

        private bool isNarration(AvatarType type)
        {
            return AvatarType.NarrationSmall == type || AvatarType.NarrationBig == type;
        }

        private bool hasDisplayType(DialogDisplayType type)
        {
            return DialogDisplayType.EpisodeName == type || DialogDisplayType.LocalName == type;
        }

        /// <summary>
        /// With no voice object, the wait is length × per-char wait: 40 chars × 0.1 = 4 s. With a
        /// clip of known length, the wait is that length plus the table offset. With a voice object
        /// but a zero length, it is the text time plus the offset, capped at the table maximum. A
        /// realtime wait is used, so a time scale of 0 does not stall it.
        /// </summary>
        private IEnumerator waitAndNextDialog()
        {
            float waitTime = 0f;

            if (null == _dialogVoice) //음성이 없으면 텍스트 기준으로 대기시간 정한다.
            {
                waitTime = _textLength * _waittimePerText;
            }
            else if (0 != _voiceLength)
            {
                waitTime = _voiceLength + PropertyTable.timeDialogVoiceOffset;
            }
            else
            {
                waitTime = _textLength * _waittimePerText + PropertyTable.timeDialogVoiceOffset;

                if (waitTime > PropertyTable.waitMaxDialogeventEmptysound)
                    waitTime = PropertyTable.waitMaxDialogeventEmptysound;
            }

            yield return new WaitForSecondsRealtime(waitTime);

            nextDialog();
        }

        // 일정시간이 경과되면 다음 대사로 넘어감
        private void updateContinuousBattle()
        {
            if (false == MonoSingleton<ContinuousBattleManager>.hasInstance())
                return;

            if (false == MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
                return;

            if (!_isPlaying)
                return;

            if (DateTimeUtil.isInfinite(lastUpdateTime))
            {
                lastUpdateTime = System.DateTime.Now;
                return;
            }

            var spanTime = System.DateTime.Now - lastUpdateTime;
            if (spanTime.Seconds < autoPagingDelay)
                return;

            nextDialog();
            lastUpdateTime = System.DateTime.Now;
        }

        // 튜토리얼 컷신 대사인지 체크
        private bool isTutorialDialog()
        {
            if (_currentEvent == null)
                return false;

            DataCode.Value key = _currentEvent.eventGroupCode;
            var groupId = (int)DialogEventCode.getGroupId(key);

            // 튜토리얼의 대화 그룹ID는 8000이상
            return groupId >= 8000;
        }
        #endregion Util & etc
    }
}
