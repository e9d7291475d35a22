/*
 * Provides chat commands for server announcements, player pop-ups and switching chat logging on
 * and off. Every command runs the same gate first. It calls Permissions.CanRunCommand with a
 * permission name equal to the command name, then CommandAllowed on success or CommandRejected on
 * refusal, and nothing else runs when refused. The three announcement commands send the message to
 * each online user's chat behind Defaults.AnnouncementHeader, and two of them then also show it as
 * an OK box or an info panel. The logging command keeps ZenteZoPlugin.logChat and the stored
 * GeneralSettings LogChat value in step, and saves to file only when the value actually changes.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using ZenteZo.Depository;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using General = ZenteZo.Helpers.General;

namespace ZenteZo.Commands
{
    class AnnouncementsChat : IChatCommandHandler
    {
        /// <summary>
        /// The attribute level is User, so Eco lets any user call the command, and access is
        /// decided by the Permissions checks inside.
        /// </summary>
        [ChatCommand("welbeto-Announce", "Send server announcement into chat, no pop-ups will be generated.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoAnnounce(User user, string message)
        {
            // The same string names the permission and the command, and it is passed on to every
            // allow, reject and error report.
            string permName = "welbeto-Announce";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName);

                // Only the message body is wrapped in size 24, because the header carries its own
                // markup. For example, "Restart soon" becomes "<size=24>Restart soon</size>" and
                // is sent after the header.
                string msg = "<size=24>" + message + "</size>";

                // Sends only to the users online at this moment, so anyone who joins later does
                // not get the announcement.
                UserManager.OnlineUsers.ForEach(p =>
                {
                    Chat.SendPlayer(Defaults.AnnouncementHeader + msg, p);
                });
            }
            else { Permissions.CommandRejected(user, permName); }
        }

        [ChatCommand("welbeto-AnnouncePopUpOK", "Send short server announcement in a window with a confirmation button.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoAnnouncePopUpOk(User user, string message)
        {
            string permName = "welbeto-AnnouncePopUpOK";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName); // Command can be executed by user with such permissions.

                string msg = "<size=24>" + message + "</size>";

                UserManager.OnlineUsers.ForEach(p =>
                {
                    Chat.SendPlayer(Defaults.AnnouncementHeader + msg, p);
                });

                // The pop-ups go out in a second pass, which starts only after the loop above has
                // sent the chat line to every online user.
                UserManager.OnlineUsers.ForEach(p =>
                {
                    // A "{0}" in the message becomes each recipient's name; other braces are
                    // shown as typed.
                    p.Player.PopupOKBoxLoc(FormattableStringFactory.Create("{0}", message.Replace("{0}", p.Name)));
                });
            }
            else { Permissions.CommandRejected(user, permName); }
        }

        [ChatCommand("welbeto-AnnouncePopUp", "Send longer server announcement in a resizable window.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoAnnouncePopUp(User user, string message)
        {
            string permName = "welbeto-AnnouncePopUp";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName);

                string msg = "<size=24>" + message + "</size>";

                UserManager.OnlineUsers.ForEach(p =>
                {
                    Chat.SendPlayer(Defaults.AnnouncementHeader + msg, p);
                });

                UserManager.OnlineUsers.ForEach(p =>
                {
                    // The info panel gets the raw message under the panel name
                    // "ServerAnnouncement", without the chat header or the size markup.
                    p.Player.OpenInfoPanel("ServerAnnouncement", message);
                });
            }
            else { Permissions.CommandRejected(user, permName); }
        }

        [ChatCommand("welbeto-SendPopUp", "Sends an OK Pop-up message to a specified player.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoSendPopUpPlayer(User user, User targetPlayer, string message)
        {
            string permName = "welbeto-SendPopUp";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName);

                // The target is checked against the current online users. An offline target gets
                // no pop-up, and the issuer is told through Errors.Error instead.
                if (UserManager.OnlineUsers.ToList().Contains(targetPlayer))
                {
                    // Uses the same "{0}" substitution as the broadcast pop-up, here filled with
                    // the target's name.
                    targetPlayer.Player.PopupOKBoxLoc(FormattableStringFactory.Create("{0}", message.Replace("{0}", targetPlayer.Name)));
                }
                else
                {
                    string errInfo = "Target Player is not online.";

                    Errors.Error(user, permName, errInfo);
                }
            }
            else { Permissions.CommandRejected(user, permName); }
        }

        [ChatCommand("welbeto-LogChat", "Enables or disables Chat Logging.", ChatAuthorizationLevel.User)]
        public static void CommandWelbetoChatLogEnable(User user, bool trueFalse)
        {
            string permName = "welbeto-LogChat";
            if (Permissions.CanRunCommand(user, permName))
            {
                Permissions.CommandAllowed(user, permName);

                // The current value is compared with the requested one below. Asking for the state
                // that is already set reports an "already" error and writes nothing.
                bool currentSetting = ZenteZoPlugin.logChat;

                // The settings are loaded from PluginSettings under "GeneralSettings" before
                // branching, but they are saved back only in the two branches that change the
                // value.
                Depository.GeneralSettingsStorage storage = ZenteZoPlugin.PluginSettings.Get<Depository.GeneralSettingsStorage>("GeneralSettings");

                if (trueFalse) // true, user wants to turn it on
                {
                    if (currentSetting)
                    {
                        Errors.ErrorAlreadyEnabled(user, permName, "Chat Logger");
                    }
                    else
                    {
                        // The in-memory flag, the storage object and the saved file are updated in
                        // that order, so the running setting and the stored one agree.
                        ZenteZoPlugin.logChat = true; // just turn it on
                        storage.LogChat = true; // modify storage
                        General.SetGeneralSettings(storage, user, permName); // save it to json

                        // let server owner know
                        Text.WriteLine($"Successfully enabled Chat Logger" +
                            $" Command issued by {user.Name}", true, Log.LogType.Info);
                        Chat.SendPlayerConf(user, true, "You have <color=#FFFF00>enabled</color> Chat Logger.");
                    }
                }
                else if (!trueFalse) // false, user wants to turn it off
                {
                    if (currentSetting)
                    {
                        ZenteZoPlugin.logChat = false; // turn it off
                        storage.LogChat = false; // modify storage
                        General.SetGeneralSettings(storage, user, permName); // save it to json

                        // let server owner know
                        Text.WriteLine($"Successfully disabled Chat Logger" +
                            $" Command issued by {user.Name}", true, Log.LogType.Info);
                        Chat.SendPlayerConf(user, true, "You have <color=#FFFF00>disabled</color> Chat Logger.");
                    }
                    else // wants the setting to be what it already is
                    {
                        Errors.ErrorAlreadyDisabled(user, permName, "Chat Logger");
                    }
                }

            } else { Permissions.CommandRejected(user, permName); }
        }
    }
}
