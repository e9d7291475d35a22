/*
 * Chat commands that place and lift timed restrictions on a player (a chat mute, tree chopping,
 * land claiming, mining and a temporary server ban) and list the restrictions on record. Each
 * handler first passes the caller through Permissions.CanRunCommand and then through
 * CanRunPrevention against the target, so a caller may be cleared for the command yet still be
 * refused for a given player. The placing commands refuse a second active restriction of the same
 * BanType. They turn hours and minutes into an expiry through Helpers.Bans, build a TempBan, and
 * then, under ZenteZoPlugin.tempBansLocker, append it to the shared ZenteZoPlugin.tempBans list
 * and write that storage back. The lifting commands look up the active record of one BanType and
 * mark it Expired. The listing command copies the shared list under the same lock and renders it
 * in a custom panel, grouped by each entry's Name.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BanType = ZenteZo.Depository.Defaults.BanType;
using Shortcuts = ZenteZo.Helpers.Shortcuts;
using Display = ZenteZo.Helpers.Display;

namespace ZenteZo.Commands
{
    /// <summary>
    /// Holds only static handlers. The ChatCommand attribute on each one gives the command name,
    /// help text and the User authorization level, and the stricter checks per command come from
    /// Permissions.
    /// </summary>
    class Preventables : IChatCommandHandler
    {
        #region Mute commands
        /// <summary>
        /// A target can hold at most one active Mute. The length is hours*60+minutes in total, with
        /// hours capped at 168.
        /// </summary>
        [ChatCommand("welbeto-Mute", "Mutes player from the chat for specified amount of time.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChatMute(User user, User targetUser, int hours, int minutes)
        {
            // The same string goes to every Permissions and Display.Errors call, so the checks and
            // the error messages are keyed to this command.
            string _cmdName = "welbeto-Mute";
            // A caller who fails this gate only reaches CommandRejected in the else branch, and
            // nothing about the target is examined.
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                // Runs as soon as the command gate passes and before any check on the target, so
                // it is reached even when the target is then refused.
                Permissions.CommandAllowed(user, _cmdName);
                // Compares the caller with the target. The message below shows that the refused
                // case is a caller who is not an admin acting on a privileged player.
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // An existing active Mute stops the request, so a second mute never stacks on the
                // first or extends it.
                if (Helpers.Bans.HasActiveBan(BanType.Mute, targetUser))
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.Mute, targetUser);
                    // The Expiration string is shown exactly as it was stored when the ban was
                    // placed, next to the ban's Name.
                    string bandate = theBan.Expiration;
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user has been muted already and has an active mute timer." });
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "Their " + theBan.Name + " expires on <color=yellow>" + bandate + "</color>" });
                    // Returns before the duration is validated, so an already muted target is
                    // reported even when the requested time is invalid.
                    return;
                }

                // Rejects a request whose total is not positive, so a zero-length or negative
                // duration never reaches the expiry math.
                if (hours * 60 + minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> and <color=yellow>minutes</color> cannot be both zero. " +
                        "Either minutes or hours must be specified.");
                    return;
                }

                if (hours < 1 && minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be greater or equal to <color=yellow>1</color>, if you need minutes, set hours to zero and specify <color=yellow>minutes.</color>");
                    return;
                }

                // Only hours are capped and 168 itself is accepted. For example, 168 hours and 0
                // minutes gives 10080 minutes. Minutes have no upper limit here.
                if (hours > 168)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be lower than <color=yellow>168</color>.");
                    return;
                }


                // Passes the length in minutes. For example, 2 hours and 15 minutes becomes
                // 2*60+15 = 135.
                DateTime banExpires = Helpers.Bans.GetExpiration(hours * 60 + minutes);
                // This formatted string is what is stored in Expiration and later shown back
                // verbatim in the duplicate messages and in the listing.
                string bandate_string = Shortcuts.Text.FormatDateTimeStore(banExpires);
                // GetDuration receives the current time and the expiry, so the remaining span is
                // measured from now rather than taken from the requested minutes.
                TimeSpan tspanduration = Helpers.Bans.GetDuration(DateTime.Now, banExpires);
                // Stored as float milliseconds. For example, 135 minutes is about 8,100,000 ms.
                // Near the 168-hour cap, about 604,800,000 ms, adjacent float values are 64 ms
                // apart.
                float timeToBanInMilis = (float)tspanduration.TotalMilliseconds;
                // The record starts with Initiated, Active and LoadedFromFile all false, and
                // Expired is left unset. Only OwnerId, Expiration, Type and TimeLeft carry the
                // request.
                TempBan newBan = new TempBan
                {
                    OwnerId = targetUser.Id,
                    Expiration = bandate_string,
                    Type = BanType.Mute,
                    Initiated = false,
                    TimeLeft = timeToBanInMilis,
                    Active = false,
                    LoadedFromFile = false,
                };

                // The try covers both the storage update and the chat notices, so a failure in
                // either is reported through Display.Errors instead of leaving the handler. A
                // failure after the Add still leaves the record in the list.
                try
                {
                    // The lock keeps the append and the write-back together, so another command
                    // holding the same lock cannot change or save the list between the two steps.
                    lock (ZenteZoPlugin.tempBansLocker)
                    {
                        TempBansStorage newBansStorage = ZenteZoPlugin.tempBans;
                        newBansStorage.TempBansList.Add(newBan);
                        // Mute saves through General.SetTempBansSettings, passing the caller and
                        // the command name. The other placing commands call
                        // ZenteZoPlugin.TempBans.Set directly with the "TempBansModule" key.
                        General.SetTempBansSettings(newBansStorage, user, _cmdName);
                    }

                    // The confirmation runs after the lock is released. It shows the target's UI
                    // link and the remaining time, formatted from the new record.
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "You have muted user ", (string)targetUser.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    // Only an online target is told. An offline target gets no message from this
                    // command.
                    if (Players.IsOnline(targetUser.Id))
                    {
                        Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[] { Shortcuts.Text.Con(new string[] { "You have been muted by ", (string)user.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    }
                }
                catch (Exception ex)
                {
                    // The caller sees both the fixed text and the exception message.
                    Display.Errors.Error(user, _cmdName, "Unable to add this mute action.", ex.Message);
                }
            }
            else
            {
                // Reached only when CanRunCommand refuses the caller.
                Permissions.CommandRejected(user, _cmdName);
            }
        }
        #endregion

        #region Prevent mining commands
        /// <summary>
        /// Follows the same steps as the mute command, for BanType.WoodChopping, except that the
        /// storage is saved with ZenteZoPlugin.TempBans.Set.
        /// </summary>
        [ChatCommand("welbeto-PreventChopping", "Prevents player from chopping trees for specified amount of time.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoPreventTreeChop(User user, User targetUser, int hours, int minutes)
        {
            string _cmdName = "welbeto-PreventChopping";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // A target can hold one active WoodChopping record. A repeat request is refused
                // and the caller is shown when the current one ends.
                if (Helpers.Bans.HasActiveBan(BanType.WoodChopping, targetUser))
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.WoodChopping, targetUser);
                    string bandate = theBan.Expiration;
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user has is already unable to chop and has an active chopping ban timer." });
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "Their " + theBan.Name + " expires on <color=yellow>" + bandate + "</color>" });
                    return;
                }

                // Rejects totals of zero or less. For example, 0 hours and 0 minutes gives 0 and
                // stops here, while 0 hours and 45 minutes passes.
                if (hours * 60 + minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> and <color=yellow>minutes</color> cannot be both zero. " +
                        "Either minutes or hours must be specified.");
                    return;
                }

                if (hours < 1 && minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be greater or equal to <color=yellow>1</color>, if you need minutes, set hours to zero and specify <color=yellow>minutes.</color>");
                    return;
                }

                // The cap applies to hours alone, so 168 hours plus any number of minutes still
                // passes.
                if (hours > 168)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be lower than <color=yellow>168</color>.");
                    return;
                }


                // Length in minutes. For example, 1 hour and 30 minutes becomes 90.
                DateTime banExpires = Helpers.Bans.GetExpiration(hours * 60 + minutes);
                string bandate_string = Shortcuts.Text.FormatDateTimeStore(banExpires);
                TimeSpan tspanduration = Helpers.Bans.GetDuration(DateTime.Now, banExpires);
                // Remaining time in milliseconds. For example, 90 minutes is roughly 5,400,000.
                float timeToBanInMilis = (float)tspanduration.TotalMilliseconds;
                TempBan newBan = new TempBan
                {
                    OwnerId = targetUser.Id,
                    Expiration = bandate_string,
                    Type = BanType.WoodChopping,
                    Initiated = false,
                    TimeLeft = timeToBanInMilis,
                    Active = false,
                    LoadedFromFile = false,
                };

                try
                {
                    // The append and the save run under the shared lock as one step.
                    lock (ZenteZoPlugin.tempBansLocker)
                    {
                        TempBansStorage newBansStorage = ZenteZoPlugin.tempBans;
                        newBansStorage.TempBansList.Add(newBan);
                        // Writes the whole storage, including every other player's records, under
                        // the "TempBansModule" key.
                        ZenteZoPlugin.TempBans.Set("TempBansModule", newBansStorage);
                    }

                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "You have applied tree chopping ban on user ", (string)targetUser.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    // Only an online target receives the notice.
                    if (Players.IsOnline(targetUser.Id))
                    {
                        Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[] { Shortcuts.Text.Con(new string[] { "You received Tree Chopping ban from ", (string)user.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    }
                }
                catch (Exception ex)
                {
                    // The caller sees both the fixed text and the exception message.
                    Display.Errors.Error(user, _cmdName, "Unable to add this prevent chopping action.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }

        /// <summary>
        /// Places a BanType.Claiming record. Validation, timing and storage follow the chopping
        /// command.
        /// </summary>
        [ChatCommand("welbeto-PreventClaiming", "Prevents player from claiming land for specified amount of time.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoPreventClaiming(User user, User targetUser, int hours, int minutes)
        {
            string _cmdName = "welbeto-PreventClaiming";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // A target can hold one active Claiming record. A duplicate request is refused
                // before any timing is computed.
                if (Helpers.Bans.HasActiveBan(BanType.Claiming, targetUser))
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.Claiming, targetUser);
                    string bandate = theBan.Expiration;
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user has is already unable to claim land and has an active claim ban timer." });
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "Their " + theBan.Name + " expires on <color=yellow>" + bandate + "</color>" });
                    return;
                }

                if (hours * 60 + minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> and <color=yellow>minutes</color> cannot be both zero. " +
                        "Either minutes or hours must be specified.");
                    return;
                }

                if (hours < 1 && minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be greater or equal to <color=yellow>1</color>, if you need minutes, set hours to zero and specify <color=yellow>minutes.</color>");
                    return;
                }

                if (hours > 168)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be lower than <color=yellow>168</color>.");
                    return;
                }


                // Length in minutes. For example, 3 hours and 0 minutes becomes 180.
                DateTime banExpires = Helpers.Bans.GetExpiration(hours * 60 + minutes);
                string bandate_string = Shortcuts.Text.FormatDateTimeStore(banExpires);
                TimeSpan tspanduration = Helpers.Bans.GetDuration(DateTime.Now, banExpires);
                // Milliseconds left until the expiry. For example, 180 minutes is about
                // 10,800,000.
                float timeToBanInMilis = (float)tspanduration.TotalMilliseconds;
                TempBan newBan = new TempBan
                {
                    OwnerId = targetUser.Id,
                    Expiration = bandate_string,
                    Type = BanType.Claiming,
                    Initiated = false,
                    TimeLeft = timeToBanInMilis,
                    Active = false,
                    LoadedFromFile = false,
                };

                try
                {
                    // The Add and the Set stay inside the lock, so the saved storage always
                    // includes the new record.
                    lock (ZenteZoPlugin.tempBansLocker)
                    {
                        TempBansStorage newBansStorage = ZenteZoPlugin.tempBans;
                        newBansStorage.TempBansList.Add(newBan);
                        ZenteZoPlugin.TempBans.Set("TempBansModule", newBansStorage);
                    }

                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "You have applied Land Claiming Ban on user ", (string)targetUser.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    // Only an online target gets the notice. The caller's confirmation is sent
                    // either way.
                    if (Players.IsOnline(targetUser.Id))
                    {
                        Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[] { Shortcuts.Text.Con(new string[] { "You received Land Claiming ban from ", (string)user.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    }
                }
                catch (Exception ex)
                {
                    Display.Errors.Error(user, _cmdName, "Unable to add this prevent land claiming action.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }
        /// <summary>
        /// Places a BanType.Mining record. The timing and storage steps match the other placing
        /// commands.
        /// </summary>
        [ChatCommand("welbeto-PreventMining", "Prevents player from mining for specified amount of time.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoPreventMine(User user, User targetUser, int hours, int minutes)
        {

            string _cmdName = "welbeto-PreventMining";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // A target can hold one active Mining record. A repeat request is refused and the
                // stored expiry is shown.
                if (Helpers.Bans.HasActiveBan(BanType.Mining, targetUser))
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.Mining, targetUser);
                    string bandate = theBan.Expiration;
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user is already unable to mine and has an active mining ban timer." });
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "Their " + theBan.Name + " expires on <color=yellow>" + bandate + "</color>" });
                    return;
                }

                if (hours * 60 + minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> and <color=yellow>minutes</color> cannot be both zero. " +
                        "Either minutes or hours must be specified.");
                    return;
                }

                if (hours < 1 && minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be greater or equal to <color=yellow>1</color>, if you need minutes, set hours to zero and specify <color=yellow>minutes.</color>");
                    return;
                }

                if (hours > 168)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be lower than <color=yellow>168</color>.");
                    return;
                }

                // Length in minutes. For example, 0 hours and 20 minutes becomes 20.
                DateTime banExpires = Helpers.Bans.GetExpiration(hours * 60 + minutes);
                string bandate_string = Shortcuts.Text.FormatDateTimeStore(banExpires);
                TimeSpan tspanduration = Helpers.Bans.GetDuration(DateTime.Now, banExpires);
                // For example, 20 minutes is about 1,200,000 ms.
                float timeToBanInMilis = (float)tspanduration.TotalMilliseconds;
                TempBan newBan = new TempBan
                {
                    OwnerId = targetUser.Id,
                    Expiration = bandate_string,
                    Type = BanType.Mining,
                    Initiated = false,
                    TimeLeft = timeToBanInMilis,
                    Active = false,
                    LoadedFromFile = false,
                };

                try
                {
                    // Here the storage reference is read before the lock is taken, and only the
                    // Add and the Set run inside it.
                    TempBansStorage newBansStorage = ZenteZoPlugin.tempBans;
                    lock (ZenteZoPlugin.tempBansLocker)
                    {
                        newBansStorage.TempBansList.Add(newBan);
                        ZenteZoPlugin.TempBans.Set("TempBansModule", newBansStorage);
                    }

                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "You have applied mining ban on user ", (string)targetUser.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    // Only an online target is told about the ban.
                    if (Players.IsOnline(targetUser.Id))
                    {
                        Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[] { Shortcuts.Text.Con(new string[] { "You received mining ban from ", (string)user.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    }
                }
                catch (Exception ex)
                {
                    Display.Errors.Error(user, _cmdName, "Unable to add this prevent mining action.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }

        #endregion

        #region Temporary server ban commands
        /// <summary>
        /// Records a BanType.Ban and then removes the target from the server with UserManager.Ban.
        /// </summary>
        [ChatCommand("welbeto-BanPlayerTemporary", "Bans player from the server for specified amount of time.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoBanTemp(User user, User targetUser, int hours, int minutes)
        {
            string _cmdName = "welbeto-BanPlayerTemporary";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // A target can hold one active Ban record. A repeat request is refused and the
                // stored expiry is shown.
                if (Helpers.Bans.HasActiveBan(BanType.Ban, targetUser))
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.Ban, targetUser);
                    string bandate = theBan.Expiration;
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user has is already removed from the server has an active ban timer." });
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "Their " + theBan.Name + " expires on <color=yellow>" + bandate + "</color>" });
                    return;
                }

                if (hours * 60 + minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> and <color=yellow>minutes</color> cannot be both zero. " +
                        "Either minutes or hours must be specified.");
                    return;
                }

                if (hours < 1 && minutes <= 0)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be greater or equal to <color=yellow>1</color>, if you need minutes, set hours to zero and specify <color=yellow>minutes.</color>");
                    return;
                }

                if (hours > 168)
                {
                    Display.Errors.Error(user, _cmdName, "<color=yellow>Hours</color> must be lower than <color=yellow>168</color>.");
                    return;
                }


                // Length in minutes. For example, 24 hours and 0 minutes becomes 1440.
                DateTime banExpires = Helpers.Bans.GetExpiration(hours * 60 + minutes);
                string bandate_string = Shortcuts.Text.FormatDateTimeStore(banExpires);
                TimeSpan tspanduration = Helpers.Bans.GetDuration(DateTime.Now, banExpires);
                // For example, 1440 minutes is about 86,400,000 ms.
                float timeToBanInMilis = (float)tspanduration.TotalMilliseconds;
                TempBan newBan = new TempBan
                {
                    OwnerId = targetUser.Id,
                    Expiration = bandate_string,
                    Type = BanType.Ban,
                    Initiated = false,
                    TimeLeft = timeToBanInMilis,
                    Active = false,
                    LoadedFromFile = false,
                };

                try
                {
                    TempBansStorage newBansStorage = ZenteZoPlugin.tempBans;
                    // The Add and the Set run under the shared lock before the server ban is
                    // issued.
                    lock (ZenteZoPlugin.tempBansLocker)
                    {
                        newBansStorage.TempBansList.Add(newBan);
                        ZenteZoPlugin.TempBans.Set("TempBansModule", newBansStorage);
                    }
                    // The caller is confirmed before the ban call runs. Unlike the other placing
                    // commands, the target gets no chat notice.
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "You have applied temporary server ban on user ", (string)targetUser.UILink(), " for ", Shortcuts.Text.FormatTimeLeftShortTimers(newBan) }) });
                    // Runs after the record is saved. If this call throws, the catch reports the
                    // error and the stored record stays in the list. The reason text is fixed.
                    UserManager.Ban(user, targetUser.Name, "You have been banned.");
                }
                catch (Exception ex)
                {
                    Display.Errors.Error(user, _cmdName, "Unable to add temporary ban.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }

        /// <summary>
        /// Lifts an active BanType.Ban by marking its record Expired.
        /// </summary>
        [ChatCommand("welbeto-UnbanPlayerTemporary", "Retracts temporary ban issued against the player.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoUnbanTemp(User user, User targetUser)
        {
            string _cmdName = "welbeto-UnbanPlayerTemporary";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // Only an active Ban record can be lifted. If there is none, the caller is told
                // and nothing changes.
                if (!Helpers.Bans.HasActiveBan(BanType.Ban, targetUser))
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "No temporary server bans detected on this user." });
                    return;
                }

                try
                {
                    // Called only after HasActiveBan returned true for the same type and target.
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.Ban, targetUser);
                    // Only the Expired flag changes. No lock is taken and this method does not
                    // save the storage.
                    theBan.Expired = true;

                    // Uses the plain Name rather than a UI link, and no message goes to the
                    // target.
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "Active ban for player ", targetUser.Name, " has been lifted." }) });
                }
                catch (Exception ex)
                {
                    Display.Errors.Error(user, _cmdName, "Unable to change existing ban.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }

        #endregion

        #region Get Unmuted/Unpreventables commands
        /// <summary>
        /// Lifts an active Mute by marking its record Expired and tells the target if they are
        /// online.
        /// </summary>
        [ChatCommand("welbeto-UnMute", "Allows player to use the chat again.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoUnmute(User user, User targetUser)
        {
            string _cmdName = "welbeto-UnMute";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // If there is no active Mute, the caller is told and the record list is not
                // touched.
                if (!Helpers.Bans.HasActiveBan(BanType.Mute, targetUser))
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user is not muted." });
                    return;
                }

                try
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.Mute, targetUser);
                    // Only the flag on the returned record changes. No lock is taken and this
                    // method does not save the storage.
                    theBan.Expired = true;

                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "Mute for ", targetUser.Name, " has been lifted." }) });
                    // Uses the IsOnline overload that takes the User, while the placing commands
                    // pass targetUser.Id.
                    if (Players.IsOnline(targetUser))
                    {
                        // The target sees the caller's plain Name.
                        Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[] { Shortcuts.Text.Con(new string[] { user.Name, " has unmuted you." }) });
                    }
                }
                catch (Exception ex)
                {
                    Display.Errors.Error(user, _cmdName, "Unable to change existing mute.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }

        /// <summary>
        /// Lifts an active WoodChopping record in the same way the unmute command lifts a Mute.
        /// </summary>
        [ChatCommand("welbeto-AllowChopping", "Retracts temporary chopping ban issued against specified player.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoAllowChopping(User user, User targetUser)
        {
            string _cmdName = "welbeto-AllowChopping";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // If there is no active WoodChopping record, the caller is told and the handler
                // returns.
                if (!Helpers.Bans.HasActiveBan(BanType.WoodChopping, targetUser))
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user is not prevented from chopping trees." });
                    return;
                }

                try
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.WoodChopping, targetUser);
                    // Sets only Expired. This method does not save the storage.
                    theBan.Expired = true;

                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "Trees chopping ban for ", targetUser.Name, " has been lifted." }) });
                    // Only an online target is told that the ban was lifted.
                    if (Players.IsOnline(targetUser))
                    {
                        Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[] { Shortcuts.Text.Con(new string[] { user.Name, " has lifted your trees chopping ban." }) });
                    }
                }
                catch (Exception ex)
                {
                    Display.Errors.Error(user, _cmdName, "Unable to change existing chopping trees ban.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }
        /// <summary>
        /// Lifts an active Mining record. The attribute's help text repeats the command name.
        /// </summary>
        [ChatCommand("welbeto-AllowMining", "welbeto-AllowMining", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoAllowMining(User user, User targetUser)
        {
            string _cmdName = "welbeto-AllowMining";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // If there is no active Mining record, the caller is told and the handler returns.
                if (!Helpers.Bans.HasActiveBan(BanType.Mining, targetUser))
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user is not prevented from mining." });
                    return;
                }

                try
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.Mining, targetUser);
                    // Sets only Expired. No lock is taken and the storage is not written here.
                    theBan.Expired = true;

                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "Mining ban for ", targetUser.Name, " has been lifted." }) });
                    // Only an online target is told that the ban was lifted.
                    if (Players.IsOnline(targetUser))
                    {
                        Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[] { Shortcuts.Text.Con(new string[] { user.Name, " has lifted your mining ban." }) });
                    }
                }
                catch (Exception ex)
                {
                    Display.Errors.Error(user, _cmdName, "Unable to change existing mining ban.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }

        /// <summary>
        /// Lifts an active Claiming record in the same way as the other lifting commands.
        /// </summary>
        [ChatCommand("welbeto-AllowClaiming", "Allows specified player to claim land, retractig the prevention.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoAllowClaiming(User user, User targetUser)
        {
            string _cmdName = "welbeto-AllowClaiming";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);
                if (!Permissions.CanRunPrevention(user, targetUser))
                {
                    Display.Errors.Error(user, _cmdName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // If there is no active Claiming record, the caller is told and the handler
                // returns.
                if (!Helpers.Bans.HasActiveBan(BanType.Claiming, targetUser))
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "This user is not prevented from claiming land." });
                    return;
                }

                try
                {
                    TempBan theBan = Helpers.Bans.GetActiveBan(BanType.Claiming, targetUser);
                    // Sets only Expired. This method does not save the storage.
                    theBan.Expired = true;

                    Shortcuts.Chat.SendPlayerConf(user, true, new string[] { Shortcuts.Text.Con(new string[] { "Land claiming ban for ", targetUser.Name, " has been lifted." }) });
                    // Only an online target is told that the ban was lifted.
                    if (Players.IsOnline(targetUser))
                    {
                        Shortcuts.Chat.SendPlayerConf(targetUser, true, new string[] { Shortcuts.Text.Con(new string[] { user.Name, " has lifted your land claiming ban." }) });
                    }
                }
                catch (Exception ex)
                {
                    Display.Errors.Error(user, _cmdName, "Unable to change existing claiming ban.", ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, _cmdName);
            }
        }

        #endregion

        #region Display temp bans

        /// <summary>
        /// Builds one panel of every entry in the shared list, grouped by Name, for a caller who
        /// passes CanRunCommand.
        /// </summary>
        [ChatCommand("welbeto-ListTempBans", "Lists currently active temporary bans.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoTempBansList(User user)
        {

            string _cmdName = "welbeto-ListTempBans";
            if (Permissions.CanRunCommand(user, _cmdName))
            {
                Permissions.CommandAllowed(user, _cmdName);

                // Entries are sorted by remaining time, so within each group below the rows run
                // from the shortest time left to the longest. The copy is taken under the lock
                // that guards changes to the list.
                List<TempBan> bansperUser;
                // ToList makes a new list, so the loops below read a snapshot that later adds by
                // other commands do not change. The TempBan objects themselves are still shared.
                lock (ZenteZoPlugin.tempBansLocker) bansperUser = ZenteZoPlugin.tempBans.TempBansList.OrderBy(a => a.TimeLeft).ToList();
                // Gives one group per distinct Name. The HashSet drops repeats, so several records
                // with the same Name share one header.
                var names = bansperUser.Select(b => b.Name).OrderBy(a => a).ToHashSet();
                // Counts the rendered rows across all groups. It decides between opening the panel
                // and sending the chat message.
                int count = 0;

                StringBuilder sb = new StringBuilder();
                // Each group rescans the whole snapshot for matching rows, so the work grows with
                // the number of groups times the number of entries.
                foreach (string name in names)
                {
                    // The header is the Name with an "s" appended, in large yellow text.
                    sb.AppendLine(Shortcuts.Text.Con(new string[] { "<size=28><color=yellow>", name, "s</color></size><br>" }));
                    // Column titles for the rows that follow. The size tag opened here is closed
                    // at the end of the last column.
                    sb.AppendLine(Shortcuts.Text.TextDisplayColumn("<size=22><u><b>User</b></u>", 1, "<u><b>Time left</b></u>", 1, "<u><b>Expiration date</b></u></size>"));

                    foreach (TempBan ban in bansperUser)
                    {
                        if (ban.Name == name)
                        {
                            // Each row shows the owner's UI link, the time left formatted from the
                            // record, and the stored Expiration string.
                            sb.AppendLine(Shortcuts.Text.TextDisplayColumn("<size=22>" + ban.User.UILink(), 1, Shortcuts.Text.FormatTimeLeftShortTimers(ban), 1, "<color=yellow>" + ban.Expiration + "</color></size>"));
                            count++;
                        }
                    }
                    // Three blank lines separate one group from the next.
                    sb.AppendLine("");
                    sb.AppendLine("");
                    sb.AppendLine("");
                }


                // An offline caller gets nothing, because both the panel and the chat message are
                // only sent while the caller is online.
                if (Players.IsOnline(user))
                {
                    // With an empty list, names is empty, no rows are counted, and the chat
                    // message is sent instead of the panel.
                    if (count > 0)
                    {
                        // The panel id includes the caller's name, so each caller gets a separate
                        // panel.
                        user.Player.OpenCustomPanel("Active bans per player", sb.ToString(), $"zentezo-bansperplayer{user.Name}");
                    }
                    else
                    {
                        Shortcuts.Chat.SendPlayerConf(user, true, new string[] { "There are currently no active temporary bans." });
                    }
                }
            }
            else
            {
                // Reached only when CanRunCommand refuses the caller.
                Permissions.CommandRejected(user, _cmdName);
            }
        }

        #endregion
    }
}
