using Eco.Gameplay.Players;
using Eco.Shared.Utils;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using Shortcuts = ZenteZo.Helpers.Shortcuts;
using BanType = ZenteZo.Depository.Defaults.BanType;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZenteZo.EventListeners.Timers
{
    /// <summary>
    /// Drives temporary bans through three static steps: Initializer activates new or file-loaded
    /// bans, Ticker counts down TimeLeft, Triggerer deactivates finished bans and removes dead
    /// ones.
    /// </summary>
    internal class TempBansTimer
    {
        public static void Initializer()
        {
            var init = Bans.GetTempBansList();
            //When temp bans have new items
            bool a = init != null && init.Count > 0;
            // New arrivals are bans with every state flag still false; this is evaluated before
            // the file-load pass below, so bans reset there are not initiated until a later call.
            bool b = a && init.Any(m => m.Initiated == false && m.Active == false && m.LoadedFromFile == false && m.Expired == false);

            //Check here if we have new arrivals (new items that were not processed by the routine yet.
            //When temp bans are loaded from file
            bool c = init != null && init.Count > 0 && init.Any(m => m.LoadedFromFile == true);
            // File-loaded bans are resolved first, each ending as live (LoadedFromFile cleared),
            // expired or malformed, so Triggerer can delete the dead ones.
            if (c)
            {
                //Check for loaded bans from file
                bool malformedExpiry = false;
                var loadedBans = init.FindAll(m => m.LoadedFromFile == true);
                foreach (var ban in loadedBans)
                {
                    // A stored ban whose user no longer resolves is flagged malformed and
                    // inactive, which matches Triggerer's removal filter.
                    if (ban.User == null)
                    {
                        Shortcuts.Text.WriteLine("Loaded stored ban for not existing user, marking for removal.", true);
                        ban.Active = false;
                        ban.Initiated = true;
                        ban.Malformed = true;
                        ban.Expiration = "malformed";
                        continue;
                    }
                    //Convert old format and check if we can parse the correct format
                    bool oldFormatDateParse = DateTime.TryParseExact(ban.Expiration, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime expiration);
                    // Only when the stored text fails the exact "dd.MM.yyyy HH:mm:ss" form is the
                    // digits-only fallback tried, and a success is rewritten in the store format.
                    if (oldFormatDateParse == false)
                    {
                        //Convert from old bugged format where day and month was inverted add 0's and still expiration starts with 0 before day
                        //or if day is < 10 so we get "05.12.2020 12:00:19" with invariant interpretation, just issues with dd that has a 0 in start
                        malformedExpiry = DateTime.TryParseExact(Regex.Replace(ban.Expiration, "[^0-9]", ""), "ddMMyyyyHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out expiration);
                        // malformedExpiry is declared outside the loop and only assigned on this
                        // path, so a true value from an earlier ban carries over to later bans
                        // that parse in the normal format.
                        if (malformedExpiry) ban.Expiration = Shortcuts.Text.FormatDateTimeStore(expiration);
                    }
                    // Expirations from an earlier month or more than seven days ahead are treated
                    // as out of range and expired rather than trusted.
                    if (oldFormatDateParse || malformedExpiry)
                    {
                        //Check if expiration is before the current month or more than 7 days ahead, if so expire
                        if (expiration.Year < DateTime.Now.Year || (expiration.Year == DateTime.Now.Year && expiration.Month < DateTime.Now.Month) || expiration > DateTime.Now.AddDays(7))
                        {
                            ban.TimeLeft = 0;
                            ban.Expired = true;
                            ban.DatesOutOfRange = true;
                        }
                        else ban.TimeLeft = (float)Bans.GetDuration(DateTime.Now, expiration).TotalMilliseconds;
                        // A positive TimeLeft keeps the ban: clearing LoadedFromFile hands it to
                        // the new-arrival path on a later Initializer call.
                        if (ban.TimeLeft > 0)
                        {
                            ban.LoadedFromFile = false;
                            Shortcuts.Text.WriteLine($"Loaded stored {ban.Name} for user {ban.UserName}, that expires on {ban.Expiration}", true);
                        }
                        else if (!ban.DatesOutOfRange)
                        {
                            ban.LoadedFromFile = false;
                            ban.Expired = true;
                            Shortcuts.Text.WriteLine($"Loaded stored expired {ban.Name} for user {ban.UserName} that expired on {ban.Expiration}. Scheduling it for deletion.", true);
                        }
                        else
                        {
                            ban.LoadedFromFile = false;
                            ban.Expired = true;
                            Shortcuts.Text.WriteLine($"Loaded stored {ban.Name} for user {ban.UserName} with expiration date out of range. Scheduling for deletion.", true);
                        }
                        continue;
                    }
                    else
                    {
                        //If we cant parse it, just deactivate it so it wont trigger any timers, disable it, and flag to delete.
                        ban.Active = false;
                        ban.Initiated = true;
                        ban.Malformed = true;
                        Helpers.Display.Errors.ErrorConsoleUnableParseDateBan(ban);
                        continue;
                    }
                }
            }
            // Initiated and Active are set together; Ticker only counts down once some ban is
            // both.
            if (b)
            {

                //Get a list of non-initiated Temps, leaving out the stored ones just found expired
                var temps = init.FindAll(tb => tb.Initiated == false && tb.Expired == false);
                //For each set Initiated
                temps.ForEach(tb => tb.Initiated = true);
                temps.ForEach(tb => tb.Active = true);
                //Write to log that we have item/s
                temps.ForEach(i => Shortcuts.Text.WriteLine($"Initialized {i.Name} for {i.UserName}. Expiration in: {i.Duration.ToString("%d'd '%h'h '%m'm'")}", true));
            }
        }

        /// <summary>
        /// Deactivation runs before removal, so a ban that just hit zero is deactivated and,
        /// matching the second filter on the same pass, removed too.
        /// </summary>
        public static void Triggerer()
        {
            var list = Bans.GetTempBansList();

            // List has more than 0 items and list has an item that has Initiated set to true AND Active true AND TimeLeft 0 or less than 0.
            bool a = list != null && list.Count > 0 && list.Any(m => m.Initiated == true && m.Active == true && m.TimeLeft <= 0);
            // List has items to delete
            bool b = list.Any(m => ((m.Active == false && m.Initiated == true && m.TimeLeft <= 0) || m.Malformed == true || m.Expired == true));
            //At least 1 is active and time gone
            if (a)
            {
                var actives = list.FindAll(m => m.TimeLeft <= 0 && m.Active == true && m.Initiated == true);
                //All are actives and expired
                actives.ForEach(i => i.Active = false);
                foreach (var i in actives)
                {
                    // Only online users of a ban type other than None are told their ban ended;
                    // others are deactivated silently.
                    if (Players.IsOnline(i.OwnerId) && i.Type != BanType.None)
                        Shortcuts.Chat.SendPlayerConf(i.User, false, $"Your {i.Name} has expired. You can start {i.Action} again!");
                }
            }
            if (b)
            {
                var invalids = list.FindAll(m => ((m.Active == false && m.Initiated == true && m.TimeLeft <= 0) || m.Malformed == true || m.Expired == true));
                // Removal receives a copy of the matches, not the list being scanned.
                Bans.RemoveExpiredBans(invalids.ToList());
            }
        }

        public static void Ticker()
        {
            var list = Bans.GetTempBansList();
            // Countdown starts only if some ban is active, but then every initiated ban is
            // decremented, including inactive ones.
            if (list != null && list.Count > 0 && list.Any(m => m.Initiated == true && m.Active == true)) list.Where(m => m.Initiated == true).ForEach(m => m.TimeLeft -= 1000);
        }


    }

}
