/*
 * Reads a user's saved homes from ZenteZoPlugin.UserHomes and builds Home values, using
 * Defaults.defHomeName when no name is given. Home lookups go through GetAllHomes and return null
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Players;
using Eco.Shared.Math;
using Eco.WorldGenerator;
using ZenteZo.Entities;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;

namespace ZenteZo.Helpers;

internal class Homes
{
    public static Home? GetUserHome(User? owner, string? ident = null)
    {
        ident ??= Depository.Defaults.defHomeName;

        try
        {
            // Picks the first home whose name contains ident, ignoring case, so "home" can match
            // "home2". If GetAllHomes returns null, FirstOrDefault throws and the catch returns
            // null.
            Home? home = GetAllHomes(owner).FirstOrDefault(item =>
                item.Key.Contains(ident, StringComparison.OrdinalIgnoreCase)
            ).Value;

            return home ?? null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static Home GetSpawnLocation()
    {
        var homeUnNormalized = WorldGeneratorPlugin.Settings.SpawnLocation;
        return MakeUserHome(homeUnNormalized);
    }

    public static Home MakeUserHome(Vector3 location, string ident = null)
    {
        ident ??= Depository.Defaults.defHomeName;
        return new Home(ident, location);
    }

    public static Dictionary<string, Home> GetAllHomes(User user)
    {
        try
        {
            Dictionary<string, Home> homes = ZenteZoPlugin.UserHomes.GetStorage(user).GetContent().ToDictionary(item => item.Key, item => (Home)item.Value);
            // Empty storage gives null, not an empty dictionary. A stored value that is not a Home
            // makes the cast throw, which also ends in null.
            return homes.Count > 0 ? homes : null;
        }
        catch (Exception)
        {
            Display.Errors.Error(user, "GetAllHomes", "Unable to read UserHomes file.");
            return null;
        }
    }

    public static bool HomeExists(User user, string ident)
    {
        return GetUserHome(user, ident) != null;
    }
}
