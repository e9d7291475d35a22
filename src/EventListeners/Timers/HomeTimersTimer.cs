/*
 * Counts down the per-user wait before the home command can be used again, over the shared
 * ZenteZoPlugin.timerHomeList. Initializer arms new entries with the configured number of minutes.
 * Ticker subtracts 1000 ms from each active entry per call. Triggerer deactivates expired entries
 * and logs each one.
 */
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Shortcuts;
using System.Collections.Generic;
using System.Linq;

namespace ZenteZo.EventListeners.Timers
{
    public class HomeTimersTimer
    {
        public static void Initializer()
        {
            List<TimerHome> uTimers = ZenteZoPlugin.timerHomeList;
            float defTimer = TimerHomes.GetTimerHome();

            if (uTimers != null && uTimers.Count > 0 && uTimers.Any(m => !m.Initiated))
            {
                
                foreach (TimerHome timer in uTimers.FindAll(tmu => !tmu.Initiated))
                {
                    // GetTimerHome returns minutes; multiplying by 60000 gives milliseconds, so 5
                    // minutes becomes 300000 and runs out after 300 Ticker passes.
                    timer.TimeLeft = defTimer * 60000;
                    timer.Active = true;
                    timer.Initiated = true;
                
                    Text.WriteLine($"Command Timer /welbeto-GoHome for user: {timer.OwnerName} initiated.", true, Log.LogType.Info);
                    Text.WriteLine($"User will wait {defTimer} minutes, before they can use it again.", true, Log.LogType.Info);
                }
            }
        }
        public static void Triggerer()
        {
            List<TimerHome> uTimers = ZenteZoPlugin.timerHomeList;

            // Read again here only for the log line, so it reports the current setting, which may
            // differ from the value an entry was armed with.
            float defTimer = TimerHomes.GetTimerHome();
            if (uTimers != null && uTimers.Count > 0 && uTimers.Any(m => (m.Active) && (m.TimeLeft <= 0)))
            {
                
                List<TimerHome> ToBePosted = uTimers.FindAll(m => (m.Active) && (m.TimeLeft <= 0));
                foreach (TimerHome tmr in ToBePosted)
                {
                    tmr.Active = false;
                    // Negative leftovers are reset so an expired entry never keeps a negative
                    // TimeLeft.
                    tmr.TimeLeft = 0;
                }


                ToBePosted.ForEach(m => Text.WriteLine($"Deactivating /welbeto-GoHome command Timer for user: {m.OwnerName} {defTimer} minutes has passed", true, Log.LogType.Info));

                
            }
        }
        public static void Ticker()
        {
            List<TimerHome> uTimers = ZenteZoPlugin.timerHomeList;
            if (uTimers != null && uTimers.Count > 0 && uTimers.Any(m => m.Active))
            {
                uTimers.FindAll(m => m.Active).ForEach(m => m.TimeLeft = m.TimeLeft - 1000.00f);
            }
        }
    }
}
