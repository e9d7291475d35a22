/*
 * Delivers a message of the day to a user who has just logged in, either as chat lines or as an
 * info panel, both titled with the configured window title. Each path wraps its delivery in a try
 * block and, on any exception, writes four error lines to the log instead of letting the failure
 * reach the caller.
 */
using System;
using System.Text.RegularExpressions;
using Eco.Gameplay.Items;
using Eco.Gameplay.Minimap;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Occupancy;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Skills;
using Eco.Gameplay.Systems.Chat;
using Eco.Shared.Math;
using Eco.World;
using ZenteZo.Entities;
using ZenteZo.Helpers.Display;
using Eco.Shared.Services;

namespace ZenteZo.Helpers
{
    class EventListeners
    {
        public static void MotdChatOption(User currentLoggingUser, string msg)
        {
            try
            {
                // In multiline mode ^ and $ match at each line, so lines made only of whitespace
                // are removed along with the line breaks after them; for example "Hi\n   \nBye"
                // becomes "Hi\nBye".
                string refinedMessage = Regex.Replace(msg, @"^\s+$[\r\n]*", string.Empty, RegexOptions.Multiline);
                Shortcuts.Chat.SendPlayer("<br><size=24><color=yellow>[" + ZenteZoPlugin.motdSettings.WindowTitle + "]</color></size><br><br>" + $"{refinedMessage}", currentLoggingUser);
                // A second message holding a single space follows the MOTD as its own chat entry.
                Shortcuts.Chat.SendPlayer(" ", currentLoggingUser);
            }
            catch (Exception e)
            {
                Shortcuts.Text.WriteLine("There was an error while trying to send Motd Chat to user.", true, Log.LogType.Error);
                Shortcuts.Text.WriteLine("Target of the message no longer exists or message is null", true, Log.LogType.Error);
                Shortcuts.Text.WriteLine("It usallly means that player's connection was dropped right after logging in.", true, Log.LogType.Error);
                Shortcuts.Text.WriteLine($"Error message: {e.Message}", true, Log.LogType.Error);
            }
        }

        public static void MotdPopUpOption (User currentLoggingUser, string msg)
        {
            try
            {
                // Unlike the chat path, the message is shown as given, without removing blank
                // lines.
                currentLoggingUser.Player.OpenInfoPanel(ZenteZoPlugin.motdSettings.WindowTitle, msg);
            }
            catch (Exception e)
            {
                Shortcuts.Text.WriteLine("There was an error while trying to send Motd Popup to user.", true, Log.LogType.Error);
                Shortcuts.Text.WriteLine("Target of the message no longer exists!", true, Log.LogType.Error);
                Shortcuts.Text.WriteLine("It usallly means that player's connection was dropped right after logging in.", true, Log.LogType.Error);
                Shortcuts.Text.WriteLine($"Error message: {e.Message}", true, Log.LogType.Error);
            }

        }
    }
}
