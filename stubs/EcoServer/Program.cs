// The start: a console stand-in for the game server. It does the host's part and no more: loads
// ZenteZo.dll through the mod kit replacement, then reads lines from its input (see README.md for
// the line formats) and prints what the players are sent.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Asphalt;
using Eco.Core.Plugins.Interfaces;
using Eco.Gameplay.Economy;
using Eco.Gameplay.LegislationSystem.Titles;
using Eco.Gameplay.Objects;
using Eco.Gameplay.Players;
using Eco.Gameplay.Property;
using Eco.Gameplay.Stats;
using Eco.Gameplay.Systems.Chat;
using Eco.Mods.TechTree;
using Eco.Shared.Math;
using Eco.Simulation.Time;

namespace EcoServer
{
	public static class Program
	{
		public static void Main()
		{
			// The users and the black list of an earlier run in this folder.
			UserManager.LoadConfig();
			IServerPlugin plugin = null;
			try
			{
				plugin = (IServerPlugin)Boot();
			}
			catch (Exception e)
			{
				// The plug-in has printed its own report above; the host only says that it stopped.
				Console.WriteLine("ZenteZo could not be loaded: " + e.Message);
				Environment.Exit(1);
			}
			// The host shows each loaded plug-in with its status.
			Console.WriteLine($"> {plugin}: {plugin.GetStatus()}");
			string line;
			while ((line = Console.ReadLine()) != null)
				Run(line);
			UserManager.Obj.SaveConfig();
			// The plug-in's own threads never end.
			Environment.Exit(0);
		}

		/// <summary>Loads the plug-in from this program's folder, as the host does.</summary>
		public static object Boot(bool postEnable = true)
		{
			User.MessageSent += (user, text) => Console.WriteLine($"[to {user.Name}] {text}");
			Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenteZo.dll"));
			return PluginLoader.Load(plugin, postEnable);
		}

		/// <summary>Carries out one input line; returns what it printed itself, if anything.</summary>
		public static string Run(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				return null;
			string reply;
			try
			{
				reply = Execute(line);
			}
			catch (Exception e)
			{
				reply = "error: " + e.Message;
			}
			if (reply != null)
				Console.WriteLine("> " + reply);
			return reply;
		}

		static string Execute(string line)
		{
			// "name: text" is a chat line or a /command typed by that user.
			int colon = line.IndexOf(':');
			int space = line.IndexOf(' ');
			if (colon > 0 && (space < 0 || colon < space))
			{
				string text = line.Substring(colon + 1).Trim();
				// Only commands can come from an offline user (as from the server's console).
				User sender = text.StartsWith("/") ? Find(line.Substring(0, colon)) : Online(line.Substring(0, colon));
				ChatManager.Obj.SendMessage(sender, text);
				// Commands run on the thread pool; a short pause keeps piped lines in order.
				if (text.StartsWith("/"))
					Thread.Sleep(300);
				return null;
			}

			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (w[0].ToLowerInvariant())
			{
				case "login":
					User user = UserManager.Login(w[1], w.Skip(2).Contains("admin"), w.Skip(2).FirstOrDefault(a => a.Contains('.')) ?? "127.0.0.1");
					return user.LoggedIn ? $"{user.Name} logged in (id {user.Id}, SteamId {user.SteamId})" : $"{user.Name} is banned";
				case "logout":
					UserManager.Logout(Find(w[1]));
					return $"{w[1]} logged out";
				case "sleep":
					Thread.Sleep(TimeSpan.FromSeconds(Number(w[1])));
					return null;
				case "time":
					WorldTime.Seconds += Number(w[1]) * 86400;
					return $"world time is now {WorldTime.Seconds:0} s";
				case "move":
					Find(w[1]).Player.SetPosition(new Vector3(Number(w[2]), 50, Number(w[3])));
					return $"{w[1]} is at {w[2]}, {w[3]}";
				case "currency":
					User owner = Find(w[1]);
					Currency currency = CurrencyManager.Obj.Currencies.FirstOrDefault(c => c.CurrencyName == w[2])
						?? CurrencyManager.Obj.CreateCurrency(w[2], w.Length > 4 && w[4] == "credit" ? CurrencyType.Credit : CurrencyType.Backed, owner, w.Length > 4 && w[4] == "backed");
					owner.BankAccount.AddCurrency(currency, Number(w[3]));
					return $"{owner.Name} holds {owner.BankAccount.GetCurrencyHoldingVal(currency)} {currency.CurrencyName}";
				case "globalcurrency":
					CurrencyManager.Obj.SetDefaultCurrency(CurrencyManager.Obj.Currencies.First(c => c.CurrencyName == w[1]));
					return $"{w[1]} is the global currency";
				case "title":
					Title title = TitleManager.Obj.AddTitle(string.Join(" ", w.Skip(1)));
					return $"title {title.Name} (id {title.Id})";
				case "appoint":
					TitleManager.Obj.Titles.Values.First(t => t.Name == string.Join(" ", w.Skip(2))).Appoint(Find(w[1]));
					return null;
				case "vehicle":
					Vehicle vehicle = WorldObjectManager.Place(new Vehicle { OwnerUser = w[1] == "none" ? null : Find(w[1]) }, Find(w.Length > 2 ? w[2] : w[1]).Position);
					return $"a vehicle at {vehicle.Position.x}, {vehicle.Position.z}";
				case "contract":
					return $"contract {string.Join(" ", w.Skip(1))} has id {EconomyManager.Contracts.Add(string.Join(" ", w.Skip(1)))}";
				case "mint":
					User minter = Find(w[1]);
					MintObject mint = WorldObjectManager.Place(new MintObject(CurrencyManager.Obj.Currencies.First(c => c.CurrencyName == w[2])), minter.Position);
					return mint.Interact(minter.Player) ? $"{minter.Name} minted 1 {w[2]}" : $"{minter.Name} could not mint {w[2]}";
				case "chop":
					return PlayerActionFlows.ChopTree(Online(w[1])) ? $"{w[1]} chopped a tree" : $"{w[1]} could not chop the tree";
				case "mine":
					return PlayerActionFlows.MineBlock(Online(w[1])) ? $"{w[1]} mined a block" : $"{w[1]} could not mine the block";
				case "claim":
					return PropertyManager.Claim(Online(w[1])) ? $"{w[1]} claimed the plot" : $"{w[1]} could not claim the plot";
				default:
					return "unknown line: " + line;
			}
		}

		static User Find(string name) => UserManager.FindUserByName(name.Trim()) ?? throw new ArgumentException("no user " + name);

		static User Online(string name) => Find(name) is User user && user.LoggedIn ? user : throw new ArgumentException(name.Trim() + " is not online");

		static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
	}
}
