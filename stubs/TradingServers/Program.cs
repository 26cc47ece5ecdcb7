// Stand-in for the trading servers, which this repository doesn't hold: one console program that
// plays the server manager, data, execution, filter, messaging and metrics servers on 127.0.0.1 so
// that the client library (001) runs against its own protocol. Settings come from appsettings.json
// next to the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace Jalvivex.TradingServers
{
	public class UserSetting
	{
		public string Login { get; set; }
		public string Role { get; set; }
		public string Email { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string City { get; set; }
		public string Country { get; set; }
	}

	public class Settings
	{
		public string Host { get; set; } = "127.0.0.1";
		public Dictionary<string, int> Ports { get; set; } = new Dictionary<string, int>
		{
			["ServerManager"] = 34000, ["DataServer"] = 34001, ["ExecutionServer"] = 34002, ["FilterServer"] = 34003,
			["MessagingServer"] = 34004, ["MetricsServer"] = 34005, ["SignIn"] = 34006
		};
		public string DataFile { get; set; } = "data.json";
		public int TickMilliseconds { get; set; } = 500;
		public int Seed { get; set; } = 7;
		public List<UserSetting> Users { get; set; } = new List<UserSetting>();
		public string[] DataServerCapabilities { get; set; } = { "USMARKET", "TWITTER" };
		public string[] Destinations { get; set; } = { "SMART" };
		public double StartingCash { get; set; } = 100000;
		public double DayBuyingPower { get; set; } = 400000;
		public double NightBuyingPower { get; set; } = 200000;
		public long OrderShareLimit { get; set; } = 10000;
		public long PositionShareLimit { get; set; } = 50000;
		public double StopLoss { get; set; } = 20000;
		public double PctAutoFlat { get; set; } = 1.5;
		public int MaxOpenPositions { get; set; } = 50;
		public int Level1Limit { get; set; } = 200;
		public int Level2Limit { get; set; } = 20;

		public int Port(string server) => Ports[server];

		/// <summary>Reads appsettings.json next to the program; a relative DataFile lies there too.</summary>
		public static Settings Load()
		{
			var path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
			var settings = File.Exists(path) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(path)) : new Settings();
			settings.DataFile = Path.Combine(AppContext.BaseDirectory, settings.DataFile);
			return settings;
		}
	}

	public static class Log
	{
		public static void Info(string server, string text) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{server}] {text}");
	}

	/// <summary>All stand-in servers over one market and one accounts store; disposing stops them.</summary>
	public class Servers : IDisposable
	{
		private readonly List<IDisposable> parts = new List<IDisposable>();

		public Servers(Settings settings)
		{
			var market = new MarketData(settings.DataFile, settings.Seed, settings.TickMilliseconds);
			var accounts = new Accounts(settings);
			var sm = new ServerManager(settings, accounts);
			var ds = new DataServer(settings, market);
			var es = new ExecutionServer(settings, market, accounts);
			var fs = new FilterServer(settings, market);
			var ms = new MetricsServer(settings);
			var chat = new MessagingServer(settings.Host, settings.Port("MessagingServer"));
			parts.AddRange(new IDisposable[] { market, sm, ds, es, fs, ms, chat });
			foreach (var server in new ProtoServer[] { sm, ds, es, fs, ms }) server.Start();
			chat.Start();
			market.Start();
		}

		public void Dispose()
		{
			foreach (var part in Enumerable.Reverse(parts)) part.Dispose();
		}
	}

	public static class Program
	{
		public static int Main()
		{
			var settings = Settings.Load();
			Servers servers;
			try
			{
				servers = new Servers(settings);
			}
			catch (System.Net.Sockets.SocketException e)
			{
				Console.Error.WriteLine($"Cannot listen: {e.Message}. Is another instance running? Ports are set in appsettings.json.");
				return 1;
			}
			using (servers)
			{
				foreach (var (name, port) in settings.Ports)
					Log.Info("Main", name == "SignIn" ? $"sign-in service address handed out: {settings.Host}:{port}" : $"{name} listening on {settings.Host}:{port}");
				Log.Info("Main", "Log in with any login and a non-empty password (an empty one is refused); Ctrl+C stops.");
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
				stop.Wait();
			}
			return 0;
		}
	}
}
