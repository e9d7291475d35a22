/*
 * Provides administrator chat commands that inspect and change the game economy. They list the
 * accounts holding a currency or owned by a player, move balances into the Treasury, wipe
 * currencies, edit account managers, users and owner, create and delete accounts, delete contracts
 * and manage minting rights. Handlers that check permission call Permissions.CanRunCommand with
 * their command string, record the outcome with CommandAllowed or CommandRejected, and report
 * failed checks through Errors before returning early. Currency arguments are resolved with
 * Financial.GetMatchCurrency and refused when IsMultipleCurrency reports the name as ambiguous.
 * Minting-rights changes load module settings through General, save them back and then call
 * ZenteZoPlugin.Reload, whose cached mintingRightsRequired flag and mintingRightsSettings the
 * commands read.
 */
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using Eco.Shared.Localization;
using Eco.Shared.Services;
using Eco.Shared.Utils;
using ZenteZo.Depository;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using General = ZenteZo.Helpers.General;
using Shortcuts = ZenteZo.Helpers.Shortcuts;
using Display = ZenteZo.Helpers.Display;

namespace ZenteZo.Commands
{
    /// <summary>
    /// The game's chat system picks up these handlers through IChatCommandHandler and the
    /// ChatCommand attributes. In each handler the permission check and error reports use the local
    /// cmd string, not the attribute, so renaming a command means changing both to keep them equal.
    /// </summary>
    internal class Finances : IChatCommandHandler
    {

        /// <summary>
        /// Lists every bank account that holds the named currency, together with its ID and amount.
        /// The checks run in this order: permission, currency match, ambiguity, then the empty
        /// result. Only the matching rows reach the caller's chat.
        /// </summary>
        [ChatCommand("welbeto-UserCurrencies", "Lists all bank accounts containing specified currency.")]
        public static void CommandWelbetoViewCurrencies(User user, string currency)
        {
            Currency currencyRdy;
            string cmd = "welbeto-UserCurrencies";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                // A null result means no currency matched. That case is handled by the outer else
                // branch, which returns the currency-not-exist error.
                currencyRdy = Helpers.Financial.GetMatchCurrency(currency);
                if (currencyRdy != null)
                {
                    // The ambiguity check runs only after a match was found. A name that matches
                    // several currencies is therefore refused instead of listing whichever one
                    // GetMatchCurrency returned.
                    if (!Financial.IsMultipleCurrency(currency))
                    {
                        // GetAccountsForCurrency yields tuples, and Item1 is the BankAccount used
                        // below. The list is built once, so the count and the loop see the same
                        // snapshot.
                        var accounts = BankAccountManager.Obj.GetAccountsForCurrency(currencyRdy.Id).ToList();
                        // An empty result produces the not-found error rather than a header
                        // followed by no rows.
                        if (accounts != null && accounts.Count() > 0)
                        {
                            Shortcuts.Chat.SendPlayer("<br>", user);
                            Shortcuts.Chat.SendPlayer($"<size=24>Currency {currencyRdy.UILink()} is present on the following Bank Accounts:</size>", user);
                            accounts.ForEach(a =>
                            {
                                // Each row shows the account link, its numeric ID (the value
                                // DeductAccount takes), and that account's balance of the chosen
                                // currency only.
                                Shortcuts.Chat.SendPlayer($"{a.Item1.UILink()},<color=#ffff00> Account Id:</color> <b><u><size=22>{a.Item1.Id}</size></u></b>,contains: {a.Item1.DisplayAmount(currencyRdy)}", user);
                            });
                        }
                        else if (accounts == null || accounts.Count() <= 0)
                        {
                            // The console gets the plain currency name and the player gets a
                            // clickable UI link. The same pairing is used across this class
                            // whenever Errors.Error takes both messages.
                            string consoleMessage = currencyRdy.CurrencyName + " does not exist on any of the accounts.";
                            string userMessage = currencyRdy.UILink() + " does not exist on any of the accounts.";
                            Errors.Error(user, cmd, consoleMessage, userMessage);
                            return;
                        }
                    }
                    else if (Financial.IsMultipleCurrency(currency))
                    {
                        Errors.ErrorMultipleCurrencies(user, cmd, currency);
                        return;
                    }
                }
                else if (currencyRdy == null)
                {
                    Errors.ErrorCurrencyNotExist(user, cmd);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
        }

        /// <summary>
        /// Shows each of the target player's accounts with every currency it holds, framed by a
        /// header and an end line. A null from GetUserBankAccounts is reported as an error. An
        /// empty list still prints the header and footer with nothing between them.
        /// </summary>
        [ChatCommand("welbeto-UserBankAccounts", "List all user's bank accounts with content.")]
        public static void CommandWelbetoUserBankAccounts(User user, User targetUser)
        {
            string cmd = "welbeto-UserBankAccounts";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                var bankAccounts = Financial.GetUserBankAccounts(targetUser);
                if (bankAccounts != null)
                {
                    Shortcuts.Chat.SendPlayer($"<br>", user);
                    Shortcuts.Chat.SendPlayer($"<size=24>User {targetUser.UILink()} has the following Bank Accounts:</size>", user);
                    foreach (var account in bankAccounts)
                    {
                        Shortcuts.Chat.SendPlayer($"{account.UILink()}, which Id is <b><u>{account.Id}</u></b>", user);
                        Shortcuts.Chat.SendPlayer($"Contains the following <color=green>currencies:</color>", user);
                        // CurrencyHoldings is keyed by Guid. The key is ignored, and the value's
                        // Currency.Currency gives the Currency that DisplayAmount needs.
                        foreach (KeyValuePair<Guid, CurrencyHolding> item in account.CurrencyHoldings)
                        {
                            Shortcuts.Chat.SendPlayer($" * {account.DisplayAmount(item.Value.Currency.Currency)}", user);
                        }
                        // The blank line after each account's holdings separates one account block
                        // from the next in chat.
                        Shortcuts.Chat.SendPlayer($"<br>", user);
                    }
                    Shortcuts.Chat.SendPlayer($"End of accounts list for user {targetUser.UILink()}", user);
                    Shortcuts.Chat.SendPlayer($"<br>", user);
                    return;
                }
                else if (bankAccounts == null)
                {
                    string consoleMesage = "Could not build account list";
                    Errors.Error(user, cmd, consoleMesage);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
        }

        /// <summary>
        /// Moves a fixed amount of one currency from the account with the given ID into the
        /// Treasury. For example, if the account holds 50 and the amount is 30, the account drops
        /// to 20 and the Treasury gains 30. With an amount of 60 the command stops and reports that
        /// the account has only 50. The checks run in order: currency exists, amount, account,
        /// ambiguity, presence, balance.
        /// </summary>
        [ChatCommand("welbeto-DeductAccount", "Deduct X amount of Y currency from z account")]
        public static void CommandWelbetoUserDeductAccount(User user, int accountId, float amount, string currency)
        {
            string cmd = "welbeto-DeductAccount";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                BankAccount foundAccount = Financial.GetMatchBankAccount(accountId);
                Currency foundCurrency = Financial.GetMatchCurrency(currency);
                // The Treasury is the receiving side of every deduction. It is looked up before
                // validation, but nothing touches it until all checks pass.
                BankAccount targetAccount = BankAccountManager.Obj.Treasury();

                if (foundCurrency != null)
                {
                    // Zero and negative amounts are rejected. A negative value would otherwise
                    // turn the paired AddCurrency calls into a transfer out of the Treasury.
                    if (amount <= 0)
                    {
                        string consoleMessage = "Amount must be greater than zero.";
                        Errors.Error(user, cmd, consoleMessage);
                        return;
                    }
                    if (foundAccount == null)
                    {
                        string consoleMessage = "Could not find specified account. Check the ID!";
                        Errors.Error(user, cmd, consoleMessage);
                        return;
                    }
                    // Because the account lookup comes first, a wrong ID is reported before an
                    // ambiguous currency name is.
                    if (foundCurrency != null && Financial.IsMultipleCurrency(currency))
                    {
                        Errors.ErrorMultipleCurrencies(user, cmd, currency);
                        return;
                    }
                    if (!Financial.IsCurrencyOnAccount(foundCurrency, foundAccount))
                    {
                        string consoleMessage = "Specified account does not have any of " + foundCurrency.CurrencyName;
                        string userMessage = "Specified account does not have any of " + foundCurrency.UILink();
                        Errors.Error(user, cmd, consoleMessage, userMessage);
                        return;
                    }
                    // This branch is reached only when the currency is present on the account,
                    // since the previous check returned otherwise.
                    if (Financial.IsCurrencyOnAccount(foundCurrency, foundAccount))
                    {
                        // The balance and the requested amount are compared as floats. An amount
                        // exactly equal to the balance passes and leaves the holding at zero.
                        if (foundAccount.GetCurrencyHolding(foundCurrency).Val < amount)
                        {
                            string consoleMessage = "Specified account has only " + foundAccount.GetCurrencyHolding(foundCurrency).Val.ToString() + " of " + foundCurrency.CurrencyName;
                            string userMessage = $"Not enough money on specified account.";
                            string reason = $"Specified account has only " + foundAccount.GetCurrencyHolding(foundCurrency).Val + " of " + foundCurrency.CurrencyName;
                            Errors.Error(user, cmd, consoleMessage, userMessage, reason);
                            return;
                        }

                        // The debit and the credit use the same amount, so the total in
                        // circulation is unchanged. Only the balance check above stops the debit
                        // from overdrawing the account.
                        foundAccount.AddCurrency(foundCurrency, -amount);
                        targetAccount.AddCurrency(foundCurrency, amount);
                        // The owner is looked up by account ID. If there is no owner, the currency
                        // has already moved but no ledger entry, chat messages or console line are
                        // produced.
                        if (Financial.GetAccountOwner(foundAccount.Id) != null)
                        {
                            // The ledger records the account owner as the user of the transaction,
                            // not the administrator who ran the command.
                            AccountLedger.AddTransaction(foundAccount, targetAccount, Financial.GetAccountOwner(foundAccount.Id), foundCurrency, amount, "Deducted back into Treasury.");
                            Shortcuts.Chat.SendPlayer($"You have been deducted amount of: " + amount + " " + foundCurrency.UILink() + " by " + user.UILink(), Financial.GetAccountOwner(foundAccount.Id));
                            Shortcuts.Chat.SendPlayer($"Above amount has been returned into " + targetAccount.UILink(), Financial.GetAccountOwner(foundAccount.Id));
                            Shortcuts.Chat.SendPlayer($"You have deducted amount of: " + amount + " " + foundCurrency.UILink() + " from " + Financial.GetAccountOwner(foundAccount.Id).UILink(), user);
                            Shortcuts.Chat.SendPlayer($"Above amount has been returned into " + targetAccount.UILink(), user);
                            Shortcuts.Text.WriteLine(Shortcuts.Text.Con(user.Name.ToString(), " has deducted ", amount.ToString(), " from account owned by ", Financial.GetAccountOwner(foundAccount.Id).ToString()));
                            return;
                        }
                    }
                }
                else if (foundCurrency == null)
                {
                    Errors.ErrorCurrencyNotExist(user, cmd);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
        }

        /// <summary>
        /// Empties every backed currency from all of the target player's accounts into the
        /// Treasury. For example, an account holding 12.5 of a backed currency and 3 of an unbacked
        /// one sends the 12.5 and keeps the 3. Each currency is moved inside its own try block, so
        /// one failure does not stop the rest.
        /// </summary>
        [ChatCommand("welbeto-DrainUserBankAccounts", "Drains all bank acounts belonging to specified player into the Treasury.")]
        public static void CommandWelbetoDrainUserBankAccounts(User user, User targetUser)
        {
            string cmd = "welbeto-DrainUserBankAccounts";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                var bankAccounts = Financial.GetUserBankAccounts(targetUser);
                // The Treasury is fetched once and reused as the destination for every transfer in
                // the loops below.
                BankAccount targetAccount = BankAccountManager.Obj.Treasury();
                if (bankAccounts != null && bankAccounts.Count > 0)
                {
                    foreach (var account in bankAccounts)
                    {
                        // Only currencies whose Backed flag is set are collected. Unbacked
                        // holdings are left on the account untouched.
                        List<Currency> currencyList = account.CurrencyHoldings.Select(x => x.Value.Currency.Currency).Where(c => c.Backed).ToList();
                        if (currencyList != null && currencyList.Count > 0)
                        {
                            foreach (var currency in currencyList)
                            {
                                try
                                {
                                    // The whole current balance is read and then moved in full, so
                                    // the holding ends at zero. The same figure is used for the
                                    // debit, the credit and the ledger entry.
                                    float RealBalance = account.GetCurrencyHolding(currency).Val;
                                    account.AddCurrency(currency, -RealBalance);
                                    targetAccount.AddCurrency(currency, RealBalance);
                                    // The ledger records the drained player as the user for each
                                    // transfer.
                                    AccountLedger.AddTransaction(account, targetAccount, targetUser, currency, RealBalance, "Deducted back into Treasury.");
                                    // The administrator gets one confirmation per currency per
                                    // account, and the console gets a matching line just after it.
                                    Shortcuts.Chat.SendPlayerConf(user, true, (Shortcuts.Text.Con("Deducted ", RealBalance.ToString(), " ", currency.UILink(), " from the bank account: ", account.UILink(), " belonging to user: ", targetUser.UILink())));
                                    Shortcuts.Text.WriteLine(true, Shortcuts.Text.Con(user.Name, " deducted ", RealBalance.ToString(), " ", currency.CurrencyName, " from the bank account: ", account.Name, " belonging to user: ", targetUser.Name));
                                }
                                catch (Exception ex)
                                {
                                    Errors.Error(user, cmd, Shortcuts.Text.Con("Unable to drain currency ", currency.UILink(), " from account ", account.UILink(), " belonging to ", targetUser.UILink()));
                                    Errors.ErrorConsole(Shortcuts.Text.Con("Unable to drain currency ", currency.CurrencyName, " from account ", account.Name, " belonging to ", targetUser.Name), null, ex.Message);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when GetUserBankAccounts returns null or an empty list. An account
                    // list whose accounts hold no backed currency gives no message at all.
                    Errors.Error(user, cmd, $"Specified player has no bank accounts with currencies.");
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
        }

        /// <summary>
        /// Takes a non-Personal currency out of circulation by subtracting its full balance from
        /// every account that holds it and crediting nothing anywhere. The checks run in order:
        /// existence, owner, ambiguity, type. Personal currencies are sent to ZeroOutCredits
        /// instead. A successful run is announced to every player.
        /// </summary>
        [ChatCommand("welbeto-ZeroOutCurrency", "Removes currency from circulation.")]
        public static void CommandWelbetoDestroyCurrency(User user, string currency)
        {
            string cmd = "welbeto-ZeroOutCurrency";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                Currency currExists = Helpers.Financial.GetMatchCurrency(currency);
                if (currExists == null)
                {
                    Errors.ErrorCurrencyNotExist(user, cmd);
                    return;
                }
                // Currencies without an owner are refused before any balance is touched.
                if (currExists.Owner == null)
                {
                    Errors.ErrorOvnerlessCurrency(user, cmd);
                    return;
                }
                if (currExists != null && Financial.IsMultipleCurrency(currency))
                {
                    Errors.ErrorMultipleCurrencies(user, cmd, currency);
                    return;
                }
                // The currency is looked up again in CurrencyManager's list, matched by equality
                // with the found currency, and its Id then selects the accounts.
                Currency Notoriety = CurrencyManager.Obj.Currencies.FirstOrDefault(c => c == currExists);
                var accounts = BankAccountManager.Obj.GetAccountsForCurrency(Notoriety.Id);

                // Only the non-Personal path changes balances here. The Personal case drops to the
                // error branch below.
                if (currExists.CurrencyType != CurrencyType.Personal)
                {
                    foreach (var account in accounts)
                    {
                        BankAccount gotAccount = account.Item1;
                        // Each account's balance is read and then subtracted. For example, a
                        // holding of 40 gets AddCurrency(-40) and ends at 0, and no other account
                        // is credited.
                        float RealBalance = gotAccount.GetCurrencyHolding(currExists).Val;
                        gotAccount.AddCurrency(currExists, -RealBalance);
                    }
                    // The announcement goes to all players, and the console logs who removed which
                    // currency by name.
                    Shortcuts.Chat.SendAll("<color=#50C878>[ZenteZo]:</color> " + "<color=#ff0000>"
                                + "Warning: </color>" + "Currency " + currExists.UILink() + " has been removed from circulation by " + user.UILink());
                    Shortcuts.Text.WriteLine(Shortcuts.Text.Con(user.Name.ToString(), " has destroyed currency named ", currExists.CurrencyName.ToString()));
                }
                // After the loop above this test is false for non-Personal currencies, so only the
                // Personal type reaches this error and its pointer to the other command.
                if (currExists.CurrencyType == CurrencyType.Personal)
                {
                    string consoleMessage = $"This currency is of type Personal Credits issued at the game start. Use command /welbeto-ZeroOutCredits.";
                    string userMessage = $"This currency is of type <color=#FFFF00>Personal Credits of " +
                                         $"{currExists.Owner} </color>";
                    string reason = $"Please use command /welbeto-ZeroOutCredits to zero out these.";
                    Display.Errors.Error(user, cmd, consoleMessage, userMessage, reason);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
        }

        /// <summary>
        /// Wipes a Personal-type currency by setting its holding value to zero on every account
        /// that carries it. It works by assigning Val directly rather than through AddCurrency, and
        /// credits nothing elsewhere. It runs the same existence, owner and ambiguity checks as
        /// ZeroOutCurrency. Non-Personal currencies are redirected to that command.
        /// </summary>
        [ChatCommand("welbeto-ZeroOutCredits", "Removes starting credits from circulation.")]
        public static void CommandWelbetoDestroyPersonalCredit(User user, string currency)
        {
            string cmd = "welbeto-ZeroOutCredits";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                Currency currExists = Helpers.Financial.GetMatchCurrency(currency);
                if (currExists == null)
                {
                    Errors.ErrorCurrencyNotExist(user, cmd);
                    return;
                }
                if (currExists.Owner == null)
                {
                    Errors.ErrorOvnerlessCurrency(user, cmd);
                    return;
                }
                if (currExists != null && Financial.IsMultipleCurrency(currency))
                {
                    Errors.ErrorMultipleCurrencies(user, cmd, currency);
                    return;
                }
                Currency CurrDestroy = CurrencyManager.Obj.Currencies.FirstOrDefault(c => c == currExists);
                var accounts = BankAccountManager.Obj.GetAccountsForCurrency(CurrDestroy.Id);

                if (currExists.CurrencyType == CurrencyType.Personal)
                {
                    foreach (var account in accounts)
                    {
                        // Each holding of the currency is set to 0 on every listed account,
                        // whatever its previous balance.
                        accounts.ForEach(a=> a.Item1.GetCurrencyHolding(currExists).Val = 0);
                    }
                    Shortcuts.Chat.SendAll("<color=#50C878>[ZenteZo]:</color> " + "<color=#ff0000>"
                                + "Warning: </color> " + "Currency " +currExists.UILink() +  " has been removed from circulation by " + user.UILink());
                    Shortcuts.Text.WriteLine(Shortcuts.Text.Con(user.Name.ToString(), " has destroyed Personal Credit named ", currExists.CurrencyName.ToString()));
                }
                // Backed and other non-Personal currencies are refused here and sent to
                // ZeroOutCurrency.
                if (currExists.CurrencyType != CurrencyType.Personal)
                {
                    string consoleMessage = $"Please use command /welbeto-ZeroOutCurrency to remove backed currencies.";
                    Display.Errors.Error(user, cmd, consoleMessage);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
            }
        }

        #region Bank account managers
        /// <summary>
        /// Adds the target to the account's manager list. The chat system resolves the account and
        /// user arguments before the handler runs. The command makes no membership check, so the
        /// outcome for a user who is already a manager depends on Managers.Add.
        /// </summary>
        [ChatCommand("welbeto-AddAccountManager", "Adds user as manager to bank account with ID")]
        public static void CommandWelbetoAddAccountManager(User user, BankAccount account, User targetUser)
        {
            string cmd = "welbeto-AddAccountManager";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                // Managers belongs to DualPermissions, the manager half of the account's
                // permissions. Users is the separate list for ordinary account users.
                account.DualPermissions.Managers.Add(targetUser);
                // The caller gets a localized server message with links plus a separate
                // confirmation, and the console logs only the target's name.
                ChatManager.ServerMessageToPlayer(Localizer.Do($"Added {targetUser.UILink()} to {account.UILink()} managers."), user, false, DefaultChatTags.Server, ChatCategory.Local);
                Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"Account manager: ", targetUser.Name.ToString(), " has been added to the account."));
                Shortcuts.Chat.SendPlayerConf(user, true, $"You have added specified account manager to the target account.");
                return;
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }

        /// <summary>
        /// Removes the target from the account's manager list. It mirrors AddAccountManager and
        /// performs no check that the target was a manager.
        /// </summary>
        [ChatCommand("welbeto-RemoveAccountManager", "Removes user as manager from bank account with ID.")]
        public static void CommandWelbetoRemoveAccountManager(User user, BankAccount account, User targetUser)
        {
            string cmd = "welbeto-RemoveAccountManager";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                account.DualPermissions.Managers.Delete(targetUser);
                ChatManager.ServerMessageToPlayer(Localizer.Do($"Removed {targetUser.UILink()} from {account.UILink()} managers."), user, false, DefaultChatTags.Server, ChatCategory.Local);
                Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"Account manager: ", targetUser.Name.ToString(), " has been removed from the account."));
                Shortcuts.Chat.SendPlayerConf(user, true, $"You have removed specified account manager from to the target account.");
                return;
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }
        #endregion

        #region Bank account users
        /// <summary>
        /// Adds the target to the account's ordinary user list, not the manager list. The
        /// confirmation and logging follow the same pattern as the manager commands.
        /// </summary>
        [ChatCommand("welbeto-AddAccountUser", "Adds user to bank account with ID.")]
        public static void CommandWelbetoAddAccountUser(User user, BankAccount account, User targetUser)
        {
            string cmd = "welbeto-AddAccountUser";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                account.DualPermissions.Users.Add(targetUser);
                ChatManager.ServerMessageToPlayer(Localizer.Do($"Added {targetUser.UILink()} to {account.UILink()}"), user, false, DefaultChatTags.Server, ChatCategory.Local);
                Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"Account user: ", targetUser.Name.ToString(), " has been added to the account."));
                Shortcuts.Chat.SendPlayerConf(user, true, $"You have added specified user from to the target account.");
                return;
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }

        /// <summary>
        /// Removes the target from the account's ordinary user list. Manager entries are left
        /// unchanged.
        /// </summary>
        [ChatCommand("welbeto-RemoveAccountUser", "Removes user from bank account with ID.")]
        public static void CommandWelbetoRemoveAccountUser(User user, BankAccount account, User targetUser)
        {
            string cmd = "welbeto-RemoveAccountUser";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                account.DualPermissions.Users.Delete(targetUser);
                ChatManager.ServerMessageToPlayer(Localizer.Do($"Removed {targetUser.UILink()} from {account.UILink()}"), user, false, DefaultChatTags.Server, ChatCategory.Local);
                Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"Account user: ", targetUser.Name.ToString(), " has been deleted from the account."));
                Shortcuts.Chat.SendPlayerConf(user, true, $"You have deleted specified user from the target account.");
                return;
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }
        #endregion

        /// <summary>
        /// Creates a new bank account under the caller's player. The pattern match applies the name
        /// only when Add returns a BankAccount and the name passes IsSet. Otherwise the account is
        /// kept with whatever name Add gave it. No chat confirmation is sent on success.
        /// </summary>
        [ChatCommand("welbeto-CreateAccount", "Creates an account with specified name.")]
        public static void CommandWelbetoCreateAccount(User user, string name = null)
        {
            string cmd = "welbeto-CreateAccount";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (BankAccountManager.Obj.BankAccounts.Add(user.Player) is BankAccount account && name.IsSet())
                {
                    account.SetName(user.Player, name);
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }

        /// <summary>
        /// Deletes an account whatever it still holds. The caller is first added as a manager, so
        /// the account is under the caller's management when Remove is called in the caller's name.
        /// Every holding is set to zero before removal, so the remaining balance is destroyed
        /// rather than moved to the Treasury.
        /// </summary>
        [ChatCommand("welbeto-DeleteAccount", "Deletes an account even if there is still currency on it.")]
        public static void CommandWelbetoDeleteAccount(User user, BankAccount account)
        {
            string cmd = "welbeto-DeleteAccount";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                account.DualPermissions.Managers.Add(user);
                // SetVal(0) is applied to each holding in turn, so every currency on the account
                // reads zero before the account is removed.
                account.CurrencyHoldings.ForEach(x => x.Value.SetVal(0));
                BankAccountManager.Obj.BankAccounts.Remove(user.Player, account);
                Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"SpecifiedBank account has been deleted."));
                Shortcuts.Chat.SendPlayerConf(user, true, $"You have deleted the specified bank account.");
                return;
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }

        /// <summary>
        /// Records the target as the account's creator by setting CreatedBy to the target's name.
        /// Any account whose SpecialAccount is not None is refused with a temporary error, so only
        /// ordinary accounts can be reassigned.
        /// </summary>
        [ChatCommand("welbeto-SetAccountOwner", "Manually set an account creator.")]
        public static void CommandWelbetoSetAccountOwner(User user, BankAccount account, User targetUser)
        {
            string cmd = "welbeto-SetAccountOwner";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (account.SpecialAccount != SpecialAccountType.None)
                {
                    user.Player.SendTemporaryError(Localizer.Do($"Can't make {targetUser.UILink()} the owner of {account.UILink()} for security."));
                    return;
                }
                account.CreatedBy = targetUser.Name;
                ChatManager.ServerMessageToPlayer(Localizer.Do($"{targetUser.UILink()} is now the owner of {account.UILink()} account."), user, false, DefaultChatTags.Server, ChatCategory.Local);
                return;
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }

        /// <summary>
        /// Destroys the contract with the given ID through EconomyManager. Any exception is caught
        /// and reported as the same generic "check the ID" message, without the exception detail.
        /// The log line and confirmation follow only a call that did not throw.
        /// </summary>
        [ChatCommand("welbeto-DeleteContract", "Delte specified contract ID.")]
        public static void CommandWelbetoDeleteContract(User user, int contractID)
        {
            string cmd = "welbeto-DeleteContract";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                try
                {
                    Eco.Gameplay.Economy.EconomyManager.Contracts.DestroyContract(contractID);
                    Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"Player ", user.Name.ToString(), " deleted contract ID: ", contractID.ToString()));
                    Shortcuts.Chat.SendPlayerConf(user, true, $"You have deleted contact ID: ", contractID.ToString());
                }
                catch (Exception)
                {
                    string consoleMessage = $"Check if Contract ID exists and is correct.";
                    Errors.Error(user, cmd, consoleMessage);
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }

        #region Minting Rights

        /// <summary>
        /// Switches the server-wide requirement for minting rights. The requested value is compared
        /// with the plugin's cached mintingRightsRequired. Asking for the current state gives an
        /// error. Asking for the other state loads the general settings, flips
        /// RequireMintingRights, saves and reloads. For example, with the requirement off, passing
        /// true stores true and announces that minting rights are now required.
        /// </summary>
        [ChatCommand("welbeto-MintingRightsRequire", "If set to true, in order to mint currency, minting rights are required.")]
        public static void CommandWelbetoMintingRightsRequire(User user, bool trueOrFalse)
        {
            string cmd = "welbeto-MintingRightsRequire";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (ZenteZoPlugin.mintingRightsRequired)
                {
                    if (trueOrFalse)
                    {
                        string consoleMessage = "Minting Rights requirement is already enabled on this server.";
                        Errors.Error(user, cmd, consoleMessage);
                    }
                    else if (!trueOrFalse)
                    {
                        // Settings are loaded from module storage and only RequireMintingRights is
                        // changed, so the other general settings are saved back as they were
                        // loaded.
                        GeneralSettingsStorage generalSettings = General.GetModuleSettings(General.ModuleTypes.GeneralSettings) as GeneralSettingsStorage;

                        generalSettings.RequireMintingRights = false;

                        Shortcuts.Chat.SendPlayer("Minting Rights are <color=red>no longer required</color> to mint any new currencies!", user, true);


                        // Settings are saved before ZenteZoPlugin.Reload is called, so the reload
                        // runs after the stored value has changed.
                        General.SetGeneralSettings(generalSettings, user, cmd);
                        ZenteZoPlugin.Reload();
                    }
                }
                else
                {
                    if (trueOrFalse)
                    {
                        GeneralSettingsStorage generalSettings = General.GetModuleSettings(General.ModuleTypes.GeneralSettings) as GeneralSettingsStorage;
                        generalSettings.RequireMintingRights = true;

                        Shortcuts.Chat.SendPlayer("Minting Rights are now <color=red>required</color> to mint any new currencies!", user, true);


                        General.SetGeneralSettings(generalSettings, user, cmd);
                        ZenteZoPlugin.Reload();
                    }
                    else if (!trueOrFalse)
                    {
                        string consoleMessage = "Minting Rights requirement is already disabled on this server.";
                        Errors.Error(user, cmd, consoleMessage);
                    }
                }

            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }


        /// <summary>
        /// Grants minting rights to a player after the caller confirms in a popup. If minting
        /// rights are not required or the target already has them, it stops with a message. The
        /// stored entry maps the target's internal ID to a one-entry dictionary of the granter's
        /// internal ID and the grant time as a file-time string. MintingRightsList reads entries in
        /// that same shape.
        /// </summary>
        [ChatCommand("welbeto-MintingRightsGrant", "Grant minting rights.")]
        public async static Task CommandWelbetoMintingRightsGrant(User user, User targetUser, bool informEveryone = true)
        {
            string cmd = "welbeto-MintingRightsGrant";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (!ZenteZoPlugin.mintingRightsRequired)
                {
                    Shortcuts.Chat.SendPlayer("Minting rights are not required on this server. Currency can be minted by anyone.", user, true);
                    return;
                }

                string questionConfirmUser = $"Are you sure you want to <color=yellow>grant</color> <color=orange>" +
                    $" minting rights</color>" +
                    $" to user " + $"{targetUser.UILink()}?";

                string successFullIssuingMintRightsToUser = Shortcuts.Text.Con($"You have <color=green>granted</color> minting rigths to user ",
                                                                     $"{targetUser.UILink()}");


                string successFullIssuingMintRightsToAll = Shortcuts.Text.Con($"User ", $"{targetUser.UILink()}", $" has been <color=green>granted</color> minting rights by ", $"{user.UILink()}");

                string confirmationToTarget = Shortcuts.Text.Con($"{user.UILink()}", $" granted you <color=orange>minting rights!</color>");

                // The existing-rights check comes before the popup, so the caller is not asked to
                // confirm a grant that would change nothing.
                bool hasMintingRights = Players.HasMintingRights(targetUser);
                bool confirmation = false;

                if (hasMintingRights)
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, Shortcuts.Text.Con(targetUser.UILink(), " has minting rights, no need to grant them again!"));
                    Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"User ", targetUser.Name, " has minting rights, no need to grant them again!"));
                    return;
                }
                    
                // An offline caller gets no popup, so confirmation stays false and the command
                // takes the aborted branch below.
                if (Players.IsOnline(user))
                {
                    // The question text is the format's argument, so braces in a name are shown as
                    // typed.
                    confirmation = await user.Player.PopupConfirmBoxLoc(FormattableStringFactory.Create("{0}", questionConfirmUser));
                }
                if (confirmation)
                {
                    try
                    {
                        MintingRightsStorage mintingRights = General.GetModuleSettings(General.ModuleTypes.MintingRightsModule) as MintingRightsStorage;

                        // The timestamp is DateTime.Now as a Windows file-time long stored as a
                        // string. MintingRightsList turns it back into a date with long.TryParse
                        // and DateTime.FromFileTime.
                        mintingRights.MintRightsInternalIDs.Add(Players.ReturnInternalId(targetUser), new Dictionary<int, string>() { { Players.ReturnInternalId(user), DateTime.Now.ToFileTime().ToString() } });
                        mintingRights.MintRightsInternalIDs.OrderBy(key => key.Key);

                        // The modified storage is saved and the plugin reloaded, and only then is
                        // success reported. A failure in any of these steps goes to the catch
                        // block instead.
                        General.SetMintingRightsSettings(mintingRights, user, cmd);
                        ZenteZoPlugin.Reload();

                        if (Players.IsOnline(user))
                        {
                            Shortcuts.Chat.SendPlayerConf(user, true, successFullIssuingMintRightsToUser);
                            // An online caller gets both a chat confirmation and an OK popup with
                            // the same text.
                            user.Player.PopupOKBoxLoc(Shortcuts.Text.Localize(successFullIssuingMintRightsToUser));
                        }

                    
                        Shortcuts.Text.WriteLine(true, Shortcuts.Text.Con(user.Name, " granted mining rights to player ", targetUser.Name));
                        // With informEveryone the whole server gets the announcement and the
                        // target gets no separate message. Without it, only the target is told,
                        // and only if online.
                        if (informEveryone)
                        {
                            Shortcuts.Chat.SendAll(successFullIssuingMintRightsToAll);
                        }
                        else if (Players.IsOnline(targetUser))
                        {
                            Shortcuts.Chat.SendPlayerConf(targetUser, true, confirmationToTarget);
                        }
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorConsoleSavingData("MintingRights.json", ex);
                        Errors.ErrorSavingData(user, cmd);
                    }
                }
                else
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, $"Aborted. You can try accept again at any time.");
                    Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"User ", user.Name, " aborted minting rights grant."));
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }


        /// <summary>
        /// Revokes minting rights after the caller confirms in a popup. It mirrors the grant
        /// command: it stops early when rights are not required or the target has none, then
        /// removes the target's stored entry, saves and reloads.
        /// </summary>
        [ChatCommand("welbeto-MintingRightsRevoke", "Revoke minting rights.")]
        public async static Task CommandWelbetoMintingRightsRevoke(User user, User targetUser, bool informEveryone = true)
        {
            string cmd = "welbeto-MintingRightsRevoke";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);

                if (!ZenteZoPlugin.mintingRightsRequired)
                {
                    Shortcuts.Chat.SendPlayer("Minting rights are not required on this server. Currency can be minted by anyone.", user, true);
                    return;
                }

                string questionConfirmUser = Shortcuts.Text.Con($"Are you sure you want to <color=red>revoke</color> <color=orange>", " minting rights</color>",
                    $" from user ", $"{targetUser.UILink()}?");

                string successFullIssuingMintRightsToUser = Shortcuts.Text.Con($"You have <color=red>revoked</color> minting rigths from user ",
                                                                     $"{targetUser.UILink()}");

                string successFullIssuingMintRightsToAll = Shortcuts.Text.Con($"User ", $"{targetUser.UILink()}", $" has been <color=green>revoked</color> minting rights by ", $"{user.UILink()}");

                string confirmationToTarget = Shortcuts.Text.Con($"{user.UILink()}", $" revoked you <color=orange>minting rights!</color>");

                bool hasMintingRights = Players.HasMintingRights(targetUser);
                bool confirmation = false;

                // A target without rights is reported before any popup, so no empty revocation is
                // confirmed.
                if (!hasMintingRights)
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, Shortcuts.Text.Con(targetUser.UILink(), " does not have minting rights, no need to revoke them!"));
                    Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"User ", targetUser.Name, " does not have minting rights, no need to revoke them!"));
                    return;
                }

                // An offline caller leaves confirmation false, which leads to the aborted message.
                if (Players.IsOnline(user))
                {
                    confirmation = await user.Player.PopupConfirmBoxLoc(FormattableStringFactory.Create("{0}", questionConfirmUser));
                }
                if (confirmation)
                {
                    try
                    {
                        MintingRightsStorage mintingRights = General.GetModuleSettings(General.ModuleTypes.MintingRightsModule) as MintingRightsStorage;

                        // Removing the target's key deletes the whole entry, including who granted
                        // the rights and when.
                        mintingRights.MintRightsInternalIDs.Remove(Players.ReturnInternalId(targetUser));
                        mintingRights.MintRightsInternalIDs.OrderBy(key => key.Key);

                        General.SetMintingRightsSettings(mintingRights, user, cmd);
                        ZenteZoPlugin.Reload();

                        if (Players.IsOnline(user))
                        {
                            Shortcuts.Chat.SendPlayerConf(user, true, successFullIssuingMintRightsToUser);
                            user.Player.PopupOKBoxLoc(Shortcuts.Text.Localize(successFullIssuingMintRightsToUser));
                        }


                        Shortcuts.Text.WriteLine(true, Shortcuts.Text.Con(user.Name, " revoked mining rights from player ", targetUser.Name));
                        // This follows the same broadcast-or-direct rule as the grant: everyone is
                        // told, or only the target if online.
                        if (informEveryone)
                        {
                            Shortcuts.Chat.SendAll(successFullIssuingMintRightsToAll);
                        }
                        else if (Players.IsOnline(targetUser))
                        {
                            Shortcuts.Chat.SendPlayerConf(targetUser, true, confirmationToTarget);

                        }
                    }
                    catch (Exception ex)
                    {
                        Errors.ErrorConsoleSavingData("MintingRights.json", ex);
                        Errors.ErrorSavingData(user, cmd);
                    }
                }
                else
                {
                    Shortcuts.Chat.SendPlayerConf(user, true, $"Aborted.");
                    Shortcuts.Text.WriteLine(Shortcuts.Text.Con($"User ", user.Name, " aborted minting rights revocation."));
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }

  
        /// <summary>
        /// Opens a panel for the caller listing each minting-rights holder, who granted the rights
        /// and when. Data is read from the plugin's cached mintingRightsSettings, not reloaded from
        /// storage. If rights are not required or no entries exist, a chat message is sent instead.
        /// </summary>
        [ChatCommand("welbeto-MintingRightsList", "List players who have been granted minting rights.")]
        public static void CommandWelbetoMintingRightsList(User user)
        {
            string cmd = "welbeto-MintingRightsList";
            if (Permissions.CanRunCommand(user, cmd))
            {
                Permissions.CommandAllowed(user, cmd);
                if (!ZenteZoPlugin.mintingRightsRequired)
                {
                    Shortcuts.Chat.SendPlayer("Minting rights are not required on this server. Currency can be minted by anyone.", user, true);
                    return;
                }
                // The keys are the internal IDs of the players holding rights. They are copied
                // into a list so the loop works on a fixed set.
                var mintingRights = ZenteZoPlugin.mintingRightsSettings.MintRightsInternalIDs.Keys.ToList();

                if(mintingRights != null && mintingRights.Count > 0)
                {
                    StringBuilder customPanel = new StringBuilder();
                    customPanel.AppendLine("");
                    // The header uses the same three-column TextDisplayColumn layout as each row
                    // below, so the columns line up.
                    customPanel.AppendLine((Shortcuts.Text.TextDisplayColumn("<size=22><u><b>User</b></u>", 1, "<u><b>Rights granted by</b></u>", 1, "<u><b>Granted on</b></u></size>")));
                    customPanel.AppendLine("");
                    foreach (int item in mintingRights)
                    {
                        try
                        {
                            // The key found here is the same value as item. Each lookup scans the
                            // cached entries for the current key.
                            int userInternalId = ZenteZoPlugin.mintingRightsSettings.MintRightsInternalIDs.First(m => m.Key == item).Key;
                            // The granter is the first key of the entry's inner dictionary. The
                            // grant command always stores exactly one such key.
                            int userIdWhoIssuedMintingRights = ZenteZoPlugin.mintingRightsSettings.MintRightsInternalIDs.First(m => m.Key == item).Value.Keys.FirstOrDefault();

                            User userSource = UserManager.FindUserByID(userInternalId);
                            User userInitator = UserManager.FindUserByID(userIdWhoIssuedMintingRights);
                            // The timestamp is the first value of the same inner dictionary,
                            // paired with the granter ID above.
                            string fileTime = ZenteZoPlugin.mintingRightsSettings.MintRightsInternalIDs.First(m => m.Key == item).Value.Values.FirstOrDefault();

                            string loIssuedDate = "Unable to determine.";
                            // A value that parses as long is shown as day, full month name, year
                            // and 24-hour time in the en-GB culture. Anything else leaves "Unable
                            // to determine."
                            if (long.TryParse(fileTime, out long lIssued))
                            {
                                loIssuedDate = DateTime.FromFileTime(lIssued).ToString("dd MMMM yyyy HH:mm:ss", new CultureInfo("en-GB"));
                            }

                            customPanel.AppendLine((Shortcuts.Text.TextDisplayColumn("<size=22>" + userSource.UILink(), 1, userInitator.UILink(), 1, $"<color=yellow>{loIssuedDate}</color></size>")));
                        }
                        catch (Exception ex)
                        {
                            string consoleMessage = $"Unable to process data from MintingRights.json file.";
                            Errors.Error(user, cmd, consoleMessage, ex.Message, $"{consoleMessage}", ex.Message);
                            return;
                        }
                    }
                    customPanel.AppendLine("");
                    if (Players.IsOnline(user))
                    {
                        // The panel opens only for an online caller. Its third argument joins a
                        // fixed prefix with the caller's name, so the value differs from caller to
                        // caller.
                        user.Player.OpenCustomPanel("Minting rights list", customPanel.ToString(), "zentezo-mintingrightslist" + user.Name);
                    }
                }
                else
                {
                    // An empty key list gives a chat notice instead of an empty panel.
                    Shortcuts.Chat.SendPlayerConf(user, true, "There are currently no users with minting rights.");
                    return;
                }
            }
            else
            {
                Permissions.CommandRejected(user, cmd);
                return;
            }
        }
        #endregion
    }
}
