namespace Rs2
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;

    public class NotificationInfo
    {
        public const int variableCount = 3;
        public const string SPLITTER = "||";
        public string PrefsKey;
        public int NotificationID;
        public NotificationType type;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotificationInfo()
        {
        }

        /// <summary>
        /// Base64 of "type||PrefsKey||NotificationID". For example, type 1, key "PvPTicket" and ID
        /// 7 encode "1||PvPTicket||7". Base64 keeps that "||" from clashing with the single "|"
        /// between saved entries.
        /// </summary>
        public string SerializedString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(((int) this.type).ToString() + "||" + this.PrefsKey + "||" + this.NotificationID.ToString()));
            }
        }
    }
}
