/*
 * Checks daily reminders in the options scene. Two AddDailyNotification objects are built with
 * phrase keys, which are translated through phrases. The test reads Manager.Instance.scheduled to
 * check the count, the texts, the weekly repeat and the trigger times. It then taps the on and off
 * switch buttons and checks Manager.Instance.NotificationsEnabled after each tap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UTNotifications;
using UnityEngine;
using Xunit;
using static Builders;

public class NotificationTests : GameTest
{
	/// <summary>
	/// seconds is the time of day after midnight; titles and texts are phrase keys, not shown text.
	/// </summary>
	static void reminders(GameObject s, int id, int seconds)
	{
		AddDailyNotification daily = child(s, "reminders " + id).AddComponent<AddDailyNotification>();
		daily.id = id;
		daily.seconds = seconds;
		daily.titles = new[] { "miss title", "hungry title" };
		daily.texts = new[] { "miss text", "hungry text" };
	}

	static void switchButton(GameObject s, bool on)
	{
		// The on button covers x 0 to 100 and the off button x 200 to 300, so taps at x 50 and 250
		// hit them.
		actionButton(s, on ? "notifications on" : "notifications off", new Rect(on ? 0 : 200, 0, 100, 100)).AddComponent<ChangeNotificationState>().activateNotifications = on;
	}

	[Fact]
	public void J50_EachDayHasATranslatedReminderAtItsTimeAndTheSwitchTurnsThemOffAndOn()
	{
		startGame("options", s =>
		{
			reminders(s, 1, 0);
			reminders(s, 2, 86399);
			switchButton(s, true);
			switchButton(s, false);
		}, m => phrases(m, new Dictionary<string, string>
		{
			{ "miss title", "Your baby misses you" }, { "miss text", "Come and play" },
			{ "hungry title", "Your baby is hungry" }, { "hungry text", "Time to eat" },
		}));
		List<ScheduledNotification> scheduled = Manager.Instance.scheduled;
		// 2 reminders times 7 days gives 14 entries.
		Assert.Equal(14, scheduled.Count);
		Assert.All(scheduled, n => Assert.Contains(n.title + ": " + n.text, new[] { "Your baby misses you: Come and play", "Your baby is hungry: Time to eat" }));
		// Each entry repeats weekly: 7 × 86400 = 604800 seconds.
		Assert.All(scheduled, n => Assert.Equal(7 * 24 * 60 * 60, n.intervalSeconds));
		// Reminder 1 at second 0 of today is expected from tomorrow, days 1 to 7; reminder 2 at
		// 86399 (23:59:59) is expected from today, days 0 to 6. Entries are matched by id modulo
		// 1000000.
		Assert.Equal(Enumerable.Range(1, 7).Select(d => DateTime.Today.AddDays(d)), scheduled.Where(n => n.id % 1000000 == 1).Select(n => n.triggerDateTime).OrderBy(d => d));
		Assert.Equal(Enumerable.Range(0, 7).Select(d => DateTime.Today.AddSeconds(86399).AddDays(d)), scheduled.Where(n => n.id % 1000000 == 2).Select(n => n.triggerDateTime).OrderBy(d => d));

		tap(new Vector2(250, 50));
		Assert.False(Manager.Instance.NotificationsEnabled());
		tap(new Vector2(50, 50));
		Assert.True(Manager.Instance.NotificationsEnabled());
	}
}
