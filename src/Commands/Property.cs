/*
 * Server chat commands for administering land and vehicle ownership: claiming, unclaiming and
 * transferring plots, editing who is on a deed, sweeping the property of inactive players, queuing
 * room checks, and listing, claiming or transferring vehicles. Each command finds its targets from
 * the issuer's standing position, a user argument or a Helpers.Property query. It then acts
 * through PropertyManager, deed objects or the Helpers.Property routines, and reports back through
 * the chat and error helpers. No state is kept between calls, so every command is a standalone
 * static method. The unclaim-abandoned command chains into the finance command that drains bank
 * accounts, so that step also depends on the issuer passing that command's permission check.
 */
namespace ZenteZo.Commands
{
    #region Usings

    #region System
    using System;
    using System.Linq;
    using System.Text;
    using System.Collections.Generic;
    #endregion

    #region Gameplay
    using Eco.Gameplay.Aliases;
    using Eco.Gameplay.Players;
    using Eco.Gameplay.Objects;
    using Eco.Gameplay.Property;
    using Eco.Gameplay.Systems.Chat;
    using Eco.Gameplay.Rooms;
    using Eco.Gameplay.Environment;
    using Eco.Gameplay.LegislationSystem.Titles;
    using Eco.Gameplay.Systems.TextLinks;
    #endregion

    #region Simulation
    using Eco.Simulation.Time;
    #endregion

    #region Shared
    using Eco.Shared;
    using Eco.Shared.Math;
    using Eco.Shared.Utils;
    using Eco.Shared.Services;
    using Eco.Shared.Networking;
    #endregion

    #region ZenteZo
    using ZenteZo.Helpers;
    using ZenteZo.Helpers.Display;
    using ZenteZo.Helpers.Shortcuts;
    #endregion

    #endregion

    /// <summary>
    /// Holds the commands as static methods marked with ChatCommand. Every one first passes its own
    /// command string, the same one that appears in its attribute, to Permissions.CanRunCommand,
    /// and calls Permissions.CommandRejected when that check fails.
    /// </summary>
    internal class Property : IChatCommandHandler
    {
        #region Claim Plot
        /// <summary>
        /// Gives the plot under the issuer to newOwner, or to the issuer when newOwner is omitted.
        /// There are three outcomes: a missing or unowned plot is claimed, a plot owned by someone
        /// else is released and claimed again, and a plot the target already owns only produces a
        /// message.
        /// </summary>
        [ChatCommand("welbeto-ClaimPlot", "Changes the owner of the plot you stand on to specified user.")]
        public static void CommandWelbetoChangeOwner(User user, User newOwner = null)
        {
            var command = "welbeto-ClaimPlot";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);

                // Example: running the command with no argument gives deedNewOwner = user, so the
                // issuer claims the plot for themselves.
                User deedNewOwner = newOwner is null ? user : newOwner;

                // Find plot user is standing on
                Vector2i TargetPosition = user.Player.Position.XZi;
                // XZi takes the X and Z of the player's position as an integer Vector2i, the same
                // key that GetPlot and every claim and unclaim call below receive.
                var plot = PropertyManager.GetPlot(TargetPosition);

                // Get a deed near user position or create a new one for new owner.
                var fndDeed = PropertyManager.FindNearbyDeedOrCreate(deedNewOwner, TargetPosition);
                // A deed only counts as usable when it exists and has an owner user. Otherwise the
                // branches below fall back to the ForceClaim overload that takes no deed id.
                bool FoundDeedOrCreated = (fndDeed is not null) && (fndDeed.OwnerUser is not null);

                // Plot not found.
                if (plot is null || plot.Owner is null)
                {
                    if (FoundDeedOrCreated)
                    {
                        try
                        {
                            PropertyManager.ForceClaim(fndDeed.Id, deedNewOwner, TargetPosition);
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorUnableClaim(user, command, ex);
                        }
                        // Returning here keeps the deed-less ForceClaim below from running a
                        // second time on the same position.
                        return;
                    }
                    try
                    {
                        PropertyManager.ForceClaim(deedNewOwner, TargetPosition);
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorUnableClaim(user, command, ex);
                    }
                    return;
                }
                // Only when someone other than the target holds the plot is it released and
                // claimed again. If the target already owns it, execution falls through to the
                // message at the end.
                if (plot.Owner!= deedNewOwner)
                {
                    // Found a deed near plot, assign it to new owner.
                    if (FoundDeedOrCreated)
                    {
                        try
                        {
                            // The plot is released before the claim so the new claim starts from
                            // an unowned plot. Both calls share one try block, so if the unclaim
                            // throws, the claim is skipped and the error is reported.
                            PropertyManager.ForceUnclaim(TargetPosition);
                            PropertyManager.ForceClaim(fndDeed.Id, deedNewOwner, TargetPosition);
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorUnableClaim(user, command, ex);
                        }
                        return;

                    }
                    // Create a new deed no matter what and assign it to the new owner.
                    try
                    {
                        // Uses the same unclaim-then-claim order as above. With no usable deed, it
                        // calls the claim overload that takes no deed id.
                        PropertyManager.ForceUnclaim(TargetPosition);
                        PropertyManager.ForceClaim(deedNewOwner, TargetPosition);
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorUnableClaim(user, command, ex);
                    }
                    return;
                }
                // Reached only when the plot exists, has an owner and that owner equals
                // deedNewOwner.
                Helpers.Shortcuts.Chat.SendPlayerConf(user, true, "Target already owns this plot!");
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Add/Remove User of Deed
        /// <summary>
        /// Adds the given user to the deed of the plot under the issuer by adding a UserAlias for
        /// them to the deed's AliasSet, then messages both the issuer and the added user.
        /// </summary>
        [ChatCommand("welbeto-AddToDeed", "welbeto-AddToDeed")]
        public static void CommandWelbetoAddToDeed(User user, User username)
        {
            var command = "welbeto-AddToDeed";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                // A null username makes the command return with no message, after CommandAllowed
                // has already been called.
                if (username is not null)
                {
                    // Target user
                    User target = username;
                    // Target alias
                    Alias alias = new UserAlias(target);

                    // Plot user is standing on.
                    PropertyPlot plot = PropertyManager.GetPlot(user.Player.Position.XZi);

                    // Plot not found.
                    if (plot is null)
                    {
                        // With no plot under the issuer, nothing is added.
                        Errors.ErrorPlotNotExists(user, command);
                        return;
                    }
                    // Add user to deed
                    if (!Helpers.Property.PlotContainsUser(target, plot))
                    {

                        // Add target user to plot deed.
                        plot.Deed.AliasSet.Add(alias);

                        // Message the commanding player.
                        Helpers.Shortcuts.Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> " +
                            $"Player {target} has been added to {plot.Deed.MarkedUpName} deed.", user, true);

                        // Message the target player.
                        if (Players.IsOnline(target))
                        {
                            // The target only gets this message when Players.IsOnline reports them
                            // online. The add itself has already happened either way.
                            Helpers.Shortcuts.Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> " +
                                $"You have been added to {plot.Deed.MarkedUpName} deed, by {user}", target, true);
                        }
                        return;
                    }
                    // Reached when PlotContainsUser finds the target already on the deed, so this
                    // command never adds the same user to the alias set twice.
                    Errors.ErrorPlotHasUser(user, command, target);
                    return;
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }

        /// <summary>
        /// Mirrors the add command: it removes the target's alias from the deed of the plot under
        /// the issuer, but only when PlotContainsUser finds them there.
        /// </summary>
        [ChatCommand("welbeto-RemoveFromDeed", "Removes user from current deed")]
        public static void CommandWelbetoRemoveFromDeed(User user, User username)
        {
            var command = "welbeto-RemoveFromDeed";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);

                // Target User
                User target = username;
                // Target alias
                Alias alias = new UserAlias(target);

                // Plot user is standing on.
                PropertyPlot plot = PropertyManager.GetPlot(user.Player.Position.XZi);

                // With no plot under the issuer, nothing is removed and ErrorPlotNotExists is
                // reported.
                if (plot is null)
                {
                    Errors.ErrorPlotNotExists(user, command);
                    return;
                }
                // Remove user from deed
                if (Helpers.Property.PlotContainsUser(target, plot))
                {

                    // Remove target user from plot deed.
                    plot.Deed.AliasSet.Delete(user?.Player, alias);

                    // Message the commanding player.
                    Helpers.Shortcuts.Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> " +
                        $"Player {target} has been removed from {plot.Deed.MarkedUpName} deed.", user, false);

                    // Message the target player.
                    if (Players.IsOnline(target))
                    {
                        // As with adding, the removed user is only told when they are online.
                        Helpers.Shortcuts.Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> " +
                            $"You have been removed from {plot.Deed.MarkedUpName} deed, by {user}", target, true);
                    }
                    return;
                }
                // Reached when the target is not on the deed, so Delete is only called for a user
                // that PlotContainsUser has found.
                Errors.ErrorPlotNotContainUser(user, command, target);
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Repair All Rooms
        /// <summary>
        /// Queues a room test at the position of every world object rather than checking rooms
        /// directly. The work therefore grows with the number of objects in WorldObjectManager.All.
        /// </summary>
        [ChatCommand("welbeto-RepairAllRooms", "Repairs all broken rooms. Warning: Heavy load on server!")]
        public static void CommandWelbetoRepairAllRooms(User user)
        {
            var command = "welbeto-RepairAllRooms";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);

                WorldObjectManager.All.ForEach(obj => RoomData.QueueRoomTest(obj.Position3i));

                // Sent right after the loop that queues the tests; nothing here waits for their
                // results.
                Helpers.Shortcuts.Chat.SendPlayer($"<color=#50C878>[ZenteZo]:</color> Damaged rooms have been repaired.", user, true);
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Unclaim Plot
        /// <summary>
        /// Releases the plot under the issuer with ForceUnclaim. No ownership check is made here,
        /// so whoever holds the plot loses it.
        /// </summary>
        [ChatCommand("welbeto-Unclaim", "Unlcaims plot you are standing on.")]
        public static void CommandWelbetoUnclaim(User user)
        {
            var command = "welbeto-Unclaim";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);

                try
                {
                    // The success message follows ForceUnclaim inside the try block, so it is only
                    // sent when the unclaim did not throw.
                    PropertyManager.ForceUnclaim(user.Player.Position.XZi);
                    Helpers.Shortcuts.Chat.SendPlayerConf(user, true, "Plot has been unclaimed.");
                }
                catch (Exception ex)
                {
                    Errors.ErrorUnableUnclaim(user, command, ex);
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Unclaim Abandoned
        /// <summary>
        /// Unclaims abandoned land through AdminCommands.UnclaimAbandoned. It then handles every
        /// user inactive longer than `days`: it unclaims their vehicles, drains their bank accounts
        /// and, optionally, appoints them to a title.
        /// </summary>
        [ChatCommand("welbeto-UnclaimAbandoned", "Unclaim plots across the world where the owner hasn't logged in for X days")]
        public static void CommandWelbetoUnclaimAbandoned(User user, float days, bool assignTitle = false, Title title = null)
        {
            var command = "welbeto-UnclaimAbandoned";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                // Values below one are refused. For example, days = 0.5 stops here, while days = 1
                // passes.
                if (days < 1)
                {
                    Errors.Error(user, command, "Inactivity period must be one day or more.");
                    return;
                }
                // When assignTitle is set, a title must also be given. This check is what lets the
                // loop below read title.Appointees without a null title.
                if (assignTitle && title is null)
                {
                    Errors.Error(user, command, $"You must indicate title to be assigned to users.");
                    return;
                }
                HashSet<User> inactive = new ();
                // A user counts as inactive when WorldTime.Seconds minus their LastOnlineTime
                // exceeds TimeUtil.DaysToSeconds(days), strictly greater. For days = 3, a user
                // whose gap equals exactly three days' worth of seconds is left out, while one
                // seen a second earlier is included. ToHashSet fixes the set before
                // AdminCommands.UnclaimAbandoned runs.
                inactive = Eco.Gameplay.Players.UserManager.Users.Where(u => WorldTime.Seconds - u.LastOnlineTime > TimeUtil.DaysToSeconds(days)).ToHashSet();
                try
                {
                    // If this call throws, the error is reported and the per-user vehicle, money
                    // and title steps below still run.
                    AdminCommands.UnclaimAbandoned(user, days);
                }
                catch (Exception ex)
                {
                    Errors.ErrorUnableUnclaim(user, command, ex);
                }
                // Each user goes through three separate try blocks. A failure in one step
                // therefore neither skips that user's remaining steps nor stops the loop over the
                // other users.
                if (inactive is not null && inactive.Count > 0)
                {
                    foreach (var InUser in inactive)
                    {
                        // Unclaim vehicles
                        try
                        {
                            // Vehicles are gathered for each inactive user and only unclaimed when
                            // the list has entries.
                            var vehicles = Helpers.Property.GetAllUserVehicles(user, InUser, command);
                            if (vehicles is not null && vehicles.Count > 0)
                            {
                                Helpers.Property.UnclaimVehicles(user, InUser, command, vehicles, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorUnableUnclaimVehicles(user, command, InUser, ex);
                        }
                        // Drain money
                        try
                        {
                            // Draining requires the issuer to also pass the permission check for
                            // welbeto-DrainUserBankAccounts. Without it, the issuer is told and
                            // the loop moves on to the title step.
                            if (Permissions.CanRunCommand(user, "welbeto-DrainUserBankAccounts"))
                            {
                                Finances.CommandWelbetoDrainUserBankAccounts(user, InUser);
                            }
                            else
                            {
                                Errors.Error(user, command, $"Unable to drain bank accounts of target user, you do not have permissions to run the command!");
                            }
                        }
                        catch (Exception ex)
                        {
                            // The same text goes to the issuer in chat and, together with the
                            // exception message, to the console.
                            var error = "There was an error when draining funds from user bank accounts.";
                            Errors.Error(user, command, error);
                            Errors.ErrorConsole(error, null, ex.Message);
                        }
                        // Assign title
                        try
                        {
                            // Only assign title if title option is set.
                            if (assignTitle && !title.Appointees.Contains(InUser))
                            {
                                // Users already among the title's appointees are skipped, so
                                // running the command again does not appoint anyone twice.
                                title.Appoint(InUser);
                                Helpers.Shortcuts.Chat.SendPlayer(Text.Con("Given title ", title.UILink(), " to user ", InUser.UILink()), user, true);
                                var test = Eco.Shared.Utils.Singleton<TitleManager>.Obj.Titles;
                            }
                        }
                        catch (Exception ex)
                        {
                            Errors.ErrorUnableAssignTitle(user, command, InUser, ex);
                        }
                    }
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Unclaim player property
        /// <summary>
        /// Unclaims every plot that Helpers.Property.GetUserProperty returns for the target, then
        /// announces the count to all players and writes it to the console.
        /// </summary>
        [ChatCommand("welbeto-UnclaimPlayer", "Unclaim specified player's property.")]
        public static void CommandWelbetoUnclaimPlayer(User user, User targetUser)
        {
            var command = "welbeto-UnclaimPlayer";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                HashSet<PropertyPlot> property = Helpers.Property.GetUserProperty(user, targetUser, command);

                // No property to unclaim
                if (property is null)
                {
                    // A null set is treated as nothing to unclaim. An empty but non-null set
                    // carries on and announces 0 plot(s).
                    Helpers.Shortcuts.Chat.SendPlayerConf(user, true, $"{targetUser} does not own any plots that can be unclaimed.");
                    return;
                }

                // Counted before unclaiming, so the announcement reports how many plots the set
                // held at the start.
                var count = property.Count;

                try
                {
                    // Both announcements follow the loop inside the same try block, so they are
                    // skipped whenever an exception reaches the catch.
                    property.ForEach(p => PropertyManager.ForceUnclaim(p.Position));
                    Helpers.Shortcuts.Chat.SendAll($"{user} unclaimed <color=yellow>{count}</color> " +
                        $"plot(s), belonging to {targetUser}",true);
                    Helpers.Shortcuts.Text.WriteLine(true, Text.Con(user.Name," unclaimed ",count.ToString()," belonging to ", targetUser.Name),true);
                }
                catch (Exception ex)
                {
                    Errors.ErrorUnableUnclaim(user, command, ex);
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Transfer All claims
        /// <summary>
        /// Transfers ownership by calling SetOwner on each plot's deed instead of unclaiming and
        /// claiming again, so the existing deeds are kept and only their owner changes.
        /// </summary>
        [ChatCommand("welbeto-TransferAllClaims", "Transfers all land claims from Player A to Player B.")]
        public static void CommandWelbetoTransferAllClaims(User user, User currentOwner, User newOwner)
        {
            var command = "welbeto-TransferAllClaims";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                HashSet<PropertyPlot> property = Helpers.Property.GetUserProperty(user, currentOwner, command);

                if (property is null)
                {
                    Helpers.Shortcuts.Chat.SendPlayerConf(user, true, $"{currentOwner} does not own any property that can be transfered.");
                    return;
                }
                // The count is of plots, not deeds. When several plots share one deed, each
                // counts, and SetOwner is called on that deed once per plot.
                var count = property.Count;
                
                try
                {
                    
                    property.ForEach(x =>
                    {
                        var deed = x.Deed;
                        // Plots without a deed are skipped by the null-conditional call.
                        deed?.SetOwner(newOwner);
                    });
                    Helpers.Shortcuts.Chat.SendAll($"{user} transferred <color=yellow>{count}</color> plot(s), belonging originally to {currentOwner} to their new owner {newOwner}",true);
                    Helpers.Shortcuts.Text.WriteLine(true, Text.Con(user.Name, " transferred ",count.ToString()," belonging to ",currentOwner.Name," to new owner ",newOwner.Name),true);
                }
                catch (Exception ex)
                {
                    Errors.ErrorUnableClaim(user, command, ex);
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion
    
        #region Change Deed Owner
        /// <summary>
        /// Hands the deed of the plot under the issuer to newOwner, falling back to the issuer when
        /// newOwner is omitted.
        /// </summary>
        [ChatCommand("welbeto-ChangeDeedOwner", "Changes the owner of the deed, that issuing player stands on.")]
        public static void CommandWelbetoChangeDeedOwner(User user, User newOwner = null)
        {
            var command = "welbeto-ChangeDeedOwner";

            if (Permissions.CanRunCommand(user, command))
            {
                Permissions.CommandAllowed(user, command);
                var playerpos = user.Player.Position;
                PropertyPlot plot = PropertyManager.GetPlot(playerpos.XZi);

                if (plot is null)
                {
                    Helpers.Display.Errors.ErrorPlotNotExists(user, command);
                    return;
                }
                else
                {
                    User old = plot.Deed.OwnerUser;
                    // Refuses only when the current owner is non-null and equal to newOwner. For
                    // example, if player A owns the deed and newOwner is player A, an error is
                    // shown and nothing changes.
                    if (old is not null && old == newOwner)
                    {
                        Errors.Error(user, command,
                            $"{newOwner.Name} already owns {plot.Deed.Name}", null,
                            $"{newOwner.UILink()} already owns {plot.Deed.UILinkContent()}");
                        return;
                    }

                    // old?.UILink() lets a deed with no current owner reach this message. The
                    // message is sent before SetOwner is attempted.
                    Helpers.Shortcuts.Chat.SendPlayerConf(user, true,
                        Text.Con("Changed the owner of the deed: ",plot.Deed.UILinkContent(),
                        " from ",old?.UILink()," to new owner ",(newOwner ?? user).UILink()));

                    try
                    {
                        // newOwner ?? user matches the fallback used in the message above.
                        plot.Deed.SetOwner(newOwner ?? user);
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorUnableClaim(user, command, ex);
                    }
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion
    
        #region Unclaim Vehicle
        /// <summary>
        /// Finds physics objects within 2 units of the issuer whose OwnerUser is targetUser, then
        /// unclaims each one through Helpers.Property.UnclaimVehicle.
        /// </summary>
        [ChatCommand("welbeto-VehicleUnclaim", "Unclaims vehicle the issuer is standing around.")]
        public static void CommandWelbetoUnclaimVehicle(User user, User targetUser)
        {
            var command = "welbeto-VehicleUnclaim";

            if (Permissions.CanRunCommand(user, command))
            {
                // The radius is measured from user.Position, so the issuer must stand next to the
                // vehicle. Vehicles at the same spot with a different owner are dropped by the
                // OwnerUser filter.
                HashSet<PhysicsWorldObject> VehiclesFound = NetObjectManager.GetObjectsWithin(user.Position, 2f).
                    OfType<PhysicsWorldObject>().Where(v => v.OwnerUser == targetUser).ToHashSet();

                if (VehiclesFound is null || VehiclesFound.Count == 0)
                {
                    Errors.ErrorCannotFindVehiclesSpot(user, command, targetUser);
                    return;
                }
                else if (VehiclesFound is not null && VehiclesFound.Count > 0)
                {
                    // The loop has no braces; its body is the single UnclaimVehicle call that
                    // follows.
                    foreach(var car in VehiclesFound)

                    Helpers.Property.UnclaimVehicle(user, targetUser, command, car, false);
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Claim Vehicle
        /// <summary>
        /// Moves nearby vehicles from currentOwner to newOwner. Each vehicle within 2 units gets
        /// its own new deed for newOwner, is unclaimed from its owner when it has one, and is then
        /// claimed under that deed.
        /// </summary>
        [ChatCommand("welbeto-VehicleClaim", "Claims vehicle of the current owner for the new owner.")]
        public static void CommandWelbetoClaimVehicle(User user, User currentOwner, User newOwner)
        {
            var command = "welbeto-VehicleClaim";

            if (Permissions.CanRunCommand(user, command))
            {
                HashSet<PhysicsWorldObject> VehiclesFound = NetObjectManager.GetObjectsWithin(user.Position, 2f).
                    OfType<PhysicsWorldObject>().Where(v => v.OwnerUser == currentOwner).ToHashSet();

                if (VehiclesFound is null || VehiclesFound.Count == 0)
                {
                    Errors.ErrorCannotFindVehiclesSpot(user, command, currentOwner);
                    return;
                }
                else if (VehiclesFound is not null && VehiclesFound.Count > 0)
                {
                    foreach (var car in VehiclesFound)
                    {
                        // A deed is created for every vehicle, so transferring three vehicles here
                        // creates three deeds.
                        Deed deed = PropertyManager.CreateDeed(newOwner);

                        // This test only matters when currentOwner is null. In that case the
                        // filter above selects vehicles with no owner, and they go straight to
                        // ClaimVehicle without an unclaim.
                        if (car.OwnerUser != null)
                        {
                            Helpers.Property.UnclaimVehicle(user, currentOwner, command, car, false);
                        }
                        Helpers.Property.ClaimVehicle(user, currentOwner, newOwner, command, deed, car, true);
                    }
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Unclaim Player Vehicles
        /// <summary>
        /// Unclaims every vehicle that GetAllUserVehicles returns for the target, then reports how
        /// many there were.
        /// </summary>
        [ChatCommand("welbeto-UnclaimAllPlayerVehicles", "Unclaims all vehicles beloning to specified player.")]
        public static void CommandWelbetoUnclaimPlayerVehicles(User user, User targetUser)
        {
            var command = "welbeto-UnclaimAllPlayerVehicles";

            if (Permissions.CanRunCommand(user, command))
            {
                var vehicles = Helpers.Property.GetAllUserVehicles(user, targetUser, command);

                if (vehicles is null || vehicles.Count ==0)
                {
                    Errors.ErrorCannotFindVehiclesUser(user, command, targetUser);
                    return;
                }

                else if (vehicles is not null && vehicles.Count > 0)
                {
                    Helpers.Property.UnclaimVehicles(user, targetUser, command, vehicles, true);
                    // The number reported is the length of the list handed to UnclaimVehicles, not
                    // a count of confirmed unclaims.
                    Helpers.Shortcuts.Chat.SendPlayer(Text.Con("Affected <color=yellow>", vehicles.Count.ToString(), "</color> vehicles"
                        , " belonging to ", targetUser.UILink()), user, true);
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region List Player Vehicles
        /// <summary>
        /// Builds a panel that lists each vehicle the target owns, with a link to the vehicle and
        /// to its position.
        /// </summary>
        [ChatCommand("welbeto-VehiclesListPlayer", "Lists vehicles belonging to specified player. ")]
        public static void CommandWelbetoVehiclesListPlayer(User user, User targetUser)
        {
            string command = "welbeto-VehiclesListPlayer";

            if (Permissions.CanRunCommand(user, command))
            {
                var vehicles = Helpers.Property.GetAllUserVehicles(user, targetUser, command);

                if (vehicles is null || vehicles.Count == 0)
                {
                    Errors.ErrorCannotFindVehiclesUser(user, command, targetUser);
                    return;
                }
                else if (vehicles is not null && vehicles.Count > 0 && Players.IsOnline(user))
                {
                    StringBuilder sb = new();
                    sb.AppendLine($"{targetUser.UILink()} owns the following vehicles:");
                    sb.AppendLine("");
                    foreach (var vehicle in vehicles)
                    {
                        sb.AppendLine(Text.Con(vehicle.UILink(), " located at ", vehicle.Position.UILink()));
                    }
                    // The third argument ends with the issuer's name, so each issuer's panel is
                    // opened under a different key.
                    user.Player.OpenCustomPanel("Owned Vehicles", sb.ToString(), $"OwnedVehicles{user.Name}");
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region List Vehicles
        /// <summary>
        /// Produces the same listing as VehiclesListPlayer, but for the issuer's own vehicles.
        /// </summary>
        [ChatCommand("welbeto-VehiclesList", "Lists vehicles belonging to player issuing the command.")]
        public static void CommandWelbetoVehiclesList(User user)
        {
            string command = "welbeto-VehiclesList";

            if (Permissions.CanRunCommand(user, command))
            {
                // The issuer is passed as both the caller and the owner whose vehicles are
                // collected.
                var vehicles = Helpers.Property.GetAllUserVehicles(user, user, command);

                if (vehicles is null || vehicles.Count == 0)
                {
                    Errors.ErrorCannotFindVehiclesUser(user, command, user);
                    return;
                }
                else if (vehicles is not null && vehicles.Count > 0 && Players.IsOnline(user))
                {
                    StringBuilder builder = new ();
                    builder.AppendLine($"{user.UILink()} owns the following vehicles:");
                    builder.AppendLine("");
                    foreach (var vehicle in vehicles)
                    {
                        builder.AppendLine(Text.Con(vehicle.UILink(), " located at ", vehicle.Position.UILink()));
                    }
                    user.Player.OpenCustomPanel("Owned Vehicles", builder.ToString(), $"OwnedVehicles{user.Name}");
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region List Unowned Vehicles
        /// <summary>
        /// Passes null as the owner to GetAllUserVehicles and shows the result under the unowned
        /// heading, in an info panel rather than the keyed custom panel.
        /// </summary>
        [ChatCommand("welbeto-VehiclesListUnowned", "Lists unowned vehicles with locations.")]
        public static void CommandWelbetoVehiclesListUnowned(User user)
        {
            string command = "welbeto-VehiclesListUnowned";

            if (Permissions.CanRunCommand(user, command))
            {
                var vehicles = Helpers.Property.GetAllUserVehicles(user, null, command);

                if (vehicles is null || vehicles.Count == 0)
                {
                    // The error helper is given null as the user, matching the null owner used for
                    // the lookup.
                    Errors.ErrorCannotFindVehiclesUser(user, command, null);
                    return;
                }
                else if (vehicles is not null && vehicles.Count > 0 && Players.IsOnline(user))
                {
                    StringBuilder sb = new();
                    sb.AppendLine($"Currently unowned vehicles:");
                    sb.AppendLine("");
                    foreach (var vehicle in vehicles)
                    {
                        sb.AppendLine(Text.Con(vehicle.UILink(), " located at ", vehicle.Position.UILink()));
                    }
                    user.Player.OpenInfoPanel($"Unowned Vehicles", sb.ToString());
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

        #region Transfer all vehicles
        /// <summary>
        /// Moves every vehicle GetAllUserVehicles finds for originalOwner to newOwner, creating one
        /// new deed per vehicle.
        /// </summary>
        [ChatCommand("welbeto-VehiclesTransferAll", "Transfers All Vehicles from player A to player B.")]
        public static void CommandWelbetoVehiclesTransferAll(User user, User originalOwner, User newOwner)
        {
            string command = "welbeto-VehiclesTransferAll";

            if (Permissions.CanRunCommand(user, command))
            {
                var vehicles = Helpers.Property.GetAllUserVehicles(user, originalOwner, command);

                if (vehicles is null || vehicles.Count == 0)
                {
                    Errors.ErrorCannotFindVehiclesUser(user, command, originalOwner);
                    return;
                }
                else if (vehicles is not null && vehicles.Count > 0)
                {
                    foreach (var vehicle in vehicles)
                    {
                        // For each vehicle, the steps run in this order: create the deed, unclaim
                        // from the original owner, then claim under the new deed. Unlike the
                        // nearby-vehicle command, the unclaim here is not conditional on the
                        // vehicle having an owner.
                        Deed deed = PropertyManager.CreateDeed(newOwner);
                        Helpers.Property.UnclaimVehicle(user, originalOwner, command, vehicle, false);
                        Helpers.Property.ClaimVehicle(user, originalOwner, newOwner, command, deed, vehicle, true);
                    }
                    // The count reported is the length of the list gathered at the start, taken
                    // after the loop has finished.
                    Helpers.Shortcuts.Chat.SendPlayer(Text.Con("Transferred ownership of <color=yellow>", vehicles.Count.ToString(), "</color> vehicles"
                        , " from ",originalOwner.UILink()," to ", newOwner.UILink()), user, true);
                }
                return;
            }
            Permissions.CommandRejected(user, command);
            return;
        }
        #endregion

    }
}
