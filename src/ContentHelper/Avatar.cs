/*
 * Builds the coloured NGUI rich-text strings that a character status screen shows for a
 * character's level, name and stats. It also holds two gate checks, one on level limits and one on
 * tutorial progress. Every stat row is built the same way: a coloured label, two spaces, a
 * coloured value, then an optional ▲/▼ delta taken from a second stats object. All rows are
 * written into one static StringBuilder that is reset before each section. The label-array methods
 * copy each row out with ToString before the next reset, while the Etc and Detail methods return
 * the accumulated text. The private helpers handle the colouring, the percent conversion and the
 * sign arrows.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Rs2;
using UnityEngine;
using Protocol = Rs2.Protocol;

namespace ContentHelper
{
    /// <summary>
    /// Avatar 데이터의 문자열을 손쉽게 얻어냅니다.
    /// </summary>
    public static class Avatar
    {
        /// <summary>
        /// Scratch buffer shared by every text builder in this class. Each public builder sets
        /// Length to 0 before writing, so a result is only valid once it has been copied out with
        /// ToString. The buffer is never handed to callers directly.
        /// </summary>
        private static StringBuilder _abilityText;

        /// <summary>
        /// Runs once before the class is first used. It allocates the buffer with room for 1024
        /// characters, and StringBuilder grows past that on its own when the long detail listing
        /// needs more.
        /// </summary>
        static Avatar()
        {
            // The initial capacity only avoids early reallocations and does not limit the length
            // of the text.
            _abilityText = new StringBuilder(1024);
        }
        /// <summary>
        /// 캐릭터의 레벨과 이름을 하나의 문자열로 합쳐서 반환합니다.
        /// </summary>
        /// <param name="avatar">Avatar 데이터</param>
        /// <returns></returns>
        public static string getLevelAndName(AvatarBase avatar)
        {
            // A null avatar gives an empty string rather than an exception, so callers can bind
            // this straight to a label.
            if (avatar == null)
            {
                return string.Empty;
            }
            
            // Only the level part is wrapped in the level colour; the name follows a single space
            // uncoloured. For example, currentLevel 12 becomes a coloured "Lv12", then a space and
            // the name.
            return string.Format("{0} {1}", Colors.makeColorNGUIText(string.Format("Lv{0}", avatar.currentLevel), Colors.level), avatar.name);
        }

        /// <summary>
        /// 캐릭터 능력치에 기본적인 문자열 - 레이블 배열에 출력될 문자열 일 경우 사용하면 좋음(스킬,칭호 능력치는 더해지지 않음)
        /// </summary>
        /// <param name="stats">캐릭터 능력치</param>
        /// <param name="increasedStats">추가 스탯</param>
        /// <param name="texts">출력 문자열 UI 레이블이 들어있는 배열 - 문자열 갯수는 7개 의미는 아래 참고</param>
        /// <remarks>
        /// [0]힘, [1]민첩, [2]컨디션, [3]지능, [4]지혜, [5]매력, [6]행운 능력치를 지원한다.<br/>
        /// </remarks>
        public static void getTextBasicAbility(AvatarStats stats, BaseStats increasedStats, UILabel[] texts)
        {
            // Fills exactly seven labels in fixed order: strength, dexterity, condition,
            // intelligence, wisdom, charisma and lucky. texts must hold at least seven non-null
            // entries, or the indexing throws. Each block clears the shared buffer first, so no
            // row carries text from the previous one.
            Avatar._abilityText.Length = 0;
            // The coloured label is passed to AppendFormat as a format string with an empty
            // argument array. Any unescaped brace in the localized text would therefore make
            // AppendFormat throw a FormatException.
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_strength")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.strength), new object[0]);
            // The indexer value is cast to float, which selects the float overload of
            // addIncreasedStatPoint. That overload converts the value with Stats.toInteger before
            // the zero check, so nothing is appended when the converted delta is 0.
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.strength]);
            // Copying the buffer into the label here is what makes the reset on the next block
            // harmless.
            texts[0].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_dexterity")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.dexterity), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.dexterity]);
            texts[1].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_condition")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.condition), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.condition]);
            texts[2].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_intelligence")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.intelligence), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.intelligence]);
            texts[3].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_wisdom")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.wisdom), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.wisdom]);
            texts[4].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_charisma")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.charisma), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.charisma]);
            texts[5].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_lucky")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.lucky), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.lucky]);
            texts[6].text = Avatar._abilityText.ToString();
        }
        
        /// <summary>
        /// AvatarWidgetStatusInfo에서 사용하는 캐릭터의 공격능력치 텍스트를 구하는 함수 입니다.
        /// </summary>
        /// <param name="stats">캐릭터 데이터 스텟</param>
        /// <param name="increasedStats">증가시킬 스텟 타겟</param>
        /// <param name="texts">출력될 텍스트 배열 (개수 : 8)</param>
        /// <remarks>
        /// [0]CP(Skill) [1]물리공격력 [2]물리크리티컬 [3]마법공격력 [4]마법크리티컬 [5]크리티컬%(최대) [6]전투속도%(최대) [7]스킬쿨타임감소%(최대)
        /// </remarks>
        public static void getTextAttackAbility(AvatarStats stats, BaseStats increasedStats, UILabel[] texts)
        {
            // Fills eight labels, so texts needs at least eight entries. Slots 0 to 4 are flat
            // integer values with integer deltas. Slots 5 to 7 are rates shown as percentages
            // against a cap from PropertyTable.
            Avatar._abilityText.Length = 0;
            // "CP" is a literal rather than a localized key, so it reads the same in every
            // language.
            Avatar._abilityText.AppendFormat(Avatar.getStatsString("CP"), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.maxCp)), new object[0]);
            // The (int) cast picks the int overload of addIncreasedStatPoint directly, skipping
            // the Stats.toInteger conversion that the ability rows go through.
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.maxCp);
            texts[0].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_physicalAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.physicalAp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.physicalAp);
            texts[1].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_physicalCriticalAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.physicalCriticalAp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.physicalCriticalAp);
            texts[2].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_magicAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.magicAp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.magicAp);
            texts[3].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_magicCriticalAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.magicCriticalAp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.magicCriticalAp);
            texts[4].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_CriticalAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            // The rate and the cap are both stored as fractions and scaled by 100 inside
            // getMaxStatsValueString. Once the rate reaches the cap, the row shows the cap value
            // marked "(MAX)" in the gold colour instead of the actual rate.
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(stats.criticalRate, PropertyTable.rateAvatarStatMaxCritical), new object[0]);
            // Rate deltas go through addIncreasedStatRatio, which also scales by 100. A
            // criticalRate delta of 0.05 therefore shows as "▲ 5%".
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.criticalRate);
            texts[5].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_blowRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(stats.blowRate, PropertyTable.rateAvatarStatMaxBlow), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.blowRate);
            texts[6].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_skillcolltime_decrease")), new object[0]);
            Avatar._abilityText.Append("  ");
            // Mathf.Abs turns a stored negative cooldown rate into a positive reduction before
            // comparing it with the cap. For example, -0.2 is shown as 20.00%.
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(Mathf.Abs(stats.cooldownTimeRate), PropertyTable.rateAvatarStatMaxCoolTime), new object[0]);
            // This row has no delta appended, unlike the other seven in this method.
            texts[7].text = Avatar._abilityText.ToString();
        }

        /// <summary>
        /// AvatarWidgetStatusInfo에서 사용하는 캐릭터의 방어능력치 텍스트를 구하는 함수 입니다.
        /// </summary>
        /// <param name="stats">캐릭터 데이터 스텟</param>
        /// <param name="increasedStats">증가시킬 스텟 타겟</param>
        /// <param name="texts">출력될 텍스트 배열 (개수 : 7)</param>
        /// <remarks>
        /// [0]체력 [1]방어력 [2]치명타회피(최대)% [3]상태이상저항(최대)% [4]블록확률(최대)% [5]블록시 방어 [6]회피확률(최대)%
        /// </remarks>
        public static void getTextDefenceAbility(AvatarStats stats, BaseStats increasedStats, UILabel[] texts)
        {
            // Fills seven labels, so texts must hold at least seven entries. HP and defense are
            // flat integers. Critical resist, mez resist, block and dodge are capped percentages.
            // Block absorb is an uncapped percentage.
            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString("HP"), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.maxHp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.maxHp);
            texts[0].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_defense")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.defense)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.defense);
            texts[1].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            // The MezResitst property name is used exactly as PropertyTable declares it.
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_criticalResistRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(stats.criticalResistRate, PropertyTable.rateAvatarStatMaxCriticalResist), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.criticalResistRate);
            texts[2].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_mezResistRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(stats.mezResistRate, PropertyTable.rateAvatarStatMaxMezResitst), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.mezResistRate);
            texts[3].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_blockRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(stats.blockRate, PropertyTable.rateAvatarStatMaxBlock), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.blockRate);
            texts[4].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_blockAbsorbRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            // Block absorb has no cap, so it is formatted directly. The rate is scaled to a
            // percent float and printed with G2, which keeps two significant digits; for example,
            // 0.123 gives "12%".
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(string.Format("{0:G2}%", Avatar.toStatsPercentFloat(stats.blockAbsorbRate))), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.blockAbsorbRate);
            texts[5].text = Avatar._abilityText.ToString();

            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_dodgeRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(stats.dodgeRate, PropertyTable.rateAvatarStatMaxDodge), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.dodgeRate);
            texts[6].text = Avatar._abilityText.ToString();
        }

        /// <summary>
        /// AvatarWidgetStatusInfo에서 사용하는 캐릭터의 기타항목 텍스트를 구하는 함수 입니다.
        /// </summary>
        /// <param name="stats">캐릭터 데이터 스텟</param>
        /// <param name="increasedStats">증가시킬 스텟 타겟</param>
        /// <remarks>현재 기타항목은 희귀드롭율만 존재합니다.</remarks>
        /// <returns>출력할 문자열</returns>
        public static string getTextEtcAbility(AvatarStats stats, BaseStats increasedStats)
        {
            // Reuses the shared buffer like the label builders but returns the text instead of
            // writing to a label. It currently produces a single rare-drop-rate row.
            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_rareDropRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            // The format is the same G2 percent as block absorb: 0.015 becomes 1.5, shown as
            // "1.5%".
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(string.Format("{0:G2}%", Avatar.toStatsPercentFloat(stats.rareDropRate))), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.rareDropRate);

            // ToString copies the text, so the next use of the buffer cannot alter the returned
            // string.
            return Avatar._abilityText.ToString();
        }

        /// <summary>
        /// AvatarWidgetStatusInfo에서 사용하는 캐릭터의 상세보기에 대한 스탯목록 텍스트를 리턴합니다.
        /// </summary>
        /// <param name="stats">캐릭터 데이터 스텟</param>
        /// <returns>출력할 문자열</returns>
        public static string getTextDetailAbility(AvatarStats stats)
        {
            // The deltas come from the stats object itself, so this overload needs no second stats
            // argument.
            BaseStats increasedStats = stats.increasedStats();

            // Unlike the label builders, the buffer is cleared only once here. All rows accumulate
            // into one multi-line string, with AppendLine between rows.
            Avatar._abilityText.Length = 0;
            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_strength")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.strength), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.strength]);
            // AppendLine adds Environment.NewLine after each row. The final magic-critical row
            // gets none, so the result has no trailing blank line.
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_dexterity")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.dexterity), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.dexterity]);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_condition")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.condition), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.condition]);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_intelligence")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.intelligence), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.intelligence]);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_wisdom")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.wisdom), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.wisdom]);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_charisma")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.charisma), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.charisma]);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_lucky")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getAbilityString(stats, Ability.lucky), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (float)increasedStats[Ability.lucky]);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString("HP"), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.maxHp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.maxHp);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString("CP"), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.maxCp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.maxCp);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_defense")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.defense)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.defense);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_blockRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            // These percentage rows go through toStatsPercent, which returns an int via
            // Stats.toInteger before the G2 format. They therefore show whole percentages, while
            // the status-screen builders print fractional ones.
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(string.Format("{0:G2}%", Avatar.toStatsPercent(stats.blockRate))), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.blockRate);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_blockAbsorbRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(string.Format("{0:G2}%", Avatar.toStatsPercent(stats.blockAbsorbRate))), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.blockAbsorbRate);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_dodgeRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(string.Format("{0:G2}%", Avatar.toStatsPercent(stats.dodgeRate))), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.dodgeRate);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_CriticalAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(string.Format("{0:G2}%", Avatar.toStatsPercent(stats.criticalRate))), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.criticalRate);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_blowRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(string.Format("{0:G2}%", Avatar.toStatsPercent(stats.blowRate))), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.blowRate);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_criticalResistRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            // Critical resist and mez resist keep the capped form here too, so they show "(MAX)"
            // when reached, while block, dodge, critical and blow rates in this listing do not.
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(stats.criticalResistRate, PropertyTable.rateAvatarStatMaxCriticalResist), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.criticalResistRate);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_mezResistRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getMaxStatsValueString(stats.mezResistRate, PropertyTable.rateAvatarStatMaxMezResitst), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.mezResistRate);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_rareDropRate")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(string.Format("{0:G2}%", Avatar.toStatsPercent(stats.rareDropRate))), new object[0]);
            Avatar.addIncreasedStatRatio(Avatar._abilityText, increasedStats.rareDropRate);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_physicalAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.physicalAp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.physicalAp);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_physicalCriticalAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.physicalCriticalAp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.physicalCriticalAp);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_magicAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.magicAp)), new object[0]);
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.magicAp);
            Avatar._abilityText.AppendLine();

            Avatar._abilityText.AppendFormat(Avatar.getStatsString(L10n.getText("txt_ui_ability_magicCriticalAp")), new object[0]);
            Avatar._abilityText.Append("  ");
            Avatar._abilityText.AppendFormat(Avatar.getStatsValueString(L10n.toIntString(stats.magicCriticalAp)), new object[0]);
            // This is the last row, so no AppendLine follows it.
            Avatar.addIncreasedStatPoint(Avatar._abilityText, (int)increasedStats.magicCriticalAp);

            return Avatar._abilityText.ToString();
        }

        /// <summary>
        /// nguitext를 이용해 색상을 변경시킨 문자열을 리턴합니다.
        /// </summary>
        /// <param name="text">색상을 변경시킬 문자열</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string getStatsString(object text)
        {
            // The argument is cast to string. A non-string argument throws InvalidCastException,
            // while null passes the cast and goes to Colors.makeColorNGUIText as is. The label
            // colour Colors.ability is distinct from the value colour used by getStatsValueString.
            return Colors.makeColorNGUIText((string)text, Colors.ability);
        }

        /// <summary>
        /// nguitext를 이용해 색상을 변경시킨 문자열을 리턴합니다.
        /// </summary>
        /// <param name="text">색상을 변경시킬 문자열</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string getStatsValueString(object text)
        {
            // This matches getStatsString except for the colour: Colors.abilityValue marks the
            // numeric part of a row.
            return Colors.makeColorNGUIText((string)text, Colors.abilityValue);
        }

        /// <summary>
        /// nguitext를 이용해 색상을 변경시킨 문자열을 리턴합니다.
        /// </summary>
        /// <param name="stats">능력치 - Abilities를 통해 능력치를 받아옵니다.</param>
        /// <param name="ability">받아올 스텟 종류</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string getAbilityString(object stats, Ability ability)
        {
            // stats must be an Abilities instance at runtime or the cast throws. The indexed value
            // goes float, then Stats.toInteger, then L10n.toIntString, so the display follows the
            // same integer conversion as the delta shown next to it.
            string abilityText = L10n.toIntString(Stats.toInteger((float)((Abilities)stats)[ability]));
            return Colors.makeColorNGUIText(abilityText, Colors.abilityValue);
        }

        /// <summary>
        /// 캐릭터 능력치의 최대 수치와 현재 수치를 이용하여 문자열을 리턴합니다.
        /// </summary>
        /// <param name="currValue">현재 값</param>
        /// <param name="maxValue">최대 값</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string getMaxStatsValueString(float currValue, float maxValue)
        {
            // Both arguments are fractions. A cap of 0.5 becomes 50 here, and the current value is
            // scaled the same way before the comparison.
            float maxRateValue = toStatsPercentFloat(maxValue);

            // The comparison is inclusive, so a rate exactly equal to the cap already counts as
            // maxed.
            if (toStatsPercentFloat(currValue) >= maxRateValue)
            {
                // Only the number is coloured; "%(MAX)" follows outside the colour markup. For
                // example, current 0.6 against cap 0.5 gives a gold "50.00" followed by "%(MAX)".
                return string.Format("{0}%(MAX)", Colors.makeColorNGUIText(string.Format("{0:F2}", maxRateValue), Colors.goldCoinColor));
            }

            // Below the cap the text is uncoloured with two fixed decimals. For example, 0.35
            // against cap 0.5 gives "35.00%".
            return string.Format("{0:F2}%", toStatsPercentFloat(currValue));
        }

        /// <summary>
        /// 증가되는 스탯 +- 문자열을 붙여서 필요에 따라 appendformat 거쳐서 문자열 버퍼에 들어감.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="point"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void addIncreasedStatPoint(object text, float point)
        {
            // The float is converted with Stats.toInteger first, so the int overload's zero check
            // and sign test apply to the converted value rather than to the raw float.
            addIncreasedStatPoint(text, Stats.toInteger(point));
        }

        /// <summary>
        /// 증가되는 스탯 +- 문자열을 붙여서 필요에 따라 appendformat 거쳐서 문자열 버퍼에 들어감.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="point"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void addIncreasedStatPoint(object text, int point)
        {

            // A zero delta adds nothing at all, not even the separating spaces, so unchanged stats
            // keep a bare "label  value" row.
            if (point == 0)
            {
                return;
            }

            string pointText;

            Color pointColor;
            // The sign selects both the arrow and the colour: up with Colors.itemUpper, down with
            // Colors.itemLower. The two leading spaces sit inside the coloured text. N0 keeps the
            // sign and adds group separators from the current culture, so 5 gives "  ▲ 5" and -3
            // gives "  ▼ -3".
            if (point > 0)
            {
                pointText = "▲";
                pointColor = Colors.itemUpper;
            }
            else
            {
                pointText = "▼";
                pointColor = Colors.itemLower;
            }

            ((StringBuilder)text).Append(Colors.makeColorNGUIText(string.Format("  {0} {1:N0}", pointText, point), pointColor));
        }

        /// <summary>
        /// 증가되는 스탯 어떤 % 표시
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void addIncreasedStatRatio(object text, float ratio)
        {
            // The ratio is a fraction scaled to percent and printed with G2. For example, 0.05
            // appends "▲ 5%" in the up colour, and -0.1 appends "▼ -10%" in the down colour. A
            // ratio of exactly 0 matches neither branch and appends nothing. Here the two spaces
            // are appended outside the colour markup.
            if (ratio > 0)
            {
                ((StringBuilder)text).Append("  ");
                ((StringBuilder)text).Append(Colors.makeColorNGUIText(string.Format("▲ {0:G2}%", ratio * 100), Colors.itemUpper));
            }
            else if (ratio < 0)
            {
                ((StringBuilder)text).Append("  ");
                ((StringBuilder)text).Append(Colors.makeColorNGUIText(string.Format("▼ {0:G2}%", ratio * 100), Colors.itemLower));
            }
        }

        /// <summary>
        /// 퍼센트로 표현한 데이터의 Float형을 리턴
        /// </summary>
        /// <param name="rate">표현할 데이터</param>
        /// <returns>Float형으로 변환된 결과</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static float toStatsPercentFloat(float rate)
        {
            // This is a plain scale by 100 with no rounding, so 0.257 becomes 25.7.
            return (rate * 100);
        }

        /// <summary>
        /// 퍼센트로 표현한 데이터의 Integer형을 리턴
        /// </summary>
        /// <param name="rate">표현할 데이터</param>
        /// <returns>Integer형으로 변환된 결과</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int toStatsPercent(float rate)
        {
            // This uses the same scaling, then Stats.toInteger, so callers get a whole number of
            // percent.
            return Stats.toInteger((rate * 100));
        }

        /// <summary>
        /// 레벨제한을 판단하는 함수
        /// </summary>
        /// <param name="type">레벨제한된 던전인지 판단</param>
        /// <returns>레벨제한을 판단.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool enoughLevelLimit(SceneSubType type)
        {
            // The check reads the account's active avatar, so it reflects whoever is active at
            // call time. Being exactly at the limit counts as enough.
            return (Singleton<Account>.instance.activeAvatar.currentLevel >= Etc.getLevelLimit(type));
        }

        /// <summary>
        /// 튜토리얼 소요제한을 판단
        /// </summary>
        /// <param name="targetStageType">진행하려는 스테이지 타입</param>
        /// <param name="targetCategory">진행하려는 스테이지가 어떤 튜토리얼 항목인지 판단</param>
        /// <returns>튜토리얼 진행가능여부</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool hasTutorialStageLimits(StageType.Value targetStageType, Protocol.TutorialCategory targetCategory)
        {
            // The tutorial limit applies only when the scene manager is already on the requested
            // stage type; on any other stage type this returns false straight away.
            if (MonoSingleton<SceneManager>.instance.currentStageType != targetStageType)
            {
                return false;
            }

            // Every category from value 0 up to and including targetCategory is checked by its
            // byte value. For a target of 3, categories 0, 1, 2 and 3 are checked.
            for (int i = 0; i <= (byte)targetCategory; i++)
            {
                // The first unplayed category in that range returns true, meaning the stage is
                // still limited. The result is false only when every earlier category and the
                // target itself have been played.
                if (!Singleton<Account>.instance.isPlayedTutorial((Protocol.TutorialCategory)(byte)i))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
