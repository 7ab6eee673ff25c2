/*
 * Wraps one scene row and exposes its columns as typed values, casting raw codes to DataCode,
 * StageType, ElementType and ItemGrade values. The constructor parses the equipment grade range
 * once into two byte fields. Difficulty multipliers fall back to 1.0 when unset, and getClearRank
 * maps a clear time onto the row's rank thresholds.
 */
using System;
using UnityEngine;
using Rs2;
using Schemas;


namespace Rs2
{
    public class SceneTemplate : BaseDataTemplate<scene_t>
    {
        byte _minGainableEquip;
        byte _maxGainableEquip;

        /// <summary>
        /// gainable_equipment is "minGrade/maxGrade"; a single grade is both.
        /// </summary>
        public SceneTemplate(scene_t entry)
            : base(entry)
        {
            // Both grades stay 0 when the column is null or empty.
            if (!string.IsNullOrEmpty(entry.gainable_equipment))
            {
                var grades = entry.gainable_equipment.Split('/');
                // "2/5" gives min 2 and max 5; "3" gives 3 for both, since the first and last
                // pieces are then the same. Convert.ToByte throws on text that is not a whole
                // number from 0 to 255.
                _minGainableEquip = Convert.ToByte(grades[0]);
                _maxGainableEquip = Convert.ToByte(grades[grades.Length - 1]);
            }
        }

        public DataCode.Value sceneCode
        {
            get { return (DataCode.Value)entry.scene_code; }
        }

		public string levelConfig {
			get { return entry.level_config; }
		}

        public StageType.Value stageType
        {
            get { return (StageType.Value)entry.stage_type; }
        }

		public int minionCount {
			get { return entry.minionCount; }
		}

        public DataCode.Value bossNpcCode
        {
            get { return (DataCode.Value)entry.boss_npc_code; }
        }

        public uint levelNormalMonster
        {
            get { return entry.monster_lv_normal; }
        }

        public uint levelBossMonster
        {
            get { return entry.monster_lv_boss; }
        }

        public uint recommendCP
        {
            get { return entry.recommend_combat_power; }
        }

        public bool isMultiPlay
        {
            // Multiplayer status comes from the stage type, not from a column of its own.
            get { return StageType.isMultiPlay(stageType); }
        }

        public bool hasDialogEvent
        {
            // Any nonzero value counts as true.
            get { return entry.has_dialog != 0; }
        }

        /// <summary>
        /// Indexes 0 to 4 map to the row's five appearance columns; any other index returns
        /// Invalid.
        /// </summary>
        public DataCode.Value getAppereanceNpcCode(int index)
        {
            switch (index)
            {
                case 0: return (DataCode.Value)entry.appearance_moster_1;
                case 1: return (DataCode.Value)entry.appearance_moster_2;
                case 2: return (DataCode.Value)entry.appearance_moster_3;
                case 3: return (DataCode.Value)entry.appearance_moster_4;
                case 4: return (DataCode.Value)entry.appearance_moster_5;
                default: return DataCode.Value.Invalid;
            }
        }

        /// <summary>
        /// Same mapping as getAppereanceNpcCode, over the five reward columns.
        /// </summary>
        public DataCode.Value getAttainableReward(int index)
        {
            switch (index)
            {
                case 0: return (DataCode.Value)entry.attainable_reward_1;
                case 1: return (DataCode.Value)entry.attainable_reward_2;
                case 2: return (DataCode.Value)entry.attainable_reward_3;
                case 3: return (DataCode.Value)entry.attainable_reward_4;
                case 4: return (DataCode.Value)entry.attainable_reward_5;
                default: return DataCode.Value.Invalid;
            }
        }

        public uint boxGoldMin
        {
            get { return entry.treasure_box_gold_min; }
        }

        public uint boxGoldMax
        {
            get { return entry.treasure_box_gold_max; }
        }

        public uint boxMax
        {
            get { return entry.treasure_box_max; }
        }

        public byte enterFatigueCost
        {
            get { return entry.enter_point; }
        }

        public ElementType recommendAttribute
        {
            get { return (ElementType)entry.recommend_attribute; }
        }

        /// <summary>
        /// Backed by a private field that the constructor fills from the row's gainable_equipment.
        /// </summary>
        public ItemGrade.Value minGainableEquip
        {
            get { return (ItemGrade.Value)_minGainableEquip; }
        }
        
        public ItemGrade.Value maxGainableEquip
        {
            get { return (ItemGrade.Value)_maxGainableEquip; }
        }

        public float difficultyAttackRate
        {
            // A zero or negative value is treated as unset and yields a neutral 1.0.
            get { return entry.difficulty_attack_rate > 0.0f ? entry.difficulty_attack_rate : 1.0f; }
        }

        public float difficultyDefenceRate
        {
            // Falls back to 1.0 the same way as difficultyAttackRate.
            get { return entry.difficulty_defence_rate > 0.0f ? entry.difficulty_defence_rate : 1.0f; }
        }

        public float difficultyHPRate
        {
            // Falls back to 1.0 the same way as difficultyAttackRate.
            get { return entry.difficulty_hp_rate > 0.0f ? entry.difficulty_hp_rate : 1.0f; }
        }

        public UInt16 clearTimeRankSSS
        {
            get { return entry.clear_time_rank_sss; }
        }

        public UInt16 clearTimeRankSS
        {
            get { return entry.clear_time_rank_ss; }
        }

        public UInt16 clearTimeRankS
        {
            get { return entry.clear_time_rank_s; }
        }

        public UInt16 clearTimeRankA
        {
            get { return entry.clear_time_rank_a; }
        }

        public UInt16 clearTimeRankB
        {
            get { return entry.clear_time_rank_b; }
        }

        public UInt16 clearTimeRankC
        {
            get { return entry.clear_time_rank_c; }
        }

        /// <summary>
        /// Checks thresholds from SSS downward and returns the first rank whose limit the time does
        /// not exceed: with SSS 60, SS 90 and S 120, a time of 75 gives SS. A time above the B
        /// limit gives C.
        /// </summary>
        public ClearRank getClearRank(int clearTime)
        {
            if (clearTime <= clearTimeRankSSS)
                return ClearRank.SSS;
            if (clearTime <= clearTimeRankSS)
                return ClearRank.SS;
            if (clearTime <= clearTimeRankS)
                return ClearRank.S;
            if (clearTime <= clearTimeRankA)
                return ClearRank.A;
            if (clearTime <= clearTimeRankB)
                return ClearRank.B;
            return ClearRank.C;
        }
    }
}
