/*
 * Reacts to player login with two handlers, each starting its own thread that polls the user
 * manager once a second until the logging-in user is found. The first thread shows the message of
 * the day by chat, popup or both, warns users who have not accepted the rules when acceptance is
 * forced, calls Skills.NoNegativeSpecPoints, then sends the greeting. The second thread, when IP
 * logging is on and its directory is reachable, writes a fixed-width row to a per-user text log
 * and optionally a CSV row. Both read shared static settings on ZenteZoPlugin at login time.
 */
using Asphalt.Api.Event.PlayerEvents;
using Asphalt.Api.Event;
using Eco.Gameplay.Players;
using ZenteZo.Depository;
using ZenteZo.Helpers;
using Shortcuts = ZenteZo.Helpers.Shortcuts;
using System;
using System.Threading;
using System.IO;

namespace ZenteZo.EventListeners.Events
{
    /// <summary>
    /// Both handlers subscribe to the same PlayerLoginEvent but run on separate threads, so neither
    /// is ordered before the other.
    /// </summary>
    public class OnLoginHandler
    {
        //Login Handler
        [EventHandler]
        public void OnPlayerLogin(PlayerLoginEvent evt)
        {
            // Create a new thread
            Thread thread = new Thread(async () =>
            {
                // Add a delay before executing the command
                User target = null;

                // Wait for the user then push message
                while (target is null)
                {
                    // The lookup repeats every second until it returns a user; the sleep comes
                    // before each attempt, so the first lookup happens about one second after
                    // login.
                    Thread.Sleep(1000);
                    target = UserManager.FindUserByID(evt.Player.User.Id);
                }

                //MOTD
                if (ZenteZoPlugin.motdSettings != null && ZenteZoPlugin.motdSettings.isEnabled)
                {
                    if (ZenteZoPlugin.motdMessage != null && target is not null)
                    {
                        string formatedMotd = ZenteZoPlugin.motdMessage.ToString();
                        // The two flags pick the channel: popup only, chat only, both (chat line
                        // first, then popup), or neither.
                        if (ZenteZoPlugin.motdSettings.showAsPopUp && !ZenteZoPlugin.motdSettings.showInChat)
                        {
                            Helpers.EventListeners.MotdPopUpOption(target, formatedMotd);
                        }
                        else if (!ZenteZoPlugin.motdSettings.showAsPopUp && ZenteZoPlugin.motdSettings.showInChat)
                        {
                            Helpers.EventListeners.MotdChatOption(target, formatedMotd);
                        }
                        else if (ZenteZoPlugin.motdSettings.showAsPopUp && ZenteZoPlugin.motdSettings.showInChat)
                        {
                            Helpers.EventListeners.MotdChatOption(target, formatedMotd);
                            Helpers.EventListeners.MotdPopUpOption(target, formatedMotd);
                        }
                        else
                        {
                            // With neither channel on, nothing reaches the player; only this
                            // console notice is written.
                            Shortcuts.Text.WriteLine($"Motd is enabled but both PopUp and Show in chat options are turned off.", true);
                        }
                    }
                }

                //Rules
                if (ZenteZoPlugin.rulesSettings.ForceAcceptRules && !Players.AcceptedRules(target))
                {
                    //Lets send some stuffs
                    string warningTitle = $"<size=28><color=#FFA500>[WARNING]: </color><size=28><color=yellow>This server requires rules acceptance!</color></size>";
                    string warningLineOne = $"<size=28><color=#FFA500>[WARNING]: </color><size=28>Please make sure you read our server rules via <color=yellow>/welbeto-Rules</color> and accepted them by invoking <color=green>/welbeto-RulesAccept</color></size>";
                    string warningLineTwo = $"<size=28><color=#FFA500>[WARNING]: </color><size=28>This warning will be displayed each login until Rules are accepted.</size>";
                    // The three warning lines go out in order as separate chat messages on every
                    // login until the user has accepted the rules.
                    Shortcuts.Chat.SendPlayerConf(target, false, warningTitle);
                    Shortcuts.Chat.SendPlayerConf(target, false, warningLineOne);
                    Shortcuts.Chat.SendPlayerConf(target, false, warningLineTwo);
                    // Chat messages are sent regardless, but the panel needs a connected player,
                    // so it is opened only when the user is online; its id is zentezo plus the
                    // user name, e.g. zentezoX for a user named X.
                    if (Players.IsOnline(target))
                        target.Player.OpenCustomPanel("WARNING", $"<size=28>This server <b>requires</b> <color=yellow>rules acceptance!<br></color></size><br>" +
                            $"<size=24>Please make sure you read our server rules via <color=yellow>/welbeto-Rules</color> <br>You can accept them by invoking <color=green>/welbeto-RulesAccept</color><br>" +
                            $"<br>This warning will be displayed <color=yellow><b>each login</b></color> until <i>Rules are accepted.</i>", $"zentezo{target.Name}");
                }

                // Just in case some index is out of bounds, it will not break the login/thread process
                Skills.NoNegativeSpecPoints(target);

                // if not fade it will display the presentation message normally, even so we are disabling the text based formating
                // The "Welcome to ZenteZo" is first message to be shown upon login so it should not be affected by MOTD Messages
                // OBS: the below time is expressed in miliseconds thus 500 = .5 seconds, 1000 = 1 second, 1500 = 1.5 second, 2000 = 2 seconds, etc.
                if (ZenteZoPlugin.fadeModName)
                {
                    // In fading mode the greeting goes through SendPlayerAsync with 10000, which
                    // is ten seconds when read as milliseconds.
                    await Shortcuts.Chat.SendPlayerAsync(target, Defaults.modHelloText, 10000);
                }
                else
                {
                    // Otherwise the greeting is sent at once as a plain message; this overload
                    // takes the text before the user.
                    Shortcuts.Chat.SendPlayer(Defaults.modHelloText, target);
                }

            });
            // Start the thread
            thread.Start();
        }

        //Ip Logger Handler
        [EventHandler]
        public void IPLoggerHandler(PlayerLoginEvent evt)
        {
            // Create a new thread
            Thread thread = new Thread(() =>
            {
                // Add a delay before executing the command
                User target = null;

                // Wait for the user then push message
                while (target is null)
                {
                    // The polling is the same as in the login thread, so no IP row is written
                    // until the user resolves.
                    Thread.Sleep(1000);
                    target = UserManager.FindUserByID(evt.Player.User.Id);
                }

                // Both flags must be set; otherwise the thread ends after finding the user and
                // writes nothing.
                if (ZenteZoPlugin.ipLoggingEnabled && ZenteZoPlugin.accessToIpLogDirectory)
                {
                    // SteamID and slg ID stay "none" unless the checks inside the try find them
                    // for this user.
                    string userIp = Players.ExtractIp(target);
                    DateTime currentDateTime = DateTime.Now;
                    string steamId = "none";
                    string slgId = "none";
                    string serverId = target.Id.ToString();
                    // The user id is part of the file name, so characters with the same name but
                    // different ids get separate files, e.g. name Ann with id 42 gives
                    // Ann_SrvID-42.log.
                    string textFileName = Shortcuts.Text.Con($"{target.Name}", "_", "SrvID-", target.Id.ToString(), ".log");
                    // The path is built by plain concatenation, so Defaults.ipLogsLocation must
                    // already end with a directory separator for the file to land inside it.
                    string textFilePath = Defaults.ipLogsLocation + textFileName;
                    string csvFileName = Shortcuts.Text.Con($"{target.Name}", "_", "SrvID-", target.Id.ToString(), ".csv");
                    string csvFilePath = Defaults.ipLogsLocation + csvFileName;
                    try
                    {
                        // The id lookups sit inside the try, so a failure there is reported like a
                        // file error and no row is written.
                        if (Players.HasSlgId(target))
                        {
                            slgId = Players.ReturnSlgId(target);
                        }
                        if (Players.HasSteamId(target))
                        {
                            steamId = Players.ReturnSteamId(target);
                        }

                        // Check if the file already exists
                        if (!System.IO.File.Exists(textFilePath) || new FileInfo(textFilePath).Length == 0)
                        {
                            // File doesn't exist
                            // Create a new file and write the headers
                            using (StreamWriter sw = new StreamWriter(textFilePath))
                            {
                                // Columns are left-aligned and padded to 14, 11, 15, 21, 13, 13
                                // and 25 characters so rows line up under the header; longer
                                // values are not cut and push later columns right.
                                sw.WriteLine(String.Format("{0,-14}{1,-11}{2,-15}{3,-21}{4,-13}{5,-13}{6,-25}",
                                    "Date", "Hour", "IP Address", "SteamID", "slg ID", "Server ID", "Character Name"));
                                // The d and T specifiers print the short date and long time of the
                                // current culture, so the layout depends on the server's locale.
                                sw.WriteLine(String.Format("{0,-14:d}{1,-11:T}{2,-15}{3,-21}{4,-13}{5,-13}{6,-25}",
                                    currentDateTime, currentDateTime, userIp, steamId, slgId, serverId, target.Name));
                            }
                            Shortcuts.Text.WriteLine($"Creating IP Log history file for user {target.Name}", true);
                        }
                        else
                        {
                            // Append the new log entry
                            using (StreamWriter sw = new StreamWriter(textFilePath, true))
                            {
                                sw.WriteLine(String.Format("{0,-14:d}{1,-11:T}{2,-15}{3,-21}{4,-13}{5,-13}{6,-25}",
                                    currentDateTime, currentDateTime, userIp, steamId, slgId, serverId, target.Name));
                            }
                        }
                        // The CSV copy follows the same rule, header on a new or empty file and
                        // append otherwise, with the same values joined by commas and written
                        // without quoting.
                        if (ZenteZoPlugin.createCSVFile)
                        {
                            if (!System.IO.File.Exists(csvFilePath) || new FileInfo(csvFilePath).Length == 0)
                            {
                                using (StreamWriter sw = new StreamWriter(csvFilePath))
                                {
                                    sw.WriteLine("Date,Hour,IP Address,SteamID,slg ID,Server ID,Character Name");
                                    sw.WriteLine(Shortcuts.Text.Con(currentDateTime.ToString("d"), ",", currentDateTime.ToString("T"), ",", userIp, ",", steamId, ",", slgId, ",", serverId, ",", target.Name));
                                }
                            }
                            else
                            {
                                using (StreamWriter sw = new StreamWriter(csvFilePath, true))
                                {
                                    sw.WriteLine(Shortcuts.Text.Con(currentDateTime.ToString("d"), ",", currentDateTime.ToString("T"), ",", userIp, ",", steamId, ",", slgId, ",", serverId, ",", target.Name));
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception from the id lookups or either file stops the remaining
                        // writes for this login and is logged as two error lines, after which the
                        // thread ends normally.
                        Shortcuts.Text.WriteLine($"There was an Error writing to IP Logger file. Check the message below for details.", true, Log.LogType.Error);
                        Shortcuts.Text.WriteLine($"Message: {e.Message}", true, Log.LogType.Error);
                    }
                }
            });
            // Start the thread
            thread.Start();
        }
    }
}
