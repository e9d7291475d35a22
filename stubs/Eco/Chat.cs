// Stand-in for the game server's chat: the one entry point for a user's chat line, command lookup and
// dispatch, server messages, the admin commands the plug-in calls, and position tooltips.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Shared.Localization;
using Eco.Shared.Math;
using Eco.Shared.Networking;
using Eco.Shared.Services;
using Eco.Shared.Utils;
using Eco.Simulation.Time;

namespace Eco.Gameplay.Systems.Chat
{
	public enum ChatAuthorizationLevel { User, Admin }

	/// <summary>Marks the classes that hold chat commands.</summary>
	public interface IChatCommandHandler { }

	[AttributeUsage(AttributeTargets.Method)]
	public class ChatCommandAttribute : Attribute
	{
		public ChatCommandAttribute(string name, string description, ChatAuthorizationLevel level = ChatAuthorizationLevel.User)
		{
			Name = name;
			Description = description;
			Level = level;
		}

		public string Name { get; }
		public string Description { get; }
		public ChatAuthorizationLevel Level { get; }
	}

	public class ChatManager : Singleton<ChatManager>
	{
		/// <summary>Asked before a chat line is handled: null or true goes on, false drops the line.</summary>
		public static Func<User, ChatMessage, bool> BeforeMessage;

		public static void ServerMessageToPlayer(LocString msg, User user, bool temporary = false, DefaultChatTags tag = DefaultChatTags.Server, ChatCategory category = ChatCategory.Info)
		{
			user.AddMessage(msg);
		}

		/// <summary>A user's chat line: "/name args" runs the command, anything else is chat.</summary>
		public void SendMessage(User user, string text)
		{
			var msg = new ChatMessage { Sender = user.Name, SenderUILink = user.UILink(), Text = text };
			if (BeforeMessage != null && !BeforeMessage(user, msg)) return;
			if (!msg.Text.StartsWith("/"))
			{
				ProcessMessage(msg);
				return;
			}
			string line = msg.Text.Substring(1);
			int space = line.IndexOf(' ');
			string name = space < 0 ? line : line.Substring(0, space);
			string args = space < 0 ? "" : line.Substring(space + 1).Trim();
			var method = FindCommand(name);
			if (method == null) user.AddMessage($"Unknown command /{name}");
			else InvokeCommand(name, method, args, user, null);
		}

		/// <summary>The [ChatCommand] method of that name (case-insensitive) in the loaded IChatCommandHandler classes.</summary>
		public static MethodInfo FindCommand(string name)
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly != typeof(ChatManager).Assembly && !assembly.GetReferencedAssemblies().Any(a => a.Name == "Eco")) continue;
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var type in types.Where(t => typeof(IChatCommandHandler).IsAssignableFrom(t)))
					foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
						if (string.Equals(method.GetCustomAttribute<ChatCommandAttribute>()?.Name, name, StringComparison.OrdinalIgnoreCase))
							return method;
			}
			return null;
		}

		/// <summary>Runs the command with the arguments split on commas (a User first parameter gets the caller).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InvokeCommand(string commandName, MethodInfo method, string args, User user, INetObject target)
		{
			var parts = args.Split(',').Select(p => p.Trim()).ToArray();
			var parameters = method.GetParameters();
			var values = new object[parameters.Length];
			int next = 0;
			try
			{
				for (int i = 0; i < parameters.Length; i++)
				{
					var type = parameters[i].ParameterType;
					if (i == 0 && type == typeof(User)) values[i] = user;
					else if (type == typeof(INetObject)) values[i] = target;
					else if (next < parts.Length && parts[next] != "") values[i] = Convert.ChangeType(parts[next++], type, CultureInfo.InvariantCulture);
					else if (parameters[i].HasDefaultValue) { values[i] = parameters[i].DefaultValue; next++; }
					else throw new ArgumentException(parameters[i].Name);
				}
			}
			catch (Exception)
			{
				user.AddMessage($"Invalid arguments for /{commandName}");
				ShowHelp(commandName, user);
				return;
			}
			method.Invoke(null, values);
		}

		/// <summary>Sends the user a usage line built from the command's description.</summary>
		public void ShowHelp(string commandName, User user)
		{
			var method = FindCommand(commandName);
			var attribute = method?.GetCustomAttribute<ChatCommandAttribute>();
			if (attribute == null)
			{
				user.AddMessage($"Unknown command /{commandName}");
				return;
			}
			var parameters = method.GetParameters().Skip(1).Select(p => p.HasDefaultValue ? $"[{p.Name}]" : p.Name);
			user.AddMessage($"Usage: /{attribute.Name} {string.Join(", ", parameters)} - {attribute.Description}");
		}

		/// <summary>Delivers a chat line to every online user.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ProcessMessage(ChatMessage msg)
		{
			foreach (var user in UserManager.OnlineUsers)
				user.AddMessage(msg.SenderUILink + ": " + msg.Text);
		}
	}

	public static class AdminCommands
	{
		/// <summary>Unclaims the plots of users offline for more than days.</summary>
		public static void UnclaimAbandoned(User user, float days)
		{
			foreach (var plot in PropertyManager.AllPlots)
				if (plot.Owner != null && WorldTime.Seconds - plot.Owner.LastOnlineTime > TimeUtil.DaysToSeconds(days))
					PropertyManager.ForceUnclaim(plot.Position);
		}

		/// <summary>Sets the time of day of the current world day.</summary>
		public static void Time(User user, float hour)
		{
			WorldTime.Seconds = System.Math.Floor(WorldTime.Seconds / 86400) * 86400 + hour * 3600;
		}
	}
}

namespace Eco.Gameplay.Systems.TextLinks
{
	public class Vector3Tooltip
	{
		private readonly Vector3 position;
		public Vector3Tooltip(Vector3 position) { this.position = position; }
		public string UILink() => position.UILink();
	}
}
