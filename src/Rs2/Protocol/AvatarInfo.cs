/*
 * Serializable per-avatar record that extends BaseAvatarInfo with state codes, skill points,
 * battle counters, fatigue, mission progress, tutorial and job-unlock flags and costume choices.
 * As in the account record, timestamps are stored in UTC and read or written through local-time
 * properties. The static createForJobChange builds a preview avatar: it looks up the player
 * template for a code, fills a fresh info at level 1 with the template's portrait name and a
 * default skill list from initSkills, and wraps it in an Avatar. initSkills picks that skill list
 * from the template's job step, so the result depends only on the template.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class AvatarInfo : BaseAvatarInfo
    {
        public int state;
        public int stateCode;
        public ushort skillPoint;
        public ushort transSkillPoint;
        public ushort continuousBattleCount;
        /// <summary>
        /// Read and written in local time through continuousBattleUseTime.
        /// </summary>
        public DateTime continuousBattleUseTimeUTC;
        /// <summary>
        /// Stored as a raw number and cast to DataCode.Value by lastPlaySceneCode.
        /// </summary>
        public uint lastPlayScene;
        public ushort fatigue;
        public DateTime fatigueUpdateTimeUTC;

        public AvatarMissionRecord missionRecord;

        public bool completeTutorial;

        public JobUnlockState jobUnlock;

        public short costumeGroup;
        public short costume_view;

        public DateTime fatigueUpdateTime
        {
            get { return fatigueUpdateTimeUTC.ToLocalTime(); }
            set { fatigueUpdateTimeUTC = value.ToUniversalTime(); }
        }

        public DataCode.Value lastPlaySceneCode
        {
            // A plain cast that does not check whether the number matches a defined code.
            get { return (DataCode.Value)lastPlayScene; }
        }

        public DateTime continuousBattleUseTime
        {
            get { return continuousBattleUseTimeUTC.ToLocalTime(); }
            set { continuousBattleUseTimeUTC = value.ToUniversalTime(); }
        }

        /// <summary>
        /// Only playerCode, level, skills and name are set. Every other field keeps its default,
        /// including avatarId and accountId at zero and equipments at null.
        /// </summary>
        public static Avatar createForJobChange(DataCode.Value playerCode)
        {
            // Uses the shared PlayerTable instance; what a missing code returns depends on
            // getTemplate, and the code after this line reads the template without checking it.
            PlayerTemplate playerTemplate = PlayerTable.instance.getTemplate(playerCode);
            AvatarInfo info = new AvatarInfo();

            // Stored as unsigned here; BaseAvatarInfo.playerDataCode casts it back through Int32.
            info.playerCode = (uint) playerCode;
            info.level = 1;
            info.initSkills(playerTemplate);
            info.name = playerTemplate.portraitName;

            // The second Avatar argument is passed as null.
            return new Avatar(info, null);
        }

        /// <summary>
        /// Replaces any existing skill list and grants skills cumulatively by job step. FirstA adds
        /// eight more, SecondA four more and ThirdA three more, so a ThirdA template gets 24 skills
        /// in all.
        /// </summary>
        void initSkills(PlayerTemplate playerTemplate)
        {
            // The step checks below compare enum values by order, so they assume FirstA, SecondA
            // and ThirdA are declared in ascending order.
            JobStepType.Value jobStepType = playerTemplate.jobStepType;

            // A new list replaces the skills field, so earlier skills are discarded rather than
            // merged.
            skills = new List<SkillInfo>();

            // Base set added for every job step: two Passive, two RaceSkill and four CreatureCard
            // entries. Every entry here and below passes 1 as the third argument.
            skills.Add(new SkillInfo(SkillCategory.Value.Passive, 0, 1));
            skills.Add(new SkillInfo(SkillCategory.Value.Passive, 1, 1));
            skills.Add(new SkillInfo(SkillCategory.Value.RaceSkill, 0, 1));
            skills.Add(new SkillInfo(SkillCategory.Value.RaceSkill, 1, 1));
            skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 0, 1));
            skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 1, 1));
            skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 5, 1));
            skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 6, 1));

            if (jobStepType >= JobStepType.Value.FirstA)
            {
                skills.Add(new SkillInfo(SkillCategory.Value.Passive, 2, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.Passive, 3, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.RaceSkill, 2, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.RaceSkill, 3, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 2, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 3, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 7, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 8, 1));
            }

            if (jobStepType >= JobStepType.Value.SecondA)
            {
                skills.Add(new SkillInfo(SkillCategory.Value.Passive, 4, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.RaceSkill, 4, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 4, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 9, 1));
            }

            if (jobStepType >= JobStepType.Value.ThirdA)
            {
                skills.Add(new SkillInfo(SkillCategory.Value.Passive, 5, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.RaceSkill, 5, 1));
                skills.Add(new SkillInfo(SkillCategory.Value.CreatureCard, 10, 1));
            }

            // Added after all step blocks, so the CommandSkill entry is always the last item,
            // whatever the job step.
            skills.Add(new SkillInfo(SkillCategory.Value.CommandSkill, 0, 1));
        }
    }
}
