/*
 * Runs the job-change dialog for the account's active avatar. On activation it stores that avatar,
 * refreshes one icon per job step and focuses a step: a preview code left in GameManager if there
 * is one, otherwise the avatar's own step. setFocus rebuilds the description panel, the skill
 * slots, the focus markers and a preview model, and stores _focusStep, which gevJobChange,
 * gevPreview and the skill buttons later read. A change must pass checkLowStep, canStep,
 * checkLevel and completeQuest, then a yes/no box, and is sent to ContentManager online or applied
 * through jobChanged offline. Step buttons also play a voice line, throttled by a touch counter
 * that a 30-second coroutine clears.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class DialogJobChange : DialogBase
    {
        /// <summary>
        /// Tooltip used by the two skill buttons; setFocus and setJobChangeMenu close it so it
        /// never outlives the focus it was opened for.
        /// </summary>
        [SerializeField]
        private DialogSkillTooltip skillToolTip;
        public ShowWindowAvatar displayAvatar;
        public JobChangeObject guiLinker;
        public GUIJobLevel guiJobLevel;
        private Avatar _avatar;
        /// <summary>
        /// Step currently shown in the info panel; the job-change, preview and unit-forum actions
        /// all act on it rather than on the avatar's real step.
        /// </summary>
        private JobStepType.Value _focusStep;
        /// <summary>
        /// Step whose voice line played last; set to Boundary, which no step button passes, so the
        /// next button press always counts as a new step in canPlayVoice.
        /// </summary>
        private JobStepType.Value _voiceFocusStep;
        /// <summary>
        /// Data code of the preview avatar built in setFocus, passed to the unit forum.
        /// </summary>
        private DataCode.Value _jobCode;
        // The skill groups of the two skills shown for the job in focus.
        private DataCode.Value[] _curSkillGroupCode = new DataCode.Value[2];
        /// <summary>
        /// Taps on the same step since the last reset; canPlayVoice reads it to throttle voice
        /// lines.
        /// </summary>
        private int _touchCount;
        /// <summary>
        /// Pending 30-second reset started by introduceCharacter; kept so resetVoiceCooltime can
        /// stop it when the step changes.
        /// </summary>
        private Coroutine _waitAndResetCooltimeCoroutine;

        private void Awake()
        {
            // The level labels written below use the same 20 and 200 thresholds that checkLevel
            // applies to first and third steps.
            string firstJob = L10n.getText("txt_ui_first_trans_job");
            this.guiJobLevel.firstJobA.text = firstJob + " A";
            this.guiJobLevel.firstJobB.text = firstJob + " B";
            string secondJob = L10n.getText("txt_ui_second_trans_job");
            this.guiJobLevel.secondJobA.text = secondJob + " A";
            this.guiJobLevel.secondJobB.text = secondJob + " B";
            string firstLevel = "Lv" + 20.ToString();
            this.guiJobLevel.firstJobALevel.text = firstLevel;
            this.guiJobLevel.firstJobBLevel.text = firstLevel;
            string thirdLevel = "Lv" + 200.ToString();
            this.guiJobLevel.thirdJobALevel.text = thirdLevel;
            this.guiJobLevel.thirdJobBLevel.text = thirdLevel;
        }

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            this.init(L10n.getText("txt_ui_job_change"), base.gameObject);
            // Loads sound effects for the active avatar's template before setJobChangeMenu can
            // play any voice or effect.
            MonoSingleton<ResourceManager>.instance.loadSfxForJob(Singleton<Account>.instance.activeAvatar.playerTemplate);
            this.setJobChangeMenu();
        }

        protected override void uiUpdate()
        {
            base.uiUpdate();
            // The loop index is cast straight to a step, so guiLinker.job must be ordered by each
            // step's byte value; playSuccessFx and updateIcon index the same array the same way.
            for (int i = 0; i < this.guiLinker.job.Length; i++)
            {
                this.updateIcon((JobStepType.Value)(byte)i);
            }
        }

        /// <summary>
        /// Applies a finished job change or reset. The steps run in order: update the avatar model,
        /// take off both weapons, refresh all icons, then refocus, using the new state when
        /// redrawing the panel. With isReset the focus goes back to None; otherwise the focus the
        /// player chose stays. The success effect plays on the icon of the avatar's new step, not
        /// the focused one.
        /// </summary>
        public void jobChanged(DataCode.Value resultCode, bool isReset)
        {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Success_001");
            this._avatar.jobChanged(this.displayAvatar.loadedCharacter, resultCode, isReset);
            Inventory inventory = Singleton<Account>.instance.inventory;
            this._avatar.unequip(EquipSlot.Value.MainWeapon, inventory);
            this._avatar.unequip(EquipSlot.Value.SubWeapon, inventory);
            this.uiUpdate();
            if (isReset)
            {
                this._focusStep = JobStepType.Value.None;
            }
            this.setFocus(this._focusStep);
            // Clearing the voice focus makes the next step tap play its line, even if the tap is
            // on the step that was focused before.
            this._voiceFocusStep = JobStepType.Value.Boundary;
            this.playSuccessFx(PlayerCode.getJobStepType(this._avatar.dataCode));
            // The respawn only runs if a SquareManager exists; the chat respawn message is sent in
            // every case.
            if (MonoSingleton<SquareManager>.hasInstance())
            {
                MonoSingleton<SquareManager>.instance.respawnLocalPlayer(false);
            }
            MonoSingleton<ChatManager>.instance.sendRespwanMessage();
        }

        /// <summary>
        /// Entry point from onActivateDialogMenu. _avatar is set before uiUpdate because every step
        /// check reads its data code.
        /// </summary>
        private void setJobChangeMenu()
        {
            this._avatar = Singleton<Account>.instance.activeAvatar;
            this.uiUpdate();
            DataCode.Value playerCode = DataCode.Value.Invalid;
            // A valid preview code, written by gevPreview, is used once and then set back to
            // Invalid, so a later opening focuses the avatar's own step.
            if (DataCode.isValid(MonoSingleton<GameManager>.instance.previewPlayerCode))
            {
                playerCode = MonoSingleton<GameManager>.instance.previewPlayerCode;
                MonoSingleton<GameManager>.instance.previewPlayerCode = DataCode.Value.Invalid;
            }
            else
            {
                playerCode = this._avatar.dataCode;
            }
            // Focus is set through MainThreadManager.Run; the lambda captures playerCode, which is
            // not changed after this point.
            MainThreadManager.Run(() => this.setFocus(PlayerCode.getJobStepType(playerCode)));
            MonoSingleton<AudioManager>.instance.stopVoices();
            MonoSingleton<AudioManager>.instance.stopAndPlayEffectSound("Voice_JobChange");
            this._voiceFocusStep = JobStepType.Value.Boundary;
            this.skillToolTip.close();
        }

        /// <summary>
        /// Builds the icon for one step from the avatar's job type combined with that step, so all
        /// icons belong to the avatar's current job line. Example: a step that is neither reached
        /// nor changeable gets the lock symbol and the dark tint; a changeable step drops the lock
        /// and plays the changeable effect. Level is not checked here, only canStep and
        /// completeQuest. Icons without a lock symbol only get their sprite and name.
        /// </summary>
        private void updateIcon(JobStepType.Value step)
        {
            GUIJobIcon jobIcon = this.guiLinker.job[(int)step];
            DataCode.Value playerCode = this.makeDataCode(step);
            PlayerTemplate playerTemplate = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(playerCode);
            if (playerTemplate != null)
            {
                jobIcon.icon.spriteName = playerTemplate.entry.emblem_name;
            }
            jobIcon.name.text = L10n.getDataCodeName(playerCode);
            if (jobIcon.lockSimbol == null)
            {
                return;
            }
            bool changeable = this.canStep(step) && this.completeQuest(step);
            bool valid = this.validStep(step);
            jobIcon.lockSimbol.enabled = !(valid || changeable);
            jobIcon.icon.color = !valid && !changeable ? Colors.dialogFxDark : Colors.normalColor;
            this.playChangeableFx(jobIcon, changeable);
        }

        /// <summary>
        /// True for steps already passed on the avatar's own branch. For an avatar on an A step, an
        /// A step with a byte value not above the current one is valid, and every B step is not. An
        /// avatar on None (neither A nor B) gets false for every step.
        /// </summary>
        private bool validStep(JobStepType.Value step)
        {
            if (!JobStepType.isValid(step))
            {
                return false;
            }
            JobStepType.Value value = PlayerCode.getJobStepType(this._avatar.dataCode);
            if (JobStepType.isA(value) && JobStepType.isA(step))
            {
                return (byte)step <= (byte)value;
            }
            if (JobStepType.isB(value) && JobStepType.isB(step))
            {
                return (byte)step <= (byte)value;
            }
            return false;
        }

        /// <summary>
        /// Gate used first by gevJobChange. A None target always fails. A target with a higher byte
        /// value passes whatever its branch. Otherwise it fails on the same branch and passes on
        /// the other, so a cross-branch move is left for canStep to turn down with the step
        /// message.
        /// </summary>
        private bool checkLowStep(JobStepType.Value nextStep)
        {
            if (!JobStepType.isValid(nextStep))
            {
                return false;
            }
            JobStepType.Value value = PlayerCode.getJobStepType(this._avatar.dataCode);
            if (JobStepType.isNone(nextStep))
            {
                return false;
            }
            if ((byte)value < (byte)nextStep)
            {
                return true;
            }
            if (JobStepType.isA(value) && JobStepType.isA(nextStep))
            {
                return false;
            }
            if (JobStepType.isB(value) && JobStepType.isB(nextStep))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// From None, any valid step with a higher byte value is allowed, on either branch. From
        /// any other step, the target must have a strictly higher byte value and share the current
        /// A or B branch. Every check here depends on the enum's numeric order.
        /// </summary>
        private bool canStep(JobStepType.Value nextStep)
        {
            if (!JobStepType.isValid(nextStep))
            {
                return false;
            }
            JobStepType.Value value = PlayerCode.getJobStepType(this._avatar.dataCode);
            if (JobStepType.isNone(value))
            {
                return (byte)value < (byte)nextStep;
            }
            if ((byte)value >= (byte)nextStep)
            {
                return false;
            }
            if (JobStepType.isA(value) && JobStepType.isA(nextStep))
            {
                return true;
            }
            return JobStepType.isB(value) && JobStepType.isB(nextStep);
        }

        /// <summary>
        /// Chooses one message explaining why a step can't be taken; the first check that matches
        /// wins. Reached or same-branch steps give the complete message, cross-branch steps give
        /// the step message, and a new tier checks level before the job lock state. The level and
        /// lock thresholds match those in checkLevel and completeQuest.
        /// </summary>
        private void showReason(JobStepType.Value step)
        {
            JobStepType.Value value = PlayerCode.getJobStepType(this._avatar.dataCode);
            if (JobStepType.isNone(step))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_complete_job"), null);
                return;
            }
            if (JobStepType.isFirst(value) && !JobStepType.isSecond(step))
            {
                if ((JobStepType.isA(value) && JobStepType.isA(step)) || (JobStepType.isB(value) && JobStepType.isB(step)))
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_complete_job"), null);
                    return;
                }
            }
            if (JobStepType.isSecond(value))
            {
                if ((JobStepType.isA(value) && JobStepType.isA(step)) || (JobStepType.isB(value) && JobStepType.isB(step)))
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_complete_job"), null);
                    return;
                }
            }
            // Runs only after the two same-branch checks above have found nothing, so here any A/B
            // mismatch means the branch can't be switched.
            if (!JobStepType.isNone(value) && !JobStepType.isNone(step))
            {
                if ((JobStepType.isA(value) && !JobStepType.isA(step)) || (JobStepType.isB(value) && !JobStepType.isB(step)))
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_step"), null);
                    return;
                }
            }
            if (!JobStepType.isFirst(value) && JobStepType.isFirst(step))
            {
                if (this._avatar.currentLevel < 20)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_level"), null);
                    return;
                }
                // The lock state is compared as an int; at least 2 is needed for a first step, 4
                // for a second and 6 for a third, the same thresholds as completeQuest.
                if (2 > (int)this._avatar.getJobLockState())
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_quest"), null);
                    return;
                }
            }
            if (!JobStepType.isSecond(value) && JobStepType.isSecond(step))
            {
                if (this._avatar.currentLevel < 50)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_level"), null);
                    return;
                }
                if (4 > (int)this._avatar.getJobLockState())
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_quest"), null);
                    return;
                }
            }
            if (!JobStepType.isThird(value) && JobStepType.isThird(step))
            {
                if (this._avatar.currentLevel < 200)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_level"), null);
                    return;
                }
                if (6 > (int)this._avatar.getJobLockState())
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_quest"), null);
                }
            }
        }

        /// <summary>
        /// Minimum avatar level for the target's tier: 20 for first, 50 for second, 200 for third.
        /// None and invalid steps return false. Example: a level-49 avatar passes for a first step
        /// and fails for a second.
        /// </summary>
        private bool checkLevel(JobStepType.Value nextStep)
        {
            if (!JobStepType.isValid(nextStep))
            {
                return false;
            }
            if (JobStepType.isFirst(nextStep))
            {
                return this._avatar.currentLevel >= 20;
            }
            if (JobStepType.isSecond(nextStep))
            {
                return this._avatar.currentLevel >= 50;
            }
            if (JobStepType.isThird(nextStep))
            {
                return this._avatar.currentLevel >= 200;
            }
            return false;
        }

        /// <summary>
        /// Compares the avatar's job lock state, as an int, with a fixed threshold for each tier:
        /// 2, 4 or 6. It returns false for None or invalid steps.
        /// </summary>
        private bool completeQuest(JobStepType.Value nextStep)
        {
            if (!JobStepType.isValid(nextStep))
            {
                return false;
            }
            if (JobStepType.isFirst(nextStep))
            {
                return 2 <= (int)this._avatar.getJobLockState();
            }
            if (JobStepType.isSecond(nextStep))
            {
                return 4 <= (int)this._avatar.getJobLockState();
            }
            if (JobStepType.isThird(nextStep))
            {
                return 6 <= (int)this._avatar.getJobLockState();
            }
            return false;
        }

        /// <summary>
        /// Redraws the info panel for the job code made from the avatar's job type and the given
        /// step.
        /// </summary>
        private void updateDesc(JobStepType.Value step)
        {
            DataCode.Value playerCode = this.makeDataCode(step);
            this.guiLinker.info.name.text = L10n.getDataCodeName(playerCode);
            this.guiLinker.info.desc.text = L10n.getDataCodeDesc(playerCode);
            string subDesc = L10n.getDataCodeSubDesc(playerCode);
            // The two replacements turn both "<br>" and the two-character sequence backslash-n
            // into real newlines. Every newline then becomes " : ", so "A<br>B" is shown as "A :
            // B" on one line.
            subDesc = subDesc.Replace("<br>", "\n");
            subDesc = subDesc.Replace("\\n", "\n");
            subDesc = subDesc.Replace("\n", " : ");
            this.guiLinker.info.abilityDesc.text = subDesc;
            PlayerTemplate playerTemplate = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(playerCode);
            // With no template the method returns before the skills and role text are set, so
            // those parts keep what the last focus wrote.
            if (playerTemplate == null)
            {
                return;
            }
            // Each tier maps to its own template skill fields. None and first show two skills.
            // Second and third show only one, and the second slot is set to Invalid so it is
            // hidden and gevSkill2 gets Invalid.
            if (JobStepType.isNone(step))
            {
                this.setSkill(0, (DataCode.Value)(int)playerTemplate.entry.active_1);
                this.setSkill(1, (DataCode.Value)(int)playerTemplate.entry.active_2);
            }
            else if (JobStepType.isFirst(step))
            {
                this.setSkill(0, (DataCode.Value)(int)playerTemplate.entry.active_3);
                this.setSkill(1, (DataCode.Value)(int)playerTemplate.entry.active_4);
            }
            else if (JobStepType.isSecond(step))
            {
                this.setSkill(0, (DataCode.Value)(int)playerTemplate.entry.active_5);
                this.setSkill(1, DataCode.Value.Invalid);
            }
            else if (JobStepType.isThird(step))
            {
                this.setSkill(0, (DataCode.Value)(int)playerTemplate.entry.active_6);
                this.setSkill(1, DataCode.Value.Invalid);
            }
            this.guiLinker.info.roleDesc.text = string.Format("{0} : [FFD700]{1} {2}[-]", L10n.getText("txt_ui_prime_role_type"), SubRoleType.getString(playerTemplate.subRoleType), RoleType.getString(playerTemplate.roleType));
        }

        /// <summary>
        /// Fills one of the two skill slots. The code is stored before any check on it, so
        /// gevSkill1/gevSkill2 always see what the slot was last set to, even Invalid. The name is
        /// cleared first, so an invalid code or a missing template leaves an empty label; an
        /// invalid code also hides the icon.
        /// </summary>
        private void setSkill(int guiIndex, DataCode.Value skillGroupCode)
        {
            if (guiIndex < 0)
            {
                return;
            }
            if (guiIndex >= this.guiLinker.info.skills.Length)
            {
                return;
            }
            this._curSkillGroupCode[guiIndex] = skillGroupCode;
            GUIJobSkill jobSkill = this.guiLinker.info.skills[guiIndex];
            jobSkill.icon.gameObject.SetActive(DataCode.isValid(skillGroupCode));
            jobSkill.name.text = string.Empty;
            if (!DataCode.isValid(skillGroupCode))
            {
                return;
            }
            SkillGroupTemplate skillGroupTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(skillGroupCode);
            if (skillGroupTemplate == null)
            {
                return;
            }
            KeyValue iconInfo = skillGroupTemplate.getSkillIconInfo();
            Gui.setSprite(jobSkill.icon, iconInfo);
            jobSkill.name.text = L10n.getDataCodeName(skillGroupCode);
        }

        /// <summary>
        /// Every code the dialog builds keeps the avatar's current job type and changes only the
        /// step.
        /// </summary>
        private DataCode.Value makeDataCode(JobStepType.Value step)
        {
            return PlayerCode.make(PlayerCode.getJobType(this._avatar.dataCode), step);
        }

        /// <summary>
        /// Central focus change, used by the step buttons, the menu setup and jobChanged. A marker
        /// is on when its array index equals the step's byte value. A new Avatar is built from the
        /// focused code and named after the step's enum name, purely for the preview model.
        /// </summary>
        private void setFocus(JobStepType.Value step)
        {
            this._focusStep = step;
            this.updateDesc(this._focusStep);
            for (int i = 0; i < this.guiLinker.focuses.Length; i++)
            {
                this.guiLinker.focuses[i].Set(i == (byte)this._focusStep, true);
            }
            Avatar avatar = new Avatar(this.makeDataCode(this._focusStep));
            this._jobCode = avatar.dataCode;
            avatar.setName(step.ToString());
            this.displayAvatar.loadPlayer(avatar, true, AllowEventType.AllRotation, false, -1000f);
            // Preview is turned off for None, and its sprite is greyed to half alpha to match.
            bool canPreview = this._focusStep != JobStepType.Value.None;
            this.guiLinker.previewButton.isEnabled = canPreview;
            UISprite previewSprite = this.guiLinker.previewButton.GetComponent<UISprite>();
            if (previewSprite != null)
            {
                previewSprite.color = !canPreview ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color.white;
            }
            this.skillToolTip.close();
        }

        /// <summary>
        /// Indexes guiLinker.job by the step's byte value, like uiUpdate; an icon with no particle
        /// system does nothing.
        /// </summary>
        private void playSuccessFx(JobStepType.Value step)
        {
            GUIJobIcon jobIcon = this.guiLinker.job[(int)step];
            if (jobIcon.particle != null)
            {
                jobIcon.particle.Play();
            }
        }

        private void playChangeableFx(GUIJobIcon jobIcon, bool on)
        {
            if (on)
            {
                jobIcon.canChangeFx.Play();
            }
            else
            {
                jobIcon.canChangeFx.Stop();
            }
        }

        /// <summary>
        /// Online, the request carries useCash and the dialog waits on ContentManager. Offline, the
        /// reset is applied at once through jobChanged with isReset true, using the None code of
        /// the current job.
        /// </summary>
        private void reqInitJob(bool useCash)
        {
            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                MonoSingleton<ContentManager>.instance.reqInitJob(this, this._avatar.id, useCash);
                return;
            }
            this._focusStep = JobStepType.Value.None;
            this.jobChanged(this.makeDataCode(this._focusStep), true);
        }

        /// <summary>
        /// Reset is refused for an avatar already on None. Otherwise a two-option payment box
        /// offers the sub-cash or the cash cost from PropertyTable, and onResetJobSelected receives
        /// the choice.
        /// </summary>
        public void gevInitJob()
        {
            JobStepType.Value value = PlayerCode.getJobStepType(this._avatar.dataCode);
            if (JobStepType.isNone(value))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_is_basic_job"), null);
                return;
            }
            MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly(PaymentMethod.SubCash, PropertyTable.jobChangeSubCashCost, PaymentMethod.Cash, PropertyTable.jobChangeCashCost, L10n.getText("txt_ui_purchase_reset_job"), L10n.getText("txt_msg_ask_reset_job"), new System.Action<PaymentMessageBoxAction>(this.onResetJobSelected), null, string.Empty);
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows its message: step order,
        /// branch, level, then quest. Example: an avatar on an A step that focuses a B step with a
        /// lower byte value passes checkLowStep and is stopped by canStep with the step message.
        /// </summary>
        public void gevJobChange()
        {
            if (!this.checkLowStep(this._focusStep))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_complete_job"), null);
                return;
            }
            if (!this.canStep(this._focusStep))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_step"), null);
                return;
            }
            if (!this.checkLevel(this._focusStep))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_level"), null);
                return;
            }
            if (!this.completeQuest(this._focusStep))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_failed_change_job_quest"), null);
                return;
            }
            // The target code is computed before the yes/no box and captured by the lambda, so
            // changing the focus while the box is open does not change which job is requested.
            DataCode.Value nextPlayerCode = this.makeDataCode(this._focusStep);
            MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_ask_change_job"), L10n.getDataCodeName(nextPlayerCode)), new System.Action<MessageBoxAction>(clickedType =>
            {
                if (clickedType != MessageBoxAction.Yes)
                {
                    return;
                }
                if (!MonoSingleton<GameManager>.instance.isOnline)
                {
                    this.jobChanged(nextPlayerCode, false);
                    return;
                }
                MonoSingleton<ContentManager>.instance.reqJobChange(this, this._avatar.id, nextPlayerCode);
            }));
        }

        /// <summary>
        /// Stores the focused code for setJobChangeMenu to read on the next opening, then changes
        /// to the gymnasium scene.
        /// </summary>
        public void gevPreview()
        {
            DataCode.Value next = this.makeDataCode(this._focusStep);
            MonoSingleton<GameManager>.instance.previewPlayerCode = next;
            MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.gymnasium_1, SceneSubType.None, null, true);
        }

        /// <summary>
        /// Clears the tap count and stops any pending 30-second reset, so no old coroutine can
        /// clear the count later.
        /// </summary>
        private void resetVoiceCooltime()
        {
            this._touchCount = 0;
            if (this._waitAndResetCooltimeCoroutine != null)
            {
                base.StopCoroutine(this._waitAndResetCooltimeCoroutine);
                this._waitAndResetCooltimeCoroutine = null;
            }
        }

        private IEnumerator waitAndResetCooltime()
        {
            yield return new WaitForSeconds(30f);
            this.resetVoiceCooltime();
        }

        /// <summary>
        /// Worked sequence on one step: a first tap on a new step resets and plays (count 1). Taps
        /// two to four are silent (count 2, 3, 4). Tap five is silent and resets to 0, and tap six
        /// plays again. Waiting 30 seconds after a played line also resets the count.
        /// </summary>
        private bool canPlayVoice(JobStepType.Value step)
        {
            if (this._voiceFocusStep != step)
            {
                this.resetVoiceCooltime();
                this._touchCount++;
                return true;
            }
            if (this._touchCount == 0)
            {
                this._touchCount++;
                return true;
            }
            if (this._touchCount < 4)
            {
                this._touchCount++;
                return false;
            }
            this.resetVoiceCooltime();
            return false;
        }

        /// <summary>
        /// The 30-second reset starts only when a line will play, and the field holds it so a tap
        /// on another step can stop it. A step outside the switch keeps the empty name.
        /// </summary>
        private void introduceCharacter(JobStepType.Value step)
        {
            if (!this.canPlayVoice(step))
            {
                return;
            }
            this._waitAndResetCooltimeCoroutine = base.StartCoroutine(this.waitAndResetCooltime());
            string voiceName = string.Empty;
            MonoSingleton<AudioManager>.instance.stopVoices();
            switch (step)
            {
                case JobStepType.Value.None:
                    voiceName = "Voice_BasicJob";
                    break;
                case JobStepType.Value.FirstA:
                    voiceName = "Voice_FirstJobA";
                    break;
                case JobStepType.Value.FirstB:
                    voiceName = "Voice_FirstJobB";
                    break;
                case JobStepType.Value.SecondA:
                    voiceName = "Voice_SecondJobA";
                    break;
                case JobStepType.Value.SecondB:
                    voiceName = "Voice_SecondJobB";
                    break;
                case JobStepType.Value.ThirdA:
                    voiceName = "Voice_ThirdJobA";
                    break;
                case JobStepType.Value.ThirdB:
                    voiceName = "Voice_ThirdJobB";
                    break;
            }
            MonoSingleton<AudioManager>.instance.playEffectSound(voiceName);
            this._voiceFocusStep = step;
        }

        /// <summary>
        /// Opens the tooltip for an active skill built from the group template; if no template is
        /// found for the code, nothing is shown.
        /// </summary>
        private void showSkillTooltip(DataCode.Value skillcode)
        {
            SkillGroupTemplate skillGroupTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(skillcode);
            if (skillGroupTemplate == null)
            {
                return;
            }
            Skill skill = new Skill(SkillCategory.Value.Active, skillGroupTemplate.skillGroupCode, 1);
            this.skillToolTip.show(SkillCategory.Value.Active, skill, 0, 1);
        }

        /// <summary>
        /// Each step button first runs the voice throttle, which compares against _voiceFocusStep,
        /// and then moves the panel focus.
        /// </summary>
        public void gevNone()
        {
            this.introduceCharacter(JobStepType.Value.None);
            this.setFocus(JobStepType.Value.None);
        }

        public void gevFirstA()
        {
            this.introduceCharacter(JobStepType.Value.FirstA);
            this.setFocus(JobStepType.Value.FirstA);
        }

        public void gevFirstB()
        {
            this.introduceCharacter(JobStepType.Value.FirstB);
            this.setFocus(JobStepType.Value.FirstB);
        }

        public void gevSecondA()
        {
            this.introduceCharacter(JobStepType.Value.SecondA);
            this.setFocus(JobStepType.Value.SecondA);
        }

        public void gevSecondB()
        {
            this.introduceCharacter(JobStepType.Value.SecondB);
            this.setFocus(JobStepType.Value.SecondB);
        }

        public void gevThirdA()
        {
            this.introduceCharacter(JobStepType.Value.ThirdA);
            this.setFocus(JobStepType.Value.ThirdA);
        }

        public void gevThirdB()
        {
            this.introduceCharacter(JobStepType.Value.ThirdB);
            this.setFocus(JobStepType.Value.ThirdB);
        }

        public void gevHelpTutorial_JobChange()
        {
            this.openHelpPage(Rs2.Protocol.TutorialCategory.jobChange, 0);
        }

        /// <summary>
        /// Uses the code of the preview avatar from the last setFocus, not the avatar's own job.
        /// </summary>
        public void gevOpenUnitforum()
        {
            MonoSingleton<Four33UnitForum>.instance.open(this._jobCode, UnitforumType.Job);
        }

        public void gevSkill1()
        {
            this.showSkillTooltip(this._curSkillGroupCode[0]);
        }

        public void gevSkill2()
        {
            this.showSkillTooltip(this._curSkillGroupCode[1]);
        }

        /// <summary>
        /// Option 1 resets with useCash false and option 2 with useCash true; any other result,
        /// such as closing the box, does nothing.
        /// </summary>
        private void onResetJobSelected(PaymentMessageBoxAction clickedType)
        {
            if (clickedType == PaymentMessageBoxAction.UsePaymentType1)
            {
                this.reqInitJob(false);
                return;
            }
            if (clickedType == PaymentMessageBoxAction.UsePaymentType2)
            {
                this.reqInitJob(true);
            }
        }
    }
}
