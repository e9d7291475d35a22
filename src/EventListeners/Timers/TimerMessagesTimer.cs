/*
 * Drives the repeating server announcements in ZenteZoPlugin.timerMessagesList through three
 * static steps that share each message's TimeLeft, counted in milliseconds. Initializer arms each
 * uninitiated message with its TimerMinutes interval, or turns the module off in stored settings
 * when the list is empty. Ticker subtracts 1000 from each initiated message. Triggerer broadcasts
 * each message whose time has run out and resets it to the full interval. With a step of 1000,
 * TimerMinutes matches real minutes only if Ticker is called once per second.
 */
using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using Shortcuts = ZenteZo.Helpers.Shortcuts;
using System;
using System.Linq;

namespace ZenteZo.EventListeners.Timers
{
    public class TimerMessagesTimer
    {
        public static void Initializer()
        {
            var init = ZenteZoPlugin.timerMessagesList;
            // This is evaluated before the empty check, so on a null or empty list it is false and
            // only the disabling branch runs.
            bool a = init != null && init.Count > 0 && init.Any(m => m.Initiated == false);

            if (init is null || init.Count == 0)
            {
                Shortcuts.Text.WriteLine("Timer Messages Module is enabled, but there are no messages declared.", true);
                try
                {
                    //Lets disable the module and print to console
                    var TimerdMsgsStorageUpd = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule");
                    // The stored module settings are read, switched off and written back under the
                    // same key; the in-memory flag is cleared too, and the catch clears it even if
                    // storage fails.
                    TimerdMsgsStorageUpd.ModuleEnabled = false;
                    ZenteZoPlugin.TimerMessages.Set<TimerMessageStorage>("TimerMessagesModule", TimerdMsgsStorageUpd);
                    ZenteZoPlugin.timerMsgsEnabled = false;
                    Shortcuts.Text.WriteLine("Timer Messages Module has been disabled.", true);
                }
                catch (Exception e)
                {
                    ZenteZoPlugin.timerMsgsEnabled = false;
                    Helpers.Display.Errors.ErrorConsoleSavingData("Timer Messages Module", e, true);
                }
            }
            if (a)
            {
                //Get a list of non-initiated Items
                var Tmu = init.FindAll(tmu => tmu.Initiated == false);
                //For each set Initiated
                Tmu.ForEach(tmu => tmu.TimeLeft = tmu.TimerMinutes * 60000f);
                Tmu.ForEach(tmu => tmu.Initiated = true);
                //Write to log that we have item/s
                Tmu.ForEach(i => Shortcuts.Text.WriteLine($"Initialized Timer Message: {i.Title}.", true));
            }
        }

        public static void Triggerer()
        {

            //load server messages
            var serverMessages = ZenteZoPlugin.timerMessagesList;

            if (serverMessages != null && serverMessages.Count > 0 && serverMessages.Any(m => m.Initiated == true && m.TimeLeft <= 0))
            {
                var deliverMessage = serverMessages.FindAll(m => m.Initiated == true && m.TimeLeft <= 0);

                // Each due message is reset before it is sent, so it fires again one full interval
                // later; 2 minutes gives 120000.
                deliverMessage.ForEach(m2 => m2.TimeLeft = (m2.TimerMinutes * 60000f));
                deliverMessage.ForEach(m1 => Shortcuts.Chat.SendAll($"<size=24><color=yellow>SERVER: </color><color=white>{m1.Message}", false));

                foreach (var i in deliverMessage)
                {
                    // The popup goes to every online user. A failure stops this message's popups
                    // for any users not yet reached, is logged under threadConsoleWriterLocker,
                    // and continue moves on to the next message.
                    if (i.ShowAsPopup)
                    {
                        {
                            try
                            {
                                UserManager.OnlineUsers.ForEach(p => p.Player.OpenInfoPanel("ServerAnnouncement", $"{i.Message}"));
                            }
                            catch (Exception e)
                            {
                                string m1 = $"Timer Message Error: When trying to open UI Panel there was an error";
                                string m2 = $"Timer Message Error: Most likely targeted user was offline.";
                                lock (ZenteZoPlugin.threadConsoleWriterLocker) Helpers.Display.Errors.ErrorConsole(m1, m2, e.Message, false);
                                continue;
                            }
                        }
                    }
                }
            }

        }

        public static void Ticker()
        {
            var list = ZenteZoPlugin.timerMessagesList;
            // Only initiated messages count down; uninitiated ones keep their TimeLeft until
            // Initializer arms them.
            if (list != null && list.Count > 0 && list.Any(m => m.Initiated == true)) list.Where(m => m.Initiated == true).ForEach(m => m.TimeLeft -= 1000);
        }
    }
}
