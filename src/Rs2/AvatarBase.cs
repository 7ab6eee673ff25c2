/*
 * Holds an avatar's data on the client: experience and level, skills, equipped items, costume, and
 * the stats and battle power derived from them. Equipment lives in a slot-indexed array that
 * doEquip and doUnEquip update. getEquipments flattens that array into a reused list and adds
 * default weapons for empty weapon slots. updateStats feeds that list into avatarStats and can
 * then layer passive buffs on top. Battle power reads the same list and the cached level. The
 * compare methods swap a candidate into a slot, recompute stats and score, and then restore the
 * old item. Costume changes keep a backup copy so a shop preview can be undone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Rs2.Protocol;

namespace Rs2 {
    /// <summary>
    /// Data model base class for avatars.
    /// </summary>
    public abstract class AvatarBase {

        /// <summary>
        /// The state values setState takes, as numbers of AvatarState.Value.
        /// </summary>
        public static class State {
            /// <summary>
            /// Each constant is the integer value of the matching AvatarState.Value member, so it
            /// can be passed to setState and compared with state.
            /// </summary>
            public const int Normal = (int)AvatarState.Value.Normal;
            /// <summary>
            /// This is only another name for Normal and holds the same number.
            /// </summary>
            public const int CONDITION_NORMAL = Normal;
            public const int Expedition = (int)AvatarState.Value.Expedition;
        }

        /// <summary>
        /// The id property reads and writes this field directly, so both always hold the same
        /// value.
        /// </summary>
        public ulong avatarId;

        /// <summary>
        /// The learnable checks loop over this array without a null check on the array itself, so
        /// it should be assigned before they run.
        /// </summary>
        public Skill[] activeSkills;
        /// <summary>
        /// Starts as an empty array, so the passive loops find nothing to do until skills are
        /// assigned.
        /// </summary>
        public Skill[] passiveSkills = new Skill[0];
        public Skill[] transformActiveSkills;
        public Skill transformSkill;

        /// <summary>
        /// These per-job index lists are only cleared in the shown code, by clearActiveSkillIndices
        /// and clearPassiveSkillIndices.
        /// </summary>
        public List<int> baseJobActiveSkillsIndices = new List<int>();
        public List<int> firstJobActiveSkillsIndices = new List<int>();
        public List<int> secondJobActiveSkillsIndices = new List<int>();
        public List<int> thirdJobActiveSkillsIndices = new List<int>();
        public List<int> baseJobPassiveSkillsIndices = new List<int>();
        public List<int> firstJobPassiveSkillsIndices = new List<int>();
        public List<int> secondJobPassiveSkillsIndices = new List<int>();
        public List<int> thirdJobPassiveSkillsIndices = new List<int>();

        /// <summary>
        /// This list is reused by getEquipments: each call clears it and fills it again, and
        /// battle-power scoring reads whatever that call last left in it.
        /// </summary>
        private List<EquipmentItem> _equipItems;
        /// <summary>
        /// The array has one entry per valid equip slot and is indexed by the slot's integer value,
        /// so slot values must run from zero up without gaps.
        /// </summary>
        protected EquipmentItem[] _equippedItems = new EquipmentItem[EquipSlot.getEquipSlotListNotIncludingInvalid().Count];
        
        /// <summary>
        /// These codes track which data code is in the weapon slots. doEquip and doUnEquip keep
        /// them current, and setEquipmentList resets them.
        /// </summary>
        private DataCode.Value _mainWeaponCode;
        private DataCode.Value _subWeaponCode;

        public bool isInExpedition;

        #region Constructors & Destructors

        public AvatarBase() { }

        #endregion

        /// <summary>
        /// Empties all four job lists of active skill indices and leaves the skill arrays
        /// untouched.
        /// </summary>
        public void clearActiveSkillIndices() {
            baseJobActiveSkillsIndices.Clear();
            firstJobActiveSkillsIndices.Clear();
            secondJobActiveSkillsIndices.Clear();
            thirdJobActiveSkillsIndices.Clear();
        }

        /// <summary>
        /// Empties all four job lists of passive skill indices, the same way as the active variant.
        /// </summary>
        public void clearPassiveSkillIndices() {
            baseJobPassiveSkillsIndices.Clear();
            firstJobPassiveSkillsIndices.Clear();
            secondJobPassiveSkillsIndices.Clear();
            thirdJobPassiveSkillsIndices.Clear();
        }

        /// <summary>
        /// Returns true as soon as it finds a non-null active skill whose level is below 20. An
        /// empty array, or one holding only null or level-20-and-above skills, gives false.
        /// </summary>
        public bool isActiveSkillLearnable() {
            for(int i = 0, count = activeSkills.Length; i < count; ++i) {
                if(activeSkills[i] == null) {
                    continue;
                }
                if(activeSkills[i].level >= 20) {
                    continue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works like isActiveSkillLearnable, but the cap is 10. For example, passive levels {10,
        /// 9} give true, because the second skill is still below 10.
        /// </summary>
        public bool isPassiveSkillLearnable() {
            for(int i = 0, count = passiveSkills.Length; i < count; ++i) {
                if(passiveSkills[i] == null) {
                    continue;
                }
                if(passiveSkills[i].level >= 10) {
                    continue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works the same way as the active check, with the same cap of 20, but reads
        /// transformActiveSkills.
        /// </summary>
        public bool isTransformActiveSkillLearnable() {
            for(int i = 0, count = transformActiveSkills.Length; i < count; ++i) {
                if(transformActiveSkills[i] == null) {
                    continue;
                }
                if(transformActiveSkills[i].level >= 20) {
                    continue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subclasses supply the equip type of each weapon slot for their kind of avatar.
        /// </summary>
        public abstract EquipType.Value mainWeaponEquipType { get; }

        public abstract EquipType.Value subWeaponEquipType { get; }

        public abstract string portaitName { get; }

        /// <summary>
        /// updateStats reads this on every call as the level-independent base passed to
        /// avatarStats.initialize.
        /// </summary>
        protected abstract BaseStats getBaseStats();

        protected abstract DataCode.Value getDefaultMainWeaponCode();
        protected abstract DataCode.Value getDefaultSubWeaponCode();

        /// <summary>
        /// getCompareAttackPoint compares option and prefix attack types against this value, so the
        /// result decides which option bonuses count toward battle power.
        /// </summary>
        protected abstract AttackPointType getAttackPointType();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _name;
		/// <summary>
		/// 아바타의 이름
		/// </summary>
		public string name { [MethodImpl(MethodImplOptions.NoInlining)]get { return _name; } [MethodImpl(MethodImplOptions.NoInlining)]set { _name = value; } }

		/// <summary>
		/// This is another view of the public avatarId field, not a separate value.
		/// </summary>
		public ulong id { [MethodImpl(MethodImplOptions.NoInlining)]get { return avatarId; } [MethodImpl(MethodImplOptions.NoInlining)]set { avatarId = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private DataCode.Value _dataCode;
		/// <summary>
		/// 아바타의 데이터코드
		/// </summary>
		public DataCode.Value dataCode { [MethodImpl(MethodImplOptions.NoInlining)]get { return _dataCode; } [MethodImpl(MethodImplOptions.NoInlining)]protected set { _dataCode = value; } }

		/// <summary>
		/// This is only written through setState. isExpedition compares it with
		/// AvatarState.Value.Expedition.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int _state;
		/// <summary>
		/// 서비스 데이터 상태값
		/// </summary>
		public int state { [MethodImpl(MethodImplOptions.NoInlining)] get { return _state; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _state = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int _stateCode;
		/// <summary>
		/// 서비스 데이터 상태코드값
		/// </summary>
		public int stateCode { [MethodImpl(MethodImplOptions.NoInlining)]get { return _stateCode; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _stateCode = value; } }

		/// <summary>
		/// 원정 상태인지를 나타낸다.
		/// </summary>
		public bool isExpedition {
            // Reads the state set through setState. It does not read the isInExpedition field.
            get{ return (AvatarState.Value)state == AvatarState.Value.Expedition; }
        }

		public bool isPlayer {
            // The avatar counts as a player or a supporter depending on the code type that
            // DataCode.getCodeType extracts from dataCode. Any other code type makes both false.
            get { return DataCode.getCodeType(dataCode) == CodeType.Value.Player; }
        }

		public bool isSupporter {
            get { return DataCode.getCodeType(dataCode) == CodeType.Value.Npc; }
        }

        /// <summary>
        /// 공용 커뮤니케이션을 위한 이름입니다.
        /// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string _portraitCommunicationName;
		public string portraitCommunitcationName { [MethodImpl(MethodImplOptions.NoInlining)]get { return _portraitCommunicationName; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _portraitCommunicationName = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private AvatarStats _avatarStats = new AvatarStats();
		/// <summary>
		/// 아바타 스탯
		/// </summary>
		public AvatarStats avatarStats { [MethodImpl(MethodImplOptions.NoInlining)]get { return _avatarStats; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _avatarStats = value; } }

		// current exp
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private ulong _currentExperience;
		/// <summary>
		/// initExp, setExp and gainExp write this value, and the level, the ratio and the exp
		/// template are all derived from it on demand.
		/// </summary>
		public ulong currentExperience { [MethodImpl(MethodImplOptions.NoInlining)]get { return _currentExperience; } [MethodImpl(MethodImplOptions.NoInlining)] private set { _currentExperience = value; } }
        /// <summary>
        /// This holds the experience from before the latest setExp or gainExp, so prevLevel and
        /// prevExpRatio can show the state before a gain next to the state after it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ulong _prevExperience;
		public ulong prevExperience { [MethodImpl(MethodImplOptions.NoInlining)]get { return _prevExperience; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _prevExperience = value; } }

        /// <summary>
        /// Sets the current experience without moving the old value into prevExperience, unlike
        /// setExp and gainExp.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void initExp(ulong exp) {
            currentExperience = exp;
        }

		// level is reverse proxy by exp
		private int _level = 1;
		/// <summary>
		/// Zero experience always reads as level 1. Otherwise the level comes from the exp template
		/// that matches currentExperience, and it is written back into _level. Battle-power scoring
		/// reads _level, so it only sees the new level once this getter has run, or once setLevel
		/// has been called.
		/// </summary>
		public int currentLevel {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				if(currentExperience == 0) {
					return 1;
				}
				else if(_level == expTemplate.level) {
					return expTemplate.level;
				}
				else {
					// This write-back keeps _level in step with the experience-derived level for
					// the scoring methods that read the field directly.
					_level = expTemplate.level;
					return expTemplate.level;
				}
			}
		}
        /// <summary>
        /// Unlike currentLevel, this has no zero-experience special case: it always takes the level
        /// from the template matching prevExperience.
        /// </summary>
        public int prevLevel {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return prevExpTemplate.level; }
        }

        /// <summary>
        /// Gives the progress through the current level as a fraction. For example, minExp 100,
        /// maxExp 300 and current 200 give (200-100)/(300-100) = 0.5.
        /// </summary>
        public float currentExpRatio {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
                // At the maximum level the ratio is reported as 0 rather than computed.
                if(expTemplate.level == PropertyTable.maxAvatarLevel) {
                    return 0;
                }

                // edge case division by zero
                if(expTemplate.maxExp - expTemplate.minExp <= 0) {
                    return 0;
                }

                // The numerator assumes currentExperience is at least the template's minExp, which
                // holds when the template was chosen by that same experience value.
                return ((float)(currentExperience - expTemplate.minExp)) / ((float)(expTemplate.maxExp - expTemplate.minExp));
            }
        }
        /// <summary>
        /// This mirrors currentExpRatio but uses prevExperience and its template. Together they let
        /// a bar be drawn before and after a gain.
        /// </summary>
        public float prevExpRatio {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
                if(prevExpTemplate.level == PropertyTable.maxAvatarLevel) {
                    return 0;
                }

                // edge case division by zero
                if(prevExpTemplate.maxExp - prevExpTemplate.minExp <= 0) {
                    return 0;
                }

                return ((float)(prevExperience - prevExpTemplate.minExp)) / ((float)(prevExpTemplate.maxExp - prevExpTemplate.minExp));
            }
        }

		/// <summary>
		/// This is only set through setBattlePower. getCurrentBattlePower computes a fresh value
		/// and does not update this cache.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int _cachedBattlePower;
		public int cachedBattlePower { [MethodImpl(MethodImplOptions.NoInlining)]get { return _cachedBattlePower; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _cachedBattlePower = value; } }

        /// <summary>
        /// Looks up the template on every read, with no caching, so it always follows the current
        /// experience value.
        /// </summary>
        private ExpTemplate expTemplate {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ExpTable.instance.getTemplateByExp(currentExperience); }
        }
        private ExpTemplate prevExpTemplate {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ExpTable.instance.getTemplateByExp(prevExperience); }
        }

        /// <summary>
        /// Holds the code last recorded by doEquip for a main weapon, or Invalid after an unequip
        /// or a reset in setEquipmentList. It never holds a default weapon's code.
        /// </summary>
        public DataCode.Value mainWeaponCode {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return _mainWeaponCode; }
        }

        public DataCode.Value subWeaponCode {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return _subWeaponCode; }
        }

        #region Costume Properties

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool _isCostumeHide;
		public bool isCostumeHide { [MethodImpl(MethodImplOptions.NoInlining)]get { return _isCostumeHide; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _isCostumeHide = value; } }

        /// <summary>
        /// 의상 데이터 코드 값이 아닌 의상 그룹을 나타낸다.
        /// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int _currentCostumeGroup;
		/// <summary>
		/// This holds a costume group, not an item code. A value of 0 means no costume, as
		/// setCurrentCostume shows.
		/// </summary>
		public int currentCostumeGroup { [MethodImpl(MethodImplOptions.NoInlining)]get { return _currentCostumeGroup; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _currentCostumeGroup = value; } }

		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private CostumeItem _currentCostumeItem;
		public CostumeItem currentCostumeItem { [MethodImpl(MethodImplOptions.NoInlining)]get { return _currentCostumeItem; } [MethodImpl(MethodImplOptions.NoInlining)]private set { _currentCostumeItem = value; } }

        #endregion

        //---

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateStats(BaseCharacter character = null, bool withPassiveBuffs = false, bool isDual = false) {
            // Rebuilds avatarStats from level, base stats, equipment (default weapons included),
            // the maximum-HP rate, the supporter bonus and achievement bonuses. Passive buffs are
            // applied only when a character is given and withPassiveBuffs is true. Each call
            // rebuilds the equipment list that battle-power scoring reads.
            List<EquipmentItem> equips = getEquipments();
            CostumeItem costume = currentCostumeItem;
            BaseStats baseStats = getBaseStats();

            // Without a character the maximum-HP rate stays 0.
            float maxHpRate = 0f;
            if(character != null) {
                maxHpRate = character.getFinalMaxHpRate();
            }

            // The level passed in comes from currentLevel, so this call also refreshes the cached
            // _level that the scoring methods use afterwards.
            avatarStats.initialize(currentLevel, baseStats, equips, maxHpRate, getRepresentativeSupporterBonus(), getAchievementBonusStats());

            // Both early returns leave avatarStats as plain initialized stats, with no skill,
            // equipment, costume or extra passive effects.
            if(character == null) {
                return;
            }
            if(!withPassiveBuffs) {
                return;
            }
            updateStatsByPassiveBuffs(character, equips, costume, character.getExtraBuffs());
        }

		#region Equipments

		/// <summary>
		/// An invalid slot gives null instead of indexing the array. A valid but empty slot also
		/// gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EquipmentItem getEquippedItem(EquipSlot.Value equipSlot) {
            if(!EquipSlot.isValid(equipSlot)) {
                return null;
            }
            // The slot's integer value is used directly as the array index.
            return _equippedItems[(int)equipSlot];
        }

		/// <summary>
		/// Searches the slots in order and returns the first item with a matching itemId, or null.
		/// Default weapons never match, because they are not stored in the array.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EquipmentItem getEquippedItemByItemId(ulong itemId) {
            for(int i = 0, count = _equippedItems.Length; i < count; ++i) {
                if(_equippedItems[i] == null) {
                    continue;
                }
                if(_equippedItems[i].itemId != itemId) {
                    continue;
                }
                return _equippedItems[i];
            }
            return null;
        }

		/// <summary>
		/// 해당 아이템 ID가 어떤 슬롯에 착용되어 있는지를 구한다. 만약 착용되어 있지 않다면 <see cref="Rs2.EquipSlot.Value.Invalid"/>를 반환한다.
		/// </summary>
		/// <param name="itemId"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EquipSlot.Value getItemSlot(ulong itemId) {
            for(int i = 0, count = _equippedItems.Length; i < count; ++i) {
                if(_equippedItems[i] == null) {
                    continue;
                }
                if(_equippedItems[i].itemId != itemId) {
                    continue;
                }
                // The array index is turned back into a slot value. This relies on the same
                // slot-to-index mapping used when storing items.
                return (EquipSlot.Value)i;
            }
            return EquipSlot.Value.Invalid;
        }


		/// <summary>
		/// Replaces all equipped items with the given list. A null list leaves the current
		/// equipment as it is, while an empty list unequips everything.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setEquipmentList(List<ItemInfo> equipmentList) {
            if(equipmentList == null) {
                return;
            }

            // All slots and both weapon codes are cleared first. Without this, items absent from
            // the new list would stay equipped.
            Array.Clear(_equippedItems, 0, _equippedItems.Length);

            _mainWeaponCode = DataCode.Value.Invalid;
            _subWeaponCode = DataCode.Value.Invalid;

            for(int i = 0, count = equipmentList.Count; i < count; ++i) {
                ItemInfo itemInfo = equipmentList[i];
                if(itemInfo == null) {
                    continue;
                }

                // Entries whose item code has no equip template are skipped, so addEquipment and
                // newEquip only see codes the equip table knows.
                EquipTemplate template = EquipTable.instance.getTemplate(itemInfo.itemDataCode);
                if(template != null) {
					addEquipment(itemInfo);
                }
            }
        }

		/// <summary>
		/// Builds the item and places it in the slot named by itemInfo.equipSlot. Then it copies
		/// enchant, level-up count, rarity, both prefixes and options onto the placed item. Nothing
		/// is copied if placement failed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void addEquipment(ItemInfo itemInfo) {
            EquipmentItem item = newEquip(itemInfo);
            if(item == null) {
                return;
            }

            // These values are set after doEquip has put the item in its slot. Because the array
            // holds the same object, the slot sees them.
            item.enchant = (int)itemInfo.enchant;
            item.levelup_count = itemInfo.levelup_count;
            item.rarity = itemInfo.getRarity();
			// Prefix positions 0 and 1 are always filled from the item info's first and second
			// prefix fields, whatever their values.
			item.prefixSlot.attachPrefix(0, new Prefix(itemInfo.prefixCode1, itemInfo.blessed1));
			item.prefixSlot.attachPrefix(1, new Prefix(itemInfo.prefixCode2, itemInfo.blessed2));
            item.setOptions(itemInfo);
        }

		/// <summary>
		/// 비어 있는 링 슬롯을 반환하되, 왼쪽->오른쪽 순서로 체크한다.
		/// </summary>
		/// <returns>The valid ring equip slot.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EquipSlot.Value getValidRingEquipSlot() {
            // Gives the left ring slot if it is empty, otherwise the right one if that is empty.
            // When both are taken it falls back to the left slot, so that ring is the one
            // replaced.
            EquipmentItem targetItem = getEquippedItem(EquipSlot.Value.LeftRing);
            if(targetItem == null) {
                return EquipSlot.Value.LeftRing;
            }
            targetItem = getEquippedItem(EquipSlot.Value.RightRing);
            if(targetItem == null) {
                return EquipSlot.Value.RightRing;
            }
            return EquipSlot.Value.LeftRing;
        }

		/// <summary>
		/// Makes a new EquipmentItem from the item info and its equip template and puts it straight
		/// into its slot. It returns what doEquip returns, which is null for an invalid code or
		/// slot.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EquipmentItem newEquip(ItemInfo itemInfo) {
            EquipTemplate template = EquipTable.instance.getTemplate(itemInfo.itemDataCode);
            
            // The arguments are itemId, template, level, lock state, rarity and revision point.
            // getEquipments uses the same order for default weapons.
            InventoryItem newItem = new EquipmentItem(itemInfo.itemId, template, itemInfo.level,
                itemInfo.lockState, itemInfo.getRarity(), itemInfo.revisionPoint);
            // The slot is written here, so this method both builds and equips the item.
            return doEquip(newItem, itemInfo.equipSlot);
        }

		/// <summary>
		/// Equips each entry's item from the inventory into its slot with isEquipNow set to true. A
		/// null list does nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void equip(List<EquipInfo> equips, Inventory inventory) {
            if(equips == null) {
                return;
            }

            // Each equip call returns any item already in that slot to the inventory first, so
            // later entries for the same slot replace earlier ones.
            for(int i=0, count = equips.Count; i<count; ++i) {
                EquipInfo equipInfo = equips[i];
                equip(inventory.getItemByItemId(equipInfo.itemId), equipInfo.equipSlot, inventory, true);
            }
        }

		/// <summary>
		/// Plays the equip sound and puts the item in the slot. Any item already there goes back to
		/// the inventory first. The new item is then removed from the inventory.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void equip(InventoryItem item, EquipSlot.Value equipSlot, Inventory inventory, bool isEquipNow = false) {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");
            EquipmentItem oldEquipment = getEquippedItem(equipSlot);
            // The old item is added to the inventory before its slot is cleared. Both branches
            // then equip the new item and only afterwards remove it from the inventory.
            if(oldEquipment != null) {
                inventory.addItem(oldEquipment);
                doUnEquip(equipSlot);
                doEquip(item, equipSlot, isEquipNow);
                inventory.removeItem(item);
            } else {
                doEquip(item, equipSlot, isEquipNow);
                inventory.removeItem(item);
            }
        }

		/// <summary>
		/// Plays the take-off sound even when the slot is empty. Only an occupied slot returns its
		/// item to the inventory and is cleared.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unequip(EquipSlot.Value equipSlot, Inventory inventory) {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
			EquipmentItem oldEquipment = getEquippedItem(equipSlot);
			if(oldEquipment != null) {
				inventory.addItem(oldEquipment);
                doUnEquip(equipSlot);
            }
        }

        /// <summary>
        /// Returns the shared _equipItems list, not a copy: it is cleared and refilled on every
        /// call, so a caller holding it sees it change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<EquipmentItem> getEquipments() {
			// The list is made once with room for 10 items and reused after that.
			if(_equipItems != null) {
				_equipItems.Clear();
            } else {
				_equipItems = new List<EquipmentItem>(10);
            }

            // Equipped items are added in slot order, followed by at most one default main weapon
            // and one default sub weapon.
            for(int i = 0, len = _equippedItems.Length; i < len; ++i) {
                if(_equippedItems[i] != null) {
					EquipmentItem curItem = _equippedItems[i];
					_equipItems.Add(curItem);
                }
            }

			// A default main weapon is added only when the main slot is empty or holds an invalid
			// code, the subclass gives a valid default code, and the equip table has a template
			// for it.
			DataCode.Value defaultMainDataCode = getDefaultMainWeaponCode();
            DataCode.Value mainWeaponDataCode = DataCode.Value.Invalid;
            if(_equippedItems[(int) EquipSlot.Value.MainWeapon] != null) {
                mainWeaponDataCode = _equippedItems[(int)EquipSlot.Value.MainWeapon].itemCode;
            }
            if(!DataCode.isValid(mainWeaponDataCode) && DataCode.isValid(defaultMainDataCode)) {
                EquipTemplate equipTemplate = EquipTable.instance.getTemplate(defaultMainDataCode);
                if(equipTemplate != null) {
                    EquipmentItem defaultWeapon = new EquipmentItem(0, equipTemplate, 1, 0, 1, 0);
                    defaultWeapon.isDefaultItem = true;
					_equipItems.Add(defaultWeapon);
                }
            }

			DataCode.Value defaultSubDataCode = getDefaultSubWeaponCode();
			DataCode.Value subWeaponDataCode = DataCode.Value.Invalid;
			if(_equippedItems[(int)EquipSlot.Value.SubWeapon] != null) {
                subWeaponDataCode = _equippedItems[(int)EquipSlot.Value.SubWeapon].itemCode;
            }
            if(!DataCode.isValid(subWeaponDataCode) && DataCode.isValid(defaultSubDataCode)) {
				EquipTemplate equipTemplate = EquipTable.instance.getTemplate(defaultSubDataCode);
				if(equipTemplate != null) {
					EquipmentItem defaultWeapon = new EquipmentItem(0, equipTemplate, 1, 0, 1, 0);
					defaultWeapon.isDefaultItem = true;
					_equipItems.Add(defaultWeapon);
				}
            }

			return _equipItems;
        }
        /// <summary>
        /// 현재 착용중인 장비와 새로운 장비를 비교하여 변동치를 반환합니다. 새로운 값이 크다면 양수, 작다면 음수, 무시해도 된다면 0.
        /// </summary>
        /// <param name="newItem">New item.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int compareEquipped(EquipmentItem newItem, EquipSlot.Value targetSlot) {
            // A null candidate compares as 0.
            if(newItem == null) {
                return 0;
            }

            EquipTemplate newTemplate = newItem.itemTemplate;

            int compareBase = 0;

            // With the target slot empty, the candidate's raw attack value (for attack-stat
            // weapons) or defense value is returned, so any real item compares as a gain.
            EquipmentItem equipped = getEquippedItem(targetSlot);
            if(equipped == null) {
                // The candidate's own equip type decides between attack and defense in this
                // branch.
                if(EquipSlot.isWeaponHasAttackPointAsMainStat(newTemplate.equipType)) {
                    return newTemplate.getAttackPoint(newItem.enchant, newItem.level, newItem.grade);
                } else {
                    return newTemplate.getDefensePoint(newItem.enchant, newItem.level, newItem.grade);
                }
            }

            EquipTemplate equippedTemplate = equipped.itemTemplate;

            // Once an item is equipped, the equipped item's type picks the stat. For example, a
            // new attack value of 120 against an equipped 100 returns 20.
            if(EquipSlot.isWeaponHasAttackPointAsMainStat(equippedTemplate.equipType)) {
                compareBase = newTemplate.getAttackPoint(newItem.enchant, newItem.level, newItem.grade)
                    - equippedTemplate.getAttackPoint(equipped.enchant, equipped.level, equipped.grade);
            } else {
                compareBase = newTemplate.getDefensePoint(newItem.enchant, newItem.level, newItem.grade)
                    - equippedTemplate.getDefensePoint(equipped.enchant, equipped.level, equipped.grade);
            }

            return compareBase;
        }

		/// <summary>
		/// Compares the candidate against whatever is in the slot now, by trial-equipping each one
		/// in turn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int compareEquipmentBattlePower(BaseCharacter character, EquipmentItem item, EquipSlot.Value equipSlot) {
            EquipmentItem oldItem = getEquippedItem(equipSlot);

            return compareEquipmentBattlePower(character, item, oldItem, equipSlot);
        }

        /// <summary>
        /// Compares the ring battle power between left and right.
        /// </summary>
        /// <returns>Minus则Right优，Plus则Left优。</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int compareRingsBattlePower(BaseCharacter character, EquipmentItem newItem) {
			// Each half of the difference is the candidate's gain over one current ring. A
			// positive result means replacing the left ring helps more, and an empty ring slot is
			// scored with that slot emptied.
			EquipmentItem left = getEquippedItem(EquipSlot.Value.LeftRing);
			EquipmentItem right = getEquippedItem(EquipSlot.Value.RightRing);

			// Each call to compareEquipmentBattlePower runs four updateStats passes, so this
			// method runs eight in total.
			return compareEquipmentBattlePower(character, newItem, left, EquipSlot.Value.LeftRing) -
                compareEquipmentBattlePower(character, newItem, right, EquipSlot.Value.RightRing);
        }

        /// <summary>
        /// Compares the equipment battle power.
        /// </summary>
        /// <returns>양수면 new가 우위, 음수면 old가 우위입니다.</returns>
        /// <param name="character">Character.</param>
        /// <param name="newItem">New item.</param>
        /// <param name="oldItem">Old item.</param>
        /// <param name="equipSlot">Equip slot.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int compareEquipmentBattlePower(BaseCharacter character, EquipmentItem newItem, EquipmentItem oldItem, EquipSlot.Value equipSlot) {
            // Each side is the full battle power with that item trial-equipped in the slot. A null
            // item scores the slot as empty, and default weapons fill in where they apply.
            int result = getChangedBattlePower(character, newItem, equipSlot) - getChangedBattlePower(character, oldItem, equipSlot);

            return result;
        }

        /// <summary>
        /// Scores each item in the slot its own getEquipSlot gives, so the two items can be in
        /// different slots. Each score is the whole-avatar battle power with that one swap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public int compareEquipmentBattlePower(BaseCharacter character, EquipmentItem leftItem, EquipmentItem rightItem) {
			// Both items are dereferenced here, so neither can be null in this overload.
			EquipSlot.Value leftTestSlot = leftItem.getEquipSlot();
			EquipSlot.Value rightTestSlot = rightItem.getEquipSlot();

			return getChangedBattlePower(character, leftItem, leftTestSlot) - 
                getChangedBattlePower(character, rightItem, rightTestSlot);
		}

		#endregion

		#region BattlePower

		/// <summary>
		/// Adds the character, equipment, costume-prefix and costume scores as floats, then
		/// converts the total once with Stats.toInteger.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int getCurrentBattlePower() {
			// getEquipScore reads the list that getEquipments built last, so this should follow an
			// updateStats or getEquipments call. getChangedBattlePower does this for each trial.
			int score = Stats.toInteger(getCharacterScore() + getEquipScore() + getCostumePrefixScore() + getCostumeScore());
			return score;
        }

		/// <summary>
		/// Computes cached level times a per-level factor times the grade from the template stored
		/// under the invalid code. For example, a player at level 10 with template grade 2 scores
		/// 10 * 25 * 2 = 500.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getCharacterScore() {
			DataCode.Value code = DataCode.Value.Invalid;
            AvatarBattlepowerTemplate template = AvatarBattlepowerTable.instance.getTemplate(code);

			// Players use a factor of 25. Supporters use the value NpcCode.getNpcGroupIndex gives
			// for their data code.
			int defaultScore = 25;
			if(isSupporter) {
				defaultScore = NpcCode.getNpcGroupIndex(dataCode);
			}

            // This reads _level, which currentLevel or setLevel keeps, not experience directly.
            return _level * defaultScore * template.grade;
        }

		/// <summary>
		/// For each listed item, including default weapons, this adds the base score, the option
		/// score and the prefix score. Items of grade 5 or more also get a myth-option score.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getEquipScore() {
			float score = 0f;
			for(int i = 0, count = _equipItems.Count; i < count; ++i) {
				EquipmentItem curItem = _equipItems[i];
				score += getEquipScore(curItem);

				// Only items whose grade is at least 5 have their fourth option slot scored as a
				// myth option.
				if((int)curItem.grade >= 5) {
					score += getMythOptionScore(curItem);
				}

				score += getEquipOptionScore(curItem);
				score += getPrefixScore(curItem);
			}
			return score;
		}

		/// <summary>
		/// Base score is level * grade * template.grade + level * enchant * template.enhance. For
		/// example, level 10, grade 3 and enchant 5 with template grade 2 and enhance 1 give 60 +
		/// 50 = 110.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getEquipScore(EquipmentItem curItem) {
            DataCode.Value code = (DataCode.Value) CodeType.Value.Equipment;
            AvatarBattlepowerTemplate template = AvatarBattlepowerTable.instance.getTemplate(code);

            // An item with zero enchant gets only the grade term.
            return curItem.level * (int)curItem.grade * template.grade + curItem.level * curItem.enchant * template.enhance;
        }

		/// <summary>
		/// Scores the option in slot index 3 from its grade, its myth addition rate and, where the
		/// attack type matches, a multiplier bonus. Without a myth template it scores 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getMythOptionScore(EquipmentItem curItem) {
            // first grade option
            DataCode.Value code = (DataCode.Value) CodeType.Value.Mythoption;
            AvatarBattlepowerTemplate template = AvatarBattlepowerTable.instance.getTemplate(code);

            float score = 0f;
            // Index 3 is the myth-option position. getEquipOptionScore reads only indices 0 to 2.
            DataCode.Value optionCode = curItem.options[3];

            EquipOptionTemplate optionTemplate = EquipOptionTable.instance.getTemplate(optionCode);
            MythOptionTemplate mythOptionTemplate = MythOptionTable.instance.getTemplate(optionCode);

            if(mythOptionTemplate == null) {
                return 0;
            }

            // The raw option grade goes through getOptionGrade, so grade value 99 scores as 5 and
            // 98 scores as 0.
            int optionGrade = getOptionGrade(optionTemplate.entry.equip_option_grade);

			// The rate gets 1 added before scaling. For example, level 10, option grade 5,
			// template grade 2, addition rate 0.5 and enhance 4 give 100 + 60 = 160.
			score += curItem.level * optionGrade * template.grade + curItem.level * (mythOptionTemplate.additionRate + 1) * template.enhance;
            if(getCompareAttackPoint(optionTemplate.attackPointType)) {
                score += curItem.level * optionTemplate.battlepowerMultiplication;
            }

            return score;
        }

		/// <summary>
		/// Adds level * mapped option grade * template.grade for each filled option among the first
		/// three. Options whose attack type counts also add level * multiplier.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getEquipOptionScore(EquipmentItem curItem) {
            DataCode.Value code = (DataCode.Value) CodeType.Value.Option;
            AvatarBattlepowerTemplate template = AvatarBattlepowerTable.instance.getTemplate(code);

            float equipScore = 0f;

            // The loop stops at three and ignores the rest of the options array. A zero code or
            // one missing from the option table adds nothing.
            for(int i = 0, count = 3; i < count; ++i) {
                if(curItem.options[i] == 0) {
                    continue;
                }

                DataCode.Value optionCode = curItem.options[i];
                EquipOptionTemplate optionTemplate = EquipOptionTable.instance.getTemplate(optionCode);

                if(optionTemplate == null) {
                    continue;
                }

				int optionGrade = getOptionGrade(optionTemplate.entry.equip_option_grade);
				equipScore += curItem.level * optionGrade * template.grade;
                if(getCompareAttackPoint(optionTemplate.attackPointType)) {
					equipScore += curItem.level * optionTemplate.battlepowerMultiplication;
                }
            }
			return equipScore;
        }

		/// <summary>
		/// Scores up to two filled prefix positions per item, each by level * prefix grade *
		/// template.grade. Prefixes whose attack type counts add level * multiplier on top.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getPrefixScore(EquipmentItem curItem) {
            DataCode.Value code = (DataCode.Value) CodeType.Value.Prefix;
            AvatarBattlepowerTemplate template = AvatarBattlepowerTable.instance.getTemplate(code);

            float score = 0f;
            Prefix curPrefix;

			for(int i=0, count=2; i<count; ++i) {
				if(!curItem.prefixSlot.isPrefixSlotIsFilled(i)) {
					continue;
				}
				curPrefix = curItem.prefixSlot.prefix[i];

                // The prefix code goes through int to reach DataCode.Value for the table lookup.
                // Codes with no template are skipped.
                DataCode.Value prefixCode = (DataCode.Value)(int)curPrefix.prefixCode;
                PrefixTemplate prefixTemplate = PrefixTable.instance.getTemplate(prefixCode);

                if(prefixTemplate == null) {
					continue;
                }
                int convertedOptionGrade = prefixTemplate.grade;
				score += curItem.level * convertedOptionGrade * template.grade;

                if(getCompareAttackPoint(prefixTemplate.attackPointType)) {
                    score += curItem.level * prefixTemplate.battlepowerMultiplication;
                }
			}
            return score;
        }

		/// <summary>
		/// Costume prefixes are scored only for an upgraded costume. They use the avatar's cached
		/// level, since a costume has no level of its own, and otherwise follow the same formula as
		/// equipment prefixes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getCostumePrefixScore() {
			DataCode.Value prefixDataCode = (DataCode.Value)CodeType.Value.Prefix;
			AvatarBattlepowerTemplate template = AvatarBattlepowerTable.instance.getTemplate(prefixDataCode);
            float score = 0f;

            // A missing costume and a non-upgraded costume both score 0.
            if(currentCostumeItem == null) {
                return score;
            }

            if(currentCostumeItem.isUpgraded == false) {
                return score;
            }

			for(int i = 0, count = 2; i < count; ++i) {
				if(!currentCostumeItem.prefixSlot.isPrefixSlotIsFilled(i)) {
					continue;
				}
				Prefix curPrefix = currentCostumeItem.prefixSlot.prefix[i];

				DataCode.Value prefixCode = (DataCode.Value)(int)curPrefix.prefixCode;
				PrefixTemplate prefixTemplate = PrefixTable.instance.getTemplate(prefixCode);

				if(prefixTemplate == null) {
					continue;
				}

				int convertedOptionGrade = prefixTemplate.grade;

				// For example, at level 20 a prefix of grade 3 with template grade 2 adds 120.
				score += _level * convertedOptionGrade * template.grade;
				if(getCompareAttackPoint(prefixTemplate.attackPointType)) {
					score += _level * prefixTemplate.battlepowerMultiplication;
				}
			}

            return score;
        }

		/// <summary>
		/// Only an upgraded costume scores, as level * (costume grade - 1) * template.enhance. For
		/// example, grade 3 at level 10 with enhance 2 gives 10 * 2 * 2 = 40.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getCostumeScore() {
			float score = 0f;
			DataCode.Value costumeDataCode = (DataCode.Value)CodeType.Value.Costume;
			AvatarBattlepowerTemplate template = AvatarBattlepowerTable.instance.getTemplate(costumeDataCode);
			if(currentCostumeItem == null) {
				return score;
            }

			// A costume of grade 1 adds nothing even when upgraded, because of the minus one.
			if(currentCostumeItem.isUpgraded) {
				CostumeGrade grade = CostumeCode.getCostumeGrade(currentCostumeItem.costumeTemplate.costumeCode);
				score += _level * ((int)grade - 1) * template.enhance;
			}

			return score;
        }

        /// <summary>
        /// Option and prefix bonuses count when their attack type is common or matches this
        /// avatar's type from getAttackPointType.
        /// </summary>
        private bool getCompareAttackPoint(AttackPointType attacktype) {
            if(attacktype == AttackPointType.common) {
                return true;
            }
            if(attacktype == getAttackPointType()) {
                return true;
            }
            return false;
        }

		#endregion

		//---

		protected EquipmentItem doEquip(InventoryItem item, EquipSlot.Value equipSlot, bool isEquipNow = false) {
			// data code invalid
			if(!DataCode.isValid(item.itemCode)) {
                // Returns null without touching the slot when the item's code is invalid. The same
                // happens for an invalid slot.
                return null;
            }

            if(!EquipSlot.isValid(equipSlot)) {
                return null;
            }

            // The item is stored as an EquipmentItem, its new flag is cleared, and isEquipNow
            // records the caller's flag. The weapon code is also recorded when the template is a
            // main or sub weapon.
            EquipmentItem equipItem = item as EquipmentItem;
            item.isNew = false;
            equipItem.isEquipNow = isEquipNow;
            _equippedItems[(int)equipSlot] = equipItem;

            // The weapon code follows the item's template, not the slot it went into.
            if(equipItem.itemTemplate.isMainWeapon) {
                _mainWeaponCode = item.itemCode;
            } else if(equipItem.itemTemplate.isSubWeapon) {
                _subWeaponCode = item.itemCode;
            }

            return _equippedItems[(int)equipSlot];
        }

		/// <summary>
		/// Clears the slot and resets the weapon code if the removed item was a main or sub weapon.
		/// An invalid slot does nothing, and an empty slot just stays empty.
		/// </summary>
		protected void doUnEquip(EquipSlot.Value equipSlot) {
			// no logic 
			if(!EquipSlot.isValid(equipSlot)) {
				return;
            }

            // The old item is read before the slot is cleared, so its template can still decide
            // which weapon code to reset.
            EquipmentItem oldItem = _equippedItems[(int)equipSlot];

            if(oldItem != null) {
                if(oldItem.itemTemplate.isMainWeapon) {
                    _mainWeaponCode = DataCode.Value.Invalid;
                } else if(oldItem.itemTemplate.isSubWeapon) {
                    _subWeaponCode = DataCode.Value.Invalid;
                }
            }

            _equippedItems[(int)equipSlot] = null;
        }

        /// <summary>
        /// Puts the item in the slot for a trial, rebuilds stats with passive buffs, and reads the
        /// battle power. It then puts the previous item back and rebuilds again. An invalid slot
        /// gives 0.
        /// </summary>
        private int getChangedBattlePower(BaseCharacter character, EquipmentItem newItem, EquipSlot.Value equipSlot) {
			if(!EquipSlot.isValid(equipSlot)) {
                return 0;
            }

            // Keeping the previous occupant is what lets the slot be restored after the trial, so
            // the array ends as it began.
            EquipmentItem oldItem = _equippedItems[(int)equipSlot];

            // The array is written directly here, without doEquip, so the weapon codes and item
            // flags do not change during the trial.
            _equippedItems[(int)equipSlot] = newItem;
			updateStats(character, true);
            int score = getCurrentBattlePower();

            // The second updateStats leaves avatarStats and the equipment list matching the real,
            // restored equipment, with passive buffs applied.
            _equippedItems[(int)equipSlot] = oldItem;
            updateStats(character, true);

            return score;
        }

        /// <summary>
        /// Adds each non-null item's template equipment score at its level, walking slot values up
        /// from MainWeapon while they are below 10.
        /// </summary>
        private float getEquipmentScore(EquipmentItem[] equips) {
            float score = 0f;
            for(EquipSlot.Value i = EquipSlot.Value.MainWeapon; (int)i < 10; ++i) {
                EquipmentItem item = equips[(int)i];
                if(item == null) {
                    continue;
                }

                score += item.itemTemplate.getEquipmentScore(item.level);
            }
            return score;
        }

        /// <summary>
        /// Maps a raw option grade to its scoring grade. For example, 3 stays 3.
        /// </summary>
        private int getOptionGrade(int index) {
            if(index == 98) { // stat grade integrated
                return 0;
            } else if(index == 99) { // mythoption grade
                return 5;
            } else {
                return index;
            }
        }

		#region calculate passive stats

		/// <summary>
		/// Collects every passive effect into one EffectStats that starts from the current
		/// avatarStats. The sources are added in order: skills, then equipment, then costume, then
		/// extra buffs. The result is applied once at the end, and only if the collected effects
		/// say they should be.
		/// </summary>
		private void updateStatsByPassiveBuffs(BaseCharacter character, List<EquipmentItem> equips, CostumeItem costume, List<BuffTemplate> extraBuffs) {
            EffectStats actualEffectStats = new EffectStats();
            // Initializing from avatarStats gives the effect scripts the freshly initialized stats
            // as their base.
            actualEffectStats.init(avatarStats, true);
            updateStatsBySkillPassiveBuffs(actualEffectStats, character);
            updateStatsByEquipPassiveBuffs(actualEffectStats, character, equips);
            updateStatsByCostumePassiveBuffs(actualEffectStats, character, costume);
            updateStatsByExtraPassiveBuffs(actualEffectStats, character, extraBuffs);
            if(actualEffectStats.shouldApplyStats) {
                avatarStats.applyStatsByBuff(actualEffectStats);
            }
        }

		/// <summary>
		/// Only valid, non-null passive skills whose target type includes the caster count. Each
		/// skill's buff template is evaluated at that skill's level.
		/// </summary>
		private void updateStatsBySkillPassiveBuffs(EffectStats effectStats, BaseCharacter character) {
            for(int j = 0, passiveSkillCount = passiveSkills.Length; j < passiveSkillCount; ++j) {
                Skill skill = passiveSkills[j];
                if(skill == null) {
                    continue;
                }
                if(!skill.isValid()) {
                    continue;
                }
                if(!SkillTargetType.shouldIncludeCaster(skill.passiveSkillTemplate.targetType)) {
                    continue;
                }
                BuffTemplate template = skill.passiveSkillTemplate.buffTemplate;
                analyzePassiveBuffEffects(template, skill.level, effectStats, character);
            }
        }

		/// <summary>
		/// This runs over the list from getEquipments, so default weapons add their prefix and
		/// option buffs too.
		/// </summary>
		private void updateStatsByEquipPassiveBuffs(EffectStats effectStats, BaseCharacter character, List<EquipmentItem> equips) {
			for(int i=0, count = equips.Count; i<count; ++i) {
				EquipmentItem equipItem = equips[i];
                updateStatsByPrefixBuffs(effectStats, character, equipItem.prefixSlot);
                updateStatsByEquipOptionBuffs(effectStats, character, equipItem);
            }
        }

		/// <summary>
		/// A null costume adds nothing. Otherwise its prefixes and its template's option buffs are
		/// evaluated at level 1.
		/// </summary>
		private void updateStatsByCostumePassiveBuffs(EffectStats effectStats, BaseCharacter character, CostumeItem costume) {
            if(costume == null) {
                return;
            }
            updateStatsByPrefixBuffs(effectStats, character, costume.prefixSlot);
			analyzePassiveBuffEffects(costume.costumeTemplate.optionBuffs, 1, effectStats, character);
        }

		/// <summary>
		/// Only passive templates from the character's extra buffs are used, each at level 1. A
		/// null list adds nothing.
		/// </summary>
		private void updateStatsByExtraPassiveBuffs(EffectStats effectStats, BaseCharacter character, List<BuffTemplate> extraBuffs) {
            if(extraBuffs == null) {
                return;
            }

            for(int i = 0, buffCount = extraBuffs.Count; i < buffCount; ++i) {
                BuffTemplate template = extraBuffs[i];

                if(!template.isPassive) {
                    continue;
                }
                analyzePassiveBuffEffects(template, 1, effectStats, character);
            }
        }

		/// <summary>
		/// Skips null prefixes and prefixes with code 0. A blessed prefix (non-zero blessed type)
		/// uses its template's extra buff list instead of the normal one.
		/// </summary>
		private void updateStatsByPrefixBuffs(EffectStats effectStats, BaseCharacter character, ItemPrefixSlot itemPrefixSlot) {
			for(int i = 0, prefixCount = itemPrefixSlot.prefix.Length; i < prefixCount; ++i) {
                Prefix prefix = itemPrefixSlot.prefix[i];
                if(prefix == null) {
                    continue;
                }
                if(prefix.prefixCode == 0) {
                    continue;
                }
                PrefixTemplate prefixTemplate = PrefixTable.instance.getTemplate(prefix.asDataCode);

				if(prefix.blessedType == 0) {
					analyzePassiveBuffEffects(prefixTemplate.buffs, 1, effectStats, character);
				} else {
					analyzePassiveBuffEffects(prefixTemplate.exBuffs, 1, effectStats, character);
				}
			}
        }

		/// <summary>
		/// Each valid option code adds its template's buffs at level 1. Invalid codes are skipped.
		/// </summary>
		private void updateStatsByEquipOptionBuffs(EffectStats effectStats, BaseCharacter character, EquipmentItem equipItem) {
            for(int oi = 0, optionCount = equipItem.options.Length; oi < optionCount; ++oi) {
                DataCode.Value option = equipItem.options[oi];

                if(!DataCode.isValid(option)) {
                    continue;
                }

                EquipOptionTemplate template = EquipOptionTable.instance.getTemplate(option);

				analyzePassiveBuffEffects(template.buff, 1, effectStats, character);
			}
        }

        /// <summary>
        /// Evaluates each template in the list at the same level through the single-template
        /// overload below.
        /// </summary>
        private void analyzePassiveBuffEffects(List<BuffTemplate> buffTemplates, int buffLevel, EffectStats effectStats, BaseCharacter character) {
            for(int bi = 0, buffTemplateCount = buffTemplates.Count; bi < buffTemplateCount; ++bi) {
                BuffTemplate buffTemplate = buffTemplates[bi];
                analyzePassiveBuffEffects(buffTemplate, buffLevel, effectStats, character);
            }
        }

        /// <summary>
        /// Templates that are null, flagged as expedition, applied over time as Dot, or aimed at a
        /// non-default act target are dropped. The rest are evaluated with this avatar's character
        /// as both caster and target.
        /// </summary>
        private void analyzePassiveBuffEffects(BuffTemplate buffTemplate, int buffLevel, EffectStats effectStats, BaseCharacter character) {
            if(buffTemplate == null) {
                return;
            }
            if(buffTemplate.isExpedition) {
                // because "expedition scripts" will not work in the client
                return;
            }
            if(buffTemplate.effectApplyType == EffectApplyType.Value.Dot) {
                return;
            }
            if(buffTemplate.buffActTarget != default(BuffActTarget.Value)) {
                return;
            }
            EffectScriptManager.instance.analyzeBuffEffects(effectStats, buffTemplate, buffLevel, false, character, character);
        }

        #endregion 

		//---

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void setExp(ulong exp) {
            // Moves the current experience into prevExperience before overwriting it, so prevLevel
            // and prevExpRatio describe the state before this set.
            prevExperience = currentExperience;
            currentExperience = exp;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void gainExp(ulong expAmount) {
            prevExperience = currentExperience;
            // Adds to the current experience after saving the old value as prevExperience. For
            // example, 500 plus 200 leaves prev at 500 and current at 700.
            currentExperience += expAmount;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setState(int newState) {
            // Any integer is accepted. The State constants give the values that isExpedition
            // understands.
            this.state = newState;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void syncPrevExp() {
            // Makes prev equal current, so the before and after views agree until the next setExp
            // or gainExp.
            prevExperience = currentExperience;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setLevel(int level) {
            // This only changes the cached level that scoring reads. The next read of currentLevel
            // with non-zero experience replaces it with the experience-derived level.
            this._level = level;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setPrevExpForLevelUpCalculate(ulong exp) {
            // Sets only prevExperience, so the before-level shown in a level-up calculation can
            // come from any chosen experience value.
            prevExperience = exp;
        }

        /// <summary>
        /// 전투력을 강제로 캐시.
        /// </summary>
        /// <param name="battlePower"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setBattlePower(int battlePower) {
            // Stores the given value as is. Nothing in the shown code recomputes it.
            this.cachedBattlePower = battlePower;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setCostumeHide(bool hide) {
            this.isCostumeHide = hide;
        }

        /// <summary>
        /// The base returns null, and updateStats hands that null on to avatarStats.initialize as
        /// the achievement bonus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual BaseStats getAchievementBonusStats() {
            return null;
        }

        /// <summary>
        /// The base gives 0 supporter bonus, and updateStats passes it on to
        /// avatarStats.initialize.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual int getRepresentativeSupporterBonus() {
            return 0;
        }

        /// <summary>
        /// Takes the account's representative supporter again; only a player's avatar has one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void checkRepresentativesSupporter() {
        }

        /// <summary>
		/// Costume groupid position에 있는 의상이 비교하는 대상이 맞는지 확인한다.
		/// </summary>
		/// <returns><c>true</c> if this instance is costume worn shop the specified costumeCode; otherwise, <c>false</c>.</returns>
		/// <param name="costumeCode">Costume code.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isCostumeWornByShop(DataCode.Value costumeCode) {
            // Compares against the backed-up group, not the current one, so during a shop preview
            // this still reflects the costume actually worn.
            return CostumeCode.getCostumeGroupCode(costumeCode) == this._currentCostumeGroupBackup;
        }

		/// <summary>
		/// 들어온 Costume이 착용중인 의상과 그룹이 같은지 확인한다.
		/// </summary>
		/// <param name="costumeCode">Costume code.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isCostumeWorn(DataCode.Value costumeCode) {
            // Compares group codes only, so any costume code in the same group counts as worn.
            return CostumeCode.getCostumeGroupCode(costumeCode) == this.currentCostumeGroup;
        }

		/// <summary>
		/// costume 착용
		/// </summary>
		/// <param name="costumeCode">Costume code.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void wearCostume(DataCode.Value costumeCode) {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");
            // Takes the item from the account inventory, since it is called as the local player,
            // then saves it as the backup. A later unwearShopCostume returns to this costume.
            this.setCurrentCostumeByGroupID(CostumeCode.getCostumeGroupCode(costumeCode), true);
            this.backUpCurrentCostumeItem();
        }

		/// <summary>
		/// costume 착용 해제
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unwearCostume() {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
            // Group 0 clears the costume, and the backup is updated so a shop preview cannot
            // restore the old one.
            this.setCurrentCostumeByGroupID(0, true);
            this.backUpCurrentCostumeItem();
        }

        /// <summary>
        /// These backups are taken by backUpCurrentCostumeItem. unwearShopCostume reads the item
        /// and isCostumeWornByShop reads the group.
        /// </summary>
        private CostumeItem _currentCostumeItemBackup;
        private int _currentCostumeGroupBackup;

		/// <summary>
		/// This should be called after a real costume change. wearCostume and unwearCostume do so
		/// themselves.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void backUpCurrentCostumeItem() {
            this._currentCostumeItemBackup = currentCostumeItem;
            this._currentCostumeGroupBackup = currentCostumeGroup;
        }

		/// <summary>
		/// Costume 룩샵 착용
		/// </summary>
		/// <param name="costumeGroup">Costume group.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void wearShopCostume(int costumeGroup) {
            // The preview item is built from CostumeCode.getCostumeCode(costumeGroup, 1) and this
            // table's template. It has no prefixes and is not taken from the inventory.
            DataCode.Value costumeCode = CostumeCode.getCostumeCode(costumeGroup, 1);
            CostumeTemplate template = CostumeTable.instance.getTemplate(costumeCode);
            CostumeItem newItem = new CostumeItem(template);
            // The backup is left unchanged here, so unwearShopCostume can return to the costume
            // worn before the preview.
            this.currentCostumeItem = newItem;
            this.currentCostumeGroup = costumeGroup;
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");
        }

		/// <summary>
		/// Costume 룩샵 착용 해제
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void unwearShopCostume() {
            // Restores the backed-up item and sets the group from that item. No backup means no
            // costume.
            this.currentCostumeItem = this._currentCostumeItemBackup;

            if(this._currentCostumeItemBackup == null) {
                this.currentCostumeGroup = 0; //None
            } else {
                this.currentCostumeGroup = this._currentCostumeItemBackup.costumeGroupCode;
            }
        }

		/// <summary>
		/// 현재 착용중인 costume을 해당 costume로 교체한다.
		/// </summary>
		/// <param name="costumeGroup">Costume group.</param>
		/// <param name="isLocalPlayer">If set to <c>true</c> is local player.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setCurrentCostumeByGroupID(int costumeGroup, bool isLocalPlayer) {
            // Costume changes apply only to player avatars. Supporters and other code types are
            // left unchanged.
            if(!isPlayer) {
                return;
            }
            // Group 0 always means no costume.
            if(costumeGroup == 0) {
                setCurrentCostume(null);
                return;
            }
            // For the local player the item comes from the account's costume inventory, so owned
            // prefixes are kept. Whatever the inventory returns is passed to setCurrentCostume,
            // and null clears the costume.
            if(isLocalPlayer) {
                CostumeItem costumeItem = Singleton<Account>.instance.costumeInventory.getCostumeFromInventory(costumeGroup);

                this.setCurrentCostume(costumeItem);
                return;
            }
            // Other players get a new, prefix-free item built from
            // CostumeCode.getCostumeCode(costumeGroup, 1). If the table has no template for that
            // code, the current costume stays as it is.
            DataCode.Value costumeCodePlayer = CostumeCode.getCostumeCode(costumeGroup, 1);

            if(!CostumeTable.instance.hasTemplate(costumeCodePlayer)) {
                return;
            }

            CostumeItem costumeItemPlayer = new CostumeItem(CostumeTable.instance.getTemplate(costumeCodePlayer));
            setCurrentCostume(costumeItemPlayer);
        }

        /// <summary>
        /// 장바구니 혹은 패킷에서 받아온 CostumeItemInfo 를 통해서 착용중인 CostumeItem 을 세팅합니다.
        /// </summary>
        /// <param name="costumeInfo"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setCurrentCostumeByItemInfo(CostumeItemInfo costumeInfo) {
            // A null info object leaves the current costume unchanged.
            if(costumeInfo == null) {
                return;
            }

            CostumeTable costumeTable = CostumeTable.instance;

			DataCode.Value dataCode = (DataCode.Value)costumeInfo.itemDataCode;
            CostumeTemplate costumeTemplate = costumeTable.getTemplate(dataCode);

            CostumeItem newCostume = new CostumeItem(costumeTemplate);

			// Each prefix is attached only when its code converts to a valid data code, so empty
			// prefix fields leave that position unfilled.
			if(DataCode.isValid((DataCode.Value)(int)costumeInfo.prefixCode1)) {
				newCostume.prefixSlot.attachPrefix(0
                    , new Prefix(costumeInfo.prefixCode1, costumeInfo.blessed1));
            }

			if(DataCode.isValid((DataCode.Value)(int)costumeInfo.prefixCode2)) {
				newCostume.prefixSlot.attachPrefix(1
                    , new Prefix(costumeInfo.prefixCode2, costumeInfo.blessed2));
            }

			this.setCurrentCostume(newCostume);
        }


		/// <summary>
		/// Stores the item and takes the group from the item itself. Null clears both, leaving
		/// group 0. The backup is not touched here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setCurrentCostume(CostumeItem costumeItem) {
			if(costumeItem != null) {
				this.currentCostumeItem = costumeItem;
				this.currentCostumeGroup = this.currentCostumeItem.costumeGroupCode;
			} else {
				this.currentCostumeItem = null;
                this.currentCostumeGroup = 0;
			}
        }
	}
}
