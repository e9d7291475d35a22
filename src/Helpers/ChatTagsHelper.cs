/*
 * Manages chat tags in ZenteZoPlugin.chatTagsSettings: regular tags that follow game titles, and
 * three built-in staff tags. InitializeTags makes sure both lists exist. SetChatTags then fills
 * them from specialChatTags and the title list. ValidateChatTags and the two color checks correct
 * bad entries. TagIsRestricted screens every name before SetChatTags or AddChatTag creates a
 * regular tag. SetChatTags, ValidateChatTags, AddChatTag and TryRemoveChatTag save with
 * Files.SaveChatTagSettings and then trigger a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Asphalt.Service;
using Eco.Gameplay.LegislationSystem.Titles;
using Eco.Gameplay.Players;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;

#nullable enable
namespace ZenteZo.Helpers;

/// <summary>
/// Keeps chat tags tied to player titles, plus the three built-in staff tags, in
/// ZenteZoPlugin.chatTagsSettings and its saved file.
/// </summary>
internal class ChatTagsHelper
{
    /// <summary>
    /// Built-in staff tags with their default colors. SetChatTags adds missing ones to storage, and
    /// ValidateChatTags deletes any stored special tag whose Title is not one of these three.
    /// CheckSpecialTagsColors falls back to the same hex values.
    /// </summary>
    public static List<ChatTagSpecial> specialChatTags =
        [
            new ChatTagSpecial
            {
                Title = "Admin",
                Color = "#FFA500",
                ShowTagInChat = true,
                ShowTagInTooltip = true,
                CustomName = string.Empty
            },
            new ChatTagSpecial
            {
                Title = "Moderator",
                Color = "#006400",
                ShowTagInChat = true,
                ShowTagInTooltip = true,
                CustomName = string.Empty
            },
            new ChatTagSpecial
            {
                Title = "ServerOwner",
                Color = "#D4AF37",
                ShowTagInChat = true,
                ShowTagInTooltip = true,
                CustomName = string.Empty
            }
        ];

    public static List<string?> specialTagsStrings = [ "Moderator", "Admin", "ServerOwner", "Server Owner" ];
    
    /// <summary>
    /// Names here are blocked only on a whole, case-insensitive match: "Mod" or "ADM" is refused,
    /// but "Modder" passes this list.
    /// </summary>
    public static List<string?> chatTagsRestricted =
        [
            "administrator",
            "admin",
            "adm",
            "Moderator",
            "Mod",
            "Server Owner",
            "ServerOwner",
            "Owner"
        ];
    
    /// <summary>
    /// Names here are blocked when they appear anywhere in a name, ignoring case, so "Head Admin"
    /// and "Forum Moderator" are refused.
    /// </summary>
    public static List<string?> chatTagsRestrictedContain =
        [
            "administrator",
            "admin",
            "serverowner",
            "moderator",
            "server owner"
        ];

    /// <summary>
    /// Returns every regular tag whose attached title lists the user among its appointees. When
    /// there is none it returns null, not an empty list, because the Where runs only after Any with
    /// the same test succeeds.
    /// </summary>
    public static List<ChatTag>? GetUserChatTags(User? user)
    {
        if (ZenteZoPlugin.chatTagsSettings.ChatTags.Any(x => x.AttachedTitle != null && x.AttachedTitle.Appointees.Contains(user)))
        {
            return ZenteZoPlugin.chatTagsSettings.ChatTags.Where(x =>
                x.AttachedTitle != null && x.AttachedTitle.Appointees.Contains(user)).ToList();
        }

        return null;
    }

    /// <summary>
    /// True when the name equals an entry of chatTagsRestricted or contains an entry of
    /// chatTagsRestrictedContain, both ignoring case. For example, "Admiral" is allowed: it does
    /// not equal "adm" and does not contain "admin".
    /// </summary>
    public static bool TagIsRestricted(string? name)
    {
        bool isSameName = chatTagsRestricted.Any(t => t.Equals(name, StringComparison.OrdinalIgnoreCase));
        bool containsBlacklistedTitle = chatTagsRestrictedContain.Any(r => name!.Contains(r, StringComparison.OrdinalIgnoreCase));
        
        if (isSameName || containsBlacklistedTitle)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Replaces a null or empty ChatTags or SpecialTags list with a new empty one and leaves a
    /// filled list as is. SetChatTags skips adding to a null list, so this must run first.
    /// </summary>
    public static void InitializeTags()
    {
        ChatTagsStorage storage = ZenteZoPlugin.chatTagsSettings;
        
        bool chatTagsListIsInvalid = storage.ChatTags == null || storage.ChatTags.Count < 1;
        bool specialTagsListIsInvalid = storage.SpecialTags == null || storage.SpecialTags.Count < 1;

        if (chatTagsListIsInvalid || specialTagsListIsInvalid)
        {
            if (chatTagsListIsInvalid)
            {
                storage.ChatTags = [];
            }

            if (specialTagsListIsInvalid)
            {
                storage.SpecialTags = [];
            }
        }
    }

    /// <summary>
    /// Adds any missing built-in staff tags, then a tag for each title that is not blocked. Titles
    /// are compared ignoring case, so nothing is added twice. The file is then saved and reloaded.
    /// </summary>
    public static void SetChatTags()
    {
        ChatTagsStorage storage = ZenteZoPlugin.chatTagsSettings;
        
        foreach (ChatTagSpecial specialTag in specialChatTags)
        {
            // Built-in tags are matched on an exact, case-sensitive Title. The object added is the
            // specialChatTags entry itself, so later changes to it in storage also show in that
            // static list.
            if (storage.SpecialTags != null && !storage.SpecialTags.Any(st => st.Title!.Equals(specialTag.Title)))
            {
                storage.SpecialTags!.Add(specialTag);
            }
        }

        // With no titles loaded, only the built-in tags are checked, but the file is still saved
        // and reloaded.
        if (ZenteZoPlugin.titlesList is { Count: > 0 })
        {
            foreach (Title title in ZenteZoPlugin.titlesList)
            {
                if (!TagIsRestricted(title.Name))
                {
                    ChatTag newTag = new()
                    {
                        Title = title.Name
                    };

                    if (storage.ChatTags != null && !storage.ChatTags.Any(t => t.Title!.Equals(newTag.Title, StringComparison.OrdinalIgnoreCase)))
                    {
                        storage.ChatTags.Add(newTag);
                    }
                }
                else
                {
                    Display.Errors.ErrorConsoleTagIsRestricted(title.Name);
                }
            }
        }

        Files.SaveChatTagSettings(storage);
        Relays.ChatTagsReload();
    }

    /// <summary>
    /// Deletes the first regular tag whose Title equals the title's name, ignoring case, then
    /// saves, reloads and returns true. If no tag matches, it logs a console error and returns
    /// false without saving.
    /// </summary>
    public static bool TryRemoveChatTag(Title title)
    {
        // Uses the storage held by ZenteZoPlugin.ChatTags under "ChatTagsModule", not
        // ZenteZoPlugin.chatTagsSettings.
        ChatTagsStorage storage = ZenteZoPlugin.ChatTags.Get<ChatTagsStorage>("ChatTagsModule");

        if (storage.ChatTags!.Any(x => x.Title!.Equals(title.Name, StringComparison.OrdinalIgnoreCase)))
        {
            ChatTag currentChatTag = storage.ChatTags.First(x => x.Title!.Equals(title.Name, StringComparison.OrdinalIgnoreCase));
            storage.ChatTags.Remove(currentChatTag);
            Files.SaveChatTagSettings(storage);
            Relays.ChatTagsReload();
            return true;
        }
        
        Display.Errors.ErrorConsole(Text.Con("Unable to remove chat tag from title ", title.Name, " chat tag does not exist."));
        return false;
    }

    /// <summary>
    /// Adds a regular tag for the title unless the name is blocked, which is reported. If a tag
    /// with that name already exists, ignoring case, nothing is added, saved or reloaded.
    /// </summary>
    public static void AddChatTag(Title title)
    {
        if (TagIsRestricted(title.Name))
        {
            Display.Errors.ErrorConsoleTagIsRestricted(title.Name);
            return;
        }
        
        ChatTagsStorage storage = ZenteZoPlugin.ChatTags.Get<ChatTagsStorage>("ChatTagsModule");
        
        if (!storage.ChatTags!.Any(x => x.Title!.Equals(title.Name, StringComparison.OrdinalIgnoreCase)))
        {
            ChatTag newChatTag = new()
            {
                Title = title.Name
            };
            
            storage.ChatTags.Add(newChatTag);
            Files.SaveChatTagSettings(storage);
            Relays.ChatTagsReload();
        }
    }

    /// <summary>
    /// Cleans the stored tags in three passes. It always saves the file and reloads
    /// ZenteZoPlugin.ChatTags through IReloadable, even when nothing changed.
    /// </summary>
    public static void ValidateChatTags()
    {
        ChatTagsStorage storage = ZenteZoPlugin.chatTagsSettings;
        
        bool invalidRegularTags = storage is
        {
            ChatTags.Count: > 0

        } && storage.ChatTags.Any(x => x.AttachedTitle == null);
        
        // A special tag is invalid when its Title matches none of the three specialChatTags
        // entries, ignoring case: "admin" is kept, "Helper" is deleted.
        bool invalidSpecialTags = storage is
        {
            SpecialTags.Count: > 0

        } && storage.SpecialTags.Any(x => specialChatTags.All(y => !y.Title!.Equals(x.Title, StringComparison.OrdinalIgnoreCase)));
        
        // A custom name of one or two characters is invalid. An empty name means no custom name
        // and is allowed, so "Al" is reset while "Ace" is kept.
        bool tagsWithInvalidCustomNames = storage is
        {
            SpecialTags: not null

        } && storage.SpecialTags.Any(x =>
            x.CustomName!.Length < 3 && x.CustomName != string.Empty
        );

        if (invalidRegularTags && storage != null)
        {
            // ToList copies the matches first, because removing from storage.ChatTags while
            // enumerating it would throw.
            foreach (var chatTag in storage.ChatTags!.Where(y => y.AttachedTitle == null).ToList())
            {
                if (chatTag.Title != null)
                {
                    Text.WriteLine(true, Text.Con("Tag ", chatTag.Title, ". was deleted. Associated title no longer exists."), true);
                }
                    
                storage.ChatTags.Remove(chatTag);
            }
        }

        if (invalidSpecialTags)
        {
            foreach (var chatTag in storage.SpecialTags!.Where(x => specialChatTags.All(y => !y.Title!.Equals(x.Title, StringComparison.OrdinalIgnoreCase))).ToList())
            {
                if (chatTag.Title != null)
                {
                    Text.WriteLine(true, Text.Con("Tag ", chatTag.Title, ". was deleted. Invalid special tag."), true);
                }
                    
                storage.SpecialTags.Remove(chatTag);
            }
        }
        
        if (tagsWithInvalidCustomNames)
        {
            // Each short name is reported with its old value and then cleared. The tag itself
            // stays, keeping its title and color.
            foreach (var chatTag in storage.SpecialTags!.Where(x => x.CustomName!.Length < 3 && x.CustomName != string.Empty).ToList())
            {
                string? wrongValue = chatTag.CustomName;
                
                Display.Errors.ErrorConsoleTagCustomNameShort(chatTag, wrongValue);
                
                chatTag.CustomName = string.Empty;
            }
        }
        
        Files.SaveChatTagSettings(storage);
        ((IReloadable)ZenteZoPlugin.ChatTags).Reload();
    }

    /// <summary>
    /// True when more than one regular tag has a Title containing tagName, ignoring case. For
    /// "Mayor", the tags "Mayor" and "Deputy Mayor" give a count of 2.
    /// </summary>
    public static bool IsMultipleTag(string tagName)
    {
        if (ZenteZoPlugin.chatTagsSettings.ChatTags
                .FindAll(c => c.Title.Contains(tagName, StringComparison.OrdinalIgnoreCase)).ToHashSet().Count > 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A null from General.ReturnHtmlColor marks the color as unusable; such a tag is reset to
    /// white and its old value is reported. Only the in-memory settings change here.
    /// </summary>
    public static void CheckRegularTagsColors()
    {
        if (ZenteZoPlugin.chatTagsSettings.ChatTags is { Count: > 0 })
        {
            foreach (var chatTag in ZenteZoPlugin.chatTagsSettings.ChatTags)
            {
                var wrongColor = chatTag.Color;
                
                if (General.ReturnHtmlColor(chatTag.Color) == null)
                {
                    chatTag.Color = "#FFFFFF";
                    
                    Display.Errors.ErrorConsoleWrongColorValue(chatTag.Title, wrongColor);
                }
            }
        }
    }

    /// <summary>
    /// Checks the three built-in tags, found by Title ignoring case, and resets any unusable color
    /// to its specialChatTags default. Each lookup is dereferenced with !, so all three are
    /// expected to be in SpecialTags.
    /// </summary>
    public static void CheckSpecialTagsColors()
    {
        ChatTagsStorage storage = ZenteZoPlugin.chatTagsSettings;

        if (storage.SpecialTags is { Count: > 0 })
        {
            string? modColor = General.ReturnHtmlColor(storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("moderator", StringComparison.OrdinalIgnoreCase))!.Color);
            string? adminColor = General.ReturnHtmlColor(storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("admin", StringComparison.OrdinalIgnoreCase))!.Color);
            string? serverOwnerColor = General.ReturnHtmlColor(storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("serverowner", StringComparison.OrdinalIgnoreCase))!.Color);
            
            
            if (modColor == null)
            {
                var wrongColor = storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("moderator", StringComparison.OrdinalIgnoreCase))!.Color;
                
                storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("moderator", StringComparison.OrdinalIgnoreCase))!.Color = "#006400";
                
                Display.Errors.ErrorConsoleWrongColorValue("Moderator", wrongColor);
            }
            
            if (adminColor == null)
            {
                var wrongColor = storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("admin", StringComparison.OrdinalIgnoreCase))!.Color;

                storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("admin", StringComparison.OrdinalIgnoreCase))!.Color = "#FFA500";
                
                Display.Errors.ErrorConsoleWrongColorValue("Admin", wrongColor);
            }
            
            if (serverOwnerColor == null)
            {
                var wrongColor = storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("serverowner", StringComparison.OrdinalIgnoreCase))!.Color;

                storage.SpecialTags.FirstOrDefault(x => x.Title!.Equals("serverowner", StringComparison.OrdinalIgnoreCase))!.Color = "#D4AF37";
                
                Display.Errors.ErrorConsoleWrongColorValue("Server Owner", wrongColor);
            }
        }
    }

    /// <summary>
    /// Returns the first regular tag whose Title contains the text, ignoring case, so "may" can
    /// return "Mayor". Returns null when no tag matches.
    /// </summary>
    public static ChatTag? GetMatchChatTag(string? tag)
    {
        var matchTag = ZenteZoPlugin.chatTagsSettings.ChatTags.Find(c => c.Title.Contains(tag, StringComparison.OrdinalIgnoreCase));
        
        return matchTag ?? null;
    }
    
    public static ChatTagSpecial? GetMatchChatTagSpecial(string? tag)
    {
        // Whitespace is stripped first, so "Server Owner" becomes "ServerOwner" and finds that
        // built-in tag. The match is then a case-insensitive substring test, so "mod" finds
        // "Moderator".
        var tagNameRdy = Regex.Replace( tag, @"\s+", String.Empty );

        var matchTag = ZenteZoPlugin.chatTagsSettings.SpecialTags!.Find(c =>
            c.Title!.Contains(tagNameRdy, StringComparison.OrdinalIgnoreCase));
        
        return matchTag ?? null;
    }
}
