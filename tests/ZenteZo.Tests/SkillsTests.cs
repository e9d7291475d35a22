/*
 * Drives the skill commands through chat and checks the results directly on the target's Skillset,
 * Talentset, SpecialtyPoints and XP. Most targets come from Target, which logs the user in and
 * straight out again, so the answer speaks of an offline player rather than of a kick.
 * ResetTalentsKicksAnOnlineTarget is the one test that keeps its target online. Each test uses its
 * own user name, and theories add the case values to it, so no case inherits another's skills.
 */
using System.Linq;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Job 27: skills, talents and points, and the skill-name matching rules.</summary>
	public class SkillsTests
	{
		/// <summary>
		/// Calls Login on every use; each command below is sent by this admin.
		/// </summary>
		static User Admin => Login("skills_ann", admin: true);

		/// <summary>A fresh target for each test, left offline so no command waits for a kick.</summary>
		static User Target(string name)
		{
			// Logging in first makes sure the user exists, with a Skillset and Talentset the test
			// can read afterwards.
			var user = Login(name);
			Run($"logout {name}");
			return user;
		}

		/// <summary>
		/// Returns null when the user does not have the skill; the ResetJob theory expects null for
		/// an unlearned skill.
		/// </summary>
		static Skill SkillOf(User user, string typeName) => user.Skillset.Skills.FirstOrDefault(s => s.Type.Name == typeName);

		[Fact]
		public void GiveSkillPointsAndSpecPoints()
		{
			var ben = Login("skills_ben");
			// 250 skill points become 2 specialty points with 50 XP left over, as the next two
			// asserts show.
			Say(Admin, "/welbeto-GiveSkillPoints skills_ben, 250", "has granted you 250 skillpoints", ben);
			Assert.Equal(2, ben.SpecialtyPoints);
			Assert.Equal(50, ben.XP);
			// Negative amounts are accepted and taken from XP: 50 - 30 leaves 20.
			Say(Admin, "/welbeto-GiveSkillPoints skills_ben, -30", "been given -30 skillpoints");
			Assert.Equal(20, ben.XP);
			// Three specialty points are added to the two already held, giving 5.
			Say(Admin, "/welbeto-GiveSpecPoint 3, skills_ben", "has granted you 3 specialisation point(s)", ben);
			Assert.Equal(5, ben.SpecialtyPoints);
		}

		[Fact]
		public void SetJobLevelRaisesClampsAndLowers()
		{
			var cid = Target("skills_cid");
			Say(Admin, "/welbeto-SetJobLevel skills_cid, Mining, 3", "Set skill Mining to level <b>3</b>");
			Assert.Equal(3, SkillOf(cid, "MiningSkill").Level);
			// Learning Mining brought the specialty-point count to 1.
			Assert.Equal(1, cid.SpecialtyPoints);
			Say(Admin, "/welbeto-SetJobLevel skills_cid, Mining, 5", "Set skill Mining to level <b>5</b>");
			// Raising a skill that is already learned does not change the specialty-point count.
			Assert.Equal(1, cid.SpecialtyPoints);
			// A level of 12 is clamped: the answer and the skill both show 7.
			Say(Admin, "/welbeto-SetJobLevel skills_cid, Carpentry, 12", "Set skill Carpentry to level <b>7</b>");
			Assert.Equal(7, SkillOf(cid, "CarpentrySkill").Level);

			// Talents are added directly to check which of them a later reset removes.
			cid.Talentset.Talents.Add(typeof(MiningLuckyBreakTalent));
			cid.Talentset.Talents.Add(typeof(CarpentryParallelTalent));
			// A negative level takes Mining to 0, and only Mining's talent is removed; Carpentry's
			// talent stays.
			Say(Admin, "/welbeto-SetJobLevel skills_cid, Mining, -2", "skills_cid is offline. No need to kick");
			Assert.Equal(0, SkillOf(cid, "MiningSkill").Level);
			Assert.Equal(new[] { typeof(CarpentryParallelTalent) }, cid.Talentset.Talents.ToArray());
		}

		[Theory]
		[InlineData("Carpentry", false, 0, null)]
		[InlineData("Logging", false, 0, 0)]
		[InlineData("Logging", true, 1, 0)]
		public void ResetJobUnlearnsScrollSkillsAndZeroesOthers(string skill, bool refund, int pointsLeft, int? levelLeft)
		{
			var dee = Target("skills_dee_" + skill + refund);
			// Each case starts by learning the skill at level 4 and holding one talent from each
			// of the two skills.
			Say(Admin, $"/welbeto-SetJobLevel {dee.Name}, {skill}, 4", "Completed!");
			dee.Talentset.Talents.Add(typeof(LoggingCleanupTalent));
			dee.Talentset.Talents.Add(typeof(CarpentryParallelTalent));
			Say(Admin, $"/welbeto-ResetJob {dee.Name}, {skill}, {refund}", $"Abandoned skill {skill} for user {dee.Name}");
			// Carpentry disappears from the skillset (null). Logging stays at level 0, and one
			// point is returned only when refund is true.
			Assert.Equal(levelLeft, SkillOf(dee, skill + "Skill")?.Level);
			Assert.Equal(pointsLeft, dee.SpecialtyPoints);
			// Only the talent of the skill that was not reset remains.
			Assert.Single(dee.Talentset.Talents);
		}

		[Fact]
		public void ResetTalentsKicksAnOnlineTarget()
		{
			var eve = Login("skills_eve");
			eve.Talentset.Talents.Add(typeof(MiningSweepingHandsTalent));
			// The kick notices must arrive after this mark.
			int mark = Count(eve);
			Say(Admin, "/welbeto-ResetTalents skills_eve", "Talents for user: skills_eve have been reset.");
			Assert.Empty(eve.Talentset.Talents);
			WaitMessage(eve, "Relog</color> is needed due to Talents reset.", mark);
			// An online target is kicked after the reset, with a reason that names the admin.
			Eventually(() => !eve.LoggedIn, "the kick", 15);
			Assert.Contains("You have been kicked by skills_ann: Talents reset.", Messages(eve, mark));
		}

		[Fact]
		public void ResetPlayerWipesOrKeepsScrollSkills()
		{
			var fay = Target("skills_fay");
			Say(Admin, "/welbeto-SetJobLevel skills_fay, Carpentry, 3", "Completed!");
			Say(Admin, "/welbeto-SetJobLevel skills_fay, Mining, 3", "Completed!");
			Say(Admin, "/welbeto-GiveSkillPoints skills_fay, 40", "Completed!");
			fay.Talentset.Talents.Add(typeof(MiningLuckyBreakTalent));

			// With true, the scroll-taught Carpentry stays at level 0 next to Survival; Mining and
			// the talent go, and 2 specialty points and 40 XP remain.
			Say(Admin, "/welbeto-ResetPlayer skills_fay, true", "<color=#FFFF00>WILL</color> be retained");
			Assert.Equal(new[] { "SurvivalSkill", "CarpentrySkill" }, fay.Skillset.Skills.Select(s => s.Type.Name).ToArray());
			Assert.Equal(0, SkillOf(fay, "CarpentrySkill").Level);
			Assert.Empty(fay.Talentset.Talents);
			Assert.Equal(2, fay.SpecialtyPoints);
			Assert.Equal(40, fay.XP);

			// With false, only Survival is left and the specialty points drop to 0; XP is asserted
			// at 3.
			Say(Admin, "/welbeto-ResetPlayer skills_fay, false", "<color=#FFFF00>WON'T</color> be retained");
			Assert.Equal(new[] { "SurvivalSkill" }, fay.Skillset.Skills.Select(s => s.Type.Name).ToArray());
			Assert.Equal(0, fay.SpecialtyPoints);
			Assert.Equal(3, fay.XP);
		}

		[Fact]
		public void LoginEndsWithNoNegativeSpecPoints()
		{
			var gus = Target("skills_gus");
			Say(Admin, "/welbeto-SetJobLevel skills_gus, Mining, 2", "Completed!");
			Say(Admin, "/welbeto-SetJobLevel skills_gus, Logging, 2", "Completed!");
			// Two learned specialties minus 5 points leaves -3.
			Say(Admin, "/welbeto-GiveSpecPoint -5, skills_gus", "been given -5");
			Assert.Equal(-3, gus.SpecialtyPoints);
			// Logging the user in again lifts the negative count up to the number of specialties
			// held, 2.
			Login("skills_gus");
			Eventually(() => gus.SpecialtyPoints == 2, "the login check to lift the points to the two specialties held");
		}

		[Theory]
		[InlineData("Fishing", 2, "Could not find specified skill. Check skill name.")]
		[InlineData("ing", 2, "Skill string: ing returns multiple skills. Use more precise name.")]
		[InlineData("Mining", 0, "Selected level 0. To reset skill, please use command: welbeto-ResetJob")]
		[InlineData("Survival", 3, "Survival is a Root Skill and cannot be altered.")]
		[InlineData("Carpentry", 9, "Skill already on requested level.")]
		public void SetJobLevelMistakes(string skill, int level, string error)
		{
			var hal = Target("skills_hal");
			// For the level-9 case Carpentry is first set to 7; the request for 9 must then answer
			// that the skill is already at the requested level.
			if (level == 9)
				Say(Admin, "/welbeto-SetJobLevel skills_hal, Carpentry, 7", "Completed!");
			Say(Admin, $"/welbeto-SetJobLevel skills_hal, {skill}, {level}", error);
		}

		[Theory]
		[InlineData("Cooking", "CookingSkill")]
		[InlineData("advanced cooking", "AdvancedCookingSkill")]
		[InlineData("cARPENtry", "CarpentrySkill")]
		[InlineData("arpen", "CarpentrySkill")]
		public void SkillNamesMatchByPartOrWholeName(string typed, string skillType)
		{
			// Spaces are dropped so that each case gets its own user name.
			var ivy = Target("skills_ivy_" + typed.Replace(" ", ""));
			Say(Admin, $"/welbeto-SetJobLevel {ivy.Name}, {typed}, 2", "Completed!");
			// Exactly one skill is at level 2, and it is the expected one, whether the name was
			// typed in another case, with spaces, or as part of the name.
			Assert.Equal(new[] { skillType }, ivy.Skillset.Skills.Where(s => s.Level == 2).Select(s => s.Type.Name).ToArray());
		}

		[Fact]
		public void ResetJobOfAnUnknownOrAmbiguousSkillChangesNothing()
		{
			var jo = Target("skills_jo");
			// A skill the user never learned, and an ambiguous part like "ook", are both refused.
			Say(Admin, "/welbeto-ResetJob skills_jo, Logging, false", "ERROR</color> skills_jo doesn't know skill Logging");
			Say(Admin, "/welbeto-ResetJob skills_jo, ook, false", "Skill string: ook returns multiple skills");
			// Neither refused call gives any specialty points back.
			Assert.Equal(0, jo.SpecialtyPoints);
		}
	}
}
