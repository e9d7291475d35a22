/*
 * Exercises the plug-in's money commands on the shared test server. Currencies and holdings are
 * set up with the host's `currency` line; balances, the treasury and the ledger are then read from
 * the economy objects, and persisted settings are read from the plug-in's files. Currencies and
 * balances outlive a test, so theories that run once per data row give back what they added. Every
 * change to a server-wide switch, such as the minting-rights requirement or a command's permission
 * level, is undone in a finally block.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Eco.Gameplay;
using Eco.Gameplay.Components;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Mods.TechTree;
using Eco.Shared.Utils;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Jobs 28-33 and 48: money, bank accounts, contracts, minting rights, the currency ban law,
	/// and the rules they rest on (currency matching, credits versus backed currencies).</summary>
	public class FinancesTests
	{
		/// <summary>
		/// Each use calls Login again for the same name.
		/// </summary>
		static User Admin => Login("fin_ann", admin: true);

		/// <summary>
		/// Needs an exact, case-sensitive name and throws through First when there is no match.
		/// Command arguments match more loosely, for example "finopa" finds FinOpal.
		/// </summary>
		static Currency Cur(string name) => CurrencyManager.Obj.Currencies.First(c => c.CurrencyName == name);

		static float Held(BankAccount account, string currency) => account.GetCurrencyHoldingVal(Cur(currency));

		static BankAccount Treasury => BankAccountManager.Obj.Treasury();

		/// <summary>
		/// Copies the list while holding its lock, so asserts work on a fixed array.
		/// </summary>
		static string[] Ledger() { lock (AccountLedger.Transactions) return AccountLedger.Transactions.ToArray(); }

		/// <summary>
		/// Read fresh on each use, so it reflects the last write made by a command.
		/// </summary>
		static string GeneralSettings => File.ReadAllText(ModFile("Config/Settings.json"));

		static string MintingRightsFile => File.ReadAllText(ModFile("Storage/MintingRights.json"));

		/// <summary>Sets the server-wide requirement; also used to put it back.</summary>
		static void RequireRights(bool on) => Say(Admin, $"/welbeto-MintingRightsRequire {on}", "Minting Rights ");

		[Fact]
		public void UserCurrenciesAndBankAccountsListHoldings()
		{
			var ada = Login("fin_ada");
			var bob = Login("fin_bob");
			// "backed" makes the host create a backed currency on first use. Later lines that name
			// the same currency reuse it and only add to the holder, as for fin_bob below.
			Run("currency fin_ada FinOpal 40 backed");
			Run("currency fin_bob FinOpal 10");
			Run("currency fin_ada FinAmber 3 backed");
			// The mark limits WaitMessage and Messages to replies sent after this point.
			int mark = Count(Admin);
			// The lowercase fragment "finopa" finds FinOpal and lists each holder, while FinAmber
			// is left out.
			Say(Admin, "/welbeto-UserCurrencies finopa", $"fin_ada,<color=#ffff00> Account Id:</color> <b><u><size=22>{ada.BankAccount.Id}</size></u></b>,contains: 40 FinOpal");
			WaitMessage(Admin, $"<size=22>{bob.BankAccount.Id}</size></u></b>,contains: 10 FinOpal", mark);

			mark = Count(Admin);
			Say(Admin, "/welbeto-UserBankAccounts fin_ada", "End of accounts list for user fin_ada");
			var lines = Messages(Admin, mark);
			Assert.Contains($"fin_ada, which Id is <b><u>{ada.BankAccount.Id}</u></b>", lines);
			Assert.Contains(" * 40 FinOpal", lines);
			Assert.Contains(" * 3 FinAmber", lines);
		}

		[Fact]
		public void DeductAndDrainMoveMoneyIntoTheTreasury()
		{
			var cy = Login("fin_cy");
			Run("currency fin_cy FinRuby 50 backed");
			Run("currency fin_cy FinJade 8 backed");
			Run("currency fin_cy FinCredCy 100 credit");

			// Moves 20 of the 50 FinRuby: 30 stay with fin_cy and 20 go to the treasury.
			Say(Admin, $"/welbeto-DeductAccount {cy.BankAccount.Id}, 20, FinRuby", "You have deducted amount of: 20 FinRuby from fin_cy");
			WaitMessage(cy, "You have been deducted amount of: 20 FinRuby by fin_ann");
			Assert.Equal(30, Held(cy.BankAccount, "FinRuby"));
			Assert.Equal(20, Held(Treasury, "FinRuby"));
			// The ledger line names the account's user as the one paying, not the admin who ran
			// the command.
			Assert.Contains("fin_cy -> Treasury: 20 FinRuby by fin_cy: Deducted back into Treasury.", Ledger());

			// Draining moves every backed holding: the remaining 8 FinJade and 30 FinRuby. The
			// credit FinCredCy keeps its 100, and the treasury's FinRuby grows to 20 + 30 = 50.
			Say(Admin, "/welbeto-DrainUserBankAccounts fin_cy", "Deducted 8 FinJade from the bank account: fin_cy belonging to user: fin_cy");
			WaitMessage(Admin, "Deducted 30 FinRuby from the bank account: fin_cy");
			Assert.Equal(new float[] { 0, 0, 100 }, new[] { "FinRuby", "FinJade", "FinCredCy" }.Select(c => Held(cy.BankAccount, c)).ToArray());
			Assert.Equal(50, Held(Treasury, "FinRuby"));
			Assert.Equal(8, Held(Treasury, "FinJade"));
			Assert.Contains("fin_cy -> Treasury: 30 FinRuby by fin_cy: Deducted back into Treasury.", Ledger());
			Assert.Contains("fin_cy -> Treasury: 8 FinJade by fin_cy: Deducted back into Treasury.", Ledger());
		}

		[Fact]
		public void ZeroOutCurrencyAndCreditsClearEveryHolder()
		{
			var dot = Login("fin_dot");
			var eli = Login("fin_eli");
			Run("currency fin_dot FinTopaz 12 backed");
			Run("currency fin_eli FinTopaz 5");
			// Every holder is emptied, including a plain holder such as fin_eli, and the treasury
			// receives nothing.
			Say(Admin, "/welbeto-ZeroOutCurrency FinTopaz", "Currency FinTopaz has been removed from circulation by fin_ann", eli);
			Assert.Equal(0, Held(dot.BankAccount, "FinTopaz"));
			Assert.Equal(0, Held(eli.BankAccount, "FinTopaz"));
			Assert.Equal(0, Held(Treasury, "FinTopaz"));

			Run("currency fin_dot FinCredDot 70 credit");
			Run("currency fin_eli FinCredDot 9");
			// ZeroOutCredits is disabled by default and changes no balance until its permission is
			// raised.
			Say(Admin, "/welbeto-ZeroOutCredits FinCredDot", "This command is disabled.");
			Assert.Equal(70, Held(dot.BankAccount, "FinCredDot"));
			try
			{
				Say(Admin, "/welbeto-SetPermission welbeto-ZeroOutCredits, Admin", "This command will remove specified user personal credits!");
				Say(Admin, "/welbeto-ZeroOutCredits FinCredDot", "Currency FinCredDot has been removed from circulation by fin_ann", dot);
				Assert.Equal(0, Held(dot.BankAccount, "FinCredDot"));
				Assert.Equal(0, Held(eli.BankAccount, "FinCredDot"));
			}
			finally
			{
				// Restores the Disabled level; the next assert checks that it was also written to
				// CommandPermissions.json.
				Say(Admin, "/welbeto-SetPermission welbeto-ZeroOutCredits, Disabled", "permission level has been changed to <color=#ffff00>Disabled");
			}
			Assert.Matches("\"welbeto-ZeroOutCredits\",\\s*\"PermissionLevel\": \"Disabled\"", File.ReadAllText(ModFile("Config/CommandPermissions.json")));
		}

		[Fact]
		public void AccountAdministration()
		{
			var fox = Login("fin_fox");
			var gil = Login("fin_gil");
			// This overload waits on a condition, here until an account named FinVault exists.
			Say(Admin, "/welbeto-CreateAccount FinVault", () => BankAccountManager.Obj.All.Any(a => a.Name == "FinVault"));
			var vault = BankAccountManager.Obj.All.First(a => a.Name == "FinVault");
			Assert.Equal("fin_ann", vault.CreatedBy);

			// Managers and users are given by account name here and by id in the next line; both
			// forms are accepted.
			Say(Admin, "/welbeto-AddAccountManager FinVault, fin_fox", "Added fin_fox to FinVault managers.");
			Say(Admin, $"/welbeto-AddAccountUser {vault.Id}, fin_gil", "Added fin_gil to FinVault");
			Assert.Contains(fox, vault.DualPermissions.Managers);
			Assert.Contains(gil, vault.DualPermissions.Users);
			Say(Admin, "/welbeto-RemoveAccountManager FinVault, fin_fox", "Removed fin_fox from FinVault managers.");
			Say(Admin, "/welbeto-RemoveAccountUser FinVault, fin_gil", "Removed fin_gil from FinVault");
			Assert.DoesNotContain(fox, vault.DualPermissions.Managers);
			Assert.DoesNotContain(gil, vault.DualPermissions.Users);

			// Ownership is kept in CreatedBy, and the account then appears in fin_fox's account
			// list.
			Say(Admin, "/welbeto-SetAccountOwner FinVault, fin_fox", "fin_fox is now the owner of FinVault account.");
			Assert.Equal("fin_fox", vault.CreatedBy);
			Say(Admin, "/welbeto-UserBankAccounts fin_fox", $"FinVault, which Id is <b><u>{vault.Id}</u></b>");

			// Creates FinOnyx so Cur can find it and the vault can be given 30.
			Run("currency fin_fox FinOnyx 1 backed");
			vault.AddCurrency(Cur("FinOnyx"), 30);
			// Deleting the vault leaves its 30 FinOnyx neither in the account nor in the treasury.
			Say(Admin, "/welbeto-DeleteAccount FinVault", "You have deleted the specified bank account.");
			Assert.DoesNotContain(vault, BankAccountManager.Obj.All);
			Assert.Equal(0, Held(vault, "FinOnyx"));
			Assert.Equal(0, Held(Treasury, "FinOnyx"));

			// With no name given, the account is named after the admin who created it.
			Say(Admin, "/welbeto-CreateAccount", () => BankAccountManager.Obj.All.Any(a => a.Name == "fin_ann's Account"));
		}

		[Fact]
		public void DeleteContractRemovesItOnce()
		{
			string reply = Run("contract fin haul logs");
			// The host's contract line replies "contract ... has id N", so the last word is the
			// id.
			int id = int.Parse(reply.Substring(reply.LastIndexOf(' ') + 1));
			Say(Admin, $"/welbeto-DeleteContract {id}", $"You have deleted contact ID: {id}");
			Assert.False(EconomyManager.Contracts.All.ContainsKey(id));
			// A second delete of the same id is refused.
			Say(Admin, $"/welbeto-DeleteContract {id}", "Check if Contract ID exists and is correct.");
		}

		[Fact]
		public void MintingRightsRequireGrantListRevoke()
		{
			var ivy = Login("fin_ivy");
			try
			{
				Say(Admin, "/welbeto-MintingRightsRequire true", "Minting Rights are now <color=red>required</color>");
				Assert.Contains("\"RequireMintingRights\": true", GeneralSettings);

				// The trailing false is an extra argument to the grant. The file then maps the
				// grantee's id to the granter's id and a number.
				Say(Admin, "/welbeto-MintingRightsGrant fin_ivy, false", "You have <color=green>granted</color> minting rigths to user fin_ivy");
				WaitMessage(ivy, "fin_ann granted you <color=orange>minting rights!</color>");
				Assert.Matches($"\"{ivy.Id}\": {{\\s*\"{Admin.Id}\": \"\\d+\"", MintingRightsFile);

				string panel = Say(Admin, "/welbeto-MintingRightsList", "Minting rights list");
				Assert.Contains("fin_ivy\tfin_ann\t<color=yellow>", panel);

				Say(Admin, "/welbeto-MintingRightsRevoke fin_ivy", "User fin_ivy has been <color=green>revoked</color> minting rights by fin_ann", ivy);
				// After revoking, the grantee's entry is gone from MintingRights.json.
				Assert.DoesNotMatch($"\"{ivy.Id}\": {{", MintingRightsFile);
			}
			finally
			{
				// Runs whether or not the asserts held, so the requirement is off again for other
				// tests.
				RequireRights(false);
			}
			Assert.Contains("\"RequireMintingRights\": false", GeneralSettings);
		}

		[Fact]
		public void MintNeedsRightsWhileTheyAreRequired()
		{
			var kim = Login("fin_kim");
			Run("currency fin_kim FinCoin 1 backed");
			// Records whether the grant happened, so the finally block revokes only rights that
			// were actually given.
			bool granted = false;
			try
			{
				RequireRights(true);
				int mark = Count(kim);
				// The host's mint line places a new MintObject at the minter and interacts with it
				// once. Without rights the interaction fails and the player is told why.
				Assert.Equal("fin_kim could not mint FinCoin", Run("mint fin_kim FinCoin"));
				WaitMessage(kim, "<color=#ff0000>ERROR</color> Player does not have minting rights!", mark);
				// The refused mint is the last one placed, which is why Last finds it.
				var refused = WorldObjectManager.All.OfType<MintObject>().Last();
				var status = refused.GetComponent<StatusComponent>().Statuses.Single();
				Assert.False(status.Ok);
				Assert.Equal("User fin_kim <color=red>DOES NOT</color> have <color=yellow>minting rights</color>.", status.Message);

				Say(Admin, "/welbeto-MintingRightsGrant fin_kim", "has been <color=green>granted</color> minting rights by fin_ann", kim);
				granted = true;
				// A new mint object succeeds now, giving 1 held from the start plus 1 minted, so 2
				// in all.
				Assert.Equal("fin_kim minted 1 FinCoin", Run("mint fin_kim FinCoin"));
				Assert.Equal(2, Held(kim.BankAccount, "FinCoin"));

				// Only touching the refused mint again refreshes its status line, quietly.
				mark = Count(kim);
				// Interacting with the refused mint again updates its single status to Ok and
				// sends the player no message.
				refused.OnActInteract(new InteractionContext { Player = kim.Player });
				status = refused.GetComponent<StatusComponent>().Statuses.Single();
				Assert.True(status.Ok);
				Assert.Equal("User fin_kim <color=green>has</color> <color=yellow>minting rights</color>.", status.Message);
				Assert.Empty(Messages(kim, mark));
			}
			finally
			{
				if (granted)
					Say(Admin, "/welbeto-MintingRightsRevoke fin_kim", "revoked</color> minting rigths from user fin_kim");
				RequireRights(false);
			}
			// With the requirement off, minting works again without rights.
			Assert.Equal("fin_kim minted 1 FinCoin", Run("mint fin_kim FinCoin"));
		}

		[Fact]
		public void LawBanCurrencyStopsMintingIt()
		{
			var max = Login("fin_max");
			Run("currency fin_max FinLawCoin 1 backed");
			Run("currency fin_max FinLawFree 1 backed");
			Assert.Equal("fin_max minted 1 FinLawCoin", Run("mint fin_max FinLawCoin"));
			// The law bans only the named currency; FinLawFree, created by the same user, can
			// still be minted below.
			Say(Admin, "/welbeto-LawBanCurrency FinLawCoin", "fin_ann has just enacted Ban Currency FinLawCoin", max);
			Assert.Contains(Legislation.Laws.AllNonFailedLaws, l => l.Title == "Ban Currency FinLawCoin");
			Assert.Equal("fin_max could not mint FinLawCoin", Run("mint fin_max FinLawCoin"));
			Assert.Equal("fin_max minted 1 FinLawFree", Run("mint fin_max FinLawFree"));
		}

		[Theory]
		[InlineData("/welbeto-UserCurrencies FinNope", "Could not find specified currency. Check currency name.")]
		[InlineData("/welbeto-UserCurrencies FinGem", "Currency string: FinGem returns multiple currencies. Use more precise name.")]
		[InlineData("/welbeto-DeductAccount 1, 1, FinGem", "Currency string: FinGem returns multiple currencies.")]
		[InlineData("/welbeto-ZeroOutCurrency fingem", "Currency string: fingem returns multiple currencies.")]
		[InlineData("/welbeto-LawBanCurrency FinNope", "Could not find specified currency.")]
		[InlineData("/welbeto-LawBanCurrency FinGem", "Currency string: FinGem returns multiple currencies.")]
		public void UnknownOrAmbiguousCurrencyIsRefused(string command, string error)
		{
			var nia = Login("fin_nia");
			Run("currency fin_nia FinGemA 4 backed");
			Run("currency fin_nia FinGemB 6 backed");
			Say(Admin, command, error);
			Assert.Equal(4, Held(nia.BankAccount, "FinGemA"));
			Assert.Equal(6, Held(nia.BankAccount, "FinGemB"));
			Assert.DoesNotContain(Legislation.Laws.AllNonFailedLaws, l => l.Title.Contains("FinGem"));
			// Negative amounts bring the holdings back to 0. Each data row runs the method again
			// on the same currencies, so without this the next row would find 8 and 12 instead of
			// 4 and 6.
			Run("currency fin_nia FinGemA -4");
			Run("currency fin_nia FinGemB -6");
		}

		[Theory]
		[InlineData("0", "FinPearl", "Amount must be greater than zero.")]
		[InlineData("5.5", "FinPearl", "Specified account has only 5 of FinPearl")]
		[InlineData("1", "FinSunstone", "Specified account does not have any of FinSunstone")]
		public void DeductAccountMistakesMoveNothing(string amount, string currency, string error)
		{
			var oz = Login("fin_oz");
			Run("currency fin_oz FinPearl 5 backed");
			Run("currency fin_ann FinSunstone 2 backed");
			Say(Admin, $"/welbeto-DeductAccount {oz.BankAccount.Id}, {amount}, {currency}", error);
			Assert.Equal(5, Held(oz.BankAccount, "FinPearl"));
			Assert.Equal(0, Held(Treasury, "FinPearl"));
			Run("currency fin_oz FinPearl -5");
		}

		[Fact]
		public void UnknownOrSpecialAccountsAreRefused()
		{
			Login("fin_pam");
			Run("currency fin_pam FinPamCoin 1 backed");
			Say(Admin, "/welbeto-DeductAccount 99999, 1, FinPamCoin", "Could not find specified account. Check the ID!");
			Say(Admin, "/welbeto-AddAccountUser FinNowhere, fin_pam", "Could not find BankAccount with name or ID 'FinNowhere'");
			// The treasury cannot be given an owner, so its CreatedBy stays null.
			Say(Admin, "/welbeto-SetAccountOwner Treasury, fin_pam", "Can't make fin_pam the owner of Treasury for security.");
			Assert.Null(Treasury.CreatedBy);
		}

		[Theory]
		[InlineData("/welbeto-ZeroOutCurrency FinCredQ", "Please use command /welbeto-ZeroOutCredits to zero out these.")]
		[InlineData("/welbeto-LawBanCurrency FinCredQ", "Personal credits cannot be minted, so no need to ban them.")]
		public void CreditsAreNotTreatedAsBackedCurrencies(string command, string error)
		{
			var quin = Login("fin_quin");
			Run("currency fin_quin FinCredQ 7 credit");
			float before = Held(quin.BankAccount, "FinCredQ");
			Say(Admin, command, error);
			Assert.Equal(before, Held(quin.BankAccount, "FinCredQ"));
			Assert.DoesNotContain(Legislation.Laws.AllNonFailedLaws, l => l.Title.Contains("FinCredQ"));
		}

		[Fact]
		public void ZeroOutCreditsRefusesBackedCurrency()
		{
			var ray = Login("fin_ray");
			Run("currency fin_ray FinBackR 6 backed");
			try
			{
				Say(Admin, "/welbeto-SetPermission welbeto-ZeroOutCredits, Admin", "permission level has been changed");
				// Even with the permission raised, ZeroOutCredits refuses a backed currency and
				// points to ZeroOutCurrency.
				Say(Admin, "/welbeto-ZeroOutCredits FinBackR", "Please use command /welbeto-ZeroOutCurrency to remove backed currencies.");
				Assert.Equal(6, Held(ray.BankAccount, "FinBackR"));
			}
			finally
			{
				Say(Admin, "/welbeto-SetPermission welbeto-ZeroOutCredits, Disabled", "permission level has been changed to <color=#ffff00>Disabled");
			}
		}

		[Fact]
		public void MintingRightsMistakes()
		{
			var sam = Login("fin_sam");
			// With the requirement off, granting and listing rights are refused, and so is
			// switching the requirement off again.
			Say(Admin, "/welbeto-MintingRightsGrant fin_sam", "Minting rights are not required on this server. Currency can be minted by anyone.");
			Say(Admin, "/welbeto-MintingRightsList", "Minting rights are not required on this server.");
			Say(Admin, "/welbeto-MintingRightsRequire false", "Minting Rights requirement is already disabled on this server.");
			try
			{
				RequireRights(true);
				Say(Admin, "/welbeto-MintingRightsRequire true", "Minting Rights requirement is already enabled on this server.");
				Say(Admin, "/welbeto-MintingRightsRevoke fin_sam", "fin_sam does not have minting rights, no need to revoke them!");
				// The grant asks for confirmation, which this player declines, so nothing is
				// written to MintingRights.json.
				Admin.Player.ConfirmAnswer = false;
				Say(Admin, "/welbeto-MintingRightsGrant fin_sam", "Aborted. You can try accept again at any time.");
				Assert.DoesNotMatch($"\"{sam.Id}\": {{", MintingRightsFile);
				Admin.Player.ConfirmAnswer = true;
				Say(Admin, "/welbeto-MintingRightsGrant fin_sam", "You have <color=green>granted</color> minting rigths to user fin_sam");
				// Granting again to a holder and revoking from a non-holder are both refused
				// without changing anything.
				Say(Admin, "/welbeto-MintingRightsGrant fin_sam", "fin_sam has minting rights, no need to grant them again!");
				Say(Admin, "/welbeto-MintingRightsRevoke fin_sam", "revoked</color> minting rigths from user fin_sam");
			}
			finally
			{
				// Restores the confirmation answer before the requirement, so later tests see an
				// admin who accepts.
				Admin.Player.ConfirmAnswer = true;
				RequireRights(false);
			}
		}

		[Fact]
		public void PlayersCannotUseMoneyCommands()
		{
			var tia = Login("fin_tia");
			Run("currency fin_tia FinTiaCoin 9 backed");
			// A plain player is denied, and the balance is untouched. The -9 that follows returns
			// it to 0 for later runs.
			Say(tia, "/welbeto-DrainUserBankAccounts fin_tia", "Denied.");
			Assert.Equal(9, Held(tia.BankAccount, "FinTiaCoin"));
			Run("currency fin_tia FinTiaCoin -9");
		}
	}
}
