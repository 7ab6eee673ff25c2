/*
 * Holds the numbers for one combat effect: healing and CP rates, flat damage, chances and
 * strengths for knockback, knockdown, pause and silence, summon lists, flat and rate stat bonuses,
 * and flags for what the effect changes. An instance is meant to be reused: either init overload
 * calls reset and then records where the effect came from, and copyFrom copies another instance's
 * values into this one. The stat getters read from avatarStats. With isByBuff they return its
 * stored value directly; otherwise they pass this effect's extraStats bonuses into its calc
 * methods. The roll methods hand those rates, or the effect's own chances, to RandomUtil.isHit.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Rs2
{
	/// <summary>
	/// Subclasses add fields for their own mode and override copyFrom and reset, calling the base
	/// versions.
	/// </summary>
	public class EffectStats
	{
		// 체력 회복 배율
		public float hpRate;
		// Cp 사용 배율
		public float cpUseRate;
		// Cp 획득 배율
		public float cpGetRate;
		public float healRate;
		// 대상에게 회복 배율
		public float healRateToTarget;
		// 쿨감 시간 배율
		public float cooldownTimeRate;
		// 변신 시간 증가 초
		public float addedTransformingTime;
		// 피해 반사
		public float damageReflectRate;
		// 받는 물리 피해 감소
		public float physicalDamageDownRate;
		// 받는 기술 피해 감소
		public float magicDamageDownRate;

		// 회복량
		public int hp;

		// Cp 량
		public int cp;

		// 밀퇴 확률
		public float knockbackRate;

		// 넘어짐 확률
		public float knockdownRate;

		// 경직 확률
		public float pauseRate;

		// 침묵
		public float noSkillRate;

		// 밀퇴 힘
		public float knockbackForce;

		// 넘어짐 리쿼버리 속도
		public float knockdownSpeed;
		// 넘어짐 높이
		public float knockdownHeight;
		// 경직 시간
		public float pauseDuration;
		// 경직 타입
		public PauseType pauseType;
		// 침묵 시간
		public float noSkillDuration;
		// 물리 피해량
		// 능력치로 뺄 수 없는 수치이다.
		public int physicalDamage;
		// 물리 치명 피해량
		// 능력치로 뺄 수 없는 수치이다.
		public int physicalCriticalDamage;

		// 기술 피해량
		// 능력치로 뺄 수 없는 수치이다.
		public int magicDamage;
		// 기술 피해 치명타
		// 능력치로 뺄 수 없는 수치이다.
		public int magicCriticalDamage;

		// 접근 방식에 따른 이펙트 적용
		public ElementType elementType;

		// 끌어 당겨지는 속도
		public float pullSpeed;
		// 끌어 당겨진 후 거리
		public float pullSpace;

		// 범위 스킬시 추가 어그로 수치
		public int aoeAggroThreat;

		// 자신
		public List<SummonEntityInfo> summonEntityInfos;
		/// <summary>
		/// Like summonEntityInfos, this list is never created here: reset clears it only when it is
		/// non-null, and copyFrom makes both instances share one list.
		/// </summary>
		public List<SummonDroneInfo> summonDroneInfos;

		// 능력치 - 고정
		public ExtraStats extraStats = new ExtraStats();

		// 능력치 - 비율
		// 응용이 필요하지 않으므로 비율만 적용한다.
		public Abilities abilitiesByRate = new Abilities();
		/// <summary>
		/// Assigned by init(AvatarStats, bool) and left untouched by reset; every stat getter
		/// dereferences it, so it must be set before they are called.
		/// </summary>
		public AvatarStats avatarStats;

		/// <summary>
		/// Both this and shouldApplySuperArmor count toward shouldApplyStats.
		/// </summary>
		public bool shouldApplyInvincible;
		public bool shouldApplySuperArmor;
		/// <summary>
		/// Unlike the apply flags above, the two release flags do not count toward
		/// shouldApplyStats.
		/// </summary>
		public bool shouldReleaseDebuff;
		public bool shouldReleaseBuff;

		// 지정된 라운드로 바로 신활성시키기. (0이면 비활성)
		public ReviveType reviveType;

		// reviveType 에 의해 부활 후 나의 체력 비율.
		public float reviveHpRate;

		/// <summary>
		/// These four flags are ORed by shouldApplyStats, and copyFrom copies each of them.
		/// </summary>
		public bool isExtraStatsChanged;
		public bool isAbilityChanged;
		public bool isAbilityRateChanged;
		public bool isDamageDownChanged;

		/// <summary>
		/// Only a strictly positive reflect rate enables reflection; zero or a negative value means
		/// none.
		/// </summary>
		public bool canReflectDamage
		{
			[MethodImpl (MethodImplOptions.NoInlining)] get { return damageReflectRate > 0f; }
		}

		public bool shouldApplyStats
		{
			[MethodImpl (MethodImplOptions.NoInlining)]
			get
			{
				// Any one of these six flags is enough, e.g. only isDamageDownChanged set still
				// gives true.
				return isAbilityRateChanged
				|| isExtraStatsChanged
				|| isAbilityChanged
				|| shouldApplyInvincible
				|| shouldApplySuperArmor
				|| isDamageDownChanged;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void init(bool isByItem)
		{
			// reset runs first so values from an earlier use are cleared; it also sets isByBuff to
			// false, so an item-based effect takes the calc path in every getter.
			reset();

			// Must come after reset, which would otherwise overwrite it with false.
			this.isByItem = isByItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void init(AvatarStats stats, bool isByBuff = false)
		{
			// reset also clears isByItem, so after this overload isByItem is false.
			reset();

			this.isByBuff = isByBuff;
			avatarStats = stats;
		}

		/// <summary>
		/// Plain fields are assigned one by one. abilitiesByRate and extraStats copy into this
		/// instance's own objects, because the field references themselves are never reassigned.
		/// The summon lists are shared by reference. isByItem, isByBuff and avatarStats are not
		/// copied, so the getters keep this instance's own binding.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void copyFrom (EffectStats other)
		{
			hp = other.hp;
			knockbackRate = other.knockbackRate;
			cooldownTimeRate = other.cooldownTimeRate;
			physicalDamageDownRate = other.physicalDamageDownRate;

			isAbilityChanged = other.isAbilityChanged;
			knockbackForce = other.knockbackForce;

			magicDamageDownRate = other.magicDamageDownRate;

			knockdownRate = other.knockdownRate;

			abilitiesByRate.copyFromAbilities(other.abilitiesByRate);

			healRateToTarget = other.healRateToTarget;
			shouldApplySuperArmor = other.shouldApplySuperArmor;
			cp = other.cp;
			shouldReleaseBuff = other.shouldReleaseBuff;
			pauseDuration = other.pauseDuration;
			isAbilityRateChanged = other.isAbilityRateChanged;
			isDamageDownChanged = other.isDamageDownChanged;
			healRate = other.healRate;
			magicCriticalDamage = other.magicCriticalDamage;
			cpUseRate = other.cpUseRate;
			damageReflectRate = other.damageReflectRate;
			extraStats.copyFromExtraStats(other.extraStats);
			knockdownHeight = other.knockdownHeight;
			summonEntityInfos = other.summonEntityInfos;
			shouldReleaseDebuff = other.shouldReleaseDebuff;
			knockdownSpeed = other.knockdownSpeed;
			cpGetRate = other.cpGetRate;
			pauseRate = other.pauseRate;
			noSkillDuration = other.noSkillDuration;

			shouldApplyInvincible = other.shouldApplyInvincible;
			reviveHpRate = other.reviveHpRate;
			healRate = other.healRate;
			aoeAggroThreat = other.aoeAggroThreat;
			physicalDamage = other.physicalDamage;
			hpRate = other.hpRate;
			isExtraStatsChanged = other.isExtraStatsChanged;
			physicalCriticalDamage = other.physicalCriticalDamage;
			magicDamage = other.magicDamage;
			summonDroneInfos = other.summonDroneInfos;
			pauseType = other.pauseType;
			noSkillRate = other.noSkillRate;
			magicDamageDownRate = other.magicDamageDownRate;

			knockbackRate = other.knockbackRate;
			pullSpeed = other.pullSpeed;
			pullSpace = other.pullSpace;
			reviveType = other.reviveType;
		}

		/// <summary>
		/// Subclass overrides clear their own fields and then call this.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void reset()
		{
			isByItem = false;
			isByBuff = false;

			hp = 0;
			cooldownTimeRate = 0f;
			cp = 0;
			healRate = 0f;
			hpRate = 0f;
			cpUseRate = 0f;
			cpGetRate = 0f;
			healRateToTarget = 0f;
			physicalDamageDownRate = 0f;
			magicDamageDownRate = 0f;
			shouldApplyInvincible = false;
			shouldApplySuperArmor = false;

			knockbackRate = 0f;
			knockdownRate = 0f;
			pauseRate = 0f;
			noSkillRate = 0f;

			knockbackForce = 0f;
			knockdownSpeed = 0f;
			knockdownHeight = 0f;
			pauseDuration = 0f;
			noSkillDuration = 0f;
			physicalDamage = 0;
			magicDamage = 0;
			physicalCriticalDamage = 0;
			magicCriticalDamage = 0;
			isAbilityChanged = false;
			isAbilityRateChanged = false;
			isExtraStatsChanged = false;
			shouldReleaseBuff = false;
			shouldReleaseDebuff = false;

			pullSpeed = 0f;
			pullSpace = 0f;

			aoeAggroThreat = 0;

			// Clear empties the list object itself, so any other instance that shares it through
			// copyFrom sees the list become empty too.
			if (summonEntityInfos != null)
				summonEntityInfos.Clear();
			if (summonDroneInfos != null)
				summonDroneInfos.Clear();

			knockbackRate = 0f;
			damageReflectRate = 0f;

			pauseType = PauseType.None;
			reviveType = ReviveType.None;
			reviveHpRate = 0f;

			// Nested objects are reset in place rather than replaced, so outside references to
			// them stay valid.
			abilitiesByRate.reset();
			extraStats.reset();
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool hasDamage()
		{
			// Only the flat amounts are checked. For example, physicalDamage 0 and magicDamage 5
			// gives true. The critical damage fields are not consulted.
			return this.physicalDamage > 0 || this.hasMagicDamage();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool hasMagicDamage()
		{
			return this.magicDamage > 0;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public int getDefence()
		{
			// On the buff path the stored defense is cast to int. Otherwise calcDefense adds this
			// effect's flat and rate defense bonuses.
			return isByBuff ? (int)avatarStats.defense : avatarStats.calcDefense (extraStats.defense, extraStats.defenseRate);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getCriticalRate()
		{
			// Each rate getter below follows the same two-way pattern as getDefence, passing false
			// as the second calc argument.
			return isByBuff ? (float)avatarStats.criticalRate : avatarStats.calcCriticalRate (extraStats.criticalRate, false);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getBlowRate()
		{
			return isByBuff ? (float)avatarStats.blowRate : avatarStats.calcBlowRate (extraStats.blowRate, false);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getBlockRate()
		{
			return isByBuff ? (float)avatarStats.blockRate : avatarStats.calcBlockRate (extraStats.blockRate, false);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getBlockAbsorbRate()
		{
			return isByBuff ? (float)avatarStats.blockAbsorbRate : avatarStats.calcBlockAbsorbRate (extraStats.blockAbsorbRate, false);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getDodgeRate()
		{
			return isByBuff ? (float)avatarStats.dodgeRate : avatarStats.calcDodgeRate (extraStats.dodgeRate, false);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getCriticalResistRate()
		{
			return isByBuff ? (float)avatarStats.criticalResistRate : avatarStats.calcCriticalResistRate (extraStats.criticalResistRate, false);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getMezResistRate()
		{
			return isByBuff ? (float)avatarStats.mezResistRate : avatarStats.calcMezResistRate (extraStats.mezResistRate, false);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getKnockbackResistRate()
		{
			// Unlike the getters above, this one ignores isByBuff and extraStats and always
			// returns the stored resist.
			return (float)avatarStats.knockbackResistRate;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		public float getKnockdownResistRate()
		{
			return (float)avatarStats.knockdownResistRate;
		}

		// 치명타 여부를 확인한다.
		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool isCritical(EffectStats casteeStats)
		{
			var mine = getCriticalRate ();
			var others = casteeStats.getCriticalResistRate();

			// The target's resist is subtracted from the caster's rate before the roll. For
			// example, rate 30 against resist 10 rolls against 20.
			return RandomUtil.isHit(mine - others);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isBlow(EffectStats casteeStats)
		{
			var content = getBlowRate();
			return RandomUtil.isHit(content);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isDodge()
		{
			// No opposing resist is subtracted here, unlike isCritical.
			var content = getDodgeRate();
			return RandomUtil.isHit(content);
		}

		// 밀어냄 확률
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool shouldKnockback()
		{
			// The positive check short-circuits, so a zero or negative chance never calls
			// RandomUtil.isHit. For example, knockbackRate 0 always returns false without a roll.
			// The three checks below work the same way.
			return knockbackRate > 0f && RandomUtil.isHit (knockbackRate);
		}

		// 넘어짐 확률
		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool shouldKnockdown()
		{
			return knockdownRate > 0f && RandomUtil.isHit (knockdownRate);
		}

		// 경직 확률
		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool shouldPause()
		{
			return pauseRate > 0f && RandomUtil.isHit (pauseRate);
		}

		// 침묵 확률
		[MethodImpl (MethodImplOptions.NoInlining)]
		public bool shouldDisableSkill()
		{
			return noSkillRate > 0f && RandomUtil.isHit (noSkillRate);
		}

		/// <summary>
		/// Changed only by init and reset, so after either init overload at most one of the two is
		/// true.
		/// </summary>
		public bool isByItem { get; private set; }
		public bool isByBuff { get; private set; }
	}
}
