/*
 * Checks the home-teleport commands end to end by driving a running server: each test logs in
 * users, sends chat commands with Say, moves players with Run, then checks replies, player
 * positions, balances and the JSON files the mod writes. Settings are read straight from
 * Config/Settings.json through HomeSettings, so a check sees what the mod last saved. Cooldown
 * tests run inside WithHomeTimer, and every test that changes a setting, the default currency, a
 * permission or the spawn restores it in a finally block, because all tests share one server. One
 * test starts two separate server processes on the same folder to check what persists.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Players;
using Eco.WorldGenerator;
using Newtonsoft.Json.Linq;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Jobs 22-24: homes, the home-teleport cooldown and costs, spawn; then the cooldown and
	/// cost rules. Tests that change a home setting put it back.</summary>
	public class HomesTests
	{
		static User Admin => Login("homes_ann", admin: true);

		/// <summary>
		/// Re-reads the HomeTeleportModule section from disk on every access, so two reads taken
		/// around a command show whether that command saved anything.
		/// </summary>
		static JToken HomeSettings => Login("homes_ann", admin: true) == null ? null : JObject.Parse(File.ReadAllText(ModFile("Config/Settings.json")))["HomeTeleportModule"];

		/// <summary>
		/// Polls until the position text matches, because teleports land asynchronously; the
		/// failure message gives both the wanted and the actual place.
		/// </summary>
		static void At(User user, string position) => Eventually(() => user.Position.ToString() == position, $"{user.Name} at {position}, is at {user.Position}");

		/// <summary>Turns the cooldown on for the body (it is on by default) and puts it back.</summary>
		static void WithHomeTimer(Action body)
		{
			// An enable that succeeds answers with "You have …", which means the timer had been
			// off; only in that case is it switched off again afterwards.
			bool wasOff = Say(Admin, "/welbeto-HomeTimerEnable", "home teleport cooldown timer").Contains("You have");
			try
			{
				body();
			}
			finally
			{
				if (wasOff)
					Say(Admin, "/welbeto-HomeTimerDisable", "disabled");
			}
		}

		[Fact]
		public void SetHomeKeepsThePlaceAndGoHomeMovesThePlayerBack()
		{
			var bea = Login("homes_bea");
			// Asked before any SetHome, so the player has no home yet and GoHome must refuse.
			Say(bea, "/welbeto-GoHome", "You don't have home location set yet!");
			Run("move homes_bea 10 20");
			Say(bea, "/welbeto-SetHome", "You have successfully saved your home location.");
			// Homes are stored per player under their SteamId, with the plain SetHome kept under
			// the "default" key.
			string file = ModFile($"Storage/UserHomes/{bea.SteamId}.json");
			Assert.Equal(10, (float)JObject.Parse(File.ReadAllText(file))["default"]["Location"]["x"]);

			Run("move homes_bea 300 400");
			// A plain SetHome must not overwrite an existing home, so after moving to (300, 400)
			// the stored z stays 20.
			Say(bea, "/welbeto-SetHome", "Your home location is already set!");
			Assert.Equal(20, (float)JObject.Parse(File.ReadAllText(file))["default"]["Location"]["z"]);
			// Y is 50 in every position these tests expect after a move.
			Say(bea, "/welbeto-GoHome", () => bea.Position.ToString() == "(10, 50, 20)");
			Run("move homes_bea 30 40");
			// Passing true overwrites the saved home, so z becomes 40.
			Say(bea, "/welbeto-SetHome true", "You have successfully saved your home location.");
			Assert.Equal(40, (float)JObject.Parse(File.ReadAllText(file))["default"]["Location"]["z"]);
		}

		/// <summary>Issue 18: the home and the amounts set by HomeCaloriesAmount and HomeCostAmount are
		/// read back by a second start.</summary>
		[Fact]
		public void HomeAndItsCostAmountsSurviveARestart()
		{
			// A fresh folder gives both process starts the same storage and config, with nothing
			// left over from the shared server.
			string folder = Path.Combine(Path.GetTempPath(), "zentezo-homes-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// HomeRequireCost is sent twice: the first attempt comes before a global currency
			// exists and is refused, and the second, after globalcurrency, takes effect.
			string first = StartProcess(folder, string.Join("\n",
				"login homes_cat admin",
				"homes_cat: /welbeto-HomeRequireCost true",
				"currency homes_cat HomesGold 100",
				"globalcurrency HomesGold",
				"homes_cat: /welbeto-HomeRequireCost true",
				"homes_cat: /welbeto-HomeCostAmount 17",
				"homes_cat: /welbeto-HomeRequireCalories true",
				"homes_cat: /welbeto-HomeCaloriesAmount 321",
				"move homes_cat 10 20",
				"homes_cat: /welbeto-SetHome", ""));
			Assert.Contains("[to homes_cat] <color=#50C878>[ZenteZo]:</color> <color=#ff0000>ERROR</color> To use <color=yellow>monetary cost</color>", first);
			Assert.Contains("Successfully set calories cost to <color=yellow> 321", first);
			Assert.Contains("You have successfully saved your home location.", first);

			// The second start gets no cost commands, so the 321 calories and 17 HomesGold it
			// charges, and its refusal to replace the home, can only come from what the first
			// start saved.
			string second = StartProcess(folder, string.Join("\n",
				"login homes_cat admin",
				"currency homes_cat HomesGold 100",
				"globalcurrency HomesGold",
				"move homes_cat 70 70",
				"homes_cat: /welbeto-GoHome",
				"homes_cat: /welbeto-SetHome",
				"sleep 1", ""));
			Assert.Contains("[to homes_cat] <color=#50C878>[ZenteZo]:</color> Spent <color=red>321</color>  calories due to travelling.", second);
			Assert.Contains("You have paid <color=red>17HomesGold</color> for home teleport service.", second);
			Assert.Contains("Your home location is already set!", second);
		}

		[Fact]
		public void CooldownBlocksASecondGoHomeUntilItIsReset()
		{
			var dan = Login("homes_dan");
			Run("move homes_dan 5 5");
			Say(dan, "/welbeto-SetHome", "successfully saved");
			WithHomeTimer(() =>
			{
				// Before any GoHome the cooldown is zero, so resetting it has nothing to do.
				Say(Admin, "/welbeto-HomeTimerReset homes_dan", "This user's home teleport cooldown is already at zero. Nothing to reset.");
				GoHomeAndStartCooldown(dan, 1);
				Run("move homes_dan 50 50");
				// The cooldown is running, so this GoHome is refused and the player stays at (50,
				// 50, 50), which At confirms.
				Say(dan, "/welbeto-GoHome", "You can travel home again in <color=yellow>");
				At(dan, "(50, 50, 50)");

				Say(Admin, "/welbeto-HomeTimerReset homes_dan", "Home teleport cooldown timer for user homes_dan has been reset.");
				WaitMessage(dan, "homes_ann has reset your home teleport cooldown timer.");
				// Each reset must let GoHome through at once; the n passed in rises 1, 2, 3
				// because the console keeps every earlier "initiated" line.
				GoHomeAndStartCooldown(dan, 2);

				// The reply lists the users it affected, and homes_dan must be among them.
				Assert.Contains("homes_dan ", Say(Admin, "/welbeto-HomeTimerResetAll", "All running home teleports cooldown timers have been reset, affected users: "));
				WaitMessage(dan, "User: homes_ann has reset your home teleport timer.");
				GoHomeAndStartCooldown(dan, 3);
			});
		}

		/// <summary>Moves the player away, sends them home and waits for the n-th cooldown of theirs to start.</summary>
		static void GoHomeAndStartCooldown(User user, int n)
		{
			Run($"move {user.Name} 50 50");
			Say(user, "/welbeto-GoHome", () => user.Position.ToString() == "(5, 50, 5)");
			// Counts matches in the whole server console, so n is how many cooldowns this user has
			// started in total, not just since this call.
			Eventually(() => Regex.Matches(Server.Console, $"Command Timer /welbeto-GoHome for user: {user.Name} initiated.").Count >= n, "the cooldown to start");
		}

		[Fact]
		public void CooldownRunsOutAfterTheSetMinutes()
		{
			var eli = Login("homes_eli");
			Run("move homes_eli 5 5");
			Say(eli, "/welbeto-SetHome", "successfully saved");
			WithHomeTimer(() =>
			{
				// The current value is saved so the finally block can put it back.
				float minutes = (float)HomeSettings["TimerMinutes"];
				Say(Admin, "/welbeto-SetHomeTimer 0.2", "You have set home teleport <color=yellow>cooldown timer</color> to <color=white>0.2</color> minutes.");
				try
				{
					Assert.Equal(0.2f, (float)HomeSettings["TimerMinutes"]);
					GoHomeAndStartCooldown(eli, 1);
					Run("move homes_eli 50 50");
					// 0.2 minutes is 12 seconds, so the time left shown just after the cooldown
					// starts begins with "0m 1".
					Say(eli, "/welbeto-GoHome", "You can travel home again in <color=yellow>0m 1");
					// The 16 allowed here is above the 12-second cooldown, so the timer can end
					// before the wait runs out.
					Eventually(() => Server.Console.Contains("Deactivating /welbeto-GoHome command Timer for user: homes_eli"), "the cooldown to run out", 16);
					Say(eli, "/welbeto-GoHome", () => eli.Position.ToString() == "(5, 50, 5)");
				}
				finally
				{
					// Written back with minutes formatted as the reply prints them, so the reply
					// check matches that same number.
					Say(Admin, $"/welbeto-SetHomeTimer {minutes}", "home teleport <color=yellow>cooldown timer</color> to <color=white>" + minutes);
				}
			});
		}

		[Theory]
		[InlineData("/welbeto-SetHomeTimer 0.1", "Wrong timer value: 0.1 please use values between 0.2 and 2000.")]
		[InlineData("/welbeto-SetHomeTimer 2001", "Wrong timer value: 2001 please use values between 0.2 and 2000.")]
		[InlineData("/welbeto-HomeCaloriesAmount 0.1", "Amount must be between 0.1 and 10000")]
		[InlineData("/welbeto-HomeCaloriesAmount 10000.5", "Amount must be between 0.1 and 10000")]
		public void SettingsOutOfRangeAreRefused(string command, string expected)
		{
			// Compares the whole section as text, so a refused command must leave every key in it
			// unchanged.
			string before = HomeSettings.ToString();
			WithHomeTimer(() => Say(Admin, command, expected));
			Assert.Equal(before, HomeSettings.ToString());
		}

		/// <summary>Calories are checked before money, and both are taken only once the player has
		/// moved. The amounts are read back after /welbeto-Reload (issue 18).</summary>
		[Fact]
		public void GoHomeChargesCaloriesAndTheGlobalCurrencyOnlyWhenItCanPay()
		{
			var fay = Login("homes_fay");
			var gil = Login("homes_gil");
			Run("move homes_fay 5 5");
			Say(fay, "/welbeto-SetHome", "successfully saved");
			Run("move homes_gil 5 5");
			Say(gil, "/welbeto-SetHome", "successfully saved");
			// Saved so the finally block can give the server back its default currency.
			Currency previous = CurrencyManager.Obj.DefaultCurrency.Currency;
			// Taken before any change, so the finally block restores the original enable flags and
			// amounts.
			JToken settings = HomeSettings;
			Run("currency homes_fay HomesCoin 10");
			Run("globalcurrency HomesCoin");
			Currency coin = CurrencyManager.Obj.DefaultCurrency.Currency;
			BankAccount treasury = BankAccountManager.Obj.Treasury();
			try
			{
				Say(Admin, "/welbeto-HomeTimerReset homes_fay", "home teleport cooldown");
				Say(Admin, "/welbeto-HomeRequireCalories true", "calories requirement for Home Teleport.");
				Say(Admin, "/welbeto-HomeRequireCost true", "global currency requirement for Home Teleport.");
				Say(Admin, "/welbeto-HomeCaloriesAmount 5000", "Successfully set calories cost to <color=yellow> 5000");
				Say(Admin, "/welbeto-HomeCostAmount 25", "Successfully set global currency cost to <color=yellow> 25");
				// After the reload the amounts come back from the files, and the asserted 25 shows
				// the cost was saved.
				Say(Admin, "/welbeto-Reload", "reloaded from the files");
				Assert.Equal(25f, (float)HomeSettings["CostGlobalCurrencyAmount"]);

				Run("move homes_fay 50 50");
				// fay has 3000 calories, as the later assert shows, which is below 5000, so the
				// calorie check refuses her first.
				Say(fay, "/welbeto-GoHome", "Unable to teleport. You need at least <color=yellow>5000</color> calories.");
				Say(Admin, "/welbeto-HomeCaloriesAmount 500", "Successfully set calories cost to <color=yellow> 500");
				// gil holds no HomesCoin at all, which gets a different refusal from too small a
				// balance.
				Say(gil, "/welbeto-GoHome", "You do not have any HomesCoin to cover teleport fee.");
				// With calories lowered to 500, fay passes the calorie check and is stopped by
				// money: she holds 10 and the fee is 25.
				Say(fay, "/welbeto-GoHome", "You need at lest<color=red> 25</color> HomesCoin on your homes_fay to cover travel costs.");
				WaitMessage(fay, "You have only <color=yellow> 10</color> HomesCoin");
				At(fay, "(50, 50, 50)");
				// Calories and coins are unchanged after a refused teleport, so nothing is taken
				// before the player can pay both.
				Assert.Equal(3000, fay.Stomach.Calories);
				Assert.Equal(10, fay.BankAccount.GetCurrencyHoldingVal(coin));

				// The expected 15 below is 10 + 30 − 25, so this command adds 30 to the 10 she
				// already holds.
				Run("currency homes_fay HomesCoin 30");
				float treasuryBefore = treasury.GetCurrencyHoldingVal(coin);
				Say(fay, "/welbeto-GoHome", "Fee has been transferred to Treasury");
				Assert.Contains(Messages(fay), m => m.Contains("Spent <color=red>500</color>  calories due to travelling."));
				Assert.Contains(Messages(fay), m => m.Contains("You have paid <color=red>25HomesCoin</color> for home teleport service."));
				At(fay, "(5, 50, 5)");
				// 3000 − 500 = 2500 once the teleport goes through.
				Assert.Equal(2500, fay.Stomach.Calories);
				Assert.Equal(15, fay.BankAccount.GetCurrencyHoldingVal(coin));
				// The 25 taken from fay arrives in the treasury.
				Assert.Equal(treasuryBefore + 25, treasury.GetCurrencyHoldingVal(coin));
			}
			finally
			{
				Say(Admin, "/welbeto-HomeRequireCalories " + settings["CostCaloriesEnabled"], "Home");
				Say(Admin, "/welbeto-HomeRequireCost " + settings["CostGlobalCurrencyEnabled"], "Home");
				Say(Admin, "/welbeto-HomeCaloriesAmount " + settings["CostCaloriesAmount"], "calories cost");
				Say(Admin, "/welbeto-HomeCostAmount " + settings["CostGlobalCurrencyAmount"], "global currency cost");
				CurrencyManager.Obj.SetDefaultCurrency(previous);
			}
		}

		[Fact]
		public void SetSpawnThenGoSpawnMovesThePlayerThere()
		{
			var hal = Login("homes_hal");
			// GoSpawn starts out disabled, which the finally block restores.
			Say(hal, "/welbeto-GoSpawn", "This command is disabled.");
			var spawn = WorldGeneratorPlugin.Settings.SpawnLocation;
			Say(Admin, "/welbeto-SetPermission welbeto-GoSpawn, User", "permission level has been changed to <color=#ffff00>User");
			try
			{
				// SetSpawn uses the admin's own position, so the admin is moved to (7, 9) first
				// and hal must land at (7, 50, 9).
				Run("move homes_ann 7 9");
				Say(Admin, "/welbeto-SetSpawn", "You have set the new spawn location.");
				Run("move homes_hal 1 1");
				Say(hal, "/welbeto-GoSpawn", "You have been teleported to the server's spawn location.");
				At(hal, "(7, 50, 9)");
			}
			finally
			{
				Say(Admin, "/welbeto-SetPermission welbeto-GoSpawn, Disabled", "permission level has been changed to <color=#ffff00>Disabled");
				// Puts back the world generator's spawn, which SetSpawn changed for the shared
				// server.
				WorldGeneratorPlugin.Settings.SpawnLocation = spawn;
			}
		}
	}
}
