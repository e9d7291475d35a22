/*
 * Drives the mod's settings commands through the shared server helpers and checks the answers
 * against the mod's own files. The commands covered are help, the allowed-command list, config
 * reload, per-command permission levels, the server changelog and the chat-argument parser.
 * Config/CommandPermissions.json is read and edited directly with JObject, so a test can compare
 * what a command says with what the file holds. LevelInFile, Level and Moderator are small helpers
 * shared by the tests. Tests that change a level, a role or a file put it back in a finally block.
 * Several asserts assume welbeto-ShowLog is at Disabled when a test starts, so that restore must
 * run before the next test.
 */
using System;
using System.IO;
using System.Linq;
using Eco.Gameplay.Players;
using Newtonsoft.Json.Linq;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Jobs 3-6 and 44: help, reload, permission levels, the changelog and the argument
	/// parser. Every level changed here is put back to its default (Disabled for the two changelog
	/// commands) before the test ends.</summary>
	public class SettingsTests
	{
		/// <summary>
		/// Only the path is built here; each reader below opens the file again, so it sees whatever
		/// the server last wrote.
		/// </summary>
		static string PermissionsFile => ModFile("Config/CommandPermissions.json");

		/// <summary>
		/// Parses the whole file on each call and returns the stored level of one entry. First
		/// throws if no entry has that CommandName, which fails the calling test.
		/// </summary>
		static string LevelInFile(string command) => (string)JObject.Parse(File.ReadAllText(PermissionsFile))["CommandsModule"]["PermissionLevels"]
			.First(c => (string)c["CommandName"] == command)["PermissionLevel"];

		/// <summary>
		/// The expected confirmation contains the level name, so an answer naming any other level
		/// fails this step.
		/// </summary>
		static void Level(User admin, string command, string level) =>
			Say(admin, $"/welbeto-SetPermission {command}, {level}", $"{command} </color>permission level has been changed to <color=#ffff00>{level}</color>");

		/// <summary>
		/// One helper for both directions: add=false sends "/welbeto-RemoveModerator name" and
		/// expects "You have removed name".
		/// </summary>
		static void Moderator(User admin, User user, bool add) =>
			Say(admin, $"/welbeto-{(add ? "Add" : "Remove")}Moderator {user.Name}", $"You have {(add ? "added" : "removed")} {user.Name}");

		[Fact]
		public void HelpIsGroupedByDefaultAndAlphabeticalOnRequest()
		{
			// Plain, non-admin user, so the help shown is the default one a player would get.
			var cid = Login("settings_cid");
			string grouped = Say(cid, "/welbeto-Help", "ZenteZo Commands:");
			// Positions of the group headings in the default help; the slice from Settings up to
			// Skills is the Settings group.
			int settings = grouped.IndexOf("<color=yellow>Settings</color>"), skills = grouped.IndexOf("<color=yellow>Skills</color>");
			// The groups must appear in the order Chat, then Settings, then Skills.
			Assert.True(grouped.IndexOf("<color=yellow>Chat</color>") < settings && settings < skills);
			// Entries are tab-separated, and SetPermission must be listed in the Settings group
			// with the level Admin.
			Assert.Contains("welbeto-SetPermission\tAdmin\t", grouped.Substring(settings, skills - settings));
			Assert.DoesNotContain("welbeto-Help\t", grouped.Substring(settings, skills - settings));

			// The argument true asks for the alphabetical form, which has a "Command Name" header
			// row.
			string sorted = Say(cid, "/welbeto-Help true", "<b>Command Name</b>");
			// Keeps only command rows and takes the first tab-separated column, the command name.
			var names = sorted.Split('\n').Where(l => l.StartsWith("welbeto-")).Select(l => l.Split('\t')[0]).ToList();
			// The list must already equal a sorted copy of itself under the default string
			// ordering.
			Assert.Equal(names.OrderBy(n => n).ToList(), names);
			// The alphabetical list must hold as many names as the file has entries.
			Assert.Equal(JObject.Parse(File.ReadAllText(PermissionsFile))["CommandsModule"]["PermissionLevels"].Count(), names.Count);
		}

		/// <summary>Admins see Admin and Moderator commands, moderators only Moderator ones, users only
		/// User ones (so staff do not see the User commands).</summary>
		[Theory]
		[InlineData("admin", "Admin,Moderator")]
		[InlineData("moderator", "Moderator")]
		[InlineData("user", "User")]
		public void AllowedCommsListsTheCommandsOfTheCallersLevel(string role, string levels)
		{
			var admin = Login("settings_ann", admin: true);
			// For the admin case the admin user is also the caller, so no second login is needed.
			var caller = role == "admin" ? admin : Login("settings_" + role);
			// Builds the expected names from the file: the entries whose level is in the comma
			// list, e.g. "Admin,Moderator" keeps both levels.
			var expected = JObject.Parse(File.ReadAllText(PermissionsFile))["CommandsModule"]["PermissionLevels"]
				.Where(c => levels.Split(',').Contains((string)c["PermissionLevel"])).Select(c => (string)c["CommandName"]).ToList();
			// The moderator role has to be granted before the command is run, or the caller would
			// be answered as a plain user.
			if (role == "moderator")
				Moderator(admin, caller, true);
			try
			{
				// Messages sent before this mark are ignored, so earlier answers cannot satisfy
				// the checks below.
				int mark = Count(caller);
				// Sent with Run rather than Say; the answer arrives as many separate lines and is
				// collected below from the messages after the mark.
				Run($"{caller.Name}: /welbeto-AllowedComms");
				// Waits until at least as many command lines have arrived as the file gives for
				// these levels.
				Eventually(() => Messages(caller, mark).Count(m => m.StartsWith("welbeto-")) >= expected.Count, "the allowed commands");
				// Both lists are sorted before they are compared, so arrival order does not
				// matter, but any extra or missing name fails.
				Assert.Equal(expected.OrderBy(n => n), Messages(caller, mark).Where(m => m.StartsWith("welbeto-")).OrderBy(n => n));
			}
			finally
			{
				// Only the moderator case granted a role, so only that case takes it back.
				if (role == "moderator")
					Moderator(admin, caller, false);
			}
		}

		/// <summary>Job 4, and a command missing from the file (NotInFile) is refused to everyone, even
		/// where a longer command's name begins with its own.</summary>
		[Fact]
		public void ReloadReadsTheFilesAgain()
		{
			var admin = Login("settings_ann", admin: true);
			var cid = Login("settings_cid");
			// The raw text is kept so the finally block can restore the file exactly as it was.
			string original = File.ReadAllText(PermissionsFile);
			try
			{
				JObject permissions = JObject.Parse(original);
				// Removes the ShowLog and MotdShow entries from the file so that neither command
				// appears in it.
				permissions["CommandsModule"]["PermissionLevels"].First(c => (string)c["CommandName"] == "welbeto-ShowLog").Remove();
				permissions["CommandsModule"]["PermissionLevels"].First(c => (string)c["CommandName"] == "welbeto-MotdShow").Remove();
				File.WriteAllText(PermissionsFile, permissions.ToString());
				// Before a reload the server still holds the old levels, so ShowLog is still just
				// disabled.
				Say(cid, "/welbeto-ShowLog", "This command is disabled.");

				Say(admin, "/welbeto-Reload", "<color=#FFFF00>Completed!</color> Configuration has been reloaded from the files.");
				// After the reload, a command with no entry in the file is refused as missing from
				// the config.
				Say(cid, "/welbeto-ShowLog", "Denied.</color> This command was not included in the config file.");
				Say(cid, "/welbeto-MotdShow", "Denied.</color> This command was not included in the config file.");
				// The missing-entry refusal also applies to the admin.
				Say(admin, "/welbeto-ShowLog", "Denied.</color> This command was not included in the config file.");
			}
			finally
			{
				// Restoring the file is not enough on its own; the reload after it brings the
				// server's levels back in line with the file.
				File.WriteAllText(PermissionsFile, original);
				Say(admin, "/welbeto-Reload", "Configuration has been reloaded from the files.");
			}
			// Once the file is restored, ShowLog is back at its stored Disabled level.
			Say(cid, "/welbeto-ShowLog", "This command is disabled.");
		}

		[Fact]
		public void ReloadOfABrokenSettingsFileIsReported()
		{
			var admin = Login("settings_ann", admin: true);
			string path = ModFile("Config/Settings.json");
			string original = File.ReadAllText(path);
			try
			{
				// Writing only the first half leaves the JSON cut off, so the reload cannot parse
				// it.
				File.WriteAllText(path, original.Substring(0, original.Length / 2));
				Say(admin, "/welbeto-Reload", "ERROR</color> There was a problem reloading Configs!");
				// After the error answer, a further message containing "position" must also reach
				// the admin.
				WaitMessage(admin, "position");
			}
			finally
			{
				// Restores the file and reloads it, so later tests see valid settings.
				File.WriteAllText(path, original);
				Say(admin, "/welbeto-Reload", "Configuration has been reloaded from the files.");
			}
		}

		/// <summary>Job 5: "Disabled" is a level like the others, and the file keeps what was set.</summary>
		[Fact]
		public void SetPermissionSavesTheLevelIncludingDisabled()
		{
			var admin = Login("settings_ann", admin: true);
			var cid = Login("settings_cid");
			try
			{
				// Raises ShowLog to User; the file must then hold that level and a plain user can
				// run the command.
				Level(admin, "welbeto-ShowLog", "User");
				Assert.Equal("User", LevelInFile("welbeto-ShowLog"));
				Say(cid, "/welbeto-ShowLog", "Server Changelog:");
			}
			finally
			{
				// Put back even if an assert above fails, because other tests expect ShowLog at
				// Disabled.
				Level(admin, "welbeto-ShowLog", "Disabled");
			}
			// Disabled is written to the file like any other level, and it refuses the command.
			Assert.Equal("Disabled", LevelInFile("welbeto-ShowLog"));
			Say(cid, "/welbeto-ShowLog", "Denied.</color> This command is disabled.");
		}

		[Theory]
		[InlineData("welbeto-ShowLog, Usr", "Permission level must be one of: Disabled, Admin, Moderator, User")]
		[InlineData("welbeto-ShowLogs, User", "Check if name was typed correctly and if command exists in your configs.")]
		public void SetPermissionRejectsAnUnknownLevelOrCommand(string arguments, string error)
		{
			var admin = Login("settings_ann", admin: true);
			// Both cases must fail with an error: "Usr" is not a level, and "ShowLogs" only begins
			// like a real command name, so it does not match it.
			Say(admin, "/welbeto-SetPermission " + arguments, "ERROR</color> " + error);
			// The refused call must leave the stored level at Disabled.
			Assert.Equal("Disabled", LevelInFile("welbeto-ShowLog"));
		}

		/// <summary>Even at Moderator level, SetPermission stays for admins only.</summary>
		[Fact]
		public void SetPermissionIsForAdminsWhateverItsLevel()
		{
			var admin = Login("settings_ann", admin: true);
			var mod = Login("settings_moderator");
			Moderator(admin, mod, true);
			try
			{
				// Lowering SetPermission's own level to Moderator must still not open it to
				// moderators.
				Level(admin, "welbeto-SetPermission", "Moderator");
				Say(mod, "/welbeto-SetPermission welbeto-ShowLog, User", "Due to the security implications only admins can run this command.");
				// The moderator's call must not change the file.
				Assert.Equal("Disabled", LevelInFile("welbeto-ShowLog"));
			}
			finally
			{
				// Put back to Admin before the role is taken away, so the next test finds the
				// default level.
				Level(admin, "welbeto-SetPermission", "Admin");
				Moderator(admin, mod, false);
			}
		}

		/// <summary>The rules of Permissions.CanRunCommand and the answers of CommandRejected.</summary>
		[Theory]
		[InlineData("Admin", "user", "Denied.</color> This command can be used only by Moderators or Admins.")]
		[InlineData("Admin", "moderator", "Denied.</color> This command can be used only by Moderators or Admins.")]
		[InlineData("Admin", "admin", null)]
		[InlineData("Moderator", "user", "Denied.</color> This command can be used only by Moderators or Admins.")]
		[InlineData("Moderator", "moderator", null)]
		[InlineData("User", "user", null)]
		[InlineData("Disabled", "admin", "Denied.</color> This command is disabled.")]
		public void TheCommandLevelDecidesWhoMayRunIt(string level, string role, string denial)
		{
			var admin = Login("settings_ann", admin: true);
			var caller = role == "admin" ? admin : Login("settings_" + role);
			if (role == "moderator")
				Moderator(admin, caller, true);
			try
			{
				// Sets the level under test for ShowLog. At Admin level even a moderator gets the
				// staff-only refusal.
				Level(admin, "welbeto-ShowLog", level);
				// A null denial means the call should succeed and show the changelog.
				Say(caller, "/welbeto-ShowLog", denial ?? "Server Changelog:");
			}
			finally
			{
				// Always put back to Disabled, whichever level the case set.
				Level(admin, "welbeto-ShowLog", "Disabled");
				if (role == "moderator")
					Moderator(admin, caller, false);
			}
		}

		/// <summary>Job 6: the new changelog is written where it is read from (Texts/).</summary>
		[Fact]
		public void SetServerChangelogChangesWhatShowLogShows()
		{
			var admin = Login("settings_ann", admin: true);
			var cid = Login("settings_cid");
			string path = ModFile("Texts/ServerChangelog.txt");
			string original = File.ReadAllText(path);
			try
			{
				// Both commands are Disabled by default, so this test opens them for its own run.
				Level(admin, "welbeto-SetServerChangelog", "Admin");
				Level(admin, "welbeto-ShowLog", "User");
				Say(admin, "/welbeto-SetServerChangelog Settings changelog: the bridge is fixed", "You have <color=#FFFF00>updated</color> serverlog text.");
				// The file holds exactly the text given, with nothing added around it.
				Assert.Equal("Settings changelog: the bridge is fixed", File.ReadAllText(path));
				// The text must be written under Texts/ and not under Config/.
				Assert.False(File.Exists(ModFile("Config/ServerChangelog.txt")));
				Say(cid, "/welbeto-ShowLog", "Server Changelog: Settings changelog: the bridge is fixed");

				// With the file gone, ShowLog reports the error and SetServerChangelog refuses
				// instead of creating the file again.
				File.Delete(path);
				Say(cid, "/welbeto-ShowLog", "ERROR</color> ServerChangelog file does not exist.");
				Say(admin, "/welbeto-SetServerChangelog Settings changelog again", "ERROR</color> Serverlog file does not exist.");
				Assert.False(File.Exists(path));
			}
			finally
			{
				// The file is written back first, then both commands are returned to Disabled.
				File.WriteAllText(path, original);
				Level(admin, "welbeto-SetServerChangelog", "Disabled");
				Level(admin, "welbeto-ShowLog", "Disabled");
			}
		}

		/// <summary>Job 44: users, accounts and titles by name or by id; commas inside quotes; defaults
		/// and bools given as numbers; floats with a point.</summary>
		[Fact]
		public void ArgumentsAreParsedAsTheCommandsDeclareThem()
		{
			var admin = Login("settings_ann", admin: true);
			var bob = Login("settings_bob");
			// Runs the console command "title settings_keeper"; the title is then looked up by
			// that name so its id can be used below.
			Run("title settings_keeper");
			var keeper = Eco.Gameplay.LegislationSystem.Titles.TitleManager.Obj.Titles.Values.First(t => t.Name == "settings_keeper");

			// A user may be given either by name or by numeric id, and both forms must give the
			// same answer.
			foreach (string who in new[] { "settings_bob", bob.Id.ToString() })
				Say(admin, "/welbeto-UserBankAccounts " + who, "User settings_bob has the following Bank Accounts");
			// A bank account may likewise be given by its name or by its id.
			foreach (string account in new[] { bob.BankAccount.Name, bob.BankAccount.Id.ToString() })
				Say(admin, $"/welbeto-AddAccountUser {account}, settings_ann", $"Added settings_ann to {bob.BankAccount.Name}");
			// The command only runs (and answers about the days) once the title is found.
			foreach (string title in new[] { "settings_keeper", keeper.Id.ToString() })
				Say(admin, "/welbeto-UnclaimAbandoned 0.5, true, " + title, "Inactivity period must be one day or more.");

			// The quoted argument keeps its comma and stays one value. The extra "ignored"
			// argument does not cause an error. The answer is checked at the target user.
			Say(admin, "/welbeto-SendPopUp settings_bob, \"settings hello, world\", ignored", "\"settings hello, world\"", bob);
			// "1" is read as true for the bool argument, so the alphabetical form is shown.
			Say(admin, "/welbeto-Help 1", "<b>Command Name</b>");
			// With no argument the default is the grouped form, which has no "Command Name"
			// header.
			Assert.DoesNotContain("<b>Command Name</b>", Say(admin, "/welbeto-Help", "ZenteZo Commands:"));
		}

		[Theory]
		[InlineData("/welbeto-Mute settings_bob", "No value assigned to the property 'hours'")]
		[InlineData("/welbeto-Mute settings_bob, x, 10", "Value 'x' is not valid for property 'hours'")]
		[InlineData("/welbeto-Mute settings_bob, , 10", "Value '' is not valid for property 'hours'")]
		[InlineData("/welbeto-Help maybe", "Value 'maybe' is not valid for property 'alphabetical'")]
		[InlineData("/welbeto-Mute settings_nobody, 1, 0", "Could not find User with name or ID 'settings_nobody'")]
		[InlineData("/welbeto-AddAccountUser settings_nosuch, settings_bob", "Could not find BankAccount with name or ID 'settings_nosuch'")]
		[InlineData("/welbeto-UnclaimAbandoned 30, true, settings_bob", "Could not find Title with name or ID 'settings_bob'")]
		[InlineData("/welbeto-Mute settings_bob, ?", null)]
		public void AMissingOrInvalidValueShowsTheErrorAndTheHelp(string line, string error)
		{
			var admin = Login("settings_ann", admin: true);
			Login("settings_bob");
			// Messages from before this mark cannot count as the usage line.
			int mark = Count(admin);
			// The "?" case has no error line to wait for, so it only runs the command.
			if (error != null)
				Say(admin, line, error);
			else
				Run($"{admin.Name}: {line}");
			// Every case must end with a usage line built from the command word, e.g. "Usage:
			// /welbeto-Mute " for the Mute cases.
			WaitMessage(admin, "Usage: " + line.Split(' ')[0] + " ", mark);
		}
	}
}
