using System;
using System.IO;
using Newtonsoft.Json.Linq;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using ZenteZo.Properties;

namespace ZenteZo.Helpers;

/// <summary>
/// Checks of the module text files and of the json config files.
/// </summary>
internal static class ErrorCheckers
{
    /// <summary>
    /// The modules that read their content from a text file under Defaults.txtsDefaultPath.
    /// </summary>
    public enum ValidatablesTxts
    {
        Motd,
        Rules,
        ServerChangelog
    }

    /// <summary>
    /// True when the text file set in the module's loaded settings exists and can be read.
    /// </summary>
    public static bool IsValidFileTxt(ValidatablesTxts which)
    {
        try
        {
            string fileName = which switch
            {
                ValidatablesTxts.Motd => ZenteZoPlugin.motdSettings.FileName,
                ValidatablesTxts.Rules => ZenteZoPlugin.rulesSettings.FileName,
                _ => ZenteZoPlugin.serverChangelogSettings.FileName
            };
            using (File.OpenRead(Defaults.txtsDefaultPath + fileName)) { }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Runs before Reload, so the file name comes from the stored settings. An empty file gets the
    /// default text back; a missing one is created later by Relays.ReloadGeneral.
    /// </summary>
    public static void InitialRequiredTxtsCheck(ValidatablesTxts which)
    {
        try
        {
            string fileName = which switch
            {
                ValidatablesTxts.Motd => ZenteZoPlugin.PluginSettings.Get<MotdStorage>("MotdModule").FileName,
                ValidatablesTxts.Rules => ZenteZoPlugin.PluginSettings.Get<RulesStorage>("RulesModule").FileName,
                _ => ZenteZoPlugin.PluginSettings.Get<ServerChangelogStorage>("ServerChangelogModule").FileName
            };
            string path = Defaults.txtsDefaultPath + fileName;
            if (File.Exists(path) && string.IsNullOrWhiteSpace(File.ReadAllText(path)))
            {
                File.WriteAllText(path, which switch
                {
                    ValidatablesTxts.Motd => Resources.Motd,
                    ValidatablesTxts.Rules => Resources.Rules,
                    _ => Resources.ServerChangelog
                });
                Text.WriteLine(true, ConsoleColor.Yellow, "The " + which + " file " + fileName + " was empty, wrote the default text.", true);
            }
        }
        catch (Exception ex)
        {
            Errors.ErrorConsole("Unable to check the " + which + " text file.", null, ex.Message);
        }
    }

    /// <summary>
    /// Parses the file from disk with the storages' own JSON reader; a missing file counts as valid,
    /// injection builds it.
    /// backupInvalid moves an invalid file aside so a fresh one is built; throwDefault rethrows the
    /// parse error.
    /// </summary>
    public static bool IsValidJson(JsonFile file, bool throwDefault, bool backupInvalid)
    {
        if (!File.Exists(file.FilePath))
            return true;
        try
        {
            JToken.Parse(File.ReadAllText(file.FilePath));
            return true;
        }
        catch (Exception ex)
        {
            Errors.ErrorConsole("Config file " + file.FilePath + " contains errors.", null, ex.Message);
            if (backupInvalid)
            {
                string backup = file.FilePath + "." + DateTime.Now.ToString("yyyyMMddHHmmss") + ".bak";
                File.Move(file.FilePath, backup);
                Text.WriteLine(true, ConsoleColor.Yellow, "Invalid file backed up as " + backup, true);
            }
            if (throwDefault)
                throw;
            return false;
        }
    }
}
