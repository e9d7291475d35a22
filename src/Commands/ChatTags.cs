/*
 * Provides chat commands that change and show the chat tag configuration. Each command first
 * passes the Permissions gate keyed by its command name, then sorts the given tag name. Names
 * found case-insensitively in ChatTagsHelper.specialTagsStrings are resolved with
 * GetMatchChatTagSpecial, and any other name is resolved with GetMatchChatTag, where a true
 * IsMultipleTag makes the command refuse the name. Changing commands edit the matched tag object,
 * save ZenteZoPlugin.chatTagsSettings through General.SetChatTagsSetttings, reload the tags and
 * then confirm to the issuer, in that order. Custom names can be set or cleared only on special
 * tags, and the check command shows a tag's settings in a panel for the issuer.
 */
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Players;
using System;
using System.Text;
using System.Linq;
using Asphalt.Service;

using ZenteZo.Helpers.Display;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Shortcuts;
using ZenteZo.Entities;
using General = ZenteZo.Helpers.General;

namespace ZenteZo.Commands
{
    /// <summary>
    /// Chat command handler whose commands are all static. The class holds no fields and works only
    /// on ZenteZoPlugin.chatTagsSettings and the ChatTagsHelper lookups.
    /// </summary>
    internal class ChatTags : IChatCommandHandler
    {
        /// <summary>
        /// Configure player tags based on user input from chat.
        /// You can configure Custom, Veteran, Donator, Admin, or any Modded Name Tag.
        /// </summary>
        /// <remarks>
        /// Arguments for executing this command must be in form: 
        /// 
        /// "/welbeto-TagConfigure TagName #FFFFFF"
        /// "OR"
        /// "/welbeto-TagConfigure TagName Color"
        /// </remarks>
        /// <param name="user"></param> Issuer of command, who is executing it via chat window.
        /// <param name="tagName"></param> String value with tag name found in configuration, Custom, Veteran, etc.
        /// <param name="color"></param> String value Must be in Hex color format "#FFFFFF", so Quote it and keep Hash Character included.
        /// <param name="showInChat"></param> Should tag be shown in chat by default?
        /// <param name="showInTooltip"></param> Should tag be shown in items tooltips by default?
        [ChatCommand("welbeto-TagConfigure", "Decide to show tag in chat, in tooltip, pick its color.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChatTagConfigure(User user, string tagName, string color, bool showInChat, bool showInTooltip)
        {
            // Serves as the permission key and as the command label in errors and in the settings
            // save.
            string permName = "welbeto-TagConfigure";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName);

                // One confirmation text serves both the special and the regular tag branches.
                string message = "Tag configuration changed.";

                #region ActualCode

                // A null result means the color was not accepted. Any other result is the form
                // that gets stored on the tag.
                string colorCheck = General.ReturnHtmlColor(color); // return color in proper style

                //check if custom input is valid, that is if it is was within configuration of special tags
                bool isSpecialChatTag = ChatTagsHelper.specialTagsStrings.Any(x => x.Equals(tagName, StringComparison.OrdinalIgnoreCase));

                // The color is checked before the tag name, so a bad color is reported even for a
                // tag that does not exist, and no tag is edited.
                if (colorCheck == null)
                {
                    // The error goes out first, followed by the list of colors that would be
                    // accepted.
                    string msg = Helpers.Display.General.ValidHtmlColorsMessage();
                    Errors.Error(user, permName, "Selected color is invalid.");
                    Chat.SendPlayer(msg, user);
                }
                else if (isSpecialChatTag)
                {
                    ChatTagSpecial specialTag = ChatTagsHelper.GetMatchChatTagSpecial(tagName);

                    // All three settings are overwritten together and none can be changed alone,
                    // so the issuer must give the current values again to keep them.
                    if (specialTag != null) {
                        specialTag.Color = colorCheck;
                        specialTag.ShowTagInChat = showInChat;
                        specialTag.ShowTagInTooltip = showInTooltip;

                        // The settings are saved before the reload relay runs and before the
                        // issuer gets the confirmation.
                        General.SetChatTagsSetttings(ZenteZoPlugin.chatTagsSettings, user, permName);

                        Relays.ChatTagsReload(); // Relay to reload it

                        Chat.SendPlayerConf(user, true, message);
                    }
                    else if (specialTag == null)
                    {
                        // The name is a valid special tag name, but no such tag is configured.
                        Errors.ErrorChatTagNotExists(user, permName, tagName);
                    }
                }
                else
                {
                    ChatTag tag = ChatTagsHelper.GetMatchChatTag(tagName);

                    if (tag != null)
                    {
                        // A tag is edited only when IsMultipleTag is false for its name. Otherwise
                        // the issuer gets ErrorMultipleChatTags and nothing changes.
                        if (!ChatTagsHelper.IsMultipleTag(tagName))
                        {
                            tag.Color = colorCheck;
                            tag.ShowTagInChat = showInChat;
                            tag.ShowTagInTooltip = showInTooltip;

                            General.SetChatTagsSetttings(ZenteZoPlugin.chatTagsSettings, user, permName);

                            Relays.ChatTagsReload(); // Relay to reload it

                            Chat.SendPlayerConf(user, true, message);
                        }
                        else if (ChatTagsHelper.IsMultipleTag(tagName))
                        {
                            Errors.ErrorMultipleChatTags(user, permName, tagName);
                        }
                    }
                    else if (tag == null)
                    {
                        Errors.ErrorChatTagNotExists(user, permName, tagName);
                    }
                }
                #endregion
            }
            else { Permissions.CommandRejected(user, permName); }
        }

        /// <summary>
        /// Check name tag configuration for player, from chat.
        /// </summary>
        /// <remarks>
        /// Input field MUST be "TagName" as found in configuration,
        /// Custom, Veteran, Donator ,and other modded in tags.
        ///
        /// "/welbeto-TagCheck Veteran"
        /// </remarks>
        /// <param name="user"></param>
        /// <param name="tagName"></param>
        [ChatCommand("welbeto-TagCheck", "Checks the configuration of the specified tag.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChatTagCheck(User user, string tagName)
        {
            string permName = "welbeto-TagCheck";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName);

                bool isSpecialChatTag = ChatTagsHelper.specialTagsStrings.Any(x => x.Equals(tagName, StringComparison.OrdinalIgnoreCase));

                if (isSpecialChatTag)
                {
                    // Stays null only when the special tag exists but has no Color. In that case
                    // neither a panel nor an error is shown.
                    string currentColor = null;
                    ChatTagSpecial special = ChatTagsHelper.GetMatchChatTagSpecial(tagName);
                    if (special != null)
                    {
                        currentColor = special.Color;
                    }
                    else if (special == null)
                    {
                        Errors.ErrorChatTagNotExists(user, permName, tagName);
                        // Ends the command here, because every line below needs the special tag.
                        return;
                    }

                    if (currentColor != null)
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.AppendLine("<size=26><color=white>Tag Title: </color>" +
                            "<color=yellow>" + special.Title + "</color></size>");
                        sb.AppendLine("");

                        sb.AppendLine("<size=26><color=white>Tag Color: </color>" +
                            $"<color={currentColor}>" + currentColor + "</color>");
                        sb.AppendLine("");

                        // The custom name line appears only for names of three or more characters,
                        // the same minimum that the set command enforces.
                        if (special.CustomName != null && special.CustomName.Length > 2)
                        {
                            sb.AppendLine("<size=26><color=white>Custom Name: </color>" +
                            $"<color={currentColor}>" + special.CustomName + "</color>");
                        }

                        // The panel opens only for an online issuer, under an id made of
                        // "zentezo-tagconfig" followed by the issuer's name.
                        if (Helpers.Players.IsOnline(user))
                            user.Player.OpenCustomPanel("Tag Configuration", sb.ToString(), "zentezo-tagconfig" + user.Name);
                    }
                }
                else
                {
                    // Regular tags go through the same ambiguity check as in the configure
                    // command.
                    ChatTag tag = ChatTagsHelper.GetMatchChatTag(tagName);
                    if (tag != null)
                    {
                        if (!ChatTagsHelper.IsMultipleTag(tagName))
                        {
                            StringBuilder sb = new StringBuilder();

                            sb.AppendLine("<size=26><color=white>Tag Title: </color>" +
                                "<color=yellow>" + tag.Title + "</color></size>");
                            sb.AppendLine("");

                            // This panel shows the color and the chat and tooltip flags, each
                            // drawn in the tag's own color. The special tag panel shows the custom
                            // name instead of the flags.
                            sb.AppendLine("<size=26><color=white>Tag Color: </color>" +
                                $"<color={tag.Color}>" + tag.Color + "</color>");

                            sb.AppendLine("<size=26><color=white>Show in Chat: </color>" +
                                $"<color={tag.Color}>" + tag.ShowTagInChat.ToString() + "</color>");

                            sb.AppendLine("<size=26><color=white>Show in Tooltip: </color>" +
                                $"<color={tag.Color}>" + tag.ShowTagInTooltip.ToString() + "</color>");

                            if (Helpers.Players.IsOnline(user))
                                user.Player.OpenCustomPanel("Tag Configuration", sb.ToString(), "zentezo-tagconfig" + user.Name);
                        }
                        else if (ChatTagsHelper.IsMultipleTag(tagName))
                        {
                            Errors.ErrorMultipleChatTags(user, permName, tagName);
                        }
                    }
                    else if (tag == null)
                    {
                        Errors.ErrorChatTagNotExists(user, permName, tagName);
                    }
                }
            }
            else { Permissions.CommandRejected(user, permName); }
        }

        /// <summary>
        /// Sets custom name for one of the special tags: Admin, Moderator or Server Owner.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="tagName"></param>
        /// <param name="customName"></param>
        [ChatCommand("welbeto-TagCustomNameSet", "Sets custom name for one of the special tags: Admin, Moderator or Server Owner.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChatTagSetCustomNameName(User user, string tagName, string customName)
        {
            string permName = "welbeto-TagCustomNameSet";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName);

                // Custom names are accepted only for special tags; any other name ends in the
                // error further down.
                bool isSpecialChatTag = ChatTagsHelper.specialTagsStrings.Any(x => x.Equals(tagName, StringComparison.OrdinalIgnoreCase));

                if (isSpecialChatTag)
                {
                    ChatTagSpecial specialTag = ChatTagsHelper.GetMatchChatTagSpecial(tagName);
                    if (specialTag != null)
                    {
                        // Empty input and names of one or two characters are refused, so "Bo"
                        // fails and "Bob" is stored. A name that is too short is reported to the
                        // console as well as to the issuer.
                        if (customName == string.Empty || customName.Length < 3)
                        {
                            Errors.ErrorConsoleTagCustomNameShort(specialTag, customName);
                            Errors.Error(user, permName, "Custom name must contain at least three characters.");
                            return;
                        }
                        else
                        {
                            // The new name replaces any earlier one. It is then saved and the tags
                            // are reloaded through the IReloadable interface of
                            // ZenteZoPlugin.ChatTags before the issuer gets a confirmation.
                            specialTag.CustomName = customName;

                            General.SetChatTagsSetttings(ZenteZoPlugin.chatTagsSettings, user, permName);

                            ((IReloadable)ZenteZoPlugin.ChatTags).Reload();

                            Chat.SendPlayerConf(user, true, $"{specialTag.Title} configuration updated.");
                        }
                    }
                    else if (specialTag == null)
                    {
                        // The same two texts are sent to the issuer and to the console.
                        Errors.Error(user, permName, $"Indicated special tag {tagName} does not exist.",
                            $"Available special tags: ServerOwner, Admin, Moderator.");

                        Errors.ErrorConsole($"Indicated special tag {tagName} does not exist.",
                            $"Available special tags: ServerOwner, Admin, Moderator.");
                    }
                }
                else
                {
                    // Any tag outside the special list is rejected both in chat and on the
                    // console.
                    string errorMessage = "This command applies only to special tags: Admin, ServerOwner, Moderator.";
                    Errors.Error(user, permName, errorMessage);
                    Errors.ErrorConsole(errorMessage);
                }
            }
            else { Permissions.CommandRejected(user, permName); }
        }

        /// <summary>
        /// Clears custom name from one of the special tags.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="tagName"></param>
        [ChatCommand("welbeto-TagCustomNameClear", "Clears custom name from one of the special tags.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChatTagCustomNameClear(User user, string tagName)
        {
            string permName = "welbeto-TagCustomNameClear";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName);

                bool isSpecialChatTag = ChatTagsHelper.specialTagsStrings.Any(x => x.Equals(tagName, StringComparison.OrdinalIgnoreCase));

                if (isSpecialChatTag)
                {
                    ChatTagSpecial specialTag = ChatTagsHelper.GetMatchChatTagSpecial(tagName);
                    if (specialTag != null)
                    {
                        // Only an exactly empty CustomName counts as nothing to clear. A null name
                        // does not equal string.Empty, so it goes to the clearing branch and is
                        // saved as empty.
                        if (specialTag.CustomName == string.Empty)
                        {
                            string message = "This tag does not have custom name set. Nothing to clear";
                            Errors.ErrorConsole(message);
                            Errors.Error(user, permName, message);
                            return;
                        }
                        else
                        {
                            // Clearing stores string.Empty rather than null, which is the value
                            // the check above looks for on the next call.
                            specialTag.CustomName = string.Empty;

                            General.SetChatTagsSetttings(ZenteZoPlugin.chatTagsSettings, user, permName);

                            ((IReloadable)ZenteZoPlugin.ChatTags).Reload();

                            Chat.SendPlayerConf(user, true, $"{specialTag.Title} configuration updated.");
                        }
                    }
                    else if (specialTag == null)
                    {
                        Errors.Error(user, permName, $"Indicated special tag {tagName} does not exist.",
                            $"Available special tags: ServerOwner, Admin, Moderator.");

                        Errors.ErrorConsole($"Indicated special tag {tagName} does not exist.",
                            $"Available special tags: ServerOwner, Admin, Moderator.");
                    }
                }
                else
                {
                    string errorMessage = "This command applies only to special tags: Admin, ServerOwner, Moderator.";
                    Errors.Error(user, permName, errorMessage);
                    Errors.ErrorConsole(errorMessage);
                }
            }
            else { Permissions.CommandRejected(user, permName); }
        }
    }
}
