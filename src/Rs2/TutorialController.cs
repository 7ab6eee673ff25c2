/*
 * Runs a scripted, step-by-step tutorial for one order and category pair. It loads the step list
 * from the tutorial table, spawns overlay pieces under a UI root and wires their press events back
 * into the controller. Advancing always goes through tryNextStep, which fires the leaving step's
 * pending SendMessage and then calls nextStep. nextStep stops the old step's coroutines, resumes
 * play, moves stepIndex forward and starts runTutorialStep, which resolves target objects frame by
 * frame before handing the step to the overlays. A step can end through scene triggers, GUI
 * presses, dash or grab completion, an event dialog, a lifetime timer or an outside call, and
 * initialize must run before any of these.
 */
using Rs2;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
    /// <summary>
    /// A singleton component. The static _playing flag outlives any one instance, so isPlaying also
    /// checks that an instance exists.
    /// </summary>
    public class TutorialController : MonoSingleton<TutorialController>
    {
        /// <summary>
        /// Every trigger event advances exactly one step. initialize hooks these only for the Basic
        /// category, but deinitialize unhooks them for every category; removing a handler that was
        /// never added does nothing.
        /// </summary>
        [SerializeField]
        private TutorialTriggerNextStep[] nextStepTriggers;
        [SerializeField]
        private TutorialWaveTrigger[] waveTriggers;
        [SerializeField]
        private TutorialTriggerByMonsterPopulation[] populationTriggers;
        /// <summary>
        /// Resource names passed to ResourceManager.loadTutorialPrefab in createObject, one per
        /// overlay piece.
        /// </summary>
        [SerializeField]
        private string prefabNameDim;
        [SerializeField]
        private string prefabNameArrow;
        [SerializeField]
        private string prefabNameInput;
        [SerializeField]
        private string prefabNamePopup;
        [SerializeField]
        private string prefabNameGuide;
        [SerializeField]
        private string prefabNameSkipBtn;
        [SerializeField]
        private string prefabNameMessage;
        /// <summary>
        /// Seconds added to each step's inputDisplayDuration before GUI presses count. The value is
        /// also copied into TutorialInput.
        /// </summary>
        [SerializeField]
        private float defaultInputDelay;
        private TutorialOrderType _currOrder;
        private TutorialCategory _currCategory;
        private TutorialDim dim;
        private TutorialArrow arrow;
        private TutorialInput input;
        private TutorialPopup popup;
        private TutorialGuide guide;
        private TutorialSkip skipBtn;
        private TutorialMessage msg;
        private TutorialStepGUI[] guiSteps;
        private List<TutorialStep> tutorialSteps;
        /// <summary>
        /// -1 means no step has started yet. nextStep pre-increments this value, so the first step
        /// it runs is index 0.
        /// </summary>
        private int stepIndex = -1;
        private TutorialStep currStep;
        /// <summary>
        /// The Time.unscaledTime at which runTutorialStep finished setting up the current step. It
        /// is read by enableGuiInput and is not affected by Time.timeScale.
        /// </summary>
        private float inputDelayStart;
        /// <summary>
        /// Set by runTutorialStep for Dash, DoubleDash and Step_Grab steps, and cleared by
        /// clearInputCheckAndNextStep. isCheckableDashes requires it to be set.
        /// </summary>
        private bool enableCheckInputType;
        /// <summary>
        /// The latest dash count reported by checkEvadeInputType. It is overwritten on each report,
        /// not summed.
        /// </summary>
        private int _dashCount;
        /// <summary>
        /// False while runTutorialStep is still resolving targets. enableGuiInput ignores every
        /// press until it turns true.
        /// </summary>
        private bool enableCheckNextStep;
        /// <summary>
        /// Both coroutines are stopped at the start of nextStep, so the old step's wait loops and
        /// lifetime timer cannot advance the new step.
        /// </summary>
        private Coroutine stepRoutine;
        private Coroutine lifeTimeRoutine;
        public TutorialOrderType currOrder
        {
            get { return _currOrder; }
        }

        public TutorialCategory currCategory
        {
            get { return _currCategory; }
        }

        /// <summary>
        /// Stored by tryNextStep(StageClearResult) and later handed to the HUD reward display in
        /// setFinishTutorial.
        /// </summary>
        public StageClearResult basicClearResult { get; private set; }

        public int currStepIndex
        {
            get { return stepIndex; }
        }

        /// <summary>
        /// Stays false when no instance exists, even if a destroyed instance left _playing set.
        /// </summary>
        public static bool isPlaying
        {
            get
            {
                if (!hasInstance())
                    return false;

                return _playing;
            }
        }

        private static bool _playing;

        /// <summary>
        /// These events re-raise InputManager input after checkEnable lets it through. Only the
        /// Basic category subscribes to InputManager.
        /// </summary>
        public event TouchDelegate eventTouch;

        public event EvadeDelegate eventEvade;

        public event MoveByTouchDelegate eventMoveByTouch;

        /// <summary>
        /// Undoes the subscriptions and destroys the spawned overlays when this component goes
        /// away.
        /// </summary>
        private void OnDestroy()
        {
            this.deinitialize(true);
        }

        /// <summary>
        /// Returns _playing. When the table has no steps for the pair, it returns before hooking
        /// anything, so the result is whatever _playing already held. With proceedNextStep set,
        /// step 0 starts at once; otherwise the overlays are blanked and the controller waits for a
        /// trigger or an outside tryNextStep.
        /// </summary>
        public bool initialize(TutorialOrderType order, TutorialCategory category, bool proceedNextStep = false)
        {
            this._currOrder = order;
            this._currCategory = category;
            // Resets stepIndex so that the next advance starts again at step 0, even when a
            // controller is reused.
            this.stepIndex = -1;
            if (!this.initializeTutorialSteps())
            {
                return _playing;
            }
            if (this._currCategory == TutorialCategory.Basic)
            {
                if (this.nextStepTriggers != null)
                {
                    for (int index = 0; index < this.nextStepTriggers.Length; ++index)
                    {
                        this.nextStepTriggers[index].eventPlayerEntered += new Action(this.tryNextStep);
                    }
                }
                if (this.waveTriggers != null)
                {
                    for (int index = 0; index < this.waveTriggers.Length; ++index)
                    {
                        this.waveTriggers[index].eventWaveLaunched += new Action(this.tryNextStep);
                    }
                }
                if (this.populationTriggers != null)
                {
                    for (int index = 0; index < this.populationTriggers.Length; ++index)
                    {
                        this.populationTriggers[index].eventMonsterEliminated += new Action(this.tryNextStep);
                    }
                }
            }

            // GetComponent by type name returns null when the prefab lacks that component. The
            // as-casts then leave the field null.
            this.dim = (this.createObject(this.prefabNameDim, "TutorialDim") as TutorialDim);
            this.arrow = (this.createObject(this.prefabNameArrow, "TutorialArrow") as TutorialArrow);
            this.input = (this.createObject(this.prefabNameInput, "TutorialInput") as TutorialInput);
            this.popup = (this.createObject(this.prefabNamePopup, "TutorialPopup") as TutorialPopup);
            this.guide = (this.createObject(this.prefabNameGuide, "TutorialGuide") as TutorialGuide);
            this.skipBtn = (this.createObject(this.prefabNameSkipBtn, "TutorialSkip") as TutorialSkip);
            this.msg = (this.createObject(this.prefabNameMessage, "TutorialMessage") as TutorialMessage);
            // The root is looked up once and shared by dim and input. popup receives dim and arrow
            // so it can drive them itself.
            GameObject addRoot = this.getAddRoot();
            this.dim.addRoot = addRoot;
            this.popup.dim = this.dim;
            this.popup.arrow = this.arrow;
            this.input.defaultInputDelay = this.defaultInputDelay;
            this.input.addRoot = addRoot;
            this.input.popup = this.popup;
            this.dim.eventDimButtonPressed += new System.Action(this.pressedDimButton);
            this.dim.eventDimFieldPressed += new System.Action(this.pressedDimField);
            this.popup.eventPopupPressed += new System.Action(this.pressedPopup);
            this.popup.eventPopupDimPressed += new System.Action(this.pressedPopupDim);
            this.guide.eventGuidePressed += new System.Action(this.pressedGuide);

            if (this._currCategory == TutorialCategory.Basic)
            {
                // The HUD step groups are fetched only once and kept across later initialize
                // calls. Non-Basic categories leave the field as it was.
                if (null == this.guiSteps)
                {
                    this.guiSteps = HudController.instance.tutorialGuiSteps;
                }
            }

            // Turns off step GUI left over from earlier runs before any step can activate its own
            // group.
            this.hideAllTutorialStepGUIs();

            if (this._currCategory == TutorialCategory.Basic)
            {
                InputManager inputManager = MonoSingleton<InputManager>.instance;
                inputManager.eventTouch += new InputManager.TouchDelegate(this.onTouchDelegate);
                inputManager.eventEvade += new InputManager.EvadeDelegate(this.onEvadeDelegate);
                inputManager.eventMoveByTouch += new InputManager.MoveByTouchDelegate(this.onMoveByTouchDelegate);
            }

            if (proceedNextStep)
            {
                tryNextStep();
            }
            else
            {
                // With no step yet, these overlays are given a null step and Value.Invalid. input
                // and msg are not reset here.
                this.dim.setStep(null, Value.Invalid);
                this.arrow.setStep(null, Value.Invalid);
                this.popup.setStep(null, Value.Invalid);
                this.guide.setStep(null, Value.Invalid);
                this.skipBtn.setStep(null, Value.Invalid);
            }
            // Set after the first step has started. Code the first step runs synchronously, before
            // its first yield, still sees the previous value of _playing.
            _playing = true;
            return _playing;
        }

        /// <summary>
        /// Unhooks every subscription and destroys each spawned overlay. Each field is nulled
        /// afterwards, so a second call, such as OnDestroy after an explicit call, skips what is
        /// already gone. The handlers are removed with new delegate instances, which works because
        /// delegate removal matches on target and method.
        /// </summary>
        public void deinitialize(bool destroyItSelf)
        {
            if (this.nextStepTriggers != null)
            {
                for (int index = 0; index < this.nextStepTriggers.Length; ++index)
                {
                    this.nextStepTriggers[index].eventPlayerEntered -= new System.Action(this.tryNextStep);
                }
            }
            if (this.waveTriggers != null)
            {
                for (int index = 0; index < this.waveTriggers.Length; ++index)
                {
                    this.waveTriggers[index].eventWaveLaunched -= new System.Action(this.tryNextStep);
                }
            }
            if (this.populationTriggers != null)
            {
                for (int index = 0; index < this.populationTriggers.Length; ++index)
                {
                    this.populationTriggers[index].eventMonsterEliminated -= new System.Action(this.tryNextStep);
                }
            }
            if (null != this.dim)
            {
                this.dim.eventDimButtonPressed -= new System.Action(this.pressedDimButton);
                this.dim.eventDimFieldPressed -= new System.Action(this.pressedDimField);
            }
            if (null != this.popup)
            {
                this.popup.eventPopupPressed -= new System.Action(this.pressedPopup);
                this.popup.eventPopupDimPressed -= new System.Action(this.pressedPopupDim);
            }
            if (null != this.guide)
            {
                this.guide.eventGuidePressed -= new System.Action(this.pressedGuide);
            }
            // This must match the category rule used in initialize, or the InputManager would keep
            // delegates to a destroyed controller. When a scene change has already destroyed the
            // InputManager, none is made here just to unhook from it.
            if (this._currCategory == TutorialCategory.Basic && MonoSingleton<InputManager>.hasInstance())
            {
                InputManager inputManager = MonoSingleton<InputManager>.instance;
                inputManager.eventTouch -= new InputManager.TouchDelegate(this.onTouchDelegate);
                inputManager.eventEvade -= new InputManager.EvadeDelegate(this.onEvadeDelegate);
                inputManager.eventMoveByTouch -= new InputManager.MoveByTouchDelegate(this.onMoveByTouchDelegate);
            }

            // Destruction runs after all unhooking, so no overlay event can reach the controller
            // while it is being torn down.
            if (null != this.dim)
            {
                GameObject.Destroy(this.dim.gameObject);
                this.dim = null;
            }
            if (null != arrow)
            {
                GameObject.Destroy(arrow.gameObject);
                arrow = null;
            }
            if (null != this.input)
            {
                GameObject.Destroy(this.input.gameObject);
                this.input = null;
            }
            if (null != this.popup)
            {
                GameObject.Destroy(this.popup.gameObject);
                this.popup = null;
            }
            if (null != this.guide)
            {
                GameObject.Destroy(this.guide.gameObject);
                this.guide = null;
            }
            if (null != this.skipBtn)
            {
                GameObject.Destroy(this.skipBtn.gameObject);
                this.skipBtn = null;
            }
            if (null != this.msg)
            {
                GameObject.Destroy(this.msg.gameObject);
                this.msg = null;
            }
            // Pass true to also remove the controller's own GameObject. Pass false to keep the
            // controller for a later initialize.
            if (destroyItSelf)
            {
                GameObject.Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Moves the local player back to the default spawn point. Movement is stopped before the
        /// move, so the player does not keep walking from the new spot. Each missing piece ends the
        /// call early; if only the spawn point is missing, the player is still stopped. Rotation is
        /// applied only when the player can rotate.
        /// </summary>
        public void repositionPlayer()
        {
            if (!MonoSingleton<PlayManager>.hasInstance())
                return;

            Player localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;
            if (null == localPlayer)
                return;

            localPlayer.cachedCharacterMovement.stop();

            SpawnPoint spawnPoint = MonoSingleton<PlayerSpawnPoints>.instance.defaultSpawnPoint;
            if (null == spawnPoint)
                return;

            localPlayer.setPosition(spawnPoint.getSpawnPosition());
            if (localPlayer.canRotate())
            {
                localPlayer.setRotation(spawnPoint.getSpawnRotation());
            }
        }

        /// <summary>
        /// Stores the clear result before advancing. If this advance finishes the Basic tutorial,
        /// the reward display uses the result.
        /// </summary>
        public void tryNextStep(StageClearResult result)
        {
            basicClearResult = result;

            this.tryNextStep();
        }

        /// <summary>
        /// Before leaving a step, it fires that step's queued SendMessage. When stepIndex is still
        /// -1 there is no current step, so nothing is sent and all step GUI is hidden before step 0
        /// runs.
        /// </summary>
        public void tryNextStep()
        {
            TutorialStep currentStep = this.getCurrentStep();
            if (currentStep != null)
            {
                this.setSendMessage(currentStep);
            }

            if (this.stepIndex == -1)
            {
                this.hideAllTutorialStepGUIs();
            }

            nextStep(); 
        }

        /// <summary>
        /// Records the count only while the current step checks Dash or DoubleDash input. Both
        /// branches store the same value; the checks only decide whether to record it at all.
        /// </summary>
        public void checkEvadeInputType(int dashCount, bool isBackStep)
        {
            if (this.isCheckableDashes(TutorialInputType.DoubleDash))
            {
                this._dashCount = dashCount;
                return;
            }

            if (this.isCheckableDashes(TutorialInputType.Dash))
            {
                this._dashCount = dashCount;
                return;
            }
        }

        /// <summary>
        /// A Dash step needs at least 1 dash and a DoubleDash step needs at least 2. For example, a
        /// count of 1 on a DoubleDash step fails 1 &lt; 1 and leaves the step waiting.
        /// </summary>
        public void endCheckEvadeInputType()
        {
            if (!this.isCheckableDashes(TutorialInputType.Dash) && !this.isCheckableDashes(TutorialInputType.DoubleDash))
                return;

            if (this.currStep.commonData.inputType == TutorialInputType.Dash)
            {
                if (0 < this._dashCount)
                {
                    this.clearInputCheckAndNextStep();
                }
                return;
            }

            if (this.currStep.commonData.inputType == TutorialInputType.DoubleDash)
            {
                if (1 < this._dashCount)
                {
                    this.clearInputCheckAndNextStep();
                }
                return;
            }
        }

        /// <summary>
        /// A Step_Grab step completes on this end call alone, with no count involved.
        /// </summary>
        public void endCheckGrabInputType()
        {
            if (!this.isCheckableDashes(TutorialInputType.Step_Grab))
                return;

            this.clearInputCheckAndNextStep();
        }

        /// <summary>
        /// While a card is dragged, the dim is moved under the drag parent. Afterwards it is moved
        /// back under the add root, and it stays where it is if no root is found. revert reapplies
        /// the current step and code to the dim.
        /// </summary>
        public void setClonedSupporterCardForDrag(Transform parent, bool attach, bool revert)
        {
            if (null == this.dim)
                return;

            if (attach)
            {
                this.dim.transform.parent = parent;
            }
            else
            {
                GameObject addRoot = this.getAddRoot();
                if (null != addRoot)
                {
                    this.dim.transform.parent = addRoot.transform;
                }
            }

            if (revert)
            {
                this.dim.setStep(this.currStep, this.getTutorialCode());
            }
        }

        /// <summary>
        /// Rebuilds the step list from scratch, with one TutorialStep per template from the table.
        /// It returns false when the pair has no templates, which stops initialize before it hooks
        /// anything.
        /// </summary>
        private bool initializeTutorialSteps()
        {
            if (null != this.tutorialSteps)
            {
                this.tutorialSteps.Clear();
                this.tutorialSteps = null;
            }

            this.tutorialSteps = new List<TutorialStep>();

            List<TutorialTemplate> tutorialTemplates = BaseDataTable<TutorialTable, TutorialTemplate, Value>.instance.getTutorialTemplates((int)this._currOrder, (byte)this._currCategory);

            for (int index = 0; index < tutorialTemplates.Count; ++index)
            {
                this.tutorialSteps.Add(tutorialTemplates[index].getTutorialStep());
            }

            return 0 < this.tutorialSteps.Count;
        }

        /// <summary>
        /// NGUITools.AddChild instantiates the prefab as a child of the add root. The component is
        /// then looked up by its type name.
        /// </summary>
        private Component createObject(string prefabName, string componentName)
        {
            GameObject targetPrefab = ResourceManager.instance.loadTutorialPrefab(prefabName);

            GameObject createdObject = NGUITools.AddChild(this.getAddRoot(), targetPrefab);
            return createdObject.GetComponent(componentName);
        }

        private void nextStep()
        {
            // For a Hold step, the player's movement is stopped as the step is left. EasyTouch is
            // switched off only for the duration of that stop call.
            if (this.currStep != null && this.currStep.commonData.inputType == TutorialInputType.Hold)
            {
                HedgehogTeam.EasyTouch.EasyTouch.SetEnabled(false);
                MonoSingleton<GameManager>.instance.getLocalPlayer().cachedCharacterMovement.stop();
                HedgehogTeam.EasyTouch.EasyTouch.SetEnabled(true);
            }

            // Both coroutines are stopped first, so a lifetime timer or wait loop from the leaving
            // step cannot fire into the next one.
            if (null != this.stepRoutine)
            {
                this.StopCoroutine(this.stepRoutine);
                this.stepRoutine = null;
            }
            if (null != this.lifeTimeRoutine)
            {
                this.StopCoroutine(this.lifeTimeRoutine);
                this.lifeTimeRoutine = null;
            }
            this.currStep = null;

            // Resumes play that setPause may have paused for the leaving step.
            if (MonoSingleton<PlayManager>.hasInstance())
            {
                MonoSingleton<PlayManager>.instance.continuePlay();
            }

            // The list is also empty after shouldTerminate cleared it, so the advance that follows
            // a termination stops the tutorial here.
            if (0 == this.tutorialSteps.Count)
            {
                this.stopTutorial();
                return;
            }

            // 마지막 스탭인지 확인
            if (this.tutorialSteps.Count <= ++this.stepIndex)
            {
                // stepIndex was pre-incremented in the check above. With 3 steps, indices 0, 1 and
                // 2 run, and the advance that makes stepIndex 3 finishes the tutorial.
                this.setFinishTutorial();
                return;
            }

            // 스탭 가져오기
            this.currStep = this.getCurrentStep();
            // When termination applies, the step list is cleared and no coroutine starts. The stop
            // itself happens on the next nextStep call.
            if (this.shouldTerminate())
            {
                this.tutorialSteps.Clear();
                return;
            }

            // The step's GUI group is shown before runTutorialStep starts, so it is visible while
            // the step's targets are still being resolved.
            this.showTutorialStepGUIs();
            this.stepRoutine = this.StartCoroutine(this.runTutorialStep(this.currStep));
        }

        /// <summary>
        /// Only the hiddenStageAndParty category can terminate early. It does so when the active
        /// avatar has no active hidden stage.
        /// </summary>
        private bool shouldTerminate()
        {
            if (currCategory == TutorialCategory.hiddenStageAndParty)
            {
                if (!Singleton<Account>.instance.activeAvatar.hasActiveHiddenStage)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null for -1 and for any index past the end, for example right after the last
        /// step has finished.
        /// </summary>
        private TutorialStep getCurrentStep()
        {
            if (null == this.tutorialSteps)
                return null;

            if (0 > this.stepIndex ||
                this.tutorialSteps.Count <= this.stepIndex)
            {
                return null;
            }

            return this.tutorialSteps[this.stepIndex];
        }

        /// <summary>
        /// Packs order, category and step index into one code. The index is narrowed to short. With
        /// no current step it returns Value.Invalid.
        /// </summary>
        private Value getTutorialCode()
        {
            if (null == this.currStep)
            {
                return Value.Invalid;
            }
            return TutorialCode.makeTutorialCode((byte)this._currOrder, (byte)this._currCategory, (short)stepIndex);
        }

        /// <summary>
        /// Asks TutorialManager to save progress only at steps marked as save points.
        /// </summary>
        private void saveTutorial(TutorialStep step)
        {
            if (null == step)
                return;

            if (step.commonData.savePoint)
            {
                MonoSingleton<TutorialManager>.instance.saveTutorial();
            }
        }

        /// <summary>
        /// Pauses play only for steps that allow it. The next nextStep resumes play through
        /// continuePlay.
        /// </summary>
        private void setPause(TutorialStep step)
        {
            if (null == step)
                return;

            if (!step.commonData.enablePause)
                return;

            if (!MonoSingleton<PlayManager>.hasInstance())
                return;

            MonoSingleton<PlayManager>.instance.pausePlay();
        }

        /// <summary>
        /// Opens the menu the step's target lives in, if that menu is not already open. The name is
        /// checked only for being empty; which menu opens depends on the category. transformSkill
        /// opens the inventory first and then the skill editor. Any other category opens nothing.
        /// </summary>
        private void checkRequiredObject(string objectName)
        {
            if (String.IsNullOrEmpty(objectName))
                return;

            var account = Singleton<Account>.instance;
            var supporterManager = Singleton<SupporterManager>.instance;

            if (_currCategory == TutorialCategory.equipEnchant ||
                _currCategory == TutorialCategory.prefixAttach)
            {
                if (SceneSubType.InventoryMenu != MonoSingleton<DialogMenuManager>.instance.currnetMenu)
                {
                    MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, supporterManager.selectedNormalPartyType, InfoTabType.BagTab);
                }
            }
            else if (_currCategory == TutorialCategory.transformSkill)
            {
                if (SceneSubType.SkillEditMenu != MonoSingleton<DialogMenuManager>.instance.currnetMenu)
                {
                    MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, supporterManager.selectedNormalPartyType, InfoTabType.BagTab);
                    MonoSingleton<DialogMenuManager>.instance.openSkill(SkillEditTab.Normal, 0);
                }
            }
        }

        /// <summary>
        /// The order matters. Wave and gate actions run first, then saving and pausing, then the
        /// menu the step needs. Targets are resolved next, then the overlays receive the step, and
        /// last the step's ways to end are armed.
        /// </summary>
        private IEnumerator runTutorialStep(TutorialStep step)
        {
            this.enableCheckNextStep = false;

            // launchWave and openGate read currStep rather than step. They match here because
            // nextStep sets currStep before starting this coroutine.
            if (this._currCategory == TutorialCategory.Basic)
            {
                this.launchWave();
                this.openGate();
            }

            this.saveTutorial(step);
            this.setPause(step);

            if (null != step && !String.IsNullOrEmpty(step.commonData.requiredObject))
            {
                this.checkRequiredObject(step.commonData.requiredObject);
            }

            // The code is computed once and handed to every overlay below.
            Value tutorialCode = this.getTutorialCode();

            if (null != step)
            {
                // Retries once per frame until the widget path resolves. There is no timeout: the
                // step waits here until nextStep stops this coroutine.
                while (!String.IsNullOrEmpty(step.popupData.targetWidgetPath) && null == step.popupData.targetWidget)
                {
                    step.popupData.targetWidget = TutorialController.getTargetWidget(step.popupData.targetWidgetPath);
                    yield return null;
                }

                // The resolved call target is what setSendMessage later sends the step's function
                // to when the step is left.
                while (!String.IsNullOrEmpty(step.commonData.callTargetPath) && null == step.commonData.callTarget)
                {
                    step.commonData.callTarget = TutorialController.getTargetObject(step.commonData.callTargetPath);
                    yield return null;
                }
            }

            // Each overlay is null-checked because its prefab may lack the expected component. dim
            // and arrow are not given the step here.
            if (null != this.msg)
            {
                this.msg.setStep(step, tutorialCode);
            }
            if (null != this.popup)
            {
                this.popup.setStep(step, tutorialCode);
            }
            if (null != this.guide)
            {
                this.guide.setStep(step, tutorialCode);
            }
            if (null != this.skipBtn)
            {
                this.skipBtn.setStep(step, tutorialCode);
            }
            if (null != this.input)
            {
                this.input.setStep(step, tutorialCode);
            }

            if (null != step)
            {
                TutorialInputType inputType = step.commonData.inputType;
                // These three types end through the endCheck methods, which require this flag.
                if (inputType == TutorialInputType.Dash ||
                    inputType == TutorialInputType.DoubleDash ||
                    inputType == TutorialInputType.Step_Grab)
                {
                    this.enableCheckInputType = true;
                }

                if (step.commonData.displayType == TutorialDisplayType.EventDialog)
                {
                    // tryNextStep is passed as the completion callback, so the step advances when
                    // the talk ends.
                    MonoSingleton<DialogEventManager>.instance.runTalk((int)step.commonData.eventDialogID, DialogEventType.Tutorial, new System.Action(this.tryNextStep), 0, 0.0f);
                }

                // A positive lifeTime starts a timer that advances the step after that many
                // seconds. It is stored so nextStep can cancel it.
                if (0.0f < step.commonData.lifeTime)
                {
                    this.lifeTimeRoutine = this.StartCoroutine(this.tryNextStep(step.commonData.lifeTime));
                }
            }

            // GUI presses start counting only from now, after every target has resolved.
            this.inputDelayStart = Time.unscaledTime;
            this.enableCheckNextStep = true;
        }

        /// <summary>
        /// Launches the first wave whose name contains the step's wave name. Matching is by
        /// substring, so "Wave_1" also matches "Wave_10"; which match comes first follows
        /// FindObjectsOfType's order.
        /// </summary>
        private void launchWave()
        {
            if (null == currStep)
                return;

            if (String.IsNullOrEmpty(currStep.commonData.lauchTargetWaveName))
                return;

            Wave[] waves = FindObjectsOfType<Wave>();
            if (waves == null)
                return;

            for (int index = 0; index < waves.Length; ++index)
            {
                if (waves[index].name.Contains(currStep.commonData.lauchTargetWaveName))
                {
                    waves[index].launch(false);
                    return;
                }
            }
        }

        /// <summary>
        /// Force-opens the first gate whose name contains the step's gate name, using the same
        /// substring matching as launchWave.
        /// </summary>
        private void openGate()
        {
            if (null == currStep)
                return;

            if (String.IsNullOrEmpty(currStep.commonData.openTargetGateName))
                return;

            Gate[] gates = FindObjectsOfType<Gate>();
            if (gates == null)
                return;

            for (int index = 0; index < gates.Length; ++index)
            {
                if (gates[index].name.Contains(currStep.commonData.openTargetGateName))
                {
                    gates[index].openForce();
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the current step's call target and function, so the message for that step is sent
        /// only once.
        /// </summary>
        private void clearSendMessageData()
        {
            if (null == this.tutorialSteps)
                return;

            if (this.tutorialSteps.Count > this.stepIndex)
            {
                this.tutorialSteps[this.stepIndex].commonData.callTarget = null;
                this.tutorialSteps[this.stepIndex].commonData.function = String.Empty;
            }
        }

        /// <summary>
        /// The target and function are copied into locals before clearData wipes them. Because the
        /// data is cleared before SendMessage runs, a receiver that advances the tutorial again
        /// does not resend the message.
        /// </summary>
        private void setSendMessage(TutorialStep step)
        {
            if (null == step)
                return;

            TutorialCommonData referenceData = step.commonData;
            if (null == referenceData.callTarget)
                return;

            if (String.IsNullOrEmpty(referenceData.function))
                return;

            GameObject callTarget = referenceData.callTarget;
            string function = referenceData.function;
            this.clearSendMessageData();
            callTarget.SendMessage(function);
        }

        /// <summary>
        /// A press counts only after setup is done, on a GUITouch step, once the delay has passed.
        /// For example, with a 0.5 s default delay, 1.0 s inputDisplayDuration and setup done at t
        /// = 10, presses before t = 11.5 are ignored. With limitedInputToGUI set, only a press that
        /// passes true counts.
        /// </summary>
        private bool enableGuiInput(bool pressedButton = false)
        {
            if (!this.enableCheckNextStep)
                return false;

            if (currStep == null)
                return false;

            if (currStep.commonData.inputType != TutorialInputType.GUITouch)
                return false;

            if (Time.unscaledTime < this.inputDelayStart + this.defaultInputDelay + this.currStep.inputData.inputDisplayDuration)
                return false;

            if (!currStep.commonData.limitedInputToGUI)
                return true;

            return pressedButton;
        }

        private void pressedGuiInput()
        {
            this.tryNextStep();
        }

        /// <summary>
        /// Filters gameplay input. With no step, everything is blocked; without limitedInputToMove,
        /// everything is allowed. Otherwise Touch, Dash and DoubleDash steps admit those three
        /// types, Hold steps admit only Hold, and every other step blocks input.
        /// </summary>
        private bool checkEnable(TutorialInputType type)
        {
            if (null == currStep)
            {
                return false;
            }

            TutorialCommonData commonData = currStep.commonData;
            if (!commonData.limitedInputToMove)
                return true;

            switch (commonData.inputType)
            {
                case TutorialInputType.Touch:
                case TutorialInputType.Dash:
                case TutorialInputType.DoubleDash:
                    return type == TutorialInputType.Touch ||
                        type == TutorialInputType.Dash ||
                        type == TutorialInputType.DoubleDash;

                case TutorialInputType.Hold:
                    return type == TutorialInputType.Hold;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Also used for Step_Grab, not only for dash types.
        /// </summary>
        private bool isCheckableDashes(TutorialInputType type)
        {
            return (this.enableCheckInputType && type == currStep.commonData.inputType);
        }

        /// <summary>
        /// The check state is cleared before advancing, so a later end call cannot advance the
        /// tutorial a second time.
        /// </summary>
        private void clearInputCheckAndNextStep()
        {
            enableCheckInputType = false;
            this._dashCount = 0;
            this.tryNextStep();
        }

        /// <summary>
        /// Non-Basic categories finish at once. For Basic, the reward is shown only on the first
        /// completion. showReward is read before completeTutorial marks the tutorial as played, and
        /// _playing stays true until the cutscene, and the reward if shown, call back.
        /// </summary>
        private void setFinishTutorial()
        {
            if (this._currCategory != TutorialCategory.Basic)
            {
                _playing = false;
                MonoSingleton<TutorialManager>.instance.setFinished();
                return;
            }

            var account = Singleton<Account>.instance;

            bool showReward = !account.isPlayedTutorial(TutorialCategory.Basic);
            if (showReward)
            {
                account.completeTutorial(TutorialCategory.Basic);
            }

            MonoSingleton<CinemaManager>.instance.playCutScene((sender, e) =>
            {
                if (showReward)
                {
                    MonoSingleton<HudController>.instance.updateTutorialReward(this.basicClearResult, () =>
                    {
                        _playing = false;
                        MonoSingleton<TutorialManager>.instance.setFinished();
                    });
                }
                else
                {
                    _playing = false;
                    MonoSingleton<TutorialManager>.instance.setFinished();
                }
            });
        }

        /// <summary>
        /// Clears the static flag and asks TutorialManager to stop with true.
        /// </summary>
        private void stopTutorial()
        {
            _playing = false;
            MonoSingleton<TutorialManager>.instance.stopTutorial(true);
        }

        /// <summary>
        /// Picks the parent for overlays in order of priority. The first is an object tagged
        /// TutorialCamera. Next is the HUD root during play, then the lobby camera when a
        /// SquareManager exists. Last is the first UICamera found.
        /// </summary>
        private GameObject getAddRoot()
        {
            GameObject addRoot = null;
            addRoot = GameObject.FindWithTag("TutorialCamera");
            if (null != addRoot)
                return addRoot;

            if (MonoSingleton<PlayManager>.hasInstance() &&
                MonoSingleton<PlayManager>.instance.isPlaying)
            {
                return MonoSingleton<HudController>.instance.tutorialGuiAddRoot;
            }

            if (MonoSingleton<SquareManager>.hasInstance())
            {
                return GameObject.Find("LobbyMainUICamera");
            }

            UICamera uiCamera = FindObjectOfType<UICamera>();
            return uiCamera.gameObject;
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so a lowered Time.timeScale stretches this lifetime.
        /// </summary>
        private IEnumerator tryNextStep(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            this.tryNextStep();
        }

        /// <summary>
        /// Deactivates every object of every step group. For Basic, it also hides all supporter and
        /// party portraits, which showTutorialStepGUIs can turn back on.
        /// </summary>
        private void hideAllTutorialStepGUIs()
        {
            if (null != this.guiSteps)
            {
                for (int index = 0; index < this.guiSteps.Length; ++index)
                {
                    GameObject[] stepObjects = this.guiSteps[index].stepObjects;
                    for (int stepObjectsIndex = 0; stepObjectsIndex < stepObjects.Length; ++stepObjectsIndex)
                    {
                        stepObjects[stepObjectsIndex].SetActive(false);
                    }
                }
            }

            if (_currCategory != TutorialCategory.Basic)
                return;

            if (!HudController.hasInstance())
                return;

            SupporterPortrait[] supporterButtons = HudController.instance.supporterButtons;
            for (int sIndex = 0; sIndex < supporterButtons.Length; ++sIndex)
            {
                supporterButtons[sIndex].setActive(false);
            }

            SupporterPortrait[] partyButtons = HudController.instance.partyButtons;
            for (int partyIndex = 0; partyIndex < partyButtons.Length; ++partyIndex)
            {
                partyButtons[partyIndex].setActive(false);
            }
        }

        /// <summary>
        /// activateGuiStep is 1-based and 0 means none. For example, a value of 3 activates
        /// guiSteps[2]. Nothing here hides groups shown by earlier steps.
        /// </summary>
        private void showTutorialStepGUIs()
        {
            if (this.currStep == null)
                return;
            if (this.currStep.commonData.activateGuiStep == 0)
                return;

            int guiStepIndex = this.currStep.commonData.activateGuiStep - 1;
            GameObject[] stepObjects = this.guiSteps[guiStepIndex].stepObjects;
            if (null != stepObjects)
            {
                for (int index = 0; index < stepObjects.Length; ++index)
                {
                    stepObjects[index].SetActive(true);
                }
            }

            if (currCategory != TutorialCategory.Basic)
                return;
            // Portraits are shown only for the first GUI group, which is activateGuiStep 1.
            if (0 != guiStepIndex)
                return;

            // For NormalParty, slot 0 shows when a main supporter is set and slot 1 when a sub
            // supporter is set. Any other type shows raid party portraits instead.
            TutorialManager.BasicTutorialSupporterType supporterType = (TutorialManager.BasicTutorialSupporterType)PropertyTable.getUint32("type.tutorial.supporters");
            if (TutorialManager.BasicTutorialSupporterType.NormalParty == supporterType)
            {
                var account = Singleton<Account>.instance;

                SupporterPortrait[] supporterButtons = HudController.instance.supporterButtons;
                for (int index = 0; index < supporterButtons.Length; ++index)
                {
                    if (0 == index && null != account.mainSupporter)
                    {
                        supporterButtons[index].setActive(true);
                    }
                    else if (1 == index && null != account.subSupporter)
                    {
                        supporterButtons[index].setActive(true);
                    }
                }
            }
            else
            {
                var supporterManager = Singleton<SupporterManager>.instance;
                PartyType raidPartyType = supporterManager.selectedRaidPartyType;
                RaidParty raidParty = supporterManager.getRaidParty(raidPartyType);
                Supporter[] aMember = raidParty.getMembers();

                SupporterPortrait[] partyButtons = HudController.instance.partyButtons;
                for (int index = 0; index < partyButtons.Length; ++index)
                {
                    // Portrait i is shown only when raid party member i exists.
                    bool enable = null != aMember[index];
                    partyButtons[index].setActive(enable);
                }
            }

            // Lets the HUD refresh supporter state after the visibility changes above.
            HudController.instance.tutorialUpdateSupporterState();
        }

        /// <summary>
        /// pathes is reversed, so its last element is the next segment from the top. With no root,
        /// GameObject.Find locates the first segment. Each later segment is matched by exact name
        /// among all descendants, inactive ones included, and the first match wins. The list is
        /// consumed as it goes. Example: "UIRoot/Panel/Button" gives [Button, Panel, UIRoot];
        /// UIRoot is found, then Panel under it, then Button is returned. Any segment that is not
        /// found yields null.
        /// </summary>
        public static GameObject getTargetObject(GameObject rootObj, List<String> pathes)
        {
            GameObject targetObj = null;
            if (null == rootObj)
            {
                targetObj = GameObject.Find(pathes[pathes.Count - 1]);
                if (null != targetObj && 2 <= pathes.Count)
                {
                    pathes.RemoveAt(pathes.Count - 1);
                    return TutorialController.getTargetObject(targetObj, pathes);
                }
            }
            else
            {
                Transform[] transforms = rootObj.GetComponentsInChildren<Transform>(true);
                string findStr = pathes[pathes.Count - 1] as string;
                for (int index = 0; index < transforms.Length; ++index)
                {
                    if (0 == string.Compare(transforms[index].name, findStr))
                    {
                        targetObj = transforms[index].gameObject;
                        if (2 <= pathes.Count)
                        {
                            pathes.RemoveAt(pathes.Count - 1);
                            return TutorialController.getTargetObject(targetObj, pathes);
                        }
                        break;
                    }
                }
            }
            return targetObj;
        }

        /// <summary>
        /// Splits the path on '/' and reverses it, so each recursion removes the segment it matched
        /// from the end of the list.
        /// </summary>
        public static GameObject getTargetObject(string targetPath)
        {
            if (String.IsNullOrEmpty(targetPath))
                return null;

            targetPath = checkExExtentions(targetPath);
            List<String> pathes = new List<String>(targetPath.Split('/'));
            pathes.Reverse();
            return TutorialController.getTargetObject((GameObject)null, pathes);
        }

        /// <summary>
        /// The loop body runs at most once: it either resolves the object or breaks. Returns the
        /// UIWidget on the object, or null; runTutorialStep does the per-frame retrying.
        /// </summary>
        public static UIWidget getTargetWidget(string targetPath)
        {
            GameObject targetObject = null;
            while (null == targetObject)
            {
                if (String.IsNullOrEmpty(targetPath))
                    break;

                targetPath = checkExExtentions(targetPath);
                targetObject = TutorialController.getTargetObject(targetPath);

                if (null == targetObject)
                {
                    break;
                }
            }

            if (null == targetObject)
                return null;

            return targetObject.GetComponent<UIWidget>();
        }

        /// <summary>
        /// Returns the argument unchanged, as a string.
        /// </summary>
        private static string checkExExtentions(object targetPath)
        {
            return targetPath as string;
        }

        /// <summary>
        /// The subscriber's result goes back to InputManager. Blocked touches return false.
        /// </summary>
        private bool onTouchDelegate(Vector3 position)
        {
            if (!this.checkEnable(TutorialInputType.Touch))
                return false;

            return this.eventTouch(position);
        }

        /// <summary>
        /// Evade input is gated as Touch input, so under limitedInputToMove it passes only on
        /// Touch, Dash and DoubleDash steps.
        /// </summary>
        private void onEvadeDelegate(Vector3 position)
        {
            if (!this.checkEnable(TutorialInputType.Touch))
                return;

            this.eventEvade(position);
        }

        /// <summary>
        /// Under limitedInputToMove, drag-to-move passes only on Hold steps.
        /// </summary>
        private void onMoveByTouchDelegate(Transform target, Vector3 hitPosition)
        {
            if (!this.checkEnable(TutorialInputType.Hold))
                return;

            this.eventMoveByTouch(target, hitPosition);
        }

        /// <summary>
        /// The only press that passes true, so it is the only one accepted on steps with
        /// limitedInputToGUI.
        /// </summary>
        public void pressedDimButton()
        {
            if (!this.enableGuiInput(true))
                return;

            this.pressedGuiInput();
        }

        /// <summary>
        /// The field, popup, popup-dim and guide presses all pass false, so steps limited to GUI
        /// input ignore them.
        /// </summary>
        public void pressedDimField()
        {
            if (!this.enableGuiInput(false))
                return;

            this.pressedGuiInput();
        }

        public void pressedPopup()
        {
            if (!this.enableGuiInput(false))
                return;

            this.pressedGuiInput();
        }

        public void pressedPopupDim()
        {
            if (!this.enableGuiInput(false))
                return;

            this.pressedGuiInput();
        }

        public void pressedGuide()
        {
            if (!this.enableGuiInput(false))
                return;

            this.pressedGuiInput();
        }

        /// <summary>
        /// The signatures of the three re-raised input events. Only the touch callback returns a
        /// value.
        /// </summary>
        public delegate void EvadeDelegate(Vector3 position);
        public delegate void MoveByTouchDelegate(Transform target, Vector3 hitPosition);
        public delegate bool TouchDelegate(Vector3 position);
    }
}
