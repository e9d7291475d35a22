// Stand-in for the game server's laws: the government, the law registry and the law logic
// objects a law is built from (Eco.Gameplay.Legislation, Eco.Gameplay.LegislationSystem.LawLogic*),
// and the player actions laws and events speak of (Eco.Gameplay.Stats). Laws are plain data.
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Gameplay.Economy;
using Eco.Gameplay.LegislationSystem;
using Eco.Gameplay.LegislationSystem.LawLogic;
using Eco.Gameplay.LegislationSystem.LawLogic.Clauses;
using Eco.Gameplay.LegislationSystem.LawLogic.Fields;
using Eco.Gameplay.Players;
using Eco.Gameplay.Stats;

namespace Eco.Gameplay
{
	/// <summary>The world's government and its laws.</summary>
	public static class Legislation
	{
		public static Government Government { get; } = new Government();
		public static LawManager Laws { get; } = new LawManager();

		/// <summary>Tells the clients that the laws changed; nothing to do here.</summary>
		public static void Signal() { }
	}
}

namespace Eco.Gameplay.Stats
{
	public enum PlayerActions { MintCurrency, ChopTree, MineBlock, ClaimProperty }

	/// <summary>World actions a player performs; each asks Before first.</summary>
	public static class PlayerActionFlows
	{
		/// <summary>Asked before an action; null or true allows it.</summary>
		public static Func<User, PlayerActions, bool> Before;

		public static bool Allowed(User user, PlayerActions action) => Before?.Invoke(user, action) ?? true;

		public static bool ChopTree(User user) => Allowed(user, PlayerActions.ChopTree);
		public static bool MineBlock(User user) => Allowed(user, PlayerActions.MineBlock);
	}
}

namespace Eco.Gameplay.LegislationSystem
{
	public class Government { }

	public class Law
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public LawLogicRoot Root { get; set; }
		public string UILink() => Title;
		public override string ToString() => Title;
	}

	public class LawManager
	{
		readonly List<Law> all = new List<Law>();

		public IEnumerable<Law> AllNonFailedLaws => all;

		/// <summary>Enacts the law without a vote.</summary>
		public void ForceAddLaw(string title, string description, LawLogicRoot root, object a, object b, object c, Government government, LawManager laws)
		{
			all.Add(new Law { Title = title, Description = description, Root = root });
		}

		/// <summary>Whether a law prevents the action for a currency, named by id or by name.</summary>
		public bool Prevents(PlayerActions action, Currency currency) =>
			all.Select(l => l.Root?.Clauses.Elements[0].Value).OfType<PreventActionClause>()
				.SelectMany(c => c.Actions.Elements)
				.Any(e => e.Value == action && (e.Currency.Value == currency.Id.ToString()
					|| string.Equals(e.Currency.Value, currency.CurrencyName, StringComparison.OrdinalIgnoreCase)));
	}

	/// <summary>A settable value of a law element.</summary>
	public class LawField<T>
	{
		public T Value { get; private set; }
		public void SetValue(T value) => Value = value;
	}
}

namespace Eco.Gameplay.LegislationSystem.LawLogic
{
	public enum LawClauseType { PreventAction }

	/// <summary>One clause slot of a law.</summary>
	public class ClauseSlot
	{
		public object Value { get; private set; }

		/// <summary>Puts a new clause of that type in the slot and returns it.</summary>
		public object SetValue(LawClauseType type) => Value = type == LawClauseType.PreventAction ? new PreventActionClause() : null;
	}

	public class ClauseList
	{
		public List<ClauseSlot> Elements { get; } = new List<ClauseSlot> { new ClauseSlot() };
	}

	public class LawLogicRoot
	{
		public LawLogicRoot(Government government, LawManager laws) { }
		public ClauseList Clauses { get; } = new ClauseList();
	}
}

namespace Eco.Gameplay.LegislationSystem.LawLogic.Fields
{
	public enum QueryType { OneOf }
}

namespace Eco.Gameplay.LegislationSystem.LawLogic.Results
{
	public enum LawResultType { TransactionDenied }
}

namespace Eco.Gameplay.LegislationSystem.LawLogic.Clauses
{
	using Eco.Gameplay.LegislationSystem.LawLogic.Results;

	/// <summary>One action a clause names, with its query and currency.</summary>
	public class ActionElement : LawField<PlayerActions>
	{
		public LawField<QueryType> QueryType { get; } = new LawField<QueryType>();
		public LawField<string> Currency { get; } = new LawField<string>();
	}

	public class ActionList
	{
		public List<ActionElement> Elements { get; } = new List<ActionElement>();
		public LawField<LawResultType> Result { get; } = new LawField<LawResultType>();
		public void AddElement() => Elements.Add(new ActionElement());
	}

	public class PreventActionClause
	{
		public ActionList Actions { get; } = new ActionList();
	}
}

namespace Eco.Gameplay.LegislationSystem.LawLogic.ActionQueries
{
	using Eco.Gameplay.LegislationSystem.LawLogic.Clauses;

	/// <summary>The currency part of an action element.</summary>
	public class CurrencyActionQuery
	{
		public CurrencyActionQuery(ActionElement element) { Currency = element.Currency; }
		public LawField<string> Currency { get; }
	}
}
