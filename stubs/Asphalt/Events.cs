// Replaces the Asphalt mod kit: the event manager, handler attribute and priorities, and the player events.
using System;
using System.Collections.Generic;
using System.Reflection;
using Eco.Gameplay.Players;
using Eco.Shared.Services;

namespace Asphalt.Api.Event
{
	/// <summary>Handlers run from Lowest to Highest; Monitor runs after every other priority.</summary>
	public enum EventPriority
	{
		Lowest,
		Low,
		Normal,
		High,
		Highest,
		Monitor
	}

	/// <summary>Marks a public instance method with one event parameter as a handler.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class EventHandlerAttribute : Attribute
	{
		public EventPriority Priority { get; }

		public EventHandlerAttribute()
			: this(EventPriority.Normal)
		{
		}

		public EventHandlerAttribute(EventPriority priority)
		{
			Priority = priority;
		}
	}

	/// <summary>Base of every event; a handler may cancel it.</summary>
	public abstract class PlayerEvent
	{
		public Player Player { get; }

		public bool Cancelled { get; set; }

		protected PlayerEvent(Player player)
		{
			Player = player;
		}
	}

	public static class EventManager
	{
		sealed class Handler
		{
			public object Listener;
			public MethodInfo Method;
			public Type EventType;
			public EventPriority Priority;
		}

		/// <summary>Kept in priority order, registration order within a priority.</summary>
		static readonly List<Handler> handlers = new List<Handler>();

		public static void RegisterListener(object listener)
		{
			foreach (MethodInfo method in listener.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				EventHandlerAttribute attribute = method.GetCustomAttribute<EventHandlerAttribute>();
				ParameterInfo[] parameters = method.GetParameters();
				if (attribute == null || parameters.Length != 1)
					continue;
				Handler handler = new Handler { Listener = listener, Method = method, EventType = parameters[0].ParameterType, Priority = attribute.Priority };
				lock (handlers)
					handlers.Insert(handlers.FindLastIndex(h => h.Priority <= handler.Priority) + 1, handler);
			}
		}

		public static void UnregisterListener(object listener)
		{
			lock (handlers)
				handlers.RemoveAll(h => ReferenceEquals(h.Listener, listener));
		}

		/// <summary>Runs every handler that takes this event; one that throws is reported and the others still run.</summary>
		public static T CallEvent<T>(T evt) where T : PlayerEvent
		{
			Handler[] snapshot;
			lock (handlers)
				snapshot = handlers.ToArray();
			foreach (Handler handler in snapshot)
			{
				if (!handler.EventType.IsInstanceOfType(evt))
					continue;
				try
				{
					handler.Method.Invoke(handler.Listener, new object[] { evt });
				}
				catch (Exception e)
				{
					Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					Console.WriteLine($"[Asphalt] Event handler {handler.Method.DeclaringType.Name}.{handler.Method.Name} failed on {evt.GetType().Name}: {cause.GetType().Name}: {cause.Message}");
				}
			}
			return evt;
		}
	}
}

namespace Asphalt.Api.Event.PlayerEvents
{
	public class PlayerLoginEvent : PlayerEvent
	{
		public PlayerLoginEvent(Player player)
			: base(player)
		{
		}
	}

	public class PlayerSendMessageEvent : PlayerEvent
	{
		public ChatMessage Message { get; }

		public PlayerSendMessageEvent(Player player, ChatMessage message)
			: base(player)
		{
			Message = message;
		}
	}

	public class PlayerChopTreeEvent : PlayerEvent
	{
		public PlayerChopTreeEvent(Player player)
			: base(player)
		{
		}
	}

	public class PlayerMineEvent : PlayerEvent
	{
		public PlayerMineEvent(Player player)
			: base(player)
		{
		}
	}

	public class PlayerClaimPropertyEvent : PlayerEvent
	{
		public PlayerClaimPropertyEvent(Player player)
			: base(player)
		{
		}
	}
}
