/*
 * Admin chat commands that act on players: draining a player's calories, teleporting yourself or
 * another player to coordinates or to a player, toggling flight, banning, kicking and sending
 * warnings. Each handler has the same shape. Permissions.CanRunCommand decides, CommandAllowed or
 * CommandRejected records the outcome, and the action runs only on the allowed path. The calorie
 * and teleport actions sit in a try block whose catch hands a fixed text to Errors.Error, while
 * fly, ban, kick and warn have no such block. Ban and kick add a CanRunPrevention check between
 * caller and target before acting, and ban then passes the banned user to
 * Property.CommandWelbetoUnclaimPlayer.
 */
namespace ZenteZo.Commands
{
    using Eco.Gameplay.Players;
    using Eco.Gameplay.Systems.Chat;
    using Eco.Shared.Math;
    using Eco.Shared.Networking;
    using Eco.World;
    using ZenteZo.Helpers.Display;
    using ZenteZo.Helpers.Shortcuts;
    using System;

    /// <summary>
    /// Holds no state. Every command is a static method marked with ChatCommand, and each first
    /// parameter, user, is the player whose rights are checked and who receives any error.
    /// </summary>
    internal class Player : IChatCommandHandler
    {
        #region /welbeto-Work emulates a calories food value of 100,000 calories!
        /// <summary>
        /// Passes a fixed 100,000 to the target's Stomach.UseCalories, whatever the target
        /// currently holds. Only the caller's rights are checked, not the target's.
        /// </summary>
        [ChatCommand("welbeto-Work", "Spends all calories of the specified player.")]
        public static void CommandWelbetoWork(User user, User targetUser)
        {
            // This string is the key handed to CanRunCommand and the name shown in errors, so it
            // must stay equal to the chat command name above.
            string commandName = "welbeto-Work";

            // CanRunCommand only answers. CommandAllowed or CommandRejected is then called on the
            // matching branch, so both outcomes are reported back to Permissions.
            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                try
                {
                    int staminaPenalty = 100000;
                    targetUser.Stomach.UseCalories(staminaPenalty);

                }
                catch (Exception)
                {
                    // Any exception from UseCalories ends up here, including a target whose
                    // Stomach is null. The caller gets this fixed text and the exception itself is
                    // dropped.
                    string settingsCouldNotUseCalories = "Could not use the calories of the specified user.";
                    Errors.Error(user, commandName, settingsCouldNotUseCalories);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-Teleport allows to teleport yourself to a different place based on x, z coordinates
        [ChatCommand("welbeto-Teleport", "Teleport yourself to x,z coordinate.")]
        public static void CommandWelbetoTeleport(User user, int x = -1, int z = -1)
        {
            string commandName = "welbeto-Teleport";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                // The casts to int drop the fraction toward zero. A player at x = 12.7 keeps x =
                // 12 when x is omitted, and one at x = -3.6 keeps x = -3.
                try
                {
                    // Only x and z come from the caller. The height comes from World.MaxYPos for
                    // that column, so the player lands on the top of the column. For example,
                    // "/welbeto-Teleport 100" keeps the current z and moves to x = 100.
                    Vector3i max = World.MaxYPos( new Vector2i
                    (
                        x == -1 ? (int)user.Player.Position.x : x,
                        z == -1 ? (int)user.Player.Position.z : z
                    ));
                    // The caller moves to the whole-block point returned by MaxYPos. An exception
                    // from either the lookup or the move is answered with the coordinates hint
                    // below.
                    user.Player.SetPosition(max);
                }
                catch (Exception)
                {
                    string settingsCouldNotCalculate = "Please check if these coordinates are valid.";
                    Errors.Error(user, commandName, settingsCouldNotCalculate);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-TeleportToSomeone allows to teleport yourself to a different Player based PlayerName
        [ChatCommand("welbeto-TeleportToSomeone", "Teleport yourself to other Player location.")]
        public static void CommandWelbetoTeleportToSomeone(User user, User otherPlayer)
        {
            string commandName = "welbeto-TeleportToSomeone";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                try
                {
                    // The catch covers every exception, so a failure here, such as a null
                    // user.Player, is reported as a coordinates problem.
                    user.Player.SetPosition(otherPlayer.Position);
                }
                catch (Exception)
                {
                    string settingsProvideValidCoordinates = "Check if coordinates of the other user are valid.";
                    Errors.Error(user, commandName, settingsProvideValidCoordinates);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-TeleportAtoB allows to teleport a PlayerA to a different Player based on PlayerBName
        [ChatCommand("welbeto-TeleportAtoB", "Teleport Player A to Player B location.")]
        public static void CommandWelbetoTeleportAtoB(User user, User targetA, User targetB)
        {
            string commandName = "welbeto-TeleportAtoB";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                try
                {
                    // If targetA.Player is null this call throws, and the catch shows the
                    // online-only text. The reminder on the next line is sent only when the move
                    // did not throw, because it comes later in the same try.
                    targetA.Player.SetPosition(targetB.Position);
                    user.Player.SendTemporaryMessage(Eco.Shared.Localization.Localizer.DoStr("With great power comes great responsibility"), Eco.Shared.Services.ChatCategory.Warning);
                }
                catch (Exception)
                {
                    string settingsWhoCanWork = "Player you are trying to teleport must be online!";
                    Errors.Error(user, commandName, settingsWhoCanWork);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-TeleportTargetTo allows to teleport a targetUser a different place based on x, z coordinates
        /// <summary>
        /// The same -1 sentinel as /welbeto-Teleport applies, but omitted coordinates default to
        /// the target's position. Giving no coordinates snaps the target to the top of its own
        /// column.
        /// </summary>
        [ChatCommand("welbeto-TeleportTargetTo", "Teleport target Player to x,z coordinate.")]
        public static void CommandWelbetoTeleportTargetToLoc(User user, User otherPlayer, int x = -1, int z = -1)
        {
            string commandName = "welbeto-TeleportTargetTo";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                try
                {
                    Vector3i max = World.MaxYPos(new Vector2i
                    (
                        x == -1 ? (int)otherPlayer.Player.Position.x : x,
                        z == -1 ? (int)otherPlayer.Player.Position.z : z
                    ));
                    // The caller's reminder is sent only when neither the MaxYPos lookup nor the
                    // move threw.
                    otherPlayer.Player.SetPosition(max);
                    user.Player.SendTemporaryMessage(Eco.Shared.Localization.Localizer.DoStr("With great power comes great responsibility"), Eco.Shared.Services.ChatCategory.Warning);
                }
                catch (Exception)
                {
                    string settingsProvideValidCoordinate = "Check if coordinates exist and are valid.";
                    Errors.Error(user, commandName, settingsProvideValidCoordinate);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-Fly allows to toggle fly mode on and off
        [ChatCommand("welbeto-Fly", "Toggles fly mode.")]
        public static void CommandWelbetoFly(User user)
        {
            string commandName = "welbeto-Fly";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);
                // Sends a ToggleFly RPC to the caller's own client with no argument, so whatever
                // state the client is in gets flipped. This file keeps no record of it. There is
                // no try block, so an exception leaves the handler.
                user.Player.RPC("ToggleFly", user.Client);
            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-Ban allows to ban specified user that already exists, is not with privileged permissions 
        [ChatCommand("welbeto-Ban", "Bans specifed Player.")]
        public static void CommandWelbetoBan(User user, User userToBan, string reason)
        {
            string commandName = "welbeto-Ban";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                // CanRunPrevention weighs caller against target. When it refuses, CommandAllowed
                // has already been recorded on the line above, and this error is the caller's only
                // feedback.
                if (!Permissions.CanRunPrevention(user, userToBan))
                {
                    Errors.Error(user, commandName, "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // After the guard the steps run in order: ban by name, console log, broadcast to
                // all, then unclaim. There is no try block, so if Ban throws, none of the later
                // steps run.
                UserManager.Ban(user, userToBan.Name, reason);
                Text.WriteLine(Text.Con ( "Successfully banned " ,userToBan.Name, "!", " Command issued by ", user.Name), true, Log.LogType.Info);
                Chat.SendAll(user + " has banned " + userToBan + " due to " + reason);
                // Property's unclaim command is called directly with the same caller as its user
                // and the banned player as its target.
                Property.CommandWelbetoUnclaimPlayer(user, userToBan);
            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-Kick allows to kick specified user that is online, is not with privileged permissions
        [ChatCommand("welbeto-Kick", "Kicks specified Player.")]
        public static void CommandWelbetoKick(User user, User userToKick, string reason)
        {
            string commandName = "welbeto-Kick";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                if (!Permissions.CanRunPrevention(user, userToKick))
                {
                    Errors.Error(user, commandName,  "Only Admins can alter permissions of priviledged players.");
                    return;
                }

                // Kick takes the User object rather than the name. Unlike ban, nothing is
                // unclaimed afterwards.
                UserManager.Kick(user, userToKick, reason);
                Text.WriteLine(Text.Con("Successfully kicked ", userToKick.Name, "!", " Command issued by ", user.Name), true, Log.LogType.Info);
                Chat.SendAll(user + " has kicked " + userToKick + " due to " + reason);
            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

        #region /welbeto-IssueWarn allows to send a warning to specified user to get his or her attention
        [ChatCommand("welbeto-IssueWarn", "Issues warning to a specified player.")]
        public static void CommandWelbetoIssueWarning(User user, User targetUser, string warning, bool showPopUp)
        {
            string commandName = "welbeto-IssueWarn";

            if (Permissions.CanRunCommand(user, commandName))
            {
                Permissions.CommandAllowed(user, commandName);

                Eco.Gameplay.Players.Player targetPlayer = targetUser.Player;
                {
                    // A null Player is treated as the target being offline. Without this check the
                    // calls below would throw, since this handler has no try block.
                    if (targetPlayer != null)
                    {
                        // The popup shows the warning text alone. The chat line below puts the
                        // caller's name in front of it.
                        if(showPopUp == true) { targetUser.Player.PopupOKBoxLoc(new Eco.Shared.Localization.LocString($"{warning}"));}
                        targetPlayer.SendTemporaryMessage(Eco.Shared.Localization.Localizer.Do($"{user.Name} has issued you a warning. {warning}"), Eco.Shared.Services.ChatCategory.Warning);
                        user.Player.SendTemporaryMessage(Eco.Shared.Localization.Localizer.Do($"You have sent a warning to {targetUser.Name}"), Eco.Shared.Services.ChatCategory.Warning);
                    }

                    else
                    {
                        // Only the caller is told. Nothing is stored for the target to see later.
                        user.Player.SendTemporaryMessage(Eco.Shared.Localization.Localizer.Do($"{targetUser.Name} is not online"), Eco.Shared.Services.ChatCategory.Warning);
                    }
                }

            }
            else
            {
                Permissions.CommandRejected(user, commandName);
                return;
            }
        }
        #endregion

    }
}
