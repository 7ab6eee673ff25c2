/*
 * Reads a raid result from the stream: a gold amount, then a list of per-avatar rewards. Both
 * serialize methods only read; in output mode they write nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using sne;
using Rs2.Protocol;
 
namespace Rs2.Multi
{
	public class RaidReward : IStreamable
	{
		public class PersonalReward : IStreamable
		{
			public ulong avatarId;
			public ItemInfo item;
			public long addExp;
			public long totalExp;
			public int level;
			public int point;
			public int coin;
			
			public virtual void serialize(ByteStream stream)
			{

                if (stream.isInput())
				{
					InputStream inputStream = stream as InputStream;
					// The read order must match the sender: a uint64 id, the item, two int64
					// experience values, then three int32 values.
					avatarId = inputStream.readUInt64();
					if (item == null)
						item = new ItemInfo();
                    item.serialize(stream);
                    addExp = inputStream.readInt64();
                    totalExp = inputStream.readInt64();
                    level = inputStream.readInt32();
					point = inputStream.readInt32();
                    coin = inputStream.readInt32();
				}
			}
		};

		public uint gold;

		public List<PersonalReward> rewards;

		public bool isRewarded()
		{
			// Returns false both before any read and when the list came back empty.
			return rewards != null && rewards.Count > 0;
		}

        public virtual void serialize(ByteStream stream)
		{
			if (stream.isInput())
			{
				InputStream inputStream = stream as InputStream;
				gold = inputStream.readUInt32();
				// A fresh list is made on each read, and StreamExtension.serialize fills it from
				// the same stream.
				rewards = new List<PersonalReward>();

                StreamExtension.serialize(rewards, stream);
            }
        }
    }
}
