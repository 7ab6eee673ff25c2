/*
 * Wraps one equipment schema row and exposes its codes, type, grade and art names as typed
 * properties that are read from the row on every access. The category flags all come from
 * equipType through EquipType helpers, and equipPart is derived from the equip code. The
 * calculators combine row fields with caller-supplied level, grade and enchant values.
 * getAttackPoint and getDefensePoint also read an enhance row from EquipEnhanceTable.instance, and
 * they scale by grade through the private rate tables at the end of the class. getEquipmentScore
 * uses the template's own itemGrade instead of a parameter.
 */
using UnityEngine;
using Schemas;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public class EquipTemplate : BaseDataTemplate<equip_t>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EquipTemplate(equip_t entry)
            : base(entry)
        {
            initialize();
        }

        #region I/O
        /// <summary>
        /// Reloads the row from XML through the base class and then runs initialize, so this path
        /// ends in the same state as the constructor.
        /// </summary>
        public override void loadCSV(System.Xml.XmlElement xe)
        {
            // IO System
            base.loadCSV(xe);

            // Initialize
            initialize();
        }
        #endregion
        #region Properties
        public DataCode.Value equipCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)entry.equip_code; }
        }
        /// <summary>
        /// The part is not stored in the row; it is looked up from the equip code each time.
        /// </summary>
        public EquipPart.Value equipPart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                EquipPart.Value equipPart = EquipCode.getEquipPart(equipCode);
                return equipPart; }
        }
        public EquipType.Value equipType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (EquipType.Value)entry.equip_type; }
        }
        public ItemGrade.Value itemGrade
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ItemGrade.Value)entry.item_grade; }
        }
        public string atlasName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return entry.atlas_name; }
        }
        public string iconName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return entry.icon_name; }
        }
        public bool isWeapon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isWeapon(equipType); }
        }
        public bool isMainWeapon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isMainWeapon(equipType); }
        }
        public bool isSubWeapon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isSubWeapon(equipType); }
        }
        public bool isDoubleWeapon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isDoubleWeapon(equipType); }
        }
        public bool isRangedWeapon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isRangedWeapon(equipType); }
        }
        public bool isThrowWeapon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isThrowWeapon(equipType); }
        }
        public bool isArmor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isArmor(equipType); }
        }
        public bool isGear
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isGear(equipType); }
        }
        public bool isAccessary
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EquipType.isAccessary(equipType); }
        }
        /// <summary>
        /// True when the row names an asset; both null and empty names count as no asset.
        /// </summary>
        public bool hasAsset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return !string.IsNullOrEmpty(entry.asset_name); }
        }
        #endregion

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasTexture()
        {
            return !string.IsNullOrEmpty(entry.texture_name);
        }

        /// <summary>
        /// Returns 0 when no enhance row exists for the enchant code. Otherwise the value is the
        /// grade-scaled base plus a level term (gradeRate), added to an enchant bonus
        /// (enchantRate). Example: attack_point 10, level rate 2, level 3, additionBase 1,
        /// Masterpiece (1.1), additionRate 0.5. levelRate = (2+1)*2 = 6, gradeRate = (10+6)*1.1 =
        /// 17.6, enchantRate = (10+2*2)*1.1*0.5 = 7.7, and 25.3 goes to Stats.toInteger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getAttackPoint(int enchant, int level, ItemGrade.Value grade)
        {
            EquipEnhanceTemplate enhanceData = EquipEnhanceTable.instance.getTemplate((DataCode.Value)enchant);
            if (enhanceData == null)
                return 0;

            // Level 1 adds nothing from level; additionBase acts as extra levels, and it enters
            // only here.
            float levelRate = ((level - 1) + (int)enhanceData.additionBase) * entry.attack_point_level_rate;            // 攻撃力  = 基本値          + 素材レベル  * レベル補正値
            float gradeRate = (entry.attack_point + levelRate) * getAttackGradeLevelRate(grade);                        // グレード = 基本値＋レベル * レベル補正値 * グレード補正値
            // The enchant bonus is a fraction of the grade-scaled value computed without
            // additionBase, so raising additionBase does not raise this term.
            float enchantRate = (entry.attack_point + (level - 1) * entry.attack_point_level_rate) * getAttackGradeLevelRate(grade) * enhanceData.additionRate;
            float value = gradeRate + enchantRate;
            return Stats.toInteger(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getDefensePoint(int enchant, int level, ItemGrade.Value grade)
        {
            // Defense uses the enhance row at code enchant + 100 rather than at enchant itself, so
            // it reads a different row than getAttackPoint for the same enchant.
            EquipEnhanceTemplate enhanceData = EquipEnhanceTable.instance.getTemplate((DataCode.Value)(enchant + 100));
            if (enhanceData == null)
                return 0;

            // Same formula as attack, built from the defence fields and the steeper defence grade
            // table (up to 4.0 instead of 2.0).
            float levelRate = (level - 1 + (int)enhanceData.additionBase) * entry.defence_point_level_rate;             // 防御力  = 基本値          + 素材レベル  * レベル補正値
            float gradeRate = (entry.defence_point + levelRate) * getDefenceGradeLevelRate(grade);                      // グレード = 基本値＋レベル * レベル補正値 * グレード補正値
            float enchantRate = (entry.defence_point + (level - 1) * entry.defence_point_level_rate) * getDefenceGradeLevelRate(grade) * enhanceData.additionRate;
            float value = gradeRate + enchantRate;
            return Stats.toInteger(value);
        }


        /// <summary>
        /// Linear in level: at level 1 this is sell_cost, and each further level adds
        /// sell_cost_level_rate before Stats.toInteger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getSellCost(int level)
        {
            float level_calc = (level - 1) * entry.sell_cost_level_rate;
            float rate = entry.sell_cost + level_calc;
            return Stats.toInteger(rate);
        }

        /// <summary>
        /// Each grade tier is the previous tier times 1.4, converted to int at every step, so
        /// rounding compounds. For example, level 10 gives a levelScore of about 12, then about
        /// 16.8 for the next tier before conversion. The category multiplier is applied afterwards:
        /// armor 1.0, main weapon 1.3, sub weapon 0.9, gear 1.1 and accessory 0.8.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getEquipmentScore(int level)
        {
            int score = 0;
            int levelScore = Stats.toInteger(level * 1.2f);
            int masterpieceScore = Stats.toInteger(levelScore * 1.4f);
            int artifactScore = Stats.toInteger(masterpieceScore * 1.4f);
            int legendScore = Stats.toInteger(artifactScore * 1.4f);
            int mythicScore = Stats.toInteger(legendScore * 1.4f);

            // The checks run in this order and the first matching category wins. An item matching
            // none of them, or a grade outside the five listed, keeps a score of 0.
            if (isArmor)
            {
                ItemGrade.Value grade = itemGrade;

                switch (grade)
                {
                    case ItemGrade.Value.Normal: score = levelScore; break;
                    case ItemGrade.Value.Masterpiece: score = masterpieceScore; break;
                    case ItemGrade.Value.Artifact: score = artifactScore; break;
                    case ItemGrade.Value.Legend: score = legendScore; break;
                    case ItemGrade.Value.Mythic: score = mythicScore; break;
                }
            }
            else if (isMainWeapon)
            {
                ItemGrade.Value grade = itemGrade;

                switch (grade)
                {
                    case ItemGrade.Value.Normal: score = Stats.toInteger(levelScore * 1.3f); break;
                    case ItemGrade.Value.Masterpiece: score = Stats.toInteger(masterpieceScore * 1.3f); break;
                    case ItemGrade.Value.Artifact: score = Stats.toInteger(artifactScore * 1.3f); break;
                    case ItemGrade.Value.Legend: score = Stats.toInteger(legendScore * 1.3f); break;
                    case ItemGrade.Value.Mythic: score = Stats.toInteger(mythicScore * 1.3f); break;
                }
            }
            else if (isSubWeapon)
            {
                ItemGrade.Value grade = itemGrade;

                switch (grade)
                {
                    case ItemGrade.Value.Normal: score = Stats.toInteger(levelScore * 0.9f); break;
                    case ItemGrade.Value.Masterpiece: score = Stats.toInteger(masterpieceScore * 0.9f); break;
                    case ItemGrade.Value.Artifact: score = Stats.toInteger(artifactScore * 0.9f); break;
                    case ItemGrade.Value.Legend: score = Stats.toInteger(legendScore * 0.9f); break;
                    case ItemGrade.Value.Mythic: score = Stats.toInteger(mythicScore * 0.9f); break;
                }
            }
            else if (isGear)
            {
                ItemGrade.Value grade = itemGrade;

                switch (grade)
                {
                    case ItemGrade.Value.Normal: score = Stats.toInteger(levelScore * 1.1f); break;
                    case ItemGrade.Value.Masterpiece: score = Stats.toInteger(masterpieceScore * 1.1f); break;
                    case ItemGrade.Value.Artifact: score = Stats.toInteger(artifactScore * 1.1f); break;
                    case ItemGrade.Value.Legend: score = Stats.toInteger(legendScore * 1.1f); break;
                    case ItemGrade.Value.Mythic: score = Stats.toInteger(mythicScore * 1.1f); break;
                }
            }
            else if (isAccessary)
            {
                ItemGrade.Value grade = itemGrade;

                switch (grade)
                {
                    case ItemGrade.Value.Normal: score = Stats.toInteger(levelScore * 0.8f); break;
                    case ItemGrade.Value.Masterpiece: score = Stats.toInteger(masterpieceScore * 0.8f); break;
                    case ItemGrade.Value.Artifact: score = Stats.toInteger(artifactScore * 0.8f); break;
                    case ItemGrade.Value.Legend: score = Stats.toInteger(legendScore * 0.8f); break;
                    case ItemGrade.Value.Mythic: score = Stats.toInteger(mythicScore * 0.8f); break;
                }
            }

            return Stats.toInteger(score * 1.0f);
        }

        #endregion


        #region Others
        #endregion



        #region Implements
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void initialize() { }
        #endregion
        /// <summary>
        /// When GameManager reports isFirst as false, an invalid grade argument falls back to the
        /// template's own grade. Otherwise any unlisted grade gets the neutral rate 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float getAttackGradeLevelRate(ItemGrade.Value grade)
        {
            if (MonoSingleton<GameManager>.instance.isFirst == false && ItemGrade.isValid(grade) == false) { grade = itemGrade; }
            switch (grade)
            {
                case ItemGrade.Value.Normal:      return 1f;
                case ItemGrade.Value.Masterpiece: return 1.1f;
                case ItemGrade.Value.Artifact:    return 1.2f;
                case ItemGrade.Value.Legend:      return 1.5f;
                case ItemGrade.Value.Mythic:      return 2.0f;
            }
            return 1f;
        }
        /// <summary>
        /// Has the same fallback rule as the attack table, but defence rates grow faster, for
        /// example Legend is 3.0 here against 1.5 for attack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float getDefenceGradeLevelRate(ItemGrade.Value grade)
        {
            if (MonoSingleton<GameManager>.instance.isFirst == false && ItemGrade.isValid(grade) == false) { grade = itemGrade; }
            switch (grade)
            {
                case ItemGrade.Value.Normal:      return 1.0f;
                case ItemGrade.Value.Masterpiece: return 1.2f;
                case ItemGrade.Value.Artifact:    return 1.6f;
                case ItemGrade.Value.Legend:      return 3.0f;
                case ItemGrade.Value.Mythic:      return 4.0f;
            }
            return 1f;
        }
    }
}
