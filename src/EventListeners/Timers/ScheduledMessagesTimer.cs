/*
 * Announces configured messages at set times of day from the shared
 * ZenteZoPlugin.scheduledMessagesList. When the list is empty, Initializer turns the module off
 * both in stored settings and in the runtime flag. Otherwise it gives each new message a trigger
 * time and the time left until it. Ticker takes one second off every initiated message. Triggerer
 * broadcasts each message whose trigger check passes, then recomputes its time left to the next
 * occurrence.
 */
using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Shortcuts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteZo.EventListeners.Timers
{
    public class ScheduledMessagesTimer
    {
        public static void Initializer()
        {
            List<ScheduledMessage> uTimers = ZenteZoPlugin.scheduledMessagesList;
            // Computed before the empty-list check; for a null or empty list it is false, so the
            // loop below is skipped.
            bool notInitedMsgs = uTimers != null && uTimers.Count > 0 && uTimers.Any(m => !m.Initiated);

            if (uTimers == null || uTimers.Count == 0)
            {
                Text.WriteLine("Scheduled Messages Module is enabled, but there are no messages declared. Disabling the module.", true, Log.LogType.Info);

                try
                {
                    ScheduledMessagesStorage data = ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule");
                    data.ModuleEnabled = false;
                    ZenteZoPlugin.ScheduledMessages.Set("ScheduledMessagesModule", data);

                    ZenteZoPlugin.scheduledMsgsEnabled = false;
                    Text.WriteLine("Scheduled Messages Module has been disabled.", true, Log.LogType.Info);
                }
                catch (Exception ex)
                {
                    // The runtime flag is cleared even when saving fails, so the Handler loops
                    // stop calling this module for the rest of the session, while the stored
                    // setting may still say enabled.
                    ZenteZoPlugin.scheduledMsgsEnabled = false;
                    Helpers.Display.Errors.ErrorConsoleSavingData("Scheduled Messages Module", ex, true);
                }
            }

            if (notInitedMsgs)
            {

                foreach (ScheduledMessage timer in uTimers.FindAll(tmu => !tmu.Initiated))
                {
                    timer.TriggerTime = ScheduledMessagesHelper.FormatTriggerTime(timer, true);
                    // Only the current time of day is passed in, as an HH:mm:ss string with no
                    // date.
                    timer.TimeLeft = ScheduledMessagesHelper.GetTimeLeft(DateTime.Now.ToString("HH:mm:ss"), timer.TriggerTime);
                    timer.Initiated = true;

                    Text.WriteLine($"Initialized Scheduled Message: {timer.Title}.", true, Log.LogType.Info);
                }
            }
        }
        public static void Triggerer()
        {
            List<ScheduledMessage> uTimers = ZenteZoPlugin.scheduledMessagesList;
            // Initiated, not an Active flag, gates both the trigger check and Ticker, so a message
            // keeps cycling once it is initialized.
            if (uTimers != null && uTimers.Count > 0 && uTimers.Any(m => m.Initiated && ScheduledMessagesHelper.CheckScheduledTrigger(m)))
            {
                List<ScheduledMessage> ToBePosted = uTimers.FindAll(m => m.Initiated && ScheduledMessagesHelper.CheckScheduledTrigger(m));
                foreach (ScheduledMessage m in ToBePosted)
                {
                    // The next countdown is measured from one second past now, so the recomputed
                    // TimeLeft comes out one second shorter than it would from the current second.
                    m.TimeLeft = ScheduledMessagesHelper.GetTimeLeft(DateTime.Now.AddSeconds(1).ToString("HH:mm:ss"), m.TriggerTime);
                    
                    Chat.SendAll($"<size=24><color=yellow>SERVER: </color><color=white>{m.Message}", false);
                    Text.WriteLine($"Scheduled message: {m.Title} has been announced. " +
                        $"Next announcement in {Text.FormatTimeLeftShortTimers(m, true)}", true, Log.LogType.Info);

                    if (m.ShowAsPopUp)
                    {
                        try
                        {
                            // An exception here ends the panel loop for this message and is logged
                            // while holding threadConsoleWriterLocker.
                            UserManager.OnlineUsers.ForEach(p => p.Player.OpenInfoPanel("ServerAnnouncement", m.Message));
                        }
                        catch (Exception ex)
                        {
                            string one = "Timer Message Error: When trying to open UI Panel there was an error";
                            string two = "Timer Message Error: Most likely targeted user was offline.";
                            lock (ZenteZoPlugin.threadConsoleWriterLocker)
                            {
                                Helpers.Display.Errors.ErrorConsole(one, two, ex.Message, false);
                            }
                        }
                    }
                }
            }
        }
        public static void Ticker()
        {
            List<ScheduledMessage> uTimers = ZenteZoPlugin.scheduledMessagesList;
            if (uTimers != null && uTimers.Count > 0 && uTimers.Any(m => m.Initiated))
            {
                uTimers.Where(m => m.Initiated).ForEach(m => m.TimeLeft = m.TimeLeft.Subtract(TimeSpan.FromSeconds(1)));
            }
        }
    }
}
