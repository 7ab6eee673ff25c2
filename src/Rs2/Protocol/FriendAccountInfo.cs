/*
 * Serializable record of a friend account. It stores its timestamps in UTC and offers local-time
 * properties over them. Unlike the farm types, these getters convert even zero-tick values.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class FriendAccountInfo
    {
        public string nickname;
        public UInt64 accountId;
        public UInt64 avatarId;
        public Int16 level;
        public DataCode.Value playerCode;
        public DateTime updateTimeUTC;
        public DateTime sendTimeUTC;
        public DateTime lastUseTimeUTC;
        public FriendState relation;
        public byte isNew;

        public string user_id;
        public byte visible;

        public DateTime updateTime
        {
            get { return updateTimeUTC.ToLocalTime(); }
            set { updateTimeUTC = value.ToUniversalTime(); }
        }

        public DateTime sendTime
        {
            get { return sendTimeUTC.ToLocalTime(); }
            set { sendTimeUTC = value.ToUniversalTime(); }
        }

        /// <summary>
        /// This property is read-only, so lastUseTimeUTC can only be changed through the field
        /// itself.
        /// </summary>
        public DateTime lastUseTime
        {
            get { return lastUseTimeUTC.ToLocalTime(); }
        }
    }
}
