/*
 * Finds a user's marriage by matching the user's Id against either side of each couple.
 */
using System.Linq;
using Eco.Gameplay.Players;
using ZenteZo.Entities;

namespace ZenteZo.Helpers;

internal class GameplayHelper
{
    public static bool IsMarried(User user)
    {
        return ZenteZoPlugin.marriagesSettings.Marriages.Any(x =>
            x.Couple.Key == user.Id ||
            x.Couple.Value == user.Id
        );
    }

    /// <summary>
    /// First throws InvalidOperationException when the user has no marriage, so check IsMarried
    /// beforehand.
    /// </summary>
    public static Marriage GetMarriage(User user)
    {
        return ZenteZoPlugin.marriagesSettings.Marriages.First(x =>
            x.Couple.Key == user.Id ||
            x.Couple.Value == user.Id
        );
    }
}
