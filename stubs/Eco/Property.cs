// Stand-in for the game server's land claims: plots keyed by position, the deeds they belong to,
// deed aliases and room checks (Eco.Gameplay.Property, Eco.Gameplay.Aliases, Eco.Gameplay.Rooms).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Eco.Gameplay.Aliases;
using Eco.Gameplay.Players;
using Eco.Gameplay.Stats;
using Eco.Shared.Math;

namespace Eco.Gameplay.Aliases
{
	public class Alias { }

	/// <summary>One user; equal to any other alias of the same user.</summary>
	public class UserAlias : Alias
	{
		public UserAlias(User user) { User = user; }
		public User User { get; }
		public override bool Equals(object obj) => obj is UserAlias other && other.User == User;
		public override int GetHashCode() => User?.GetHashCode() ?? 0;
	}
}

namespace Eco.Gameplay.Rooms
{
	public static class RoomData
	{
		/// <summary>How many room tests were queued.</summary>
		public static int QueuedTests;

		public static void QueueRoomTest(Vector3i position) => Interlocked.Increment(ref QueuedTests);
	}
}

namespace Eco.Gameplay.Property
{
	/// <summary>The users a deed's owner admitted.</summary>
	public class AliasSet : HashSet<Alias>
	{
		public void Delete(Player player, Alias alias) => Remove(alias);
	}

	public class Deed
	{
		static int lastId;

		public Deed(User owner)
		{
			OwnerUser = owner;
			Name = $"{owner?.Name}'s Deed {Id}";
		}

		public int Id { get; } = Interlocked.Increment(ref lastId);
		public string Name { get; set; }
		public string MarkedUpName => Name;
		public User OwnerUser { get; private set; }
		public AliasSet AliasSet { get; } = new AliasSet();
		public void SetOwner(User owner) => OwnerUser = owner;
		public string UILinkContent() => Name;
		public override string ToString() => Name;
	}

	public class PropertyPlot
	{
		public Vector2i Position { get; set; }
		public Deed Deed { get; set; }
		public User Owner => Deed.OwnerUser;
	}

	public static class PropertyManager
	{
		static readonly Dictionary<Vector2i, PropertyPlot> plots = new Dictionary<Vector2i, PropertyPlot>();
		static readonly List<Deed> deeds = new List<Deed>();

		/// <summary>Every claimed plot.</summary>
		public static IEnumerable<PropertyPlot> AllPlots { get { lock (plots) return plots.Values.ToList(); } }

		/// <summary>The plot at the position, null if unclaimed.</summary>
		public static PropertyPlot GetPlot(Vector2i position)
		{
			lock (plots)
				return plots.TryGetValue(position, out var plot) ? plot : null;
		}

		public static Deed CreateDeed(User owner)
		{
			var deed = new Deed(owner);
			lock (deeds)
				deeds.Add(deed);
			return deed;
		}

		/// <summary>A deed of the user with a plot at or next to the position, else a new deed.</summary>
		public static Deed FindNearbyDeedOrCreate(User user, Vector2i position) =>
			AllPlots.FirstOrDefault(p => p.Owner == user && Math.Abs(p.Position.x - position.x) <= 1 && Math.Abs(p.Position.y - position.y) <= 1)?.Deed
			?? CreateDeed(user);

		/// <summary>Claims the plot into the deed; throws for an unknown deed.</summary>
		public static void ForceClaim(int deedId, User user, Vector2i position)
		{
			Deed deed;
			lock (deeds)
				deed = deeds.First(d => d.Id == deedId);
			lock (plots)
				plots[position] = new PropertyPlot { Position = position, Deed = deed };
		}

		/// <summary>Claims the plot into a nearby or new deed of the user.</summary>
		public static void ForceClaim(User user, Vector2i position) => ForceClaim(FindNearbyDeedOrCreate(user, position).Id, user, position);

		public static void ForceUnclaim(Vector2i position)
		{
			lock (plots)
				plots.Remove(position);
		}

		/// <summary>World action: the user claims the free plot under them, asking PlayerActionFlows.Before
		/// first. False when refused or the plot is claimed already.</summary>
		public static bool Claim(User user)
		{
			var position = user.Position.XZi;
			if (!PlayerActionFlows.Allowed(user, PlayerActions.ClaimProperty) || GetPlot(position) != null)
				return false;
			ForceClaim(user, position);
			return true;
		}
	}
}
