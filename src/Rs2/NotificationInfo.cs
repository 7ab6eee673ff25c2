/*
 * Holds one scheduled local notification as its type, the PrefsKey it is filed under and the
 * platform notification ID, and turns it into text and back. SerializedString joins the three
 * parts with "||" and Base64-encodes the result, and the string constructor expects that text
 * after it has been decoded.
 */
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
        /// Reads the decoded form of SerializedString, "type||PrefsKey||NotificationID". Text that
        /// does not hold exactly variableCount parts, or a part that is no number, throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NotificationInfo(string input)
        {
            string[] values = input.Split(new string[] { SPLITTER }, StringSplitOptions.None);
            if (values.Length != variableCount)
            {
                throw new FormatException(input);
            }

            this.type = (NotificationType)int.Parse(values[0]);
            this.PrefsKey = values[1];
            this.NotificationID = int.Parse(values[2]);
        }

        public string SerializedString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Base64 output never holds "|", so NotificationService can join many entries with
                // a single "|". Type 2, key "K" and ID 7 become "2||K||7" before encoding.
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(((int) this.type).ToString() + "||" + this.PrefsKey + "||" + this.NotificationID.ToString()));
            }
        }
    }
}
