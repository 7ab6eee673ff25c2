/*
 * Holds one pet's client-side state, built from a server PetInfo record and the PetTable and
 * PetMovementTable templates, and turns that state back into protocol records. The constructor
 * allocates five passive slots and copies the record. It looks up the templates, and the passive
 * skills are filled in later through the setPassiveSkills overloads or setPassiveSkill. Active
 * points refill over time in updateActivePoint, capped by the template maximum. Evolution swaps
 * both templates for the next grade and places one new passive skill in the first free slot. Code,
 * NPC code, group code and maximum points all come from the current template.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Rs2
{
    using Value = DataCode.Value;

    public class PetData
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ulong _petId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isNew;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _grade;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _lockState;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Value _activeSkill;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _skillLevel;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort _activePoint;

        /// <summary>
        /// UTC timestamp of the last active-point update. updateActivePoint converts it to server
        /// local time to measure elapsed time, and writes serverTimeUTC back into it.
        /// </summary>
        public System.DateTime lastApUpdateTIme;

        public sbyte slot;
        /// <summary>
        /// Slot N (1 to 5 in protocol records) is stored at index N-1. Value.Invalid marks an empty
        /// slot, which getPetPassiveSkills skips and updateEvolvedPetData fills.
        /// </summary>
        private Value[] _passiveSkill;
        private PetTemplate _petTemplate;

        private PetMovementTemplate _petMovementTemplate;

        /// <summary>
        /// Five passive skill slots.
        /// </summary>
        private const int PassiveSkillCount = 5;

        /// <summary>
        /// The array must exist before initialize runs, because initialize clears every slot to
        /// Invalid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PetData(Protocol.PetInfo petInfo)
        {
            this._passiveSkill = new Value[PassiveSkillCount];
            initialize(petInfo);
        }

        public ulong petId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return _petId; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            { _petId = value; }
        }

        public bool isNew
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return _isNew; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            { _isNew = value; }
        }

        public byte grade
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return _grade; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            { _grade = value; }
        }

        public byte lockState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return _lockState; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            { _lockState = value; }
        }

        public Value activeSkill
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return _activeSkill; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            { _activeSkill = value; }
        }

        public byte skillLevel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return _skillLevel; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            { _skillLevel = value; }
        }

        public Value[] passiveSkill
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return _passiveSkill; }
        }

        public ushort activePoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return _activePoint; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            { _activePoint = value; }
        }

        /// <summary>
        /// Only lockState 1 counts as locked; any other byte reads as unlocked.
        /// </summary>
        public bool isLock
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return lockState == 1; }
        }

        public ushort maxActivePoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._petTemplate.maxActivePoint; }
        }

        /// <summary>
        /// Derived from the current template's data code, so it follows template swaps made during
        /// evolution.
        /// </summary>
        public Value petGroupCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Value) PetCode.getPetGroupCode(this.getDataCode()); }
        }
        
        public bool isEquip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.isEquipPet(); }
        }

        public PetTemplate petTemplate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this._petTemplate == null)
                {
                    return null;
                }

                return this._petTemplate;
            }
        }

        public PetMovementTemplate petMovementTemplate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this._petMovementTemplate == null)
                {
                    return null;
                }

                return this._petMovementTemplate;
            }
        }

        /// <summary>
        /// Returns Value.Invalid when no template is loaded, instead of failing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Value getDataCode()
        {
            if (this._petTemplate != null)
            {
                return this._petTemplate.petCode;
            }

            return Value.Invalid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Value getNpcCode()
        {
            if (this._petTemplate != null)
            {
                return this._petTemplate.npcCode;
            }

            return Value.Invalid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setLockState(byte state)
        {
            this.lockState = state;
        }

        /// <summary>
        /// Unity's integer Random.Range excludes its upper bound, so lockState is 0 or 1 and
        /// skillLevel is 1 to 9. Grade is taken from whatever template is already loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initializeTestData(int index)
        {
            this.petId = (ulong)index;
            this.grade = (byte)PetCode.getGradeIndex(this.getDataCode());
            this.lockState = (byte)UnityEngine.Random.Range(0, 2);
            this.skillLevel = (byte)UnityEngine.Random.Range(1, 10);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void initialize(Protocol.PetInfo petInfo)
        {
            // Read from the record at the start but used only at the end, as the key for the
            // movement template.
            Value petGroupCode =  petInfo.petGroupCode;

            this._petTemplate = PetTable.instance.getTemplate(petInfo.petDataCode);
            this.petId = petInfo.petId;
            this.grade = petInfo.grade;
            this.lockState = petInfo.lockState;
            this.activeSkill = petInfo.activeSkill;

            // A record with no active skill gets one built from the template's active skill group
            // and the record's skill level. This needs _petTemplate to be loaded already.
            if (Value.None == this.activeSkill)
            {
                this.activeSkill = SkillCode.make((Value)this._petTemplate.activeSkillGroup, petInfo.skillLevel);
            }

            this.skillLevel = petInfo.skillLevel;
            // Clears all five slots, so passive skills from the record are not kept here. They
            // arrive through setPassiveSkills.
            for (int index = 0; index < this._passiveSkill.Length; ++index)
            {
                this._passiveSkill[index] = Value.Invalid;
            }

            this.slot = petInfo.slot;
            this.activePoint = petInfo.activePoint;
            this.lastApUpdateTIme = petInfo.lastUseAPTime;
            this._petMovementTemplate = PetMovementTable.instance.getTemplate(petGroupCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetPassiveSkills()
        {
            int count = this._passiveSkill.Length;
            for (int index = 0; index < count; ++index)
            {
                this._passiveSkill[index] = Value.Invalid;
            }
        }

        /// <summary>
        /// A null list does nothing. Entries with a slot outside 1 to 5, or belonging to another
        /// petId, are skipped. When two entries name the same slot, the later one wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setPassiveSkills(List<Protocol.PetPassiveSkill> skills)
        {
            if (skills == null)
            {
                return;
            }
  
            for (int index = 0, count = skills.Count; count > index; ++index)
            {
                Protocol.PetPassiveSkill skill = skills[index];

                if (skill.slot < 1 || 5 < skill.slot)
                {
                    continue;
                }

                if (skill.petId != this.petId)
                {
                    continue;
                }

                this._passiveSkill[skill.slot - 1] = skill.skillCode;
            }
        }

        /// <summary>
        /// Copies by position into slots 0 onward. Shorter arrays leave the remaining slots
        /// untouched, so the array is expected to hold at most five entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setPassiveSkills(Value[] skills)
        {
            if (null == skills)
            {
                return;
            }

            for (int index = 0, count = skills.Length; index < count; ++index)
            {
                this._passiveSkill[index] = skills[index];
            }
        }

        /// <summary>
        /// Same 1-to-5 slot range as the list overload, but it does not compare petId, so the
        /// caller must pass a skill for this pet.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setPassiveSkill(Protocol.PetPassiveSkill skill)
        {
            if (skill.slot < 1)
            {
                return;
            }
            else if (5 < skill.slot)
            {
                return;
            }

            this._passiveSkill[skill.slot - 1] = skill.skillCode;
        }

        /// <summary>
        /// Replaces both the point count and its timestamp from the server, so the next
        /// updateActivePoint measures from the server's time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setActivePointInfo(Protocol.PetInfo info)
        {
            this.activePoint = info.activePoint;
            this.lastApUpdateTIme = info.lastUseAPTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addActivePoint(ushort amount)
        {
            this.activePoint += amount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateActivePoint()
        {
            // Elapsed time is server local time minus the stored UTC stamp converted to server
            // local time, so both sides are in the same zone.
            System.DateTime lastTime = TimeManager.toServerLocalTime(this.lastApUpdateTIme);
            System.TimeSpan distTimeSpan = TimeManager.serverTime - lastTime;

            // A full pet refreshes the timestamp and stops here, so time spent at the maximum
            // earns nothing once points are spent.
            if (this._petTemplate.maxActivePoint <= this.activePoint)
            {
                this.lastApUpdateTIme = TimeManager.serverTimeUTC;
                return;
            }

            // Less than one full charge term since the last stamp earns nothing, and the stamp is
            // left as is so the time keeps adding up.
            if (PropertyTable.petActivePointChargeTerm > distTimeSpan.TotalSeconds)
            {
                return;
            }

            // Each full term adds one point, and the cast drops the fraction. Example: with a term
            // of 300 s and 1000 s elapsed, 1000/300 = 3.33, so 10 points become 13. Because the
            // stamp is then reset to now, the leftover 100 s is not carried forward.
            this.activePoint = (ushort)(this.activePoint + (distTimeSpan.TotalSeconds / PropertyTable.petActivePointChargeTerm));
            this.lastApUpdateTIme = TimeManager.serverTimeUTC;

            // The cap is applied after adding, so a long absence never leaves more than the
            // template maximum.
            if (this.activePoint >= this._petTemplate.maxActivePoint)
            {
                this.activePoint = this._petTemplate.maxActivePoint;
            }
        }

        /// <summary>
        /// The subtraction is done in int, so a result below zero is caught and clamped to 0. For
        /// example, 3 minus 5 gives -2, which sets the points to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void useActivePoint(ushort amount)
        {
            if ((this.activePoint - amount) < 0)
            {
                this.activePoint = 0;
                return;
            }

            this.activePoint -= amount;
        }

        /// <summary>
        /// Fills the points to the maximum of the current template, whatever they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void chargeActivePoint()
        {
            this.activePoint = this.maxActivePoint;
        }

        /// <summary>
        /// The next-grade data code is built from the group code and grade+1 before grade changes.
        /// The template is swapped first, so the movement lookup, which reads petGroupCode through
        /// the new template, matches it. The new passive skill goes into the first Invalid slot. If
        /// all five are valid it is not stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateEvolvedPetData(Value newPassiveSkill)
        {
            Value dataCode = PetCode.getDataCode((uint)this.petGroupCode, (byte)(this.grade + 1));

            this._petTemplate = PetTable.instance.getTemplate(dataCode);
            this._petMovementTemplate = PetMovementTable.instance.getTemplate(this.petGroupCode);

            this.grade += 1;
            this.isNew = true;

            int passiveIndex;

            for (passiveIndex = 0; passiveIndex < this._passiveSkill.Length; ++passiveIndex)
            {
                if (DataCode.isValid(this._passiveSkill[passiveIndex]) == false)
                {
                    this._passiveSkill[passiveIndex] = newPassiveSkill;
                    break;
                }
            }
        }

        /// <summary>
        /// Raises the level and rebuilds the active skill code from the template's skill group and
        /// the new level, so the two stay in sync.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void activeSkillLevelUp(int addLevel = 1)
        {
            this.skillLevel += (byte)addLevel;
            this.activeSkill = SkillCode.make((Value)this._petTemplate.activeSkillGroup, this.skillLevel);
        }

        /// <summary>
        /// Raises points to the new template's maximum after evolution but never lowers them. A pet
        /// already at or above the maximum is left alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateEvolvedActivePoint()
        {
            if (this._petTemplate.maxActivePoint <= this.activePoint)
            {
                return;
            }

            this.activePoint = this._petTemplate.maxActivePoint;
        }

        /// <summary>
        /// Builds a fresh record. petCode is filled from the template's pet group, not the data
        /// code, and partyNo is always -1. Passive skills are not included; getPetPassiveSkills
        /// produces them separately.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Protocol.PetInfo toPetInfo()
        {
            Protocol.PetInfo info = new Protocol.PetInfo();
            info.grade = this.grade;
            info.petCode = (uint)this._petTemplate.petGroup;
            info.petId = this.petId;
            info.skillLevel = this.skillLevel;
            info.lockState = this.lockState;
            info.partyNo = -1;
            info.slot = this.slot;
            info.activePoint = this.activePoint;
            info.activeSkill = this.activeSkill;
            info.lastUseAPTime = this.lastApUpdateTIme;

            return info;
        }

        /// <summary>
        /// Emits one record per valid slot with a 1-based slot number. For example, slots [A,
        /// Invalid, B, Invalid, Invalid] yield entries for slots 1 and 3 only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Protocol.PetPassiveSkill> getPetPassiveSkills()
        {
            List<Protocol.PetPassiveSkill> skills = new List<Protocol.PetPassiveSkill>();

            for (int index = 0, count = this._passiveSkill.Length; count > index; ++index)
            {
                Value skillCode = this._passiveSkill[index];

                if (DataCode.isValid(skillCode) == false)
                {
                    continue;
                }

                Protocol.PetPassiveSkill skill = new Protocol.PetPassiveSkill();
                skill.petId = this.petId;
                skill.slot = (byte)(index + 1);
                skill.skillCode = skillCode;

                skills.Add(skill);
            }

            return skills;
        }

        /// <summary>
        /// Compares petId with the account's main and sub pets; a missing main or sub pet is simply
        /// not matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isEquipPet()
        {
            Account myAccount = Singleton<Account>.instance;

            if (null != myAccount.mainPet)
            {
                if (myAccount.mainPet.petId == this.petId)
                {
                    return true;
                }
            }

            if (null != myAccount.subPet)
            {
                if (myAccount.subPet.petId == this.petId)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
