/*
 * Provides two chat commands that tell a user which ZenteZo commands exist. Each command first
 * asks Permissions.CanRunCommand, reports the call through CommandAllowed and only then does its
 * work; a refused call goes to CommandRejected instead. The help command shows its text in an info
 * panel. The allowed-commands command filters ZenteZoPlugin.commandsWithLevelsList by the caller's
 * permission group and sends each matching name as a separate chat line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Players;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using Shortcuts = ZenteZo.Helpers.Shortcuts;
using General = ZenteZo.Helpers.Display.General;

namespace ZenteZo.Commands
{
    public class GeneralCommands : IChatCommandHandler
    {
        [ChatCommand("welbeto-Help", "Displays all commands with permission levels and descriptions.", ChatAuthorizationLevel.User)]
        public static void CommmandWelbetoHelp(User user, bool alphabetical = false)
        {
            string commandName = "welbeto-Help";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                // With alphabetical true the panel shows General.DisplayHelp; the default false
                // shows General.DisplayHelpTags. Any exception from building or opening the panel
                // becomes the same error message to the user.
                if (alphabetical == true)
                {
                    try { user.Player.OpenInfoPanel("ZenteZo Commands", General.DisplayHelp()); }
                    catch(Exception) { string noHelpInfoString = "Help text not available or user not online."; Errors.Error(user, commandName, noHelpInfoString); }
                }
                else
                {
                    try { user.Player.OpenInfoPanel("ZenteZo Commands", General.DisplayHelpTags()); }
                    catch (Exception) { string noHelpInfoString = "Help text not available or user not online."; Errors.Error(user, commandName, noHelpInfoString); }
                }
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
        [ChatCommand("welbeto-AllowedComms", "Displays commands usable by the user's permission level.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoAllowed(User user)
        {
            string commandName = "welbeto-AllowedComms";
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                Permissions.PermissionGroup permission = Permissions.GetUserAuthLevel(user);
                List<Command> commandsList = ZenteZoPlugin.commandsWithLevelsList;
                List<Command> allowedCommandsList;

                // The filter depends on the caller's group: Admin gets commands whose level is
                // Admin or Moderator, Moderator gets only Moderator-level commands, and any other
                // group gets only User-level commands. For example, an Admin is not shown a
                // command whose level is User.
                if (permission == Permissions.PermissionGroup.Admin) { allowedCommandsList = commandsList.FindAll(c => 
                    c.PermissionLevel == Permissions.PermissionGroup.Admin || 
                    c.PermissionLevel == Permissions.PermissionGroup.Moderator).ToList(); }
                else if (permission == Permissions.PermissionGroup.Moderator) { allowedCommandsList = commandsList.FindAll(c => 
                    c.PermissionLevel == Permissions.PermissionGroup.Moderator); }
                else { allowedCommandsList = commandsList.FindAll(c => 
                    c.PermissionLevel == Permissions.PermissionGroup.User); }

                if (allowedCommandsList.Count() == 0 && allowedCommandsList != null) 
                { Shortcuts.Chat.SendPlayer("Sorry, no ZenteZo commands for you to use :(", user); return; }

                // One chat message is sent per command name, in list order; an empty result gets
                // the apology above instead.
                allowedCommandsList.ForEach(c => Shortcuts.Chat.SendPlayer(c.CommandName, user));
            }
            else { Permissions.CommandRejected(user, commandName); }
        }
    }
}
