/*
 * Turns an effect template into its runtime script: the template's effect type picks one concrete
 * EffectScript subclass, a new instance of it is built with no arguments, and the template is then
 * attached to it. Each call yields a fresh, unshared instance, so two effects built from one
 * template keep separate script state. Effect types with no case in the switch come back as null
 * rather than raising an error, so callers must check the result before using it.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2.Detail
{
	internal static class EffectScriptFactory
	{
		/// <summary>
		/// The argument is typed as object but is cast to EffectScriptTemplate twice, once to read
		/// the effect type and once to store it. A template of any other type throws
		/// InvalidCastException. A null template throws NullReferenceException when its effect type
		/// is read, because casting null yields null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static EffectScript create(object template)
		{
			// Starts as null so that an effect type matching no case leaves it unchanged, and the
			// null check after the switch catches it.
			EffectScript effectScript = null;
			EffectType.Value value = ((EffectScriptTemplate)template).effectType;
			// Each case maps exactly one enum value to one script class, so the order of the cases
			// has no effect. A new effect type needs its own case here, or its templates quietly
			// produce no script.
			switch (value)
			{
			// The stat cases come in pairs: a By_N value and a By_Percent value for each stat, and
			// each value has its own class.
			case EffectType.Value.Stats_Str_UpDown_By_N:
				effectScript = new StatsStrUpDownByNScript();
				break;
			case EffectType.Value.Stats_Str_UpDown_By_Percent:
				effectScript = new StatsStrUpDownByPercentScript();
				break;
			case EffectType.Value.Stats_Con_UpDown_By_N:
				effectScript = new StatsConUpDownByNScript();
				break;
			case EffectType.Value.Stats_Con_UpDown_By_Percent:
				effectScript = new StatsConUpDownByPercentScript();
				break;
			case EffectType.Value.Stats_Int_UpDown_By_N:
				effectScript = new StatsIntUpdownByNScript();
				break;
			case EffectType.Value.Stats_Int_UpDown_By_Percent:
				effectScript = new StatsIntUpDownByPercentScript();
				break;
			case EffectType.Value.Stats_Wis_UpDown_By_N:
				effectScript = new StatsWisUpDownByNScript();
				break;
			case EffectType.Value.Stats_Wis_UpDown_By_Percent:
				effectScript = new StatsWisUpDownByPercentScript();
				break;
			case EffectType.Value.Stats_Dex_UpDown_By_N:
				effectScript = new StatsDexUpDownByNScript();
				break;
			case EffectType.Value.Stats_Dex_UpDown_By_Percent:
				effectScript = new StatsDexUpDownByPercentScript();
				break;
			case EffectType.Value.Stats_Luc_UpDown_By_N:
				effectScript = new StatsLucUpDownByNScript();
				break;
			case EffectType.Value.Stats_Luc_UpDown_By_Percent:
				effectScript = new StatsLucUpDownByPercentScript();
				break;
			case EffectType.Value.Stats_Cha_UpDown_By_N:
				effectScript = new StatsChaUpDownByNScript();
				break;
			case EffectType.Value.Stats_Cha_UpDown_By_Percent:
				effectScript = new StatsChaUpDownByPercentScript();
				break;
			case EffectType.Value.Stats_All_UpDown_By_N:
				effectScript = new StatsAllUpDownByNScript();
				break;
			case EffectType.Value.Stats_All_UpDown_By_Percent:
				effectScript = new StatsAllUpDownByPercentScript();
				break;
			case EffectType.Value.Def_UpDown_By_N:
				effectScript = new DefUpDownByNScript();
				break;
			case EffectType.Value.Def_UpDown_By_Percent:
				effectScript = new DefUpDownByPercentScript();
				break;
			case EffectType.Value.Dodge_UpDown_By_Percent:
				effectScript = new DodgeUpDownByPercentScript();
				break;
			case EffectType.Value.Map_UpDown_By_N:
				effectScript = new MapUpDownByNScript();
				break;
			case EffectType.Value.Map_UpDown_By_Percent:
				effectScript = new MapUpDownByPercentScript();
				break;
			case EffectType.Value.CriticalResist_UpDown_By_Percent:
				effectScript = new CriticalResistUpDownByPercentScript();
				break;
			case EffectType.Value.Block_UpDown_By_Percent:
				effectScript = new BlockUpDownByPercentScript();
				break;
			case EffectType.Value.Block_Absorb_UpDown_By_Percent:
				effectScript = new BlockAbsorbUpDownByPercentScript();
				break;
			case EffectType.Value.Pap_UpDown_By_N:
				effectScript = new PapUpDownByNScript();
				break;
			case EffectType.Value.Pap_UpDown_By_Percent:
				effectScript = new PapUpDownByPercentScript();
				break;
			case EffectType.Value.MezResist_UpDown_By_Percent:
				effectScript = new MezResistUpDownByPercentScript();
				break;
			// Physical and magic damage each have separate plain, percent, extra and down cases,
			// each with its own class.
			case EffectType.Value.PhysicalDamage_By_N:
				effectScript = new PhysicalDamageByNScript();
				break;
			case EffectType.Value.PhysicalDamage_By_Percent:
				effectScript = new PhysicalDamageByPercentScript();
				break;
			case EffectType.Value.ExtraPhysicalDamage_By_Percent:
				effectScript = new ExtraPhysicalDamageByPercentScript();
				break;
			case EffectType.Value.PhysicalDamageDown_By_Percent:
				effectScript = new PhysicalDamageDownByPercentScript();
				break;
			case EffectType.Value.MagicDamage_By_N:
				effectScript = new MagicDamageByNScript();
				break;
			case EffectType.Value.MagicDamage_By_Percent:
				effectScript = new MagicDamageByPercentScript();
				break;
			case EffectType.Value.ExtraMagicDamage_By_Percent:
				effectScript = new ExtraMagicDamageByPercentScript();
				break;
			case EffectType.Value.MagicDamageDown_By_Percent:
				effectScript = new MagicDamageDownByPercentScript();
				break;
			case EffectType.Value.BonusMagicDamage:
				effectScript = new BonusMagicDamageScript();
				break;
			case EffectType.Value.ReflectDamage_By_Percent:
				effectScript = new ReflectDamageByPercentScript();
				break;
			case EffectType.Value.Expedition_Reward_Artifact_Percent:
				effectScript = new ExpeditionRewardArtifactPercentScript();
				break;
			// Here the class name does not follow the enum value: ServerOnly builds an
			// ExpeditionTimeScript, so searching for a class named after ServerOnly finds nothing.
			case EffectType.Value.ServerOnly:
				effectScript = new ExpeditionTimeScript();
				break;
			case EffectType.Value.Expedition_Reward_Masterpiece_Percent:
				effectScript = new ExpeditionRewardMasterPiecePercentScript();
				break;
			case EffectType.Value.Expedition_Exp_Percent:
				effectScript = new ExpeditionExpPercentScript();
				break;
			case EffectType.Value.Expedition_Success_Percent:
				effectScript = new ExpeditionSuccessPercentScript();
				break;
			case EffectType.Value.Expedition_Gold_Percent:
				effectScript = new ExpeditionGoldPercentScript();
				break;
			case EffectType.Value.Expedition_Event_Percent:
				effectScript = new ExpeditionEventPercentScript();
				break;
			case EffectType.Value.Expedition_Reward_Legend_Percent:
				effectScript = new ExpeditionRewardLegendPercentScript();
				break;
			case EffectType.Value.Hp_Rate_UpDown_By_Percent:
				effectScript = new HpRateUpDownByPercentScript();
				break;
			case EffectType.Value.TransformingTime_Up_By_N:
				effectScript = new TransformingTimeUpByNScript();
				break;
			case EffectType.Value.Cp_Get_UpDown_By_Percent:
				effectScript = new CpGetUpDownByPercentScript();
				break;
			case EffectType.Value.Heal_Rate_To_Target_UpDown_By_Percent:
				effectScript = new HealRateToTargetUpDownByPercentScript();
				break;
			case EffectType.Value.CooldownTime_UpDown_By_Percent:
				effectScript = new CooldownTimeUpDownByPercentScript();
				break;
			case EffectType.Value.Cp_Use_UpDown_By_Percent:
				effectScript = new CpUseUpDownByPercentScript();
				break;
			case EffectType.Value.Heal_Rate_UpDown_By_Percent:
				effectScript = new HealRateUpDownByPercentScript();
				break;
			case EffectType.Value.Stage_Exp_Percent:
				effectScript = new StageExpPercentScript();
				break;
			case EffectType.Value.Stage_Gold_Percent:
				effectScript = new StageGoldPercentScript();
				break;
			case EffectType.Value.Stage_Reward_Masterpiece_Percent:
				effectScript = new StageRewardMasterPiecePercentScript();
				break;
			case EffectType.Value.Stage_Reward_Artifact_Percent:
				effectScript = new StageRewardArtifactPercentScript();
				break;
			case EffectType.Value.Stage_Reward_Legend_Percent:
				effectScript = new StageRewardLegendPercentScript();
				break;
			case EffectType.Value.Max_Cp_UpDown_By_N:
				effectScript = new MaxCpUpDownByNScript();
				break;
			case EffectType.Value.Max_Cp_UpDown_By_Percent:
				effectScript = new MaxCpUpDownByPercentScript();
				break;
			case EffectType.Value.Max_Hp_UpDown_By_N:
				effectScript = new MaxHpUpDownByNScript();
				break;
			case EffectType.Value.Max_Hp_UpDown_By_Percent:
				effectScript = new MaxHpUpDownByPercentScript();
				break;
			case EffectType.Value.Knockdown:
				effectScript = new KnockdownScript();
				break;
			case EffectType.Value.Knockback:
				effectScript = new KnockbackScript();
				break;
			case EffectType.Value.Pause:
				effectScript = new PauseScript();
				break;
			case EffectType.Value.NoSkill:
				effectScript = new NoSkillScript();
				break;
			case EffectType.Value.Hp_UpDown_By_N:
				effectScript = new HpUpDownByNScript();
				break;
			case EffectType.Value.Hp_UpDown_By_Percent:
				effectScript = new HpUpDownByPercentScript();
				break;
			case EffectType.Value.Cp_UpDown_By_Percent:
				effectScript = new CpUpDownByPercentScript();
				break;
			case EffectType.Value.CriticalRateUpDown_By_Percent:
				effectScript = new CriticalRateUpDownByPercentScript();
				break;
			case EffectType.Value.BlowRateUpDown_By_Percent:
				effectScript = new BlowRateUpDownByPercentScript();
				break;
			case EffectType.Value.Invincible:
				effectScript = new InvincibleScript();
				break;
			case EffectType.Value.SuperArmor:
				effectScript = new SuperArmorScript();
				break;
			case EffectType.Value.ReleaseDebuff:
				effectScript = new ReleaseDebuffScript();
				break;
			case EffectType.Value.ReleaseBuff:
				effectScript = new ReleaseBuffScript();
				break;
			case EffectType.Value.PullEntity:
				effectScript = new PullEntityScript();
				break;
			case EffectType.Value.AOEAggro:
				effectScript = new AOEAggroScript();
				break;
			// SummonEntity and SummonDrone are separate cases with separate classes, although
			// SummonEntityInfo tells drones apart by the code type of its entity code.
			case EffectType.Value.SummonEntity:
				effectScript = new SummonEntityScript();
				break;
			case EffectType.Value.SummonDrone:
				effectScript = new SummonDroneScript();
				break;
			case EffectType.Value.Heal_By_Percent:
				effectScript = new HealByPercentScript();
				break;
			// Revive builds ReviveAlliesScript, another class whose name differs from its enum
			// value.
			case EffectType.Value.Revive:
				effectScript = new ReviveAlliesScript();
				break;
			case EffectType.Value.Raid_Exp_Percent:
				effectScript = new RaidExpPercentScript();
				break;
			case EffectType.Value.Raid_Reward_Legend_Percent:
				effectScript = new RaidRewardLegendPercentScript();
				break;
			case EffectType.Value.Exp_up:
				effectScript = new ExpUpScript();
				break;
			}
			// Returning before the assignment means unsupported types never reach the second cast,
			// and no template is attached to anything.
			if (effectScript == null)
			{
				return null;
			}
			// The template is attached only after construction, so script constructors cannot read
			// it; any work a script does with its template has to wait until this assignment.
			effectScript.scriptTemplate = (EffectScriptTemplate)template;
			return effectScript;
		}
	}
}
