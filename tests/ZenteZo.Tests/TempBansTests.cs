/*
 * Tests temporary mutes, action bans and server bans, which the mod stores in
 * Storage/TempBans.json. Most tests place and lift bans on the shared running server and check
 * what players see, what the console logs and what the file holds. The last two tests start
 * separate processes in a new temporary folder. A first run places bans by command, SetExpiration
 * then edits their stored expiry in the raw JSON text, and a second run shows how stored bans are
 * loaded, enforced, expired or dropped at start.
 */
using System;
using System.Globalization;
using System.IO;
using Eco.Gameplay.Players;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Jobs 10, 11 and 50: temporary bans are placed, enforced, listed, lifted and expire,
	/// also across a restart of the start.</summary>
	public class TempBansTests
	{
		static User Admin => Login("tb_admin", admin: true);

		/// <summary>
		/// Returns the file's text read fresh on each use, so asserts see the latest save.
		/// </summary>
		static string TempBansFile => File.ReadAllText(ModFile("Storage/TempBans.json"));

		[Fact]
		public void MuteCancelsChatUntilUnmuted()
		{
			var ann = Login("tb_ann");
			var abe = Login("tb_abe");
			// The two numbers are hours then minutes, here 0h 10m, and the notice is checked at
			// the muted user.
			Say(Admin, "/welbeto-Mute tb_ann, 0, 10", "You have been muted by tb_admin for", ann);
			// The new mute is saved under the user's id.
			Assert.Contains($"\"OwnerId\": {ann.Id},", TempBansFile);
			// A second mute on the same user is refused.
			Say(Admin, "/welbeto-Mute tb_ann, 1, 0", "This user has been muted already");
			Say(Admin, "/welbeto-ListTempBans", "tb_ann");

			int mark = Count(abe);
			// The muted user's chat is refused, and the second player must not receive it.
			Say(ann, "hello there", "You are currently prevented from chatting");
			Assert.DoesNotContain(Messages(abe, mark), m => m.Contains("hello there"));

			Say(Admin, "/welbeto-UnMute tb_ann", "tb_admin has unmuted you.", ann);
			// Once unmuted, chat is delivered to the other player again.
			Say(ann, "back again", "tb_ann: back again", abe);
			// The lifted mute is also removed from the stored list, which the server logs.
			Eventually(() => Server.Console.Contains("Removed expired Mute for user tb_ann"), "the lifted mute to be removed");
			Say(Admin, "/welbeto-UnMute tb_ann", "This user is not muted.");
		}

		[Theory]
		[InlineData("Chopping", "chop", "chopped a tree", "could not chop the tree", "chopping trees", "already unable to chop", "Tree chopping ban")]
		[InlineData("Mining", "mine", "mined a block", "could not mine the block", "mining", "already unable to mine", "Mining ban")]
		[InlineData("Claiming", "claim", "claimed the plot", "could not claim the plot", "claiming land", "already unable to claim land", "Land claiming ban")]
		public void ActionBansCancelTheActionUntilAllowed(string command, string action, string done, string refused, string prevented, string twice, string banName)
		{
			// One user per case, so the three ban kinds never share a target.
			string name = "tb_b" + action;
			var user = Login(name);
			Run($"move {name} 7717 7717");

			Say(Admin, $"/welbeto-Prevent{command} {name}, 1, 0", "You have applied");
			// A second ban of the same kind is refused with the case's "already unable" text.
			Say(Admin, $"/welbeto-Prevent{command} {name}, 0, 5", twice);
			int mark = Count(user);
			// Run returns the console result of the action, which must be the refusal while the
			// ban holds.
			Assert.Equal($"{name} {refused}", Run($"{action} {name}"));
			WaitMessage(user, "You are currently prevented from " + prevented, mark);

			Say(Admin, $"/welbeto-Allow{command} {name}", $"ban for {name} has been lifted.");
			Assert.Equal($"{name} {done}", Run($"{action} {name}"));
			// The lifted ban is removed from storage, which the console logs under the ban's name.
			Eventually(() => Server.Console.Contains($"Removed expired {banName} for user {name}"), "the lifted ban to be removed");
			// Lifting twice reports that the user is not prevented.
			Say(Admin, $"/welbeto-Allow{command} {name}", "This user is not prevented from " + prevented);
		}

		[Fact]
		public void PreventClaimingSettingNeedsTheRulesAccepted()
		{
			var cal = Login("tb_cal");
			Run("move tb_cal 760 760");
			// With this setting on, claiming needs the rules accepted, even without any ban.
			Say(Admin, "/welbeto-RulesPreventClaim true", "You have <color=#FFFF00>enabled</color> Claim Prevention");
			try
			{
				Assert.Equal("tb_cal could not claim the plot", Run("claim tb_cal"));
				WaitMessage(cal, "You need to <color=yellow>accept rules</color>");
				Say(cal, "/welbeto-RulesAccept", "Acceptance succeeded!");
				Assert.Equal("tb_cal claimed the plot", Run("claim tb_cal"));
			}
			finally
			{
				// Switched off in finally so that other claim tests are not affected.
				Say(Admin, "/welbeto-RulesPreventClaim false", "You have <color=#FFFF00>disabled</color> Claim Prevention");
			}
		}

		[Fact]
		public void TemporaryServerBanBlacklistsUntilLifted()
		{
			var dan = Login("tb_dan");
			Say(Admin, "/welbeto-BanPlayerTemporary tb_dan, 2, 0", "You have applied temporary server ban on user tb_dan for 2h 0m");
			// The ban logs the user out at once and adds the SteamId to the server blacklist.
			Assert.False(dan.LoggedIn);
			Assert.Contains(dan.SteamId, UserManager.Config.BlackList);
			// A new login attempt while banned must fail.
			Assert.False(Login("tb_dan").LoggedIn);
			// A second ban on an already banned player is refused.
			Say(Admin, "/welbeto-BanPlayerTemporary tb_dan, 1, 0", "already removed from the server has an active ban timer");

			Say(Admin, "/welbeto-UnbanPlayerTemporary tb_dan", "Active ban for player tb_dan has been lifted.");
			// After lifting, neither the SteamId nor the SlgId may stay on the blacklist.
			Eventually(() => !UserManager.Config.BlackList.Contains(dan.SteamId) && !UserManager.Config.BlackList.Contains(dan.SlgId), "the blacklist to lose tb_dan");
			Assert.True(Login("tb_dan").LoggedIn);
			Say(Admin, "/welbeto-UnbanPlayerTemporary tb_dan", "No temporary server bans detected on this user.");
		}

		/// <summary>Times the commands refuse, and a moderator acting on an admin.</summary>
		[Theory]
		[InlineData("tb_admin", "Mute tb_eli, -2, -30", "cannot be both zero")]
		[InlineData("tb_admin", "PreventMining tb_eli, 169, 0", "must be lower than <color=yellow>168")]
		[InlineData("tb_admin", "BanPlayerTemporary tb_eli, 0, 0", "cannot be both zero")]
		[InlineData("tb_emo", "Mute tb_admin, 1, 0", "Only Admins can alter permissions of priviledged players.")]
		[InlineData("tb_emo", "Mute tb_emi, 1, 0", "Only Admins can alter permissions of priviledged players.")]
		public void HarmlessMistakesAreRefused(string issuer, string command, string expect)
		{
			Login("tb_eli");
			// Both issuers are made moderators for every case, so the role check applies to them.
			foreach (string mod in new[] { "tb_emo", "tb_emi" })
			{
				Login(mod);
				Say(Admin, "/welbeto-AddModerator " + mod, mod);
			}
			try
			{
				// The issuer is looked up by name, so the admin and the moderator cases run
				// through the same call.
				Say(UserManager.FindUserByName(issuer), "/welbeto-" + command, expect);
				// No refused command may leave a stored ban for the target's id.
				Assert.DoesNotContain("\"OwnerId\": " + UserManager.FindUserByName("tb_eli").Id + ",", TempBansFile);
			}
			finally
			{
				// The roles are removed even when the assert fails.
				foreach (string mod in new[] { "tb_emo", "tb_emi" })
					Say(Admin, "/welbeto-RemoveModerator " + mod, mod);
			}
		}

		/// <summary>A fresh folder where a first run of the start placed bans by command.</summary>
		static string FolderWithBans(string commands)
		{
			// A new folder per call, named with a GUID in "N" form, so parallel or repeated runs
			// never share files.
			string folder = Path.Combine(Path.GetTempPath(), "zentezo-tempbans-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			// The first run executes the given console lines, which leaves the placed bans saved
			// in this folder.
			StartProcess(folder, commands);
			return folder;
		}

		static string BansFile(string folder) => Path.Combine(folder, "Mods", "ZenteZo", "Storage", "TempBans.json");

		/// <summary>Rewrites the expiry of the stored ban of that user id.</summary>
		static void SetExpiration(string folder, int ownerId, string expiration)
		{
			string json = File.ReadAllText(BansFile(folder));
			// Finds the user's entry by its id and then the first Expiration after it. 15 is the
			// length of the text "Expiration": " including the quotes, so start points at the
			// first character of the date.
			int start = json.IndexOf("\"Expiration\": \"", json.IndexOf($"\"OwnerId\": {ownerId},")) + 15;
			// Replaces everything up to the date's closing quote with the new value and keeps the
			// rest of the file unchanged.
			File.WriteAllText(BansFile(folder), json.Substring(0, start) + expiration + json.Substring(json.IndexOf('"', start)));
		}

		/// <summary>
		/// The invariant culture keeps the date text independent of the machine's locale.
		/// </summary>
		static string Format(DateTime date, string format = "dd.MM.yyyy HH:mm:ss") => date.ToString(format, CultureInfo.InvariantCulture);

		[Fact]
		public void StoredBansHoldAfterARestartThenExpire()
		{
			// Ids follow login order, so ann's mute is stored under 2 and bo's ban under 3, the
			// ids passed to SetExpiration below.
			string folder = FolderWithBans("login admin admin\nlogin ann\nlogin bo\nadmin: /welbeto-Mute ann, 0, 30\nadmin: /welbeto-BanPlayerTemporary bo, 2, 0\n");
			// The mute now ends 8 seconds from now, well before its original 30 minutes.
			DateTime expiry = DateTime.Now.AddSeconds(8);
			SetExpiration(folder, 2, Format(expiry));
			// The ban of bo in the old form, which is read as digits only and rewritten. It ends a
			// few seconds after the mute, whose removal reloads the list from the file.
			SetExpiration(folder, 3, Format(expiry.AddSeconds(3), "dd/MM/yyyy HH:mm:ss"));

			// Second run: ann chats 2 seconds in, while still muted. The run then sleeps past both
			// expiries before bo logs in again and ann chats.
			string output = StartProcess(folder, "login ann\nlogin bo\nsleep 2\nann: still here\nsleep 11\nlogin bo\nann: free again\n");
			// bo's first login in the second run is still refused.
			Assert.Contains("> bo is banned", output);
			Assert.Contains("Loaded stored Mute for user ann, that expires on " + Format(expiry), output);
			Assert.Contains("Loaded stored Server ban for user bo, that expires on " + Format(expiry.AddSeconds(3)), output);
			Assert.Contains("[to ann] <color=#50C878>[ZenteZo]:</color> <color=#ff0000>ERROR</color> You are currently prevented from chatting", output);
			// The muted chat must not reach anyone.
			Assert.DoesNotContain("still here", output);
			Assert.Contains("[to ann] Your Mute has expired", output);
			Assert.Contains("Removed expired Server ban for user bo", output);
			Assert.Contains("> bo logged in", output);
			Assert.Contains("[to bo] ann: free again", output);
			// Once both bans have expired, the file holds no ban entry with a Type field.
			Assert.DoesNotContain("\"Type\"", File.ReadAllText(BansFile(folder)));
		}

		/// <summary>Stored mining bans with an expiry too far ahead, in an earlier month, unreadable,
		/// or of a user that is gone, are dropped at start; a good one in the same file holds.</summary>
		[Fact]
		public void StoredBansWithBadDatesAreDropped()
		{
			string ban(string name) => $"admin: /welbeto-PreventMining {name}, 1, 0\n";
			// Ids in login order: far 2, late 3, bad 4, good 5.
			string folder = FolderWithBans("login admin admin\nlogin far\nlogin late\nlogin bad\nlogin good\n" + ban("far") + ban("late") + ban("bad") + ban("good"));
			// Ten days ahead, a month back, and an unreadable date are the three bad expiries.
			SetExpiration(folder, 2, Format(DateTime.Now.AddDays(10)));
			SetExpiration(folder, 3, Format(DateTime.Now.AddMonths(-1)));
			SetExpiration(folder, 4, "next tuesday");
			string json = File.ReadAllText(BansFile(folder));
			// Inserts an entry for id 99, which no user has, at the start of the list.
			File.WriteAllText(BansFile(folder), json.Replace("\"TempBansList\": [", $"\"TempBansList\": [ {{ \"OwnerId\": 99, \"Expiration\": \"{Format(DateTime.Now.AddHours(1))}\", \"Type\": \"Mining\" }},"));

			// Each user tries to mine once the stored bans have loaded.
			string output = StartProcess(folder, "login far\nlogin late\nlogin bad\nlogin good\nsleep 2\nmine far\nmine late\nmine bad\nmine good\n");
			Assert.Contains("Loaded stored Mining ban for user far with expiration date out of range", output);
			Assert.Contains("Loaded stored Mining ban for user late with expiration date out of range", output);
			Assert.Contains("Unable to parse date and time for the loaded ban type: Mining for user: bad date string next tuesday", output);
			Assert.Contains("Loaded stored ban for not existing user", output);
			Assert.Contains("Removed malformed Mining ban for user bad", output);
			// The three dropped bans no longer stop mining, while good's ban still holds.
			Assert.Contains("> far mined a block", output);
			Assert.Contains("> late mined a block", output);
			Assert.Contains("> bad mined a block", output);
			Assert.Contains("> good could not mine the block", output);
			// The file keeps good's entry (id 5) and loses the one for the missing user.
			Assert.Contains("\"OwnerId\": 5,", File.ReadAllText(BansFile(folder)));
			Assert.DoesNotContain("\"OwnerId\": 99,", File.ReadAllText(BansFile(folder)));
		}
	}
}
