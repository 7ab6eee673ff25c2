/*
 * Runs a character's skills. Awake caches the sibling components. Animation event callbacks
 * (shoot, attack begin and end, spell begin, and weapon show, hide and swap) move the current
 * skill to its next step, play cast effects and camera shake, and turn weapon contact into skill
 * hits. Projectile callbacks send each contact to damage-over-time, area detection or
 * single-target detection, chosen by the step template. The current skill and step templates are
 * state shared by all the attack, spell and shoot callbacks, and each of those returns early when
 * no skill is current or the skill is a grab skill. Weapon and area hits are resolved only on the
 * instance that controls the character.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public partial class CharacterSkill : EntitySkill, ITickable
    {
        protected UnityEngine.CharacterController _characterController;
        protected BaseCharacter _character;
        protected CharacterMovement _movement;
        protected CharacterEquipment _equipment;
        protected CharacterAnimation _animation;
        protected CharacterFx _fx;
        protected EffectResult _effectResult = new EffectResult();
        private List<SkillTemplate> _comboSkills;
        private List<SkillTemplate> _activeSkills;
        private List<PassiveSkillTemplate> _passiveSkills;
        private int _currentSkillNumber;
        /// <summary>
        /// Null when no skill is running; the attack, spell and shoot callbacks check it before
        /// doing anything.
        /// </summary>
        private SkillTemplate _currentSkillTemplate;
        private SkillTemplate _prevSkillTemplate;
        private int _advancedSkillStep;
        /// <summary>
        /// Step of the current skill. advanceSkillStepIfSameSkill updates it at each animation
        /// event, before the event reads it.
        /// </summary>
        private SkillStepTemplate _currentStepTemplate;
        private List<EquipOptionTemplate> _equipOptionTemplates;
        private List<PrefixTemplate> _prefixTemplates;
        private ComboState _comboState;
        private int _currentComboIndex;
        private int _lastComboIndex;
        private float _lastAttackTime;
        private bool _isNextComboReserved;
        private float _attackStartExpiredAt;
        private BaseEntity _counterattackTarget;
        /// <summary>
        /// Area target positions chosen at spell begin by the controlling instance and sent to
        /// other clients with the puller.
        /// </summary>
        private List<Vector3> _aoePositions = new List<Vector3>();
        private BaseEntity _currentRangedSkillTarget;
        private Vector3 _currentRangedSkillTargetPosition;
        private BaseEntity _entityToDash;
        private DashType _dashType;
        private float _minDashDistance;
        private float _dashStartTime;
        /// <summary>
        /// While this coroutine reference is non-null, isSkillDisabled reports true.
        /// </summary>
        private Coroutine _noSkillCoroutine;
        private HashSet<BaseEntity> _skillTargets = new HashSet<BaseEntity>();
        /// <summary>
        /// Created only for non-dummy characters in Awake, so it stays null on dummies.
        /// </summary>
        private SkillDotController _dotController;
        private DamageByInterval _damageByInterval = new DamageByInterval();
        private float _grabAoeRadiusRate;
        private int _usedScrollCount;
        private Coroutine _delayAoeBeginEffectCoroutine;
        private Coroutine _delayAoeHitDetectCoroutine;
        private Coroutine _addedFireCoroutine;

        public bool isPassiveSkillActivated { get; private set; }

        public int currentComboIndex {
            get { return _currentComboIndex; }
        }
        public int currentSkillNumber {
            get { return _currentSkillNumber; }
        }
        public SkillTemplate currentSkillTemplate {
            get { return _currentSkillTemplate; }
        }
        public SkillStepTemplate currentSkillStepTemplate {
            get { return _currentStepTemplate; }
        }
        public override SkillGroupTemplate currentSkillGroupTemplate {
            get { return _currentSkillTemplate == null ? null : _currentSkillTemplate.groupTemplate; }
        }
        public List<SkillTemplate> comboSkills {
            get { return _comboSkills; }
        }
        public List<SkillTemplate> activeSkills {
            get { return _activeSkills; }
        }
        public List<PassiveSkillTemplate> passiveSkills {
            get { return _passiveSkills; }
        }
        public bool isSkillDisabled {
            get { return _noSkillCoroutine != null; }
        }
        /// <summary>
        /// Set together with the area positions in selectAoePositionsAndSetPuller and included in
        /// the area sync request.
        /// </summary>
        public BaseEntity puller { get; private set; }
        public SkillDotController dotController {
            get { return _dotController; }
        }

        protected override void Awake() {
            base.Awake();
            _characterController = GetComponent<UnityEngine.CharacterController>();
            _character = _entity as BaseCharacter;
            _movement = GetComponent<CharacterMovement>();
            _equipment = GetComponent<CharacterEquipment>();
            _animation = GetComponent<CharacterAnimation>();
            _fx = GetComponent<CharacterFx>();
            // Dummy characters stop here, so they get no damage-over-time controller and no event
            // handlers.
            if (_character.isDummy) {
                return;
            }
           
            _dotController = new SkillDotController(_character);
            setUpEventHandlers();
        }

        public virtual void tick() {
            // Does nothing until the PlayManager singleton exists, so combo timing does not
            // advance outside of play.
            if (!MonoSingleton<PlayManager>.hasInstance()) {
                return;
            }
            if (hasSmoothCombo()) {
                updateComboState();
            }
        }

        public override void hitByWeapon(GameObject go, WeaponItem weapon) {
            // A weapon contact with no active skill step is ignored, because there is nothing to
            // take damage values from.
            if (_currentSkillTemplate == null || _currentStepTemplate == null) {
                return;
            }
            // Weapon contact with objects on the world layer never counts as a skill hit. Hits are
            // resolved only on the instance that controls this character, so other clients do not
            // apply the same damage twice.
            if (go.layer != Layers.worldLayer && _character.shouldControl()) {
                skillHitted(go, _currentSkillTemplate, _currentStepTemplate);
            }
        }

        public override void hitByAoe(GameObject go, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate) {
            // Uses the templates passed in rather than the current ones, and skips the world-layer
            // filter that weapon hits apply.
            if (_character.shouldControl()) {
                skillHitted(go, skillTemplate, skillStepTemplate);
            }
        }

        public override void projectileImpacted(Projectile projectile) {
            // Unity's overloaded equality makes "this == null" true once the component has been
            // destroyed, so impacts reported after that are dropped.
            if (this == null || !isActiveAndEnabled) {
                return;
            }
            Transform projectileTransform = projectile.cachedTransform;
            _character.cachedCharacterFx.playCasterHitEffect(projectile.skillStepTemplate, projectileTransform);
            // Damage-over-time takes precedence, so a step that is both a damage-over-time and an
            // area skill only starts the damage-over-time effect here.
            if (projectile.skillStepTemplate.isDotSkill()) {
                _dotController.startSkillDot(projectile.skillTemplate, projectile.skillStepTemplate, projectile.cachedTransform, projectile.cachedTransform.position);
            }
            else if (projectile.skillStepTemplate.isAoeSkill()) {
                // Zero delay: the area check runs at the impact point straight away.
                aoeHitDetect(projectileTransform.position, projectile.skillTemplate, projectile.skillStepTemplate, 0f);
            }
        }

        public override bool projectileHit(Projectile projectile, GameObject hittee) {
            if (this == null || !isActiveAndEnabled) {
                return false;
            }
            BaseEntity hitEntity = hittee.GetComponent<BaseEntity>();
            // When the hit object has no BaseEntity, effects and detection are placed at the
            // projectile's own position.
            Transform hitTransform = hitEntity != null ?
                hitEntity.cachedTransform : projectile.cachedTransform;
            // The area visual plays for any area step, even one that then goes down the
            // damage-over-time branch.
            if (projectile.skillStepTemplate.isAoeSkill()) {
                _fx.playAoeEffect(projectile.skillStepTemplate, hitTransform.position);
            }
            if (projectile.skillStepTemplate.isDotSkill()) {
                _dotController.startSkillDot(projectile.skillTemplate, projectile.skillStepTemplate, hitTransform, hitTransform.position);
            }
            else if (projectile.skillStepTemplate.isAoeSkill()) {
                aoeHitDetect(hitTransform.position, projectile.skillTemplate, projectile.skillStepTemplate, 0f);
            }
            else if (!hitDetect(hittee, projectile.skillTemplate, projectile.skillStepTemplate, true)) {
                return false;
            }
            _character.cachedCharacterFx.playCasterHitEffect(projectile.skillStepTemplate, hitTransform);
            return true;
        }

        public override void projectileExplode(Projectile projectile) {
            if (this == null || !isActiveAndEnabled) {
                return;
            }
            // Explosion uses the projectile's transform and the templates it carries, not this
            // character's current ones.
            explode(projectile.cachedTransform, projectile.skillTemplate, projectile.skillStepTemplate);
        }

        private void mevShowWeaponCallback(EntityPart.Value entityPart) {
            _equipment.showWeapon(entityPart, true);
        }

        private void mevHideWeaponCallback(EntityPart.Value entityPart) {
            _equipment.showWeapon(entityPart, false);
        }

        private void mevSwapWeaponCallback(EntityPart.Value entityPart) {
            _equipment.swapWeapon(entityPart);
        }

        private void mevShootCallback(EntityPart.Value entityPart) {
            if (_currentSkillTemplate == null) {
                return;
            }
            if (_currentSkillTemplate.isGrabSkill()) {
                return;
            }
            // Advances first so that the projectile name, delay and shake below come from the step
            // this shoot event belongs to.
            advanceSkillStepIfSameSkill(_currentSkillTemplate);
            // A step with no projectile name fires nothing, and no cast effect or shake is played.
            if (string.IsNullOrEmpty(_currentStepTemplate.entry.projectile_name)) {
                return;
            }
            // The cast effect is delayed by the step's projectile delay so it lines up with the
            // launch.
            _fx.playCastEffect(_currentSkillTemplate, _currentStepTemplate, _transform, _currentStepTemplate.projectileDelay);
            if (_currentStepTemplate.shakeCondition == CameraShakeCondition.Value.End) {
                _fx.shakeCamera(_currentStepTemplate, false);
            }
            // The shoot target is chosen once, before the coroutines start, and each coroutine
            // launched below runs after that.
            setShootTarget(_currentSkillTemplate, null);
            // BothHand launches two projectiles, one coroutine per hand. Any other part launches a
            // single one.
            if (entityPart == EntityPart.Value.BothHand) {
                StartCoroutine(skillProjectileCoroutine(EntityPart.Value.LeftHand));
                StartCoroutine(skillProjectileCoroutine(EntityPart.Value.RightHand));
            }
            else {
                StartCoroutine(skillProjectileCoroutine(entityPart));
            }
        }

        private void mevAttackBeginCallback(EntityPart.Value entityPart) {
            if (_currentSkillTemplate == null) {
                return;
            }
            if (_currentSkillTemplate.isGrabSkill()) {
                return;
            }
            // Like the shoot and spell callbacks, this moves to the next step before reading
            // _currentStepTemplate.
            advanceSkillStepIfSameSkill(_currentSkillTemplate);
            _fx.playCastEffect(_currentSkillTemplate, _currentStepTemplate, _transform, 0f);
            if (_currentStepTemplate.shakeCondition == CameraShakeCondition.Value.Begin) {
                _fx.shakeCamera(_currentStepTemplate, false);
            }
            // Attack direction is refreshed only outside the skill-casting state, so a cast keeps
            // the facing it started with.
            if (!_character.currentState.isCastingSkill()) {
                _movement.updateAttackDirection();
            }
            bool shouldControl = _character.shouldControl();
            // Area steps turn on the weapon without hit control, so their damage comes from area
            // detection instead of weapon contact.
            if (_currentStepTemplate.isAoeSkill()) {
                shouldControl = false;
            }
            activateWeapon(entityPart, shouldControl, true);
        }

        private void mevAttackEndCallback(EntityPart.Value entityPart) {
            if (_currentSkillTemplate == null) {
                return;
            }
            if (_currentSkillTemplate.isGrabSkill()) {
                return;
            }
            // Turns the weapon for this part off before any of the checks below, so later contacts
            // stop counting.
            activateWeapon(entityPart, false, false);
            if (_currentStepTemplate.shakeCondition == CameraShakeCondition.Value.End) {
                _fx.shakeCamera(_currentStepTemplate, false);
            }
            // Outside a skill cast, the end event only refreshes the attack direction and never
            // runs an area check.
            if (!_character.currentState.isCastingSkill()) {
                _movement.updateAttackDirection();
                return;
            }
            // The attack-point area check runs only on the controlling instance. Its centre is the
            // hit position of the animated part, shifted by the step's area offset.
            if (_character.shouldControl() && _currentStepTemplate.hitType == SkillHitType.Value.AreaOfDamageAtAttackPoint) {
                Vector3 hitPosition = applyAoeOffset(getHitPosition(entityPart));
                aoeHitDetect(hitPosition, _currentSkillTemplate, _currentStepTemplate, 0f);
            }
        }

        private void mevSpellBeginCallback() {
            if (_currentSkillTemplate == null) {
                return;
            }
            if (_currentSkillTemplate.isGrabSkill()) {
                return;
            }
            advanceSkillStepIfSameSkill(_currentSkillTemplate);
            _fx.playCastEffect(_currentSkillTemplate, _currentStepTemplate, _transform, 0f);
            if (_currentStepTemplate.shakeCondition == CameraShakeCondition.Value.Begin) {
                _fx.shakeCamera(_currentStepTemplate, false);
            }
            // Only the controlling instance picks area positions and a puller and starts the area
            // effect; other instances get them through the sync request below.
            if (_currentStepTemplate.isAoeSkill() && _character.shouldControl()) {
                selectAoePositionsAndSetPuller();
                beginAoeEffect(_currentStepTemplate);
                // The chosen positions and puller are sent so that other clients use the same
                // selection instead of making their own.
                if (_character.shouldSynchronize()) {
                    _character.cachedCharacterNetwork.reqSyncRandomAoePositionsAndPuller(_aoePositions, _currentStepTemplate, puller);
                }
            }
        }
    }
}
