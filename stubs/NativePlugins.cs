// Stand-in for VoxelBusters NativePlugins (a device's local notifications): what the game schedules is kept in
// NPBinding.NotificationService.ScheduledNotifications for the host to read; nothing is shown.
using System;
using System.Collections;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public string SoundName { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }
    }

    public class NotificationService
    {
        public readonly List<CrossPlatformNotification> ScheduledNotifications = new List<CrossPlatformNotification>();

        /// <summary>
        /// Records the notification and returns the list's new count as its id; unlike the plugin,
        /// nothing reaches the device's notification system.
        /// </summary>
        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            ScheduledNotifications.Add(notification);
            return ScheduledNotifications.Count.ToString();
        }
    }

    public static class NPBinding
    {
        public static readonly NotificationService NotificationService = new NotificationService();

        /// <summary>
        /// Host.Reset empties the list through Host.Cleared.
        /// </summary>
        static NPBinding() { UnityEngine.Host.Cleared += NotificationService.ScheduledNotifications.Clear; }
    }
}
