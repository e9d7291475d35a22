/*
 * Exercises the moderation chat commands end to end through the shared Server helpers: each test
 * logs in users under its own mod_ names, types a command as one user with Say, and waits for the
 * expected text to reach that user or a named bystander. Moderator and Unmod wrap the admin's add
 * and remove commands, so a test can promote a user and demote it again before it ends, because
 * the plug-in's state lives on for the whole test run. Results are read back from
 * Config/Settings.json, the user manager's blacklist and the users' own state.
 */
using System.IO;
using Eco.Gameplay.Players;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Jobs 7, 8, 9, 25 and 26: moderators, player lists, kick, ban and warn, teleport and fly, work;
	/// and the rules they rest on: who may act on whom, and how a moderator is recognised.</summary>
	public class ModerationTests
	{
		/// <summary>
		/// Evaluated on every access, so each use types a login line for mod_admin with admin
		/// rights and then returns the user found by that name.
		/// </summary>
		static User Admin => Login("mod_admin", admin: true);

		/// <summary>
		/// Returns only after the admin has seen the confirmation. A caller that already holds a
		/// user, such as one created with only an SLG ID, passes it in so no login is made for it.
		/// </summary>
		static User Moderator(string name, User user = null)
		{
			user ??= Login(name);
			Say(Admin, "/welbeto-AddModerator " + name, "You have added " + name);
			return user;
		}

		/// <summary>
		/// Tests call this before they end, since the moderator list persists in the settings file
		/// and would otherwise make the user privileged in later tests.
		/// </summary>
		static void Unmod(string name) => Say(Admin, "/welbeto-RemoveModerator " + name, "You have removed " + name);

		/// <summary>
		/// Logging in and then out leaves the user known to the server but not online, which is the
		/// state the offline-target cases need.
		/// </summary>
		static User Offline(string name)
		{
			var user = Login(name);
			Run("logout " + name);
			return user;
		}

		[Fact]
		public void AddListAndRemoveModerator()
		{
			var ann = Login("mod_ann");
			// The refusal before promotion and the panel after it show that the rank alone decides
			// access to this command.
			Say(ann, "/welbeto-PerDemographic", "only by Moderators or Admins");
			// The last argument routes the wait to ann, so this checks the notice the promoted
			// player receives rather than the admin's reply.
			Say(Admin, "/welbeto-AddModerator mod_ann", "has added You to <color=#FFFF00>Moderators", ann);
			// The moderator is stored by Steam ID, not by name.
			Assert.Contains(ann.SteamId, File.ReadAllText(ModFile("Config/Settings.json")));
			Say(Admin, "/welbeto-AddModerator mod_ann", "mod_ann is already a Moderator.");
			Say(ann, "/welbeto-ListMods", "mod_ann");
			Say(ann, "/welbeto-PerDemographic", "Players per Demographic");

			Say(Admin, "/welbeto-RemoveModerator mod_ann", "has removed You from", ann);
			Assert.DoesNotContain(ann.SteamId, File.ReadAllText(ModFile("Config/Settings.json")));
			Say(Admin, "/welbeto-RemoveModerator mod_ann", "mod_ann is not among Moderators.");
			Say(ann, "/welbeto-PerDemographic", "only by Moderators or Admins");
		}

		[Fact]
		public void ListAllPerDemographicAndInactiveDump()
		{
			// bea stays online and bo is known but offline, so only bo can count as inactive.
			Login("mod_bea");
			Offline("mod_bo");
			Say(Admin, "/welbeto-ListAll", "mod_bo");
			string panel = Say(Admin, "/welbeto-PerDemographic", "Players per Demographic");
			// Cuts the panel at the Admins heading so the checks see only that section. If the
			// heading were missing, IndexOf would give -1 and Substring would throw.
			string admins = panel.Substring(panel.IndexOf("Admins</color>"));
			Assert.Contains("mod_admin", admins);
			Assert.DoesNotContain("mod_bea", admins);

			// No one qualifies under a threshold of 100000 days.
			Say(Admin, "/welbeto-ListInactive 100000", "no inacitve players");
			// Moves the clock forward so that bo's last login lies beyond the five-day threshold
			// used below. The finally block moves it back so later tests see the original time.
			Run("time 10");
			try
			{
				// The trailing true also asks for a dump file, which is written after the reply.
				// For that reason the test waits for the save notice before it reads the file.
				string list = Say(Admin, "/welbeto-ListInactive 5, true", "Users inactive in 5 days");
				Assert.Contains("mod_bo", list);
				Assert.DoesNotContain("mod_bea", list);
				WaitMessage(Admin, "Saved dumped inactive player data");
				Assert.Contains("mod_bo", File.ReadAllText(ModFile("Storage/DataDump/InactiveUsersDump.txt")));
			}
			finally
			{
				Run("time -10");
			}
		}

		[Fact]
		public void KickBanAndWarn()
		{
			var cal = Moderator("mod_cal");
			var cy = Login("mod_cy");
			var cid = Login("mod_cid");
			var cam = Login("mod_cam");

			// The announcement is awaited at cid, a bystander, so the kick is shown to reach
			// others. cy's own logout is checked next.
			Say(cal, "/welbeto-Kick mod_cy, spam", "mod_cal has kicked mod_cy due to spam", cid);
			Assert.False(cy.LoggedIn);

			// This Assert.Contains looks for an array element equal to the bare text, so the
			// warning must already be a message of its own when cal's reply has arrived. The
			// prefixed notice is awaited separately.
			Say(cal, "/welbeto-IssueWarn mod_cam, calm down, true", "You have sent a warning to mod_cam");
			Assert.Contains("calm down", Messages(cam));
			WaitMessage(cam, "mod_cal has issued you a warning. calm down");

			Say(cal, "/welbeto-Ban mod_cid, griefing", "mod_cal has banned mod_cid due to griefing");
			// A ban blacklists both IDs, and a new login under the banned name is refused.
			Assert.Contains(cid.SteamId, UserManager.Config.BlackList);
			Assert.Contains(cid.SlgId, UserManager.Config.BlackList);
			Assert.False(Login("mod_cid").LoggedIn);
			Unmod("mod_cal");
		}

		[Fact]
		public void TeleportsMovePlayersAndFlyGoesToTheCaller()
		{
			var dan = Moderator("mod_dan");
			var dee = Login("mod_dee");
			Run("move mod_dan 10 20");
			Run("move mod_dee 40 50");

			// Waits on the position instead of on a reply. The height is not given, and the test
			// pins the resulting y at 80.
			Say(dan, "/welbeto-Teleport 100, 200", () => dan.Position.x == 100 && dan.Position.z == 200);
			Assert.Equal(80, dan.Position.y);
			// -1 keeps the current coordinate, so x stays at 100 while z moves to 300.
			Say(dan, "/welbeto-Teleport -1, 300", () => dan.Position.z == 300);
			Assert.Equal(100, dan.Position.x);
			Say(dan, "/welbeto-TeleportToSomeone mod_dee", () => dan.Position.x == 40 && dan.Position.z == 50);
			Run("move mod_dan 7 8");
			// The first named player is moved to the second. dee lands on dan's 7, 8 from the move
			// just before.
			Say(dan, "/welbeto-TeleportAtoB mod_dee, mod_dan", "With great power");
			Assert.Equal((7f, 8f), (dee.Position.x, dee.Position.z));
			// The -1 for z keeps dee's z of 8 while x becomes 5.
			Say(dan, "/welbeto-TeleportTargetTo mod_dee, 5, -1", () => dee.Position.x == 5 && dee.Position.z == 8);

			// dan is still a moderator, yet Fly is refused and no RPC reaches his client. When the
			// admin calls it, ToggleFly goes to the admin's own player.
			Say(dan, "/welbeto-Fly", "only by Moderators or Admins");
			Assert.Null(dan.Player.LastRpc);
			Say(Admin, "/welbeto-Fly", () => Admin.Player.LastRpc == "ToggleFly");
			Unmod("mod_dan");
		}

		[Fact]
		public void WorkDrainsTheTargetsCalories()
		{
			var eve = Login("mod_eve");
			Say(Admin, "/welbeto-Work mod_eve", () => eve.Stomach.Calories == 0);
			Say(Admin, "/welbeto-Work mod_nobody", "Could not find User with name or ID 'mod_nobody'");
		}

		/// <summary>Offline targets: the commands that need them online say so.</summary>
		[Theory]
		[InlineData("/welbeto-IssueWarn mod_fay, hello, false", "mod_fay is not online")]
		[InlineData("/welbeto-TeleportAtoB mod_fay, mod_admin", "Player you are trying to teleport must be online!")]
		[InlineData("/welbeto-TeleportTargetTo mod_fay, 1, 1", "Check if coordinates exist and are valid.")]
		public void OfflineTargetsAreRefused(string command, string expect)
		{
			Offline("mod_fay");
			Say(Admin, command, expect);
		}

		/// <summary>An admin may act on anyone; a moderator only on plain players.</summary>
		[Theory]
		[InlineData(false, "user", true)]
		[InlineData(false, "mod", false)]
		[InlineData(false, "admin", false)]
		[InlineData(true, "mod", true)]
		[InlineData(true, "admin", true)]
		public void CanRunPreventionDecidesWhoMayKickWhom(bool issuerIsAdmin, string target, bool allowed)
		{
			// Gives each case its own names. For example, a moderator issuer against a mod target
			// gives the suffix mmod, the issuer mod_gimmmod and the victim mod_gtmmod.
			string suffix = (issuerIsAdmin ? "a" : "m") + target;
			User issuer = issuerIsAdmin ? Login("mod_gia" + suffix, admin: true) : Moderator("mod_gim" + suffix);
			string name = "mod_gt" + suffix;
			User victim = target == "mod" ? Moderator(name) : Login(name, admin: target == "admin");

			Say(issuer, $"/welbeto-Kick {name}, test", allowed ? "has kicked " + name : "Only Admins can alter permissions of priviledged players.");
			// A refused kick leaves the victim online, so LoggedIn must equal the opposite of
			// allowed.
			Assert.Equal(!allowed, victim.LoggedIn);
			if (!issuerIsAdmin)
				Unmod(issuer.Name);
			if (target == "mod")
				Unmod(name);
		}

		[Fact]
		public void ModeratorWithOnlyAnSlgIdIsFoundByIt()
		{
			// Creates a user with no Steam ID, only an SLG ID, before the login, so the lookups
			// must fall back to that ID.
			var hal = UserManager.GetOrCreateUser(null, "mod-slg-hal", "mod_hal");
			Login("mod_hal");
			Moderator("mod_hal", hal);
			Assert.Contains("mod-slg-hal", File.ReadAllText(ModFile("Config/Settings.json")));
			Say(hal, "/welbeto-PerDemographic", "Players per Demographic");
			Unmod("mod_hal");
			Say(hal, "/welbeto-PerDemographic", "only by Moderators or Admins");

			// A user with neither ID cannot be stored, and the command answers as if the name were
			// mistyped.
			UserManager.GetOrCreateUser(null, null, "mod_hix");
			Say(Admin, "/welbeto-AddModerator mod_hix", "Check if you typed the name correctly.");
		}
	}
}
