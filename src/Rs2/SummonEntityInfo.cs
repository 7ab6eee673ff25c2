/*
 * Holds the settings for a summoned entity and reads or writes them as a fixed sequence of binary
 * fields through serialize. When the entity code's type is Drone, the drone properties reuse
 * existing fields with other meanings: level serves as the drone index, duration as the summon
 * time offset, and the entity part as the cross direction order flag. The value constructor leaves
 * formation angle, keep distance and entity part at their defaults, so these are filled in by the
 * setters afterwards.
 */
using System.Runtime.CompilerServices;
using sne;
using UnityEngine;

namespace Rs2
{
	public class SummonEntityInfo : IStreamable
	{
		public bool isDrone
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return DataCode.getCodeType(this.entityCode) == CodeType.Value.Drone;
			}
		}

		public int droneIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Level is stored as ushort, so the drone index is always between 0 and 65535.
				return (int)this.level;
			}
		}

		public float droneSummonTimeOffset
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.duration;
			}
		}

		public bool isDroneDirectionOrderCross
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Only LeftHand counts as cross order; any other part reads as false.
				return this.entityPart == EntityPart.Value.LeftHand;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SummonEntityInfo()
		{
		}

		/// <summary>
		/// The effect's third value is kept as duration and its formation count as the most
		/// entities kept at once.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SummonEntityInfo(DataCode.Value entityCode, int level, float duration, byte maxEntityCount)
		{
			this.entityCode = entityCode;
			// The int level is narrowed to ushort without a range check, so 70000 is stored as
			// 4464 (70000 minus 65536).
			this.level = (ushort)level;
			this.duration = duration;
			this.maxEntityCount = maxEntityCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setFormationAngle(float angle)
		{
			this.formationAngle = angle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setKeepDistance(float distance)
		{
			this.keepDistance = distance;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setEntityPart(EntityPart.Value part)
		{
			this.entityPart = part;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void serialize(ByteStream stream)
		{
			// Reading and writing must keep the same field order and widths; changing one side
			// alone shifts every later field in the stream.
			if (stream.isInput())
			{
				InputStream inputStream = stream as InputStream;
				this.entityCode = (DataCode.Value)(int)inputStream.readUInt32();
				this.level = inputStream.readUInt16();
				this.duration = inputStream.readSingle();
				this.maxEntityCount = inputStream.readByte();
				this.formationAngle = inputStream.readSingle();
				this.keepDistance = inputStream.readSingle();
				this.entityPart = (EntityPart.Value)inputStream.readByte();
			}
			else
			{
				OutputStream outputStream = stream as OutputStream;
				outputStream.write((uint)this.entityCode);
				outputStream.write(this.level);
				outputStream.write(this.duration);
				outputStream.write(this.maxEntityCount);
				outputStream.write(this.formationAngle);
				outputStream.write(this.keepDistance);
				outputStream.write((byte)this.entityPart);
			}
		}

		public DataCode.Value entityCode;

		public ushort level;

		public float duration;

		public byte maxEntityCount;

		public float formationAngle;

		public float keepDistance;

		public EntityPart.Value entityPart;
	}
}
