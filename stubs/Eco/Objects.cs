// Stand-in for the game server's world objects, their components, vehicles and the mint
// (Eco.Gameplay.Objects, Eco.Gameplay.Components, Eco.Mods.TechTree, Eco.Gameplay.Interactions).
// Objects exist once placed in WorldObjectManager.All; interacting with a mint mints one coin.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Eco.Core.Utils;
using Eco.Gameplay;
using Eco.Gameplay.Components;
using Eco.Gameplay.Economy;
using Eco.Gameplay.Interactions;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Stats;
using Eco.Shared.Math;

namespace Eco.Gameplay.Interactions
{
	public class InteractionContext
	{
		public Player Player { get; set; }
	}
}

namespace Eco.Gameplay.Objects
{
	public class WorldObject
	{
		readonly List<object> components = new List<object>();

		public Vector3 Position { get; set; }
		public Vector3i Position3i => Position.XYZi;
		public bool Enabled { get; set; } = true;

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		protected void AddComponent(object component) => components.Add(component);

		/// <summary>A player acts on the object (patched by the plug-in).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnActInteract(InteractionContext context)
		{
		}

		public string UILink() => GetType().Name;
		public override string ToString() => GetType().Name;
	}

	public class PhysicsWorldObject : WorldObject
	{
		public User OwnerUser { get; set; }
	}

	public class Vehicle : PhysicsWorldObject { }

	public static class WorldObjectManager
	{
		public static List<WorldObject> All { get; } = new List<WorldObject>();

		/// <summary>World action: puts the object into the world at the position.</summary>
		public static T Place<T>(T obj, Vector3 position) where T : WorldObject
		{
			obj.Position = position;
			lock (All)
				All.Add(obj);
			return obj;
		}
	}
}

namespace Eco.Gameplay.Components
{
	public class MintComponent
	{
		public WorldObject Parent { get; set; }

		/// <summary>Whether the player may use the mint (patched by the plug-in).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CheckStatus(Player player)
		{
			return true;
		}
	}

	public class StatusElement
	{
		public bool Ok { get; private set; }
		public string Message { get; private set; }

		public void SetStatusMessage(bool ok, string msg)
		{
			Ok = ok;
			Message = msg;
		}
	}

	public class StatusComponent
	{
		public ControllerHashSet<StatusElement> Statuses { get; } = new ControllerHashSet<StatusElement>();

		public StatusElement CreateStatusElement()
		{
			var element = new StatusElement();
			Statuses.Add(element);
			return element;
		}
	}
}

namespace Eco.Mods.TechTree
{
	public class MintObject : WorldObject
	{
		public MintObject(Currency currency)
		{
			Currency = currency;
			AddComponent(new MintComponent { Parent = this });
			AddComponent(new StatusComponent());
		}

		public Currency Currency { get; }

		/// <summary>World action: the player uses the mint. Mints one coin into the player's account
		/// when the mint's check passes and no law prevents minting this currency.</summary>
		public bool Interact(Player player)
		{
			OnActInteract(new InteractionContext { Player = player });
			if (!GetComponent<MintComponent>().CheckStatus(player) || Legislation.Laws.Prevents(PlayerActions.MintCurrency, Currency))
				return false;
			player.User.BankAccount.AddCurrency(Currency, 1);
			return true;
		}
	}
}
