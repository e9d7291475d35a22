/*
 * Checks IP logging and IP look-ups on a running server: users log in with given addresses, admins
 * send the welbeto IP commands, and the tests check replies and the per-user files under
 * Logs/IPsHistory. Switches turned on are turned off again in finally blocks, since tests that
 * expect the logger to be off rely on it. Look-ups of non-local addresses go through a child
 * server process whose http_proxy is a loopback port, which either runs GeoLoc.Program or has
 * nothing listening on it. That child output is then searched for the expected lines.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Eco.Gameplay.Players;
using Xunit;
using static ZenteZo.Tests.Server;

namespace ZenteZo.Tests
{
	/// <summary>Job 40 (IP logging switches and the login log) and job 41 (IP look-up, shared addresses).
	/// A look-up of a non-local address runs only in a child start whose http_proxy is a loopback
	/// port: the location service stand-in (stubs/GeoLoc), or nothing at all.</summary>
	public class IpTests
	{
		static User Admin => Login("ip_adm", admin: true);

		/// <summary>
		/// The file name joins the user's name and server id, with .log or .csv as the extension.
		/// </summary>
		static string LogFile(User user, string extension) => ModFile($"Logs/IPsHistory/{user.Name}_SrvID-{user.Id}.{extension}");

		/// <summary>
		/// A missing file counts as not holding the text, so it can be polled before the file
		/// exists.
		/// </summary>
		static bool Holds(string file, string text) => File.Exists(file) && File.ReadAllText(file).Contains(text);

		/// <summary>Runs the start in a fresh folder with http_proxy at that loopback port: an admin
		/// ip_mod, ip_kiwi at 203.0.113.9 (in the stand-in's table) and ip_lost at 100.64.0.9 (not in it).</summary>
		static string LookUp(int proxyPort, params string[] lines)
		{
			string folder = Path.Combine(Path.GetTempPath(), "zentezo-ip-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				// The closing sleep leaves time for the look-up replies to reach the output before
				// the child exits.
				string input = "login ip_mod admin\nlogin ip_kiwi 203.0.113.9\nlogin ip_lost 100.64.0.9\n" + string.Join("\n", lines) + "\nsleep 5\n";
				return StartProcess(folder, input, $"http://127.0.0.1:{proxyPort}/");
			}
			finally
			{
				// The folder is deleted even if the start fails, so temp space is not left behind.
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void LoginsAreLoggedWhileTheModuleIsOnAndToCsvWhenThatIsOn()
		{
			var admin = Admin;
			try
			{
				Say(admin, "/welbeto-IpLogEnable", "You have <color=#FFFF00>enabled</color> IP Logger Module.");
				var joe = Login("ip_joe", ip: "198.51.100.40");
				Eventually(() => Holds(LogFile(joe, "log"), "198.51.100.40"), "ip_joe's log");
				Say(admin, "/welbeto-CSVEnable", "You have <color=#FFFF00>enabled</color> CSV file creation for IP Logger Module.");
				var kay = Login("ip_kay", ip: "198.51.100.41");
				// The CSV line must hold the address and the SteamId as adjacent fields.
				Eventually(() => Holds(LogFile(kay, "csv"), $",198.51.100.41,{kay.SteamId},"), "ip_kay's CSV");
				Assert.True(Holds(LogFile(kay, "log"), "198.51.100.41"));
				// ip_joe logged in before CSV was switched on, so only his .log exists.
				Assert.False(File.Exists(LogFile(joe, "csv")));
			}
			finally
			{
				Say(admin, "/welbeto-CSVDisable", "CSV file creation");
				Say(admin, "/welbeto-IpLogDisable", "IP Logger");
			}
		}

		[Theory]
		[InlineData("IpLogDisable", "IP Logger module is already disabled.")]
		[InlineData("CSVDisable", "CSV file creation for IP Logger module is already disabled.")]
		public void SwitchingOffWhatIsOffIsRefused(string command, string error)
		{
			Say(Admin, "/welbeto-" + command, error);
		}

		[Fact]
		public void WithTheModuleOffLoginsAreNotLogged()
		{
			var lee = Login("ip_lee", ip: "198.51.100.42");
			// A wait with nothing to poll for: the file must still be missing after 2.5 seconds.
			Thread.Sleep(2500);
			Assert.False(File.Exists(LogFile(lee, "log")));
		}

		[Fact]
		public void IpGivesTheAddressAndLooksUpNoLocalClient()
		{
			var admin = Admin;
			Login("ip_far", ip: "203.0.113.77");
			Login("ip_near");
			// Only the address is asserted for ip_far here.
			Say(admin, "/welbeto-IP ip_far, true", "The IP Address of user: ip_far is: <color=yellow>203.0.113.77</color>");
			// Marks how many messages the admin has had, so WaitMessage below looks only at those
			// that arrive later.
			int mark = Count(admin);
			Say(admin, "/welbeto-IP ip_near", "Detailed connection and IP info is disabled for local addresses pools.");
			WaitMessage(admin, "The IP Address of user: ip_near is: <color=yellow>127.0.0.1</color>", mark);
		}

		[Fact]
		public void AnOfflineTargetHasNoAddress()
		{
			Login("ip_gone", ip: "203.0.113.78");
			Run("logout ip_gone");
			Say(Admin, "/welbeto-IP ip_gone", "Unable to retrive the IP address of user ip_gone. Check if the target user is still connected!");
		}

		[Fact]
		public void SameIpGroupsTheOnlineUsersOfAnAddress()
		{
			Login("ip_twin1", ip: "192.0.2.55");
			Login("ip_twin2", ip: "192.0.2.55");
			Login("ip_solo", ip: "192.0.2.56");
			string line = Say(Admin, "/welbeto-sameIP", "The IP Address <color=yellow>192.0.2.55</color>");
			Assert.EndsWith("is shared by: <color=white>ip_twin1, ip_twin2</color>", line);

			// The command checks its own permission entry, not that of welbeto-IP.
			Say(Admin, "/welbeto-SetPermission welbeto-IP, User", "permission level has been changed");
			try
			{
				Say(Login("ip_plain"), "/welbeto-sameIP", "Denied.</color> This command can be used only by Moderators or Admins.");
			}
			finally
			{
				Say(Admin, "/welbeto-SetPermission welbeto-IP, Moderator", "permission level has been changed");
			}
		}

		[Fact]
		public void TheDetailedLookUpAsksTheLocationServiceThroughTheProxy()
		{
			// Port 0 lets the system choose a free port, and Port then reads back the one chosen.
			TcpListener service = GeoLoc.Program.Start(0);
			string output;
			try
			{
				output = LookUp(GeoLoc.Program.Port(service), "ip_mod: /welbeto-IP ip_kiwi", "ip_mod: /welbeto-IP ip_lost", "ip_mod: /welbeto-sameIP");
			}
			finally
			{
				// Stopped before the asserts, since the child process has already exited by then.
				service.Stop();
			}
			Assert.Contains("[to ip_mod] The IP Address of user: ip_kiwi is: <color=yellow>203.0.113.9</color>", output);
			Assert.Contains("is located in: <color=yellow>New Zealand</color> City: <color=yellow>Wellington</color> Region: <color=yellow>Wellington</color> Timezone: <color=yellow>+12:00</color>", output);
			// ip_lost's address is not in the table GeoLoc serves, so the service answers with an
			// error status.
			Assert.Contains("Status: ERROR Error Message: <i><color=yellow>No location known for this address.</color></i>", output);
			Assert.Contains("[to ip_mod] The IP Address of user: ip_lost is: <color=yellow>100.64.0.9</color>", output);
			// Run in the child start, where ip_mod, ip_kiwi and ip_lost all log in with different
			// addresses.
			Assert.Contains("[to ip_mod] There are no players using the same IP Address.", output);
		}

		[Fact]
		public void WithoutTheServiceOnlyTheAddressIsGiven()
		{
			// Takes a free port and releases it at once, so nothing is listening when the child
			// uses it as the proxy.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string output = LookUp(port, "ip_mod: /welbeto-IP ip_kiwi");
			// The failed look-up must still give the basic address line.
			Assert.Contains("Geolocation data unavailable at this time. Only basic information delivered.", output);
			Assert.Contains("[to ip_mod] The IP Address of user: ip_kiwi is: <color=yellow>203.0.113.9</color>", output);
		}
	}
}
