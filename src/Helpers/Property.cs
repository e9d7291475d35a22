using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Systems.TextLinks;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;

namespace ZenteZo.Helpers
{
    /// <summary>
    /// Plots and vehicles of a user. The issuer and command name are only used to report errors.
    /// The last bool of the vehicle methods sends the issuer a line per vehicle.
    /// </summary>
    public static class Property
    {
        /// <summary>
        /// Whether the user is among the users admitted to the plot's deed.
        /// </summary>
        public static bool PlotContainsUser(User user, PropertyPlot plot)
        {
            return plot.Deed.AliasSet.Contains(new UserAlias(user));
        }

        /// <summary>
        /// The plots owned by the user, or null when there are none.
        /// </summary>
        public static HashSet<PropertyPlot> GetUserProperty(User issuer, User owner, string command)
        {
            try
            {
                HashSet<PropertyPlot> plots = PropertyManager.AllPlots.Where(p => p.Owner == owner).ToHashSet();
                return plots.Count > 0 ? plots : null;
            }
            catch (Exception ex)
            {
                Errors.Error(issuer, command, "Unable to read the plots of user " + owner.Name, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The vehicles owned by the user; a null owner gives the vehicles nobody owns. Returns
        /// null when they cannot be read.
        /// </summary>
        public static HashSet<PhysicsWorldObject> GetAllUserVehicles(User issuer, User owner, string command)
        {
            try
            {
                return WorldObjectManager.All.ToList().OfType<PhysicsWorldObject>().Where(v => v.OwnerUser == owner).ToHashSet();
            }
            catch (Exception ex)
            {
                Errors.Error(issuer, command, "Unable to read the vehicles of user " + owner?.Name, ex.Message);
                return null;
            }
        }

        public static void UnclaimVehicles(User issuer, User owner, string command, HashSet<PhysicsWorldObject> vehicles, bool feedback)
        {
            foreach (PhysicsWorldObject vehicle in vehicles)
            {
                UnclaimVehicle(issuer, owner, command, vehicle, feedback);
            }
        }

        /// <summary>
        /// Leaves the vehicle without an owner.
        /// </summary>
        public static void UnclaimVehicle(User issuer, User owner, string command, PhysicsWorldObject vehicle, bool feedback)
        {
            try
            {
                vehicle.OwnerUser = null;
                if (feedback)
                {
                    Chat.SendPlayerConf(issuer, true, "Unclaimed vehicle ", vehicle.UILink(), " of ", owner.UILink());
                }
            }
            catch (Exception ex)
            {
                Errors.ErrorUnableUnclaimVehicles(issuer, command, owner, ex);
            }
        }

        /// <summary>
        /// Gives the vehicle to the new owner and names the deed in the feedback; the game server
        /// stand-in keeps no link from a vehicle to a deed, so the deed is not otherwise used.
        /// </summary>
        public static void ClaimVehicle(User issuer, User currentOwner, User newOwner, string command, Deed deed, PhysicsWorldObject vehicle, bool feedback)
        {
            try
            {
                vehicle.OwnerUser = newOwner;
                if (feedback)
                {
                    Chat.SendPlayerConf(issuer, true, "Vehicle ", vehicle.UILink(), " now belongs to ", newOwner.UILink(), " under ", deed.UILinkContent());
                }
            }
            catch (Exception ex)
            {
                Errors.ErrorUnableClaimVehicles(issuer, command, newOwner, ex);
            }
        }
    }
}
