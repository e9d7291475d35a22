// Stand-in for the game server's items, skills and talents (Eco.Gameplay.Items, Eco.Gameplay.Skills)
// and the mod kit's player set-up (Eco.ModKit.Statics): a handful of skills, one of them a root skill,
// one whose name is part of another's, listed in Item.AllItems, and per-user skill and talent sets.
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;

namespace Eco.Gameplay.Items
{
	public class Item
	{
		/// <summary>Every known item; the skills are in the group "Skills".</summary>
		public static IEnumerable<Item> AllItems { get; } = new Item[] { new SurvivalSkill(), new MiningSkill(), new LoggingSkill(), new CarpentrySkill(), new CookingSkill(), new AdvancedCookingSkill() };

		public string Group { get; protected set; }
		public Type Type => GetType();
	}
}

namespace Eco.Gameplay.Skills
{
	public abstract class Talent { }
	public class MiningSweepingHandsTalent : Talent { }
	public class MiningLuckyBreakTalent : Talent { }
	public class LoggingCleanupTalent : Talent { }
	public class CarpentryParallelTalent : Talent { }

	/// <summary>The talents a skill offers at one level.</summary>
	public class TalentGroup
	{
		public TalentGroup(IEnumerable<Type> talents) { Talents = talents; }
		public IEnumerable<Type> Talents { get; }
	}

	public abstract class Skill : Item
	{
		internal readonly bool requiresScroll;

		protected Skill(bool isRoot, bool requiresScroll, params Type[] talents)
		{
			Group = "Skills";
			IsRoot = isRoot;
			this.requiresScroll = requiresScroll;
			Talents = new[] { new TalentGroup(talents) };
		}

		/// <summary>Raised when any skill set changed.</summary>
		public static Action OnSkillsChanged = () => { };

		public int Level { get; private set; }
		public bool IsRoot { get; }
		public IEnumerable<TalentGroup> Talents { get; }
		public SkillTree SkillTree => SkillTree.SkillTreeFromSkill(Type);
		public string DisplayName => Type.Name.Replace("Skill", "");
		public void ForceSetLevel(int level) => Level = level;
		public string UILink() => DisplayName;
		public override string ToString() => DisplayName;
	}

	public class SurvivalSkill : Skill { public SurvivalSkill() : base(true, false) { } }
	public class MiningSkill : Skill { public MiningSkill() : base(false, false, typeof(MiningSweepingHandsTalent), typeof(MiningLuckyBreakTalent)) { } }
	public class LoggingSkill : Skill { public LoggingSkill() : base(false, false, typeof(LoggingCleanupTalent)) { } }
	public class CarpentrySkill : Skill { public CarpentrySkill() : base(false, true, typeof(CarpentryParallelTalent)) { } }
	public class CookingSkill : Skill { public CookingSkill() : base(false, false) { } }
	public class AdvancedCookingSkill : Skill { public AdvancedCookingSkill() : base(false, false) { } }

	public class SkillTree
	{
		/// <summary>The skill of that type as listed in Item.AllItems.</summary>
		public Skill StaticSkill { get; private set; }
		public bool RequiresScroll => StaticSkill.requiresScroll;

		public static SkillTree SkillTreeFromSkill(Type type) => new SkillTree { StaticSkill = Item.AllItems.OfType<Skill>().First(s => s.Type == type) };
	}

	/// <summary>The skills one user knows.</summary>
	public class Skillset
	{
		public Skillset(User owner) { LearnDefaults(); }

		public Skill[] Skills { get; set; } = new Skill[0];

		/// <summary>Specialties held: non-root skills above level 0.</summary>
		public int SpecialtyCount => Skills.Count(s => !s.IsRoot && s.Level > 0);
		public float SpecialtyCost => 100f;

		public void Clear() => Skills = new Skill[0];
		public void RefreshSkills() { }
		public void PointAdded(Skill skill) { }

		/// <summary>Adds the skill at level 0 unless it is known already.</summary>
		public void LearnSkill(Type type)
		{
			if (!Skills.Any(s => s.Type == type))
				Skills = Skills.Append((Skill)Activator.CreateInstance(type)).ToArray();
		}

		internal void LearnDefaults()
		{
			foreach (var root in Item.AllItems.OfType<Skill>().Where(s => s.IsRoot))
				LearnSkill(root.Type);
		}
	}

	/// <summary>The talents one user picked.</summary>
	public class Talentset
	{
		public ICollection<Type> Talents { get; } = new HashSet<Type>();
		public bool HasTalent(string talentTypeName) => Talents.Any(t => t.Name == talentTypeName);
	}
}

namespace Eco.ModKit.Statics
{
	public static class StaticModPlayer
	{
		/// <summary>Gives the user the root skills again.</summary>
		public static void AddDefaultSkills(User user) => user.Skillset.LearnDefaults();

		/// <summary>Stats follow from the skills; nothing is kept apart here.</summary>
		public static void BuildUserStats(User user) { }
	}
}
