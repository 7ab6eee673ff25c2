/*
 * Holds the outcome of applying an effect to a target and parses slash-separated argument strings
 * into small effect and camera settings. EffectResult combines state bit flags, physical and magic
 * damage, element and pause data, and two general-purpose floats that several properties read
 * under different names. State-changing methods raise a dirty flag that only reset clears.
 * serialize reads or writes the same fields in one fixed order, so both branches must change
 * together. The structs below split their argument on '/' and convert each segment with the
 * invariant culture.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class EffectResult : sne.IStreamable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool __isDirty;
        /// <summary>
        /// Used as bit flags: addState ORs bits in, removeState clears them with the complement,
        /// and has tests for any overlap.
        /// </summary>
        public EffectResultState resultStates;
        public bool shouldIgnoreInvincible;
        public int physicalDamage;
        public int magicDamage;
        public ElementBonus elementBonus;
        public ElementType elementType;
        public PauseType pauseType;
        /// <summary>
        /// value1 backs both duration and knockForce, so setting one overwrites the other; which
        /// meaning applies depends on the kind of effect that produced the result.
        /// </summary>
        public float value1;
        public float value2;

        /// <summary>
        /// Only dirty() sets this, and setState, addState and removeState each call it; changing
        /// damage does not. Only reset clears it, since the setter is private.
        /// </summary>
        public bool isDirty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return __isDirty; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { __isDirty = value; }
        }

        // Pausing
        public float duration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return value1; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { value1 = value; }
        }

        // Knock Back
        public float knockForce
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return value1; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { value1 = value; }
        }

        public float knockDownHeight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return value2; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { value2 = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reset()
        {
            this.resultStates = EffectResultState.Normal;
            this.shouldIgnoreInvincible = false;
            this.physicalDamage = 0;
            this.magicDamage = 0;
            this.isDirty = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void dirty()
        {
            this.isDirty = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setState(EffectResultState state)
        {
            this.resultStates = state;
            this.dirty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addState(EffectResultState state)
        {
            this.resultStates |= state;
            this.dirty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void removeState(EffectResultState state)
        {
            this.resultStates &= ~state;
            this.dirty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void applyExtraDamage(int extraPhysicalDamage, int extraMagicDamage)
        {
            // Extra damage is added only to a damage type the hit already deals. For example,
            // physical 10 and magic 0 with applyExtraDamage(5, 5) gives physical 15 and magic 0.
            if (extraPhysicalDamage > 0 && this.physicalDamage > 0)
                this.physicalDamage += extraPhysicalDamage;
            if (extraMagicDamage > 0 && this.magicDamage > 0)
                this.magicDamage += extraMagicDamage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reducePhysicalDamage(int value)
        {
            // The result never drops below 1: 10 reduced by 15 gives -5, which is raised to 1.
            physicalDamage -= value;
            if (physicalDamage < 1)
                physicalDamage = 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reduceMagicDamage(int value)
        {
            // Same floor of 1 as reducePhysicalDamage, applied to magic damage.
            magicDamage -= value;
            if (magicDamage < 1)
                magicDamage = 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void clearDamage()
        {
            // Unlike the reduce methods, this sets both values to zero, so isDamaged returns false
            // afterwards.
            this.physicalDamage = this.magicDamage = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool has(EffectResultState value)
        {
            // Returns true if any bit of value is set, so passing a combination of flags checks
            // for any one of them, not all.
            return (this.resultStates & value) != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasUncontrollable()
        {
            // Any one of these four flags makes the result count as uncontrollable.
            return this.has(EffectResultState.Paused) ||
                this.has(EffectResultState.KnockedBack) ||
                this.has(EffectResultState.KnockedDown) ||
                this.has(EffectResultState.Parried);
        }

        /// <summary>
        /// min is an exclusive threshold; the default of 0 means any positive damage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasPhysicalDamage(int min = 0)
        {
            return this.physicalDamage > min;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasMagicDamage(int min = 0)
        {
            return this.magicDamage > min;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isDamaged()
        {
            // Uses the default thresholds, so either damage value above zero counts.
            return this.hasPhysicalDamage() || this.hasMagicDamage();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isBlocked()
        {
            return this.has(EffectResultState.Blocked);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isBlow()
        {
            return this.has(EffectResultState.Blow);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isCritical()
        {
            return this.has(EffectResultState.Critical);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getMaxDamage()
        {
            // Returns the larger of the two damage values, for example 12 for physical 12 and
            // magic 7.
            return Mathf.Max(physicalDamage, magicDamage);
        }

        /// <summary>
        /// Conditional removes calls to this method from builds that do not define UNITY_EDITOR.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void dump()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void serialize(sne.ByteStream stream)
        {
            // The read order must match the write order below: ushort states, bool, two int32
            // damages, byte element, two singles, byte pause type. elementBonus and the dirty flag
            // are not part of the stream.
            if (stream.isInput())
            {
                var input = stream as sne.InputStream;
                this.resultStates = (EffectResultState)input.readUInt16();
                this.shouldIgnoreInvincible = input.readBool();
                this.physicalDamage = input.readInt32();
                this.magicDamage = input.readInt32();
                this.elementType = (ElementType)input.readByte();
                this.value1 = input.readSingle();
                this.value2 = input.readSingle();
                this.pauseType = (PauseType)input.readByte();
            }
            else
            {
                var output = stream as sne.OutputStream;
                // States are written as 16 bits, so flags above bit 15 would not survive the round
                // trip.
                output.write((ushort)this.resultStates);
                output.write(this.shouldIgnoreInvincible);
                output.write(this.physicalDamage);
                output.write(this.magicDamage);
                output.write((byte)this.elementType);
                output.write(this.value1);
                output.write(this.value2);
                output.write((byte)this.pauseType);
            }
        }
    }

    public struct SimpleEffectInfo
    {
        public string name;
        public float scale;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SimpleEffectInfo(string args)
        {
            // "spark/1.5" gives name "spark" and scale 1.5; a null or empty string leaves name
            // null and scale 1, so isValid returns false. Segments after the second are ignored.
            this.name = null;
            this.scale = 1f;
            if (!String.IsNullOrEmpty(args))
            {
                var parameters = args.Split('/');
                this.name = parameters[0];
                if (parameters.Length > 1)
                    this.scale = Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isValid()
        {
            return !String.IsNullOrEmpty(this.name);
        }
    }

    public struct PartEffectInfo
    {
        public string effectName;
        public EntityPart.Value entityPart;
        public Vector3 offset;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PartEffectInfo(string args)
        {
            // args must not be null. If there are more than two segments there must be at least
            // five, or reading the offset throws. For example, "fx/3/0/1.5/0" gives part 3 and
            // offset (0, 1.5, 0).
            string[] parameters = args.Split('/');
            this.effectName = parameters[0];

            if (parameters.Length > 1)
                this.entityPart = (EntityPart.Value)Convert.ToByte(parameters[1]);
            else
                this.entityPart = EntityPart.Value.EntityPivot;

            if (parameters.Length > 2)
            {
                this.offset.x = Convert.ToSingle(parameters[2], CultureInfo.InvariantCulture);
                this.offset.y = Convert.ToSingle(parameters[3], CultureInfo.InvariantCulture);
                this.offset.z = Convert.ToSingle(parameters[4], CultureInfo.InvariantCulture);
            }
            else
            {
                // Without offset segments, the offset is zero.
                this.offset = Vector.zero3;
            }
        }
    }

    public struct CameraZoomInfo
    {
        public float speed;
        public float distance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CameraZoomInfo(string args)
        {
            // "0.5/10" gives speed 0.5 and distance 10. A single segment sets distance to 0, and a
            // non-numeric first segment throws.
            string[] parameters = args.Split('/');
            this.speed = Convert.ToSingle(parameters[0], CultureInfo.InvariantCulture);

            if (parameters.Length > 1)
                this.distance = Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture);
            else
                this.distance = 0f;
        }
    }

    public struct CameraShakeInfo
    {
        public float amount;
        public float duration;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CameraShakeInfo(string args)
        {
            // Parsed the same way as CameraZoomInfo: "0.2/1" gives amount 0.2 and duration 1, and
            // a missing second segment gives duration 0.
            string[] parameters = args.Split('/');
            this.amount = Convert.ToSingle(parameters[0], CultureInfo.InvariantCulture);

            if (parameters.Length > 1)
                this.duration = Convert.ToSingle(parameters[1], CultureInfo.InvariantCulture);
            else
                this.duration = 0f;
        }
    }
}
