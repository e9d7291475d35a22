/*
 * Chat commands that manage the timer message module: turning it on and off, reloading it, listing
 * running timers, and adding, deleting and retiming messages. Two copies of the data are involved.
 * One is the stored TimerMessageStorage under the key "TimerMessagesModule" in
 * ZenteZoPlugin.TimerMessages, read with Get and written with Set. The other is the running list
 * ZenteZoPlugin.timerMessagesList together with the runtime flag ZenteZoPlugin.timerMsgsEnabled.
 * Enable and disable change the stored flag and then call Relays.TimerMsgReload; the edit commands
 * change storage, and some also patch the running list directly. Every command passes the same
 * permission gate before doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Unlock;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using Shortcuts = ZenteZo.Helpers.Shortcuts;
using Eco.Gameplay;

namespace ZenteZo.Commands
{
    /// <summary>
    /// Holds only static command methods and one static readonly field, so all state lives in
    /// ZenteZoPlugin and its storage.
    /// </summary>
    internal class TimerMessages : IChatCommandHandler
    {
        /// <summary>
        /// Module name passed to Errors.ErrorModuleDisabled by the commands that need the module
        /// running.
        /// </summary>
        private static readonly string moduleName = "Timer Messages";
        [ChatCommand("welbeto-TimerMsgEnable", "Enables Timer Message Module.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoEnableTimerMsg(User user)
        {
            string commandName = "welbeto-TimerMsgEnable";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                // Any exception from reading storage, writing it or running the reload is reported
                // as a data-saving error.
                try
                {
                    var timerMessageObjectRead = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule");
                    // The list counts as empty when it is null or has no entries; enabling is
                    // refused in that case, so the module can only be switched on with at least
                    // one stored message.
                    bool listIsEmpty = timerMessageObjectRead.TimerMsgsList == null || timerMessageObjectRead.TimerMsgsList.Count == 0;
                    bool timerMsgsEnabled = timerMessageObjectRead.ModuleEnabled;

                    if (listIsEmpty)
                    {
                        Errors.ErrorModuleListEmpty(user, commandName, "Timer Messages Module");
                        return;
                    }
                    // Only a change of state is saved: the stored flag is set, written back with
                    // Set, and Relays.TimerMsgReload is called after the write. A module that is
                    // already on gets an error and nothing is saved.
                    if (!timerMsgsEnabled)
                    {
                        timerMessageObjectRead.ModuleEnabled = true;
                        ZenteZoPlugin.TimerMessages.Set<TimerMessageStorage>("TimerMessagesModule", timerMessageObjectRead);
                        Relays.TimerMsgReload();
                        // The log line passes ignoreEnabled: true with type Info and names the
                        // user who issued the command.
                        Text.WriteLine(Text.Con("Successfully enabled Timer Message Module", " Command issued by ", user.Name), ignoreEnabled: true, Log.LogType.Info);
						Shortcuts.Chat.SendPlayerConf(user, true, "You have <color=#FFFF00>enabled</color> Timer Messages Module.");
                    }
                    else if (timerMsgsEnabled)
                    {
                        string alreadyEnabledString = "Timer Messages Module is already enabled";
                        Errors.Error(user, commandName, alreadyEnabledString);
                    }
                }
                catch (Exception) { Errors.ErrorSavingData(user, commandName); }
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
        [ChatCommand("welbeto-TimerMsgDisable", "Disables Timer Message Module.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoDisableTimerMsg(User user)
        {
            string commandName = "welbeto-TimerMsgDisable";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                try
                {
                    var timerMessageObjectRead = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule");
                    bool timerMsgsEnabled = timerMessageObjectRead.ModuleEnabled;

                    // Disabling needs no empty-list check; it only turns a stored true flag to
                    // false, saves, and reloads. A module that is already off gets an error and no
                    // write.
                    if (!timerMsgsEnabled)
                    {
                        string alreadyDisabledString = "Timer Messages Module is already disabled.";
                        Errors.Error(user, commandName, alreadyDisabledString);
                    }
                    else if (timerMsgsEnabled)
                    {
                        timerMessageObjectRead.ModuleEnabled = false;
                        ZenteZoPlugin.TimerMessages.Set<TimerMessageStorage>("TimerMessagesModule", timerMessageObjectRead);
                        Relays.TimerMsgReload();
                        Text.WriteLine(Text.Con("Successfully disabled Timer Message Module", " Command issued by ", user.Name), ignoreEnabled: true, Log.LogType.Info);
                        Shortcuts.Chat.SendPlayerConf(user, true, "You have <color=#FFFF00>disabled</color> Timer Messages Module.");
                    }
                }
                catch (Exception) { Errors.ErrorSavingData(user, commandName); }
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
        [ChatCommand("welbeto-ConfigTimersReload", "Reloads timer messages configuration from files.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoReloadTimers(User user)
        {
            string commandName = "welbeto-ConfigTimersReload";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                // Reload is refused while the module is off; ZenteZoPlugin.timerMsgsEnabled is
                // the runtime flag, not the stored ModuleEnabled value.
                if (ZenteZoPlugin.timerMsgsEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, commandName, moduleName);
                    return;
                }
                try
                {
                    // The reload resets the timers, as the confirmation text tells the user; a
                    // failure is passed with its exception to Exceptions.ExceptionConfigReload.
                    Relays.TimerMsgReload();
                    Text.WriteLine(Text.Con("Timer messages config reloaded from files. Timers have been reset."), ignoreEnabled: true, Log.LogType.Info);
                    Shortcuts.Chat.SendPlayerConf(user, true, "<color=#50C878>[ZenteZo]:</color> <color=#FFFF00>Completed!</color> Timer Msgs configuration has been reloaded from the files. Timers have been reset.");
                }
                catch (Exception e) { Exceptions.ExceptionConfigReload(user, commandName, e); }
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
        [ChatCommand("welbeto-CheckTimers", "Checks currently enabled timers and their remaining time.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoCheckTimers(User user)
        {
            string commandName = "welbeto-CheckTimers";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                // Nothing is listed while the runtime flag is off; the module-disabled error is
                // sent instead.
                if (ZenteZoPlugin.timerMsgsEnabled == true)
                {
                    // Sorting by TimeLeft ascending puts the timer that fires soonest first, and
                    // the messages below go out in that sorted order, each line formatted by
                    // Text.FormatTimeTimers.
                    var sortedByTime = ZenteZoPlugin.timerMessagesList.OrderBy(m => m.TimeLeft).ToList();
                    // The header shows the server's local clock in 24-hour form, for example
                    // "14:05".
                    Shortcuts.Chat.SendPlayerConf(user, true, "<size=24>It is now <color=yellow>", DateTime.Now.ToString("HH:mm"), " server time.</color></size>");
                    sortedByTime.ForEach(me => Shortcuts.Chat.SendPlayerConf(user, true, Text.FormatTimeTimers(me)));
                }
                else { Errors.ErrorModuleDisabled(user, commandName, moduleName); }
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
        [ChatCommand("welbeto-SetTimerMsg", "Sets new timer message.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoSetTimerMsg(User user, string timerMsgTitle, string messageText, float timer, bool showAsPopup)
        {
            string commandName = "welbeto-SetTimerMsg";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                // Titles are kept unique on creation: a title that the helper already matches is
                // refused before anything is read from storage. Unlike the delete and change
                // commands, this one does not check whether the module is running.
                if (TimerMessagesHelper.GetMatchTimerMsg(timerMsgTitle) != null)
                {
                    Errors.ErrorTimerMsgAlreadyExist(user, commandName);
                    return;
                }
                // The timer is in minutes and must lie in 0.2 to 2000 inclusive; for example 0.1
                // or 2500 is refused, while 0.2 and 2000 pass.
                if (timer < 0.2 || timer > 2000)
                {
                    Errors.ErrorTimerWrongValue(user, commandName, timer);
                    return;
                }

                TimerMessageStorage timerMessageObjectRead = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule");

                TimerMessage messageAdd = new TimerMessage
                {
                    Title = timerMsgTitle,
                    TimerMinutes = timer,
                    Message = messageText,
                    ShowAsPopup = showAsPopup
                };

                // The new message goes into the stored list only; the running list in
                // ZenteZoPlugin.timerMessagesList is not touched here.
                timerMessageObjectRead.TimerMsgsList.Add(messageAdd);

                // Set inside the try writes the whole storage object back; on failure the
                // exception goes to Exceptions.ExceptionConfigReload and no confirmation is sent.
                try
                {
                    ZenteZoPlugin.TimerMessages.Set<TimerMessageStorage>("TimerMessagesModule", timerMessageObjectRead);
                    Shortcuts.Chat.SendPlayerConf(user, true, "Added new timer message: <color=white>", messageAdd.Title, "</color>, with timer: <color=white>", messageAdd.TimerMinutes.ToString(), "</color> show as PopUp: <color=white>", messageAdd.ShowAsPopup.ToString(), "</color>");
                    Text.WriteLine(Text.Con(user.Name, " added new timer message: ", messageAdd.Title), ignoreEnabled: true, Log.LogType.Info);
                }
                catch (Exception e) { Exceptions.ExceptionConfigReload(user, commandName, e); }
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
        [ChatCommand("welbeto-DelTimerMsg", "Deletes existing timer message. Finds the target msg by its title.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoDeleteTimerMsg(User user, string timerMsgTitle)
        {
            string commandName = "welbeto-DelTimerMsg";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                if (ZenteZoPlugin.timerMsgsEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, commandName, moduleName);
                    return;
                }
                var timerMsgFound = TimerMessagesHelper.GetMatchTimerMsg(timerMsgTitle);
                if (timerMsgFound == null)
                {
                    Errors.ErrorTimerMsgNotExist(user, commandName);
                    return;
                }
                // A title matched by more than one message is refused, so the command never has to
                // choose between messages that share a title. The change commands below use the
                // same check in the same order.
                if (timerMsgFound != null && TimerMessagesHelper.IsMultipleTimerMsg(timerMsgTitle) == true)
                {
                    Errors.ErrorMultipleTimerMsgs(user, commandName, timerMsgTitle);
                    return;
                }

                TimerMessageStorage timerMessageObjectRead = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule");
                var msgToRemove = TimerMessagesHelper.GetMatchTimerMsg(timerMsgTitle);
                // The helper's match is removed from the stored list, and the whole storage object
                // is then written back. The running list is not changed by this command.
                timerMessageObjectRead.TimerMsgsList.Remove(msgToRemove);

                try
                {
                    ZenteZoPlugin.TimerMessages.Set<TimerMessageStorage>("TimerMessagesModule", timerMessageObjectRead);
                    // msgToRemove is still used after removal to name the deleted message in the
                    // chat reply and the log.
                    Shortcuts.Chat.SendPlayerConf(user, true, "Deleted timer message: <color=white>", msgToRemove.Title, "</color>");
                    Text.WriteLine(Text.Con(user.Name, "deleted timer message: ", msgToRemove.Title), ignoreEnabled: true, Log.LogType.Info);
                }
                catch (Exception e) { Exceptions.ExceptionConfigReload(user, commandName, e); }
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
        [ChatCommand("welbeto-ChangeDefTimerMsg", "Changes the degfault timer of the existing timer message.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChangeDefTimerMsg(User user, string timerMsgTitle, float newDefaultTimer)
        {
            string commandName = "welbeto-ChangeDefTimerMsg";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                if (ZenteZoPlugin.timerMsgsEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, commandName, moduleName);
                    return;
                }
                var timerMsgFound = TimerMessagesHelper.GetMatchTimerMsg(timerMsgTitle);
                if (timerMsgFound == null)
                {
                    Errors.ErrorTimerMsgNotExist(user, commandName);
                    return;
                }
                if (timerMsgFound != null && TimerMessagesHelper.IsMultipleTimerMsg(timerMsgTitle) == true)
                {
                    Errors.ErrorMultipleTimerMsgs(user, commandName, timerMsgTitle);
                    return;
                }
                // The new default uses the same 0.2 to 2000 minute range as a newly set timer.
                if (newDefaultTimer < 0.2 || newDefaultTimer > 2000)
                {
                    Errors.ErrorTimerWrongValue(user, commandName, newDefaultTimer);
                    return;
                }

                // foundMe is the helper's match; its Title is the key for both the stored and the
                // running lookup.
                TimerMessage foundMe = TimerMessagesHelper.GetMatchTimerMsg(timerMsgTitle);
                // The stored entry with the same title gets the new TimerMinutes, and storage is
                // then read again and written back with Set.
                var theTimerMessage = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule").TimerMsgsList.FirstOrDefault(b => b.Title == foundMe.Title);
                theTimerMessage.TimerMinutes = newDefaultTimer;
                var timerMessageObjectRead = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule");

                try
                {
                    ZenteZoPlugin.TimerMessages.Set<TimerMessageStorage>("TimerMessagesModule", timerMessageObjectRead);

                    // After the write, the helper's match and the running entry with that title
                    // get the same value, so the running list holds the new default too; its
                    // TimeLeft is not changed here.
                    foundMe.TimerMinutes = newDefaultTimer;
                    ZenteZoPlugin.timerMessagesList.Find(a => a.Title == foundMe.Title).TimerMinutes = newDefaultTimer;

                    Shortcuts.Chat.SendPlayerConf(user, true, "Set new timer of <color=white>", newDefaultTimer.ToString(), "</color> for message: <color=white>", foundMe.Title, "</color>");
                    Text.WriteLine(Text.Con(user.Name, "set new timer ", newDefaultTimer.ToString(), " for message: ", foundMe.Title), ignoreEnabled: true, Log.LogType.Info);
                }
                catch (Exception e) { Exceptions.ExceptionConfigReload(user, commandName, e); }
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
        /// <summary>
        /// Changes how long is left on the current countdown of one message, bounded by that
        /// message's default timer.
        /// </summary>
        [ChatCommand("welbeto-ChangeRunningTimerMsg", "Changes the running timer of the existing timer message.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChangeRunTimerMsg(User user, string timerMsgTitle, float newTimeLeft)
        {
            string commandName = "welbeto-ChangeRunningTimerMsg";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                if (ZenteZoPlugin.timerMsgsEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, commandName, moduleName);
                    return;
                }
                var timerMsgFound = TimerMessagesHelper.GetMatchTimerMsg(timerMsgTitle);
                if (timerMsgFound == null)
                {
                    Errors.ErrorTimerMsgNotExist(user, commandName);
                    return;
                }
                if (timerMsgFound != null && TimerMessagesHelper.IsMultipleTimerMsg(timerMsgTitle) == true)
                {
                    Errors.ErrorMultipleTimerMsgs(user, commandName, timerMsgTitle);
                    return;
                }
                if (newTimeLeft < 0.2 || newTimeLeft > 2000)
                {
                    Errors.ErrorTimerWrongValue(user, commandName, newTimeLeft);
                    return;
                }

                // The time left may not exceed the message's default timer, both in minutes; for
                // example, with a default of 10, a value of 12 is refused and 10 is accepted.
                if (newTimeLeft > timerMsgFound.TimerMinutes)
                {
                    Errors.Error(user, commandName, $"Time left timer of {newTimeLeft} is larger than the default timer for {timerMsgFound.Title} of {timerMsgFound.TimerMinutes}. Please use smaller value.");
                    return;
                }

                TimerMessage foundMe = TimerMessagesHelper.GetMatchTimerMsg(timerMsgTitle);
                var theTimerMessage = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule").TimerMsgsList.FirstOrDefault(a => a.Title == foundMe.Title);
                // Minutes are turned into milliseconds, so 1.5 minutes gives 1.5 × 60000 = 90000.
                theTimerMessage.TimeLeft = newTimeLeft * 60000;
                // The running list is changed too, so the running timer counts down from the new
                // time. There is no Set call here, so this change is not written back to storage.
                ZenteZoPlugin.timerMessagesList.Find(a => a.Title == foundMe.Title).TimeLeft = newTimeLeft * 60000;
                // The reply echoes the value in minutes as the user gave it, not the millisecond
                // value stored.
                Shortcuts.Chat.SendPlayerConf(user, true, "Changed time left timer for message: <color=white>", foundMe.Title, "</color>, with time left timer: <color=white>", newTimeLeft.ToString(), "</color>");
                Text.WriteLine(Text.Con(user.Name, "changed running timer for timer message: ", foundMe.Title), ignoreEnabled: true, Log.LogType.Info);
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
    }
}
