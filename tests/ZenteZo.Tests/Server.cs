using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Eco.Gameplay.Players;
using Xunit;

namespace ZenteZo.Tests
{
	/// <summary>
	/// Drives the real plug-in through the start (stubs/EcoServer), as a person at its console would.
	/// The plug-in keeps its state in static fields, so it is booted once per test run, in a fresh
	/// temporary folder; tests use their own user names to stay apart.
	/// </summary>
	public static class Server
	{
		static readonly object gate = new object();
		static readonly StringBuilder console = new StringBuilder();
		static bool booted;

		public static string Folder { get; private set; }

		/// <summary>Everything printed on the console since the boot.</summary>
		public static string Console { get { lock (console) return console.ToString(); } }

		public static void Boot()
		{
			lock (gate)
			{
				if (booted)
					return;
				Folder = Path.Combine(Path.GetTempPath(), "zentezo-tests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(Folder);
				Environment.CurrentDirectory = Folder;
				System.Console.SetOut(new Tee(System.Console.Out));
				EcoServer.Program.Boot();
				booted = true;
			}
		}

		/// <summary>One line typed at the start; returns the start's own answer.</summary>
		public static string Run(string line)
		{
			Boot();
			return EcoServer.Program.Run(line);
		}

		public static User Login(string name, bool admin = false, string ip = "127.0.0.1")
		{
			Run($"login {name}{(admin ? " admin" : "")} {ip}");
			return UserManager.FindUserByName(name);
		}

		/// <summary>Types a chat line or command as the user, then waits for a message containing
		/// <paramref name="expect"/> to reach <paramref name="to"/> (the user when null).</summary>
		public static string Say(User user, string text, string expect, User to = null)
		{
			to ??= user;
			int mark = Count(to);
			Run($"{user.Name}: {text}");
			return WaitMessage(to, expect, mark);
		}

		/// <summary>Types a line as the user and waits until the condition holds.</summary>
		public static void Say(User user, string text, Func<bool> until)
		{
			Run($"{user.Name}: {text}");
			Eventually(until, text);
		}

		public static int Count(User user) { lock (user.Messages) return user.Messages.Count; }

		public static string WaitMessage(User user, string expect, int from = 0)
		{
			string found = null;
			Eventually(() =>
			{
				lock (user.Messages)
					found = user.Messages.Skip(from).FirstOrDefault(m => m.IndexOf(expect, StringComparison.OrdinalIgnoreCase) >= 0);
				return found != null;
			}, $"a message to {user.Name} containing \"{expect}\"; got:\n" + string.Join("\n", Messages(user, from)));
			return found;
		}

		public static string[] Messages(User user, int from = 0) { lock (user.Messages) return user.Messages.Skip(from).ToArray(); }

		/// <summary>Waits (bounded) for what a command does on the thread pool.</summary>
		public static void Eventually(Func<bool> condition, string what, int seconds = 10)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > seconds)
					Assert.Fail("Timed out waiting for " + what);
				Thread.Sleep(50);
			}
		}

		/// <summary>Runs the start as its own process in <paramref name="folder"/>, with the given
		/// input, and returns what it printed. <paramref name="httpProxy"/>, when given, is the child's http_proxy.</summary>
		public static string StartProcess(string folder, string input, string httpProxy = null)
		{
			var info = new ProcessStartInfo("mono", '"' + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EcoServer.exe") + '"')
			{
				WorkingDirectory = folder,
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			if (httpProxy != null)
				info.EnvironmentVariables["http_proxy"] = httpProxy;
			using var process = Process.Start(info);
			var error = process.StandardError.ReadToEndAsync();
			process.StandardInput.Write(input);
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			Assert.True(process.WaitForExit(60000), "the start did not end");
			return output + error.Result;
		}

		/// <summary>A file under Mods/ZenteZo of the test folder.</summary>
		public static string ModFile(string relative) => Path.Combine(Folder, "Mods", "ZenteZo", relative);

		sealed class Tee : TextWriter
		{
			readonly TextWriter inner;
			public Tee(TextWriter inner) { this.inner = inner; }
			public override Encoding Encoding => inner.Encoding;
			public override void Write(char value) { lock (console) console.Append(value); inner.Write(value); }
			public override void Write(string value) { lock (console) console.Append(value); inner.Write(value); }
			public override void WriteLine(string value) { Write(value + Environment.NewLine); }
		}
	}
}
