/*
 * Looks up currencies, bank accounts and account owners from the game's currency and bank account
 * managers. Currency lookups match by case-insensitive substring, so IsMultipleCurrency lets a
 * caller detect when a partial name hits more than one currency before relying on
 * GetMatchCurrency. Lookups that find nothing return null rather than throwing or returning an
 * empty collection.
 */
using System.Collections.Generic;
using Eco.Shared.Localization;
using Eco.Gameplay.Players;
using Eco.Gameplay.Items;
using Eco.Shared.Utils;
using Eco.Gameplay.Economy;
using Eco.Simulation.Types;
using Eco.Gameplay.Systems.Tooltip;
using Eco.Core.Utils;
using System.Linq;

namespace ZenteZo.Helpers
{

    // Functions: Return Currency exists operations
    // *************************************************
    class Financial
    {
        public static Currency GetMatchCurrency (string currency)
        {            
            // Returns the first currency whose name contains the input, ignoring case, so a short
            // fragment shared by several currencies resolves to whichever comes first.
            var foundMatch = Singleton<CurrencyManager>.Obj.Currencies.ToList().Find(c => c.CurrencyName.Contains(currency, System.StringComparison.OrdinalIgnoreCase));
            
            if (foundMatch != null)
            {
                return foundMatch;
            }
            return null;
        }

        public static BankAccount GetMatchBankAccount(int Id)
        {
            var foundMatch = Singleton<BankAccountManager>.Obj.All.ToList().Find(a => a.Id.Equals(Id));

            if (foundMatch != null)
            {
                return foundMatch;
            }
            return null;
        }

        public static User GetAccountOwner (int accountId)
        {            
            var allBankAccounts = Singleton<BankAccountManager>.Obj.All.ToList();
            // An account id is first checked against each user's personal account; only when none
            // matches is the account's CreatedBy name compared with user names, so the personal
            // holder wins if both apply.
            var foundPersonalAccount = UserManager.Users.FirstOrDefault(u => u.BankAccount.Id == accountId);
            var foundCompanyAccount = allBankAccounts.FirstOrDefault(v => v.Id == accountId);
            var userIfCompany = UserManager.Users.FirstOrDefault(y => foundCompanyAccount != null && y.Name == foundCompanyAccount.CreatedBy);


            if (foundPersonalAccount != null)
            {
                return foundPersonalAccount;
            }
            else if (foundPersonalAccount == null && userIfCompany != null)
            {
                return userIfCompany;
            }
            return null;
        }

        public static bool IsMultipleCurrency (string currency)
        {
            // Counts every case-insensitive substring match; more than one means GetMatchCurrency
            // would pick just the first of them.
            if ((Singleton<CurrencyManager>.Obj.Currencies.ToList().FindAll(c => c.CurrencyName.Contains(currency, System.StringComparison.OrdinalIgnoreCase)).Count) > 1)
            {
                return true;
            }
            return false;
        }

        public static bool IsCurrencyOnAccount (Currency currency, BankAccount account)
        {
            if(account.CurrencyHoldings.Any(a => a.Value.Currency.Currency == currency))
            {
                return true;
            }
            return false;
        }

        public static bool AnyIsGlobalCurrency()
        {
            if (Singleton<CurrencyManager>.Obj.DefaultCurrency.Currency != null)
            {
                return true;
            }
            return false;
        }

        public static List<BankAccount> GetUserBankAccounts (User targetUser)
        {
            // Collects accounts the user created, matched by name, plus the user's own personal
            // account; returns null, not an empty list, when none qualify.
            List<BankAccount> allValidAccounts = (Singleton<BankAccountManager>.Obj.All.ToList().FindAll(a => a.CreatedBy == targetUser.Name || a.Id == targetUser.BankAccount.Id).ToList());

            if (allValidAccounts != null && allValidAccounts.Count > 0)
            {
                return allValidAccounts;
            }
            return null;
        }
    }
}
