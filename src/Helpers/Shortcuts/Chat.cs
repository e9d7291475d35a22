using System.Linq;
using System.Threading.Tasks;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Shared.Localization;
using Eco.Shared.Services;

namespace ZenteZo.Helpers.Shortcuts;

/// <summary>
/// Thin wrappers over the host's server messages. Only SendPlayerConf adds the [ZenteZo] header;
/// the other senders pass the text as it is.
/// </summary>
public static class Chat
{
    public static void SendPlayer(string text, User user, bool temporary = false, DefaultChatTags tag = DefaultChatTags.Server, ChatCategory category = ChatCategory.Info)
    {
        ChatManager.ServerMessageToPlayer(new LocString(text), user, temporary, tag, category);
    }

    /// <summary>
    /// Joins the parts into one message; header false leaves out the [ZenteZo] prefix, for lines
    /// with their own header or continuation lines.
    /// </summary>
    public static void SendPlayerConf(User user, bool header, params string[] parts)
    {
        SendPlayer((header ? "<color=#50C878>[ZenteZo]:</color> " : "") + string.Concat(parts), user);
    }

    /// <summary>
    /// The host has no broadcast, so each online user gets the message.
    /// </summary>
    public static void SendAll(string text, bool temporary = false)
    {
        foreach (User user in UserManager.OnlineUsers.ToList())
        {
            SendPlayer(text, user, temporary);
        }
    }

    /// <summary>
    /// Waits the given milliseconds, then sends the text as a temporary message that fades out,
    /// so it shows after the other login messages.
    /// </summary>
    public static async Task SendPlayerAsync(User user, string text, int milliseconds)
    {
        await Task.Delay(milliseconds);
        SendPlayer(text, user, true);
    }
}
