/*
 * Builds the rich-text strings shown to players: the sorted command help table, the help list
 * grouped by tag, a user's chat tags, and the list of usable colors. FormatChatTags uses
 * GetSpecialChatTag to get a role-based tag from ZenteZoPlugin.chatTagsSettings and ChatTagsHelper
 * to get the user's own tags. It then renders them either for chat or for a tooltip. Output uses
 * the color, size, b and u markup tags.
 */
using Eco.Gameplay.Players;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers.Shortcuts;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZenteZo.Helpers.Display
{
    internal class General
    {
        public static string DisplayHelp()
        {
            // Sorted by CommandName so the table lists commands alphabetically; a header row and a
            // blank line come before the first command.
            List<Command> newList = ZenteZoPlugin.commandsWithLevelsList.OrderBy(o => o.CommandName).ToList();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Text.TextDisplayColumn("<u><b>Command Name</b></u>", 1, "<u><b>Status</b></u>", 1, "<u><b>Description</b></u>"));
            sb.AppendLine("");
            foreach (Command command in newList)
            {
                sb.AppendLine(Text.TextDisplayCommandColumn(command, 1, 1));
            }
            return sb.ToString();
        }
        public static string DisplayHelpTags()
        {
            StringBuilder sb = new StringBuilder();
            // Categories appear in this fixed order, which is not alphabetical: Scheduled Messages
            // comes last, after Timer Messages.
            sb.AppendLine(Text.FormatCommandsTags("Chat", CommandDescriptions.Tag.Chat));
            sb.AppendLine(Text.FormatCommandsTags("Connections / IP Logging", CommandDescriptions.Tag.Connections));
            sb.AppendLine(Text.FormatCommandsTags("Finances", CommandDescriptions.Tag.Finances));
            sb.AppendLine(Text.FormatCommandsTags("Gameplay", CommandDescriptions.Tag.Gameplay));
            sb.AppendLine(Text.FormatCommandsTags("General", CommandDescriptions.Tag.General));
            sb.AppendLine(Text.FormatCommandsTags("Homes", CommandDescriptions.Tag.Home));
            sb.AppendLine(Text.FormatCommandsTags("Legal", CommandDescriptions.Tag.Legal));
            sb.AppendLine(Text.FormatCommandsTags("Motd", CommandDescriptions.Tag.Motd));
            sb.AppendLine(Text.FormatCommandsTags("Player", CommandDescriptions.Tag.Player));
            sb.AppendLine(Text.FormatCommandsTags("Player Groups", CommandDescriptions.Tag.PlayerGroups));
            sb.AppendLine(Text.FormatCommandsTags("Property", CommandDescriptions.Tag.Property));
            sb.AppendLine(Text.FormatCommandsTags("Rules", CommandDescriptions.Tag.Rules));
            sb.AppendLine(Text.FormatCommandsTags("Server Maintenance", CommandDescriptions.Tag.ServerMaintenance));
            sb.AppendLine(Text.FormatCommandsTags("Settings", CommandDescriptions.Tag.Settings));
            sb.AppendLine(Text.FormatCommandsTags("Skills", CommandDescriptions.Tag.Skills));
            sb.AppendLine(Text.FormatCommandsTags("Temporary Action Bans", CommandDescriptions.Tag.TemporaryActionBans));
            sb.AppendLine(Text.FormatCommandsTags("Timer Messages", CommandDescriptions.Tag.TimerMessages));
            sb.AppendLine(Text.FormatCommandsTags("Scheduled Messages", CommandDescriptions.Tag.ScheduledMessages));
            return sb.ToString();
        }
        public static string FormatChatTags(User user, bool showInChat, bool showInTooltip)
        {
            List<ChatTag> tagsList = ChatTagsHelper.GetUserChatTags(user);
            List<string> tagNames = new List<string>();
            string result = null;

            // The special tag is handled first, so when present it leads the output, ahead of the
            // user's own tags.
            ChatTagSpecial specialTag = GetSpecialChatTag(user);

            if (specialTag != null)
            {
                string tagName = specialTag.Title;
                // A server-owner tag whose CustomName is null or under two characters shows as
                // Server Owner, and a CustomName longer than two characters replaces the title. A
                // CustomName of exactly two characters, such as "OK", matches neither rule, so the
                // raw Title is shown.
                if (specialTag.Title.Equals("serverowner", System.StringComparison.OrdinalIgnoreCase) && (specialTag.CustomName == null || specialTag.CustomName.Length < 2))
                {
                    tagName = "Server Owner";
                }
                if (specialTag.CustomName != null && specialTag.CustomName.Length > 2)
                {
                    tagName = specialTag.CustomName;
                }

                // The chat form is bracketed, e.g. [<color=red>Admin</color>], and is skipped
                // whenever showInTooltip is true, so a caller asking for both forms gets only the
                // tooltip form.
                if (showInChat && !showInTooltip && specialTag.ShowTagInChat)
                {
                    string tagStr = Text.Con("[", "<color=", specialTag.Color, ">", tagName, "</color>]");
                    tagNames.Add(tagStr);
                }

                if (showInTooltip && specialTag.ShowTagInTooltip)
                {
                    string tagStr = Text.Con("<size=21><color=", specialTag.Color, ">", tagName, "</color></size>");
                    tagNames.Add(tagStr);
                }
            }


            if (tagsList != null && tagsList.Count > 0)
            {
                // Ordering by Title keeps the user's tags in a stable alphabetical order from call
                // to call.
                tagsList = tagsList.OrderBy(x => x.Title).ToList();

                foreach (ChatTag tag in tagsList)
                {
                    // When both flags are true, only the tooltip form is added, since the
                    // tooltip wins below.
                    if (showInTooltip && tag.ShowTagInTooltip)
                    {
                        tagNames.Add($"<size=21><color={tag.Color}>{tag.Title}</color></size>");
                    }
                    if (showInChat && !showInTooltip && tag.ShowTagInChat)
                    {
                        tagNames.Add(Text.Con("[", "<color=", tag.Color, ">", tag.Title, "</color>]"));
                    }
                }
            }

            // Every non-null result starts with a closing </b> tag. Tooltip tags are joined with
            // ", ", while chat tags are joined with no separator because each already carries its
            // own brackets.
            if (tagNames != null && tagNames.Count > 0)
            {
                if (showInTooltip)
                {
                    result = "</b>" + string.Join(", ", tagNames.ToArray());
                    return result;
                }
                else if (showInChat)
                {
                    result = "</b>" + string.Join("", tagNames.ToArray());
                    return result;
                }
                else
                {
                    return result;
                }

            }
            else
            {
                // Null, not an empty string, means there is no tag to show for the requested form,
                // so callers must handle null.
                return null;
            }
        }
        public static ChatTagSpecial GetSpecialChatTag(User user)
        {

            // Roles are checked in the order server owner, admin, moderator, and the first
            // matching role decides. If that role's tag is missing from SpecialTags,
            // FirstOrDefault yields null and lower roles are not tried. For example, an owner who
            // is also an admin gets null when only an admin tag is configured.
            if (ZenteZoPlugin.serverOwner != null && ZenteZoPlugin.serverOwner.Id == user.Id)
            {
                // The title match ignores case, so "ServerOwner" or "SERVEROWNER" in the settings
                // both match.
                var specialTag = ZenteZoPlugin.chatTagsSettings.SpecialTags.FirstOrDefault(x => x.Title.Equals("serverowner", System.StringComparison.OrdinalIgnoreCase));
                return specialTag;
            }

            if (UserManager.IsAdmin(user))
            {
                var specialTag = ZenteZoPlugin.chatTagsSettings.SpecialTags.FirstOrDefault(x => x.Title.Equals("admin", System.StringComparison.OrdinalIgnoreCase));
                return specialTag;
            }

            if (Permissions.IsModerator(user))
            {
                var specialTag = ZenteZoPlugin.chatTagsSettings.SpecialTags.FirstOrDefault(x => x.Title.Equals("moderator", System.StringComparison.OrdinalIgnoreCase));
                return specialTag;
            }

            return null;
        }
        public static string ValidHtmlColorsMessage()
        {
            string tip1 = "Color  can be also defined in <color=yellow>hexedecimal format</color> prefixed by a <color=yellow>hash sign</color> i.e. <color=orange>#808000</color><br>";
            string tip2 = "Visit <color=blue>https://htmlcolorcodes.com/</color> for examples.";

            // Each named color is wrapped in its own hex value so the list previews the colors,
            // and the two trailing br tags separate it from the tips that follow.
            string availColors = Text.Con
                ("Available named colors: ",
                "<color=#000000>Black </color>", "<color=#008000>Green </color>", "<color=#C0C0C0>Silver </color>", "<color=#00FF00>Lime </color>",
                "<color=#808080>Gray </color>", "<color=#808000>Olive </color>", "<color=#FFFFFF>White </color>", "<color=#FFFF00>Yellow </color>",
                "<color=#800000>Maroon </color>", "<color=#000080>Navy </color>", "<color=#FF0000>Red </color>", "<color=#0000FF>Blue </color>",
                "<color=#800080>Purple </color>", "<color=#008080>Teal </color>", "<color=#FF00FF>Fuchsia </color>", "<color=#00FFFF>Aqua </color><br><br>");

            string output = Text.Con(availColors, tip1, tip2);
            return output;
        }
    }
}
