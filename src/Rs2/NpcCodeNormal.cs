/*
 * Defines small enum-plus-helper classes for NPC size, role, sub-role, despawn method, job and job
 * step, plus code helpers that read fields out of packed DataCode.Value integers by masking and
 * shifting. Every enum here ends with a Boundary member, and the isValid checks compare against
 * it, so new members belong before Boundary. Each code reader first checks DataCode.getCodeType
 * and returns 0, Invalid or None for a code of another type. NpcCode.getDataCode,
 * PetCode.getDataCode, PlayerCode.make and PrefixCode.getPrefixCode pack fields back with the same
 * shifts. The grade text helpers map an NPC group index to an ItemGrade, then to a localized,
 * colored string.
 */
using UnityEngine;

namespace Rs2
{
    public static class NpcSize
    {
        /// <summary>
        /// Members are ordered from smallest to largest. canBeDragged and canGrab test with &lt;=,
        /// so inserting a member out of order changes which sizes pass.
        /// </summary>
        public enum Value : byte
        {
            Small,
            Middle,
            Big,
            Building,

            Boundary
        }

        public static bool isValid(Value value)
        {
            // Accepts Small through Building. Boundary, and any byte value cast beyond it, fail.
            if (Value.Small <= value && value < Value.Boundary)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Small, and any value not listed, falls through to 0, so a Small NPC gets no hit
        /// resistance. Middle gets 0.3, Big 0.7 and Building 1.0, the same table as the knockback
        /// and knockdown rates below.
        /// </summary>
        public static float getHitResistRate(Value value)
        {
            switch (value) {
            case Value.Middle: return 0.3f;
            case Value.Big:   return 0.7f;
            case Value.Building: return 1.0f;
            }
            return 0.0f;
        }

        public static float getKnockbackResistRate(Value value)
        {
            switch (value) {
            case Value.Middle: return 0.3f;
            case Value.Big:   return 0.7f;
            case Value.Building: return 1.0f;
            }
            return 0.0f;
        }

        public static float getKnockdownResistRate(Value value)
        {
            switch (value) {
            case Value.Middle: return 0.3f;
            case Value.Big:   return 0.7f;
            case Value.Building: return 1.0f;
            }
            return 0.0f;
        }

        /// <summary> 유닛을 드래그 해 옮기는 게 허용되는가? </summary>
        public static bool canBeDragged(Value value)
        {
            // Relies on the enum order: Small and Middle pass, while Big and Building do not.
            return (value <= Value.Middle);
        }

        /// <summary> 유닛을 잡아 땡기는 게 허용되는가? </summary>
        public static bool canGrab(Value value)
        {
            return (value <= Value.Middle);
        }
        
        /// <summary> 유닛이 거미줄에 걸렸을 때 밀려날 수 있는가? </summary>
        public static bool canBePushedBack(Value value)
        {
            // Only Building is excluded, so Big NPCs can still be pushed back even though they
            // cannot be dragged or grabbed.
            return (value != Value.Building);
        }

        /// <summary> 유닛이 경직 상태가 돼도 되는가? </summary>
        public static bool canStiffen(Value value)
        {
            return (value != Value.Building);
        }
    }

    public static class RoleType
    {
        public enum Value : byte
        {
            /// <summary>
            /// Invalid is zero, so a default-initialized RoleType.Value reads as invalid.
            /// </summary>
            Invalid,

            tanker,         //!< 탱커
            dealer,         //!< 딜러
            supporter,      //!< 서포터

            Boundary
        }

        public static bool isValid(Value value)
        {
            // The strict lower bound rejects Invalid, unlike NpcSize.isValid, which accepts its
            // zero member.
            if (Value.Invalid < value && value < Value.Boundary)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Invalid, Boundary and any out-of-range value give an empty string rather than a key
        /// lookup.
        /// </summary>
        public static string getString(Value roleType)
        {
            switch (roleType) {
            case Value.tanker:      return L10n.getText("txt_ui_npc_role_tanker");
            case Value.dealer:      return L10n.getText("txt_ui_npc_role_dealer");
            case Value.supporter:   return L10n.getText("txt_ui_npc_role_supporter");
            default:                return string.Empty;
            }
        }
    }

    public static class SubRoleType
    {
        public enum Value : byte
        {
            /// <summary>
            /// All has no case in getString, so it maps to an empty string.
            /// </summary>
            All,            //!< 필터링에 쓰기 위해서 추가한 값.

            Defender,       //!< 방어수
            Infighter,      //!< 전투수
            Shooter,        //!< 원거리
            Nuker,          //!< 마법
            Healer,         //!< 힐러
            Buffer,         //!< 버퍼
            Debuffer,       //!< 디버퍼
            Summoner,       //!< 소환수

            Boundary
        }

        public static string getString(Value subRoleType)
        {
            switch (subRoleType) {
            case Value.Defender:    return L10n.getText("txt_ui_skill_role_defender");
            case Value.Infighter:   return L10n.getText("txt_ui_skill_role_infighter");
            case Value.Shooter:     return L10n.getText("txt_ui_skill_role_shooter");
            case Value.Nuker:       return L10n.getText("txt_ui_skill_role_nuker");
            case Value.Healer:      return L10n.getText("txt_ui_skill_role_healer");
            case Value.Buffer:      return L10n.getText("txt_ui_skill_role_buffer");
            case Value.Debuffer:    return L10n.getText("txt_ui_skill_role_debuffer");
            case Value.Summoner:    return L10n.getText("txt_ui_skill_role_summoner");
            }
            return string.Empty;
        }
    }

    public static class DespawnMethod
    {
        public enum Value : byte
        {
            /// <summary>
            /// None is zero and is counted as valid by isValid because the lower bound is
            /// inclusive.
            /// </summary>
            None = 0,

            Normal,

            Boundary
        }

        public static bool isValid(Value value)
        {
            if (Value.None <= value && value < Value.Boundary)
                return true;
            else
                return false;
        }
    }

    public static class NpcCode
    {
        public static int getNpcGroupCode(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Npc)
                return 0;

            // Keeps bits 8 to 23 and drops the top byte and the low byte. For example, 0x04001203
            // masks to 0x001200 and shifts to 0x12, which is 18.
            return ((int)value & 0xffff00) >> 8;
        }

        public static int getNpcGroupIndex(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Npc)
                return 0;

            // The low byte is the index within the group, in the range 0 to 255. Non-NPC codes
            // give 0, which getNpcGrade treats like indexes 1 to 5.
            return (int)value & 0xff;
        }

        public static ItemGrade.Value getNpcGrade(DataCode.Value value)
        {
            int groupIndex = getNpcGroupIndex(value);
            return getNpcGrade(groupIndex);
        }

        public static ItemGrade.Value getNpcGrade(int groupIndex)
        {
            // Each five consecutive indexes share a grade: 1 to 5 give 1, 6 to 10 give 2, and 11
            // gives 3. Index 0 gives (-1)/5 + 1, and C# truncates toward zero, so the result is 1.
            int grade = (groupIndex - 1) / 5 + 1;

            return (ItemGrade.Value)grade;
        }

        public static DataCode.Value getDataCode(int supporterId, int grade)
        {
            // supporterId lands in bits 8 and up and grade in the low byte. Because the fields are
            // added, grade must fit in 8 bits for getNpcGroupIndex to read it back. For example,
            // supporterId 3 and grade 7 give 0x4000307.
            return (DataCode.Value)(0x4000000 + ((supporterId << 8) + grade));
        }

        // 소환수 카드 슬롯 그레이드의 텍스트
        public static string getCardNameGrade(ItemGrade.Value grade)
        {
            // Grades outside the five listed return an empty string, so callers get no sprite name
            // for them.
            switch(grade)
            {
                case ItemGrade.Value.Normal:        return "SummonCard_N";
                case ItemGrade.Value.Masterpiece:   return "SummonCard_P";
                case ItemGrade.Value.Artifact:      return "SummonCard_6S";
                case ItemGrade.Value.Legend:        return "SummonCard_G";
                case ItemGrade.Value.Mythic:        return "SummonCard_M";
            }
            return string.Empty;
        }

        // 소환수 카드 슬롯 역할군의 텍스트
        public static string getCardNameRole(RoleType.Value role)
        {
            switch(role)
            {
                case RoleType.Value.tanker:     return "SummonCard_T";
                case RoleType.Value.dealer:     return "SummonCard_D";
                case RoleType.Value.supporter:  return "SummonCard_S";
            }
            return string.Empty;
        }

        public static bool isValid(DataCode.Value value)
        {
            return (DataCode.getCodeType(value) == CodeType.Value.Npc);
        }

        public static string getGradeText(DataCode.Value value)
        {
            int groupIndex = getNpcGroupIndex(value);
            return getGradeText(groupIndex);
        }

        public static string getGradeText(int groupIndex)
        {
            ItemGrade.Value grade = getNpcGrade(groupIndex);

            Color color = Colors.getGradeColor(grade);

            // An unlisted grade falls back to the Normal text, but the color still comes from the
            // actual grade computed above.
            switch (grade) {
            case ItemGrade.Value.Normal:        return Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_normal") , color);
            case ItemGrade.Value.Masterpiece:   return Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_masterpiece"), color);
            case ItemGrade.Value.Artifact:      return Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_artifact") , color);
            case ItemGrade.Value.Legend:        return Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_legend") , color);
            case ItemGrade.Value.Mythic:        return Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_mythic")  , color);
            }
            return Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_normal") , color);
        }

        public static string getGradeTextWithStar(int groupIndex)
        {
            const int loopCountAsOneCycle = 5;

            ItemGrade.Value grade = getNpcGrade(groupIndex);
            string key;
            int rank;
            // The rank runs 1 to 5 within each grade cycle. Index 7 gives grade 2 and rank 2.
            // Index 10 leaves remainder 0, so it shows rank 5 in grade 2 instead of rank 0.
            if ((groupIndex % loopCountAsOneCycle) == 0)
            {
                // 주기의 마지막 단계는 나머지가 0이 되므로 최대 단계로 표시한다.
                rank = loopCountAsOneCycle;
            }
            else
            {
                rank = groupIndex % loopCountAsOneCycle;
            }

            switch (grade)
            {
                // Any grade not listed shares the Normal key, so a key is always assigned before
                // it is used.
                default:
                case ItemGrade.Value.Normal:
                    key = "txt_itemgrade_normal";
                    break;

                case ItemGrade.Value.Masterpiece:
                    key = "txt_itemgrade_masterpiece";
                    break;

                case ItemGrade.Value.Artifact:
                    key = "txt_itemgrade_artifact";
                    break;

                case ItemGrade.Value.Legend:
                    key = "txt_itemgrade_legend";
                    break;

                case ItemGrade.Value.Mythic:
                    key = "txt_itemgrade_mythic";
                    break;
            }

            Color color = Colors.getGradeColor(grade);
            // Produces the localized grade name, a star and the rank. For example, index 10 gives
            // the masterpiece-key text followed by ★5, colored by grade.
            return Colors.makeColorNGUIText(string.Format("{0}★{1}", L10n.getText(key), rank), color);
        }

        public static string getCardGradeText(DataCode.Value value)
        {
            int groupIndex = getNpcGroupIndex(value);
            return getCardGradeText(groupIndex);
        }

        public static string getCardGradeText(int groupIndex)
        {
            ItemGrade.Value grade = getNpcGrade(groupIndex);

            Color color = Colors.getGradeColor(grade);

            // Follows the same index-to-grade path as getGradeText, but uses card text keys. An
            // unlisted grade falls back to the normal card text.
            switch (grade) {
                case ItemGrade.Value.Normal:        return Colors.makeColorNGUIText(L10n.getText("txt_ui_normal_card") , color);
                case ItemGrade.Value.Masterpiece:   return Colors.makeColorNGUIText(L10n.getText("txt_ui_masterpiece_card"), color);
                case ItemGrade.Value.Artifact:      return Colors.makeColorNGUIText(L10n.getText("txt_ui_artifact_card") , color);
                case ItemGrade.Value.Legend:        return Colors.makeColorNGUIText(L10n.getText("txt_ui_legend_card") , color);
                case ItemGrade.Value.Mythic:        return Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_mythic")  , color);
            }
            return Colors.makeColorNGUIText(L10n.getText("txt_ui_normal_card") , color);
        }
    }
    
    public static class PackageCode
    {
        public static int getPackageGroup(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Package)
                return 0;

            // Uses the same bits 8 to 23 as NpcCode.getNpcGroupCode. Codes of another type return
            // 0.
            return ((int)value & 0xffff00) >> 8;
        }
    }

    public static class PackageGroupCode
    {
        public static int getPackageGroup(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.PackageGroup)
                return 0;

            // Unlike the other readers, this keeps the full low 16 bits with no shift. For
            // example, 0x00001203 gives 0x1203.
            return ((int)value & 0xffff);
        }
    }

    public static class PetCode
    {
        public static bool isValid(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Pet)
                return false;
            return true;
        }

        public static int getPetGroupCode(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Pet)
                return 0;

            // Same layout as NPC codes: the group sits in bits 8 to 23 and the grade index in the
            // low byte.
            return ((int)value & 0xffff00) >> 8;
        }

        public static int getGradeIndex(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Pet)
                return 0;

            return (int)value & 0xff;
        }

        public static DataCode.Value getDataCode(uint groupCode, int grade)
        {
            // The long literal makes the sum a long before the cast. groupCode is shifted as an
            // unsigned value. For example, groupCode 0x12 and grade 3 give 0x16001203, and
            // getGradeIndex reads back 3 from it.
            return (DataCode.Value)(0x16000000L + ((groupCode << 8) + grade));
        }
    }

    public static class JobType
    {
        public enum Value : byte
        {
            Invalid = 0,

            Swordsman,      //!< 검
            Mercenary,      //!< 도끼
            Magician,       //!< 지팡이, 심볼
            Priest,         //!< 둔기
            Archer,         //!< 활
            Fighter,        //!< 장갑
            Bard,           //!< 이펙터, 기타?
            Secretary,      //!< 총

            Boundary
        }
        
        public static bool isValid(Value value)
        {
            // Rejects Invalid and Boundary, so only the eight listed jobs pass.
            if (Value.Invalid < value && value < Value.Boundary)
                return true;
            else
                return false;
        }
        
        public static string getCostumeByJobName(Value value)
        {
            switch (value) {
            case Value.Swordsman:   return L10n.getText("txt_costume_job_Swordsman");
            case Value.Mercenary:   return L10n.getText("txt_costume_job_Mercenary");
            case Value.Magician:    return L10n.getText("txt_costume_job_Magician");
            case Value.Priest:      return L10n.getText("txt_costume_job_Priest");
            case Value.Archer:      return L10n.getText("txt_costume_job_Archer");
            case Value.Fighter:     return L10n.getText("txt_costume_job_Fighter");
            case Value.Bard:        return L10n.getText("txt_costume_job_Bard");
            case Value.Secretary:   return L10n.getText("txt_costume_job_Secretary");
            }
            // Invalid, Boundary and out-of-range values return an empty string.
            return string.Empty;
        }
    }

    public static class JobStepType
    {
        public enum Value : byte
        {
            None = 0,

            FirstA,
            FirstB,

            SecondA,
            SecondB,

            ThirdA,
            ThirdB,

            Boundary
        }

        public static bool isValid(Value value)
        {
            if (Value.None <= value && value < Value.Boundary)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The isFirst, isSecond and isThird checks each match one A/B pair. isA and isB split the
        /// same steps by letter. None and Boundary fail all five.
        /// </summary>
        public static bool isNone(Value value)
        {
            return (value == Value.None);
        }

        public static bool isFirst(Value value)
        {
            return (value == Value.FirstA || value == Value.FirstB);
        }

        public static bool isSecond(Value value)
        {
            return (value == Value.SecondA || value == Value.SecondB);
        }

        public static bool isThird(Value value)
        {
            return (value == Value.ThirdA || value == Value.ThirdB);
        }

        public static bool isA(Value value)
        {
            return (value == Value.FirstA || value == Value.SecondA || value == Value.ThirdA);
        }

        public static bool isB(Value value)
        {
            return (value == Value.FirstB || value == Value.SecondB || value == Value.ThirdB);
        }
    }

    public static class PlayerCode
    {
        public static JobType.Value getJobType(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Player)
                return JobType.Value.Invalid;

            // Job is stored in bits 16 to 23. The byte cast keeps exactly that byte.
            return (JobType.Value)(byte)(((int)value & 0xff0000) >> 16);
        }

        public static JobStepType.Value getJobStepType(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Player)
                return JobStepType.Value.None;

            // The mask reads the low 16 bits, but the byte cast then keeps only the low 8, so any
            // value in bits 8 to 15 is dropped.
            return (JobStepType.Value)(byte)((int)value & 0x00ffff);
        }

        public static DataCode.Value make(JobType.Value job, JobStepType.Value step = JobStepType.Value.None)
        {
            // Packs the job into bits 16 to 23 and the step into the low byte on top of the
            // minimum Player code. For example, Archer (5) with SecondB (4) adds 0x50004.
            return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.Player) + ((byte)job << 16) + (byte)step);
        }
    }


    /// <summary>
    /// Compares JobType.Value keys by value and hashes them with the enum's own GetHashCode, for
    /// use in hashed collections.
    /// </summary>
    public class JobTypeComparer : System.Collections.Generic.IEqualityComparer<JobType.Value>
    {
        public JobTypeComparer()
        {
        }

        public bool Equals(JobType.Value x, JobType.Value y)
        {
            return x == y;
        }

        public int GetHashCode(JobType.Value obj)
        {
            return obj.GetHashCode();
        }
    }

    public static class PrefixCode
    {
        public static bool isValid(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.PrefixItem)
                return false;
            return true;
        }

        public static int getEffectType(DataCode.Value value)
        {
            // Codes that are not PrefixItem return 0 before any bits are read.
            if (!isValid(value))
                return 0;
            return ((int)value & 0xffff00) >> 8;
        }

        public static DataCode.Value getPrefixCode(int prefixEffectType, int index)
        {
            // Places the effect type in bits 8 and up and the index in the low byte, the layout
            // getEffectType reads back. The index must fit in 8 bits to stay out of the effect
            // type bits.
            return (DataCode.Value)(0x0A000000 + ((prefixEffectType << 8) + index));
        }

        public static int getIndex(DataCode.Value value)
        {
            // Unlike the other readers, this does no code-type check. It returns the grade field
            // of the template found for the code in the prefix table.
            return BaseDataTable<PrefixTable, PrefixTemplate, DataCode.Value>.instance.getTemplate(value).grade;
        }

		public static string getPrefix(DataCode.Value value, bool hasNextSlot = false)
		{
			// The description is split on '/'. With exactly two parts, hasNextSlot picks the
			// second part and otherwise the first. With any other count, the whole text is used.
			// For example, "A/B" with hasNextSlot true returns "B ".
			string prefix = L10n.getDataCodeDesc( value );

			// / 문자로 구분을 시도 한다. 있으면 Red / Blue 타입임. 아니면 단일 데이터 값임.
			string[] dataText = prefix.Split('/');
			string convertDataText = null;

			if (dataText.Length == 2)
				convertDataText = hasNextSlot ? dataText[1] : dataText[0];
			else
				convertDataText = prefix;

			// A trailing space is always appended, so the result can be placed directly before
			// another name.
			return convertDataText + " ";
		}

		public static Color getGradeColor(DataCode.Value value)
		{
			// The template grade from getIndex is reused as an ItemGrade value to pick the color.
			uint index = (uint)getIndex( value );
            
            return Colors.getGradeColor((ItemGrade.Value)index);
		}

        public static Color getBlessedScrollColor(DataCode.Value value)
        {
            uint index = (uint)getIndex(value);
            // The same template grade is read as a PrefixData.Grade for the scroll color table.
            return Colors.getScrollGradeColor((PrefixData.Grade)index);
        }

        public static string getGradeBeadIcon(DataCode.Value value)
        {
            // Appends the template grade to the fixed prefix. For example, grade 3 gives
            // "Icon_Prifix3".
            return string.Format("{0}{1}", "Icon_Prifix", getIndex(value));
        }
    }
}
