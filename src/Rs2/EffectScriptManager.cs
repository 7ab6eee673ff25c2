/*
 * Builds a table of effect scripts from EffectScriptTable and uses it to turn skill and buff
 * script codes into accumulated EffectStats, then into damage, crowd-control states and side
 * effects on entities. The public entry points reset an EffectResult owned by the caller and run
 * analyzeStats to fill reusable caster and castee stat buffers. Those buffers then pass through
 * applyEffects and, when the caster controls the outcome, are turned into damage and mez states in
 * the result. Damage is built in stages: base or critical values, blow doubling, counter and
 * element modifiers, extra damage, then defence, block and damage-down reductions. Side effects
 * are either sent as network sync requests, when the caster should synchronize, or run locally.
 * initialize must run before any lookup, and every call shares the same stat buffers and result
 * reference.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class EffectScriptManager : Singleton<EffectScriptManager>
    {
        /// <summary>
        /// Effect scripts keyed by effectScriptCode. It stays null until initialize runs, so a
        /// lookup before that throws on the null dictionary.
        /// </summary>
        private Dictionary<string, EffectScript> _scripts;

        /// <summary>
        /// Reusable buffers: the caster and castee stats are refilled by init on every active-skill
        /// or buff application, so their contents only describe the latest call.
        /// </summary>
        private EffectStats _casterEffectStats = new EffectStats();
        private EffectStats _casteeEffectStats = new EffectStats();
        /// <summary>
        /// Scratch stats for applyEffectScript. They are initialised with only the item flag, never
        /// from avatar stats.
        /// </summary>
        private EffectStats _cachedEffectStats = new EffectStats();
        /// <summary>
        /// Points at the EffectResult passed to the latest applyActiveSkillEffects or
        /// applyBuffEffects call. The private damage and mez analyzers write into it, so those
        /// entry points must set it first.
        /// </summary>
        private EffectResult _effectResult;
        
        public void initialize()
        {
            // Reinitialising keeps the same dictionary instance and drops every previous script
            // before rebuilding.
            if (_scripts != null)
            {
                _scripts.Clear();
            }
            else
            {
                // Capacity is sized to the template count, which is the most entries the loop can
                // add.
                _scripts = new Dictionary<string, EffectScript>(EffectScriptTable.instance.templateCount);
            }

            foreach (EffectScriptTemplate effectScriptTemplate in EffectScriptTable.instance.templates)
            {
                EffectScript effectScript = Rs2.Detail.EffectScriptFactory.create(effectScriptTemplate);
                // A template whose factory call returns null gets no entry, so getEffect later
                // returns null for its code and that script is skipped without notice.
                if (effectScript == null)
                {
                    continue;
                }
                
                // Add throws ArgumentException when two templates share a code, which stops the
                // rebuild partway through.
                _scripts.Add(effectScriptTemplate.effectScriptCode, effectScript);
            }
        }

        /// <summary>
        /// 스킬 레벨 비율 테이블 이펙트 적용 (Player)
        /// </summary>
        public void applyEffectScript(BaseEntity caster, BaseEntity castee, string effectScriptCode, EffectLevelRate levelRate, int skillLevel, bool isToCaster, bool isByItem = false)
        {
            // A zero or negative level applies nothing. The same guard appears in
            // analyzeBuffEffects and analyzeStats.
            if (skillLevel <= 0)
            {
                return;
            }
            
            // The shared scratch stats are reset here, so values from a previous call never carry
            // into this one.
            _cachedEffectStats.init(isByItem);

            // Server-only scripts are excluded on this path, because includeServerBuff is passed
            // as false.
            EffectScript effect = getEffect(effectScriptCode, false);
            if (effect == null)
            {
                return;
            }

            effect.apply(_cachedEffectStats, levelRate, skillLevel, caster, castee, isToCaster);

            // The stats go to the caster itself when isToCaster is set and to the castee
            // otherwise. No damage or mez analysis runs on this path.
            applyEffects(caster, isToCaster ? caster : castee, _cachedEffectStats);
        }
        
        public void applyActiveSkillEffects(BaseEntity caster, BaseEntity castee, SkillStepTemplate skillStepTemplate, int skillLevel, EffectResult effectResult)
        {
            // The caller owns the result object. It is reset before any analysis so that states
            // from an earlier hit are cleared.
            _effectResult = effectResult;
            _effectResult.reset();
            
            if (caster.isCharacter && castee.isCharacter)
            {
                applyActiveSkillEffectsToCharacter(caster as BaseCharacter, castee as BaseCharacter, skillStepTemplate, skillLevel);
            }
            else
            {
                // When either side is not a character, no scripts run and the hit is reported as
                // exactly one physical damage, marked dirty.
                _effectResult.physicalDamage = 1;
                _effectResult.dirty();
            }
        }
        
        public void applyBuffEffects(BaseEntity caster, BaseEntity castee, List<BuffEffectScript> buffEffectScripts, EffectResult effectResult, System.Action<EffectStats> callback)
        {
            _effectResult = effectResult;
            _effectResult.reset();

            // Unlike active skills there is no fallback here: for non-character pairs the result
            // stays in its reset state and the callback never runs.
            if (caster.isCharacter && castee.isCharacter)
            {
                applyBuffEffectsToCharacter(caster as BaseCharacter, castee as BaseCharacter, buffEffectScripts, callback);
            }
        }

        /// <summary>
        /// 스킬 시전자 버프에 의한 수치 분석
        /// </summary>
        public void analyzeBuffEffects(
            EffectStats effectStats,
            BuffTemplate buffTemplate,
            int skillLevel, 
            bool includeServerBuff = false, 
            BaseEntity caster = null, 
            BaseEntity castee = null)
        {
            if (skillLevel <= 0)
            {
                return;
            }
            
            // Accumulates into the caller's stats without applying anything or touching
            // _effectResult. Server-only scripts are counted only when includeServerBuff is true,
            // and elements are filtered against the castee because isToCaster is false.
            analyzeStats(effectStats, buffTemplate.effectScriptCodes, buffTemplate.buffLevelRate, skillLevel, caster, castee, false, buffTemplate.effectScriptElementTypes, includeServerBuff);
        }
        
        public void reanalyzeEffectResult(BaseEntity hittee, EffectResult effectResult)
        {
            // 무적 상태면 데미지 0
            if (effectResult.shouldIgnoreInvincible == false)
            {
                // shouldIgnoreInvincible lets a result bypass this check. Otherwise damage is
                // cleared and every state check below is skipped.
                if (hittee.isInvincible())
                {
                    effectResult.clearDamage();
                    return;
                }
            }

            // Non-character hittees keep their states unchanged; only characters have a
            // currentState to consult.
            if (hittee.isCharacter == false)
            {
                return;
            }

            BaseCharacter baseCharacter = hittee as BaseCharacter;
            
            // Because of the else-if chain, only the first state found among KnockedBack,
            // KnockedDown and Paused is checked. That state is removed when the hittee's current
            // state no longer allows it, for example KnockedBack when canKnockBack returns false.
            if (effectResult.has(EffectResultState.KnockedBack))
            {
                if (!baseCharacter.currentState.canKnockBack())
                {
                    effectResult.removeState(EffectResultState.KnockedBack);    
                }
            }
            else if (effectResult.has(EffectResultState.KnockedDown))
            {
                if (!baseCharacter.currentState.canKnockDown())
                {
                    effectResult.removeState(EffectResultState.KnockedDown);    
                }
            }
            else if (effectResult.has(EffectResultState.Paused))
            {
                if (!baseCharacter.currentState.canPause())
                {
                    effectResult.removeState(EffectResultState.Paused);    
                }
            }
        }

        private void applyActiveSkillEffectsToCharacter(BaseCharacter caster, BaseCharacter castee, SkillStepTemplate skillStepTemplate, int skillLevel)
        {
            // The caster buffer starts from the caster's avatar stats and takes the step's caster
            // scripts with isToCaster true, so element filtering is done against the caster.
            _casterEffectStats.init(caster.avatarStats, false);
            analyzeStats(_casterEffectStats, skillStepTemplate.casterEffectScripts, skillStepTemplate.casterSkillLevelRate, skillLevel, caster, castee, true);

            // The castee buffer starts from the castee's avatar stats and takes the castee
            // scripts, filtered against the castee.
            _casteeEffectStats.init(castee.avatarStats, false);
            analyzeStats(_casteeEffectStats, skillStepTemplate.casteeEffectScripts, skillStepTemplate.casteeSkillLevelRate, skillLevel, caster, castee, false);
            
            // Both buffers are applied before damage analysis, so HP changes, releases, pulls and
            // summons go through even when the hit later turns out dodged or blocked.
            applyEffects(caster, caster, _casterEffectStats);
            applyEffects(caster, castee, _casteeEffectStats);
            
            // Runs last because the critical and blow checks read both buffers filled above.
            analyzeEffectResultOfCastee(caster, castee);
        }

        private void applyBuffEffectsToCharacter(BaseCharacter caster, BaseCharacter castee, List<BuffEffectScript> buffEffectScripts, System.Action<EffectStats> callback)
        {
            // Both buffers start from avatar stats, but only the castee buffer receives buff
            // scripts. The caster buffer still feeds the critical and blow checks during damage
            // analysis.
            _casterEffectStats.init(caster.avatarStats, true);
            _casteeEffectStats.init(castee.avatarStats, true);
            
            // The scripts of every buff accumulate into the single castee buffer, each buff with
            // its own skill level and level-rate table.
            for (int i = 0, count = buffEffectScripts.Count; i < count; i++)
            {
                BuffEffectScript buffEffectScript = buffEffectScripts[i];
                BuffTemplate buffTemplate = buffEffectScript.buffTemplate;
                analyzeStats(_casteeEffectStats, buffTemplate.effectScriptCodes, buffTemplate.buffLevelRate, buffEffectScript.skillLevel, caster, castee, false, buffTemplate.effectScriptElementTypes);
            }
            
            // The callback sees the combined stats before they are applied or analysed for damage.
            callback(_casteeEffectStats);
            applyEffects(caster, castee, _casteeEffectStats);
            analyzeEffectResultOfCastee(caster, castee);
        }

        private void analyzeStats(
            EffectStats effectStats,
            List<string> effectScripts, 
            SkillLevelRate skillLevelRate, 
            int skillLevel, 
            BaseEntity caster,
            BaseEntity castee,
            bool isToCaster,
            List<ElementType> effectScriptElementTypes = null, 
            bool includeServerBuff = false)
        {
            // A level of zero or below leaves effectStats unchanged.
            if (skillLevel <= 0)
            {
                return;
            }
            
            for (int i = 0, count = effectScripts.Count; i < count; i++)
            {
                // Without an element list every script counts as neutral and is always applicable.
                // effectScripts, the element list and effectLevelRates are read by the same index,
                // so entry i of each must describe the same script.
                ElementType elementType = ElementType.neutral;
                if (effectScriptElementTypes != null)
                {
                    elementType = effectScriptElementTypes[i];
                }
                
                // 적용 속성
                BaseEntity entity = isToCaster ? caster : castee;
                // Filtering uses the entity the stats are meant for: the caster when isToCaster is
                // true, else the castee.
                if (canApplyEffectScriptTo(entity, elementType) == false)
                {
                    continue;
                }
                
                // 스킬 이펙트
                string effectScript = effectScripts[i];
                EffectLevelRate effectLevelRate = skillLevelRate.effectLevelRates[i];

                EffectScript effect = getEffect(effectScript, includeServerBuff);
                if (effect == null)
                {
                    // A missing or server-only script is skipped like an element mismatch, so
                    // scripts listed after it in the same template are still applied.
                    continue;
                }
                
                // apply writes into the given buffer, so every call in this loop, and across all
                // buffs, targets the same object.
                effect.apply(effectStats, effectLevelRate, skillLevel, caster, castee, isToCaster);
            }
        }

        private bool canApplyEffectScriptTo(BaseEntity entity, ElementType elementType)
        {
            // Neutral scripts apply to every entity.
            if (elementType == ElementType.neutral)
            {
                return true;
            }

            // Players accept only scripts tagged none, whatever their own element. Any other
            // entity needs an exact match, so a script tagged with one element reaches only
            // non-player entities of that same element.
            if (entity.isPlayer)
            {
                return elementType == ElementType.none;
            }
            else
            {
                return entity.elementType == elementType;
            }
        }

        /// <summary>
        /// 스킬 시전자에 의해 캐릭터가 받은 수치 분석
        /// </summary>
        private void analyzeEffectResultOfCastee(BaseCharacter caster, BaseCharacter castee)
        {
            // Only the controlling side computes damage and mez, so for other callers
            // _effectResult keeps only its reset state.
            if (caster.shouldControl())
            {
                analyzeDamageOfCastee(caster, castee);
                // Mez analysis runs even when damage was dodged or absent, because the damage
                // result is not checked.
                analyzeMezOfCastee(caster, castee);
            }
        }

        /// <summary>
        /// 데미지 분석
        /// </summary>
        private bool analyzeDamageOfCastee(BaseCharacter caster, BaseCharacter castee)
        {
            // No damage in the castee stats leaves the result untouched and not marked dirty.
            if (_casteeEffectStats.hasDamage() == false)
            {
                return true;
            }
            
            // The result is marked dirty before the invincibility and dodge checks, so a dodged
            // hit still reports its Dodged state.
            _effectResult.dirty();
            
            // When the castee is invincible or dodges, extra damage and all reductions are
            // skipped.
            if (this.calculateDamageOfCastee(caster, castee) == false)
            {
                return false;
            }

            // Extra damage is added after the critical, counter and element modifiers and before
            // defence, so it is reduced along with the rest.
            applyExtraDamage(caster);
            
            // 저항 처리
            reduceDamageOfCastee(caster, castee);
            
            return true;
        }

        /// <summary>
        /// 스탯에 따른 데미지 계산
        /// </summary>
        private bool calculateDamageOfCastee(BaseCharacter caster, BaseCharacter castee)
        {
            // Invincibility ends the calculation with no state set and no damage copied.
            if (castee.isInvincible())
            {
                return false;
            }

            // 회피율 계산
            if (_casteeEffectStats.isDodge())
            {
                _effectResult.addState(EffectResultState.Dodged);
                return false;
            }

            // Base damage and element are copied first; critical values may replace them below.
            _effectResult.physicalDamage = _casteeEffectStats.physicalDamage;
            _effectResult.magicDamage = _casteeEffectStats.magicDamage;
            _effectResult.elementType = _casteeEffectStats.elementType;

            bool isCritical = false;

            // 크리티컬
            if (_casterEffectStats.isCritical(_casteeEffectStats))
            {
                // Critical values replace only the damage kinds present in the base hit, so a
                // purely magic skill never gains physical critical damage.
                if (_effectResult.hasPhysicalDamage(0))
                {
                    _effectResult.physicalDamage = _casteeEffectStats.physicalCriticalDamage;
                    isCritical = true;
                }

                if (_effectResult.hasMagicDamage(0))
                {
                    _effectResult.magicDamage = _casteeEffectStats.magicCriticalDamage;
                    isCritical = true;
                }
            }

            // Blow is rolled only after a critical. It doubles both kinds and records Blow instead
            // of Critical, so a 300 physical critical becomes 600.
            if (isCritical)
            {
                // 강타
                if (_casterEffectStats.isBlow(_casteeEffectStats))
                {
                    // 비율 2배 증폭 
                    _effectResult.physicalDamage *= 2;
                    _effectResult.magicDamage *= 2;
                    _effectResult.addState(EffectResultState.Blow);
                }
                else
                {
                    _effectResult.addState(EffectResultState.Critical);
                }
            }

            // 카운터 공격
            if (castee.currentState.canApplyCounter())
            {
                // Counter adds 10 percent of the current damage after any critical or blow, so 600
                // physical gains Stats.toInteger(60).
                _effectResult.physicalDamage += Stats.toInteger(_effectResult.physicalDamage * 0.1f); 
                _effectResult.magicDamage += Stats.toInteger(_effectResult.magicDamage * 0.1f); 
                _effectResult.addState(EffectResultState.Counter);
            }

            // 상성 체크
            _effectResult.elementBonus = Elements.checkElementalBonus(_effectResult.elementType, castee.elementType);
            // Element matchups scale only magic damage, by 1.3 on advantage and 0.7 on
            // disadvantage: 200 magic becomes Stats.toInteger of 260 or 140. Physical damage
            // ignores elements.
            if (_effectResult.elementBonus == ElementBonus.advantage)
            {
                _effectResult.magicDamage = Stats.toInteger(_effectResult.magicDamage * 1.3f);
            }
            else if (_effectResult.elementBonus == ElementBonus.disadvantage)
            {
                _effectResult.magicDamage = Stats.toInteger(_effectResult.magicDamage * 0.7f);
            }
            
            return true;
        }

        /// <summary>
        /// 전체 공격력 추가 데미지
        /// </summary>
        private void applyExtraDamage(BaseCharacter caster)
        {
            // The caster's flat bonuses come from its avatar stats, not from the skill buffers.
            int extraPhysicalDamage = caster.avatarStats.getExtraPhysicalDamage();
            int extraMagicDamage = caster.avatarStats.getExtraMagicDamage();
            _effectResult.applyExtraDamage(extraPhysicalDamage, extraMagicDamage);
        }

        private void reduceDamageOfCastee(BaseCharacter caster, BaseCharacter castee)
        {
            int physicalDamageReduced = 0;
            int magicDamageReduced = 0;
            
            bool shouldReducePhysicalDamage = false;
            bool shouldReduceMagicDamage = false;
            
            // Which kinds get defence reduction is decided once, from the damage before any
            // reduction.
            if (_effectResult.hasPhysicalDamage(0))
            {
                shouldReducePhysicalDamage = true;
            }
            
            if (_effectResult.hasMagicDamage(0))
            {
                shouldReduceMagicDamage = true;
            }

            // 방어 계산
            int defence = _casteeEffectStats.getDefence();
            if (defence > 0)
            {
                // The share removed grows with defence relative to the caster's level. At level 10
                // with 2520 defence the modifier is 2520 / (2520 + 2520) = 0.5, so 1000 damage
                // gives a reduction of Stats.toInteger(500). The lower bound keeps the share at
                // least 0.0001.
                float reducingModifier = Mathf.Max(0.0001f, defence / (caster.getLevel() * 252f + defence));

                if (shouldReducePhysicalDamage)
                {
                    physicalDamageReduced = Stats.toInteger(_effectResult.physicalDamage * reducingModifier);
                    _effectResult.reducePhysicalDamage(physicalDamageReduced);
                }

                if (shouldReduceMagicDamage)
                {
                    magicDamageReduced = Stats.toInteger(_effectResult.magicDamage * reducingModifier);
                    _effectResult.reduceMagicDamage(magicDamageReduced);
                }
            }

            // Block is rolled independently of defence and acts on the damage left after defence.
            // Each kind still present is reduced by its share truncated with an int cast: 500
            // remaining with absorb rate 0.2 gives 100.
            bool isBlockSuccess = RandomUtil.isHit(_casteeEffectStats.getBlockRate());
            
            if (isBlockSuccess)
            {
                float absorbRate = _casteeEffectStats.getBlockAbsorbRate();

                if (_effectResult.hasPhysicalDamage(0))
                {
                    physicalDamageReduced = (int)(_effectResult.physicalDamage * absorbRate);
                    _effectResult.reducePhysicalDamage(physicalDamageReduced);
                    _effectResult.setState(EffectResultState.Blocked);
                }

                if (_effectResult.hasMagicDamage(0))
                {
                    magicDamageReduced = (int)(_effectResult.magicDamage * absorbRate);
                    _effectResult.reduceMagicDamage(magicDamageReduced);
                    _effectResult.setState(EffectResultState.Blocked);
                }
            }
            
            // Damage-down rates come from the castee's avatar stats and are applied last, to what
            // remains after defence and block. Amounts are truncated, so 400 damage with rate 0.1
            // gives 40.
            float physicalDamageDownRate = (float)_casteeEffectStats.avatarStats.physicalDamageDownRate;
            float magicDamageDownRate = (float)_casteeEffectStats.avatarStats.magicDamageDownRate;

            // 대미지 감소율에 대한 계산
            if (physicalDamageDownRate > 0f && _effectResult.hasPhysicalDamage(1))
            {
                physicalDamageReduced = (int)(_effectResult.physicalDamage * physicalDamageDownRate);
                _effectResult.reducePhysicalDamage(physicalDamageReduced);
            }

            if (magicDamageDownRate > 0f && _effectResult.hasMagicDamage(1))
            {
                magicDamageReduced = (int)(_effectResult.magicDamage * magicDamageDownRate);
                _effectResult.reduceMagicDamage(magicDamageReduced);
            }
        }

        /// <summary>
        /// 시전의 방해 & 강제 이동
        /// </summary>
        private void analyzeMezOfCastee(BaseCharacter caster, BaseCharacter castee)
        {
            // Self-casts never receive mez.
            if (caster == castee)
            {
                return;
            }

            // Skill disable does not exclude the states below and shares duration with them, so a
            // pause that applies later overwrites this duration.
            if (_casteeEffectStats.shouldDisableSkill())
            {
                _effectResult.addState(EffectResultState.SkillDisabled);
                _effectResult.duration = _casteeEffectStats.noSkillDuration;

                float skillDisableResistRate = _casteeEffectStats.getMezResistRate();
                if (skillDisableResistRate > 0f)
                {
                    // Resist shortens the duration proportionally: 2.0 with a resist rate of 0.25
                    // becomes 1.5.
                    _effectResult.duration -= _effectResult.duration * skillDisableResistRate;
                }
            }

            // Pause takes priority: when it applies, knockback and knockdown are not evaluated.
            if (_casteeEffectStats.shouldPause() && castee.currentState.canPause())
            {
                _effectResult.addState(EffectResultState.Paused);
                
                _effectResult.duration = _casteeEffectStats.pauseDuration;
                _effectResult.pauseType = _casteeEffectStats.pauseType;

                float mezResistRate = _casteeEffectStats.getMezResistRate();
                if (mezResistRate > 0f)
                {
                    _effectResult.duration -= _effectResult.duration * mezResistRate;
                }
                return;
            }
            
            // 강제 이동 체크
            if (_casteeEffectStats.shouldKnockback() && castee.currentState.canKnockBack())
            {
                float knockbackResistRate = _casteeEffectStats.getKnockbackResistRate();
                // A resist rate of 1 or more cancels the knockback state, but the return below
                // still prevents any knockdown.
                if (knockbackResistRate < 1f)
                {
                    _effectResult.addState(EffectResultState.KnockedBack);

                    _effectResult.knockForce = _casteeEffectStats.knockbackForce;
                    if (knockbackResistRate > 0f)
                    {
                        // Force drops proportionally, so force 10 with resist 0.3 becomes 7.
                        _effectResult.knockForce -= _effectResult.knockForce * knockbackResistRate;
                    }
                }
                return;
            }

            // Knockdown is tried only when neither pause nor knockback applied. Its speed, stored
            // in knockForce, and its height both shrink by the same resist share.
            if (_casteeEffectStats.shouldKnockdown() && castee.currentState.canKnockDown())
            {
                float knockdownResistRate = _casteeEffectStats.getKnockdownResistRate();
                if (knockdownResistRate < 1f)
                {
                    _effectResult.addState(EffectResultState.KnockedDown);

                    _effectResult.knockForce = _casteeEffectStats.knockdownSpeed;
                    _effectResult.knockDownHeight = _casteeEffectStats.knockdownHeight;

                    if (knockdownResistRate > 0f)
                    {
                        _effectResult.knockForce -= _effectResult.knockForce * knockdownResistRate;
                        _effectResult.knockDownHeight -= _effectResult.knockDownHeight * knockdownResistRate;
                    }
                }
            }
        }

        /// <summary>
        /// Side effects run in this order: HP and CP change, debuff release, buff release, revive,
        /// pull, AoE aggro, then summons. Each helper checks its own conditions.
        /// </summary>
        private void applyEffects(BaseEntity caster, BaseEntity target, EffectStats effectStats)
        {
            applyHpCpDeltaEffect(effectStats, caster, target);

            if (effectStats.shouldReleaseDebuff)
            {
                applyReleaseDebuffEffect(caster, target);
            }
            
            if (effectStats.shouldReleaseBuff)
            {
                applyReleaseBuffEffect(caster, target);
            }
            
            applyReviveEffect(effectStats, caster, target);
            applyPullEffect(effectStats, caster, target);
            applyAoeAggroEffect(effectStats, caster);
            applySummonEffect(effectStats, caster, target);
        }

        private void applyReviveEffect(EffectStats effectStats, BaseEntity caster, BaseEntity target)
        {
            // Revive needs both sides to be characters, and the caster cast is used for the
            // network path.
            if (effectStats.reviveType == ReviveType.None)
            {
                return;
            }

            if (caster.isCharacter == false)
            {
                return;
            }

            if (target.isCharacter == false)
            {
                return;
            }

            BaseCharacter baseCharacter = caster as BaseCharacter;

            if (effectStats.reviveType == ReviveType.Target)
            {
                // Target revive acts only on a dead target. It goes through the network when the
                // caster synchronizes and directly through PlayManager otherwise.
                if (target.isDead())
                {
                    if (caster.shouldSynchronize())
                    {
                        baseCharacter.cachedCharacterNetwork.reqSyncReviveEntity(effectStats.reviveType, effectStats.reviveHpRate, target);
                    }
                    else
                    {
                        MonoSingleton<PlayManager>.instance.reviveCharacter(target.entityInfo, effectStats.reviveHpRate);
                    }
                }
                return;
            }

            if (effectStats.reviveType == ReviveType.Supporters)
            {
                // Supporters revive finds the owning Player from the target itself or from the
                // target's summoner, and stops if neither is a Player.
                Player player = target as Player;
                if (player == null)
                {
                    player = target.summoner as Player;
                }

                if (player == null)
                {
                    return;
                }

                if (caster.shouldSynchronize())
                {
                    baseCharacter.cachedCharacterNetwork.reqSyncReviveEntity(effectStats.reviveType, effectStats.reviveHpRate, player);
                }
                else
                {
                    player.reviveSupporters(effectStats.reviveHpRate);
                }
            }
        }
        
        private void applyHpCpDeltaEffect(EffectStats effectStats, BaseEntity caster, BaseEntity target)
        {
            // Only the controlling caster changes HP or CP, and both sides must be characters.
            if (caster.shouldControl() == false)
            {
                return;
            }

            if (caster.isCharacter == false)
            {
                return;
            }

            if (target.isCharacter == false)
            {
                return;
            }

            BaseCharacter baseCharacter = caster as BaseCharacter;
            BaseCharacter casteeCharacter = target as BaseCharacter;

            // The caster computes the final HP change against the castee from the raw hp stat.
            int hpDelta = baseCharacter.getHpDelta(casteeCharacter, effectStats.hp);

            int cpDelta = effectStats.cp;
            // A CP gain on a castee with full CP is dropped, while a CP loss always passes: cp 5
            // on full CP becomes 0.
            if (effectStats.cp > 0)
            {
                if (casteeCharacter.isCpFull())
                {
                    cpDelta = 0;
                }
            }
            
            // Nothing is sent or applied when both deltas are zero.
            if (hpDelta == 0 && cpDelta == 0)
            {
                return;
            }
            
            // Synchronizing casters send the change over the network, and others apply it locally.
            // The item flag from the stats is passed along either way.
            if (caster.shouldSynchronize())
            {
                baseCharacter.cachedCharacterNetwork.reqSyncHpCpDelta(target, hpDelta, cpDelta, effectStats.isByItem);
            }
            else
            {
                baseCharacter.cachedCharacterSkill.applyHpCpDelta(target, hpDelta, cpDelta, effectStats.isByItem);    
            }
        }

        private void applyPullEffect(EffectStats effectStats, BaseEntity caster, BaseEntity target)
        {
            // A pull space of zero or less means no pull.
            if (effectStats.pullSpace <= 0f)
            {
                return;
            }
            
            BaseCharacter baseCharacter = caster as BaseCharacter;
            if (baseCharacter == null)
            {
                return;
            }

            BaseCharacter casteeCharacter = target as BaseCharacter;
            if (casteeCharacter == null)
            {
                return;
            }

            // The pulling entity is the puller of the caster's skill component, which need not be
            // the caster itself.
            BaseEntity puller = baseCharacter.cachedCharacterSkill.puller;

            if (caster.shouldSynchronize())
            {
                baseCharacter.cachedCharacterNetwork.reqSyncPullEffect(puller, casteeCharacter, effectStats.pullSpeed, effectStats.pullSpace);
            }
            else
            {
                casteeCharacter.beDragged(puller, effectStats.pullSpeed, effectStats.pullSpace);    
            }
        }

        private void applyAoeAggroEffect(EffectStats effectStats, BaseEntity caster)
        {
            // With no threat, or a skill that disallows AoE aggro, nothing happens.
            if (effectStats.aoeAggroThreat <= 0)
            {
                return;
            }
            
            if (caster.cachedSkill.canApplyAoeAggro == false)
            {
                return;
            }

            BaseCharacter baseCharacter = caster as BaseCharacter;
            if (baseCharacter == null)
            {
                return;
            }
            
            // Synchronizing casters only send the request; local aggro is applied only otherwise.
            if (caster.shouldSynchronize())
            {
                baseCharacter.cachedCharacterNetwork.reqSyncAoeAggroEffect(effectStats.aoeAggroThreat);
                return;
            }
            
            caster.cachedSkill.applyAoeAggro(effectStats.aoeAggroThreat);
        }
        
        private void applySummonEffect(EffectStats effectStats, BaseEntity caster, BaseEntity target)
        {
            BaseCharacter baseCharacter = caster as BaseCharacter;
            if (baseCharacter == null)
            {
                return;
            }
            
            // Entity summons run only for the controlling caster. Synchronizing casters send one
            // request per info, while others spawn each one a frame later through a coroutine
            // hosted by PlayManager. The target is passed as the summoner.
            if (effectStats.summonEntityInfos != null)
            {
                if (caster.shouldControl())
                {
                    PlayManager playManager = MonoSingleton<PlayManager>.instance;

                    for (int i = 0, count = effectStats.summonEntityInfos.Count; i < count; i++)
                    {
                        SummonEntityInfo entityInfo = effectStats.summonEntityInfos[i];
                        
                        if (caster.shouldSynchronize())
                        {
                            baseCharacter.cachedCharacterNetwork.reqSyncSummonEntity(target, entityInfo);
                            continue;
                        }
                        
                        playManager.StartCoroutine(doSummonEntityLater(entityInfo, target));
                    }
                }
            }

            // Drones are spawned on the target for every caller, with no control or
            // synchronization check.
            if (effectStats.summonDroneInfos != null)
            {
                for (int i = 0, count = effectStats.summonDroneInfos.Count; i < count; i++)
                {
                    SummonDroneInfo droneInfo = effectStats.summonDroneInfos[i];
                    target.spawnDrones(droneInfo);
                }    
            }
        }

        private IEnumerator doSummonEntityLater(SummonEntityInfo entityInfo, BaseEntity summoner)
        {
            // 소환한 캐릭터가 바로 죽을수도 있으니 한프레임 쉬어주고 진행!
            yield return null;
            
            // 한프레임만에 소환한 캐릭터가 없어졌을수도 있음! 체크해줌!
            if (summoner == null)
            {
                yield break;
            }
            
            if (summoner.isDead())
            {
                yield break;
            }
            
            // entitySummoned is called only when PlayManager actually returns a summoned entity.
            BaseEntity summonedEntity = MonoSingleton<PlayManager>.instance.summonEntity(entityInfo, summoner);
            if (summonedEntity != null)
            {
                summoner.entitySummoned(summonedEntity);
            }
        }

        private void applyReleaseDebuffEffect(BaseEntity caster, BaseEntity target)
        {
            BaseCharacter baseCharacter = caster as BaseCharacter;
            if (baseCharacter == null)
            {
                return;
            }
            
            // Synchronizing casters request the release over the network; others clear debuffs
            // directly on the target's buff controller.
            if (caster.shouldSynchronize())
            {
                baseCharacter.cachedCharacterNetwork.reqSyncReleaseDebuff(target);
            }
            else
            {
                target.cachedSkill.buffController.releaseDebuff();
            }
        }

        private void applyReleaseBuffEffect(BaseEntity caster, BaseEntity target)
        {
            BaseCharacter baseCharacter = caster as BaseCharacter;
            if (baseCharacter == null)
            {
                return;
            }
            
            // The same split as debuff release: a network request when synchronizing, otherwise
            // buffs are cleared locally.
            if (caster.shouldSynchronize())
            {
                baseCharacter.cachedCharacterNetwork.reqSyncReleaseBuff(target);
            }
            else
            {
                target.cachedSkill.buffController.releaseBuff();
            }
        }

        private EffectScript getEffect(string effectScriptCode, bool includeServerBuff)
        {
            EffectScript effect = null;
            
            // Unknown codes leave effect null, so callers receive null. Server-only scripts are
            // also hidden unless includeServerBuff is true.
            bool hasEffect = _scripts.TryGetValue(effectScriptCode, out effect);
            if (hasEffect)
            {
                if (effect.scriptTemplate.isServerOnly)
                {
                    if (includeServerBuff == false)
                    {
                        return null;    
                    }
                }
            }

            return effect;
        }
    }
}
