/*
 * Keeps the temporary bans held in ZenteZoPlugin.tempBans: it computes expiry times and durations,
 * finds a user's ban of a given type, and clears bans the caller has already judged expired.
 * RemoveExpiredBans drops each given ban from the shared storage. For a ban of type Ban it also
 * takes the user off the server blacklist and saves the user config. It logs every removal, then
 * writes the storage back under tempBansLocker and asks for a reload. No method here compares a
 * ban's times against the clock.
 */
using Eco.Core.Plugins.Interfaces;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using ZenteZo.Depository;
using static ZenteZo.Depository.Defaults;
using ZenteZo.Entities;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using System;
using System.Collections.Generic;
using System.Linq;
using Errors = ZenteZo.Helpers.Display.Errors;
using Text = ZenteZo.Helpers.Shortcuts.Text;

namespace ZenteZo.Helpers
{
    class Bans
    {
        /// <summary>
        /// Uses local server time, not UTC; for example 30 minutes at 10:00 gives 10:30, and a
        /// negative count gives a time already past.
        /// </summary>
        public static DateTime GetExpiration(int minutes)
        {
            return DateTime.Now.AddMinutes(minutes);
        }

        /// <summary>
        /// Plain subtraction, so an expiration earlier than start yields a negative span.
        /// </summary>
        public static TimeSpan GetDuration(DateTime start, DateTime expiration)
        {
            return expiration - start;
        }

        /// <summary>
        /// Matches on ban type and owner id only, so a ban whose time has passed still counts as
        /// active until it is taken out of the list.
        /// </summary>
        public static bool HasActiveBan(BanType type, User user)
        {
            return (ZenteZoPlugin.tempBans.TempBansList.Any(tb => tb.Type == type && tb.OwnerId == user.Id));
        }

        /// <summary>
        /// When several bans share the type and owner, the first in list order is returned; with
        /// none, the result is null.
        /// </summary>
        public static TempBan GetActiveBan(BanType type, User user)
        {
            if(HasActiveBan(type, user) == true)
            {
                return ZenteZoPlugin.tempBans.TempBansList.FirstOrDefault(tb => tb.Type == type && tb.OwnerId == user.Id);
            }
            return null;
        }

        /// <summary>
        /// Reading through a null storage throws, which is logged here and turned into a null
        /// return, so callers must check the result for null.
        /// </summary>
        public static List<TempBan> GetTempBansList()
        {
            try
            {
                return ZenteZoPlugin.tempBans.TempBansList;
            }
            catch (Exception oops)
            {
                Errors.ErrorConsole("Unable to get temp bans list.", null, oops.Message, true);
                return null;
            }
        }

        /// <summary>
        /// bansList must be a different list from the storage's own list, because removing from a
        /// list while a foreach walks it throws, and the outer catch would then end the whole run.
        /// </summary>
        public static void RemoveExpiredBans(List<TempBan> bansList)
        {
            TempBansStorage tempBans = ZenteZoPlugin.tempBans;
            try
            {
                foreach (TempBan ban in bansList)
                {
                    // A ban not present in the storage is still handled below and logged, since
                    // List.Remove only returns false.
                    tempBans.TempBansList.Remove(ban);

                    // Bans of type Ban also lift the user's SLG and Steam IDs from the server blacklist.
                    // Other ban types only leave the list.
                    if (ban.Type == BanType.Ban)
                    {
                        User user = ban.User;
                        // With no user attached, only the list removal and the log line happen.
                        if (user != null)
                        {
                            bool hasSlgId = Players.HasSlgId(user);
                            bool hasSteamId = Players.HasSteamId(user);

                            if (hasSlgId || hasSteamId)
                            {
                                bool steamIdRemoved = false;
                                bool slgIdRemoved = false;

                                // The presence check ignores case, so the entry removed is the one
                                // found, whatever its casing.
                                if (hasSlgId && UserManager.Config.BlackList.Any(i => i.Equals(user.SlgId, StringComparison.OrdinalIgnoreCase)))
                                {
                                    // The flag is set before the removal is tried, so the config
                                    // is still saved when the removal throws.
                                    slgIdRemoved = true;
                                    try
                                    {
                                        UserManager.Config.BlackList.Remove(UserManager.Config.BlackList.First(i => i.Equals(user.SlgId, StringComparison.OrdinalIgnoreCase)));
                                    }
                                    catch (Exception oops)
                                    {
                                        Errors.ErrorConsoleRemoveBlacklist(user.Name, oops);
                                    }
                                }
                                if (hasSteamId && UserManager.Config.BlackList.Any(i => i.Equals(user.SteamId, StringComparison.OrdinalIgnoreCase)))
                                {
                                    steamIdRemoved = true;
                                    try
                                    {
                                        UserManager.Config.BlackList.Remove(UserManager.Config.BlackList.First(i => i.Equals(user.SteamId, StringComparison.OrdinalIgnoreCase)));
                                    }
                                    catch (Exception oops)
                                    {
                                        Errors.ErrorConsoleRemoveBlacklist(user.Name, oops);
                                    }
                                }

                                // The config is saved once per ban, and only when at least one of
                                // the user's ids was found on the blacklist.
                                if (steamIdRemoved || slgIdRemoved)
                                {
                                    try
                                    {
                                        UserManager.Obj.SaveConfig();
                                    }
                                    catch (Exception oops)
                                    {
                                        // A failed save is logged and the loop goes on with the
                                        // next ban.
                                        Errors.ErrorConsoleSavingData("Users.eco", oops, true);
                                    }
                                }
                            }
                        }
                    }

                    // Malformed changes only the wording of the log line.
                    if (ban.Malformed == false)
                    {
                        Text.WriteLine(Text.Con("Removed expired ", ban.Name, " for user ", ban.UserName), true, Log.LogType.Info);
                    }
                    else
                    {
                        Text.WriteLine(Text.Con("Removed malformed ", ban.Name, " for user ", ban.UserName), true, Log.LogType.Info);
                    }
                }

                // The lock covers only the write-back and the reload; the list removals above run
                // outside it.
                lock (ZenteZoPlugin.tempBansLocker)
                {
                    ZenteZoPlugin.TempBans.Set("TempBansModule", tempBans);
                    Text.WriteLine(true, ConsoleColor.Yellow, "Updated temp bans config, issuing configuration reload.", true);
                    Relays.TempBansReload();
                }
            }
            catch (Exception oops)
            {
                // A failure inside the loop stops the remaining bans and skips the write-back,
                // leaving earlier removals only in memory.
                Errors.ErrorConsole("Unable to delete expired bans.", null, oops.Message);
            }
        }
    }
}
