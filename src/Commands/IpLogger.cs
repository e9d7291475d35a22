/*
 * Chat command handlers that switch the IP logging settings on and off and report players'
 * connection addresses to the caller. Every command follows the same path.
 * Permissions.CanRunCommand gates the body, and CommandAllowed or CommandRejected is called with
 * the result. Toggle commands read the IpLoggerStorage object stored under the "IpLoggerModule"
 * key, flip one flag, write it back with Set and then call ZenteZoPlugin.Reload. Address lookups
 * go through the Ips helpers, and welbeto-IP can also ask Helpers.GeoLoc for location details on a
 * background task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using Helpful = ZenteZo.Helpers.Shortcuts.Text;
using Helpful2 = ZenteZo.Helpers.Shortcuts.Chat;
using Errors = ZenteZo.Helpers.Display.Errors;
using Ips = ZenteZo.Helpers.Players;
using ZenteZo.Entities;

namespace ZenteZo.Commands
{
    /// <summary>
    /// Holds only static command methods and keeps no state of its own, so every setting these
    /// commands touch lives in ZenteZoPlugin.PluginSettings.
    /// </summary>
    class IpLogger : IChatCommandHandler
    {
        /// <summary>
        /// The attribute sets only the User level, so who may really run this is decided by the
        /// Permissions check in the body. Enabling twice is refused, not repeated.
        /// </summary>
        [ChatCommand("welbeto-IpLogEnable", "Enables Connections and IP Logging Module.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoIpLoggingEnable(User user)
        {
            // Same text as the attribute's command name; it is passed to the permission calls and
            // to every error helper, so both should change together.
            string cmd = "welbeto-IpLogEnable";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                try
                {
                    // Read anew on each call and written back with Set under the same
                    // "IpLoggerModule" key, so the key string must match in both places.
                    var ipLoggerSettings = ZenteZoPlugin.PluginSettings.Get<Depository.IpLoggerStorage>("IpLoggerModule");
                    if (ipLoggerSettings.ModuleEnabled == false)
                    {
                        // Runs before the flag is set, so if creating the folder throws, the catch
                        // reports a saving error and the stored setting stays disabled.
                        Helpers.GeoLoc.CreateIPLogFolder(true);
                        ipLoggerSettings.ModuleEnabled = true;
                        ZenteZoPlugin.PluginSettings.Set<Depository.IpLoggerStorage>("IpLoggerModule", ipLoggerSettings); //update config
                        //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        //send message telling of module status
                        Helpful.WriteLine(Helpful.Con("Successfully enabled IP Logger Module.", " Command issued by ", user.Name), true);
                        // Sent only after Set and Reload have returned without throwing, so the
                        // caller is not told of a change that failed to store.
                        Helpful2.SendPlayerConf(user, true, "You have <color=#FFFF00>enabled</color> IP Logger Module.");
                    }
                    else if (ipLoggerSettings.ModuleEnabled == true)
                    {
                        // Asking for the current state is treated as an error, not a no-op, so
                        // nothing is written or reloaded.
                        string errorMessage = "IP Logger Module is already enabled";
                        Errors.Error(user, cmd, errorMessage);
                    }
                }
                catch (Exception)
                {
                    // Any exception from Get, folder creation, Set, Reload or the messages lands
                    // here and is reported as a saving error. If Reload or a message throws after
                    // Set, the new value is already stored.
                    Errors.ErrorSavingData(user, cmd);
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
            return;
        }

        /// <summary>
        /// Mirror of the enable command, except that it leaves the log folder alone. The folder is
        /// only created when enabling.
        /// </summary>
        [ChatCommand("welbeto-IpLogDisable", "Disables Connections and IP Logging Module.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoIpLoggingDisable(User user)
        {
            string cmd = "welbeto-IpLogDisable";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                try
                {
                    //Get current enable status from plugin, before disabling
                    var ipLoggerSettings = ZenteZoPlugin.PluginSettings.Get<Depository.IpLoggerStorage>("IpLoggerModule");
                    // Example: if the stored flag is true, it becomes false and is stored,
                    // reloaded and confirmed. If it is already false, the error branch runs and
                    // nothing is written.
                    if (ipLoggerSettings.ModuleEnabled == true)
                    {
                        ipLoggerSettings.ModuleEnabled = false;
                        ZenteZoPlugin.PluginSettings.Set<Depository.IpLoggerStorage>("IpLoggerModule", ipLoggerSettings); //update config
                        //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        //send message telling of module status
                        Helpful.WriteLine(Helpful.Con("Successfully disabled IP Logger Module.", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayerConf(user, true, "You have <color=red>disabled</color> IP Logger Module.");
                    }
                    else if (ipLoggerSettings.ModuleEnabled == false)
                    {
                        string errorMessage = "IP Logger module is already disabled.";
                        Errors.Error(user, cmd, errorMessage);
                    }
                }
                catch (Exception)
                {
                    Errors.ErrorSavingData(user, cmd);
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }

            return;
        }

        /// <summary>
        /// Toggles MakeCSVFile in the same IpLoggerStorage object. It does not look at
        /// ModuleEnabled, so CSV output can be switched on while the module itself is off.
        /// </summary>
        [ChatCommand("welbeto-CSVEnable", "Enables CSV file creation for IP Logger.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoIpLoggingCSVEnable(User user)
        {
            string cmd = "welbeto-CSVEnable";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                try
                {
                    //Get current CSV status from plugin, before enabling
                    var ipLoggerSettings = ZenteZoPlugin.PluginSettings.Get<Depository.IpLoggerStorage>("IpLoggerModule");
                    if (ipLoggerSettings.MakeCSVFile == false)
                    {
                        // Ensures the log folder exists before the CSV flag is stored, as the
                        // module enable command does.
                        Helpers.GeoLoc.CreateIPLogFolder(true);
                        ipLoggerSettings.MakeCSVFile = true;
                        ZenteZoPlugin.PluginSettings.Set<Depository.IpLoggerStorage>("IpLoggerModule", ipLoggerSettings); //update config
                        //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        Helpful.WriteLine(Helpful.Con("Successfully enabled CSV file creation for IP Logger module.", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayerConf(user, true, "You have <color=#FFFF00>enabled</color> CSV file creation for IP Logger Module.");
                    }
                    else if (ipLoggerSettings.MakeCSVFile == true)
                    {
                        string errorMessage = "CSV file creation for IP Logger module is already enabled.";
                        Errors.Error(user, cmd, errorMessage);
                    }
                }
                catch (Exception)
                {
                    Errors.ErrorSavingData(user, cmd);
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
            return;
        }

        /// <summary>
        /// Counterpart of the CSV enable command. It clears MakeCSVFile without touching the folder
        /// or ModuleEnabled.
        /// </summary>
        [ChatCommand("welbeto-CSVDisable", "Disables CSV file creation for IP Logger.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoIpLoggingCSVDisable(User user)
        {
            string cmd = "welbeto-CSVDisable";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                try
                {
                    //Get current CSV status from plugin, before disabling
                    var ipLoggerSettings = ZenteZoPlugin.PluginSettings.Get<Depository.IpLoggerStorage>("IpLoggerModule");
                    // Example: stored true becomes false and is confirmed. Stored false reports
                    // "already disabled" with no write.
                    if (ipLoggerSettings.MakeCSVFile == true)
                    {
                        ipLoggerSettings.MakeCSVFile = false;
                        ZenteZoPlugin.PluginSettings.Set<Depository.IpLoggerStorage>("IpLoggerModule", ipLoggerSettings); //update config
                        //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        Helpful.WriteLine(Helpful.Con("Successfully disabled CSV file creation for IP Logger Module.", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayerConf(user, true, "You have <color=red>disabled</color> CSV file creation for IP Logger Module.");
                    }
                    else if (ipLoggerSettings.MakeCSVFile == false)
                    {
                        string errorMessage = "CSV file creation for IP Logger module is already disabled.";
                        Errors.Error(user, cmd, errorMessage);
                    }
                }
                catch (Exception)
                {
                    Errors.ErrorSavingData(user, cmd);
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
            return;
        }



        /// <summary>
        /// With simple true, only the address is printed and no geolocation lookup is made; simple
        /// defaults to false. Returns a Task because the reporting work is awaited on a Task.Run
        /// task.
        /// </summary>
        [ChatCommand("welbeto-IP", "Displays player's IP Address.", ChatAuthorizationLevel.User)]
        public static async Task CommandWelbetoCheckIp(User user, User userToCheck, bool simple = false)
        {
            string ip;
            string cmd = "welbeto-IP";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                // Extracted before the online check, so a null address goes straight to
                // ErrorUnableIp at the end, even for an offline user.
                ip = Ips.ExtractIp(userToCheck);
                if (ip != null)
                {
                    // Only reached with a non-null address. Offline targets are refused here,
                    // before the lambda below reads userToCheck.Client.
                    if (Ips.IsOnline(userToCheck) == false)
                    {
                        Errors.Error(user, cmd, Helpful.Con("Target user:", userToCheck.UILink(), " is offline. User must be online to check their connection data."));
                        return;
                    }
                    //you must run these in an async task to not block
                    await Task.Run(() =>
                    {
                        // A return inside this lambda only ends the lambda. The outer method then
                        // reaches its own return after the await.
                        if (!simple)
                        {
                            // Local clients skip the geolocation lookup. They get the address plus
                            // a note that the connection is local.
                            if (userToCheck.Client.IsLocal == false)
                            {
                                // Sent before the lookup because RetrieveGeoInfo runs
                                // synchronously on this task, and the caller otherwise sees
                                // nothing while it works.
                                Helpful2.SendPlayerConf(user, true, "<color=white><i>Please wait... Retrieving detailed IP Address information...</i> This will take a few seconds.</color>");
                                IPLocation dataObject = Helpers.GeoLoc.RetrieveGeoInfo(ip);
                                if (dataObject != null)
                                {
                                    // A result whose StatusCode is "ERROR" is still non-null, so
                                    // it is handled here: the caller gets the status details and
                                    // then just the bare address.
                                    if (dataObject.StatusCode == "ERROR")
                                    {
                                        Errors.ErrorNoIPDetails(user, cmd, dataObject.StatusCode, dataObject.StatusMessage);
                                        Helpers.Shortcuts.Chat.SendPlayerConf(user, false, "The IP Address of user: ", userToCheck.UILink(), " is: ", "<color=yellow>", ip, "</color>");
                                        return;
                                    }
                                    // Success path: the address line is followed by a second line
                                    // with country, city, region and time zone from the lookup
                                    // result.
                                    Helpful2.SendPlayerConf(user, false, "The IP Address of user: ", userToCheck.UILink(), " is: ", "<color=yellow>", ip, "</color>");
                                    Helpful2.SendPlayerConf(user, false, "User's <color=yellow>ISP</color> is located in: <color=yellow>", dataObject.CountryName, "</color>", " City: <color=yellow>", dataObject.CityName, "</color>", " Region: <color=yellow>", dataObject.RegionName, "</color>"," Timezone: <color=yellow>", dataObject.TimeZone, "</color>");
                                    return;
                                }
                                // Without location data only the basic information, the address,
                                // is delivered.
                                Errors.Error(user, cmd, "Geolocation data unavailable at this time. Only basic information delivered.");
                                Helpful2.SendPlayerConf(user, false, "The IP Address of user: ", userToCheck.UILink(), " is: ", "<color=yellow>", ip, "</color>");
                                return;
                            }
                            Helpful2.SendPlayerConf(user, false, "Detailed connection and IP info is disabled for local addresses pools.");
                            Helpful2.SendPlayerConf(user, false, "The IP Address of user: ", userToCheck.UILink(), " is: ", "<color=yellow>", ip, "</color>");
                            Helpful2.SendPlayerConf(user, false, "User ", userToCheck.UILink(), " connects from <color=yellow> local IP address.</color>");
                            return;
                        }
                        // Simple mode prints only the address line and skips both the local check
                        // and the lookup.
                        Helpful2.SendPlayerConf(user, false, "The IP Address of user: ", userToCheck.UILink(), " is: ", "<color=yellow>", ip, "</color>");
                        return;
                    });
                    return;
                }
                // Reached when ExtractIp returned null for the target.
                Errors.ErrorUnableIp(user, userToCheck, cmd);
                return;
            }
            // Reached only when the permission check fails, because every allowed path returns
            // earlier.
            Permissions.CommandRejected(user, cmd);
        }

        /// <summary>
        /// Reports each entry returned by FindSameIpUser to the caller and also writes it to the
        /// server log.
        /// </summary>
        [ChatCommand("welbeto-sameIP", "Checks if there are characters sharing same IP Address.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoCheckSameIP(User user)
        {
            string cmd = "welbeto-sameIP";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                //calls function to find info about players sharing same IP
                Dictionary<string, List<int>> userIpPairs = Ips.FindSameIpUser();
                //if references to users exist, use them to collect users names
                if (userIpPairs != null && userIpPairs.Count > 0)
                {
                    //go through the user IP pair dictionary
                    foreach (var userIpPair in userIpPairs)
                    {
                        List<string> users = new List<string>();
                        // The dictionary values are user IDs. Each is turned into a name through
                        // UserManager.FindUserByID, in list order.
                        userIpPair.Value.ForEach(i => { users.Add(UserManager.FindUserByID(i).Name); });
                        // Example: IDs [3, 7] resolving to "Alpha" and "Beta" give "Alpha, Beta"
                        // after the address.
                        string userString = string.Join(", ", users);
                        Helpful2.SendPlayerConf(user, false, "The IP Address <color=yellow>", userIpPair.Key, "</color> is shared by: <color=white>", userString, "</color>");
                        Helpful.WriteLine(Helpful.Con("IP Address ", userIpPair.Key, " is shared by users: ", userString));
                    }
                }
                else
                {
                    // Both a null and an empty result land here, so the two cases are reported the
                    // same way.
                    Helpful2.SendPlayerConf(user, false, "There are no players using the same IP Address.");
                    Helpful.WriteLine("There are no players using the same IP Address");
                }
                return;
            }
            Permissions.CommandRejected(user, cmd);
        }
    }
}
