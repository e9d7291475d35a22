/*
 * Chat commands that let permitted users switch the scheduled-message module on or off, list the
 * loaded messages, and add, delete or retime a message by title. Each command first passes the
 * permission check, then reads the "ScheduledMessagesModule" entry from the plugin's
 * ScheduledMessages store, changes it, and writes it back with Set under the same key. Enable and
 * disable then call ZenteZoPlugin.Reload. The list, delete and retime commands instead check the
 * plugin's runtime scheduledMsgsEnabled flag and work with the in-memory scheduledMessagesList as
 * well as the stored config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Players;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Shortcuts;
using ZenteZo.Depository;
using static ZenteZo.ZenteZoPlugin;
using ZenteZo.Helpers.Display;

namespace ZenteZo.Commands
{
    /// <summary>
    /// The chat framework finds these commands through the ChatCommand attributes on its static
    /// methods; the class itself holds no per-instance state.
    /// </summary>
    class ScheduledMessages : IChatCommandHandler
    {
        /// <summary>
        /// Shown to the user in the "module disabled" errors from the list, delete and retime
        /// commands.
        /// </summary>
        private static readonly string moduleName = "Scheduled Messages";
        #region Enables/Disable module


        [ChatCommand("welbeto-ScheduledEnable", "Enables scheduled messages module.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoEnableScheduledMsg(User user)
        {
            var commandName = "welbeto-ScheduledEnable";
            // A rejected user gets the rejection notice and nothing else runs; an allowed call is
            // recorded before any work is done.
            if (!Permissions.CanRunCommand(user, commandName)) { Permissions.CommandRejected(user, commandName); return; }
            Permissions.CommandAllowed(user, commandName);


            try
            {
                var Config = ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule");
                // A null list and an empty list both count as empty, so the module cannot be
                // enabled until at least one message has been added with ScheduledSet.
                var isEmpty = Config.ScheduledMessages == null || Config.ScheduledMessages.Count == 0;
                var isEnabled = Config.ModuleEnabled;
                if (isEmpty) { Errors.ErrorModuleListEmpty(user, commandName, "Scheduled Messages Module"); return; }

                // Only a change from disabled to enabled is saved and reloaded; a repeat enable
                // just reports an error and leaves storage alone.
                if (!isEnabled) 
                {
                
                    Config.ModuleEnabled = true;
                    // The flag is written back under the same key it was read from, so the next
                    // Get sees ModuleEnabled set to true.
                    ZenteZoPlugin.ScheduledMessages.Set<ScheduledMessagesStorage>("ScheduledMessagesModule", Config);

                    // Reload runs after the save, so it reads the new ModuleEnabled value.
                    ZenteZoPlugin.Reload();

                    Text.WriteLine($"{Text.Con("Successfully enabled Scheduled Message Module", " Command issued by ", user.Name)}", true, Log.LogType.Info);
                    Chat.SendPlayerConf(user, true, $"You have <color=#FFFF00>enabled</color> Scheduled Messages Module.");
                }
                else if (isEnabled)
                {
                    var text = "Scheduled Messages Module is already enabled";
                    Errors.Error(user, commandName, text);
                }

            }
            catch (Exception)
            {
                // Any exception from reading, saving or reloading is reported to the user as a
                // data-saving error rather than thrown back to the chat system.
                Errors.ErrorSavingData(user, commandName);
            }
        }


        [ChatCommand("welbeto-ScheduledDisable", "Disables scheduled messages module.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoDisableScheduledMsg(User user)
        {
            var commandName = "welbeto-ScheduledDisable";
            if (!Permissions.CanRunCommand(user, commandName)) { Permissions.CommandRejected(user, commandName); return; }
            Permissions.CommandAllowed(user, commandName);

            try
            {
                var Config = ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule");

                // Unlike enable, disabling does not require the message list to be non-empty.
                var isEnabled = Config.ModuleEnabled;
                if (!isEnabled)
                {
                    var text = "Scheduled Messages Module is already disabled.";
                    Errors.Error(user, commandName, text);
                }
                else if (isEnabled)
                {
                    Config.ModuleEnabled = false;
                    ZenteZoPlugin.ScheduledMessages.Set<ScheduledMessagesStorage>("ScheduledMessagesModule", Config);

                    // Reload runs after the flag has been stored as false, as in the enable
                    // command.
                    ZenteZoPlugin.Reload();

                    Text.WriteLine($"{Text.Con("Successfully disabled Scheduled Message Module", " Command issued by ", user.Name)}", true, Log.LogType.Info);
                    Chat.SendPlayerConf(user, true, $"You have <color=#FFFF00>disabled</color> Scheduled Messages Module.");
                }

            }
            catch (Exception)
            {
                Errors.ErrorSavingData(user, commandName);
            }
        }
        #endregion


        [ChatCommand("welbeto-ScheduledList", "welbeto-ScheduledList", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoListScheduledMsg(User user)
        {
            var name = "welbeto-ScheduledList";
            if (!Permissions.CanRunCommand(user, name)) { Permissions.CommandRejected(user, name); return; }

            // This reads the plugin's runtime flag, not the stored ModuleEnabled value that the
            // enable and disable commands write.
            if (scheduledMsgsEnabled)
            {

                // Unlike the other commands, the allowed call is only recorded when the module is
                // enabled.
                Permissions.CommandAllowed(user, name);
                var schedList = scheduledMessagesList;

                // DateTime.Now is the server's local clock, and "HH:mm" prints it in 24-hour form,
                // for example 14:05.
                Chat.SendPlayerConf(user, true, $"<size=24>It is now <color=yellow>{DateTime.Now.ToString("HH:mm")} server time.</color></size>");
                schedList.ForEach(me => 
                {
                    // Each in-memory entry is sent as its own chat line, in list order; the false
                    // argument is passed on to FormatTimeTimers.
                    Chat.SendPlayerConf(user, true, $"{Text.FormatTimeTimers(me, false)}");
                });
            }
            else
            {
                Errors.ErrorModuleDisabled(user, name, moduleName);
                return;
            }
        }



        [ChatCommand("welbeto-ScheduledSet", "Sets new scheduled message.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoSetScheduledMsg(User user, string scheduledMsgTitle, string messageText, int hour, int minutes, bool showAsPopup)
        {
            var name = "welbeto-ScheduledSet";
            if (!Permissions.CanRunCommand(user, name)) { Permissions.CommandRejected(user, name); return; }
            Permissions.CommandAllowed(user, name);


            // A title that the helper already matches is refused before the hour and minute checks
            // run.
            if (ScheduledMessagesHelper.GetMatchScheduledMsg(scheduledMsgTitle) != null)
            {
                Errors.ErrorTimerMsgAlreadyExist(user, name);
                return;
            }

            // Hour must be in 0 to 23 and minutes in 0 to 59, so values such as 24 or -1 are
            // rejected.
            if (hour < 0 || hour > 23)
            {
                Errors.ErrorHourWrongValue(user, name, hour);
                return;
            }
            if (minutes < 0 || minutes > 59)
            {
                Errors.ErrorMinuteWrongValue(user, name, minutes);
                return;
            }

            var Config = ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule");
            var newScheduledMsg = new ScheduledMessage
            {
                Title = scheduledMsgTitle,
                Hour = hour,
                Minutes = minutes,
                Message = messageText,
                ShowAsPopUp = showAsPopup
            };

            // The new entry goes at the end of the stored list; it reaches storage only when the
            // Set below succeeds.
            Config.ScheduledMessages.Add(newScheduledMsg);

            try
            {
                ZenteZoPlugin.ScheduledMessages.Set<ScheduledMessagesStorage>("ScheduledMessagesModule", Config);

                // D2 pads each part to two digits, so hour 7 and minute 5 are shown as 07:05.
                Chat.SendPlayerConf(user, true, $"Added new scheduled message: <color=white>{newScheduledMsg.Title}</color>, which will trigger at: <color=white>{newScheduledMsg.Hour.ToString("D2")}:{newScheduledMsg.Minutes.ToString("D2")}</color> show as PopUp: <color=white>{newScheduledMsg.ShowAsPopUp.ToString()}</color>");

                Text.WriteLine($"{Text.Con(user.Name, "added new scheduled message: ", newScheduledMsg.Title)}", true, Log.LogType.Info);
            }
            catch (Exception e)
            {
                Exceptions.ExceptionConfigReload(user, name, e);
                return;
            }
        }

        [ChatCommand("welbeto-ScheduledDelete", "welbeto-ScheduledDelete", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoDeleteScheduledMsg(User user, string scheduledMsg)
        {
            var name = "welbeto-ScheduledDelete";
            if (!Permissions.CanRunCommand(user, name)) { Permissions.CommandRejected(user, name); return; }
            Permissions.CommandAllowed(user, name);

            // Delete refuses to run while the runtime flag is off, even though it edits the stored
            // config.
            if (!ZenteZoPlugin.scheduledMsgsEnabled) { Errors.ErrorModuleDisabled(user, name, moduleName); return; }

            var matchScheduledMsg = ScheduledMessagesHelper.GetMatchScheduledMsg(scheduledMsg);

            // Deletion needs exactly one match: no match and an ambiguous title are each reported
            // and stop the command.
            if (matchScheduledMsg == null) { Errors.ErrorTimerMsgNotExist(user, name); return; }

            else if (matchScheduledMsg != null && ScheduledMessagesHelper.IsMultipleScheduledMsg(scheduledMsg))
            {
                Errors.ErrorMultipleTimerMsgs(user, name, scheduledMsg);
                return;
            }

            var Config = ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule");
            // The helper is asked again for the same title, and that result is the object that
            // gets removed.
            var matchScheduledMsgForRemoval = ScheduledMessagesHelper.GetMatchScheduledMsg(scheduledMsg);
            // List.Remove drops the first element equal to the found message; if none is equal it
            // returns false and the list is saved unchanged.
            Config.ScheduledMessages.Remove(matchScheduledMsgForRemoval);

            try
            {
                ZenteZoPlugin.ScheduledMessages.Set<ScheduledMessagesStorage>("ScheduledMessagesModule", Config);

                Chat.SendPlayerConf(user, true, $"Deleted scheduled message: <color=white>{matchScheduledMsgForRemoval.Title}</color>");

                Text.WriteLine($"{Text.Con(user.Name, "deleted scheduled message: ", matchScheduledMsgForRemoval.Title)}", true, Log.LogType.Info);
            }
            catch (Exception e)
            {
                Exceptions.ExceptionConfigReload(user, name, e);
                return;
            }
        }

        [ChatCommand("welbeto-ScheduledTime", "Changes the time at which scheduled message will trigger.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChangeTimeScheduledMsg(User user, string scheduledMsg, int hour, int minutes)
        {
            var name = "welbeto-ScheduledTime";
            if (!Permissions.CanRunCommand(user, name)) { Permissions.CommandRejected(user, name); return; }
            Permissions.CommandAllowed(user, name);

            // Retiming requires one matching title and valid ranges, checked in that order, before
            // anything is changed.
            if (!ZenteZoPlugin.scheduledMsgsEnabled) { Errors.ErrorModuleDisabled(user, name, moduleName); return; }

            var matchScheduledMsg = ScheduledMessagesHelper.GetMatchScheduledMsg(scheduledMsg);

            if (matchScheduledMsg == null) { Errors.ErrorTimerMsgNotExist(user, name); return; }

            else if (matchScheduledMsg != null && ScheduledMessagesHelper.IsMultipleScheduledMsg(scheduledMsg))
            {
                Errors.ErrorMultipleTimerMsgs(user, name, scheduledMsg);
                return;
            }


            if (hour < 0 || hour > 23) { Errors.ErrorHourWrongValue(user, name, hour); return; }
            if (minutes < 0 || minutes > 59) { Errors.ErrorMinuteWrongValue(user, name, minutes); return; }


            var foundMe = ScheduledMessagesHelper.GetMatchScheduledMsg(scheduledMsg);

            // The stored entry is looked up by Title, which is then the key used for all later
            // lookups; hour and minutes are set through two separate Get calls.
            ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule").ScheduledMessages.FirstOrDefault(b => b.Title == foundMe.Title).Hour = hour;
            ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule").ScheduledMessages.FirstOrDefault(b => b.Title == foundMe.Title).Minutes = minutes;

            // This fetches the store entry again so that the Set below writes back the config that
            // now carries the new time.
            var tempConfig = ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule");

            try
            {
                ZenteZoPlugin.ScheduledMessages.Set<ScheduledMessagesStorage>("ScheduledMessagesModule", tempConfig);
                // The helper's returned object is updated as well as the stored copy and the
                // runtime list entry.
                foundMe.Hour = hour;
                foundMe.Minutes = minutes;

                // The runtime entry is found by title in scheduledMessagesList and gets the same
                // hour and minutes as the stored config.
                ZenteZoPlugin.scheduledMessagesList.Find(a => a.Title == foundMe.Title).Hour = hour;
                ZenteZoPlugin.scheduledMessagesList.Find(a => a.Title == foundMe.Title).Minutes = minutes;
                // The initializer works out the trigger time and the time left again from the new
                // hour and minutes on its next pass.
                ZenteZoPlugin.scheduledMessagesList.Find(a => a.Title == foundMe.Title).Initiated = false;


                Chat.SendPlayerConf(user, true, $"Set new time of <color=white>{hour}:{minutes}</color> for message: <color=white>{foundMe.Title}</color>");

                // The log line pads both parts to two digits, for example 09:05, with the message
                // title after it.
                Text.WriteLine($"{Text.Con(user.Name, "set new time ", hour.ToString("D2"), ":", minutes.ToString("D2"), " for message: ", foundMe.Title)}", true, Log.LogType.Info);
            }
            catch (Exception e)
            {
                // Failures while saving or updating the runtime list are reported through the
                // config-reload exception handler, and the command stops.
                Exceptions.ExceptionConfigReload(user, name, e);
                return;
            }
        }
    }
}
