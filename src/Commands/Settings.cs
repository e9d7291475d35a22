/*
 * Admin chat commands for the plugin's own configuration: showing and replacing the server
 * changelog text, reloading config files, and changing the permission level stored for a command.
 * Each handler checks Permissions.CanRunCommand and records the result with CommandAllowed or
 * CommandRejected before doing anything else. State is shared through ZenteZoPlugin: the changelog
 * is shown from its cached serverChangelogContent, and permission levels live in its
 * CommandPermissions store under the "CommandsModule" key. Each command that writes, whether to
 * the changelog file or to the permission store, then calls ZenteZoPlugin.Reload so the cached
 * values are reread after the change.
 */
namespace ZenteZo.Commands
{
    using Eco.Gameplay.Players;
    using Eco.Gameplay.Systems.Chat;
    using Eco.Shared.Services;
    using ZenteZo.Depository;
    using ZenteZo.Helpers;
    using ZenteZo.Helpers.Display;
    using ZenteZo.Helpers.Shortcuts;
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Holds no state of its own. It reads and writes ZenteZoPlugin's static members.
    /// </summary>
    internal class Settings : IChatCommandHandler
    {
        #region /welbeto-ShowLog allows player to view serverlog
        [ChatCommand("welbeto-ShowLog", "View current server changes log.")]
        public static void CommandWelbetoServerLog(User user)
        {
            string commandName = "welbeto-ShowLog";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                try
                {
                    // The file is validated before the cached content is shown. The panel displays
                    // ZenteZoPlugin.serverChangelogContent from memory, not a fresh read from
                    // disk.
                    bool fileIsValid = ErrorCheckers.IsValidFileTxt(ErrorCheckers.ValidatablesTxts.ServerChangelog);

                    // IsValidFileTxt returns a bool, so the else-if below is simply the false
                    // case.
                    if (fileIsValid == true)
                    {
                        var content = ZenteZoPlugin.serverChangelogContent;

                        // The content appears in a panel titled Server Changelog on the caller's
                        // screen only.
                        user.Player.OpenInfoPanel("Server Changelog", content);
                    }

                    else if (fileIsValid == false)
                    {
                        // The missing-file error names the file as ServerChangelog.
                        Errors.ErrorFileNotExist(user, commandName, "ServerChangelog");
                    }

                }

                catch (Exception)
                {
                    // Any exception, from the validity check or from opening the panel, is
                    // reported through the generic saving-data error.
                    Errors.ErrorSavingData(user, commandName);
                    return;
                }
            }

            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion


        #region /welbeto-SetServerChangelog allows to change the server changelog file
        [ChatCommand("welbeto-SetServerChangelog", "Sets server changelog. It is better to edit it directly in the file.")]
        public static void CommandWelbetoSetServerLog(User user, string message)
        {
            string commandName = "welbeto-SetServerChangelog";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                try
                {
                    // Writing happens only when the file already passes validation, so this
                    // command does not create a missing changelog file.
                    bool filesValidationResult = ErrorCheckers.IsValidFileTxt(ErrorCheckers.ValidatablesTxts.ServerChangelog);

                    if (filesValidationResult == true)
                    {
                        // The default folder string and the configured file name are joined
                        // directly with no separator, so the folder string must already end in one
                        // for the file to land inside it.
                        File.WriteAllText((Defaults.txtsDefaultPath + ZenteZoPlugin.serverChangelogSettings.FileName), message);
                        // Reload runs straight after the write so that the cached changelog shown
                        // by /welbeto-ShowLog picks up the new text.
                        ZenteZoPlugin.Reload();

                        // The console log and the caller's confirmation come only after both the
                        // write and the reload finished without throwing.
                        Text.WriteLine(Text.Con("Successfully wrote new Serverlog to file", " Command issued by " , user.Name), true, Log.LogType.Info);
                        Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "You have <color=#FFFF00>updated</color> serverlog text.", user);
                    }

                    else if (filesValidationResult == false)
                    {
                        Errors.ErrorFileNotExist(user, commandName, "Serverlog");
                    }

                }

                catch (Exception)
                {
                    // The same message covers a failed write and a failed Reload. In the second
                    // case the file already holds the new text.
                    Errors.ErrorSavingData(user, commandName);
                    return;
                }
            }

            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-Reload allows to re-read and reload currently present configuration files
        [ChatCommand("welbeto-Reload", "Reloads configuration files.")]
        public static void CommandWelbetoReload(User user)
        {
            string commandName = "welbeto-Reload";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                try
                {
                    // Reload is the whole action, and whatever it throws is handled below.
                    ZenteZoPlugin.Reload();
                    Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "<color=#FFFF00>Completed!</color> Configuration has been reloaded from the files.", user);
                }

                catch (Exception ex)
                {
                    string settingsErrorFailedToReload = "There was a problem reloading Configs!";
                    string settingsErrorFailedToReloadMore = "If configs were modified by hand it is likely a typo. Check the full error message below: ";
                    // Errors.Error receives the short and long texts twice over.
                    Errors.Error(user, commandName, settingsErrorFailedToReload, settingsErrorFailedToReloadMore, settingsErrorFailedToReload, settingsErrorFailedToReloadMore);

                    // The raw exception message goes to the caller in red bold under the Info
                    // category, so a typo in a hand-edited config can be traced.
                    Chat.SendPlayer(ex.Message, user, false, DefaultChatTags.Color_Red_Bold, ChatCategory.Info);
                }
            }

            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-SetPermission allows to set/change a permission level(s) for the specified notable command(s)
        [ChatCommand("welbeto-SetPermission", "Change or Set permission of the specified command. Set to Disable to turn off.")]
        public static void CommandWelbetoSetPermission(User user, string commandName, string permissionLevel)
        {
            string cmdName = "welbeto-SetPermission";//This is an attempt to change permissions via a command

            if (Permissions.CanRunCommand(user, cmdName))
            {
                Permissions.CommandAllowed(user, cmdName);

                // Passing CanRunCommand is not enough. CanRunSensitiveCommand is a second gate on
                // the caller, and failing it returns after CommandAllowed was already recorded.
                if (!Permissions.CanRunSensitiveCommand(user))
                {
                    Errors.Error(user, cmdName, "Due to the security implications only admins can run this command.");
                    return;
                }

                // A null from GetCommandByName is the only test of whether the command exists.
                bool commandExists = Permissions.GetCommandByName(commandName) != null;
                // A permission name that maps to NotInFile, the fallback for unknown names, is
                // treated as invalid.
                bool permissionLevelIsNotDefault = Permissions.GetPermissionLevelByName(permissionLevel) != Permissions.PermissionGroup.NotInFile;

                // Both lookups run before any error is shown. When the level and the command are
                // both wrong, only the level error appears, because it is checked first.
                if (!permissionLevelIsNotDefault || !commandExists)
                {
                    if (!permissionLevelIsNotDefault)
                    {
                        string settingsNoSuchPermissionLevelAs = $"No such permission level as {permissionLevel}";
                        string settingsPermissionLevelMustBeOneOfTheFollowing = "Permission level must be one of: Disabled, Admin, Moderator, User";
                        Errors.Error(user, cmdName, settingsNoSuchPermissionLevelAs, settingsNoSuchPermissionLevelAs, settingsPermissionLevelMustBeOneOfTheFollowing);
                        return;
                    }

                    if (!commandExists)
                    {
                        string settingsCommandNotFound = "Command not found!";
                        string settingsMakeSureCommandNameIsValid = "Check if name was typed correctly and if command exists in your configs.";
                        Errors.Error(user, cmdName, settingsCommandNotFound, settingsCommandNotFound, settingsMakeSureCommandNameIsValid);
                        return;
                    }


                }

                else if (commandExists && permissionLevelIsNotDefault && commandName.Contains("welbeto-ZeroOutCredits", StringComparison.OrdinalIgnoreCase))
                {
                    // Taken when commandName contains welbeto-ZeroOutCredits anywhere, ignoring
                    // case, so longer names that include it also match. It runs the same update as
                    // the general branch and adds three warnings before the confirmation.
                    try
                    {
                        Entities.Command cmdToModify = Permissions.GetCommandByName(commandName);
                        Permissions.PermissionGroup newPermissionLevel = Permissions.GetPermissionLevelByName(permissionLevel);
                        // Reads the live list of levels from the store. The matching entry is then
                        // edited in place, the list is wrapped in a new PermissionsStorage and
                        // stored back under the same key, and Reload rereads configuration.
                        var permStorageCurrent = ZenteZoPlugin.CommandPermissions.Get<PermissionsStorage>("CommandsModule").PermissionLevels;
                        // The entry is matched by exact equality with the stored name from
                        // GetCommandByName, not with the typed argument. If no entry matches,
                        // FirstOrDefault yields null and the assignment throws into the catch.
                        permStorageCurrent.FirstOrDefault(f => f.CommandName == cmdToModify.CommandName).PermissionLevel = newPermissionLevel;
                        var newWelbetoStorage = new PermissionsStorage(permStorageCurrent);
                        ZenteZoPlugin.CommandPermissions.Set("CommandsModule", newWelbetoStorage);
                        ZenteZoPlugin.Reload();

                        string settingsSuccessfullyChanged = "Successfully changed command ";
                        string settingsCommandPemissionChanged = " permission level to ";
                        Text.WriteLine(Text.Con(settingsSuccessfullyChanged, cmdToModify.CommandName, settingsCommandPemissionChanged, permissionLevel), true, Log.LogType.Info);

                        // These warnings come before the confirmation line. All four lines pass
                        // false as the third argument, where the general branch passes true.
                        Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "<color=#ff0000>WARNING:</color>" + "This command will remove specified user personal credits!", user, false);
                        Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "<color=#ff0000>WARNING:</color>" + "It seems to be fine to zero out personal credits, but it hasen't been tested to its fullest in the online worlds.", user, false);
                        Chat.SendPlayer("<color=#50C878>[ZenteZo]:</color> " + "<color=#ff0000>WARNING:</color>" + "Please, be careful when using this command", user, false);
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color><color=#ffff00> {cmdToModify.CommandName} </color>permission level has been changed to <color=#ffff00>{permissionLevel}</color>", user, false);
                    }

                    catch (Exception)
                    {
                        // A failure at any step, including a missing list entry or a failed
                        // Reload, gives the generic saving-data error. Steps already taken are not
                        // undone here.
                        Errors.ErrorSavingData(user, cmdName);
                        return;
                    }

                }

                else if (commandExists && permissionLevelIsNotDefault)
                {
                    // The same find, edit, store, reload, log and confirm sequence as above, for
                    // every other command.
                    try
                    {
                        Entities.Command cmdToModify = Permissions.GetCommandByName(commandName);
                        Permissions.PermissionGroup newPermissionLevel = Permissions.GetPermissionLevelByName(permissionLevel);
                        var permStorageCurrent = ZenteZoPlugin.CommandPermissions.Get<PermissionsStorage>("CommandsModule").PermissionLevels;
                        permStorageCurrent.FirstOrDefault(f => f.CommandName == cmdToModify.CommandName).PermissionLevel = newPermissionLevel;
                        var newWelbetoStorage = new PermissionsStorage(permStorageCurrent);
                        ZenteZoPlugin.CommandPermissions.Set("CommandsModule", newWelbetoStorage);
                        ZenteZoPlugin.Reload();

                        string settingsSuccessfullyChanged = "Successfully changed command ";
                        string settingsCommandPemissionChanged = " permission level to ";
                        Text.WriteLine(Text.Con(settingsSuccessfullyChanged, cmdToModify.CommandName, settingsCommandPemissionChanged, permissionLevel), true, Log.LogType.Info);
                        Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color><color=#ffff00> {cmdToModify.CommandName} </color>permission level has been changed to <color=#ffff00>{permissionLevel}</color>", user, true);
                    }

                    catch (Exception)
                    {
                        Errors.ErrorSavingData(user, cmdName);
                        return;
                    }

                }

                else
                {
                    Permissions.CommandRejected(user, cmdName);
                    return;
                }
            }

            else
            {
                Permissions.CommandRejected(user, cmdName);
                return;
            }
        }
        #endregion
    }
}
