using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ZenteZo.Entities;
using ZenteZo.Helpers.Shortcuts;

namespace ZenteZo.Depository
{
    /// <summary>
    /// Static defaults shared across the toolbox: file names, relative paths, version text and
    /// settings categories.
    /// </summary>
    public class Defaults
    {
        /// <summary>
        /// Default name of a file, dll
        /// as produced by build process.
        /// </summary>
        public static readonly string dllName = "ZenteZo.dll";

        /// <summary>
        /// Default name of Asphalt Service dll file.
        /// </summary>
        public static readonly string asphaltName = "Asphalt - ModKit.dll";

        /// <summary>
        /// Default location where users should put toolbox directory in,
        /// regardless of their root environment, by default you should use this.
        /// </summary>
        public static readonly string defaultToolboxPath = Path.Combine("Mods", "ZenteZo");

        /// <summary>
        /// Default location where users should put toolbox library dll directly into,
        /// regardless of their root environment, by default you should use this.
        /// </summary>
        public static readonly string dllDefaultPath = Path.Combine("Mods", "ZenteZo") + Path.DirectorySeparatorChar + dllName;

        /// <summary>
        /// Current version of WELBETO.
        /// </summary>
        public static readonly Version version = new Version("1.8.12");

        /// <summary>
        /// Cached text form of the version, reused in the console banner and in the greeting text.
        /// </summary>
        public static readonly string versionString = version.ToString();

        /// <summary>
        /// Default location for config files.
        /// </summary>
        public static readonly string configDefaultPath = Path.Combine("Mods", "ZenteZo", "Config") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Default location for config /storage files.
        /// </summary>
        public static readonly string configStorageDefaultPath = Path.Combine("Mods", "ZenteZo", "Storage") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Default location for modules text files.
        /// </summary>
        public static readonly string txtsDefaultPath = Path.Combine("Mods", "ZenteZo", "Texts") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Holds one json file per user homes setting; each file name is its setting name.
        /// </summary>
        public static readonly string jsonDefaultUserHomesPath = Path.Combine("Mods", "ZenteZo", "Storage", "UserHomes") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Every path here is relative and ends with a separator, so a file name can be appended
        /// directly.
        /// </summary>
        public static readonly string ipLogsLocation = Path.Combine("Mods", "ZenteZo", "Logs", "IPsHistory") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Message that the WELBETO prints at the bottom of ESC menu
        /// as a welcoming message for legit eco users !
        /// </summary>
        public static readonly string modHelloText = "<size=24>This server runs" + "<color=#ffff00> ZenteZo Server Plugin</color> " +
                                               "version " + "<color=#00ff00>" + versionString + "</color></size>";

        /// <summary>
        /// Header prepended to server announcements.
        /// </summary>
        public const string AnnouncementHeader = "<size=24><color=#FFFF00>[SERVER ANNOUNCEMENT]: </color></size>";

        /// <summary>
        /// Name of toolbox default home location, when user sets home for just /home
        /// </summary>
        public static readonly string defHomeName = "default";

        /// <summary>
        /// Default timer for the cleanup command.
        /// </summary>
        public const float defaultCleanupCommandTimer = 60000f;

        /// <summary>
        /// Names of the config json files; each one becomes "&lt;name&gt;.json" under the config
        /// path.
        /// </summary>
        public static List<string> configSettingsCategories = new List<string>()
        {
            "Settings",
            "CommandPermissions",
            "TimerMessages",
            "ScheduledMessages",
            "ChatTags",
        };

        /// <summary>
        /// Names of the storage json files, built the same way under the storage path.
        /// </summary>
        public static List<string> storageSettingsCategories = new List<string>()
        {
            "MintingRights",
            "RulesAccepts",
            "TempBans",
        };

        /// <summary>
        /// Handy shortcut to display the Version and NameString of the WELBETO, to console.
        /// </summary>
        public static void DisplayDefaultVersionAndName()
        {
            // The four writes make up one console line; only the last one ends the line.
            Text.Write(true, ConsoleColor.Yellow, "Running", false);
            Text.Write(false, ConsoleColor.DarkGreen, " ZenteZo ", false);
            Text.Write(false, ConsoleColor.Yellow, "version ", false);
            Text.WriteLine(false, ConsoleColor.DarkGreen, versionString, false);

            // Writes the same banner to the log file as well.
            Log.LogMe($"Running ZenteZo version {versionString}");
        }

        /// <summary>
        /// Building Json File object for when it is needed quickly.
        /// Directory and File name MUST be same.
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static JsonFile BuildJsonFileObj(string settingName, string path)
        {
            string name = settingName;
            // The path must already end with a separator, because the name is appended without
            // one. For example, "Mods/ZenteZo/Config/" plus "ChatTags" gives
            // "Mods/ZenteZo/Config/ChatTags.json".
            path = path + name + ".json";

            JsonFile json = new JsonFile(name, path);

            return json;
        }

        /// <summary>
        /// Building default toolbox json file objects.
        /// Via string list and a path name. This method is for building toolbox default Json Files.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public static List<JsonFile> BuildJsonSettingsList(List<string> list, string location)
        {
            // Keeps the order of the input names.
            List<JsonFile> nlist = new List<JsonFile>();
            list.ForEach(n =>
            {
                nlist.Add(Defaults.BuildJsonFileObj(n, location));
            });
            return nlist;
        }

        /// <summary>
        /// Builds a list of Json Files, for any given Directory.
        /// returns a List of Json Files, for default toolbox use, this currently
        /// build user home settings from Storage directory.
        /// Any further use for this type of approach just build own method in similar fashion
        /// Directory and File name MUST be same for each file.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="directory"></param>
        /// <returns></returns>
        public static List<JsonFile> BuildJsonFilesList(string name, string directory)
        {
            // Returns null instead of an empty list when the directory is missing, so callers must
            // check for null.
            if (!Directory.Exists(directory))
            {
                Text.WriteLine(ConsoleColor.Yellow, $"No {name} directory, skipping user homes config checks.", true, Log.LogType.Info);
                return null;
            }
            else
            {
                // Only the top directory is searched; subfolders are not scanned.
                List<string> fileNamesFull = Directory.GetFiles(directory, "*.json").ToList();
                if (fileNamesFull.Count > 0)
                {
                    List<string> fileNamesStripped = new List<string>();

                    foreach (string file in fileNamesFull)
                    {
                        // The extension is stripped here because BuildJsonFileObj appends ".json"
                        // again.
                        string nameNoExt = Path.GetFileNameWithoutExtension(file);
                        fileNamesStripped.Add(nameNoExt);
                    }

                    List<JsonFile> list = new List<JsonFile>();

                    fileNamesStripped.ForEach(n =>
                    {
                        // The directory is joined with no separator added, so it must end with one
                        // for the paths to be valid.
                        list.Add(Defaults.BuildJsonFileObj(n, directory));
                    });
                    return list;
                }
                else
                {
                    Text.WriteLine(ConsoleColor.Yellow, $"{name}  directory present, but no user homes files to check. Skipping config checks.", true, Log.LogType.Info);
                    // An existing but empty directory also returns null, the same result as a
                    // missing one.
                    return null;
                }
            }
        }

        /// <summary>
        /// Lists all possible ban types within toolbox.
        /// </summary>
        public enum BanType
        {
            /// <summary>
            /// The order of the members sets their numeric values, so do not reorder them if these
            /// values are stored.
            /// </summary>
            Ban,
            Mute,
            WoodChopping,
            Mining,
            Claiming,
            None
        }
    }
}
