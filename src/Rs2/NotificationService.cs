/*
 * Schedules and cancels local notifications through UM_NotificationController, and keeps the
 * per-type on/off flags ("setting") and the list of scheduled notifications ("notification") in
 * PlayerPrefs. Init loads both once. scheduleLocalNotification cancels any earlier notification
 * under the same key, works out a delay from account or expedition state, and records the returned
 * ID so that a later cancel can find it. No notification is scheduled when the delay is not
 * positive or the fire time falls between 21:00 and 08:00 server time. An Expansion notification
 * needs setExpeditionTemplate first, or its delay is 0, and it takes its text from the AvatarBase
 * name.
 */
namespace Rs2
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Text;
    using UnityEngine;

    public class NotificationService : MonoSingleton<NotificationService>
    {
        private ExpeditionTemplate _template;
        private AvatarBase _avatarbase;
        private bool _settingLoaded;
        /// <summary>
        /// Indexed by the NotificationType value, so only values 0 to 4 fit.
        /// </summary>
        private bool[] setting = new bool[5];
        private List<NotificationInfo> _notificationList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init()
        {
            base.Init();
            this._notificationList = new List<NotificationInfo>();
            if (!this._settingLoaded)
            {
                this.loadSetting();
                this.loadNotification();
                this._settingLoaded = true;
            }
            UnityEngine.Object.DontDestroyOnLoad(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void scheduleLocalNotification(NotificationType type, string prefsKey = null)
        {
            int delaySeconds;
            // A disabled type returns before anything is cancelled, so pending notifications under
            // this key stay in place.
            if (!this.setting[(int) type])
            {
                return;
            }
            if (prefsKey == null)
            {
                // With the default key there is at most one pending notification per type. Callers
                // that need several must pass their own distinct keys.
                prefsKey = type.ToString();
            }
            // Cancelling first keeps one key from mapping to two platform IDs, because
            // getNotification returns only the first match.
            this.cancelLocalNotification(prefsKey);
            delaySeconds = this.getMsgTime(type);
            // The delay is zero for quiet hours, for a fire time already passed, and for types
            // that getMsgTime does not handle, such as Notice.
            if (delaySeconds <= 0)
            {
                return;
            }
            // The returned ID is the only handle that CancelLocalNotification accepts later.
            int id = SA_Singleton<UM_NotificationController>.Instance.ScheduleLocalNotification(this.getMsgTitle(type), this.getMsgBody(type), delaySeconds);
            this.saveNotificationID(type, prefsKey, id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancelLocalNotification(string key)
        {
            this.cancelNotification(key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancelLocalNotification(NotificationType type)
        {
            int index = 0;
            while (index < this._notificationList.Count)
            {
                if (this._notificationList[index].type == type)
                {
                    // cancelNotification removes one entry, which shifts the next one into this
                    // index, so the index advances only past entries of other types.
                    this.cancelNotification(this._notificationList[index].PrefsKey);
                    continue;
                }
                index++;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setExpeditionTemplate(ExpeditionTemplate template)
        {
            this._template = template;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setAvatarBase(AvatarBase avatarbase)
        {
            this._avatarbase = avatarbase;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSettingNotification(NotificationType type, bool value)
        {
            // The flags are saved as "1|1|0|1|1" style text. With the defaults and type 2 turned
            // on, this becomes "1|1|1|1|1".
            this.setting[(int) type] = value;
            string settingString = string.Empty;
            int index = 0;
            while (index < this.setting.Length)
            {
                if (index != 0)
                {
                    settingString = settingString + "|";
                }
                settingString = settingString + (!this.setting[index] ? 0 : 1);
                index++;
            }
            PlayerPrefs.SetString("setting", settingString);
            // Turning a type off cancels its pending notifications. Turning it on schedules
            // nothing until the next scheduleLocalNotification call.
            if (!value)
            {
                this.cancelLocalNotification(type);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool getSettingNotification(NotificationType type)
        {
            return this.setting[(int) type];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadSetting()
        {
            if (!PlayerPrefs.HasKey("setting"))
            {
                // With nothing stored, each type from Notice up to value 4 takes its flag from
                // defaultSetting.
                NotificationType type = NotificationType.Notice;
                while (((int) type) < 5)
                {
                    this.setting[(int) type] = this.defaultSetting(type) == 1;
                    type = (NotificationType) (((int) type) + 1);
                }
            }
            else
            {
                string settingString = PlayerPrefs.GetString("setting");
                string[] flags = settingString.Split(new string[] { "|" }, StringSplitOptions.None);
                int index = 0;
                while (index < 5)
                {
                    try
                    {
                        // A missing or non-numeric part falls back to the default for that index.
                        // For "1|0", indices 0 and 1 are read and indices 2 to 4 use the defaults.
                        // Any number other than 1 reads as off.
                        this.setting[index] = int.Parse(flags[index]) == 1;
                    }
                    catch (Exception)
                    {
                        this.setting[index] = this.defaultSetting((NotificationType) index) == 1;
                    }
                    index++;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadNotification()
        {
            if (!PlayerPrefs.HasKey("notification"))
            {
                return;
            }
            string notificationString = PlayerPrefs.GetString("notification");
            if (notificationString == string.Empty)
            {
                return;
            }
            // Entries are split on a single "|". This works because each entry is Base64 text from
            // SerializedString, which contains no "|".
            string[] entries = notificationString.Split('|');
            for (int i = 0; i < entries.Length; i++)
            {
                string entry = Encoding.UTF8.GetString(Convert.FromBase64String(entries[i]));
                // A decoded entry that does not parse is skipped, and the rest still load.
                try
                {
                    NotificationInfo item = new NotificationInfo(entry);
                    this._notificationList.Add(item);
                }
                catch (Exception)
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int defaultSetting(NotificationType type)
        {
            // Index 2 is the only type that is off by default.
            int[] defaults = new int[] { 1, 1, 0, 1, 1 };
            return defaults[(int) type];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveNotificationID(NotificationType type, string key, int id)
        {
            NotificationInfo item = new NotificationInfo();
            item.type = type;
            item.PrefsKey = key;
            item.NotificationID = id;
            this._notificationList.Add(item);
            string notificationString = string.Empty;
            // The whole list is written again on every add. Entries A and B are stored as "A|B".
            for (int index = 0; index < this._notificationList.Count; index++)
            {
                if (index != 0)
                {
                    notificationString = notificationString + "|";
                }
                notificationString = notificationString + this._notificationList[index].SerializedString;
            }
            PlayerPrefs.SetString("notification", notificationString);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private NotificationInfo getNotification(string key)
        {
            for (int i = 0; i < this._notificationList.Count; i++)
            {
                if (this._notificationList[i].PrefsKey == key)
                {
                    return this._notificationList[i];
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cancelNotification(string key)
        {
            NotificationInfo notification = this.getNotification(key);
            if (notification == null)
            {
                return;
            }
            SA_Singleton<UM_NotificationController>.Instance.CancelLocalNotification(notification.NotificationID);
            // Only the in-memory list changes here. The stored "notification" string catches up on
            // the next saveNotificationID.
            this._notificationList.Remove(notification);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool isOnlyoneNotificationType(NotificationType type)
        {
            return ((type == NotificationType.Fatigue) || (type == NotificationType.PvPTicket));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getMsgTitle(NotificationType type)
        {
            // Every type uses the same title.
            return L10n.getText("txt_ui_dormenia_redstone2");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getMsgBody(NotificationType type)
        {
            if (type == NotificationType.Fatigue)
            {
                return L10n.getText("txt_msg_fullfatigue");
            }
            if (type == NotificationType.PvPTicket)
            {
                return L10n.getText("txt_msg_fillpvpticket");
            }
            if (type == NotificationType.Expansion)
            {
                // This needs setAvatarBase to have been called; it is reached only when the
                // expedition delay was positive.
                return string.Format(L10n.getText("txt_msg_completeexpansion"), this._avatarbase.name);
            }
            if (type == NotificationType.FiveTowerKeyAlarm)
            {
                return L10n.getText("txt_msg_fill_fivetowerticket");
            }
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getMsgTime(NotificationType type)
        {
            int seconds;
            if (type == NotificationType.Fatigue)
            {
                seconds = (int) this.getFatigueTime().TotalSeconds;
            }
            else if (type == NotificationType.PvPTicket)
            {
                seconds = (int) this.getPvPTicketTime().TotalSeconds;
            }
            else if (type == NotificationType.Expansion)
            {
                seconds = this.getExpansionTime();
            }
            else if (type == NotificationType.FiveTowerKeyAlarm)
            {
                seconds = (int) this.getFiveTowerKeyTime().TotalSeconds;
            }
            else
            {
                seconds = 0;
            }
            // At server time 20:30, a 3600 s delay lands at 21:30, hour 21, so the delay is
            // dropped and no notification is scheduled.
            if (this.checkTime(seconds))
            {
                seconds = 0;
            }
            // A negative delay means the time has already passed, and it is clamped to 0.
            return Mathf.Max(0, seconds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkTime(int second)
        {
            DateTime time = TimeManager.serverTime.AddSeconds(second);
            // The hour check reads TimeManager.serverTime, while the delay calculations use
            // serverTimeUTC.
            return ((time.Hour >= 21) || (time.Hour < 8));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TimeSpan getFatigueTime()
        {
            Avatar selectedAvatar = Singleton<Account>.instance.activeAvatar;
            // Ten minutes per missing fatigue point, minus the time since the last update. With a
            // maximum of 100, fatigue of 94 and 15 minutes elapsed, the result is 60 − 15 = 45
            // minutes.
            return (new TimeSpan(0, 10 * (((int) selectedAvatar.getMaxFatigueLimit()) - selectedAvatar.fatigue), 0) - (TimeManager.serverTimeUTC - selectedAvatar.fatigueUpdateTimeUTC));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TimeSpan getPvPTicketTime()
        {
            Rs2.Protocol.PvPMyInfo pvpRankInfo = Singleton<Account>.instance.pvpRankInfo;
            // Thirty minutes for each of (5 − ticket − 1) tickets, minus the time since the last
            // update. With 2 tickets and 10 minutes elapsed, the result is 60 − 10 = 50 minutes.
            // At 4 tickets or more the result is negative, so nothing is scheduled.
            return (new TimeSpan(0, 30 * ((5 - pvpRankInfo.ticket) - 1), 0) - (TimeManager.serverTimeUTC - pvpRankInfo.ticketUpdateTimeUTC));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getExpansionTime()
        {
            if (this._template != null)
            {
                // entry.time is used directly as seconds.
                return (int) this._template.entry.time;
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TimeSpan getFiveTowerKeyTime()
        {
            Account account = Singleton<Account>.instance;
            TimeSpan sinceLastKeyUpdate = (TimeManager.serverTimeUTC - account.towerFreeKeyUpdateTimeUTC);
            // rechargeTerm seconds for each missing free key, minus the elapsed time. With a term
            // of 600, a maximum of 5 and 3 keys held, the total is 1200 s. After 300 s have
            // passed, 900 s remain.
            return (new TimeSpan(0, 0, ((int) MonoSingleton<TowerKeyManager>.instance.rechargeTerm) * (account.towerMaxFreeKeyCount - account.towerFreeKeyCount))) - sinceLastKeyUpdate;
        }
    }
}
