/*
 * Holds additive stat modifiers and a client-side copy of an expedition record. ExtraStats groups
 * flat and rate bonuses with nested Abilities and AbilityRates objects: apply adds another
 * instance into this one field by field, unapply subtracts it, reset zeroes it and
 * copyFromExtraStats overwrites it, so one instance can serve as a running total that sources are
 * added to and removed from. Expedition is built from a Protocol.ExpeditionInfo, either directly
 * or through an implicit conversion. It unpacks that record's three numbered event fields into an
 * array and exposes its codes as DataCode.Value and its times in UTC.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Rs2;

namespace Rs2
{
    /// <summary>
    /// Each method works in place on this instance and reads the other instance without changing
    /// it, so the nested objects and the array created here stay owned by this instance.
    /// </summary>
    [Serializable]
    public class ExtraStats
    {
        public Abilities abilities = new Abilities();
        public AbilityRates abilityRates = new AbilityRates();
        public int maxHp;
        public int maxCp;
        public float maxHpRate;
        public float maxCpRate;
        public float physicalDamageRate;
        public float magicDamageRate;
        /// <summary>
        /// Fixed at seven slots; every loop below walks indices 0 to 6, so any array assigned here
        /// or held by another instance must have at least seven entries.
        /// </summary>
        public float[] bonusMagicDamageRates = new float[7];
        public int physicalAp;
        public int physicalCriticalAp;
        public int magicAp;
        public int magicCriticalAp;
        public float physicalApRate;
        public float physicalCriticalApRate;
        public float magicApRate;
        public float magicCriticalApRate;
        public int defense;
        public float defenseRate;
        public float criticalRate;
        public float blowRate;
        public float blockRate;
        public float blockAbsorbRate;
        public float dodgeRate;
        public float criticalResistRate;
        public float mezResistRate;
        public float rareDropRate;
        public float moveSpeed;
        public float attackSpeed;

        /// <summary>
        /// True when either the flat or the rate defense bonus is nonzero, including negative
        /// values; for example, defense 0 with defenseRate -0.1 still counts as changed.
        /// </summary>
        public bool isDefenseChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return defense != 0 || defenseRate != 0.0f; }
        }

        /// <summary>
        /// Fails on a null argument, because it dereferences other's nested objects and array
        /// before copying any scalar field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void copyFromExtraStats(ExtraStats other)
        {
            // The nested objects are filled in place rather than replaced.
            abilities.copyFromAbilities(other.abilities);
            abilityRates.copyFromAbilityRates(other.abilityRates);
            maxHp = other.maxHp;
            maxCp = other.maxCp;
            maxHpRate = other.maxHpRate;
            maxCpRate = other.maxCpRate;
            physicalDamageRate = other.physicalDamageRate;
            magicDamageRate = other.magicDamageRate;
            // Only the values are copied, and each instance keeps its own array.
            for (int i = 0; i < 7; ++i) bonusMagicDamageRates[i] = other.bonusMagicDamageRates[i];
            physicalAp = other.physicalAp;
            physicalCriticalAp = other.physicalCriticalAp;
            magicAp = other.magicAp;
            magicCriticalAp = other.magicCriticalAp;
            physicalApRate = other.physicalApRate;
            physicalCriticalApRate = other.physicalCriticalApRate;
            magicApRate = other.magicApRate;
            magicCriticalApRate = other.magicCriticalApRate;
            defense = other.defense;
            defenseRate = other.defenseRate;
            criticalRate = other.criticalRate;
            blowRate = other.blowRate;
            blockRate = other.blockRate;
            blockAbsorbRate = other.blockAbsorbRate;
            dodgeRate = other.dodgeRate;
            criticalResistRate = other.criticalResistRate;
            mezResistRate = other.mezResistRate;
            moveSpeed = other.moveSpeed;
            attackSpeed = other.attackSpeed;
        }

        /// <summary>
        /// The nested objects are reset through their own methods rather than replaced, so
        /// references to them held elsewhere stay valid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reset()
        {
            abilities.reset();
            abilityRates.reset();
            maxHp = 0;
            maxCp = 0;
            maxHpRate = 0.0f;
            maxCpRate = 0.0f;
            physicalDamageRate = 0.0f;
            magicDamageRate = 0.0f;
            for (int i = 0; i < 7; ++i) bonusMagicDamageRates[i] = 0.0f;
            physicalAp = 0;
            physicalCriticalAp = 0;
            magicAp = 0;
            magicCriticalAp = 0;
            physicalApRate = 0.0f;
            physicalCriticalApRate = 0.0f;
            magicApRate = 0.0f;
            magicCriticalApRate = 0.0f;
            defense = 0;
            defenseRate = 0.0f;
            criticalRate = 0.0f;
            blowRate = 0.0f;
            blockRate = 0.0f;
            blockAbsorbRate = 0.0f;
            dodgeRate = 0.0f;
            criticalResistRate = 0.0f;
            mezResistRate = 0.0f;
            moveSpeed = 0.0f;
            attackSpeed = 0.0f;
        }

        /// <summary>
        /// Adds every listed field of other into this one, so applying several sources in turn
        /// accumulates their sum; the integer fields can wrap on overflow because the additions are
        /// unchecked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void apply(ExtraStats other)
        {
            abilities.apply(other.abilities);
            abilityRates.apply(other.abilityRates);
            maxHp += other.maxHp;
            maxCp += other.maxCp;
            maxHpRate += other.maxHpRate;
            maxCpRate += other.maxCpRate;
            physicalDamageRate += other.physicalDamageRate;
            magicDamageRate += other.magicDamageRate;
            // Only positive per-slot bonuses are added. For example, with this slot at 0.1 and
            // other's slot at 0.05, the result is 0.15, while an other slot of -0.2 leaves this
            // slot unchanged.
            for (int i = 0; i < 7; ++i)
            {
                float bonus_magic_damage_rate = other.bonusMagicDamageRates[i];
                if (bonus_magic_damage_rate > 0.0f) bonusMagicDamageRates[i] += bonus_magic_damage_rate;
            }
            physicalAp += other.physicalAp;
            physicalCriticalAp += other.physicalCriticalAp;
            magicAp += other.magicAp;
            magicCriticalAp += other.magicCriticalAp;
            physicalApRate += other.physicalApRate;
            physicalCriticalApRate += other.physicalCriticalApRate;
            magicApRate += other.magicApRate;
            magicCriticalApRate += other.magicCriticalApRate;
            defense += other.defense;
            defenseRate += other.defenseRate;
            criticalRate += other.criticalRate;
            blowRate += other.blowRate;
            blockRate += other.blockRate;
            blockAbsorbRate += other.blockAbsorbRate;
            dodgeRate += other.dodgeRate;
            criticalResistRate += other.criticalResistRate;
            mezResistRate += other.mezResistRate;
            rareDropRate += other.rareDropRate;
            moveSpeed += other.moveSpeed;
            attackSpeed += other.attackSpeed;
        }

        /// <summary>
        /// Mirrors apply field by field, so unapplying the same instance that was applied earlier
        /// returns the integer fields exactly to their prior values; float fields may differ by
        /// rounding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void unapply(ExtraStats other)
        {
            abilities.unapply(other.abilities);
            abilityRates.unapply(other.abilityRates);
            maxHp -= other.maxHp;
            maxCp -= other.maxCp;
            maxHpRate -= other.maxHpRate;
            maxCpRate -= other.maxCpRate;
            physicalDamageRate -= other.physicalDamageRate;
            magicDamageRate -= other.magicDamageRate;
            // Uses the same positive-only test as apply, so a slot that apply skipped is also
            // skipped here and the pair stays balanced.
            for (int i = 0; i < 7; ++i)
            {
                float bonus_magic_damage_rate = other.bonusMagicDamageRates[i];
                if (bonus_magic_damage_rate > 0.0f) bonusMagicDamageRates[i] -= bonus_magic_damage_rate;
            }
            physicalAp -= other.physicalAp;
            physicalCriticalAp -= other.physicalCriticalAp;
            magicAp -= other.magicAp;
            magicCriticalAp -= other.magicCriticalAp;
            physicalApRate -= other.physicalApRate;
            physicalCriticalApRate -= other.physicalCriticalApRate;
            magicApRate -= other.magicApRate;
            magicCriticalApRate -= other.magicCriticalApRate;
            defense -= other.defense;
            defenseRate -= other.defenseRate;
            criticalRate -= other.criticalRate;
            blowRate -= other.blowRate;
            blockRate -= other.blockRate;
            blockAbsorbRate -= other.blockAbsorbRate;
            dodgeRate -= other.dodgeRate;
            criticalResistRate -= other.criticalResistRate;
            mezResistRate -= other.mezResistRate;
            rareDropRate -= other.rareDropRate;
            moveSpeed -= other.moveSpeed;
            attackSpeed -= other.attackSpeed;
        }
    }

    /// <summary>
    /// The Expedition constructor fills only type and eventTimeUTC, so addTime and isRequest keep
    /// their defaults of 0 and false unless they are set after construction.
    /// </summary>
    public class ExpeditionEvent
    {
        public Rs2.Protocol.ExpeditionEventType type;
        public DateTime eventTimeUTC;
        public int addTime;
        public bool isRequest;
    }

    public partial class Expedition
    {
        public ulong accountId;
        public int expeditionCode;
        public int expeditionKey;
        public ulong avatarId;
        public int npcCode;
        /// <summary>
        /// The constructor always creates exactly three entries, and each entry is non-null.
        /// </summary>
        public ExpeditionEvent[] events;
        public DateTime startTime;
        public DateTime endTime;

        /// <summary>
        /// Copies a protocol record; its three event slots become events[0] to events[2].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Expedition(Protocol.ExpeditionInfo data)
        {
            // accountId is not taken from the record and keeps its default of 0 after
            // construction.
            expeditionCode = data.expeditionCode;
            expeditionKey = data.expeditionKey;
            avatarId = data.avatarId;
            npcCode = data.npcCode;
            startTime = data.startTime;
            endTime = data.endTime;

            // Each slot takes its type and time from the matching numbered field, so event1 goes
            // into index 0, event2 into index 1 and event3 into index 2.
            events = new ExpeditionEvent[3];
            events[0] = new ExpeditionEvent { type = data.event1, eventTimeUTC = data.event1TimeUTC };
            events[1] = new ExpeditionEvent { type = data.event2, eventTimeUTC = data.event2TimeUTC };
            events[2] = new ExpeditionEvent { type = data.event3, eventTimeUTC = data.event3TimeUTC };
        }

        /// <summary>
        /// Lets a Protocol.ExpeditionInfo be assigned wherever an Expedition is expected; each
        /// conversion allocates a new, independent object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator Expedition(Protocol.ExpeditionInfo data)
        {
            return new Expedition(data);
        }

        /// <summary>
        /// A plain cast in both directions with no range check, so any int, including one with no
        /// named DataCode.Value, passes through unchanged.
        /// </summary>
        public DataCode.Value expeditionDataCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)expeditionCode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { expeditionCode = (int)value; }
        }

        public DataCode.Value npcDataCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)npcCode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { npcCode = (int)value; }
        }

        /// <summary>
        /// Follows standard DateTime rules: a Utc-kind value is returned unchanged, while a Local
        /// or Unspecified value is treated as local time and converted.
        /// </summary>
        public DateTime startTimeUTC
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return startTime.ToUniversalTime(); }
            // Stores local time. For example, in a UTC+9 zone, setting 03:00 UTC stores 12:00
            // local, and the getter returns 03:00 UTC again.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { startTime = value.ToLocalTime(); }
        }

        /// <summary>
        /// Works like startTimeUTC, but on endTime.
        /// </summary>
        public DateTime endTimeUTC
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return endTime.ToUniversalTime(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { endTime = value.ToLocalTime(); }
        }
    }
}
