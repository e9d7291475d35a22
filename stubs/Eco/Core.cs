// Stand-in for the game server's core and shared helpers: singletons, ids and registrars, plug-in
// interfaces, localisation strings, vectors, net objects and chat message types. Plain in-memory code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Eco.Gameplay.Economy;
using Eco.Gameplay.LegislationSystem.Titles;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Shared.Math;
using Eco.Shared.Utils;

namespace Eco.Shared.Utils
{
	/// <summary>One shared instance per type, made on first use.</summary>
	public class Singleton<T> where T : class
	{
		public static T Obj { get; } = (T)Activator.CreateInstance(typeof(T), true);
	}

	public interface IHasID
	{
		int Id { get; }
	}

	public static class TimeUtil
	{
		public static double DaysToSeconds(float days) => days * 86400.0;
	}

	public static class TimeFormatter
	{
		/// <summary>Formats a span of seconds as "1d 2h 3m 4s", leaving out leading zero parts.</summary>
		public static string FormatSpan(double seconds, bool a, bool b)
		{
			var t = TimeSpan.FromSeconds(System.Math.Max(0, seconds));
			string s = (t.Days > 0 ? t.Days + "d " : "") + (t.TotalHours >= 1 ? t.Hours + "h " : "") + (t.TotalMinutes >= 1 ? t.Minutes + "m " : "");
			return s + t.Seconds + "s";
		}
	}

	/// <summary>A list of actions, run together by Invoke (e.g. User.OnPickupObject).</summary>
	public class ThreadSafeAction
	{
		private readonly List<Action> actions = new List<Action>();
		public bool Any { get { lock (actions) return actions.Count > 0; } }
		public void Add(Action action) { lock (actions) actions.Add(action); }
		public void Clear() { lock (actions) actions.Clear(); }
		public void Invoke() { Action[] copy; lock (actions) copy = actions.ToArray(); foreach (var a in copy) a(); }
	}

	public static class SharedExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action) { foreach (var item in items.ToArray()) action(item); }
		public static bool IsSet(this string s) => !string.IsNullOrEmpty(s);
		public static int CompareCaseInsensitive(this string a, string b) => string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
		public static string NewlineList(this IEnumerable<string> items) => string.Join("\n", items);
		public static bool DerivesFrom<T>(this Type type) => typeof(T).IsAssignableFrom(type);
	}
}

namespace Eco.Core.Utils
{
	/// <summary>Handed to IInitializablePlugin.Initialize; holds nothing.</summary>
	public class TimedTask { }

	public class ControllerHashSet<T> : HashSet<T> { }

	public interface IRegistrar
	{
		Registrar IdRegistrar { get; }
		IHasID GetByName(string name);
		string StoredTypeName { get; }
	}

	/// <summary>Finds objects of one type by id or by name (case-insensitive) in a live list.</summary>
	public class Registrar : IRegistrar
	{
		private readonly Func<IEnumerable<IHasID>> all;
		private readonly Func<IHasID, string> nameOf;

		public Registrar(string storedTypeName, Func<IEnumerable<IHasID>> all, Func<IHasID, string> nameOf)
		{
			StoredTypeName = storedTypeName;
			this.all = all;
			this.nameOf = nameOf;
		}

		public Registrar IdRegistrar => this;
		public string StoredTypeName { get; }
		public IHasID GetOrDefault(int id) => all().ToArray().FirstOrDefault(x => x != null && x.Id == id);
		public IHasID GetByName(string name) => all().ToArray().FirstOrDefault(x => x != null && string.Equals(nameOf(x), name?.Trim(), StringComparison.OrdinalIgnoreCase));
	}

	public static class IDExtensions
	{
		public static IDictionary<Type, IRegistrar> TypeToRegistrar { get; } = new Dictionary<Type, IRegistrar>
		{
			[typeof(User)] = new Registrar("User", () => UserManager.Users, x => ((User)x).Name),
			[typeof(BankAccount)] = new Registrar("BankAccount", () => BankAccountManager.Obj.All, x => ((BankAccount)x).Name),
			[typeof(Title)] = new Registrar("Title", () => TitleManager.Obj.Titles.Values, x => ((Title)x).Name),
		};
	}
}

namespace Eco.Core.Plugins.Interfaces
{
	public interface IServerPlugin
	{
		string GetStatus();
	}

	public interface IModKitPlugin { }

	public interface IInitializablePlugin
	{
		void Initialize(Eco.Core.Utils.TimedTask timer);
	}
}

namespace Eco.Core.Tests
{
	[AttributeUsage(AttributeTargets.Method)]
	public class CITestAttribute : Attribute
	{
		public CITestAttribute(bool enabled) { }
	}
}

namespace Eco.Core.Localization
{
	public static class TextLoc
	{
		/// <summary>
		/// Returns the text unchanged, where the game's version styles it as a header.
		/// </summary>
		public static string HeaderLocStr(string text) => text;
	}
}

namespace Eco.Shared.Localization
{
	/// <summary>A piece of text shown to players.</summary>
	public struct LocString
	{
		private readonly string text;
		public LocString(string text) { this.text = text; }
		public override string ToString() => text ?? "";
		public static implicit operator string(LocString s) => s.ToString();
	}

	public static class Localizer
	{
		/// <summary>
		/// No translation here: the text is only formatted with the invariant culture, where the
		/// game's Localizer translates it.
		/// </summary>
		public static LocString Do(FormattableString text) => new LocString(text.ToString(CultureInfo.InvariantCulture));
		public static LocString DoStr(string text) => new LocString(text);
	}
}

namespace Eco.Shared.Math
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector2i XZi => new Vector2i((int)System.Math.Floor(x), (int)System.Math.Floor(z));
		public Vector3i XYZi => new Vector3i((int)System.Math.Floor(x), (int)System.Math.Floor(y), (int)System.Math.Floor(z));
		public string UILink() => ToString();
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}, {2:0.#})", x, y, z);
	}

	public struct Vector3i
	{
		public int x, y, z;
		public Vector3i(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
		public static implicit operator Vector3(Vector3i v) => new Vector3(v.x, v.y, v.z);
		public override string ToString() => $"({x}, {y}, {z})";
	}

	public struct Vector2i
	{
		public int x, y;
		public Vector2i(int x, int y) { this.x = x; this.y = y; }
		public override string ToString() => $"({x}, {y})";
	}
}

namespace Eco.Shared.Networking
{
	public interface INetObject { }

	/// <summary>A user's connection while logged in.</summary>
	public class Client
	{
		public bool IsLocal { get; set; }
		/// <summary>Text "to &lt;ip&gt;:3000".</summary>
		public object Connection { get; set; }
	}

	public static class NetObjectManager
	{
		/// <summary>World objects whose Position lies within radius of pos.</summary>
		public static IEnumerable<object> GetObjectsWithin(Vector3 pos, float radius)
		{
			return WorldObjectManager.All.ToArray().Where(o =>
			{
				float dx = o.Position.x - pos.x, dy = o.Position.y - pos.y, dz = o.Position.z - pos.z;
				return dx * dx + dy * dy + dz * dz <= radius * radius;
			}).Cast<object>().ToList();
		}
	}
}

namespace Eco.Shared.Services
{
	public class ChatMessage
	{
		public string Sender { get; set; }
		public string SenderUILink { get; set; }
		public string Text { get; set; }
	}

	public enum ChatCategory { Info, Local, Warning, Error }

	public enum DefaultChatTags { General, Server, Color_Red_Bold }
}
