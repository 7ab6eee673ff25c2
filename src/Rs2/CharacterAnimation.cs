/*
 * Drives a character's Unity Animator by turning gameplay commands into trigger, bool, integer and
 * float parameters, using name hashes computed once. On each tick, and only when a PlayManager or
 * SquareManager singleton existed at enable time, it pushes the movement speed and takes a
 * snapshot of the base layer's current state. It then turns skill events on MecanimEventCallback
 * on or off, depending on whether a skill or combo state has been reached. The state queries
 * compare that stored snapshot against tag or short-name hashes, so they reflect the last tick
 * unless asked to refresh. A stiffen coroutine temporarily changes playback speed, and most
 * commands cancel it and put the speed back to 1. Root motion reported by the callback is passed
 * on to CharacterMovement while the character is under control.
 */
using System.Collections;
using System;
using UnityEngine;

namespace Rs2 {

public class CharacterAnimation : MonoBehaviour, ITickable
{
    #region mecanim settings

    /// <summary>
    /// Layer indices used with GetCurrentAnimatorStateInfo: 0 is the base layer and 1 the
    /// upper-body layer that isHurting also checks.
    /// </summary>
    private enum AniLayers
    {
        baseLayer = 0,
        upperBodyLayer = 1
    }

    /// <summary>
    /// Controller resource name loaded by setAnimator; when it is empty, the Animator keeps
    /// whatever controller it already has.
    /// </summary>
    [SerializeField]
    private string animatorName;

    [SerializeField]
    private string lobbyAnimatorName;

    #endregion

    #region Animation statuses

    /// <summary>
    /// State tag hashes, compared against AnimatorStateInfo.tagHash. The one exception is nRun,
    /// which is compared against shortNameHash in isRunning.
    /// </summary>
    private static readonly int tSpawn = Animator.StringToHash("Spawn");
    private static readonly int tIdle = Animator.StringToHash("Idle"); // neutral, ready
    private static readonly int tCombo1 = Animator.StringToHash("Combo1");
    private static readonly int tCombo2 = Animator.StringToHash("Combo2");
    private static readonly int tCombo3 = Animator.StringToHash("Combo3");
    private static readonly int tCombo4 = Animator.StringToHash("Combo4");
    private static readonly int tCombo5 = Animator.StringToHash("Combo5");
    private static readonly int tGrabStart = Animator.StringToHash("GrabStart");
    private static readonly int tGrabLoop = Animator.StringToHash("GrabLoop");
    private static readonly int tGrabThrow = Animator.StringToHash("GrabThrow");
    private static readonly int tHurt = Animator.StringToHash("Hurt");
    private static readonly int tEvade = Animator.StringToHash("Evade");
    private static readonly int tKnockingBack = Animator.StringToHash("KnockingBack");
    private static readonly int tKnockingDown = Animator.StringToHash("KnockingDown");
    private static readonly int tRecoil = Animator.StringToHash("Recoil");
    private static readonly int tCounterattack = Animator.StringToHash("Counterattack");
    private static readonly int tSkill = Animator.StringToHash("Skill");
    private static readonly int tWin = Animator.StringToHash("Win");
    private static readonly int tSit = Animator.StringToHash("Sit");
    private static readonly int nRun = Animator.StringToHash("Run");

    #endregion

    #region Animation parameters

    /// <summary>
    /// Parameter hashes. Where a parameter has the same name as a state tag (Evade, Recoil, Win,
    /// Sit, Counterattack), the tag's hash is reused, since the same string gives the same hash.
    /// </summary>
    private static readonly int vSpeed = Animator.StringToHash("Speed");
    private static readonly int vSpeedRate = Animator.StringToHash("SpeedRate");
    private static readonly int vSpeedByCurve = Animator.StringToHash("SpeedByCurve");
    private static readonly int vSpawn = Animator.StringToHash("Spawn");
    private static readonly int vEvade = tEvade;
    private static readonly int vBack = Animator.StringToHash("Back"); // back step
    private static readonly int vHurt = Animator.StringToHash("Hurt");
    private static readonly int vDie = Animator.StringToHash("Die");
    private static readonly int vCoprse = Animator.StringToHash("Corpse");
    private static readonly int vRevive = Animator.StringToHash("Revive");
    private static readonly int vKnockBack = Animator.StringToHash("KnockBack");
    private static readonly int vKnockDown = Animator.StringToHash("KnockDown");
    private static readonly int vStun = Animator.StringToHash("Stun");
    private static readonly int vRecoil = tRecoil;
    private static readonly int vDash = Animator.StringToHash("Dash");
    private static readonly int vWin = tWin;
    private static readonly int vInterrupt = Animator.StringToHash("Interrupt");
    private static readonly int vLobby = Animator.StringToHash("Lobby");
    private static readonly int vCloseUp = Animator.StringToHash("CloseUp");
    private static readonly int vCloseUpAttack = Animator.StringToHash("CloseupAttack");
    private static readonly int vSit = tSit;
    private static readonly int vEmote = Animator.StringToHash("Emote");
    private static readonly int vFishingIdle = Animator.StringToHash("FishingIdle");
    private static readonly int vFishUp = Animator.StringToHash("FishUp");
    private static readonly int vFishEnd = Animator.StringToHash("FishEnd");
    private static readonly int vCreate = Animator.StringToHash("Create");
    private static readonly int vRestore = Animator.StringToHash("Restore");
    private static readonly int vStandUp = Animator.StringToHash("StandUp");
    private static readonly int vVariation = Animator.StringToHash("Variation");
    private static readonly int vComboStep = Animator.StringToHash("ComboStep");
    private static readonly int vCounterattack = tCounterattack;
    private static readonly int vSkillNumber = Animator.StringToHash("SkillNumber");
    private static readonly int vGrab = Animator.StringToHash("Grab");
    private static readonly int vTaken = Animator.StringToHash("Taken");
    private static readonly int vThrow = Animator.StringToHash("Throw");

    #endregion

    #region Combo states as int hash

    /// <summary>
    /// Index 0 to 4 maps to Combo1 to Combo5 for getComboTag, and the set gives isInComboState a
    /// single membership test.
    /// </summary>
    private static readonly int[] comboTags = { tCombo1, tCombo2, tCombo3, tCombo4, tCombo5 };

    private static readonly System.Collections.Generic.HashSet<int> comboTagSet =
        new System.Collections.Generic.HashSet<int>(comboTags);

    #endregion

    protected BaseCharacter _character;
    protected CharacterMovement _movement;
    protected Animator _animator;
    private MecanimEventCallback _mecanimEventCallback;

    /// <summary>
    /// Snapshot of the base layer taken in tick; every is* query reads it, so a query made between
    /// ticks can be up to one tick out of date.
    /// </summary>
    private AnimatorStateInfo _baseLayerStateInfo;

    /// <summary>
    /// Handle of the running doStiffen coroutine, or null. Its being non-null is what blocks a
    /// second stiffen and tells cancelStiffen that the speed needs restoring.
    /// </summary>
    private Coroutine _stiffenCoroutine;

    /// <summary>
    /// Set once in OnEnable. When false, tick does nothing, so no speed parameters are pushed, the
    /// snapshot stays as it is, and skill events are never switched.
    /// </summary>
    private bool _shouldUpdateMecanim;

    #region properties

    public Vector3 animatorDeltaPosition => _animator.deltaPosition;

    public Vector3 animatorPosition => _animator.rootPosition;

    public Quaternion animatorRotation => _animator.rootRotation;

    public float speedByCurve => _animator.GetFloat(vSpeedByCurve);

    public Animator animator => _animator;

    #endregion

    #region unity callback functions

    protected virtual void Awake()
    {
        // MecanimEventCallback must exist on this object or a child, because it is dereferenced
        // right away and in several commands.
        _movement = GetComponent<CharacterMovement>();
        _animator = GetComponentInChildren<Animator>();
        _mecanimEventCallback = GetComponentInChildren<MecanimEventCallback>();
        _mecanimEventCallback.eventAnimationMoved += onAnimatorMoved;

        _character = GetComponent<BaseCharacter>();
    }

    protected virtual void Start() { }

    private void OnEnable()
    {
        _baseLayerStateInfo = new AnimatorStateInfo();
        // A handle left over from before the disable means the animator speed may still be frozen
        // or scaled, so it is restored to 1.0 before the handle is dropped.
        if (_stiffenCoroutine != null)
        {
            setSpeed(1.0f);
        }
        _stiffenCoroutine = null;

        resetSkillState();

        // Worked out only on enable, so a manager created afterwards takes effect only after the
        // component is re-enabled.
        _shouldUpdateMecanim = MonoSingleton<PlayManager>.hasInstance() || MonoSingleton<SquareManager>.hasInstance();
    }

    /// <summary>
    /// Subscribed in Awake. Root-motion deltas are applied through CharacterMovement only while the
    /// character reports that it should be controlled, and otherwise they are ignored.
    /// </summary>
    public void onAnimatorMoved(Vector3 deltaPosition, Quaternion rotation)
    {
        if (_character == null)
        {
            return;
        }

        if (_character.shouldControl())
        {
            _movement.moveByAnimator();
        }
    }

    public virtual void restoreParameters() { }

    // Ticker
    public virtual void tick()
    {
        if (_shouldUpdateMecanim)
        {
            float speedRate = _movement.speedRate;
            float speed = _movement.moveSpeed;
            // Keeps the Speed parameter positive while the character's state is running. For
            // example, moveSpeed 0 in a running state is sent as Speed 1.
            if (_character.currentState.isRunning() && speed <= 0)
            {
                speed = 1.0f;
            }

            setMoveSpeed(speed, speedRate);

            // The snapshot is refreshed before updateMecanimState because that method and the is*
            // queries it calls all read this field.
            _baseLayerStateInfo = getCurrentBaseLayerState();
            updateMecanimState();
        }
    }

    #endregion

    #region public functions

    /// <summary>
    /// Swaps in the named controller and then sets every layer weight to 1, so that layers such as
    /// the upper-body layer take effect on the new controller.
    /// </summary>
    public void setAnimator()
    {
        if (!string.IsNullOrEmpty(animatorName))
        {
            _animator.runtimeAnimatorController = MonoSingleton<ResourceManager>.instance.loadAnimatorController(animatorName);

            resetLayerWeight();
        }
    }

    public void setLobbyAnimator()
    {
        if (!string.IsNullOrEmpty(lobbyAnimatorName))
        {
            _animator.runtimeAnimatorController =
                MonoSingleton<ResourceManager>.instance.loadAnimatorController(lobbyAnimatorName);

            resetLayerWeight();
        }
    }

    public void setSpeed(float speed)
    {
        _animator.speed = speed;
    }

    public void setMoveSpeed(float speed, float speedRate)
    {
        _animator.SetFloat(vSpeed, speed);
        _animator.SetFloat(vSpeedRate, speedRate);
    }

    public void spawn()
    {
        _animator.SetTrigger(vSpawn);
    }

    /// <summary>
    /// evade command.
    /// </summary>
    /// <param name="isBackStep">back step command. forwrad evasion if false.</param>
    public void evade(bool isBackStep = false, int step = 1)
    {
        _animator.SetBool(vBack, isBackStep);
        cancelStiffen();
        _animator.SetTrigger(vEvade);

        _animator.SetInteger(vVariation, step);
    }

    /// <summary>
    /// Entering resets any pending Restore trigger so that a leftover one cannot end the knockback
    /// at once. Leaving fires Restore instead.
    /// </summary>
    public void knockBack(bool on)
    {
        cancelStiffen();
        if (on)
        {
            _animator.ResetTrigger(vRestore);
            _animator.SetTrigger(vKnockBack);
        }
        else
        {
            _animator.SetTrigger(vRestore);
        }
    }

    public void knockDown(bool on)
    {
        cancelStiffen();
        if (on)
        {
            _animator.ResetTrigger(vRestore);
            _animator.SetTrigger(vKnockDown);
        }
        else
        {
            _animator.SetTrigger(vRestore);
        }
    }

    public void standUp()
    {
        cancelStiffen();
        _animator.SetTrigger(vStandUp);
    }

    /// <summary>
    /// Ignored while a hurt is already playing on either layer or still pending. Otherwise
    /// Random.Range with integer bounds picks Variation 0 or 1, because the upper bound is
    /// excluded.
    /// </summary>
    public void hurt()
    {
        if (isHurting())
        {
            return;
        }

        int variation = UnityEngine.Random.Range(0, 2);

        _animator.SetTrigger(vHurt);
        _animator.SetInteger(vVariation, variation);
    }

    public void stun(bool on)
    {
        cancelStiffen();
        _animator.SetBool(vStun, on);
    }

    /// <summary>
    /// calling pause is attacked from outside (character side),
    /// the state can be returned to the state before the call.
    /// </summary>
    public void pause(bool on)
    {
        cancelStiffen();

        if (on)
        {
            knockBack(false);
            knockDown(false);

            stun(false);
            dash(false);

            setSpeed(0);
        }
        else
        {
            setSpeed(1);
        }
    }

    public void stone(bool on)
    {
        pause(on);
    }

    public void recoil()
    {
        _animator.SetTrigger(vRecoil);
    }

    public void dash(bool on)
    {
        cancelStiffen();
        _animator.SetBool(vDash, on);
    }

    /// <summary>
    /// all command to dead animation.
    /// </summary>
    public void die()
    {
        _animator.ResetTrigger(vInterrupt);

        _animator.ResetTrigger(vKnockDown);
        _animator.ResetTrigger(vKnockBack);

        _animator.ResetTrigger(vRestore);
        _animator.ResetTrigger(vStandUp);
        _animator.ResetTrigger(vRevive);

        _animator.SetTrigger(vDie);

        cancelStiffen();
    }

    public void revive()
    {
        _animator.SetTrigger(vRevive);
    }

    /// <summary>
    /// halt of all actions command.
    /// </summary>
    /// <param name="force">true: direct interrupt command, false: interrupt unless it is nuteral.</param>
    public void interrupt(bool force = false)
    {
        cancelStiffen();

        if (force || !isIdling())
        {
            _animator.SetTrigger(vInterrupt);
        }
    }

    /// <summary>
    /// An animation of the dying person. revive() to return from here.
    /// </summary>
    public void corpse()
    {
        _animator.SetBool(vCoprse, true);
    }

    /// <summary>
    /// The callback is called from doWaitWinAnimation once the win pose has played or a 5-second
    /// budget runs out, whichever comes first.
    /// </summary>
    public void win(Action callback)
    {
        _animator.SetTrigger(vWin);

        StartCoroutine(doWaitWinAnimation(callback));
    }

    public void lose()
    {
        _animator.SetBool(vStun, true);
    }

    public void lobby()
    {
        _animator.SetBool(vLobby, true);
    }

    public void closeUp()
    {
        _animator.SetTrigger(vCloseUp);
    }

    public void closeUpAttack(int combosteb)
    {
        _animator.SetTrigger(vCloseUpAttack);

        _animator.SetInteger(vComboStep, combosteb);
    }

    public void fishingIdle()
    {
        _animator.SetTrigger(vFishingIdle);
    }

    /// <summary>
    /// Returns the number of clips currently playing on layer 0. It is read in the same call that
    /// sets the trigger, so it describes the state before FishUp is acted on.
    /// </summary>
    public float fishUp()
    {
        _animator.SetTrigger(vFishUp);
        return _animator.GetCurrentAnimatorClipInfo(0).Length;
    }

    public void fishEnd()
    {
        _animator.SetTrigger(vFishEnd);
    }

    public void sit()
    {
        _animator.SetTrigger(vSit);
    }

    /// <summary>
    /// Refreshes the snapshot before checking, so an emote is accepted only if the base layer is in
    /// an Idle-tagged state right now.
    /// </summary>
    public void emote(int variation = 1)
    {
        if (!isIdling(true))
        {
            return;
        }

        _animator.SetTrigger(vEmote);
        _animator.SetInteger(vVariation, variation);
    }

    public void CharacterCreate()
    {
        _animator.SetTrigger(vCreate);
        _animator.SetInteger(vVariation, 1);
    }

    /// <summary>
    /// Switches skill events off. The next tick's updateMecanimState turns them back on once a
    /// combo or skill state is reached while the character is attacking or casting.
    /// </summary>
    public void comboAttack(int comboStep)
    {
        cancelStiffen();
        _animator.SetInteger(vComboStep, comboStep);
        _mecanimEventCallback.enableSkillEvent(false);
    }

    public void setSkillNumber(int skillNumber)
    {
        cancelStiffen();
        _animator.SetInteger(vSkillNumber, skillNumber);
        _mecanimEventCallback.enableSkillEvent(false);
    }

    public void counterattack()
    {
        cancelStiffen();
        _animator.SetTrigger(vCounterattack);
    }

    public void grab()
    {
        _animator.SetTrigger(vGrab);
        _animator.SetBool(vThrow, false);

        cancelStiffen();
    }

    public void startThrow(float speed)
    {
        setSpeed(speed);
        _animator.SetBool(vThrow, true);
    }

    public void stopThrow()
    {
        setSpeed(1.0f);
        _animator.SetBool(vThrow, false);
    }

    public void beTaken(bool on)
    {
        cancelStiffen();
        _animator.SetBool(vTaken, on);
    }

    /// <summary>
    /// Only one stiffen runs at a time. Calls made while one is active, while the component is
    /// inactive, or with a delay of zero or less are ignored.
    /// </summary>
    public void stiffen(float delay, float speed)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (delay <= 0)
        {
            return;
        }

        if (_stiffenCoroutine != null)
        {
            return;
        }

        _stiffenCoroutine = StartCoroutine(doStiffen(delay, speed));
    }

    /// <summary>
    /// Guarded so it is harmless in OnEnable when no Animator was found or no controller has been
    /// assigned yet. Writing parameters with no controller would only log warnings.
    /// </summary>
    public void resetSkillState()
    {
        if (_animator != null)
        {
            if (_animator.runtimeAnimatorController != null)
            {
                _animator.SetInteger(vComboStep, 0);
                _animator.SetInteger(vSkillNumber, 0);
            }
        }
    }

    public void resetLayerWeight()
    {
        if (_animator.runtimeAnimatorController != null)
        {
            for (int i = 0; i < _animator.layerCount; ++i)
            {
                _animator.SetLayerWeight(i, 1.0f);
            }
        }
    }

    #region check states

    /// <summary>
    /// Pass true to read the Animator's current state instead of the snapshot from the last tick.
    /// </summary>
    public bool isIdling(bool shouldRefresh = false)
    {
        if (shouldRefresh)
        {
            _baseLayerStateInfo = getCurrentBaseLayerState();
        }

        return _baseLayerStateInfo.tagHash == tIdle;
    }

    public bool isRunning()
    {
        return _baseLayerStateInfo.shortNameHash == nRun;
    }

    public bool isEvading()
    {
        return _baseLayerStateInfo.tagHash == tEvade;
    }

    public bool isSpawning()
    {
        return _baseLayerStateInfo.tagHash == tSpawn;
    }

    public bool isKnockingBack()
    {
        return _baseLayerStateInfo.tagHash == tKnockingBack;
    }

    public bool isKnockingDown()
    {
        return _baseLayerStateInfo.tagHash == tKnockingDown;
    }

    public bool isComboAttacking(int comboIndex)
    {
        return _baseLayerStateInfo.tagHash == getComboTag(comboIndex);
    }

    public bool isComboAttacking()
    {
        return isInComboState();
    }

    public bool isCounterattacking()
    {
        // Also true while the Counterattack parameter still reads true, which covers the gap
        // before the state is entered.
        return _baseLayerStateInfo.tagHash == tCounterattack || _animator.GetBool(vCounterattack);
    }

    public bool isCastingActiveSkill()
    {
        return isInSkillState();
    }

    public bool isGrabStarting()
    {
        return _baseLayerStateInfo.tagHash == tGrabStart;
    }

    public bool isGrabLooping()
    {
        return _baseLayerStateInfo.tagHash == tGrabLoop;
    }

    public bool isGrabThrowing()
    {
        return _baseLayerStateInfo.tagHash == tGrabThrow;
    }

    public bool isHurting()
    {
        // Checks the base snapshot, the Hurt parameter, and the upper-body layer, which is always
        // read fresh, so a hurt on either layer counts.
        return _baseLayerStateInfo.tagHash == tHurt || _animator.GetBool(vHurt) || getUpperBodyLayerState().tagHash == tHurt;
    }

    public bool isRecoiling()
    {
        return _baseLayerStateInfo.tagHash == tRecoil || _animator.GetBool(vRecoil);
    }

    public bool isWinPausing()
    {
        return _baseLayerStateInfo.tagHash == tWin;
    }

    public bool isSitting()
    {
        return _baseLayerStateInfo.tagHash == tSit;
    }

    #endregion

    public void getCurrentAnimationInfo(ref float length, ref float normalizedTime)
    {
        length = _baseLayerStateInfo.length;
        normalizedTime = _baseLayerStateInfo.normalizedTime;
    }

    /// <summary>
    /// Drops the whole loops of a looping state. For example, 2.3 becomes 0.3 and 2.0 becomes 0,
    /// while values up to 1.0 are returned unchanged.
    /// </summary>
    public float getCurrentAnimationNormalizedTime()
    {
        var t = _baseLayerStateInfo.normalizedTime;
        while (t > 1.0f) t -= Mathf.Floor(t);

        return t;
    }

    public float getSpeed()
    {
        return _animator.speed;
    }

    #endregion // public functions


    #region private functions

    /// <summary>
    /// Does nothing while the base layer is in a transition, and events stay disabled then. Once
    /// the skill state is reached during a cast, SkillNumber is cleared to 0 and events are
    /// enabled. In a combo state during an attack, events are enabled and ComboStep is cleared only
    /// when the character's skill asks for it.
    /// </summary>
    private void updateMecanimState()
    {
        bool shouldResetEnableSkill = false;

        if (!_animator.IsInTransition(0))
        {
            if (isInSkillState())
            {
                if (_character.currentState.isCastingSkill())
                {
                    shouldResetEnableSkill = true;
                    _animator.SetInteger(vSkillNumber, 0);
                }
            }
            else if (isInComboState())
            {
                if (_character.currentState.isAttacking())
                {
                    shouldResetEnableSkill = true;

                    if (_character.cachedCharacterSkill.shouldResetComboState())
                    {
                        _animator.SetInteger(vComboStep, 0);
                    }
                }
            }
        }

        // Called on every tick, so any tick that does not reach one of those branches switches
        // skill events off again.
        _mecanimEventCallback.enableSkillEvent(shouldResetEnableSkill);
    }

    /// <summary>
    /// Most commands call this first, so an interrupted stiffen never leaves the animator frozen or
    /// slowed.
    /// </summary>
    private void cancelStiffen()
    {
        if (_stiffenCoroutine != null)
        {
            setSpeed(1.0f);
            StopCoroutine(_stiffenCoroutine);
            _stiffenCoroutine = null;
        }
    }

    private AnimatorStateInfo getCurrentBaseLayerState()
    {
        return _animator.GetCurrentAnimatorStateInfo((int)AniLayers.baseLayer);
    }

    private AnimatorStateInfo getNextBaseLayerState()
    {
        return _animator.GetNextAnimatorStateInfo((int)AniLayers.baseLayer);
    }

    private AnimatorStateInfo getUpperBodyLayerState()
    {
        return _animator.GetCurrentAnimatorStateInfo((int)AniLayers.upperBodyLayer);
    }

    private bool isInComboState()
    {
        return comboTagSet.Contains(_baseLayerStateInfo.tagHash);
    }

    private bool isInSkillState()
    {
        return _baseLayerStateInfo.tagHash == tSkill;
    }

    /// <summary>
    /// An index outside 0 to 4 gives 0, so, for example, isComboAttacking(5) compares the tag hash
    /// against 0.
    /// </summary>
    private int getComboTag(int comboIndex)
    {
        if (comboIndex >= 0 && comboIndex <= 4)
        {
            return comboTags[comboIndex];
        }

        return 0;
    }

    /// <summary>
    /// Uses the same delay for both phases. With delay 0.1 and speed 0.5, the animation is frozen
    /// for 0.1 s, plays at half speed for 0.1 s, and then returns to 1. Clearing the handle at the
    /// end allows the next stiffen.
    /// </summary>
    private IEnumerator doStiffen(float delay, float speed)
    {
        var wait = new WaitForSeconds(delay);

        setSpeed(0);

        yield return wait;

        setSpeed(speed);

        yield return wait;

        setSpeed(1.0f);

        _stiffenCoroutine = null;
    }

    /// <summary>
    /// Both loops draw on one 5-second budget: first waiting for the Win tag to appear, then
    /// waiting for it to leave. For example, if the tag appears after 1.2 s and lasts 2 s, the
    /// callback runs at about 3.2 s, and if it never appears, the callback runs just after 5 s.
    /// </summary>
    private IEnumerator doWaitWinAnimation(Action callback)
    {
        float time = 0.0f;
        bool isTimeout = false;

        // Reads the snapshot that tick updates, so progress here depends on tick running, which
        // needs _shouldUpdateMecanim.
        while (!isWinPausing())
        {
            yield return null;

            time += Time.deltaTime;

            if (time > 5.0f)
            {
                isTimeout = true;
                break;
            }
        }

        while (!isTimeout && isWinPausing())
        {
            yield return null;

            time += Time.deltaTime;

            if (time > 5.0f)
            {
                isTimeout = true;
                break;
            }
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Returns true only if the base layer is settled in a combo state, and then resets ComboStep
    /// through comboAttack(0), which also cancels stiffen and disables skill events.
    /// </summary>
    public bool resetComboState()
    {
        bool ret = false;
        if (!_animator.IsInTransition(0) && isInComboState())
        {
            comboAttack(0);

            ret = true;
        }

        return ret;
    }

    #endregion // private function
}

} // namespace Rs2
