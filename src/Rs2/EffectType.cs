/*
 * Declares numeric effect codes and a few checks that classify them. Codes are grouped into
 * numeric bands, so the helpers classify an effect with plain comparisons: expedition effects by
 * an inclusive band, and server-only effects by a single lower bound.
 */
namespace Rs2 {
	public class EffectType {
		/// <summary>
		/// The codes fall into bands: 11–23 are damage, 41–43 are rates, 101–121 are HP and CP,
		/// 201–211 are attack and defense, 501–557 are stats and rate modifiers, 1001–1012 are
		/// control states, 2001–2502 are release, revive, pull and summon, and 3001 and up are
		/// expedition, stage, raid, shop and experience bonuses.
		/// </summary>
		public enum Value : int {
			Invalid = 0,

			PhysicalDamage_By_Percent = 11,
			PhysicalDamage_By_N = 12,
			MagicDamage_By_Percent = 13,
			MagicDamage_By_N = 14,
			ExtraPhysicalDamage_By_Percent = 15,
			ExtraMagicDamage_By_Percent = 16,
			BonusMagicDamage = 17,
			ReflectDamage_By_Percent = 21,
			PhysicalDamageDown_By_Percent = 22,
			MagicDamageDown_By_Percent = 23,
			CriticalRateUpDown_By_Percent = 41,
			BlowRateUpDown_By_Percent = 43,
			Hp_UpDown_By_Percent = 101,
			Hp_UpDown_By_N = 102,
			Cp_UpDown_By_Percent = 103,
			Max_Hp_UpDown_By_Percent = 111,
			Max_Hp_UpDown_By_N = 112,
			Max_Cp_UpDown_By_Percent = 113,
			Max_Cp_UpDown_By_N = 114,
			Heal_By_Percent = 121,
			Pap_UpDown_By_Percent = 201,
			Pap_UpDown_By_N = 202,
			Map_UpDown_By_Percent = 203,
			Map_UpDown_By_N = 204,
			Def_UpDown_By_Percent = 205,
			Def_UpDown_By_N = 206,
			Dodge_UpDown_By_Percent = 207,
			MezResist_UpDown_By_Percent = 208,
			CriticalResist_UpDown_By_Percent = 209,
			Block_UpDown_By_Percent = 210,
			Block_Absorb_UpDown_By_Percent = 211,
			Stats_All_UpDown_By_Percent = 501,
			Stats_All_UpDown_By_N = 502,
			Stats_Str_UpDown_By_Percent = 503,
			Stats_Str_UpDown_By_N = 504,
			Stats_Dex_UpDown_By_Percent = 505,
			Stats_Dex_UpDown_By_N = 506,
			Stats_Con_UpDown_By_Percent = 507,
			Stats_Con_UpDown_By_N = 508,
			Stats_Int_UpDown_By_Percent = 509,
			Stats_Int_UpDown_By_N = 510,
			Stats_Wis_UpDown_By_Percent = 511,
			Stats_Wis_UpDown_By_N = 512,
			Stats_Cha_UpDown_By_Percent = 513,
			Stats_Cha_UpDown_By_N = 514,
			Stats_Luc_UpDown_By_Percent = 515,
			Stats_Luc_UpDown_By_N = 516,
			Cp_Use_UpDown_By_Percent = 551,
			Cp_Get_UpDown_By_Percent = 552,
			Hp_Rate_UpDown_By_Percent = 553,
			Heal_Rate_UpDown_By_Percent = 554,
			CooldownTime_UpDown_By_Percent = 555,
			TransformingTime_Up_By_N = 556,
			Heal_Rate_To_Target_UpDown_By_Percent = 557,

			Knockback = 1001,
			Knockdown = 1002,
			Pause = 1003,
			NoSkill = 1004,
			Invincible = 1011,
			SuperArmor = 1012,

			ReleaseDebuff = 2001,
			ReleaseBuff = 2002,

			Revive = 2011,

			PullEntity = 2401,
			AOEAggro = 2402,

			SummonEntity = 2501,
			SummonDrone = 2502,

			/// <summary>
			/// ServerOnly and Expedition_Time share the value 3001, so the two names compare equal.
			/// </summary>
			ServerOnly = 3001,

			Expedition_Time = 3001,
			Expedition_Event_Percent = 3002,
			Expedition_Success_Percent = 3003,
			Expedition_Reward_Masterpiece_Percent = 3004,
			Expedition_Reward_Artifact_Percent = 3005,
			Expedition_Reward_Legend_Percent = 3006,
			Expedition_Exp_Percent = 3007,
			Expedition_Gold_Percent = 3008,

			Stage_Exp_Percent = 3101,
			Stage_Gold_Percent = 3102,
			Stage_Reward_Masterpiece_Percent = 3104,
			Stage_Reward_Artifact_Percent = 3105,
			Stage_Reward_Legend_Percent = 3106,

			Raid_Exp_Percent = 3500,
			Raid_Reward_Legend_Percent = 3550,

			Shop_item_reward_2 = 4001,
			Shop_item_reward_3 = 4002,
			Shop_item_reward_4 = 4003,
			Shop_supporter_reward_2 = 4004,
			Shop_supporter_reward_3 = 4005,
			Shop_supporter_reward_4 = 4006,

			Exp_up = 5001,
		}

		/// <summary>
		/// Only Invalid (0) is rejected, so any other int cast to this enum passes, whether it is
		/// declared or not.
		/// </summary>
		public static bool isValid(EffectType.Value type)
		{
			return type != Value.Invalid;
		}

		/// <summary>
		/// The band is inclusive, 3001–3008, from Expedition_Time to Expedition_Gold_Percent; the
		/// Stage codes at 3101 and up fall outside it.
		/// </summary>
		public static bool isExpeditionEffect(EffectType.Value type)
		{
			return Value.Expedition_Time <= type &&
				type <= Value.Expedition_Gold_Percent;
		}

		/// <summary>
		/// Every code from 3001 up counts, so each Expedition, Stage, Raid, Shop and Exp_up code is
		/// server-only; for example, Raid_Exp_Percent is 3500, which is at least 3001, so it
		/// returns true.
		/// </summary>
		public static bool isServerOnly(EffectType.Value type)
		{
			return type >= Value.ServerOnly;
		}

		/// <summary>
		/// Only Pause and NoSkill count here; Knockback, Knockdown and the other control codes
		/// return false.
		/// </summary>
		public static bool isMezEffect(EffectType.Value type)
		{
			return Value.Pause == type || Value.NoSkill == type;
		}
	}
}
