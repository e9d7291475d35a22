using System;
using ZenteZo.Depository;
using ZenteZo.Helpers.Display;

namespace ZenteZo.Helpers;

/// <summary>
/// Saves one storage object with no user to report to; failures go to the console and log.
/// </summary>
internal static class Files
{
    public static void SaveRulesSettings(RulesStorage storage)
    {
        Save(() => ZenteZoPlugin.PluginSettings.Set("RulesModule", storage), "Settings.json");
    }

    public static void SaveHomeTeleportSettings(UserHomesStorage storage)
    {
        Save(() => ZenteZoPlugin.PluginSettings.Set("HomeTeleportModule", storage), "Settings.json");
    }

    public static void SaveGeneralSettings(GeneralSettingsStorage storage)
    {
        Save(() => ZenteZoPlugin.PluginSettings.Set("GeneralSettings", storage), "Settings.json");
    }

    public static void SaveChatTagSettings(ChatTagsStorage storage)
    {
        Save(() => ZenteZoPlugin.ChatTags.Set("ChatTagsModule", storage), "ChatTags.json");
    }

    /// <summary>
    /// With no storage given, the in-memory ZenteZoPlugin.commandsWithLevelsList is saved.
    /// </summary>
    public static void SaveCommandPermissions(PermissionsStorage storage = null)
    {
        Save(() => ZenteZoPlugin.CommandPermissions.Set("CommandsModule", storage ?? new PermissionsStorage(ZenteZoPlugin.commandsWithLevelsList)), "CommandPermissions.json");
    }

    private static void Save(Action save, string file)
    {
        try
        {
            save();
        }
        catch (Exception ex)
        {
            Errors.ErrorConsoleSavingData(file, ex);
        }
    }
}
