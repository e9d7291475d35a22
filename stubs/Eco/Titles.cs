// Stand-in for the game server's titles and their registry (Eco.Gameplay.LegislationSystem.Titles).
// Adding, removing and renaming go through the methods the plug-in patches.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Eco.Gameplay.Players;
using Eco.Shared.Utils;

namespace Eco.Gameplay.LegislationSystem.Titles
{
	public class Title : IHasID
	{
		static int lastId;

		public Title(string name) { Name = name; }

		public int Id { get; } = Interlocked.Increment(ref lastId);
		public string Name { get; private set; }
		public List<User> Appointees { get; } = new List<User>();

		public void Appoint(User user)
		{
			if (!Appointees.Contains(user))
				Appointees.Add(user);
		}

		/// <summary>Renames the title (patched by the plug-in).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetName(Player player, string newName)
		{
			Name = newName;
		}

		public string UILink() => Name;
		public override string ToString() => Name;
	}

	public class TitleManager : Singleton<TitleManager>
	{
		public Dictionary<int, Title> Titles { get; } = new Dictionary<int, Title>();

		/// <summary>World action: creates a title and registers it through OnTitleAdded.</summary>
		public Title AddTitle(string name)
		{
			var title = new Title(name);
			OnTitleAdded(title);
			return title;
		}

		/// <summary>Registers an added title (patched by the plug-in).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnTitleAdded(object obj)
		{
			if (obj is Title title)
				Titles[title.Id] = title;
		}

		/// <summary>Removes the title; false when it was not registered (patched by the plug-in).</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryRemove(object obj)
		{
			return obj is Title title && Titles.Remove(title.Id);
		}
	}
}
