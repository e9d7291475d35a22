/*
 * Chat commands for an Eco server that keep a stored list of moderators and report on players.
 * Every command first checks Permissions.CanRunCommand and then calls CommandAllowed or
 * CommandRejected. The add and remove commands also need CanRunSensitiveCommand. They then resolve
 * the target's preferred id, change the Moderators list read from the "ModeratorsModule" setting,
 * write a new ModeratorsStorage back under that key, call ZenteZoPlugin.Reload, and notify both
 * players. The listing commands read UserManager.Users and answer with a server chat message or a
 * custom panel; the inactive listing can also overwrite a dump file under a shared lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Shortcuts;
using Display = ZenteZo.Helpers.Display;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Simulation.Time;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Utils;
using ZenteZo.Depository;
using ZenteZo.Entities;

namespace ZenteZo.Commands
{
    /// <summary>
    /// 
    /// This class serves as a chat command handle 
    /// for all commands related to player groups,
    /// such as Moderators and demographics
    /// 
    /// </summary>
    internal class PlayerGroups : IChatCommandHandler
    {
        /// <summary>
        /// 
        /// Command that allows to add a member
        /// of Moderators group
        /// 
        /// </summary>
        /// <param name="user">
        /// Command sender.
        /// Only available for in game players.
        /// </param>
        /// <param name="userToAdd">
        /// User to be added to group.
        /// </param>
        [ChatCommand("welbeto-AddModerator", "Adds a new member to the Moderators Group.")]
        public static void CommandWelbetoAddModerator(User user, User userToAdd)
        {

            // The same string names the command in the permission checks and in every error shown
            // to the sender below.
            string command = "welbeto-AddModerator";
            if (Permissions.CanRunCommand(user, command))
            {

                // CommandAllowed runs as soon as the general permission passes, before the
                // admin-only check, so it is called even when the sensitive check then refuses the
                // sender.
                Permissions.CommandAllowed(user, command);


                // A second gate on top of the command permission: a sender who may run commands
                // but fails CanRunSensitiveCommand gets an error and the moderator list is never
                // read or changed.
                if (!Permissions.CanRunSensitiveCommand(user))
                {
                    Display.Errors.Error(user, command, "Due to security implications this command may only be run by admins.");
                    return;
                }

                // When AreIdsNull reports true for the target, the command stops here with a
                // three-part error; the text names SteamId and SlgId as the missing values.
                bool areUsersIdsNull = Players.AreIdsNull(userToAdd);



                if (areUsersIdsNull)
                {

                    string reason1 = "Possibly the name of the user contains error.";
                    string reason2 = "There was a problem adding this user to Moderatrors. SteamId or SlgId were not present.";
                    string tip = "Check if you typed the name correctly.";


                    Display.Errors.Error(user, command, reason1, reason2, tip);

                    return;

                }

                if (!areUsersIdsNull)
                {


                    // The preferred id is the only key used for a moderator, both for the
                    // duplicate check and for the stored entry, so a player is matched only by
                    // whichever id this returns.
                    string userToAddId = Players.ReturnPreferredId(userToAdd);


                    // Duplicate check: any stored entry whose Identifier equals the preferred id
                    // sends the "already a Moderator" error from the else branch, so an id is
                    // never added twice by this command.
                    bool containsAlready = ZenteZoPlugin.PluginSettings.Get<ModeratorsStorage>("ModeratorsModule").Moderators.Where(y => y.Identifier == userToAddId).Count() > 0;



                    if (containsAlready == false)
                    {
                        // Every step from reading the list through Reload sits in this try, and
                        // the log line and both chat messages come after them, so they are sent
                        // only when reading, adding, writing back and reloading all succeeded; any
                        // exception gives the sender ErrorSavingData instead.
                        try
                        {
                            
                            // The list is fetched again and changed in place with Add, then
                            // wrapped in a new ModeratorsStorage and set back under the same
                            // "ModeratorsModule" key before the reload.
                            var currentlist = ZenteZoPlugin.PluginSettings.Get<ModeratorsStorage>("ModeratorsModule").Moderators;

                            Moderator addplayer = new Moderator()
                            {
                                Identifier = userToAddId
                            };

                            currentlist.Add(addplayer);

                            var updateList = new ModeratorsStorage(currentlist);

                            //update list

                            ZenteZoPlugin.PluginSettings.Set("ModeratorsModule", updateList);

                            //reload
                            ZenteZoPlugin.Reload();



                            // The log entry names both the added player and the issuer, so each
                            // change can be traced to the admin who made it.
                            Text.WriteLine(Text.Con("Successfully added user ", userToAdd.Name, " to Moderators!", " Command issued by ", user.Name), 
                                true, Log.LogType.Info);

                            // Both sides are told: the added player learns who added them, and the
                            // issuer gets a confirmation naming the target.
                            Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + user.Name + " has added You to <color=#FFFF00>Moderators</color> group." 
                                , userToAdd, true);
                            Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "You have added " + userToAdd.Name + " to <color=#FFFF00>Moderators</color> group.",
                                user, true);

                        }
                        catch (System.Exception)
                        {
                            Display.Errors.ErrorSavingData(user, command);
                        }
                    }
                    else
                    {
                        string reason1 = userToAdd.Name + " is already a Moderator.";
                        Display.Errors.Error(user, command, reason1);
                        return;
                    }


                }
                else
                {
                    Display.Errors.ErrorCommandLogic(user, command);
                    return;
                }


            }
            else
            {
                Permissions.CommandRejected(user, command);
            }

        }

        /// <summary>
        /// 
        /// Command that allows to remove a member
        /// of Moderators group
        /// 
        /// </summary>
        /// <param name="user">
        /// Command sender.
        /// Only available for in game players.
        /// </param>
        /// <param name="userToRemove">
        /// User to be removed from group.
        /// </param>
        [ChatCommand("welbeto-RemoveModerator", "Removes existing Moderator.")]
        public static void CommandWelbetoRemoveModerator(User user, User userToRemove)
        {

            string command = "welbeto-RemoveModerator";
            if (Permissions.CanRunCommand(user, command))
            {

                Permissions.CommandAllowed(user, command);

                if (!Permissions.CanRunSensitiveCommand(user))
                {
                    Display.Errors.Error(user, command, "Due to security implications this command may only be run by admins.");
                    return;
                }

                // Same id gate as when adding: a target with no usable ids ends the command before
                // the moderator list is read.
                bool areUsersIdsNull = Players.AreIdsNull(userToRemove);



                if (areUsersIdsNull)
                {

                    string reason1 = "Possibly the name of the user contains error.";
                    string reason2 = "There was a problem removing this user from Moderatrors. SteamId or SlgId were not present.";
                    string tip = "Check if you typed the name correctly.";


                    Display.Errors.Error(user, command, reason1, reason2, tip);

                    return;

                }

                if (!areUsersIdsNull)
                {

                    //get id
                    string userToRemoveId = Players.ReturnPreferredId(userToRemove);


                    // If the target's preferred id is not stored, the else branch reports "not
                    // among Moderators" and the list is left unchanged.
                    bool containsAlready = ZenteZoPlugin.PluginSettings.Get<ModeratorsStorage>("ModeratorsModule").Moderators.Where(f => f.Identifier == userToRemoveId).Count() > 0;



                    if (containsAlready == true)
                    {
                       

                        //remove player
                        var currentlist = ZenteZoPlugin.PluginSettings.Get<ModeratorsStorage>("ModeratorsModule").Moderators;

                        // The check above found a match, so this finds the first entry with that
                        // id. Only that one entry is removed; a second entry with the same id
                        // would stay.
                        var current = currentlist.FirstOrDefault(f => f.Identifier == userToRemoveId);

                        currentlist.Remove(current);


                        // Same persistence sequence as adding: wrap the changed list, set it under
                        // "ModeratorsModule", then reload. Unlike adding, this path has no
                        // try/catch around it.
                        var updateList = new ModeratorsStorage(currentlist);

                        //update list

                        ZenteZoPlugin.PluginSettings.Set("ModeratorsModule", updateList);

                        //reload
                        ZenteZoPlugin.Reload();

                        Text.WriteLine(Text.Con("Successfully removed ", userToRemove.Name, " from Moderators!", " Command issued by ", user.Name),
                                true, Log.LogType.Info);

                        // The removed player is told who removed them, and the issuer gets a
                        // confirmation.
                        Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + user.Name + " has removed You from <color=#FFFF00>Moderators</color> group."
                                , userToRemove, true);
                        Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "You have removed " + userToRemove.Name + " from <color=#FFFF00>Moderators</color> group.",
                                user, true);


                    }
                    else
                    {
                       
                        string reason1 = userToRemove.Name + " is not among Moderators.";
                        Display.Errors.Error(user, command, reason1);
                        return;
                    }


                    

                }
                else
                {
                    Display.Errors.ErrorCommandLogic(user, command);
                    return;
                }




            }
            else
            {
                Permissions.CommandRejected(user, command);
            }

        }

        /// <summary>
        /// 
        /// Command that lists all Moderators
        /// that are identified by this mod
        /// Does not check for connected users
        /// 
        /// </summary>
        /// <param name="user">
        /// Command sender.
        /// Only available for in game players.
        /// </param>
        [ChatCommand("welbeto-ListMods", "Displays a list of all Moderators.")]
        [Eco.Core.Tests.CITest(false)]
        public static void CommandWelbetoListModerators(User user)
        {

            string command = "welbeto-ListMods";
            if (Permissions.CanRunCommand(user, command))
            {

                Permissions.CommandAllowed(user, command);



                // UserManager.Users is copied once into a list, so the search below runs over a
                // single snapshot.
                var allUsersList = new List<User>(UserManager.Users.ToList());

                // For each stored moderator, users whose SteamId or SlgId equals its Identifier
                // are collected, so either id form matches. A stored id with no matching user adds
                // nothing. A user matched by two entries, for example one holding their SteamId
                // and one their SlgId, appears twice.
                var mods = ZenteZoPlugin.PluginSettings.Get<ModeratorsStorage>("ModeratorsModule").Moderators.SelectMany(o => allUsersList.Where(x => x.SteamId == o.Identifier || x.SlgId == o.Identifier)).ToList();

                var list = new StringBuilder().AppendLine(Eco.Core.Localization.TextLoc.HeaderLocStr("<color=#00ff00>Moderators</color>:"));
                // Each matched user becomes a UI link on its own line under the header; the whole
                // text goes only to the sender as a server message.
                list.AppendLine(mods.Select(x => x.UILink()).NewlineList());

                //send message
                Eco.Gameplay.Systems.Chat.ChatManager.ServerMessageToPlayer(new Eco.Shared.Localization.LocString(list.ToString()), user);



            }
            else
            {
                Permissions.CommandRejected(user, command);
            }

        }

        /// <summary>
        /// 
        /// Commands that lists all players connected to server
        /// including those who are offline
        /// 
        /// </summary>
        /// <param name="user">
        /// Command sender.
        /// Only available for in game players.
        /// </param>
        [ChatCommand("welbeto-ListAll", "Displays all Players, including those offline.")]
        public static void CommandWelbetoListAllUsers(User user)
        {


            string command = "welbeto-ListAll";
            if (Permissions.CanRunCommand(user, command))
            {

                Permissions.CommandAllowed(user, command);



                // Users are sorted by Id, so repeated calls list players in the same order.
                var users = new List<User>(UserManager.Users.OrderBy(o => o.Id).ToList());

                var list = new StringBuilder().AppendLine(Eco.Core.Localization.TextLoc.HeaderLocStr("<color=#00ff00>All Players</color>:"));
                list.AppendLine(users.Select(x => x.UILink()).NewlineList());

                //send message
                Eco.Gameplay.Systems.Chat.ChatManager.ServerMessageToPlayer(new Eco.Shared.Localization.LocString(list.ToString()), user);




            }
            else
            {
                Permissions.CommandRejected(user, command);
            }

        }

        [ChatCommand("welbeto-PerDemographic", "Lists users on per demographic basis.")]
        public static void CommandWelbetoPerDemographic(User user)
        {


            string command = "welbeto-PerDemographic";
            if (Permissions.CanRunCommand(user, command))
            {

                Permissions.CommandAllowed(user, command);

               
                var demographics = Demographics.GetAllDemographics().ToList();

                var demographicsNames = Demographics.GetAllDemographics().ToList().Select(d => d.Name).ToList();


                var users = UserManager.Users.ToList();


                var display = new StringBuilder();



                // One section per demographic: a yellow header, then either the members or a fixed
                // "no members" line, each followed by two blank lines so sections stay apart in
                // the panel.
                foreach (var item in demographics)
                {

                    display.AppendLine(Text.Con("<size=32><color=yellow>", item.Name, "</color></size>"));

                    // Any decides which branch is used; when it is true, the same HasDemographic
                    // test is run again below to collect the members.
                    bool isUserC = users.Any(u => u.HasDemographic(item));

                    if (isUserC) { 

                        var userlist = users.Where(u => u.HasDemographic(item)).ToList();

                        var list = userlist.Select(u => u.UILink().ToString()).ToArray();

                        string namelist = string.Join(", ", list);

                        // The comma-joined links are passed through Text.FormatNewLineEveryNSpaces
                        // with 9 and the comma separator before being added to the section.
                        string formattedNameList = Text.FormatNewLineEveryNSpaces(9, ',', namelist);

                        display.AppendLine(formattedNameList);

                        display.AppendLine("");
                        display.AppendLine("");
                    }
                    else
                    {
                        display.AppendLine("There are currently no members of this demographic.");
                        display.AppendLine("");
                        display.AppendLine("");
                    }
                }


                // The panel is opened only for an online sender; otherwise the built text is
                // dropped and nothing is sent. The panel key has the sender's name appended.
                if (Players.IsOnline(user))
                {

                    user.Player.OpenCustomPanel("Players per Demographic", display.ToString(), "zentezo-demographic" + user.Name);
                }


            }
            else
            {
                Permissions.CommandRejected(user, command);
            }

        }



        [ChatCommand("welbeto-ListInactive", "Lists players inactive for specifed number of days.")]
        public static void CommandWelbetoListInactive(User user, float days, bool dumpToFile = false)
        {

            string command = "welbeto-ListInactive";
            if (Permissions.CanRunCommand(user, command))
            {

                Permissions.CommandAllowed(user, command);

                // A user counts as inactive when the world time minus their LastOnlineTime is
                // strictly greater than days converted to seconds. A gap exactly equal to the
                // threshold is not listed, and fractional days are allowed because days is a
                // float.
                HashSet<User> inactiveUsersList = null;

                //get time since users last online activity
                inactiveUsersList = UserManager.Users.Where(u => (WorldTime.Seconds - u.LastOnlineTime > TimeUtil.DaysToSeconds(days))).ToHashSet();


                var display = new StringBuilder();



                // With no inactive users the panel shows a fixed message, and no file is written
                // even if dumpToFile is true.
                if (inactiveUsersList != null && inactiveUsersList.Count > 0)
                {
                    display.AppendLine("Users inactive in " + days + " days:");


                    display.AppendLine("");

                    // The panel lists UI links wrapped like the demographic listing, while the
                    // file below receives plain names instead of links.
                    var list = inactiveUsersList.Select(u => u.UILink().ToString()).ToArray();

                    var namelist = string.Join(", ", list);

                    var formattedNameList = Text.FormatNewLineEveryNSpaces(9, ',', namelist);

                    display.AppendLine(formattedNameList);

                    display.AppendLine("");
                    display.AppendLine("");

                    if (dumpToFile)
                    {

                        // The dump is written only when dumpToFile is set and at least one
                        // inactive user was found.
                        var filename = "InactiveUsersDump.txt";

                        var plainnamelist = inactiveUsersList.Select(u => u.Name).ToArray();

                        var plainlist = string.Join(", ", plainnamelist);


                        // Path.Combine gives a relative path, so the file lands under the
                        // process's current working directory.
                        var directory = Path.Combine("Mods", "ZenteZo", "Storage", "DataDump");
                        var fullpath = Path.Combine(directory, filename);


                        // A failure to create the directory is reported only to the console;
                        // execution continues, and the write attempt below reports its own failure
                        // to the sender.
                        if (!Directory.Exists(directory))
                        {
                            try
                            {
                                lock (ZenteZoPlugin.inactivePlayersDumpLocker)
                                {
                                    Directory.CreateDirectory(directory);
                                }

                            }
                            catch (Exception e)
                            {
                                Display.Errors.ErrorConsoleCreateDirectory(directory, e);

                            }
                        }

                        // The empty file is created under the same lock used for the directory and
                        // the write, and a creation failure is again logged to the console only.
                        if (!File.Exists(fullpath))
                        {
                            try
                            {
                                lock (ZenteZoPlugin.inactivePlayersDumpLocker)
                                {
                                    File.Create(fullpath).Dispose();
                                }

                            }
                            catch (Exception e)
                            {
                                Display.Errors.ErrorConsoleCreateFile(filename, e);

                            }
                        }

                        // The write holds inactivePlayersDumpLocker so that concurrent dumps do
                        // not write the file at the same time. The StreamWriter is opened with
                        // append false, so each call replaces the previous dump and the file holds
                        // only the latest comma-separated names.
                        lock (ZenteZoPlugin.inactivePlayersDumpLocker)
                        {
                            try
                            {
                                using (StreamWriter sw = new StreamWriter(fullpath, false))
                                {
                                    sw.WriteLine(plainlist);
                                }
                               

                                // The confirmation shows the relative path built above and is sent
                                // only after the writer has been closed without an exception.
                                Chat.SendPlayer(Text.Con("Saved dumped inactive player data to <color=yellow>",  fullpath , "</color>"), user, true);

                            }
                            catch (Exception e)
                            {
                                // The exception message is shown to the sender together with the
                                // generic reason.
                                Display.Errors.Error(user, command, "Unable to dump data to the specified file.", e.Message);

                            }

                        }

                    }


                }
                else
                {
                    display.AppendLine("There are currently no inacitve players in the specified period.");
                    display.AppendLine("");
                    display.AppendLine("");
                }




                // The file dump and its chat confirmation happen before this check, so they take
                // place even when the sender is offline and no panel is opened.
                if (Players.IsOnline(user))
                {

                    user.Player.OpenCustomPanel("Inactive players", display.ToString(), "InactivePlayers" + user.Name);
                }


            }
            else
            {
                Permissions.CommandRejected(user, command);
            }

        }


    }
}
