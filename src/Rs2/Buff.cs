/*
 * Runs one buff template on an owner entity for a caster, driving its life through coroutines.
 * start waits until the owner is active, plays the buff sound, then picks a once, keep or
 * damage-over-time routine from the template's apply type; passive buffs skip the delay and the
 * once routine. Each routine calls applyAll, which plays effects and hands the collected effect
 * scripts to the effect script manager. The manager's callback adds the resulting stats to the
 * owner and may compute reflected damage. unapply releases the sound and particle and removes
 * those stats; the keep and dot routines call it and then report buffStopped, and stop calls it
 * directly.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections;
using Rs2;
using System;
using DarkTonic.MasterAudio;

namespace Rs2 {
	[Serializable]
	public class Buff {
		// 屬性成員
		///////////////////////////
		public int buffGroupCode { get { return buffTemplate.buffGroupCode; } }
		/// <summary>
		/// Set once in the constructor; most properties read through it, so it must not be null.
		/// </summary>
		public BuffTemplate buffTemplate { get; private set; }
		public bool isActive { get { return buffTemplate.isActive; } }
		public bool isBuff { get { return !buffTemplate.isDebuff; } }
		public bool isBuffUnreleasable { get { return buffTemplate.isBuffUnreleasable; } }
		public bool isDebuff { get { return buffTemplate.isDebuff; } }
		public BaseEntity caster { get { return _caster; } }
		/// <summary>
		/// Copied from the template entry; processDot divides it by dot_tick to count ticks, and
		/// processKeep adds it to game time to get the end time.
		/// </summary>
		public float duration { get; private set; }
		public bool isNotOnce { get { return buffTemplate.effectApplyType != EffectApplyType.Value.Once; } }
		public bool hasIcon { get { return !string.IsNullOrEmpty(buffTemplate.entry.icon); } }
		public bool shouldDisplay { get { return isNotOnce && hasIcon; } }
		public int skillLevel { get { return _skillLevel; } }

		// 成員變數
		///////////////////////////
		private BaseEntity _owner;
		private BaseCharacter _ownerCharacter;
		private BaseEntity _caster;
		private BaseCharacter _casterCharacter;
		private int _skillLevel;
		/// <summary>
		/// Told buffStopped when a processing routine finishes; stop never calls it.
		/// </summary>
		private IBuffCallback _callback;
		/// <summary>
		/// Holds the stats most recently added to the owner; the object is reused and overwritten
		/// on each application, and unapply subtracts only its current contents.
		/// </summary>
		private EffectStats _effectStats;
		private EffectResult _effectResult;
		/// <summary>
		/// Reset before each apply and filled by calculateReflectDamage; it is sent to the target
		/// only when it ends up damaged.
		/// </summary>
		private EffectResult _reflectEffectResult;
		private List<BuffEffectScript> _effectScripts;
		/// <summary>
		/// Chance used by act for act types other than Always; starts at the template's rate for
		/// the skill level and grows with each overlapped passive template.
		/// </summary>
		private float _actRate;
		private Particle _actEffect;
		/// <summary>
		/// Handle to the routine running on the owner, so stop can end it there; the waiting
		/// doStart routine is not tracked here.
		/// </summary>
		private Coroutine _coroutineProcess;
		private ScrollSkillEffect _scrollSkillEffect;
		private PlaySoundResult _buffSoundResult;
		/// <summary>
		/// Set by apply and cleared by unapply, so stats are removed once per application; an
		/// unapply with nothing applied only releases sound and particle.
		/// </summary>
		private bool _isApplied;
		////////////////////////

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Buff(BaseEntity owner, BaseEntity caster, BuffTemplate buffTemplate, int skillLevel, IBuffCallback callback) {
			_owner = owner;
			_ownerCharacter = _owner as BaseCharacter;
			_caster = caster;
			_casterCharacter = _caster as BaseCharacter;
			this.buffTemplate = buffTemplate;
			_skillLevel = skillLevel;
			_callback = callback;
			duration = buffTemplate.entry.duration;
			_actRate = buffTemplate.getActRate(skillLevel);
			_effectScripts = new List<BuffEffectScript>();
			// The buff's own template is the first script; overlapPassiveBuff appends more, and
			// every apply runs all of them together.
			_effectScripts.Add(new BuffEffectScript(buffTemplate, skillLevel));
			_effectResult = new EffectResult();
			_reflectEffectResult = new EffectResult();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setScrollSkillEffect(ScrollSkillEffect scrollEffect) {
			_scrollSkillEffect = scrollEffect;
		}

		// 覆蓋被動buff的效果
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void overlapPassiveBuff(BuffTemplate aBuffTemplate, int skillLevel, BaseEntity caster) {
			// Rates add, so a base of 0.2 plus an overlapping 0.1 gives 0.3. stop runs before the
			// caster changes so the old stats come off, then start reapplies all scripts under the
			// new caster.
			_actRate += aBuffTemplate.getActRate(skillLevel);
			var buffEffectScript = new BuffEffectScript(aBuffTemplate, skillLevel);
			_effectScripts.Add(buffEffectScript);
			stop();
			_caster = caster;
			_casterCharacter = _caster as BaseCharacter;
			start();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void start() {
			// doStart runs on the PlayManager singleton, not the owner; only the routine it later
			// starts on the owner is stored in _coroutineProcess.
			MonoSingleton<PlayManager>.instance.StartCoroutine(doStart());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void stop(bool shouldUnapply = true) {
			if (_coroutineProcess != null) {
				_owner.StopCoroutine(_coroutineProcess);
				_coroutineProcess = null;
			}
			// The flag is inverted: passing shouldUnapply false releases only sound and particle
			// and leaves the stats on the owner.
			unapply(!shouldUnapply); // 解除效果
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void act(BuffActType.Value actType, BaseEntity actTarget, EffectResult effectResult = null, BuffTemplate actBuffTemplate = null) {
			// The event type must equal the template's act type. For Buff events, the triggering
			// template's label must be listed. Non-Always types roll against _actRate. The target
			// must be allowed by job or role, or be a boss the template permits. Hit types then
			// pass canApplyByHit.
			var buffActType = buffTemplate.buffActType;

			if (actType != buffActType) {
				return;
			}
			// actBuffTemplate is dereferenced here, so Buff events must supply it.
			if (actType == BuffActType.Value.Buff) {
				// 呼叫條件是Buff實作
				if (!buffTemplate.hasActBuff(actBuffTemplate.label)) {
					return;
				}
			}
			// 如果是Always，則不用睡
			if (buffActType != BuffActType.Value.Always) {
				if (!RandomUtil.isHit(_actRate)) {
					return;
				}
			}

			// Effects land either on the event's target or on the owner, as the template chooses.
			BaseEntity target = (buffTemplate.buffActTarget == BuffActTarget.Value.ActTarget) ? actTarget : _owner;
			if (target.isPlayer) {
				var player = target as Player;
				// A player passes if either its job type or its role type is allowed.
				if (!buffTemplate.canActTo(player.avatar.jobType) && !buffTemplate.canActTo(target.roleType)) {
					return;
				}
			} else if (!buffTemplate.canActTo(target.roleType)) {
				// A non-player whose role is not allowed still passes when it is a boss and the
				// template accepts bosses.
				if (!target.isBoss || !buffTemplate.canActToBoss()) {
					return;
				}
			}

			if (BuffActType.isHit(buffActType)) {
				// The hit check always inspects the event's target, even when the effects go to
				// the owner.
				if (!canApplyByHit(actTarget)) {
					return;
				}
			}
			applyAll(target, effectResult);
		}

		// 直接套用效果，不需要檢查是否能夠發動
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void forceAct(BaseEntity actTarget, EffectResult effectResult) {
			// Skips every check in act, including the chance roll.
			applyAll(actTarget, effectResult);
		}
		///////////////////////////

		[MethodImpl(MethodImplOptions.NoInlining)]
		public float getScrollSkillEffectDuration() {
			float ret = 0;
			// Only duration-type scroll effects count; a missing effect or another type yields 0.
			// For example, 3 scrolls at rate 0.5 give 1.5.
			if (_scrollSkillEffect?.effectType == ScrollSkillEffectType.duration) {
				ret += _scrollSkillEffect.usedScrollCount * _scrollSkillEffect.scrollEffectRate;
			}
			return ret;
		}

		// Coroutines
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator doStart() {
			while (true) {
				// A destroyed owner ends the wait without playing sound or starting a routine.
				if (_owner == null) {
					yield break;
				}
				if (_owner.isActiveAndEnabled) {
					break;
				}
				yield return null;
			}

			var cachedFx = _owner.cachedFx;
			_buffSoundResult = cachedFx.playBuffSound(buffTemplate);

			// Passive buffs ignore the entry delay; every passive type other than Dot goes to the
			// keep routine.
			if (buffTemplate.isPassive) {
				if (buffTemplate.effectApplyType == EffectApplyType.Value.Dot) {
					_coroutineProcess = _owner.StartCoroutine(processDot(0));
				} else {
					_coroutineProcess = _owner.StartCoroutine(processKeep(0));
				}
				yield break;
			}

			float DELAY = buffTemplate.entry.delay;
			// Apply types other than these three leave no routine running.
			switch (buffTemplate.effectApplyType) {
			case EffectApplyType.Value.Once: {
					_coroutineProcess = _owner.StartCoroutine(processOnce(DELAY));
					break;
				}
			case EffectApplyType.Value.Keep: {
					_coroutineProcess = _owner.StartCoroutine(processKeep(DELAY));
					break;
				}
			case EffectApplyType.Value.Dot: {
					_coroutineProcess = _owner.StartCoroutine(processDot(DELAY));
					break;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator processOnce(float delay) {
			if (delay > 0) {
				yield return new WaitForSeconds(delay);
			}
			// No unapply follows, so stats from a once buff stay on the owner unless stop is
			// called later.
			applyAll(_owner);
			_callback.buffStopped(this);
			_coroutineProcess = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator processDot(float delay = 0) {
			string messageDot = null;
			if (buffTemplate.isActive) {
				messageDot = buffTemplate.entry.message_dot;
			}

			if (delay > 0) {
				yield return new WaitForSeconds(delay);
			} else {
				// Waiting a frame keeps the first tick at least one frame after start.
				yield return null;
			}

			// Passive buffs, or those with a non-positive entry duration, tick until the caster
			// dies or stop is called.
			bool IS_FOREVER = buffTemplate.isPassive || buffTemplate.entry.duration <= 0;
			// Example: duration 10 with dot_tick 3 gives ceil(3.33) = 4 ticks, applied 0, 3, 6 and
			// 9 seconds in; the loop exits right after the fourth tick without waiting.
			int N = Mathf.CeilToInt(duration / buffTemplate.entry.dot_tick);

			if (IS_FOREVER || (N > 0)) {
				int i = 0;
				while (true) {
					if ((_caster == null) || _caster.isDead()) { // 施術者已死亡
						break;
					}

					applyAll(_owner, null, messageDot);

					if (!IS_FOREVER) {
						++i;
						if (i >= N) {
							break;
						}
					}

					bool isCasterDead = false;
					float dt = 0;
					// Waits one dot_tick of game time, summed from TimeManager.gameDeltaTime,
					// checking the caster every frame so its death ends the buff mid-wait.
					while (true) {
						// 通常："抽血"類型的buff
						if ((_caster == null) || _caster.isDead()) { // 施術者已死亡
							isCasterDead = true;
							break;
						}
						yield return null;
						dt += TimeManager.gameDeltaTime;
						if (dt >= buffTemplate.entry.dot_tick) {
							break;
						}
					}
					if (isCasterDead) {
						break;
					}
				}
			}

			// Removes only the stats from the last tick, as held in _effectStats.
			unapply();
			_callback.buffStopped(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator processKeep(float delay = 0) {
			if (delay > 0) {
				yield return new WaitForSeconds(delay);
			} else {
				yield return null;
			}

			if (buffTemplate.isActive) {
				string messageAct = buffTemplate.entry.message_act;
				if (!string.IsNullOrEmpty(messageAct) && (_ownerCharacter != null)) {
					_ownerCharacter.headMessage.addLocalizedText(messageAct);
				}
			}

			// Keep buffs apply immediately only for the Always act type; other act types rely on
			// act calls.
			if (buffTemplate.buffActType == BuffActType.Value.Always) {
				applyAll(_owner);
			}

			yield return null;

			// This uses && where processDot uses ||. A non-passive keep buff with duration 0 has
			// endTime equal to now, so the loop does not run and it unapplies at once.
			bool IS_FOREVER = buffTemplate.isPassive && buffTemplate.entry.duration <= 0;
			float endTime = TimeManager.gameTime + duration;
			while (IS_FOREVER || (TimeManager.gameTime < endTime)) {
				// 通常："抽血"類型的buff
				if ((_caster == null) || _caster.isDead()) { // 施術者已死亡
					break;
				}
				yield return null;
			}

			unapply();
			_callback.buffStopped(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator doApplyBuffsLater(BuffTemplate buffTemplate, BaseEntity target) {
			// Non-character targets get no follow-up buffs.
			if (!target.isCharacter) {
				yield break;
			}
			var buffs = buffTemplate.buffs;
			var elementTypes = buffTemplate.effectScriptElementTypes;
			var buffController = _owner.cachedSkill.buffController;
			int count = buffs.Count;
			// Each follow-up buff waits one frame and stops if the target is gone or dead;
			// elementTypes is indexed alongside buffs, so both lists must be at least as long.
			for (int i = 0; i < count; ++i) {
				yield return null;
				if ((target == null) || target.isDead()) {
					yield break;
				}
				var btmpl = buffs[i];
				var element = elementTypes[i];
				// The owner, not the caster, is passed as the source of follow-up buffs.
				buffController.applyBuffTo(_owner, target, btmpl, element, _skillLevel);
			}
		}

		// Apply effect
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void applyAll(BaseEntity target, EffectResult actEffectResult = null, string messageDot = null) {
			if (target == null) {
				return;
			}
			// Each call overwrites the stored particle handle, so unapply releases only the latest
			// one.
			_actEffect = _owner.cachedFx.playBuffActEffect(buffTemplate);
			target.cachedFx.playBuffApplyEffect(buffTemplate);
			apply(target, _effectScripts, actEffectResult, messageDot);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void apply(BaseEntity target, List<BuffEffectScript> buffEffectScripts, EffectResult actEffectResult = null, string messageDot = null) {
			if ((_caster == null) || (target == null)) {
				return;
			}
			_isApplied = true;

			_reflectEffectResult.reset();
			// The callback runs with the computed stats; it fills _reflectEffectResult and adds
			// stats to the owner.
			Singleton<EffectScriptManager>.instance.applyBuffEffects(_caster, target, buffEffectScripts, _effectResult, (cbEffectStats)=> {
				applyBuffEffectsCallback(cbEffectStats, target, actEffectResult);
			});

			// Only the controlling side sends results: a synchronizing caster requests them over
			// its network component, otherwise the target applies them locally.
			if (_caster.shouldControl()) {
				if (_effectResult.isDirty) {
					if (_caster.shouldSynchronize()) {
						_casterCharacter.cachedCharacterNetwork.reqSyncBuffEffectResult(_effectResult, target, messageDot);
					} else {
						target.applyEffectResult(_caster, _effectResult, null, null, messageDot);
					}
				}
				if (_reflectEffectResult.isDamaged()) {
					if (_caster.shouldSynchronize()) {
						_casterCharacter.cachedCharacterNetwork.reqSyncBuffEffectResult(_reflectEffectResult, target, "txt_effect_reflect_damage_1");
					} else {
						target.applyEffectResult(_caster, _reflectEffectResult, null, null, "txt_effect_reflect_damage_1");
					}
				}
				// 套用buff
				_owner.StartCoroutine(doApplyBuffsLater(buffTemplate, target));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void unapply(bool relelaseEffectOnly = false) {
			if (_owner != null) {
				// The buff sound fades out over 0.3 seconds.
				_owner.cachedFx.stopSound(_buffSoundResult, 0.3f);
			}
			_buffSoundResult = null;

			if ((_actEffect != null) && !_actEffect.isReleased()) {
				_actEffect.release();
			}

			if (relelaseEffectOnly) {
				return;
			}
			if (!_isApplied) {
				return;
			}
			_isApplied = false;

			if (_ownerCharacter == null) {
				return;
			}

			if (_effectStats != null) {
				// HP is truncated to int before and after. For example, 120.7 falling to 100.2
				// shows a change of 100 - 120 = -20.
				int oldHp = (int)_ownerCharacter.avatarStats.currentHp;
				_ownerCharacter.avatarStats.unapplyStatsByBuff(_effectStats);
				int changedHp = (int)_ownerCharacter.avatarStats.currentHp - oldHp;
				// Unlike applyBuffEffectsCallback, this shows the change for passive buffs too,
				// but never for a dead owner.
				if ((changedHp != 0) && !_ownerCharacter.isDead()) {
					// 顯示改變的hp
					_ownerCharacter.headMessage.hpChanged(changedHp, false);
				}
				statsChanged();
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void applyBuffEffectsCallback(EffectStats effectStats, BaseEntity target, EffectResult actEffectResult) {
			if (_owner == null) {
				return;
			}
			// Reflect damage is computed before the canUpdateStats check, so it can still be sent
			// when stats are not updated.
			if (effectStats.canReflectDamage) {
				calculateReflectDamage(actEffectResult, effectStats);
			}
			if (!_ownerCharacter.canUpdateStats()) {
				return;
			}
			if (_effectStats == null) {
				_effectStats = new EffectStats();
			}
			// The reused object is overwritten with the new stats before they are added.
			_effectStats.copyFrom(effectStats);

			// 更新HP改變的訊息
			int oldHp = (int)_ownerCharacter.avatarStats.currentHp;
			_ownerCharacter.avatarStats.applyStatsByBuff(_effectStats);
			int changedHp = (int)_ownerCharacter.avatarStats.currentHp - oldHp;
			if ((changedHp != 0) && buffTemplate.isActive) {
				// 顯示改變的hp
				_ownerCharacter.headMessage.hpChanged(changedHp, false);
			}
			statsChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void calculateReflectDamage(EffectResult actEffectResult, EffectStats effectStats) {
			if ((actEffectResult == null) || !actEffectResult.isDamaged()) {
				return;
			}
			// For example, 200 physical damage at rate 0.25 reflects 50, converted with
			// Stats.toInteger.
			_reflectEffectResult.physicalDamage = Stats.toInteger(actEffectResult.physicalDamage * effectStats.damageReflectRate);
			_reflectEffectResult.magicDamage = Stats.toInteger(actEffectResult.magicDamage * effectStats.damageReflectRate);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void statsChanged() {
			// The HUD is refreshed only for players, and only when a HudController exists.
			if (_ownerCharacter.isPlayer && MonoSingleton<HudController>.hasInstance()) {
				MonoSingleton<HudController>.instance.statsChanged(_ownerCharacter as Player);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool canApplyByHit(BaseEntity actTarget) {
			var buffActSkillGroupCodes = buffTemplate.actSkillGroupCodes;
			var buffActBuffGroupCodes = buffTemplate.actBuffGroupCodes;
			// 檢查是否對方有buff
			if (buffActBuffGroupCodes != null) {
				// When buff groups are listed, the event's target must be applying one of them, as
				// its buff controller reports.
				if (!actTarget.cachedSkill.buffController.isApplyingBuff(buffActBuffGroupCodes)) {
					return false;
				}
			}
			// 檢查是否是施放的技能
			if (buffActSkillGroupCodes == null) {
				return true;
			}
			bool canApply = false;
			int i = 0, N = buffActSkillGroupCodes.Count;
			while (i < N) {
				var code = buffActSkillGroupCodes[i];
				if (_owner.cachedSkill.isCastingActiveSkill(code)) {
					canApply = true;
					break;
				}
				++i;
			}
			return canApply;
		}
	}
}
