// Stand-in for UTNotifications, the device's local notifications: it holds what the game schedules.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class ScheduledNotification
	{
		public DateTime triggerDateTime;
		public int intervalSeconds, id;
		public string title, text, notificationProfile;
	}

	public class Manager
	{
		public static Manager Instance { get; } = new Manager();

		bool enabled = true;
		public readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

		/// <summary>
		/// Ignores its arguments and returns true without registering anything, unlike the plugin,
		/// which sets up the device's notifications.
		/// </summary>
		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId) { return true; }
		public bool NotificationsEnabled() { return enabled; }
		public void SetNotificationsEnabled(bool value) { enabled = value; }
		public void CancelAllNotifications() { scheduled.Clear(); }

		public void ScheduleNotificationRepeating(DateTime triggerDateTime, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
		{
			scheduled.RemoveAll(n => n.id == id);
			scheduled.Add(new ScheduledNotification { triggerDateTime = triggerDateTime, intervalSeconds = intervalSeconds, title = title, text = text, id = id, notificationProfile = notificationProfile });
		}
	}
}
