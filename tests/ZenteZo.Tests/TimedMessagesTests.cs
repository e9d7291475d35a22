/*
 * Tests the timer and scheduled message modules through chat commands, checking their config files
 * and the messages players receive. WithTimerMessages and WithScheduledMessages enable a module,
 * run the test body, delete the listed titles and disable the module again in finally, even when
 * the body fails. Sends are counted with Heard from a message mark taken before the module starts.
 * Several tests wait on the real clock, so they use sleeps, long Eventually limits and time ranges
 * rather than exact instants.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Eco.Gameplay.Players;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Jobs 20, 21 and 49: timer messages, scheduled messages and the timer threads that send
	/// them, then the rules their times follow. Each test turns a module on and, with its own messages
	/// deleted, off again, so no other test's players hear them.</summary>
	public class TimedMessagesTests
	{
		static User Admin => Login("timed_ann", admin: true);

		static string TimerFile => File.ReadAllText(ModFile("Config/TimerMessages.json"));

		static string ScheduledFile => File.ReadAllText(ModFile("Config/ScheduledMessages.json"));

		/// <summary>
		/// Counts the messages to the user after index from that contain the text.
		/// </summary>
		static int Heard(User user, string text, int from) => Messages(user, from).Count(m => m.Contains(text));

		static void WithTimerMessages(Action body, params string[] titles)
		{
			Say(Admin, "/welbeto-TimerMsgEnable", "Timer Messages Module");
			try
			{
				body();
			}
			finally
			{
				foreach (string title in titles)
					Say(Admin, "/welbeto-DelTimerMsg " + title, "timer message");
				Say(Admin, "/welbeto-TimerMsgDisable", "Timer Messages Module");
			}
		}

		static void WithScheduledMessages(Action body, params string[] titles)
		{
			Say(Admin, "/welbeto-ScheduledEnable", "Scheduled Messages Module");
			try
			{
				body();
			}
			finally
			{
				foreach (string title in titles)
					Say(Admin, "/welbeto-ScheduledDelete " + title, "message");
				Say(Admin, "/welbeto-ScheduledDisable", "Scheduled Messages Module");
			}
		}

		/// <summary>Keeps the clock away from a minute's edges, so a time worked out now still holds
		/// when the plug-in reads the clock a moment later.</summary>
		static void AwayFromMinuteEdge()
		{
			// Waits while the seconds are below 2 or above 50.
			while (DateTime.Now.Second < 2 || DateTime.Now.Second > 50)
				Thread.Sleep(200);
		}

		[Fact]
		public void OneMinuteTimerMessageReachesEveryOnlinePlayer()
		{
			var bob = Login("timed_bob");
			var cid = Login("timed_cid");
			// Marks are taken before the module is enabled, so any send after that counts.
			int bobMark = Count(bob), cidMark = Count(cid);
			WithTimerMessages(() =>
			{
				// Interval of 1 minute; with true the message is also sent as an announcement,
				// shown by the ServerAnnouncement line.
				Say(Admin, "/welbeto-SetTimerMsg TimedMinute, Timed hello every minute, 1, true", "Added new timer message: <color=white>TimedMinute");
				Assert.Contains("\"Message\": \"Timed hello every minute\"", TimerFile);
				Eventually(() => Heard(bob, "ServerAnnouncement: Timed hello every minute", bobMark) > 0
					&& Heard(cid, "ServerAnnouncement: Timed hello every minute", cidMark) > 0, "the minute message", 75);
				// Within this window each player gets the chat line exactly once, and the
				// announcement also once.
				Assert.Equal(1, Heard(bob, "SERVER: </color><color=white>Timed hello every minute", bobMark));
				Assert.Equal(1, Heard(cid, "SERVER: </color><color=white>Timed hello every minute", cidMark));
				Assert.Equal(1, Heard(bob, "ServerAnnouncement: Timed hello every minute", bobMark));
			}, "TimedMinute");
			// Deleting the title in cleanup also removes it from the config file.
			Assert.DoesNotContain("TimedMinute", TimerFile);
		}

		[Fact]
		public void ScheduledMessageAtTheNextMinuteFiresOnce()
		{
			var bob = Login("timed_bob");
			int mark = Count(bob);
			// Near the end of a minute the computed next minute could pass before the command is
			// read, so the test waits for it.
			while (DateTime.Now.Second > 55)
				Thread.Sleep(200);
			DateTime next = DateTime.Now.AddMinutes(1);
			// Cuts the time down to whole minutes, e.g. 10:41:30 plus one minute gives 10:42:00.
			next = next.Date.AddHours(next.Hour).AddMinutes(next.Minute);
			WithScheduledMessages(() =>
			{
				Say(Admin, $"/welbeto-ScheduledSet TimedNext, Timed at the next minute, {next.Hour}, {next.Minute}, false",
					$"which will trigger at: <color=white>{next:HH:mm}</color>");
				Assert.Contains("\"Title\": \"TimedNext\"", ScheduledFile);
				Eventually(() => Heard(bob, "Timed at the next minute", mark) > 0, "the scheduled message", 70);
				// The countdown takes its first whole second off at once, so it may run out up
				// to a second before the clock reaches the minute.
				Assert.True(DateTime.Now >= next.AddSeconds(-1), "sent before " + next.ToString("HH:mm"));
				// A three-second pause lets a second send show up if there was one.
				Thread.Sleep(3000);
				Assert.Equal(1, Heard(bob, "SERVER: </color><color=white>Timed at the next minute", mark));
				// With false no announcement is sent.
				Assert.Equal(0, Heard(bob, "ServerAnnouncement: Timed at the next minute", mark));
			}, "TimedNext");
			Assert.DoesNotContain("TimedNext", ScheduledFile);
		}

		/// <summary>One ticker takes one second off per second; a second ticker, or a second
		/// triggerer, would send the message twice as often or twice at once.</summary>
		[Fact]
		public void TimerThreadsSendARepeatingMessageOncePerInterval()
		{
			var bob = Login("timed_bob");
			int mark = Count(bob);
			// Elapsed times at which each new message was first seen while polling.
			var arrivals = new System.Collections.Generic.List<TimeSpan>();
			var clock = Stopwatch.StartNew();
			WithTimerMessages(() =>
			{
				// 0.2 minutes is twelve seconds.
				Say(Admin, "/welbeto-SetTimerMsg TimedRepeat, Timed every twelve seconds, 0.2, false", "Added new timer message");
				Eventually(() =>
				{
					int heard = Heard(bob, "Timed every twelve seconds", mark);
					// Records one arrival per newly counted message; two sent at once get the same
					// time and fail the gap check below.
					while (arrivals.Count < heard)
						arrivals.Add(clock.Elapsed);
					return heard >= 2;
				}, "two repeats", 40);
			}, "TimedRepeat");
			Assert.Equal(2, arrivals.Count);
			// The two sends must be about 12 seconds apart; 10 to 16 allows for polling delay.
			Assert.InRange((arrivals[1] - arrivals[0]).TotalSeconds, 10, 16);
			// The clock starts before the module is enabled, so the first send may come up to 18
			// seconds after it.
			Assert.InRange(arrivals[0].TotalSeconds, 10, 18);
		}

		[Fact]
		public void TimerMessageTitlesMatchByPartAndMustBeUnambiguous()
		{
			// Cleanup deletes by the part "TimedTwin"; by then only the Right message is left, so
			// the part is not ambiguous.
			WithTimerMessages(() =>
			{
				Say(Admin, "/welbeto-SetTimerMsg TimedTwin Left, Left twin, 30, false", "Added new timer message");
				Say(Admin, "/welbeto-SetTimerMsg TimedTwin Right, Right twin, 30, false", "Added new timer message");
				// Titles are compared without regard to case, so this counts as a duplicate.
				Say(Admin, "/welbeto-SetTimerMsg timedtwin right, Third twin, 30, false", "This timer message already exists. Please use different title name.");
				Say(Admin, "/welbeto-DelTimerMsg timedtwin", "returns multiple messages");
				Say(Admin, "/welbeto-DelTimerMsg TimedNobody", "Could not find specified timer message");
				// A part of the title, in any case, is enough when it matches only one message.
				Say(Admin, "/welbeto-DelTimerMsg twin left", "Deleted timer message: <color=white>TimedTwin Left");
				Assert.DoesNotContain("TimedTwin Left", TimerFile);
				int mark = Count(Admin);
				Say(Admin, "/welbeto-CheckTimers", "TimedTwin Right");
				// The deleted message no longer appears in the timer list.
				Assert.DoesNotContain(Messages(Admin, mark), m => m.Contains("TimedTwin Left"));
			}, "TimedTwin");
		}

		[Fact]
		public void RunningAndDefaultTimersChangeAndReloadRestartsThem()
		{
			WithTimerMessages(() =>
			{
				Say(Admin, "/welbeto-SetTimerMsg TimedRun, Timed run, 10, false", "Added new timer message");
				// The initializer sets a new message's time left within a second of adding it.
				Thread.Sleep(2500);
				// Time left may not exceed the message's default of 10 minutes.
				Say(Admin, "/welbeto-ChangeRunningTimerMsg TimedRun, 12", "Time left timer of 12 is larger than the default timer for TimedRun of 10.");
				Say(Admin, "/welbeto-ChangeRunningTimerMsg TimedRun, 0.5", "with time left timer: <color=white>0.5");
				int mark = Count(Admin);
				// With 0.5 minutes left the list shows 0m for the next send.
				Say(Admin, "/welbeto-CheckTimers", "TimedRun</color> every 10 min, next in <color=yellow>0m ");
				// The second message after the mark is the line for this timer.
				Assert.Contains("TimedRun", Messages(Admin, mark)[1]);

				Say(Admin, "/welbeto-ChangeDefTimerMsg TimedRun, 2001", "Wrong timer value: 2001 please use values between 0.2 and 2000.");
				Say(Admin, "/welbeto-ChangeDefTimerMsg TimedRun, 20", "Set new timer of <color=white>20</color> for message: <color=white>TimedRun");
				// The new default is saved as 20.0 before the message text; removing "\r" makes
				// the check independent of line endings.
				Assert.Contains("\"TimerMinutes\": 20.0,\n        \"Message\": \"Timed run\"", TimerFile.Replace("\r", ""));
				Say(Admin, "/welbeto-CheckTimers", "TimedRun</color> every 20 min, next in <color=yellow>0m ");

				Say(Admin, "/welbeto-ConfigTimersReload", "Timer Msgs configuration has been reloaded");
				Thread.Sleep(2500);
				// Reload restarts the countdown from the new default, so after 2.5 seconds it
				// shows 19m.
				Say(Admin, "/welbeto-CheckTimers", "TimedRun</color> every 20 min, next in <color=yellow>19m ");
			}, "TimedRun");
		}

		[Theory]
		[InlineData("/welbeto-SetTimerMsg TimedShort, Too short, 0.1, false", "Wrong timer value: 0.1 please use values between 0.2 and 2000.")]
		[InlineData("/welbeto-ScheduledSet TimedLate, Too late, 24, 0, false", "Wrong timer value: 24 please use values between 0 and 23.")]
		[InlineData("/welbeto-ScheduledSet TimedLate, Too late, 23, 60, false", "Wrong timer value: 60 please use values between 0 and 59.")]
		[InlineData("/welbeto-DelTimerMsg TimedOff", "Module <color=yellow>Timer Messages</color> is currently <color=red>disabled")]
		[InlineData("/welbeto-CheckTimers", "Module <color=yellow>Timer Messages</color> is currently <color=red>disabled")]
		[InlineData("/welbeto-ScheduledList", "Module <color=yellow>Scheduled Messages</color> is currently <color=red>disabled")]
		[InlineData("/welbeto-ScheduledTime TimedOff, 1, 1", "Module <color=yellow>Scheduled Messages</color> is currently <color=red>disabled")]
		public void MistakesAreRefusedAndNothingIsStored(string command, string expected)
		{
			// Range cases are refused outright. The remaining cases find their module disabled,
			// since every test here turns its module off when done.
			Say(Admin, command, expected);
			Assert.DoesNotContain("TimedShort", TimerFile);
			// No refused command may leave a title in either file.
			Assert.DoesNotContain("TimedLate", ScheduledFile);
		}

		/// <summary>The time left runs to the next time the clock shows the message's hour and
		/// minute, past midnight when that time has gone by today. ScheduledTime moves it.</summary>
		[Theory]
		[InlineData(90, "1h 29m")]
		[InlineData(-30, "23h 29m")]
		public void ScheduledTimeMovesTheCountdownToTheNextClockTime(int minutesFromNow, string left)
		{
			WithScheduledMessages(() =>
			{
				AwayFromMinuteEdge();
				// The first time is five hours away; the move target is now plus the case's
				// minutes.
				DateTime first = DateTime.Now.AddHours(5), at = DateTime.Now.AddMinutes(minutesFromNow);
				Say(Admin, $"/welbeto-ScheduledSet TimedClock, Timed clock, {first.Hour}, {first.Minute}, false", "Added new scheduled message");
				// The answer prints hour and minute without zero padding.
				Say(Admin, $"/welbeto-ScheduledTime TimedClock, {at.Hour}, {at.Minute}", $"Set new time of <color=white>{at.Hour}:{at.Minute}</color>");
				// The file stores the new Hour and Minutes ahead of the message text.
				Assert.Contains($"\"Hour\": {at.Hour},\n        \"Minutes\": {at.Minute},\n        \"Message\": \"Timed clock\"", ScheduledFile.Replace("\r", ""));
				// Gives the countdown time to pick up the new time. For +90 the target is just
				// under 90 minutes away, shown as 1h 29m. For -30 that time has passed today, so
				// it runs to tomorrow: 24h minus 30m and some seconds, shown as 23h 29m.
				Thread.Sleep(1500);
				Say(Admin, "/welbeto-ScheduledList", $"TimedClock</color> at <color=yellow>{at:HH:mm}</color>, next in {left}");
			}, "TimedClock");
		}
	}
}
