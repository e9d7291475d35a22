/*
 * Loads the plugin's configuration into static fields on ZenteZoPlugin, makes sure its data
 * folders exist, starts the feature enabler on its own thread and prints status messages after
 * enabling. ReloadGeneral is the main path. It reloads the settings and permission files, copies
 * module values into ZenteZoPlugin fields, and ensures the MOTD, rules and changelog text files
 * exist, writing embedded defaults where missing, before reading their text. Failures in core
 * settings are logged and rethrown so the caller stops; optional pieces are logged and skipped.
 * The OnPostEnable checks read fields that ReloadGeneral assigns, so they report meaningful values
 * only after it has run.
 */
using Eco.Gameplay.Players;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using ZenteZo.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenteZo.Helpers
{
    //Relays class - mostly used for static threads
    internal class Relays
    {
        /// <summary>
        /// Set once the moderators lists are built in ReloadGeneral; nothing in this class resets
        /// it to false, so it stays set across later reloads.
        /// </summary>
        private static bool configListsSucc = false; //Flag for current config lists built successfully

        //Static thread for running our features enabler to run async
        public static void Threads()
        {
            // The thread runs FeaturesEnabler.MainEnabler, and its name makes it identifiable in
            // debuggers and thread dumps; the method returns right after starting it without
            // waiting for it to finish.
            System.Threading.Thread backgroundThread = new System.Threading.Thread(FeaturesEnabler.MainEnabler)
            {
                Name = "FeaturesEnabler"
            };
            try
            {
                // Start can throw, for example when the system cannot create another thread; the
                // failure is reported with the thread name rather than propagated to the caller.
                backgroundThread.Start();
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleStartingThread("FeaturesEnabler", ex, true);
            }
        }

        public static void CreateCheckFolderStructure() //Checking if local folders for storing data exist, creating them if not
        {
            // The outer test skips all work when both folders already exist; otherwise each folder
            // is checked and created on its own.
            if (!Directory.Exists(Defaults.configDefaultPath) || !Directory.Exists(Defaults.txtsDefaultPath))
            {
                if (!Directory.Exists(Defaults.configDefaultPath))
                {
                    try
                    {
                        // CreateDirectory also creates any missing parent directories; a failure
                        // here is only logged, so the txts folder below is still attempted.
                        Directory.CreateDirectory(Defaults.configDefaultPath);
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorConsoleCreateDirectory(Defaults.configDefaultPath, ex);
                    }
                }
                if (!Directory.Exists(Defaults.txtsDefaultPath))
                {
                    try
                    {
                        // Created independently of the config folder, so one failing path does not
                        // block the other.
                        Directory.CreateDirectory(Defaults.txtsDefaultPath);
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorConsoleCreateDirectory(Defaults.txtsDefaultPath, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Status reporters meant to run after the plugin is enabled; they only print messages and
        /// change no state.
        /// </summary>
        public class OnPostEnable
        {
            public static void IsLinux() //Reports the Linux environment detection
            {
                // Only the console message differs between the two branches; nothing else depends
                // on the result here.
                if (General.IsRunningOnMono())
                {
                    Text.WriteLine("OK - Mono detected, Linux environment present", true, Log.LogType.Info);
                }
                else
                {
                    Text.WriteLine("OK - Mono not detected, not a Linux environment", true, Log.LogType.Info);
                }
            }

            public static void ServerOwnerSetStatus() //Checks if the server owner is disabled and properly identified
            {
                // The owner setting is read straight from PluginSettings rather than from the
                // cached generalSettings field.
                string serverOwnerID = ZenteZoPlugin.PluginSettings.Get<GeneralSettingsStorage>("GeneralSettings").ServerOwnerSteamID;
                // The word "disabled" anywhere in the ID, in any letter case, turns the feature
                // off; a null ID skips this test and falls through to the owner lookup result
                // below.
                if (serverOwnerID != null && serverOwnerID.Contains("disabled", StringComparison.OrdinalIgnoreCase))
                {
                    Text.WriteLine(true, ConsoleColor.Green, "Server owner functionality disabled in settings.", true);
                }
                else if (ZenteZoPlugin.serverOwner == null)
                {
                    Text.WriteLine(true, ConsoleColor.Red, "Unable to find Server Owner Steam ID declared in settings!", true);
                }
            }

            public static void MintingRightsStatus() //Checks if the minting rights are disabled and properly identified
            {
                // Prints only when the requirement is off; when minting rights are required,
                // nothing is reported.
                if (!ZenteZoPlugin.mintingRightsRequired)
                {
                    Text.WriteLine(true, ConsoleColor.Green, "Minting rights requirement functionality disabled in settings.", true);
                }                
            }

            public static void SetServerTags()
            {
                // Applies the chat tags that ChatTagsReload loaded and validated.
                ChatTagsHelper.SetChatTags();
            }
        }

        /// <summary>
        /// Runs the reload steps in a fixed order, since later steps read fields set by earlier
        /// ones: generalSettings must exist before its values are copied, the settings objects for
        /// MOTD, rules and changelog must exist before their file names are used, and
        /// commandsWithLevelsList must be built before command descriptions are attached to it. A
        /// step that rethrows ends the reload, leaving fields from earlier steps already updated
        /// and later ones still holding their previous values.
        /// </summary>
        public static void ReloadGeneral()
        {
            //Reloading config files into memory, and trying to fix if broke
            //Displaying warning instead of simple exception

            try
            {
                // Every later Get from PluginSettings reads from this reloaded data, so a failure
                // here is fatal and rethrown after printing guidance.
                ZenteZoPlugin.PluginSettings.Reload(); //Reloading PluginSettings.json

            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error reloading your PluginSettings file.", true, Log.LogType.Error);
                Text.WriteLine("Please check if the file contains only valid names for options!", true, Log.LogType.Error);
                Text.WriteLine("Valid options for Identifier are SteamID and/or SlgId, no special characters like / # . etc", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }
            try
            {
                // Caches the GeneralSettings section so the individual flags below and the owner
                // lookup can read it without calling Get again.
                ZenteZoPlugin.generalSettings = ZenteZoPlugin.PluginSettings.Get<GeneralSettingsStorage>("GeneralSettings");
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error reloading your PluginSettings file.", true, Log.LogType.Error);
                Text.WriteLine("Please check if the file contains only valid names for options!", true, Log.LogType.Error);
                Text.WriteLine("Valid options for Identifier are SteamID and/or SlgId, no special characters like / # . etc", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            try //Seting variables containing settings from PluginSettings file
            {
                // If generalSettings came back null, this block throws and the reload stops here.
                ZenteZoPlugin.fadeModName = ZenteZoPlugin.generalSettings.FadeModName;
                ZenteZoPlugin.logChat = ZenteZoPlugin.generalSettings.LogChat;
                ZenteZoPlugin.mintingRightsRequired = ZenteZoPlugin.generalSettings.RequireMintingRights;
                ZenteZoPlugin.marriagesEnabled = ZenteZoPlugin.generalSettings.AllowMarriages;
            }
            catch (Exception ex)
            {
                Errors.ErrorConsole("There was an error assigning Genreral Settings.", null, ex.Message);
                throw;
            }

            try
            {
                // A null ServerOwnerSteamID throws here; the catch below reports it as the owner
                // not being found and the reload continues.
                if (!ZenteZoPlugin.generalSettings.ServerOwnerSteamID.Contains("disabled", StringComparison.OrdinalIgnoreCase))
                {
                    // When the lookup finds no user, serverOwner can end up null, which
                    // ServerOwnerSetStatus later reports in red.
                    ZenteZoPlugin.serverOwner = UserManager.FindUserBySteamId(ZenteZoPlugin.generalSettings.ServerOwnerSteamID);
                }
            }
            catch (Exception ex)
            {
                // Owner lookup failures are not rethrown, so a wrong ID does not stop the rest of
                // the reload.
                Errors.ErrorConsole("Specified server owner not found among players on this server.", "Check if you specified the ID properly", ex.Message);
            }

            try
            {
                // The permissions file is reloaded separately from PluginSettings; invalid
                // permission level names are the expected cause of failure, as the message
                // explains.
                ZenteZoPlugin.CommandPermissions.Reload(); //Reloading CommandsPermissions.json
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error reloading your CommandPermissions file.", true, Log.LogType.Error);
                Text.WriteLine("Please check if the file contains only valid names for options!", true, Log.LogType.Error);
                Text.WriteLine("Valid options for Permission Levels are: Disabled, User, Admin and Moderator.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            try //Pulling the commands with the permission level from the CommandsModule in the CommandsPermissions.json
            {
                // This list is later passed to SetCommandDescriptionTag, so it must be loaded
                // before that step.
                ZenteZoPlugin.commandsWithLevelsList = ZenteZoPlugin.CommandPermissions.Get<PermissionsStorage>("CommandsModule").PermissionLevels;
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error loading permissions from the CommandsModule.", true, Log.LogType.Error);
                Text.WriteLine("Please check if the the appropriate settings file is accessible", true, Log.LogType.Error);
                Text.WriteLine("You can also delete all configs, these are always regenerated at start.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            try //Setting the titles variable to the Titles List obtained from the DB
            {
                // Title loading is optional; on failure titlesList keeps its previous value and
                // the reload continues.
                ZenteZoPlugin.titlesList = General.GetServerTitles();
            }
            catch (Exception ex)
            {
                Errors.ErrorConsole("Unable to get server titles.", null, ex.Message);
            }


            try //Chat Tags creation and appending
            {
                // ChatTagsReload rethrows when its file fails to reload; that exception is caught
                // here and replaced by a generic message, so chat tag problems never stop this
                // reload.
                ChatTagsReload();
            }
            catch (Exception)
            {
                Errors.ErrorConsole("There was an error when reloading ChatTags.");
            }

            try //Moderators list creation and conversion into simple list of steam IDs
            {
                // The ModeratorsModule section lives in PluginSettings, not in a separate file, so
                // no extra Reload is needed.
                ZenteZoPlugin.moderatorsList = ZenteZoPlugin.PluginSettings.Get<ModeratorsStorage>("ModeratorsModule").Moderators;
                // A flat list of identifier strings, so moderator checks can compare strings
                // instead of walking the storage objects.
                ZenteZoPlugin.moderatorsListString = ZenteZoPlugin.moderatorsList.ConvertAll(x => x.Identifier.ToString()); //Converting into simple string list for our IsModerator() function
                // Reached only when both moderator lists were built, because a failure above
                // rethrows before this line.
                configListsSucc = true;
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error during building moderators list", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            if (configListsSucc == true)
            {
                try //Command descriptions assigning from the CommandDescriptions class
                {
                    // Attaches descriptions from CommandDescriptions.descriptionsForCommands to
                    // the command entries just loaded; a failure is rethrown.
                    CommandDescriptions.SetCommandDescriptionTag(ZenteZoPlugin.commandsWithLevelsList, CommandDescriptions.descriptionsForCommands);
                }
                catch (Exception ex)
                {
                    Text.WriteLine(ConsoleColor.Red, "There was an error during appending command descriptions", true, Log.LogType.Error);
                    Console.WriteLine("");
                    Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                    throw;
                }
            }

            try //Homes data
            {
                // ToList takes a snapshot of the current users, and each user's home storage is
                // reloaded from disk one by one; users who join later are not covered by this
                // pass.
                UserManager.Users.ToList().ForEach(u => ZenteZoPlugin.UserHomes.GetStorage(u).Reload());
                ZenteZoPlugin.userHomesSettings = ZenteZoPlugin.PluginSettings.Get<UserHomesStorage>("HomeTeleportModule");
                // TimerEnabled is read through a second Get of the same section instead of from
                // userHomesSettings.
                ZenteZoPlugin.timerHomesEnabled = ZenteZoPlugin.PluginSettings.Get<UserHomesStorage>("HomeTeleportModule").TimerEnabled;
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error during load of your users' Home locations", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                throw;
            }

            try
            {
                // The MOTD settings must load, since the MOTD file handling below reads FileName
                // from them.
                ZenteZoPlugin.motdSettings = ZenteZoPlugin.PluginSettings.Get<MotdStorage>("MotdModule");
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error loading MOTD settings from the MotdModule.", true, Log.LogType.Error);
                Text.WriteLine("Please check if the the appropriate settings file is accessible", true, Log.LogType.Error);
                Text.WriteLine("You can also delete all configs, these are always regenerated at start.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            try
            {
                // Both IP logger flags come from the same module section, fetched twice.
                ZenteZoPlugin.ipLoggingEnabled = ZenteZoPlugin.PluginSettings.Get<IpLoggerStorage>("IpLoggerModule").ModuleEnabled;
                ZenteZoPlugin.createCSVFile = ZenteZoPlugin.PluginSettings.Get<IpLoggerStorage>("IpLoggerModule").MakeCSVFile;
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error loading IpLoggerModule status from Settings.json.", true, Log.LogType.Error);
                Text.WriteLine("Please check if the the appropriate settings file is accessible", true, Log.LogType.Error);
                Text.WriteLine("You can also delete all configs, these are always regenerated at start.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            try
            {
                // The scheduled messages file is reloaded first so both the enabled flag and the
                // message list come from the fresh data.
                ZenteZoPlugin.ScheduledMessages.Reload(); //Reloading Messages.json
                ZenteZoPlugin.scheduledMsgsEnabled = ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule").ModuleEnabled;
                ZenteZoPlugin.scheduledMessagesList = ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule").ScheduledMessages;
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error during building Scheduled messages list", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            try
            {
                // The "as" cast gives null instead of throwing when the returned object is not a
                // MintingRightsStorage, so only exceptions thrown by GetModuleSettings itself
                // reach the catch.
                ZenteZoPlugin.mintingRightsSettings = General.GetModuleSettings(General.ModuleTypes.MintingRightsModule) as MintingRightsStorage;
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "Unable to load minting rights settings.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            try
            {
                // The marriages data file is reloaded before its module settings are fetched; the
                // settings use the same "as" cast as the minting rights step.
                ZenteZoPlugin.Marriages.Reload();
                ZenteZoPlugin.marriagesSettings = General.GetModuleSettings(General.ModuleTypes.MarriagesModule) as MarriagesStorage;
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "Unable to load marriages settings.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            //Checking if the names of Motd and Rule files are correct, such files exist and are readable
            //Creating default if required or erroring
            if (!File.Exists(Path.Combine(Depository.Defaults.txtsDefaultPath, ZenteZoPlugin.motdSettings.FileName)))
            {
                // A missing MOTD file is not an error: an embedded default is written under the
                // configured name and then read like any other file.
                Text.WriteLine(true, ConsoleColor.Yellow, "Unable to find declared MOTD file, will create generic one.", true);
                try
                {
                    // The default text comes from the embedded Resources; a write failure is
                    // logged without stopping, and the validity check below then decides what
                    // happens.
                    File.WriteAllText(Path.Combine(Depository.Defaults.txtsDefaultPath, ZenteZoPlugin.motdSettings.FileName), Properties.Resources.Motd);
                }
                catch (Exception ex)
                {
                    Errors.ErrorConsoleSavingData(ZenteZoPlugin.motdSettings.FileName, ex, false);
                }
            }
            // IsValidFileTxt decides whether the MOTD file is read or the fallback message is used
            // instead.
            if (ErrorCheckers.IsValidFileTxt(ErrorCheckers.ValidatablesTxts.Motd)) //Creating Motd from file set in Settings.json
            {
                try
                {
                    // Reads the whole file into memory as the MOTD text.
                    ZenteZoPlugin.motdMessage = File.ReadAllText(Depository.Defaults.txtsDefaultPath + ZenteZoPlugin.motdSettings.FileName);
                }
                catch (Exception ex)
                {
                    Text.WriteLine(ConsoleColor.Red, "There was an error loading MOTD text from defined text file.", true, Log.LogType.Error);
                    Text.WriteLine(ConsoleColor.Yellow, "Will set the default message text.", true, Log.LogType.Error);
                    // A read failure still leaves motdMessage set, to a notice naming the file, so
                    // later MOTD displays always have some text.
                    ZenteZoPlugin.motdMessage = "Could not read your MOTD file " + ZenteZoPlugin.motdSettings.FileName + ", please check the file is correct and readable!";
                    Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                }
            }
            else
            {
                // The file either failed validation or could not be created; the message names the
                // configured file so the admin can fix it.
                Text.WriteLine(ConsoleColor.Red, "There was an error loading your Motd file: " + ZenteZoPlugin.motdSettings.FileName, true, Log.LogType.Error);
                if (!File.Exists(Depository.Defaults.txtsDefaultPath + ZenteZoPlugin.motdSettings.FileName))
                {
                    Text.WriteLine(ConsoleColor.Red, "File does not exist!", true, Log.LogType.Error);
                }
                Text.WriteLine(ConsoleColor.Yellow, "Setting the default MOTD Message text", true, Log.LogType.Info);
                // Same fallback notice as the read-failure path above.
                ZenteZoPlugin.motdMessage = "Could not read your MOTD file " + ZenteZoPlugin.motdSettings.FileName + ", please check the file is correct and readable!";
            }

            //Rules

            try
            {
                // The rules settings must load, since the file handling below reads FileName from
                // them.
                ZenteZoPlugin.rulesSettings = ZenteZoPlugin.PluginSettings.Get<RulesStorage>("RulesModule");
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error loading Rules settings from the Rules Module.", true, Log.LogType.Error);
                Text.WriteLine(ConsoleColor.Yellow, "Please check if the the appropriate settings file is accessible", true, Log.LogType.Error);
                Text.WriteLine("You can also delete all configs, these are always regenerated at start.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine(ConsoleColor.Yellow, "Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            try
            {
                // Acceptance records have their own file, reloaded before the RulesAcceptsModule
                // section is read.
                ZenteZoPlugin.RulesAccepts.Reload();
                ZenteZoPlugin.acceptedRules = ZenteZoPlugin.RulesAccepts.Get<RulesAcceptsStorage>("RulesAcceptsModule");
            }
            catch (Exception ex)
            {
                // Not rethrown, so missing acceptance data leaves acceptedRules unchanged and the
                // reload continues.
                Errors.ErrorConsole("There was an error loading acceptanes of rules data.", null, ex.Message);
            }

            // Same pattern as the MOTD: a missing rules file is replaced by the embedded
            // Resources.Rules text.
            if (!File.Exists(Path.Combine(Depository.Defaults.txtsDefaultPath, ZenteZoPlugin.rulesSettings.FileName)))
            {
                Text.WriteLine(true, ConsoleColor.Yellow, "Unable to find declared Rules file, will create generic one.", true);
                try
                {
                    File.WriteAllText(Path.Combine(Depository.Defaults.txtsDefaultPath, ZenteZoPlugin.rulesSettings.FileName), Resources.Rules);
                }
                catch (Exception ex)
                {
                    Errors.ErrorConsoleSavingData(ZenteZoPlugin.rulesSettings.FileName, ex, false);
                }
            }
            // Rules content is read only when the file passes the validity check.
            if (ErrorCheckers.IsValidFileTxt(ErrorCheckers.ValidatablesTxts.Rules)) //Creating Rules from file set in Settings json
            {
                try
                {
                    // The whole file becomes the rules text shown to players.
                    ZenteZoPlugin.rulesContent = File.ReadAllText(Depository.Defaults.txtsDefaultPath + ZenteZoPlugin.rulesSettings.FileName);
                }
                catch (Exception ex)
                {
                    Text.WriteLine(ConsoleColor.Red, "There was an error loading Rules text from defined text file.", true, Log.LogType.Error);
                    Text.WriteLine(ConsoleColor.Yellow, "Will set the default rules text.", true, Log.LogType.Error);
                    // Like the MOTD, a read failure stores a notice naming the file instead of the
                    // rules.
                    ZenteZoPlugin.rulesContent = "Could not read your Rules file " + ZenteZoPlugin.rulesSettings.FileName + ", please check the file is correct and readable!";
                    Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                }
            }
            else
            {
                // Unlike the MOTD path, no fallback text is assigned here, so rulesContent keeps
                // whatever it held before this call.
                Text.WriteLine(ConsoleColor.Red, "There was an error loading your Rules file: " + ZenteZoPlugin.rulesSettings.FileName, true, Log.LogType.Error);
                if (!File.Exists(Depository.Defaults.txtsDefaultPath + ZenteZoPlugin.rulesSettings.FileName))
                {
                    Text.WriteLine(ConsoleColor.Red, "File does not exist!", true, Log.LogType.Error);
                }
            }

            //Changelogs
            try
            {
                // The changelog settings must load because the file handling below reads FileName
                // from them; a failure is rethrown.
                ZenteZoPlugin.serverChangelogSettings = ZenteZoPlugin.PluginSettings.Get<ServerChangelogStorage>("ServerChangelogModule");
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error loading Changelog settings from the Changelog Module.", true, Log.LogType.Error);
                Text.WriteLine(ConsoleColor.Yellow, "Please check if the the appropriate settings file is accessible", true, Log.LogType.Error);
                Text.WriteLine("You can also delete all configs, these are always regenerated at start.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine(ConsoleColor.Yellow, "Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            // A missing changelog file is created from the embedded Resources.ServerChangelog
            // text.
            if (!File.Exists(Path.Combine(Depository.Defaults.txtsDefaultPath, ZenteZoPlugin.serverChangelogSettings.FileName)))
            {
                Text.WriteLine(true, ConsoleColor.Yellow, "Unable to find declared ServerChangelog file, will create generic one.", true);
                try
                {
                    File.WriteAllText(Path.Combine(Depository.Defaults.txtsDefaultPath, ZenteZoPlugin.serverChangelogSettings.FileName), Resources.ServerChangelog);
                }
                catch (Exception ex)
                {
                    Errors.ErrorConsoleSavingData(ZenteZoPlugin.serverChangelogSettings.FileName, ex, false);
                }
            }
            // Changelog text is read only when the file passes the validity check.
            if (ErrorCheckers.IsValidFileTxt(ErrorCheckers.ValidatablesTxts.ServerChangelog)) //Creating ServerChangelog from file set in Settings json
            {
                try
                {
                    // The whole file becomes the changelog content.
                    ZenteZoPlugin.serverChangelogContent = File.ReadAllText(Depository.Defaults.txtsDefaultPath + ZenteZoPlugin.serverChangelogSettings.FileName);
                }
                catch (Exception ex)
                {
                    // No fallback text is set on a read failure, so serverChangelogContent keeps
                    // its previous value.
                    Text.WriteLine(ConsoleColor.Red, "There was an error loading Server Changelog text from defined text file.", true, Log.LogType.Error);
                    Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                }
            }
            else
            {
                // As with rules, only messages are printed here and the stored changelog content
                // is left as it was.
                Text.WriteLine(ConsoleColor.Red, "There was an error loading your changelog file: " + ZenteZoPlugin.serverChangelogSettings.FileName, true, Log.LogType.Error);
                if (!File.Exists(Depository.Defaults.txtsDefaultPath + ZenteZoPlugin.serverChangelogSettings.FileName))
                {
                    Text.WriteLine(ConsoleColor.Red, "File does not exist!", true, Log.LogType.Error);
                }
            }
        }

        /// <summary>
        /// Reloads only the timer messages file and refreshes the cached list and enabled flag; any
        /// failure is logged and rethrown.
        /// </summary>
        public static void TimerMsgReload()
        {
            try
            {
                // The file must reload before the module section is read, or the Get calls below
                // would return the old data.
                ZenteZoPlugin.TimerMessages.Reload(); //Reloading TimerMessages.json
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error reloading your Messages file.", true, Log.LogType.Error);
                Text.WriteLine("Please check if the file contains only valid names for options!", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }
            try
            {
                // The list and the flag each come from a separate Get of the same
                // TimerMessagesModule section.
                ZenteZoPlugin.timerMessagesList = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule").TimerMsgsList;
                ZenteZoPlugin.timerMsgsEnabled = ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule").ModuleEnabled;
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error during building timer messages list", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }
        }

        /// <summary>
        /// Reloads the temporary bans file and caches its TempBansModule section on ZenteZoPlugin.
        /// </summary>
        public static void TempBansReload()
        {
            try
            {
                // Reload comes first so the Get below returns the current file contents.
                ZenteZoPlugin.TempBans.Reload();
                ZenteZoPlugin.tempBans = ZenteZoPlugin.TempBans.Get<TempBansStorage>("TempBansModule");
            }
            catch (Exception ex)
            {
                Errors.ErrorConsole("There was an error reloading your TempBans file.", null, ex.Message);
                // Rethrown after logging, so callers learn the cached bans were not refreshed.
                throw;
            }
        }

        /// <summary>
        /// Reloads the chat tags file, caches its settings, then prepares and validates the tags.
        /// Only a failed file reload is rethrown; the later steps log their errors and go on.
        /// </summary>
        public static void ChatTagsReload()
        {
            try
            {
                // The only fatal step in this method; when called from ReloadGeneral, that caller
                // catches the rethrown exception itself.
                ZenteZoPlugin.ChatTags.Reload(); //Reloading ChatTags.json
            }
            catch (Exception ex)
            {
                Text.WriteLine(ConsoleColor.Red, "There was an error loading ChatTags config file.", true, Log.LogType.Error);
                Text.WriteLine("Please check if the the appropriate settings file is accessible", true, Log.LogType.Error);
                Text.WriteLine("You can also delete all configs, these are always regenerated at start.", true, Log.LogType.Error);
                Console.WriteLine("");
                Text.WriteLine("Error Message: " + ex.Message, true, Log.LogType.Error);
                Console.WriteLine("");
                throw;
            }

            //ChatTags - initializing, validating
            try
            {
                // On failure chatTagsSettings keeps its previous value, and the tag steps below
                // still run.
                ZenteZoPlugin.chatTagsSettings = ZenteZoPlugin.ChatTags.Get<ChatTagsStorage>("ChatTagsModule");
            }
            catch (Exception ex)
            {
                Errors.ErrorConsoleChatTagsSet(ex);
            }

            try
            {
                // Tags are initialized before validation, since validation checks the tags that
                // initialization sets up.
                ChatTagsHelper.InitializeTags();
                ChatTagsHelper.ValidateChatTags();
            }
            catch (Exception ex)
            {
                Errors.ErrorConsole("Unable to validate ChatTags.", null, ex.Message);
            }
            try
            {
                // Color checks have their own try, so a validation failure above does not skip
                // them; a failure in the regular tag check does skip the special tag check.
                ChatTagsHelper.CheckRegularTagsColors();
                ChatTagsHelper.CheckSpecialTagsColors();
            }
            catch (Exception ex)
            {
                Errors.ErrorConsole("There was an error checking special tag colors.", null, ex.Message);
            }
        }
    }
}
