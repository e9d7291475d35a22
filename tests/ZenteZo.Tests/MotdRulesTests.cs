/*
 * Tests the message-of-the-day and rules modules and the greeting that a login produces, all
 * through the shared Server helpers. Switch and LoginAndGreet first take a mark, the user's
 * message count before acting, and search only the messages after it, so replies left by earlier
 * tests or earlier logins cannot match. Most tests change settings inside try and restore them in
 * finally. The plug-in is booted once, so its settings and text files carry over to every later
 * test. Assertions read files under Texts, Config and Storage in the mod folder to check what was
 * saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Eco.Gameplay.Players;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Message of the day, rules, rules acceptance and what a login does (jobs 16-19).</summary>
	public class MotdRulesTests
	{
		/// <summary>Runs an on/off command and waits for its answer, whether it changed the setting or
		/// found it already so.</summary>
		static void Switch(User admin, string command)
		{
			int mark = Count(admin);
			// Matching either "You have" or "already" lets the call return whether the setting
			// changed or was already in the requested state, so a test can force a known state
			// without caring about the previous one.
			Say(admin, command, () => Messages(admin, mark).Any(m => m.Contains("You have") || m.Contains("already")));
		}

		/// <summary>
		/// Read fresh on every call, so each assertion sees the file as the last command left it.
		/// </summary>
		static string Settings() => File.ReadAllText(ModFile("Config/Settings.json"));

		/// <summary>Logs the user in and waits until the login handler has greeted them.</summary>
		static string[] LoginAndGreet(string name, string ip = "127.0.0.1")
		{
			// Boot runs first because FindUserByName is called directly, outside Run, and needs
			// the started server.
			Boot();
			var user = UserManager.FindUserByName(name);
			// An unknown user has no messages yet, so the mark is 0. For a returning user, the
			// count before this login skips the greeting from the previous one.
			int mark = user == null ? 0 : Count(user);
			user = Login(name, ip: ip);
			// The version banner signals that the login handler has run. Everything from the mark
			// on is returned for the test to search.
			WaitMessage(user, "This server runs<color=#ffff00> ZenteZo Server Plugin</color> version", mark);
			return Messages(user, mark);
		}

		[Fact]
		public void MotdSetByStaffIsShownAtANewPlayersLogin()
		{
			var admin = Login("motd_admin", admin: true);
			// The original text is kept so the finally block can write it back.
			string text = File.ReadAllText(ModFile("Texts/Motd.txt"));
			try
			{
				Switch(admin, "/welbeto-MotdEnable");
				Say(admin, "/welbeto-MotdSetMsg Welcome to the motd test", "You have <color=#FFFF00>updated</color> MOTD text.");
				// The message is saved under Texts, and no copy appears under Config.
				Assert.Equal("Welcome to the motd test", File.ReadAllText(ModFile("Texts/Motd.txt")));
				Assert.False(File.Exists(ModFile("Config/Motd.txt")));
				Say(admin, "/welbeto-MotdShow", ": Welcome to the motd test");

				// A player logging in for the first time sees the new text at the end of a
				// message.
				Assert.Contains(LoginAndGreet("motd_newcomer"), m => m.EndsWith(": Welcome to the motd test"));
			}
			finally
			{
				File.WriteAllText(ModFile("Texts/Motd.txt"), text);
				Switch(admin, "/welbeto-MotdDisable");
			}
		}

		[Theory]
		[InlineData(true, false)]
		[InlineData(false, true)]
		[InlineData(true, true)]
		[InlineData(false, false)]
		public void LoginShowsTheMotdAsTheSettingsSay(bool popUp, bool inChat)
		{
			var admin = Login("motd_view_admin", admin: true);
			try
			{
				Switch(admin, "/welbeto-MotdEnable");
				Switch(admin, "/welbeto-MotdSetTitle Motd View Title");
				Switch(admin, $"/welbeto-MotdShowPopUp {popUp}");
				Switch(admin, $"/welbeto-MotdShowInChat {inChat}");

				string[] seen = LoginAndGreet($"motd_view_{popUp}_{inChat}");
				// The pop-up arrives as a message starting with the title, while the chat form
				// carries a bracketed title header. Each must appear exactly when its option is
				// on.
				Assert.Equal(popUp, seen.Any(m => m.StartsWith("Motd View Title: ")));
				Assert.Equal(inChat, seen.Any(m => m.StartsWith("<br><size=24><color=yellow>[Motd View Title]</color></size><br><br>")));
				// With both outputs off, nothing reaches the player, and a notice is printed on
				// the console instead.
				if (!popUp && !inChat)
					Assert.Contains("Motd is enabled but both PopUp and Show in chat options are turned off.", Server.Console);
			}
			finally
			{
				// Title and display options are set to fixed values rather than saved ones, so
				// later tests start from the same state whichever case ran last.
				Switch(admin, "/welbeto-MotdSetTitle Hello There");
				Switch(admin, "/welbeto-MotdShowPopUp true");
				Switch(admin, "/welbeto-MotdShowInChat false");
				Switch(admin, "/welbeto-MotdDisable");
			}
		}

		[Theory]
		[InlineData("/welbeto-MotdShow")]
		[InlineData("/welbeto-MotdSetMsg Not while disabled")]
		[InlineData("/welbeto-MotdSetTitle Not while disabled")]
		[InlineData("/welbeto-MotdShowInChat true")]
		public void MotdCommandsAreRefusedWhileTheModuleIsDisabled(string command)
		{
			var admin = Login("motd_off_admin", admin: true);
			// Forces the module off first, because an earlier test may have left it on.
			Switch(admin, "/welbeto-MotdDisable");

			Say(admin, command, "Module <color=yellow>MOTD</color> is currently <color=red>disabled</color>");
			// Joining both files lets one assertion show that the refused text reached neither.
			Assert.DoesNotContain("Not while disabled", File.ReadAllText(ModFile("Texts/Motd.txt")) + Settings());
		}

		[Fact]
		public void RulesChangedByStaffShowInRules()
		{
			var admin = Login("rules_set_admin", admin: true);
			var player = Login("rules_set_player");
			string text = File.ReadAllText(ModFile("Texts/Rules.txt"));
			try
			{
				// A plain player is refused.
				Say(player, "/welbeto-SetRules No rules at all", "Denied.");
				Say(admin, "/welbeto-SetRules Be kind to the test players", "You have <color=#FFFF00>updated</color> Rules text.");
				Assert.Equal("Be kind to the test players", File.ReadAllText(ModFile("Texts/Rules.txt")));
				Assert.False(File.Exists(ModFile("Config/Rules.txt")));

				Say(player, "/welbeto-Rules", "Server Rules: Be kind to the test players");
			}
			finally
			{
				// The reload after writing the file back makes the plug-in's loaded rules match
				// the restored file as well.
				File.WriteAllText(ModFile("Texts/Rules.txt"), text);
				Say(admin, "/welbeto-Reload", "reloaded from the files");
			}
		}

		[Fact]
		public void ForcedPassPhraseRefusesAWrongOneAndAcceptsTheRightOne()
		{
			var admin = Login("rules_pass_admin", admin: true);
			var player = Login("rules_pass_player");
			try
			{
				Switch(admin, "/welbeto-RulesForcePass true");
				Say(admin, "/welbeto-RulesSetPass Kiwifruit", "You have set passphrase to <color=#FFFF00>Kiwifruit</color>");
				Say(admin, "/welbeto-RulesShowPass", "Current pass phrase is set to: <color=yellow>Kiwifruit</color>");
				Say(player, "/welbeto-RulesShowPass", "Denied.");

				// A wrong phrase and a missing phrase fail with different messages, and the player
				// stays on the list of those who have not accepted.
				Say(player, "/welbeto-RulesAccept apple", "ERROR</color> Wrong or empty PassPhrase.");
				Say(player, "/welbeto-RulesAccept", "Acceptance failed!");
				Assert.Contains("rules_pass_player", Say(admin, "/welbeto-RulesPlayers", "Server Rules Module:"));

				// The upper-case phrase is accepted although the set phrase is mixed case, so the
				// check ignores case. A second accept is refused as a repeat.
				Say(player, "/welbeto-RulesAccept KIWIFRUIT", "Acceptance succeeded!");
				Say(player, "/welbeto-RulesAccept KIWIFRUIT", "You have already accepted server rules.");
				Assert.DoesNotContain("rules_pass_player", Say(admin, "/welbeto-RulesPlayers", "Server Rules Module:"));
			}
			finally
			{
				Switch(admin, "/welbeto-RulesForcePass false");
				// Puts a different valid phrase back, which also replaces the one set here.
				Say(admin, "/welbeto-RulesSetPass supersecret", "You have set passphrase");
			}
		}

		[Fact]
		public void AcceptanceWithoutPassPhraseRestsOnTheConfirmation()
		{
			var admin = Login("rules_ask_admin", admin: true);
			var player = Login("rules_ask_player");
			Switch(admin, "/welbeto-RulesForcePass false");

			// This is the player's answer to the confirmation the command asks for. When no phrase
			// is forced, the typed phrase is ignored and this answer decides the outcome.
			player.Player.ConfirmAnswer = false;
			Say(player, "/welbeto-RulesAccept anything", "PassPhrase not required on this server, omitting.");
			WaitMessage(player, "Rules have been rejected.");
			Assert.Contains("rules_ask_player", Say(admin, "/welbeto-RulesPlayers", "Server Rules Module:"));

			player.Player.ConfirmAnswer = true;
			Say(player, "/welbeto-RulesAccept", "Acceptance succeeded!");
			// The word boundaries keep an ID such as 1 from matching inside 12.
			Assert.Matches($@"\b{player.Id}\b", File.ReadAllText(ModFile("Storage/RulesAccepts.json")));
		}

		[Theory]
		[InlineData("ab", "PassPhrase needs to be between 3 and 30 characters")]
		[InlineData("abcdefghijklmnopqrstuvwxyzabcde", "PassPhrase needs to be between 3 and 30 characters")]
		[InlineData("kiwi fruit", "PassPhrase cannot contain spaces.")]
		[InlineData("kiwi4", "PassPhrase may contain only letters.")]
		public void PassPhraseRulesRefuseBadPhrases(string phrase, string error)
		{
			var admin = Login("rules_bad_admin", admin: true);

			Say(admin, "/welbeto-RulesSetPass " + phrase, error);
			// Checks for the exact JSON pair, so a refused phrase was not saved.
			Assert.DoesNotContain($"\"PassPhrase\": \"{phrase}\"", Settings());
		}

		[Theory]
		[InlineData("RulesEnforce", "ForceAcceptRules")]
		[InlineData("RulesForcePass", "ForcePassPhrase")]
		[InlineData("RulesPreventClaim", "PreventClaiming")]
		public void RulesSwitchesAreSavedAndRefuseARepeat(string command, string setting)
		{
			var admin = Login("rules_switch_admin", admin: true);
			// Starts from false, so the first enable is a real change.
			Switch(admin, $"/welbeto-{command} false");
			try
			{
				Say(admin, $"/welbeto-{command} true", "You have <color=#FFFF00>enabled</color>");
				Assert.Contains($"\"{setting}\": true", Settings());
				Say(admin, $"/welbeto-{command} true", "is already enabled.");
			}
			finally
			{
				// Turning the switch off in finally leaves it off even if a check failed. The
				// lines after finally then verify that the off state was saved and that a repeat
				// is refused.
				Say(admin, $"/welbeto-{command} false", "You have <color=#FFFF00>disabled</color>");
			}
			Assert.Contains($"\"{setting}\": false", Settings());
			Say(admin, $"/welbeto-{command} false", "is already disabled.");
		}

		[Fact]
		public void EnforcedRulesWarnAtLoginUntilAccepted()
		{
			var admin = Login("rules_warn_admin", admin: true);
			try
			{
				// The phrase is not forced here, so accepting needs no phrase and only the
				// enforcement warnings are under test.
				Switch(admin, "/welbeto-RulesForcePass false");
				Switch(admin, "/welbeto-RulesEnforce true");

				string[] first = LoginAndGreet("rules_warn_player");
				// The login shows three coloured warning lines and one plain message starting with
				// the warning word.
				Assert.Equal(3, first.Count(m => m.Contains("<color=#FFA500>[WARNING]: </color>")));
				Assert.Contains(first, m => m.StartsWith("WARNING: "));

				var player = UserManager.FindUserByName("rules_warn_player");
				Say(player, "/welbeto-RulesAccept", "Acceptance succeeded!");
				// After accepting, a fresh login must carry no warning at all.
				Run("logout rules_warn_player");
				Assert.DoesNotContain(LoginAndGreet("rules_warn_player"), m => m.Contains("WARNING"));
			}
			finally
			{
				Switch(admin, "/welbeto-RulesEnforce false");
			}
		}

		[Fact]
		public void LoginRepairsSpecialtyPointsAndLogsTheAddress()
		{
			var admin = Login("login_admin", admin: true);
			var player = Login("login_player");
			// Records whether IP logging was already on, so the finally block turns it off only if
			// this test turned it on. The pattern allows any whitespace between the JSON tokens.
			bool logging = Regex.IsMatch(Settings(), "\"IpLoggerModule\": \\{\\s*\"ModuleEnabled\": true");
			try
			{
				Switch(admin, "/welbeto-IpLogEnable");
				Say(admin, "/welbeto-SetJobLevel login_player, Mining, 1", "Set skill Mining to level");
				// Taking one point away leaves fewer points than specialties, the state the login
				// is expected to repair.
				Say(admin, "/welbeto-GiveSpecPoint -1, login_player", "has been given -1 specialisation point(s)");
				Assert.True(player.SpecialtyPoints < player.Skillset.SpecialtyCount);
				Run("logout login_player");

				// Logging in from a new address both repairs the points and writes a log line with
				// that address.
				LoginAndGreet("login_player", "10.9.8.7");
				Assert.True(player.SpecialtyPoints >= player.Skillset.SpecialtyCount);
				// The log file is named by player name and server ID.
				string log = ModFile($"Logs/IPsHistory/login_player_SrvID-{player.Id}.log");
				// The line is written after the greeting, so the test polls for it.
				Eventually(() => File.Exists(log) && File.ReadAllText(log).Contains("10.9.8.7"), "the IP log line");
				Assert.StartsWith("Date          Hour       IP Address", File.ReadAllText(log));
				Assert.Contains(player.SteamId, File.ReadAllText(log));
			}
			finally
			{
				if (!logging)
					Switch(admin, "/welbeto-IpLogDisable");
			}
		}
	}
}
