// Stand-in for the IP location web service that src/Helpers/GeoLoc.cs asks
// (http://api.ipinfodb.com/v3/ip-city/?...&ip=<ip>&format=json). It listens on 127.0.0.1 only and is
// reached as the run's proxy (http_proxy=http://127.0.0.1:<port>/), so the URL in the plug-in stays as
// it is. It answers each request's `ip` with the JSON the plug-in's IPLocation reads, from the
// address ranges in ranges.csv beside it. A proxied request carries the whole URL, which
// HttpListener serves only on a wildcard prefix (all interfaces), hence a plain TcpListener.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GeoLoc
{
	public static class Program
	{
		/// <summary>GeoLoc.exe [port] [ranges file]: serves until it is stopped.</summary>
		public static void Main(string[] args)
		{
			var listener = Start(args.Length > 0 ? int.Parse(args[0]) : 8118, args.Length > 1 ? args[1] : null);
			Console.WriteLine($"GeoLoc listening on 127.0.0.1:{Port(listener)}");
			Thread.Sleep(Timeout.Infinite);
		}

		public static int Port(TcpListener listener) => ((IPEndPoint)listener.LocalEndpoint).Port;

		/// <summary>Listens on 127.0.0.1 (port 0 takes a free one) and answers on a background
		/// thread until the listener is stopped.</summary>
		public static TcpListener Start(int port, string ranges = null)
		{
			string[][] table = File.ReadAllLines(ranges ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ranges.csv"))
				.Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
				.Select(l => l.Split(',').Select(f => f.Trim()).ToArray())
				.ToArray();
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient client;
					try
					{
						client = listener.AcceptTcpClient();
					}
					catch (Exception)
					{
						return;
					}
					using (client)
					{
						NetworkStream stream = client.GetStream();
						var reader = new StreamReader(stream, Encoding.ASCII);
						string request = reader.ReadLine() ?? "";
						while (!string.IsNullOrEmpty(reader.ReadLine()))
						{
						}
						byte[] body = Encoding.UTF8.GetBytes(Answer(table, request));
						byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
						stream.Write(head, 0, head.Length);
						stream.Write(body, 0, body.Length);
					}
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		/// <summary>The reply for a request line such as "GET http://...&amp;ip=203.0.113.5&amp;format=json HTTP/1.1".</summary>
		static string Answer(string[][] table, string request)
		{
			Match ip = Regex.Match(request, @"[?&]ip=([^&\s]+)");
			uint? address = ip.Success ? Number(ip.Groups[1].Value) : null;
			string[] row = table.FirstOrDefault(r => address >= Number(r[0]) && address <= Number(r[1]));
			return row == null
				? Json("ERROR", "No location known for this address.", "", "", "", "")
				: Json("OK", "", row[2], row[3], row[4], row[5]);
		}

		/// <summary>An IPv4 address as a number, null when it is not one.</summary>
		static uint? Number(string text)
		{
			if (!IPAddress.TryParse(Uri.UnescapeDataString(text), out IPAddress address) || address.AddressFamily != AddressFamily.InterNetwork)
				return null;
			byte[] b = address.GetAddressBytes();
			return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
		}

		static string Json(string code, string message, string country, string region, string city, string zone) =>
			$"{{\"StatusCode\":\"{code}\",\"StatusMessage\":\"{message}\",\"CountryName\":\"{country}\",\"RegionName\":\"{region}\",\"CityName\":\"{city}\",\"TimeZone\":\"{zone}\"}}";
	}
}
