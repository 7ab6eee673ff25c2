/*
 * Defines two serializable avatar records that read or write themselves through a ByteStream. Each
 * serialize method checks the stream's direction, then reads or writes its fields in a fixed
 * order. The derived class first calls the base method, so name and avatarId always come first on
 * the wire, followed by account id, player code, level, experience, equipment and skills. Readers
 * and writers must keep exactly this order.
 */
using System;
using System.Collections.Generic;
using sne;

namespace Rs2.Protocol
{
    [Serializable]
    public class AvatarCreateInfo : IStreamable
    {
        public string name;
        public UInt64 avatarId;
        /// <summary>
        /// gold, cash and subcash are not written or read by serialize, so they never travel
        /// through the stream.
        /// </summary>
        public Int32 gold;
        public Int32 cash;
        public Int32 subcash;

        public UInt64 asAvatarId { get { return avatarId; } }
        public virtual void serialize(ByteStream stream)
        {
            // The stream is cast to InputStream or OutputStream based on isInput, so its reported
            // direction must match its actual type.
            if (stream.isInput())
            {
                InputStream reader = stream as InputStream;
                name = reader.readString();
                avatarId = reader.readUInt64();
            }
            else
            {
                OutputStream writer = stream as OutputStream;
                writer.write(name);
                writer.write(avatarId);
            }
        }
    }


    [Serializable]
    public class BaseAvatarInfo : AvatarCreateInfo
    {
        public UInt64 accountId;
        public UInt32 playerCode;
        public UInt16 level;
        public UInt64 experience;
        public List<ItemInfo> equipments;
        public List<SkillInfo> skills;

        public UInt64 asAccountId { get { return accountId; } }
        /// <summary>
        /// Casting through Int32 turns playerCode into the enum. A value above Int32.MaxValue would
        /// wrap to a negative code.
        /// </summary>
        public DataCode.Value playerDataCode { get { return (DataCode.Value)(Int32)playerCode; } }
        public override void serialize(ByteStream stream)
        {
            base.serialize(stream);
            if (stream.isInput())
            {
                InputStream reader = stream as InputStream;
                accountId = reader.readUInt64();
                playerCode = reader.readUInt32();
                level = reader.readUInt16();
                experience = reader.readUInt64();

                // A list must exist before StreamExtension.serialize runs. On input it is filled
                // from the stream, so any existing items stay in front of the read ones.
                if (equipments == null) equipments = new List<ItemInfo>();
                StreamExtension.serialize(equipments, stream);

                if (skills == null) skills = new List<SkillInfo>();
                StreamExtension.serialize(skills, stream);

            }
            else
            {
                OutputStream writer = stream as OutputStream;
                writer.write(accountId);
                writer.write(playerCode);
                writer.write(level);
                writer.write(experience);
                // On output, a null list is replaced by an empty one before writing, which also
                // changes this object's field.
                if (equipments == null) equipments = new List<ItemInfo>();
                StreamExtension.serialize(equipments, stream);

                if (skills == null) skills = new List<SkillInfo>();
                StreamExtension.serialize(skills, stream);
            }
        }
    }
}
