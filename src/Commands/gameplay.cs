/*
 * Chat commands for an Eco server plugin: they move the world spawn to the caller's position, set
 * the world hour, and run a marriage system that can propose, divorce, enable or disable
 * marriages, and list couples. Each command first asks Permissions.CanRunCommand, and callers who
 * fail get Permissions.CommandRejected. Marriage records live in ZenteZoPlugin.marriagesSettings.
 * Commands that change them pass the edited settings to General.SetMarriagesSetttings and then
 * call ZenteZoPlugin.Reload, in that order, so the plugin's static settings are refreshed. Marry
 * awaits two confirmation popups, the caller's and then the target's, and checks both players'
 * marital status again once both have answered. Errors go through Display.Errors, chat replies and
 * announcements through Shortcuts.Chat, and console lines through Shortcuts.Text.WriteLine.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using Eco.ModKit;
using Eco.WorldGenerator;
using ZenteZo.Depository;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using Shortcuts = ZenteZo.Helpers.Shortcuts;
using Display = ZenteZo.Helpers.Display;

namespace ZenteZo.Commands
{
    /// <summary>
    /// Holds no instance state; every handler is a static method that the chat system finds through
    /// its ChatCommand attribute.
    /// </summary>
    internal class Gameplay : IChatCommandHandler
    {
        #region Commands

        #region Set Spawn Location

            /// <summary>
            /// It changes the Spawn point to users coordinates they are at the moment of executing the command.
            /// </summary>
            /// <param name="user">Eco User Data</param>
            /// <returns>Sends to user either error, or confirmation response. Also it writes to console.</returns>
            [ChatCommand ( "welbeto-SetSpawn", "Set Spawn to your current location." )]
            public static void CommandWelbetoSetSpawn ( User user )
            {
                // The same string goes to the permission checks and the error display, and it
                // matches the name in the ChatCommand attribute.
                var cmd = "welbeto-SetSpawn";

                if ( Permissions.CanRunCommand ( user, cmd ) )
                {
                    Permissions.CommandAllowed ( user, cmd );

                    try
                    {
                        // Writes the caller's current position, as an integer vector, into the
                        // world generator settings. Any exception from this line or from the two
                        // messages after it falls into the catch, so the caller gets only the
                        // generic error.
                        WorldGeneratorPlugin.Settings.SpawnLocation = user.Player.User.Position.XYZi;

                        Shortcuts.Chat.SendPlayerConf ( user, true, "You have set the new spawn location." );
                        Shortcuts.Text.WriteLine ( Shortcuts.Text.Con ( user.Name.ToString ( ), " has set a new spawn location." ), true );
                    }
                    catch ( Exception )
                    {
                        var msgUnableToSetSpawn = "Check if coordinates exist and are valid.";

                        Display.Errors.Error ( user, cmd, msgUnableToSetSpawn );
                    }
                }
                else
                {
                    Permissions.CommandRejected ( user, cmd );
                }
            }

        #endregion

        #region Set World Time

            /// <summary>
            /// Sets specified hour to World Time.
            /// </summary>
            /// <param name="user">Eco User Data</param>
            /// <param name="hour">Hour of the day to set.</param>
            /// <returns>Sends to user either error, or confirmation response. Also it writes to console.</returns>
            [ChatCommand ( "welbeto-SetTime", "Sets specified hour (0-23)." )]
            public static void CommandWelbetoSetTime ( User user, float hour )
            {
                var cmd = "welbeto-SetTime";

                if ( Permissions.CanRunCommand ( user, cmd ) )
                {
                    Permissions.CommandAllowed ( user, cmd );

                    // Both ends are inclusive, and the value is a float. For example, 0 and 23
                    // pass, 12.5 passes, and 23.5 and -1 are rejected.
                    if ( hour < 0 || hour > 23 )
                    {
                        Display.Errors.Error ( user, cmd, "Please select number between 0 and 23." );
                        return;
                    }

                    // AdminCommands.Time performs the change. The confirmation and the broadcast
                    // below are sent only after it returns.
                    AdminCommands.Time ( user, hour );

                    Shortcuts.Chat.SendPlayerConf ( user, true, "You have set the world time to ", hour.ToString ( ), " o'clock" );
                    // Formats the hour with float.ToString, so an input of 7.5 is announced as
                    // "7.5 o'clock".
                    Shortcuts.Chat.SendAll ( user + " has set the world time to " + hour + " o'clock.", true );
                    Shortcuts.Text.WriteLine ( Shortcuts.Text.Con ( user.Name.ToString ( ), " has set up the world time to ", hour.ToString ( ), " o'clock" ), true );
                }
                else
                {
                    Permissions.CommandRejected ( user, cmd );
                }
            }

        #endregion

        #region Marriages

        /// <summary>
        /// Proposes marriage to a player.
        /// </summary>
        /// <param name="user">User data</param>
        /// <returns>Messages to player who marries, something to the target player, something to all online users. Also writes to console.</returns>
        [ChatCommand ( "welbeto-Marry", "Proposes to marry a specified player." )]
        public static async Task CommandWelbetoMarry ( User user, User playerToMarry )
        {
            var cmd = "welbeto-Marry";

            if ( Permissions.CanRunCommand ( user, cmd ) )
            {
                // The module switch is checked right after the permission gate, before any check
                // on the players.
                if ( !ZenteZoPlugin.generalSettings.AllowMarriages )
                {
                    Display.Errors.ErrorMarriagesModuleDisabled ( user, cmd );
                    return;
                }

                // Compares the two User references, so a player who names themselves is stopped
                // before any popup opens.
                if ( user == playerToMarry )
                {
                    Display.Errors.Error ( user, cmd, "You cannot marry yourself!" );
                    return;
                }

                // The outer test catches either player being married, and the inner tests decide
                // whose name goes in the error. If both are married, the caller is reported.
                if ( GameplayHelper.IsMarried ( user ) || GameplayHelper.IsMarried ( playerToMarry ) )
                {
                    if ( GameplayHelper.IsMarried ( user ) )
                    {
                        Display.Errors.ErrorAlreadyMarried ( user, cmd, user );
                        return;
                    }

                    if ( GameplayHelper.IsMarried ( playerToMarry ) )
                    {
                        Display.Errors.ErrorAlreadyMarried ( user, cmd, playerToMarry );
                        return;
                    }
                }

                // All messages are built before the popups, so the UILink text comes from the
                // players as they were when the command started.
                string prompt = Shortcuts.Text.Con ( "Are you sure you want to <color=green>marry</color> <color=orange>", " player ", playerToMarry.UILink ( ), "?" );
                string pleaseConfirmReciever = Shortcuts.Text.Con ( user.UILink ( ), " asked to <color=green>marry</color> you. Do you agree?" );
                string succededIssuing = Shortcuts.Text.Con ( "You have <color=yellow>married</color> player ", playerToMarry.UILink ( ), " Congratulations!" );
                string succededAll = Shortcuts.Text.Con ( "<size=26>Player ", user.UILink ( ), " <color=green>married</color> ", playerToMarry.UILink ( ), "</size>" );
                string confirmationToTarget = Shortcuts.Text.Con ( user.UILink ( ), " <color=orange>married</color> you!" );

                // Wrapping the ready-made text as the single argument of a "{0}" format means
                // braces in player names are never read as format placeholders. The command waits
                // here until the caller answers.
                if ( await user.Player.PopupConfirmBoxLoc ( FormattableStringFactory.Create ( "{0}", prompt ) ) )
                {
                    // Whether the target is online is checked only after the caller confirms. An
                    // offline target never receives a popup.
                    if ( !Players.IsOnline ( playerToMarry ) )
                    {
                        Display.Errors.Error ( user, cmd, "Target player must be online!" );
                        return;
                    }

                    // A refusal from the target, the false branch, ends the proposal with an error
                    // to the caller only.
                    if ( await playerToMarry.Player.PopupConfirmBoxLoc ( FormattableStringFactory.Create ( "{0}", pleaseConfirmReciever ) ) )
                    {
                        // Either player may have married someone else while the popups were open.
                        if ( GameplayHelper.IsMarried ( user ) || GameplayHelper.IsMarried ( playerToMarry ) )
                        {
                            // Reports the caller if the caller is now married, otherwise the
                            // target.
                            Display.Errors.ErrorAlreadyMarried ( user, cmd, GameplayHelper.IsMarried ( user ) ? user : playerToMarry );
                            return;
                        }

                        var marriages = ZenteZoPlugin.marriagesSettings;
                        // Id is a random GUID string. Date is DateTime.Now.ToFileTime written as a
                        // decimal string, which MarriagesList reads back with long.TryParse and
                        // DateTime.FromFileTime. The proposer's id is the Key and the target's id
                        // is the Value.
                        var marriage = new Marriage ( )
                        {
                            Id = Guid.NewGuid ( ).ToString ( ),
                            Date = DateTime.Now.ToFileTime ( ).ToString ( ),
                            Couple = new KeyValuePair<int, int> ( user.Id, playerToMarry.Id )
                        };

                        // The record is added to the collection reached through
                        // ZenteZoPlugin.marriagesSettings before that settings object is saved.
                        marriages.Marriages.Add ( marriage );

                        // Saves first, then reloads the plugin so the static settings, which
                        // IsMarried and GetMarriage presumably read, include the new couple.
                        General.SetMarriagesSetttings ( marriages, user, cmd );
                        ZenteZoPlugin.Reload ( );

                        Shortcuts.Chat.SendPlayerConf ( user, true, succededIssuing );
                        Shortcuts.Chat.SendAll ( succededAll, false );

                        // Checks again because the target may have gone offline while the popups
                        // were open.
                        if ( Players.IsOnline ( playerToMarry ) )
                        {
                            Shortcuts.Chat.SendPlayerConf ( playerToMarry, true, confirmationToTarget );
                        }

                        Shortcuts.Text.WriteLine ( true, Shortcuts.Text.Con ( user.Name, " married ", playerToMarry.Name ), true );
                    }
                    else
                    {
                        Display.Errors.Error ( user, cmd, "Target player refused your marriage proposal." );
                    }
                }
                else
                {
                    Display.Errors.Error ( user, cmd, "Marriage proposal aborted." );
                }
            }
            else
            {
                Permissions.CommandRejected ( user, cmd );
            }
        }

        /// <summary>
        /// Divorces a married player.
        /// </summary>
        /// <param name="user">User data</param>
        /// <returns>Messages to player who divorces, something to the target player, something to all online users. Also writes to console.</returns>
        [ChatCommand ( "welbeto-Divorce", "Divorces specified player." )]
        public static async Task CommandWelbetoDivorce ( User user, User playerToDivorce )
        {
            var cmd = "welbeto-Divorce";

            if ( Permissions.CanRunCommand ( user, cmd ) )
            {
                if ( !ZenteZoPlugin.generalSettings.AllowMarriages )
                {
                    Display.Errors.ErrorMarriagesModuleDisabled ( user, cmd );
                    return;
                }

                // The messages are built before the marital checks, but they are used only on the
                // success path.
                string prompt = Shortcuts.Text.Con ( "Are you sure you want to <color=red>divorce</color> <color=orange>", " player ", playerToDivorce.UILink ( ), "?" );
                string succededIssuing = Shortcuts.Text.Con ( "You have <color=red>divorced</color> player ", playerToDivorce.UILink ( ) );
                string succededAll = Shortcuts.Text.Con ( "<size=26>Player ", user.UILink ( ), " <color=red>divorced</color> ", playerToDivorce.UILink ( ), "</size>" );
                string confirmationToTarget = Shortcuts.Text.Con ( user.UILink ( ), " <color=red>divorced you!</color>" );

                // This only requires that each player is married to someone. Whether they are
                // married to each other is checked after the popup, at the Couple comparison. If
                // both lack a marriage, the caller is reported.
                if ( !GameplayHelper.IsMarried ( user ) || !GameplayHelper.IsMarried ( playerToDivorce ) )
                {
                    if ( !GameplayHelper.IsMarried ( user ) )
                    {
                        Display.Errors.ErrorNotMarried ( user, cmd, user );
                        return;
                    }

                    if ( !GameplayHelper.IsMarried ( playerToDivorce ) )
                    {
                        Display.Errors.ErrorNotMarried ( user, cmd, playerToDivorce );
                        return;
                    }
                }
                else
                {
                    // The confirmation popup opens only when both players are married.
                    if ( await user.Player.PopupConfirmBoxLoc ( FormattableStringFactory.Create ( "{0}", prompt ) ) )
                    {
                        var marriage = GameplayHelper.GetMarriage ( user );

                        // The target may be either the Key or the Value, so the divorce works
                        // whoever proposed. For example, if the caller is married to player C and
                        // the target to player D, neither side matches and the caller gets "Unable
                        // to find marriage to cancel."
                        if ( marriage != null && ( marriage.Couple.Key == playerToDivorce.Id || marriage.Couple.Value == playerToDivorce.Id ) )
                        {
                            var marriages = ZenteZoPlugin.marriagesSettings;
                            // Removes that same record object from the stored collection. Saving
                            // and reloading then follow in the same order as in Marry.
                            marriages.Marriages.Remove ( marriage );

                            General.SetMarriagesSetttings ( marriages, user, cmd );
                            ZenteZoPlugin.Reload ( );

                            Shortcuts.Chat.SendPlayerConf ( user, true, succededIssuing );
                            Shortcuts.Chat.SendAll ( succededAll, false );

                            // An offline partner is divorced without being told.
                            if ( Players.IsOnline ( playerToDivorce ) )
                            {
                                Shortcuts.Chat.SendPlayerConf ( playerToDivorce, true, confirmationToTarget );
                            }

                            Shortcuts.Text.WriteLine ( true, Shortcuts.Text.Con ( user.Name, " divorced ", playerToDivorce.Name ), true );
                        }
                        else
                        {
                            Display.Errors.Error ( user, cmd, "Unable to find marriage to cancel." );
                        }
                    }
                    else
                    {
                        Display.Errors.Error ( user, cmd, "Divorce request aborted." );
                    }
                }
            }
            else
            {
                Permissions.CommandRejected ( user, cmd );
            }
        }

        /// <summary>
        /// Allows or disallows marriages module.
        /// </summary>
        /// <param name="user"></param>
        [ChatCommand ( "welbeto-MarriagesAllow", "Enable or Disable Marriages Module." )]
        public static void CommandWelbetoMarriagesAllow ( User user, bool trueOrFalse )
        {
            var cmd = "welbeto-MarriagesAllow";

            if ( Permissions.CanRunCommand ( user, cmd ) )
            {
                Permissions.CommandAllowed ( user, cmd );

                // Four cases are possible. Enabled with true is an error. Enabled with false
                // disables marriages. Disabled with true enables them. Disabled with false is an
                // error. Only the two branches that change the setting save and reload.
                if ( ZenteZoPlugin.generalSettings.AllowMarriages )
                {
                    if ( trueOrFalse )
                    {
                        Display.Errors.Error ( user, cmd, "Marriages are already enabled on this server." );
                        return;
                    }

                    // The stored general settings are read fresh, edited, saved, and then the
                    // plugin reloads so that ZenteZoPlugin.generalSettings reflects the change.
                    var settings = General.GetModuleSettings ( General.ModuleTypes.GeneralSettings ) as GeneralSettingsStorage;
                    settings.AllowMarriages = false;

                    // The caller is told of the change before SetGeneralSettings and Reload run.
                    Shortcuts.Chat.SendPlayer ( "Marriages are <color=red>disabled</color> on this server.", user, true );

                    General.SetGeneralSettings ( settings, user, cmd );
                    ZenteZoPlugin.Reload ( );
                }
                else
                {
                    if ( trueOrFalse )
                    {
                        // Same read, edit, save and reload sequence as the disable branch, with
                        // the flag set to true.
                        var settings = General.GetModuleSettings ( General.ModuleTypes.GeneralSettings ) as GeneralSettingsStorage;
                        settings.AllowMarriages = true;

                        Shortcuts.Chat.SendPlayer ( "Marriages are now <color=red>enabled</color> on this server!", user, true );

                        General.SetGeneralSettings ( settings, user, cmd );
                        ZenteZoPlugin.Reload ( );
                    }
                    else
                    {
                        Display.Errors.Error ( user, cmd, "Marriages are already disabled on this server." );
                        return;
                    }
                }
            }
            else
            {
                Permissions.CommandRejected ( user, cmd );
            }
        }

        /// <summary>
        /// Lists existing marriages.
        /// </summary>
        /// <param name="user"></param>
        [ChatCommand ( "welbeto-MarriagesList", "Lists existing marriages." )]
        public static void CommandWelbetoMarriagesList ( User user )
        {
            var cmd = "welbeto-MarriagesList";

            if ( Permissions.CanRunCommand ( user, cmd ) )
            {
                Permissions.CommandAllowed ( user, cmd );

                // The listing is gated on ZenteZoPlugin.marriagesEnabled. Marry and Divorce read
                // generalSettings.AllowMarriages instead.
                if ( !ZenteZoPlugin.marriagesEnabled )
                {
                    Shortcuts.Chat.SendPlayer ( "Marriages are disabled on this server.", user, true );
                    return;
                }

                // ToList copies the records into a new list, so the loop below iterates that
                // separate list.
                var marriages = ZenteZoPlugin.marriagesSettings.Marriages.ToList ( );

                if ( marriages != null && marriages.Count > 0 )
                {
                    var sb = new StringBuilder();

                    sb.AppendLine ( "" );
                    // Each row is two columns: the partners' links and the marriage time. Empty
                    // lines pad the panel above and below the header.
                    sb.AppendLine ( Shortcuts.Text.TextDisplayColumn ( "<size=22><u><b>Partners</b></u>", 1, "<u><b>Married since</b></u>", 1 ) );
                    sb.AppendLine ( "" );

                    foreach ( var marriage in marriages )
                    {
                        try
                        {
                            var id1 = marriage.Couple.Key;
                            var id2 = marriage.Couple.Value;
                            // Both partners are looked up by the ids stored in Couple, Key first.
                            var p1 = UserManager.FindUserByID ( id1 );
                            var p2 = UserManager.FindUserByID ( id2 );

                            var ticks = marriage.Date;
                            var dateMarried = "Unable to determine.";

                            // If the stored Date is not a whole number, for example "abc", the row
                            // shows "Unable to determine." instead of a time.
                            if ( long.TryParse ( ticks, out long result ) )
                            {
                                // The en-GB culture fixes English month names and the day, month,
                                // year and 24-hour-time order, whatever the server's culture is.
                                dateMarried = DateTime.FromFileTime ( result ).ToString ( "dd MMMM yyyy HH:mm:ss", new CultureInfo ( "en-GB" ) );
                            }

                            sb.AppendLine ( Shortcuts.Text.TextDisplayColumn ( "<size=22>" + p1.UILink ( ) + " and " + p2.UILink ( ), 1, "<color=yellow>" + dateMarried + "</color></size>", 1 ) );
                        }
                        catch ( Exception ex )
                        {
                            // An exception on any row ends the whole listing. The caller gets the
                            // error with the exception message, and no panel is opened.
                            var msgUnableProcess = "Unable to process data from Marriages.json file.";

                            Display.Errors.Error ( user, cmd, msgUnableProcess, ex.Message, msgUnableProcess, ex.Message );
                            return;
                        }
                    }

                    sb.AppendLine ( "" );

                    // The panel opens only for an online caller. Otherwise the built text is
                    // dropped without a message.
                    if ( Players.IsOnline ( user ) )
                    {
                        // Adding the user's name to the panel key gives each caller their own
                        // panel id.
                        user.Player.OpenCustomPanel ( "Marriages", sb.ToString ( ), "zentezo-marriageslist" + user.Name );
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // Sent when the stored collection holds no records.
                    Shortcuts.Chat.SendPlayerConf ( user, true, "There are currently no marriages." );
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected ( user, cmd );
            }
        }

        #endregion

        #endregion
    }
}
