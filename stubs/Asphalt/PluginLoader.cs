// Replaces the Asphalt mod kit: the loader that runs a plug-in's life cycle and turns the game's hooks into events.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Asphalt.Api.Event;
using Asphalt.Api.Event.PlayerEvents;
using Asphalt.Service;
using Asphalt.Storeable;
using Eco.Core.Plugins.Interfaces;
using Eco.Core.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Stats;
using Eco.Gameplay.Systems.Chat;
using DefaultValues = Asphalt.Storeable.Storeable.DefaultValuesAttribute;
using StorageLocation = Asphalt.Storeable.Storeable.StorageLocationAttribute;

namespace Asphalt
{
	public static class PluginLoader
	{
		/// <summary>
		/// Wires the game's hooks to the events, then finds the [AsphaltPlugin] class and runs
		/// OnPreInject, the injection, the constructor, Initialize and (when asked) OnPostEnable.
		/// </summary>
		public static object Load(Assembly assembly, bool postEnable = true)
		{
			UserManager.LoggedIn -= OnLoggedIn;
			UserManager.LoggedIn += OnLoggedIn;
			ChatManager.BeforeMessage = (user, message) => !EventManager.CallEvent(new PlayerSendMessageEvent(user.Player, message)).Cancelled;
			PlayerActionFlows.Before = Allowed;

			Type type = assembly.GetTypes().First(t => t.GetCustomAttribute<AsphaltPluginAttribute>() != null);
			string modName = type.GetCustomAttribute<AsphaltPluginAttribute>().ModName ?? type.Name;
			Call(type.GetMethod("OnPreInject", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null), null);
			Inject(type, modName);
			object plugin = Activator.CreateInstance(type);
			(plugin as IInitializablePlugin)?.Initialize(new TimedTask());
			if (postEnable)
				Call(type.GetMethod("OnPostEnable", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null), plugin);
			return plugin;
		}

		/// <summary>Fills each static [Inject] property with a storage loaded from Mods/&lt;mod&gt;/&lt;location&gt;.</summary>
		static void Inject(Type type, string modName)
		{
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
			{
				if (property.GetCustomAttribute<InjectAttribute>() == null)
					continue;
				string location = Path.Combine("Mods", modName, property.GetCustomAttribute<StorageLocation>()?.Location ?? property.Name);
				if (property.PropertyType == typeof(IUserStorageCollection))
				{
					property.SetValue(null, new UserStoreCollection(location));
					continue;
				}
				string name = property.GetCustomAttribute<DefaultValues>()?.MethodName;
				MethodInfo defaults = name == null ? null
					: type.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static, null, Type.EmptyTypes, null)
						?? throw new MissingMethodException(type.FullName, name);
				property.SetValue(null, new JsonFileStore(location + ".json", defaults == null ? null : () => (KeyDefaultValue[])Call(defaults, null), false));
			}
		}

		/// <summary>Invokes a method (if any), rethrowing what it throws rather than the reflection wrapper.</summary>
		static object Call(MethodInfo method, object target)
		{
			try
			{
				return method?.Invoke(target, null);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		static void OnLoggedIn(User user)
		{
			EventManager.CallEvent(new PlayerLoginEvent(user.Player));
		}

		static bool Allowed(User user, PlayerActions action)
		{
			PlayerEvent evt = action switch
			{
				PlayerActions.ChopTree => new PlayerChopTreeEvent(user.Player),
				PlayerActions.MineBlock => new PlayerMineEvent(user.Player),
				PlayerActions.ClaimProperty => new PlayerClaimPropertyEvent(user.Player),
				_ => null
			};
			return evt == null || !EventManager.CallEvent(evt).Cancelled;
		}
	}
}
