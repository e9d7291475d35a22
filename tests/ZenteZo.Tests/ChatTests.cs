/*
 * Drives the plug-in's chat features end to end on the shared test server. Users are logged in by
 * name, commands and chat lines are typed for them through Say and Run, and each step names the
 * text that has to show up in reply or in a relayed message. Titles come from the host's `title`
 * line and are handed out with `appoint`. Settings that commands write are read back from the
 * plug-in's JSON files, and tests that change a server-wide setting restore it in a finally block,
 * because titles and settings stay in place from one test to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Eco.Gameplay.LegislationSystem.Titles;
using Eco.Gameplay.Players;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Announcements, pop-ups, the chat log and chat tags (jobs 12-15, 45, 46).</summary>
	public class ChatTests
	{
		/// <summary>
		/// Creates the title only when none of that name exists yet. TitleManager.AddTitle never
		/// checks names, so calling `title` a second time would register another title with the
		/// same name under a new id.
		/// </summary>
		static void Title(string name)
		{
			Boot();
			if (!TitleManager.Obj.Titles.Values.Any(t => t.Name == name))
				Run("title " + name);
		}

		/// <summary>
		/// Regex.Escape makes every character literal. Callers take this count before an action and
		/// wait for it to rise, so a matching line left by an earlier test cannot satisfy the wait.
		/// </summary>
		static int Occurrences(string text) => Regex.Matches(Server.Console, Regex.Escape(text)).Count;

		[Fact]
		public void AnnouncementsReachEveryOnlinePlayerOnly()
		{
			var admin = Login("chat_ann_admin", admin: true);
			var ann = Login("chat_ann_ann");
			var gone = Login("chat_ann_gone");
			Run("logout chat_ann_gone");
			// The mark is taken after the logout, so the check below looks only at what was sent
			// to the offline user from this point on.
			int mark = Count(gone);

			Say(ann, "/welbeto-Announce Hi", "Denied.");
			Say(admin, "/welbeto-Announce Hello everyone", "[SERVER ANNOUNCEMENT]: </color></size><size=24>Hello everyone</size>", ann);
			Say(admin, "/welbeto-AnnouncePopUp Big news", "ServerAnnouncement: Big news", ann);
			// The {0} is filled with each recipient's own name, so the admin who sent the pop-up
			// gets "Hi chat_ann_admin".
			Say(admin, "/welbeto-AnnouncePopUpOK Hi {0}", "Hi chat_ann_ann", ann);
			WaitMessage(admin, "Hi chat_ann_admin");
			Assert.DoesNotContain(Messages(gone, mark), m => m.Contains("ANNOUNCEMENT") || m.Contains("Big news") || m.Contains("Hi chat_ann_gone"));
			// Puts the user back online, the state Login left it in.
			Run("login chat_ann_gone");
		}

		[Fact]
		public void SendPopUpReachesAnOnlineTargetOnly()
		{
			var admin = Login("chat_pop_admin", admin: true);
			var target = Login("chat_pop_target");
			Login("chat_pop_gone");
			Run("logout chat_pop_gone");

			// The text before the first comma names the target; the rest is the message.
			Say(admin, "/welbeto-SendPopUp chat_pop_target, personal note", "personal note", target);
			Say(admin, "/welbeto-SendPopUp chat_pop_gone, personal note", "ERROR</color> Target Player is not online.");
			Run("login chat_pop_gone");
		}

		[Fact]
		public void ChatLoggerWritesLinesOnlyWhileEnabled()
		{
			var admin = Login("chat_log_admin", admin: true);
			string folder = Path.Combine(Folder, "Mods", "ZenteZo", "Logs", "ChatLog");
			// Joins every file in the log folder, and returns an empty string while the folder
			// does not exist yet.
			Func<string> log = () => Directory.Exists(folder) ? string.Concat(Directory.GetFiles(folder).Select(File.ReadAllText)) : "";
			try
			{
				int on = Occurrences("Chat Logger handler activated.");
				Say(admin, "/welbeto-LogChat true", "enabled</color> Chat Logger.");
				// Enabling a second time is refused as already done, and the setting is still
				// expected to be stored as true in Settings.json.
				Say(admin, "/welbeto-LogChat true", "Chat Logger is already enabled.");
				Assert.Contains("\"LogChat\": true", File.ReadAllText(ModFile("Config/Settings.json")));
				// The handler registers after the reply comes back, so the test waits for a new
				// activation line rather than writing chat straight away.
				Eventually(() => Occurrences("Chat Logger handler activated.") > on, "the chat logger to register");
				Run("chat_log_admin: first logged line");
				Assert.Contains("[chat_log_admin]: first logged line", log());

				int off = Occurrences("Chat Logger handler deactivated.");
				Say(admin, "/welbeto-LogChat false", "disabled</color> Chat Logger.");
				Eventually(() => Occurrences("Chat Logger handler deactivated.") > off, "the chat logger to unregister");
				Run("chat_log_admin: line after the logger stopped");
				Assert.DoesNotContain("line after the logger stopped", log());
			}
			finally
			{
				// Typed as a raw line so the logger is turned off even when an assert above
				// failed.
				Run("chat_log_admin: /welbeto-LogChat false");
			}
		}

		[Fact]
		public void TitleTagIsConfiguredCheckedAndShownInChat()
		{
			Title("ChatTestSheriff");
			var admin = Login("chat_tag_admin", admin: true);
			var sheriff = Login("chat_tag_sheriff");
			Run("appoint chat_tag_sheriff ChatTestSheriff");

			// The arguments are title, colour, show in chat and show in tooltip. As the asserts
			// show, "red" is stored and displayed as #FF0000.
			Say(admin, "/welbeto-TagConfigure ChatTestSheriff, red, true, false", "Tag configuration changed.");
			string panel = Say(admin, "/welbeto-TagCheck ChatTestSheriff", "Tag Configuration:");
			Assert.Contains("Tag Color: </color><color=#FF0000>#FF0000</color>", panel);
			Assert.Contains("Show in Chat: </color><color=#FF0000>True", panel);
			Assert.Contains("Show in Tooltip: </color><color=#FF0000>False", panel);
			Assert.Contains("\"Color\": \"#FF0000\"", File.ReadAllText(ModFile("Config/ChatTags.json")));

			Say(sheriff, "on patrol", "</b>[<color=#FF0000>ChatTestSheriff</color>]chat_tag_sheriff: on patrol", admin);
		}

		[Theory]
		[InlineData("ChatTestJudge, pinkish, true, true", "Selected color is invalid.")]
		[InlineData("ChatNoSuchTag, red, true, true", "Specified tag ChatNoSuchTag does not exist.")]
		[InlineData("ChatTestJudge, blue, true, true", "returns multiple tags")]
		[InlineData("Chat Head Admin, blue, true, true", "Specified tag Chat Head Admin does not exist.")]
		public void TagConfigureRefusesBadColoursAndUnknownOrAmbiguousTags(string arguments, string error)
		{
			Title("ChatTestJudge");
			Title("ChatTestJudgeAide");
			Title("Chat Head Admin");
			var admin = Login("chat_bad_admin", admin: true);

			Say(admin, "/welbeto-TagConfigure " + arguments, error);
		}

		[Fact]
		public void StaffTagCustomNameIsSetShownAndCleared()
		{
			Title("ChatTestSheriff");
			var admin = Login("chat_name_admin", admin: true);
			try
			{
				// A custom name needs at least three characters; "Bo" has two.
				Say(admin, "/welbeto-TagCustomNameSet Admin, Bo", "Custom name must contain at least three characters.");
				// Custom names are accepted only for special tags such as Admin; a title tag is
				// refused.
				Say(admin, "/welbeto-TagCustomNameSet ChatTestSheriff, Chief", "This command applies only to special tags");
				Say(admin, "/welbeto-TagCustomNameSet Admin, Chief", "Admin configuration updated.");
				Assert.Contains("Custom Name: </color>", Say(admin, "/welbeto-TagCheck Admin", "Tag Configuration:"));
				Say(admin, "named", ">Chief</color>]chat_name_admin: named");
			}
			finally
			{
				// Runs even after a failed assert, so the Admin tag does not keep "Chief" for
				// later tests.
				Say(admin, "/welbeto-TagCustomNameClear Admin", "Admin configuration updated.");
			}
			// A second clear finds no custom name and reports that, and chat falls back to the
			// plain "Admin" tag.
			Say(admin, "/welbeto-TagCustomNameClear Admin", "Nothing to clear");
			Say(admin, "unnamed", ">Admin</color>]chat_name_admin: unnamed");
		}

		[Fact]
		public void ServerOwnerTagShowsServerOwner()
		{
			var admin = Login("chat_owner_admin", admin: true);
			var owner = Login("chat_owner");
			string settings = ModFile("Config/Settings.json");
			string before = File.ReadAllText(settings);
			Action<string> setOwner = id =>
			{
				// Only the quoted value of ServerOwnerSteamID is replaced, so the rest of the file
				// stays exactly as it was read before the test.
				File.WriteAllText(settings, Regex.Replace(before, "\"ServerOwnerSteamID\": \"[^\"]*\"", $"\"ServerOwnerSteamID\": \"{id}\""));
				Say(admin, "/welbeto-Reload", "reloaded from the files");
			};
			try
			{
				setOwner(owner.SteamId);
				Say(owner, "owner here", ">Server Owner</color>]chat_owner: owner here");
			}
			finally
			{
				// Resets the owner to "0" and reloads, then writes back the exact text read at the
				// start and reloads again.
				setOwner("0");
				File.WriteAllText(settings, before);
				Say(admin, "/welbeto-Reload", "reloaded from the files");
			}
		}

		[Fact]
		public void TooltipShowsTooltipTagsAndChatShowsOnlyChatTags()
		{
			Title("ChatTestScout");
			var admin = Login("chat_tip_admin", admin: true);
			var scout = Login("chat_tip_scout");
			var plain = Login("chat_tip_plain");
			Run("appoint chat_tip_scout ChatTestScout");

			// Chat is off and tooltip is on, so the tag should show only in the scout's Reputation
			// text.
			Say(admin, "/welbeto-TagConfigure ChatTestScout, blue, false, true", "Tag configuration changed.");
			string tooltip = scout.Reputation;
			Assert.StartsWith("</b><size=21><color=#0000FF>ChatTestScout</color></size><br>Reputation: ", tooltip);
			// A user with no configured title gets the bare reputation text with no tag prefix.
			Assert.StartsWith("Reputation: ", plain.Reputation);

			string line = Say(scout, "scouting", "chat_tip_scout: scouting", admin);
			Assert.DoesNotContain("ChatTestScout", line);
		}
	}
}
