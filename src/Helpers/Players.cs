/*
 * Answers questions about a user: which platform id is present, whether they are online, what
 * network address they connect from, and whether they appear in the plugin's accepted-rules list
 * or minting-rights table. The id helpers build on each other, with ReturnPreferredId choosing
 * SteamId over SlgId. FindSameIpUser combines the online user list with ExtractIp to group online
 * players who share an address. WaitKickUserAsync warns a player, waits, then kicks them, and
 * tells the issuing user instead when the target is offline.
 */
using System;
using ZenteZo.Helpers.Shortcuts;
using Eco.Gameplay.Players;
using Eco.Gameplay.Items;
using Eco.Shared.Localization;
using System.Threading.Tasks;
using ZenteZo.Helpers.Display;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using Eco.Gameplay.Skills;

namespace ZenteZo.Helpers
{
    class Players
    {
        /// <summary>
        /// True only when both SteamId and SlgId are null or empty; a user with either id gives
        /// false.
        /// </summary>
        public static bool AreIdsNull (User user)
        {
            bool nullSteam = false;
            bool nullSlg = false;

            if (user.SteamId == null || user.SteamId.Length == 0) { nullSteam = true; };
            if (user.SlgId == null || user.SlgId.Length == 0) { nullSlg = true; };

            if (nullSteam)
            {
                if (nullSlg)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool HasSteamId(User user)
        {
            if (user.SteamId != null && user.SteamId.Length > 0)
            {
                return true;
            }
            return false;
        }

        public static bool HasSlgId(User user)
        {
            if (user.SlgId != null && user.SlgId.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Prefers SteamId, then SlgId, and returns null when both are missing.
        /// </summary>
        public static string ReturnPreferredId(User user)
        {
            if (HasSteamId(user) == true)
            {
                return user.SteamId;
            }
            else if (HasSlgId(user) == true)
            {
                return user.SlgId;
            }
            else if (AreIdsNull(user) == true)
            {
                return null;
            }
            else
            {
                return "";
            }
        }

        public static string ReturnSteamId(User user)
        {
            if (HasSteamId(user) == true)
            {
                string steamid = user.SteamId.ToString();

                return steamid;
            }
            return null;
        }

        public static string ReturnSlgId (User user)
        {
            if (HasSlgId(user) == true)
            {
                string slgid = user.SlgId.ToString();

                return slgid;
            }
            return null;
        }

        public static int ReturnInternalId (User user)
        {
            int userId = user.Id;

            return userId;
        }

        public static bool IsOnline(User user)
        {
            if (UserManager.OnlineUsers.ToList().Contains(user))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// An id with no matching user counts as offline.
        /// </summary>
        public static bool IsOnline(int id)
        {
            User user = UserManager.FindUserByID(id);
            if (user != null)
            {
                if (UserManager.OnlineUsers.ToList().Contains(user))
                {
                    return true;
                }

            }

            return false;
        }

        //Kick User on an asynchronous task out with a delay:
        // **********************************
        public static async Task WaitKickUserAsync (User user, User targetUser, String reason)
        {
            // Passed to ErrorPlayerNotOnline to identify this method when the kick fails.
            string cmd = "WaitKickUserAsync";            
            
            if (IsOnline(targetUser))
            {               
                var informMessage = ("<color=#50C878>ZenteZo</color><br><color=#ffff00>Relog</color> is needed due to " + reason + "<br> <color=#ffff00>Kicking you</color> in 10 seconds.");
                targetUser.Player.PopupOKBoxLoc(FormattableStringFactory.Create("{0}", informMessage));
                // The delay is awaited, so the caller is not blocked for the 10 seconds; the
                // target can disconnect in that time, which is why the kick sits in its own try
                // block and a failure is reported as the player not being online.
                await Task.Delay(10000);
                try
                {
                    UserManager.Kick(user, targetUser, reason);
                    Text.WriteLine(Text.Con(user.Name, " asynchronously kicked ", targetUser.Name, " due to ", reason), true);
                }
                catch (Exception)
                {
                    Errors.ErrorPlayerNotOnline(targetUser, cmd);
                }
            }
            else
            {                
                Chat.SendPlayer(text: ("<color=#50C878>[ZenteZo]:</color> " + targetUser + " is offline. No need to kick for UI update."), user, true);
                Text.WriteLine(Text.Con(targetUser.Name, " is offline, no need to kick for the UI update. Command issued by ", user.Name), true);
            }
        }

        public static string ExtractIp (User user)
        {
            try
            {
                // Takes the text after the first "to " up to the last colon of the connection's
                // string form, so "connection to HOST:PORT" gives "HOST"; any exception, for
                // instance when the user has no client, yields null.
                string conn = user.Client.Connection.ToString();
                int indexOfCut = conn.IndexOf("to ") + "to ".Length;
                int lastIndex = conn.LastIndexOf(":");
                string extractedIp = conn.Substring(indexOfCut, lastIndex - indexOfCut);
                return extractedIp;
                               
            }
            catch(Exception)
            {
                return null;
            }
        }

        public static bool AcceptedRules (User user)
        {
            // Matches the user's internal Id against the saved list of ids that accepted the
            // rules.
            if(ZenteZoPlugin.acceptedRules.AcceptedInternalIDs.Any(u => u.Equals(ReturnInternalId(user))))
            {
                return true;
            }
            return false;
        }

        public static bool HasMintingRights (User user)
        {
            // Only the presence of the Id as a key matters; the stored value is not read here.
            if(ZenteZoPlugin.mintingRightsSettings.MintRightsInternalIDs.ContainsKey(user.Id))
            {
                return true;
            }
            return false;
        }

        public static Dictionary<string, List<int>> FindSameIpUser()
        {
            List<User> onlineUsers = UserManager.OnlineUsers.ToList();
            Dictionary<int, string> dictIPUsers = new Dictionary<int, string>();
            Dictionary<string, List<int>> sameIpDictionary = new Dictionary<string, List<int>>();


            foreach(User onlineUser in onlineUsers)
            {
                // Users whose extracted text does not parse as an IP address, including a null
                // result, are left out.
                if(IPAddress.TryParse(ExtractIp(onlineUser), out IPAddress pingIp))
                {
                    dictIPUsers.Add(onlineUser.Id, Players.ExtractIp(onlineUser));
                }
            }

            // Groups users by address, keeps only addresses used by more than one user, and turns
            // the survivors back into a user id to address map ordered by id.
            var result = dictIPUsers.GroupBy(x => x.Value).Where(x => x.Count() > 1).SelectMany(x => x.Reverse()).OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value);
            
            if(result != null && result.Count > 0)
            {                
                // Inverts that map into address to list of ids; for example users 3 and 7 on one
                // address and user 5 alone on another give a single entry holding [3, 7].
                foreach(KeyValuePair<int,string> item in result)
                {
                    if (sameIpDictionary.ContainsKey(item.Value))
                    {
                        var values = sameIpDictionary.FirstOrDefault(y => y.Key == item.Value).Value;
                        values.Add(item.Key);
                    }
                    else
                    {
                        sameIpDictionary.Add(item.Value, new List<int>() { item.Key });
                    }
                }
            }
            // Returns null instead of an empty dictionary when no address is shared.
            if (sameIpDictionary != null && sameIpDictionary.Count > 0)
            {
                return sameIpDictionary;
            }
            return null;
        }
    }
}
