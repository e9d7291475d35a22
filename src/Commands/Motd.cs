/*
 * Chat command handlers for the message of the day: switching it on and off, choosing how it is
 * shown, changing its title and text, and displaying it. Settings live in a MotdStorage object
 * stored under the "MotdModule" key. Each settings change reads it with Get, edits one field,
 * writes it back with Set and calls ZenteZoPlugin.Reload. The message text itself sits in a file
 * at Defaults.txtsDefaultPath plus the configured FileName, checked with Checkers.IsValidFileTxt
 * before it is read or overwritten. Apart from enable and disable, each command first requires the
 * loaded ZenteZoPlugin.motdSettings.isEnabled to be true.
 */
using System;
using System.IO;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Components;
using Eco.Gameplay.Objects;
using Eco.Shared.Math;
using Eco.World;
using Eco.World.Blocks;
using Eco.Gameplay.Items;
using Eco.Gameplay.Housing;
using Eco.Gameplay.Property;
using Eco.Shared.Items;
using Eco.Shared.Utils;
using Defaults = ZenteZo.Depository.Defaults;
using Errors = ZenteZo.Helpers.Display.Errors;
using Helpful = ZenteZo.Helpers.Shortcuts.Text;
using Helpful2 = ZenteZo.Helpers.Shortcuts.Chat;
using Checkers = ZenteZo.Helpers.ErrorCheckers;

namespace ZenteZo.Commands
{
    /// <summary>
    /// Static commands only. The single field is the label passed to ErrorModuleDisabled.
    /// </summary>
    class Motd : IChatCommandHandler
    {
        //module name
        static readonly string moduleName = "MOTD";

        /// <summary>
        /// Unlike the module-gated commands below, this one and its disable counterpart run whether
        /// or not the module is on.
        /// </summary>
        [ChatCommand("welbeto-MotdEnable", "Enable Message of the Day.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoEnableMotd(User user)
        {
            string cmd = "welbeto-MotdEnable";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                try
                {
                    //Get current enable status from plugin, before enabling
                    var motdSettings = ZenteZoPlugin.PluginSettings.Get<Depository.MotdStorage>("MotdModule");
                    // Reads the stored settings and not ZenteZoPlugin.motdSettings, so the check
                    // reflects what Set will overwrite.
                    if (motdSettings.isEnabled == false)
                    {
                        // Only isEnabled is changed; the title, file name and display flags are
                        // written back with the values read by Get.
                        motdSettings.isEnabled = true;
                        ZenteZoPlugin.PluginSettings.Set<Depository.MotdStorage>("MotdModule", motdSettings); //update config
                        //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        //send message telling of module status
                        Helpful.WriteLine(Helpful.Con("Successfully enabled MOTD Module", " Command issued by ", user.Name), true);
                        // The confirmation goes through SendPlayer with the plugin tag added by
                        // hand, where the IpLogger commands use SendPlayerConf.
                        Helpful2.SendPlayer(string.Concat("<color=#50C878>[ZenteZo]:</color> ", "You have <color=#FFFF00>enabled</color> MOTD Module."), user, true);
                    }
                    else if (motdSettings.isEnabled == true)
                    {
                        string errorMessage = "MOTD Module is already enabled";
                        // Enabling an already enabled module is reported as an error, and no Set
                        // or Reload happens.
                        Errors.Error(user, cmd, errorMessage);
                    }
                }
                catch (Exception)
                {
                    // Any throw from Get, Set, Reload or the messages is reported as a saving
                    // error, even if Set had already stored the change.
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
        /// Counterpart of the enable command. It also reads the stored settings, not the loaded
        /// copy, before changing isEnabled.
        /// </summary>
        [ChatCommand("welbeto-MotdDisable", "Disable Message of the Day.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoDisableMotd(User user)
        {
            string cmd = "welbeto-MotdDisable";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                try
                {
                    //Get current enable status from plugin, before disabling
                    var motdSettings = ZenteZoPlugin.PluginSettings.Get<Depository.MotdStorage>("MotdModule");
                    // Example: stored true becomes false, is stored, reloaded and confirmed.
                    // Stored false only reports "already disabled".
                    if (motdSettings.isEnabled == true)
                    {
                        motdSettings.isEnabled = false;
                        ZenteZoPlugin.PluginSettings.Set<Depository.MotdStorage>("MotdModule", motdSettings); //update config
                        //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        //send message telling of module status
                        Helpful.WriteLine(Helpful.Con("Successfully disabled MOTD Module", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayer(string.Concat("<color=#50C878>[ZenteZo]:</color> ", "You have <color=#FFFF00>disabled</color> MOTD Module."), user, true);
                    }
                    else if (motdSettings.isEnabled == false)
                    {
                        string errorMessage = "MOTD Module is already disabled";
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
        /// Sets showAsPopUp to the requested value. The four branches cover every pair of stored
        /// value and request, and a request equal to the stored value is reported as an error with
        /// nothing written.
        /// </summary>
        [ChatCommand("welbeto-MotdShowPopUp", "Change config: Show MOTD as PopUp window, accepts True or False.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoMotdShowAsPopUp(User user, bool enable)
        {
            string cmd = "welbeto-MotdShowPopUp";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                // The gate reads the loaded ZenteZoPlugin.motdSettings, while the edit below reads
                // PluginSettings. The module must be on before any display option can change.
                if (ZenteZoPlugin.motdSettings.isEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, cmd, moduleName);
                    return;
                }
                try
                {
                    //Get current PopUp status from plugin, before changing
                    var motdSettings = ZenteZoPlugin.PluginSettings.Get<Depository.MotdStorage>("MotdModule");
                    // Example: stored false with enable true takes this branch and stores true.
                    // Stored true with enable true falls to the next branch and only reports an
                    // error.
                    if (motdSettings.showAsPopUp == false && enable != false)
                    {
                        motdSettings.showAsPopUp = true;
                        ZenteZoPlugin.PluginSettings.Set<Depository.MotdStorage>("MotdModule", motdSettings); //update config
                                                                                                                 //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        //send message telling of PopUp status
                        Helpful.WriteLine(Helpful.Con("Successfully enabled PopUp MOTD", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayer(string.Concat("<color=#50C878>[ZenteZo]:</color> ", "You have <color=#FFFF00>enabled</color> MOTD PopUp."), user, true);
                    }
                    else if (motdSettings.showAsPopUp == true && enable != false)
                    {
                        string errorMessage = "MOTD PopUp is already enabled";
                        Errors.Error(user, cmd, errorMessage);
                    }
                    else if (motdSettings.showAsPopUp == true && enable == false)
                    {
                        // Stored true with enable false: the flag is cleared, stored and reloaded,
                        // mirroring the enable branch above.
                        motdSettings.showAsPopUp = false;
                        ZenteZoPlugin.PluginSettings.Set<Depository.MotdStorage>("MotdModule", motdSettings); //update config
                                                                                                                 //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        //send message telling of PopUp status
                        Helpful.WriteLine(Helpful.Con("Successfully disabled PopUp MOTD", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayer(string.Concat("<color=#50C878>[ZenteZo]:</color> ", "You have <color=#FFFF00>disabled</color> MOTD PopUp."), user, true);
                    }
                    else if (motdSettings.showAsPopUp == false && enable == false)
                    {
                        // Stored false with enable false: nothing to change, so only an error is
                        // sent.
                        string errorMessage = "MOTD PopUp is already disabled";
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
        /// Same four-way pattern as the pop-up command, applied to showInChat. The two flags are
        /// set separately here, so both or neither may be on.
        /// </summary>
        [ChatCommand("welbeto-MotdShowInChat", "Change config: Show MOTD in chat, accepts True or False.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoMotdShowInChat(User user, bool enable)
        {
            string cmd = "welbeto-MotdShowInChat";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (ZenteZoPlugin.motdSettings.isEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, cmd, moduleName);
                    return;
                }
                try
                {
                    //Get current show in chat status from plugin, before changing
                    var motdSettings = ZenteZoPlugin.PluginSettings.Get<Depository.MotdStorage>("MotdModule");
                    // Example: stored false with enable true stores true. Stored true with enable
                    // false takes the third branch and stores false.
                    if (motdSettings.showInChat == false && enable != false)
                    {
                        motdSettings.showInChat = true;
                        ZenteZoPlugin.PluginSettings.Set<Depository.MotdStorage>("MotdModule", motdSettings); //update config
                                                                                                                 //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        //send message telling of show in chat status
                        Helpful.WriteLine(Helpful.Con("Successfully enabled show MOTD in chat", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayer(string.Concat("<color=#50C878>[ZenteZo]:</color> ", "You have <color=#FFFF00>enabled</color> show MOTD in chat option."), user, true);
                    }
                    else if (motdSettings.showInChat == true && enable != false)
                    {
                        string errorMessage = "MOTD Show in Chat is already enabled";
                        Errors.Error(user, cmd, errorMessage);
                    }
                    else if (motdSettings.showInChat == true && enable == false)
                    {
                        motdSettings.showInChat = false;
                        ZenteZoPlugin.PluginSettings.Set<Depository.MotdStorage>("MotdModule", motdSettings); //update config
                                                                                                                 //load from disk, before announcements
                        ZenteZoPlugin.Reload();
                        //send message telling of show in chat status
                        Helpful.WriteLine(Helpful.Con("Successfully disabled Show in Chat MOTD", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayer(string.Concat("<color=#50C878>[ZenteZo]:</color> ", "You have <color=#FFFF00>disabled</color> show MOTD in chat option."), user, true);
                    }
                    else if (motdSettings.showInChat == false && enable == false)
                    {
                        // The last pairing, with both the stored value and the request false,
                        // writes nothing.
                        string errorMessage = "MOTD Show in Chat is already disabled.";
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
        /// Changes the message text file, not a setting, so no Set call is made. The chat argument
        /// is written as given, including any color tags.
        /// </summary>
        [ChatCommand("welbeto-MotdSetMsg", "Set MOTD message. Accepts colors and formatting.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoSetMessage(User user, string message)
        {
            string cmd = "welbeto-MotdSetMsg";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (ZenteZoPlugin.motdSettings.isEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, cmd, moduleName);
                    return;
                }
                try
                {
                    //Before updating message, check if it exist
                    bool correctMotdFile = Checkers.IsValidFileTxt(Checkers.ValidatablesTxts.Motd);
                    // The path is built by plain string concatenation of Defaults.txtsDefaultPath
                    // and FileName, so the prefix must end with a separator. File.WriteAllText
                    // replaces the file's whole contents.
                    if (correctMotdFile == true)
                    {
                        //Overwrite the message.txt file
                        File.WriteAllText(Defaults.txtsDefaultPath + ZenteZoPlugin.motdSettings.FileName, message); //append raw message
                        // Reload runs only after the write returns. If the write throws, the catch
                        // reports a saving error instead.
                        ZenteZoPlugin.Reload(); //Update message
                        //send message telling of update status
                        Helpful.WriteLine(Helpful.Con("Successfully wrote new MOTD to file", " Command issued by ", user.Name), true);
                        Helpful2.SendPlayer(string.Concat("<color=#50C878>[ZenteZo]:</color> ", "You have <color=#FFFF00>updated</color> MOTD text."), user, true);
                    }
                    else if (correctMotdFile == false)
                    {
                        // When the check fails, nothing is written or created, and the caller gets
                        // a file-not-exist error naming MOTD.
                        Errors.ErrorFileNotExist(user, cmd, "MOTD");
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
        /// Stores whatever title is given, with no check against the current one, so repeating the
        /// same title still writes and reloads.
        /// </summary>
        [ChatCommand("welbeto-MotdSetTitle", "Sets title and header of the MOTD.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoMotdSetTitle(User user, string motdTitle)
        {
            string cmd = "welbeto-MotdSetTitle";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (ZenteZoPlugin.motdSettings.isEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, cmd, moduleName);
                    return;
                }
                try
                {
                    // Only WindowTitle is edited; the other MotdStorage fields go back to Set
                    // unchanged.
                    var motdSettings = ZenteZoPlugin.PluginSettings.Get<Depository.MotdStorage>("MotdModule");
                    motdSettings.WindowTitle = motdTitle;
                    ZenteZoPlugin.PluginSettings.Set<Depository.MotdStorage>("MotdModule", motdSettings); //update config
                                                                                                             //load from disk, before announcements
                    ZenteZoPlugin.Reload();
                    //send message telling of title change
                    Helpful.WriteLine(Helpful.Con("Successfully set MOTD title", " Command issued by ", user.Name), true);
                    Helpful2.SendPlayer(string.Concat("<color=#50C878>[ZenteZo]:</color> ", "You have <color=#FFFF00>changed</color> MOTD Title."), user, true);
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
        /// Reads the file on every call rather than from a kept copy, so the panel shows what is on
        /// disk at that moment.
        /// </summary>
        [ChatCommand("welbeto-MotdShow", "Displays current MOTD.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoMotdShowCurrent(User user)
        {
            string cmd = "welbeto-MotdShow";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (ZenteZoPlugin.motdSettings.isEnabled == false)
                {
                    Errors.ErrorModuleDisabled(user, cmd, moduleName);
                    return;
                }
                try
                {
                    bool correctMotdFile = Checkers.IsValidFileTxt(Checkers.ValidatablesTxts.Motd);
                    if (correctMotdFile == true)
                    {
                        string currentmessage = File.ReadAllText(Defaults.txtsDefaultPath + ZenteZoPlugin.motdSettings.FileName);
                        // Opens the panel for the caller only, titled with the loaded WindowTitle.
                        // The showAsPopUp and showInChat flags are not consulted here.
                        user.Player.OpenInfoPanel(ZenteZoPlugin.motdSettings.WindowTitle, currentmessage);
                    }
                    else if (correctMotdFile == false)
                    {
                        Errors.ErrorFileNotExist(user, cmd, "MOTD");
                    }
                }
                catch (Exception ex)
                {
                    // A read failure sends two errors to the caller: this general one first, then
                    // the exception's own message.
                    string errorMessage = "There was an error reading data from MOTD file.";
                    Errors.Error(user, cmd, errorMessage);
                    Errors.Error(user, cmd, ex.Message, null, ex.Message);
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
            return;
        }
    }
}
