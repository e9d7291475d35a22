using Eco.Gameplay.Economy;
using Eco.Gameplay.Systems.Chat;
using Eco.Gameplay.Systems.TextLinks;
using System.Linq;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using ZenteZo.Helpers.Shortcuts;
using Eco.Gameplay.LegislationSystem.LawLogic.ActionQueries;
using Eco.Gameplay.LegislationSystem.LawLogic.Clauses;
using Eco.Gameplay.LegislationSystem.LawLogic.Fields;
using Eco.Gameplay.LegislationSystem.LawLogic.Results;
using Eco.Gameplay.LegislationSystem.LawLogic;
using Eco.Gameplay.Players;
using Eco.Gameplay.Stats;
using Eco.Gameplay.Items;
using System;

namespace ZenteZo.Commands
{
    /// <summary>
    /// Chat commands that create laws directly, without a vote.
    /// </summary>
    internal class Legal : IChatCommandHandler
    {
        /// <summary>
        /// Builds and force-enacts a law that denies MintCurrency for one named currency.
        /// Credit-type currencies are refused.
        /// </summary>
        [ChatCommand("welbeto-LawBanCurrency", "Issues law preventing specified currency from being minted.")]
        public static void CommandWelbetoBanCurrencyLaw(User user, string currency)
        {
            // Must match the attribute name for permission and error replies.
            string command = "welbeto-LawBanCurrency";
            if (Permissions.CanRunCommand(user, command))
            {
                // Permission granted. The currency is validated next.
                Permissions.CommandAllowed(user, command);

                // Does currency exist?
                if (Financial.GetMatchCurrency(currency) != null)
                {
                    // More then 1 result
                    if (!Financial.IsMultipleCurrency(currency))
                    {
                        // Check if its credits not USD, jscash and labor hours would have to brake economy as well lol.
                        if (Financial.GetMatchCurrency(currency).CurrencyType != Eco.Shared.Items.CurrencyType.Credit)
                        {
                            // Store the match - performance
                            var matchedCurrency = Financial.GetMatchCurrency(currency);

                            // Setup all required elements for law

                            // Title
                            string lawTitle = "Ban Currency " + matchedCurrency.CurrencyName;

                            // Description
                            string lawDescription = $"It is forbidden to mint currency {matchedCurrency.CurrencyName} decreed by {user.Name} on {DateTime.Now}";

                            // The law refers to the currency by its Id rather than its name.
                            Guid guid = matchedCurrency.Id;

                            // The government and the law registry are passed both to the law root
                            // and to ForceAddLaw.
                            var government = Eco.Gameplay.Legislation.Government;
                            // Same registry that is searched for the enacted law below.
                            var laws = Eco.Gameplay.Legislation.Laws;

                            // New Unique rule for each case
                            LawLogicRoot root = new LawLogicRoot(government, laws);
                            {
                                // Set the main head of root - PREVENT action law
                                PreventActionClause action = (PreventActionClause)root.Clauses.Elements[0].SetValue(LawClauseType.PreventAction);

                                // Ensures index 0 exists before it is written to. The loop adds
                                // elements only when the list is empty.
                                while (action.Actions.Elements.Count < 1)
                                {
                                    // Creates the first action slot.
                                    action.Actions.AddElement();
                                }

                                // Select MintCurrency
                                action.Actions.Elements[0].SetValue(PlayerActions.MintCurrency);
                                // Select OneOf mode
                                action.Actions.Elements[0].QueryType.SetValue(QueryType.OneOf);

                                // Select Currency to Ban
                                new CurrencyActionQuery(action.Actions.Elements[0]).Currency.SetValue(guid.ToString());

                                // Set the result as transfer denied.
                                action.Actions.Result.SetValue(LawResultType.TransactionDenied);

                                // ForceAddLaw enacts the law without a vote.
                                Eco.Gameplay.Legislation.Laws.ForceAddLaw(lawTitle, lawDescription, root, null, null, null, government, laws);

                                // Get enacted law, the newest of that title
                                var issuedLaw = Eco.Gameplay.Legislation.Laws.AllNonFailedLaws.LastOrDefault(l => l.Title == lawTitle);

                                // Format message
                                string msg = $"{user} has just enacted " + issuedLaw.UILink();

                                // Send message with signal triggered
                                Eco.Gameplay.Legislation.Signal();

                                // Send law chat msg to every player on server.
                                Chat.SendAll(msg);
                                // issuedLaw is looked up by title; the last match is the law just
                                // enacted, not an earlier one for the same currency.
                                Text.WriteLine(Text.Con(user.Name, " has just enacted ", issuedLaw.Title), true, Log.LogType.Info);
                            }

                        }
                        else
                        {
                            // Credit-type currencies cannot be banned through this command.
                            Errors.ErrorBanCredits(user, command);
                        }
                    }
                    else
                    {
                        // More then 1 result.
                        Errors.ErrorMultipleCurrencies(user, command, currency);
                    }
                }
                else
                {
                    // No currency like that.
                    Errors.ErrorCurrencyNotExist(user, command);
                }

            }
            else
            {
                // Unauthorized callers get a rejection, and no law is created.
                Permissions.CommandRejected(user, command);
            }
        }
    }
}
