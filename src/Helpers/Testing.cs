/*
 * Test helpers that populate the server with users, add a home timer, apply preventables to every
 * user, and print timing and thread state to the console. CreateTestingUserSet registers a fixed
 * set of users through CreateTestUser and then logs every known user ordered by Id.
 */
using System.Collections.Generic;
using Eco.Gameplay.Players;
using ZenteZo.Helpers.Shortcuts;
using System.Linq;
using System;
using ZenteZo.Commands;
using System.Threading;
using ZenteZo.Entities;

namespace ZenteZo.Helpers
{
    class Testing
    {

        public static void CreateTestUser (string steamid, string name, string slgid)
        {
            // GetOrCreateUser takes steamid, then slgid, then name, a different order from this
            // method's parameters.
            UserManager.GetOrCreateUser(steamid, slgid, name);
        }

        public static void CreateTestingUserSet ()
        {
            // Most entries supply only a Steam id; the last supplies only an SlgId, so both id
            // kinds are covered.
            CreateTestUser("12345678912345678", "Brian", null);
            CreateTestUser("45678912345567819", "Czad", null);
            CreateTestUser("98765432198765432", "Vermon", null);
            CreateTestUser("78901234567890123", "Robin", null);
            CreateTestUser("10000000000000001", "Bardara", null);
            CreateTestUser("10000000000000002", "Max", null);
            CreateTestUser("10000000000000003", "Halina", null);
            CreateTestUser("10000000000000004", "Roberta", null);
            CreateTestUser("10000000000000005", "Zdzislawa", null);
            CreateTestUser("10000000000000001", "Bobenga", null);
            CreateTestUser("10000000000000006", "Helmuth", null);
            CreateTestUser("10000000000000007", "Jola", null);
            CreateTestUser("10000000000000008", "Kiron", null);
            CreateTestUser("10000000000000009", "Moren", null);
            CreateTestUser("10000000000000010", "Pim", null);
            CreateTestUser("36561197379643555", "stefan", null);
            CreateTestUser("45434654254544725", "bigos", null);
            CreateTestUser("45434654254334725", "Grazyna", null);
            CreateTestUser("45436654254544725", "Marianna", null);
            CreateTestUser("45434789254544725", "Waclaw", null);
            CreateTestUser("45434654254544999", "Olek", null);
            CreateTestUser("55534654254544725", "Bombel", null);
            CreateTestUser(null, "Olgierd", "258745");

            //Print List of Players
            List<User> printList = new List<User>(UserManager.Users.OrderBy(o => o.Id).ToList());
            // Each line shows Id, Name, SteamId and SlgId of every user known to the manager, not
            // only those just created.
            printList.ForEach(x => Text.WriteLine(Text.Con("ID: ", x.Id.ToString(), " Name: ", x.Name, " SteamID: ", x.SteamId, " SlgID: ", x.SlgId), true));               
        }

        public static void CreateHomeTimer (User user, float timeLeft)
        {
            // The timer is added to the shared plugin list already initiated and active, owned by
            // the given user.
            var homeTimer = new TimerHome { Initiated = true, OwnerId = user.Id, TimeLeft = timeLeft, Active = true };
            ZenteZoPlugin.timerHomeList.Add(homeTimer);
        }

        public static void KeepAddingPreventables()
        {
            foreach (User user in UserManager.Users.ToList())
            {                           
                // Every call uses the user with Id 1 as the issuer and the same 0 and 1 arguments
                // for each target user.
                Preventables.CommandWelbetoPreventClaiming(UserManager.FindUserByID(1), user, 0, 1);
                Preventables.CommandWelbetoPreventTreeChop(UserManager.FindUserByID(1), user, 0, 1);
                Preventables.CommandWelbetoPreventClaiming(UserManager.FindUserByID(1), user, 0, 1);
            }
        }

        public static void TickListeners(string whichListener)
        {
            // Prefixes the label with the current time to the millisecond, for example
            // "14:03:07.215 name".
            Console.WriteLine($"{DateTime.Now.ToString("HH:mm:ss.fff")} {whichListener}");
        }

        public static void CheckThreadsStatus(Thread thread)
        {
            Console.WriteLine($"{thread.Name} is alive: {thread.ThreadState}");
        }

    }
}
