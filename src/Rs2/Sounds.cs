/*
 * Holds sound asset names as string constants: background music, UI effect sounds, per-class voice
 * lines, job, menu and victory voices, effect group names and an ambient bus name. Many constants
 * share one string, so ES_EQUIP_ON, ES_SET_LEADER_AVATAR, ES_EXPEDITION_REGISTRATION and
 * ES_SUPPORTER_SET all name UI_Equip_001, and editing that one value changes every one of those
 * sounds. Being const, the values are copied into calling code at compile time, so callers in
 * other assemblies see a change only after they are rebuilt.
 */
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Resources/Sounds/
	/// </summary>
	public static class Sounds
	{
        /// <summary>
        /// Music names carry the BGMs_ prefix and a _001 suffix; the scenario boss track reuses the
        /// raid track name.
        /// </summary>
        public const string BGM_LOBBY               = "BGMs_Lobby_001";
        public const string BGM_TRANS_STATE         = "BGMs_Transform_001";
        public const string BGM_STAGE_CLEAR         = "BGMs_FinishBattle_001";
        public const string BGM_DEAD                = "BGMs_Died_001";
        public const string BGM_SCENARIO_BOSS       = "BGMs_Raid_001";

        /// <summary>
        /// Several effect names contain spaces, e.g. UI_Button Touch_001, so a name must match its
        /// asset exactly, spaces included.
        /// </summary>
        public const string ES_TOUCH                = "UI_Button Touch_001";
        /// <summary>
        /// UI_Decomposition_001 is also used by ES_DELETE_AVATAR.
        /// </summary>
        public const string ES_BREAKEN              = "UI_Decomposition_001";
        public const string ES_DRINKING             = "UI_Drinking Potion_001";
        public const string ES_FAILED               = "UI_Fail_001";
		public const string ES_ACQUIRE              = "UI_Get_001";
        public const string ES_WORKING              = "UI_Working_001";
        public const string ES_NOT_WORKING          = "UI_Not Working_001";
        public const string ES_SUCCESS              = "UI_Success_001";
        public const string ES_EQUIP_ON             = "UI_Equip_001";
        public const string ES_EQUIP_OFF            = "UI_Take Off_001";
        public const string ES_SELL                 = "UI_Sell_001";
        public const string ES_PREFIX_GAUGE         = "UI_Gauge_001";
        public const string ES_PREFIX_DETACH1       = "UI_Prefix_Detaching_001";
        public const string ES_PREFIX_DETACH2       = "UI_Prefix_Detached_001";
        /// <summary>
        /// Shares UI_Equip_001 with ES_EQUIP_ON, ES_EXPEDITION_REGISTRATION and ES_SUPPORTER_SET.
        /// </summary>
        public const string ES_SET_LEADER_AVATAR    = "UI_Equip_001";
        public const string ES_CREATE_AVATAR        = "UI_Benefit_001";
        public const string ES_DELETE_AVATAR        = "UI_Decomposition_001";
        /// <summary>
        /// UI_Level up_Battle_001 also backs the prefix result, mission reward and supporter
        /// evolution popups and ES_LEVELUP.
        /// </summary>
        public const string ES_ATTENDANCE_REWARD_POPUP = "UI_Level up_Battle_001";
        public const string ES_EXPEDITION_REGISTRATION = "UI_Equip_001";
        /// <summary>
        /// UI_Take Off_001 is shared with ES_EQUIP_OFF and ES_SUPPORTER_RELEASE.
        /// </summary>
        public const string ES_EXPEDITION_CANCEL    = "UI_Take Off_001";
		/// <summary>
		/// UI_Get_001 is shared with ES_ACQUIRE, ES_RESULT_EXP_UP and ES_TUTORIAL_SUCCESS.
		/// </summary>
		public const string ES_EXPEDITION_FINISHNOW = "UI_Get_001";
		/// <summary>
		/// UI_Benefit_001 is shared with ES_CREATE_AVATAR, ES_POST_REWARD_POPUP,
		/// ES_RESULT_EXP_GAUGE_UP and ES_BENEFIT.
		/// </summary>
		public const string ES_EXPEDITION_REWARD_POPUP = "UI_Benefit_001";
		/// <summary>
		/// Reuses the prefix gauge sound UI_Gauge_001.
		/// </summary>
		public const string ES_EXPEDITION_REWARD_OPENING = "UI_Gauge_001";
		/// <summary>
		/// UI_Success_001 is shared with ES_SUCCESS and ES_ROULETTE_REWARD_POPUP.
		/// </summary>
		public const string ES_EXPEDITION_REWARD_OPENED = "UI_Success_001";
        public const string ES_PREFIX_RESULT_POPUP  = "UI_Level up_Battle_001";
        public const string ES_MISSION_REWARD_POPUP = "UI_Level up_Battle_001";
        public const string ES_POST_REWARD_POPUP    = "UI_Benefit_001";
        public const string ES_SUPPORTER_SET        = "UI_Equip_001";
        public const string ES_SUPPORTER_RELEASE    = "UI_Take Off_001";
        public const string ES_SUPPORTER_EVOLUTION_POPUP = "UI_Level up_Battle_001";
		public const string ES_RESULT_EXP_UP        = "UI_Get_001";
		public const string ES_RESULT_EXP_GAUGE_UP  = "UI_Benefit_001";
        public const string ES_ROULETTE_REWARD_POPUP = "UI_Success_001";
        public const string ES_BENEFIT              = "UI_Benefit_001";
        public const string ES_LEVELUP              = "UI_Level up_Battle_001";
        public const string ES_TRANS                = "UI_Start transformation_Battle_001";
        /// <summary>
        /// Separate card sounds for grade 4 and grade 5 results of a ten-pull summon.
        /// </summary>
        public const string ES_SUMMONX10_CARD_GRADE_4 = "UI_Card_Grade4_001";
        public const string ES_SUMMONX10_CARD_GRADE_5 = "UI_Card_Grade5_001";
        public const string ES_TUTORIAL_SUCCESS     = "UI_Get_001";
        public const string ES_TUTORIAL_TOUCH       = "UI_DialogButton_001";

        // voice

        public const string VOICES_SM_Intro         = "Voice_SM_Intro";
        public const string VOICES_MC_Intro         = "Voice_MC_Intro";
        public const string VOICES_MN_Intro         = "Voice_MN_Intro";
        public const string VOICES_FT_Intro         = "Voice_FT_Intro";
        public const string VOICES_PT_Intro         = "Voice_PT_Intro";
        public const string VOICES_AC_Intro         = "Voice_AC_Intro";
        public const string VOICES_BD_Intro         = "Voice_BD_Intro";
        public const string VOICES_SC_Intro         = "Voice_SC_Intro";

        /// <summary>
        /// Each transformed intro name is the matching intro name plus _trans, covering the same
        /// eight class prefixes in the same order as the intros.
        /// </summary>
        public const string VOICES_SM_Intro_trans   = "Voice_SM_Intro_trans";
        public const string VOICES_MC_Intro_trans   = "Voice_MC_Intro_trans";
        public const string VOICES_MN_Intro_trans   = "Voice_MN_Intro_trans";
        public const string VOICES_FT_Intro_trans   = "Voice_FT_Intro_trans";
        public const string VOICES_PT_Intro_trans   = "Voice_PT_Intro_trans";
        public const string VOICES_AC_Intro_trans   = "Voice_AC_Intro_trans";
        public const string VOICES_BD_Intro_trans   = "Voice_BD_Intro_trans";
        public const string VOICES_SC_Intro_trans   = "Voice_SC_Intro_trans";

        /// <summary>
        /// Start voices use the same eight prefixes; constant and asset names differ only in
        /// VOICES_ versus Voice_.
        /// </summary>
        public const string VOICES_SM_Start         = "Voice_SM_Start";
        public const string VOICES_MC_Start         = "Voice_MC_Start";
        public const string VOICES_MN_Start         = "Voice_MN_Start";
        public const string VOICES_FT_Start         = "Voice_FT_Start";
        public const string VOICES_PT_Start         = "Voice_PT_Start";
        public const string VOICES_AC_Start         = "Voice_AC_Start";
        public const string VOICES_BD_Start         = "Voice_BD_Start";
        public const string VOICES_SC_Start         = "Voice_SC_Start";

        /// <summary>
        /// Job voices: one basic line and A and B variants for the first, second and third jobs.
        /// </summary>
        public const string VOICES_BasicJob         = "Voice_BasicJob";
        public const string VOICES_FirstJobA        = "Voice_FirstJobA";
        public const string VOICES_FirstJobB        = "Voice_FirstJobB";
        public const string VOICES_SecondJobA       = "Voice_SecondJobA";
        public const string VOICES_SecondJobB       = "Voice_SecondJobB";
        public const string VOICES_ThirdJobA        = "Voice_ThirdJobA";
        public const string VOICES_ThirdJobB        = "Voice_ThirdJobB";

        /// <summary>
        /// Constant names carry UI_ but the asset names drop it, e.g. VOICES_UI_Skill names
        /// Voice_Skill.
        /// </summary>
        public const string VOICES_UI_Inventory     = "Voice_Inventory";
        public const string VOICES_UI_JobChange     = "Voice_JobChange";
        public const string VOICES_UI_Skill         = "Voice_Skill";
        public const string VOICES_UI_Party         = "Voice_Party";
        public const string VOICES_UI_Carrot        = "Voice_Carrot";
        public const string VOICES_UI_Post          = "Voice_Post";

        /// <summary>
        /// Constant names carry Victory_ but the asset names do not; VOICES_Victory_Deafault names
        /// Voice_Default.
        /// </summary>
        public const string VOICES_Victory_Deafault         = "Voice_Default";
        public const string VOICES_Victory_UseRessurection  = "Voice_UseRessurection";
        public const string VOICES_Victory_SupporterDied    = "Voice_SupporterDied";
        public const string VOICES_Victory_ClearLowRank     = "Voice_ClearLowRank";
        public const string VOICES_Victory_ClearHighRank    = "Voice_ClearHighRank";
        public const string VOICES_Victory_UseNoSkill       = "Voice_UseNoSkill";
        public const string VOICES_Victory_Transformed      = "Voice_Transformed";
        public const string VOICES_Victory_DidNotTransform  = "Voice_DidNotTransform";

		/// <summary>
		/// Group names have no _001 suffix, and parry is lower case without the Effects_ prefix the
		/// others use.
		/// </summary>
		public const string groupParry					= "parry";
		public const string groupStun					= "Effects_stun";
		public const string groupHeartbeatSlow			= "Effects_heart_beat_slow";
		public const string groupGrabSpin				= "Effects_grab_spin";
		public const string groupGrabThrow				= "Effects_grab_throw";

		/// <summary>
		/// Names an audio bus in upper case rather than a clip or group.
		/// </summary>
		public const string busAmbients	= "AMBIENTS";

		/// <summary>
		/// Player spawn group, following the same Effects_ prefix as the groups above.
		/// </summary>
		public const string groupPlayerSpawn = "Effects_player_spawn";
	}
}
