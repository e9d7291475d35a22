/*
 * Checks marriages and the chat-tag and title patches on a running server. Users propose and
 * divorce with chat commands, and pairs are then looked up in Storage/Marriages.json through
 * Married. Allow switches the module, and every test that turns it on turns it off in a finally
 * block, so tests that expect it off still see it off. Tooltip and title tests check Eco's user
 * and title objects directly, plus Config/ChatTags.json.
 */
using System.IO;
using System.Linq;
using Eco.Gameplay.LegislationSystem.Titles;
using Eco.Gameplay.Players;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Job 39 (marriages) and job 47 (the tooltip and title patches).</summary>
	public class MarriagesTests
	{
		static User Admin => Login("marr_adm", admin: true);

		/// <summary>Switches the marriages module on or off, whatever it was.</summary>
		static void Allow(bool on) => Say(Admin, "/welbeto-MarriagesAllow " + (on ? "true" : "false"), on ? "enabled" : "disabled");

		/// <summary>
		/// Matches one key/value pair in the saved JSON, with a's id as Key and b's as Value, so
		/// the order of the two users matters.
		/// </summary>
		static bool Married(User a, User b) =>
			System.Text.RegularExpressions.Regex.IsMatch(File.ReadAllText(ModFile("Storage/Marriages.json")), $"\"Key\": {a.Id},\\s*\"Value\": {b.Id}\\s*}}");

		/// <summary>
		/// The proposer's reply is checked, so the proposal must go through for the helper to
		/// return.
		/// </summary>
		static void Marry(User a, User b) => Say(a, "/welbeto-Marry " + b.Name, "You have <color=yellow>married</color> player " + b.Name);

		static string Tags() => File.ReadAllText(ModFile("Config/ChatTags.json"));

		[Fact]
		public void MarryListAndDivorce()
		{
			var ann = Login("marr_ann");
			var ben = Login("marr_ben");
			Allow(true);
			try
			{
				Marry(ann, ben);
				WaitMessage(ben, "marr_ann asked to <color=green>marry</color> you");
				WaitMessage(ben, "marr_ann <color=orange>married</color> you!");
				Assert.True(Married(ann, ben));
				Say(ann, "/welbeto-MarriagesList", "marr_ann and marr_ben");
				Say(ben, "/welbeto-Divorce marr_ann", "You have <color=red>divorced</color> player marr_ann");
				WaitMessage(ann, "marr_ben <color=red>divorced you!</color>");
				Assert.False(Married(ann, ben));
			}
			finally
			{
				Allow(false);
			}
		}

		[Theory]
		[InlineData("Marry marr_cid", "Marriages module is disabled.")]
		[InlineData("Divorce marr_cid", "Marriages module is disabled.")]
		[InlineData("MarriagesList", "Marriages are disabled on this server.")]
		[InlineData("MarriagesAllow false", "Marriages are already disabled on this server.")]
		public void WithTheModuleDisabledNothingIsDone(string command, string answer)
		{
			// Logs in marr_cid so the named target exists, and each command then fails only
			// because the module is off.
			Login("marr_cid");
			Allow(false);
			Say(Admin, "/welbeto-" + command, answer);
		}

		[Theory]
		[InlineData("proposer", "Marriage proposal aborted.")]
		[InlineData("target", "Target player refused your marriage proposal.")]
		[InlineData("offline", "Target player must be online!")]
		public void AProposalNotAgreedToMarriesNobody(string refusal, string answer)
		{
			var dan = Login("marr_dan");
			var eli = Login("marr_eli");
			Allow(true);
			try
			{
				// For the offline case the target is logged out; otherwise either the proposer or
				// the target is set to answer no to the confirmation.
				if (refusal == "offline")
					Run("logout marr_eli");
				else
					(refusal == "proposer" ? dan : eli).Player.ConfirmAnswer = false;
				Say(dan, "/welbeto-Marry marr_eli", answer);
				Assert.False(Married(dan, eli));
			}
			finally
			{
				dan.Player.ConfirmAnswer = true;
				// Login gives marr_eli's user back after the offline case too, so her answer can
				// be reset.
				Login("marr_eli").Player.ConfirmAnswer = true;
				Allow(false);
			}
		}

		[Fact]
		public void MarriedPlayersCannotMarryAgainNorDivorceOthers()
		{
			var fay = Login("marr_fay");
			var gil = Login("marr_gil");
			var hal = Login("marr_hal");
			var ida = Login("marr_ida");
			var joe = Login("marr_joe");
			Allow(true);
			try
			{
				Marry(fay, gil);
				Marry(hal, ida);
				Say(hal, "/welbeto-Marry marr_fay", "marr_hal is already married!");
				Say(joe, "/welbeto-Marry marr_fay", "marr_fay is already married!");
				// Both fay and hal are married, but not to each other, so there is no marriage to
				// cancel.
				Say(fay, "/welbeto-Divorce marr_hal", "Unable to find marriage to cancel.");
				Say(joe, "/welbeto-Divorce marr_fay", "marr_joe is not married!");
				Say(fay, "/welbeto-Divorce marr_joe", "marr_joe is not married!");
				Assert.True(Married(fay, gil) && Married(hal, ida));
			}
			finally
			{
				Allow(false);
			}
		}

		[Fact]
		public void AMarriedPlayersTooltipNamesTheSpouseEvenWithTheModuleOff()
		{
			var kay = Login("marr_kay");
			var lou = Login("marr_lou");
			Allow(true);
			try
			{
				Marry(kay, lou);
			}
			finally
			{
				Allow(false);
			}
			// Checked after the module has been turned off again: the spouse is still shown.
			Assert.StartsWith("Logged in.", kay.TooltipStatus);
			Assert.EndsWith("Married to: marr_lou</size>", kay.TooltipStatus);
			Run("logout marr_lou");
			// The spouse's tooltip keeps the marriage line once they log out.
			Assert.StartsWith("Logged out.", lou.TooltipStatus);
			Assert.Contains("Married to: marr_kay", lou.TooltipStatus);
			Assert.DoesNotContain("Married to", Login("marr_max").TooltipStatus);
		}

		[Fact]
		public void AddedRenamedAndRemovedTitlesKeepTheirChatTags()
		{
			Run("title marr_Elder");
			var title = TitleManager.Obj.Titles.Values.First(t => t.Name == "marr_Elder");
			// The tag file follows the title through being added, renamed and removed.
			Assert.Contains("\"Title\": \"marr_Elder\"", Tags());
			title.SetName(Admin.Player, "marr_Sage");
			Assert.Equal("marr_Sage", title.Name);
			Assert.Contains("\"Title\": \"marr_Sage\"", Tags());
			Assert.True(TitleManager.Obj.TryRemove(title));
			Assert.DoesNotContain("\"Title\": \"marr_Sage\"", Tags());
		}

		[Theory]
		[InlineData("Admin")]
		[InlineData("Head Moderator")]
		[InlineData("owner")]
		public void ARenameToAStaffNameIsRefused(string name)
		{
			Run("title marr_Scribe");
			var title = TitleManager.Obj.Titles.Values.First(t => t.Name == "marr_Scribe");
			var admin = Admin;
			// Marks the admin's message count, so only the refusal sent after the rename attempt
			// is awaited.
			int mark = Count(admin);
			try
			{
				title.SetName(admin.Player, name);
				// The rename is refused, so the title keeps its name.
				Assert.Equal("marr_Scribe", title.Name);
				WaitMessage(admin, name + " cannot be used or contained within a title as it is a special tag.", mark);
			}
			finally
			{
				TitleManager.Obj.TryRemove(title);
			}
		}
	}
}
