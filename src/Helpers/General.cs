/*
 * Static helpers that the plugin's modules share. They write each module's storage object into one
 * of the plugin's key-value stores, read a module's storage back by enum value, merge title and
 * chat-tag lists without duplicates, and turn user-typed color text into a hex code. Each Set
 * method stores its object under a fixed string key. If that write throws, the exception is
 * swallowed and Errors.ErrorSavingData reports the failure to the issuing user along with the
 * command text. GetModuleSettings reads with the same keys, so a key renamed in a setter must also
 * be renamed there.
 */
using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using System;
using Eco.Gameplay.LegislationSystem.Titles;
using System.Collections.Generic;
using ZenteZo.Depository;
using ZenteZo.Helpers.Display;
using System.Linq;
using System.Text.RegularExpressions;
using ZenteZo.Entities;

namespace ZenteZo.Helpers
{
    class General
    {
        /// <summary>
        /// Enumerates Module Storage types within the app
        /// </summary>
        public enum ModuleTypes
        {
            /// <summary>
            /// Each value's name is identical to the string key that GetModuleSettings uses to read
            /// that module, so renaming a value means checking the matching key string as well.
            /// </summary>
            GeneralSettings,
            MotdModule,
            RulesModule,
            ServerChangelogModule,
            IpLoggerModule,
            CommandsModule,
            ChatTagsModule,
            TimerMessagesModule,
            ScheduledMessagesModule,
            RulesAcceptsModule,
            TempBansModule,
            MintingRightsModule,
            MarriagesModule
        };

        /// <summary>
        /// Named color to hex code, 16 entries. Keys are lowercase because both color methods strip
        /// whitespace and lowercase the input before looking it up here.
        /// </summary>
        public static Dictionary<string, string> htmlColors = new Dictionary<string, string> {
            { "black", "#000000" },
            { "green", "#008000" },
            { "silver", "#C0C0C0" },
            { "lime", "#00FF00" },
            { "gray", "#808080" },
            { "olive", "#808000" },
            { "white", "#FFFFFF" },
            { "yellow", "#FFFF00" },
            { "maroon", "#800000" },
            { "navy", "#000080" },
            { "red", "#FF0000" },
            { "blue", "#0000FF" },
            { "purple", "#800080" },
            { "teal", "#008080" },
            { "fuchsia", "#FF00FF" },
            { "aqua", "#00FFFF" },
        };

        /// <summary>
        /// Checks if the app is running on a Mono environment
        /// </summary>
        /// <returns></returns>
        public static bool IsRunningOnMono()
        {
            // Type.GetType returns null when no type of that name can be found, and the Mono
            // runtime defines a Mono.Runtime class, so a non-null result means the code runs on
            // Mono.
            return Type.GetType("Mono.Runtime") != null;
        }

        /// <summary>
        /// Sets all variables of the Motd Module at once
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="user"></param>
        /// <param name="cmd"></param>
        public static void SetMotdSettings(MotdStorage storage, User user, string cmd)
        {
            try
            {
                // The whole MotdStorage object replaces whatever was stored under "MotdModule", so
                // callers must pass a complete object and not just the changed fields.
                ZenteZoPlugin.PluginSettings.Set("MotdModule", storage);

            }
            catch (Exception)
            {

                Errors.ErrorSavingData(user, cmd);
            }
        }

        /// <summary>
        /// Sets all variables of the Rules Module at once
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="user"></param>
        /// <param name="cmd"></param>
        public static void SetRulesSettings(RulesStorage storage, User user, string cmd)
        {
            try
            {
                ZenteZoPlugin.PluginSettings.Set("RulesModule", storage);

            }
            catch (Exception)
            {

                Errors.ErrorSavingData(user, cmd);
            }
        }

        public static void SetTempBansSettings(TempBansStorage storage, User user, string cmd)
        {
            try
            {
                // The write happens under tempBansLocker, so it cannot interleave with other code
                // that locks the same object around the temp-ban store.
                lock (ZenteZoPlugin.tempBansLocker)
                {
                    ZenteZoPlugin.TempBans.Set("TempBansModule", storage);
                }

            }
            catch (Exception)
            {

                Errors.ErrorSavingData(user, cmd);
            }
        }

        public static void SetMintingRightsSettings(MintingRightsStorage storage, User user, string cmd)
        {
            try
            {
                // Minting rights live in a separate store, not in PluginSettings, and
                // GetModuleSettings reads them back from that same store.
                ZenteZoPlugin.MintingRights.Set("MintingRightsModule", storage);

            }
            catch (Exception)
            {

                Errors.ErrorSavingData(user, cmd);
            }
        }

        /// <summary>
        /// Sets all variables of the General Settings at once
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="user"></param>
        /// <param name="cmd"></param>
        public static void SetGeneralSettings(GeneralSettingsStorage storage, User user, string cmd)
        {
            try
            {
                ZenteZoPlugin.PluginSettings.Set("GeneralSettings", storage);

            }
            catch (Exception)
            {

                Errors.ErrorSavingData(user, cmd);
            }
        }

        /// <summary>
        /// Sets all variables of the Home and Teleport at once
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="user"></param>
        /// <param name="cmd"></param>
        public static void SetHomeTeleportSettings(UserHomesStorage storage, User user, string cmd)
        {
            try
            {
                // "HomeTeleportModule" has no ModuleTypes value, so GetModuleSettings cannot
                // return this object. It must be read from PluginSettings directly.
                ZenteZoPlugin.PluginSettings.Set("HomeTeleportModule", storage);

            }
            catch (Exception)
            {

                Errors.ErrorSavingData(user, cmd);
            }
        }

        public static void SetChatTagsSetttings(ChatTagsStorage storage, User user, string cmd)
        {
            try
            {
                // Chat tags are written to the dedicated ChatTags store under "ChatTagsModule",
                // which is the store and key GetModuleSettings reads.
                ZenteZoPlugin.ChatTags.Set("ChatTagsModule", storage);

            }
            catch (Exception)
            {

                Errors.ErrorSavingData(user, cmd);
            }
        }
        public static void SetMarriagesSetttings(MarriagesStorage storage, User user, string cmd)
        {
            try
            {
                // Marriages are written to their own store, and the key matches the
                // MarriagesModule enum value.
                ZenteZoPlugin.Marriages.Set("MarriagesModule", storage);

            }
            catch (Exception)
            {

                Errors.ErrorSavingData(user, cmd);
            }
        }

        /// <summary>
        /// Returns eco titles
        /// </summary>
        /// <returns></returns>
        public static List<Title> GetServerTitles()
        {
            // An empty list when there are no titles, so the title patches can add the first one.
            return TitleManager.Obj.Titles?.Count > 0
                ? TitleManager.Obj.Titles.Select(t => t.Value).ToList()
                : new List<Title>();

        }


        /// <summary>
        /// Mutates destinationList in place and returns that same instance. Equality follows
        /// Title's own Equals and GetHashCode. The set is built once before the loop, so repeats
        /// inside sourceList are all added. For example, destination [A] with source [B, B, A]
        /// becomes [A, B, B].
        /// </summary>
        public static List<Title> AddToListUnique(List<Title> sourceList, List<Title> destinationList)
        {
            // Snapshot of the destination taken before any adds, which lets the loop add to
            // destinationList while the Where query is still running over sourceList.
            var existingValues = new HashSet<Title>(destinationList.ToHashSet());
            foreach (var item in sourceList.Where(x => !existingValues.Contains(x)))
            {
                destinationList.Add(item);
            }
            return destinationList;
        }
        /// <summary>
        /// Works like the Title overload, but two tags count as the same when their Title
        /// properties are equal, not when the objects are equal.
        /// </summary>
        public static List<ChatTag> AddToListUnique(List<ChatTag> sourceList, List<ChatTag> destinationList)
        {
            var existingValues = new HashSet<ChatTag>(destinationList.ToHashSet());
            // Scans the whole snapshot for every source item. A source tag is skipped if any
            // existing tag has the same Title, even if its other fields differ.
            foreach (var item in sourceList.Where(x => !existingValues.Any(y => y.Title == x.Title)))
            {
                destinationList.Add(item);
            }
            return destinationList;
        }
        /// <summary>
        /// Returns a based html color from <see cref="string"/> that represents a valid html color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static string ReturnHtmlColor(string color)
        {
            // All whitespace is removed and the text is lowercased, so " Navy " becomes "navy" and
            // maps to "#000080". A null color makes Regex.Replace throw ArgumentNullException.
            string result = Regex.Replace(color, @"\s+", String.Empty).ToLower();
            bool isFoundInHtmlColorList = IsValidHtmlColor(result);
            // Accepts a '#' followed by exactly 3 or 6 hex digits. "#ABC" becomes "#abc" and
            // passes, while "#abcd" and "abc123" fail.
            bool isValidHtmlColor = Regex.IsMatch(result, "^#(?:[0-9a-fA-F]{3}){1,2}$");
            // A named color takes precedence and returns its hex value from the table.
            if (isFoundInHtmlColorList)
                return htmlColors.TryGetValue(result, out string value) ? value : null;
            // Otherwise the normalized hex string is returned as typed, and anything else yields
            // null.
            if (!IsValidHtmlColor(result) && isValidHtmlColor)
                return result;
            else
                return null;

        }
        /// <summary>
        /// Returns true if a given <see cref="string"/> color is a valid color from <see cref="htmlColors"/>
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static bool IsValidHtmlColor(string color)
        {
            // Normalizes again so callers can pass raw user text. After this step only an exact
            // key match, ignoring case, counts as valid.
            string result = Regex.Replace(color, @"\s+", String.Empty).ToLower();
            if (htmlColors.Any(c => c.Key.Equals(result, StringComparison.OrdinalIgnoreCase)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns current moduleType settings
        /// </summary>
        /// <param name="moduleType"></param>
        /// <returns></returns>
        public static object GetModuleSettings(ModuleTypes moduleType)
        {
            // Checks each enum value in turn and returns the stored object typed as object.
            // Callers must cast it to the matching storage class, such as ChatTagsStorage for
            // ChatTagsModule.
            if (moduleType == ModuleTypes.ChatTagsModule)
                return ZenteZoPlugin.ChatTags.Get<ChatTagsStorage>("ChatTagsModule");
            if (moduleType == ModuleTypes.CommandsModule)
                return ZenteZoPlugin.CommandPermissions.Get<PermissionsStorage>("CommandsModule");
            // General settings, IP logger, MOTD, rules and changelog share PluginSettings, while
            // the other modules each have their own store.
            if (moduleType == ModuleTypes.GeneralSettings)
                return ZenteZoPlugin.PluginSettings.Get<GeneralSettingsStorage>("GeneralSettings");
            if (moduleType == ModuleTypes.IpLoggerModule)
                return ZenteZoPlugin.PluginSettings.Get<IpLoggerStorage>("IpLoggerModule");
            if (moduleType == ModuleTypes.MintingRightsModule)
                return ZenteZoPlugin.MintingRights.Get<MintingRightsStorage>("MintingRightsModule");
            if (moduleType == ModuleTypes.MotdModule)
                return ZenteZoPlugin.PluginSettings.Get<MotdStorage>("MotdModule");
            if (moduleType == ModuleTypes.RulesModule)
                return ZenteZoPlugin.PluginSettings.Get<RulesStorage>("RulesModule");
            if (moduleType == ModuleTypes.RulesAcceptsModule)
                return ZenteZoPlugin.RulesAccepts.Get<RulesAcceptsStorage>("RulesAcceptsModule");
            if (moduleType == ModuleTypes.ScheduledMessagesModule)
                return ZenteZoPlugin.ScheduledMessages.Get<ScheduledMessagesStorage>("ScheduledMessagesModule");
            if (moduleType == ModuleTypes.ServerChangelogModule)
                return ZenteZoPlugin.PluginSettings.Get<ServerChangelogStorage>("ServerChangelogModule");
            if (moduleType == ModuleTypes.TempBansModule)
                return ZenteZoPlugin.TempBans.Get<TempBansStorage>("TempBansModule");
            if (moduleType == ModuleTypes.TimerMessagesModule)
                return ZenteZoPlugin.TimerMessages.Get<TimerMessageStorage>("TimerMessagesModule");
            if (moduleType == ModuleTypes.MarriagesModule)
                return ZenteZoPlugin.Marriages.Get<MarriagesStorage>("MarriagesModule");

            // Reached only for a value outside the thirteen handled cases, such as an integer cast
            // to ModuleTypes.
            return null;
        }
    }
}
