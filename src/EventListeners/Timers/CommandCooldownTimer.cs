/*
 * Runs the command-cooldown countdown in three passes over the shared
 * ZenteZoPlugin.commandCooldownsList: Initializer marks new entries active, Ticker takes 1000 ms
 * off each active entry per call, and Triggerer switches off entries that have reached zero.
 */
using ZenteZo.Entities;
using System.Collections.Generic;
using System.Linq;

namespace ZenteZo.EventListeners.Timers
{
    internal class CommandCooldownTimer
    {
        public static void Initializer()
        {
            List<TimerCommandCooldown> uTimers = ZenteZoPlugin.commandCooldownsList;
            // Only flags are set here; TimeLeft is not touched, so the countdown starts from
            // whatever value the entry already holds.
            if (uTimers != null && uTimers.Count > 0 && uTimers.Any(m => !m.Initiated))
            {
                foreach (var timer in uTimers.FindAll(tmu => !tmu.Initiated))
                {
                    timer.Active = true;
                    timer.Initiated = true;
                }
            }
        }
        public static void Triggerer()
        {
            List<TimerCommandCooldown> uTimers = ZenteZoPlugin.commandCooldownsList;

            if (uTimers != null && uTimers.Count > 0 && uTimers.Any(m => m.Active && (m.TimeLeft <= 0)))
            {
                List<TimerCommandCooldown> ToBePosted = uTimers.FindAll(m => m.Active && m.TimeLeft <= 0);
                // Deactivated before being clamped to zero, so an entry that overshot to, say,
                // -500 ends up inactive and reading 0.
                ToBePosted.ForEach(m => m.Active = false);
                ToBePosted.ForEach(m => m.TimeLeft = 0);
            }
        }
        public static void Ticker()
        {
            List<TimerCommandCooldown> uTimers = ZenteZoPlugin.commandCooldownsList;
            if (uTimers != null && uTimers.Count > 0 && uTimers.Any(m => m.Active))
            {
                uTimers.FindAll(m => m.Active).ForEach(m => m.TimeLeft = m.TimeLeft - 1000.00f);
            }
        }
    }
}
