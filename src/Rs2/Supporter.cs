/*
 * Models a supporter avatar whose stats, default weapons, weapon types, portrait and attack point
 * type all come from an npc template. That template is looked up from the avatar's data code by
 * initialize. Server records (BaseSupporterInfo, SupporterInfo) or another Supporter fill in
 * equipment, experience, card count, state and the active skill through the update overloads. A
 * card count, clamped between zero and the consumable maximum, gates evolution. Evolution queries
 * rank the templates of the supporter's npc group by group index to find the base stage and the
 * cards spent on earlier stages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2.Protocol;

namespace Rs2
{

    [Serializable]
    public class Supporter : AvatarBase
    {

        private NpcTemplate _npcTemplate;
        /// <summary>
        /// Changed only through update, the copy path and the card methods below; increaseCardCount
        /// and decreaseCardCount clamp it, while setCardCount does not.
        /// </summary>
        public int cardCount { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        /// <summary>
        /// Null until a skill is built, or when the npc template names no valid supporter skill
        /// group.
        /// </summary>
        public Skill activeSkill { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
        public override EquipType.Value mainWeaponEquipType { [MethodImpl(MethodImplOptions.NoInlining)] get { return _npcTemplate.mainWeaponUseType; } }

        public override EquipType.Value subWeaponEquipType { [MethodImpl(MethodImplOptions.NoInlining)] get { return _npcTemplate.subWeaponUseType; } }

        public override string portaitName { [MethodImpl(MethodImplOptions.NoInlining)] get { return _npcTemplate.iconName; } }
        /// <summary>
        /// Derived from dataCode on every read, so it follows initialize whenever the npc code
        /// changes.
        /// </summary>
        public int supporterId { [MethodImpl(MethodImplOptions.NoInlining)] get { return NpcCode.getNpcGroupCode(dataCode); } }

        public int groupIndex { [MethodImpl(MethodImplOptions.NoInlining)] get { return NpcCode.getNpcGroupIndex(dataCode); } }

        public NpcTemplate npcTemplate { [MethodImpl(MethodImplOptions.NoInlining)] get { return _npcTemplate; } }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public Supporter() { }

        /// <summary>
        /// A supporter as the server record describes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Supporter(BaseSupporterInfo supporterInfo)
        {
            update(supporterInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Supporter(SupporterInfo supporterInfo)
        {
            update(supporterInfo);
        }

        /// <summary>
        /// A copy of supporter: the same npc, equipment, experience, cards, state and skill.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Supporter(Supporter supporter)
        {
            // initialize must come first: update(Supporter) copies equipment, experience, cards,
            // state and skill but never sets dataCode or loads the template.
            initialize(supporter.dataCode);
            update(supporter);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void initialize(DataCode.Value npcCode)
        {
            // Sets the code, the localized name and the template together, so every
            // template-backed override reflects the new npc.
            dataCode = npcCode;
            name = L10n.getDataCodeName(npcCode);
            _npcTemplate = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(dataCode);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override BaseStats getBaseStats()
        {
            return _npcTemplate.baseStats;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override DataCode.Value getDefaultMainWeaponCode()
        {
            return _npcTemplate.mainWeaponCode;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override DataCode.Value getDefaultSubWeaponCode()
        {
            return _npcTemplate.subWeaponCode;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override AttackPointType getAttackPointType()
        {
            return _npcTemplate.attackPointType;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public void update(BaseSupporterInfo supporterInfo)
        {
            bool levelChanged = false;

            // A new npc code reloads the template and forces a skill rebuild, since the skill
            // group comes from the template. With the same npc, the skill is rebuilt only when
            // none exists yet or the record's level differs.
            if (dataCode != supporterInfo.npcDataCode) {
                initialize(supporterInfo.npcDataCode);
                levelChanged = true;
            } else if (activeSkill == null) {
                levelChanged = true;
            } else if (activeSkill.level != supporterInfo.skillLevel) {
                levelChanged = true;
            }

            if (levelChanged) {
                updateActiveSkill(supporterInfo.skillLevel);
            }

            setEquipmentList(supporterInfo.equipments);

            // Experience is taken from the record on every call, whether or not the npc or skill
            // changed.
            initExp(supporterInfo.experience);
            syncPrevExp();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void update(SupporterInfo supporterInfo)
        {
            // Runs the shared record handling first; the card count and state exist only on
            // SupporterInfo.
            update(supporterInfo as BaseSupporterInfo);
            cardCount = supporterInfo.cardCount;

            setState(supporterInfo.state);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void update(Supporter supporter)
        {
            // Copies slot by slot, casting each array index to an EquipSlot value, so the slot
            // enum is expected to number slots from zero in array order.
            for (int i = 0; i < _equippedItems.Length; ++i) {
                _equippedItems[i] = supporter.getEquippedItem((EquipSlot.Value)i);
            }

            initExp(supporter.currentExperience);
            syncPrevExp();

            cardCount = supporter.cardCount;

            setState(supporter.state);

            // A source without a skill leaves this supporter's current skill in place; otherwise
            // the source's skill object is assigned without being rebuilt from the template.
            if(supporter.activeSkill != null) {
                activeSkill = supporter.activeSkill;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void increaseCardCount(int count)
        {
            // Caps at the consumable maximum instead of adding. For example, if that maximum were
            // 100, a count of 95 increased by 10 becomes 100.
            if(cardCount + count > PropertyTable.maxConsumableAmount) {
                cardCount = (int)PropertyTable.maxConsumableAmount;
            } else {
                cardCount += count;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void decreaseCardCount(int count)
        {
            // Floors at zero. For example, 3 decreased by 5 yields 0.
            cardCount -= count;
            if(cardCount < 0) {
                cardCount = 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setCardCount(int count)
        {
            cardCount = count;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setActiveSkillLevel(int level)
        {
            // Rebuilds only when no skill exists or the level differs, so repeated calls with the
            // same level keep the existing Skill.
            if (activeSkill == null || activeSkill.level != level) updateActiveSkill(level);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void evolute(DataCode.Value npcCode, BaseCharacter character)
        {
            // Switches to the new npc's template and name, then recomputes stats through
            // updateStats. The card count and active skill are left as they were.
            initialize(npcCode);
            updateStats(character, true, false);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isNewbie()
        {
            // True only when experience, level and card count are all at their floor values.
            return currentExperience <= 0 && currentLevel <= 1 && cardCount <= 0;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isEvolutionable()
        {
            if (_npcTemplate == null) {
                return false;
            }
            if (_npcTemplate.entry == null) {
                return false;
            }
            // Evolution needs at least the template's supporter_up cards; a missing template or
            // entry also returns false.
            if (cardCount < _npcTemplate.entry.supporter_up) {
                return false;
            }
            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isEvolved()
        {
            var list = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getGroupTemplates(_npcTemplate.npcGroupCode);

            if (0 >= list.Count) {
                return false;
            }

            // Orders the group by group index, so element 0 is the base stage.
            list.Sort((lhs, rhs) => lhs.npcGroupIndex.CompareTo(rhs.npcGroupIndex));

            // Any stage ranked above the lowest group index counts as evolved.
            return groupIndex > list[0].npcGroupIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool exchangableCurrentAvatarToEssence()
        {
            if (cardCount <= 0) {
                return false;
            } else {
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getExpectCountEvolvedCardsRevert()
        {
            int evolvedCardCount = 0;

            int groupCode = _npcTemplate.npcGroupCode;
            DataCode.Value npcCode = _npcTemplate.npcCode;
            List<NpcTemplate> templates = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getGroupTemplates(groupCode);

            if (0 >= templates.Count) {
                return 0;
            }

            templates.Sort((lhs, rhs) => lhs.npcGroupIndex.CompareTo(rhs.npcGroupIndex));
            // Sums supporter_up of every stage ranked before the current npc code. For example,
            // stages needing 10, 20 and 30 cards with the supporter at the third stage give 10 +
            // 20 = 30. If the current code is not in the list, all stages are summed.
            for (int i = 0; i < templates.Count; ++i) {
                NpcTemplate npcTemplate = templates[i];
                if (npcTemplate.npcCode == npcCode) {
                    break;
                }
                evolvedCardCount += (int)npcTemplate.entry.supporter_up;
            }

            return evolvedCardCount;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataCode.Value getBaseNpcCode()
        {
            int groupCode = _npcTemplate.npcGroupCode;
            List<NpcTemplate> templates = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getGroupTemplates(groupCode);
            // Returns the code of the lowest-index stage; an empty group yields Invalid.
            if (0 < templates.Count) {
                templates.Sort((lhs, rhs) => lhs.npcGroupIndex.CompareTo(rhs.npcGroupIndex));
                return templates[0].npcCode;
            }

            return DataCode.Value.Invalid;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateActiveSkill(int level)
        {
            DataCode.Value skillGroupCode = DataCode.Value.Invalid;
            if (_npcTemplate != null) {
                // Without a template, the skill group stays Invalid and the skill is cleared
                // below.
                skillGroupCode = _npcTemplate.getSupportersActiveSkill();
            }
            if (!DataCode.isValid(skillGroupCode)) {
                activeSkill = null;
                return;
            }

            SkillGroupTemplate skillGroupTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(skillGroupCode);
            SkillTemplate template = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.updateSupporterTemplate(skillGroupTemplate.skillGroupCode, level);
            // The skill is created in the Active category from the group template's code and the
            // requested level.
            activeSkill = new Skill(SkillCategory.Value.Active, skillGroupTemplate.skillGroupCode, level);
        }
    }
}
