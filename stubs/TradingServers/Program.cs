// Stand-in for the trading servers, which this repository doesn't hold: one console program that
// plays the server manager, data, execution, filter, messaging and metrics servers on 127.0.0.1 so
// that the client library (001) runs against its own protocol. Settings come from appsettings.json
// next to the program; "--Name=value" overrides a port (e.g. --ServerManager=35000) or a setting
// (--Host, --DataFile, --TickMilliseconds, --Seed, --Settings=path); --trace logs the transport.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Jalvivex.TradingServers
{
	public class UserSetting
	{
		public string Login { get; set; }
		public string Role { get; set; }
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
		public int MaxOpenPositions { get; set; } = 50;
		public int Level1Limit { get; set; } = 200;
		public int Level2Limit { get; set; } = 20;

		public int Port(string server) => Ports[server];

		/// <summary>Reads the settings file (appsettings.json next to the program unless --Settings names one), then applies the overrides.</summary>
		public static Settings Load(string[] args)
		{
			var overrides = args.Where(a => a.StartsWith("--") && a.Contains('='))
				.ToDictionary(a => a.Substring(2, a.IndexOf('=') - 2), a => a.Substring(a.IndexOf('=') + 1), StringComparer.OrdinalIgnoreCase);
			var path = overrides.TryGetValue("Settings", out var p) ? p : Path.Combine(AppContext.BaseDirectory, "appsettings.json");
			var settings = File.Exists(path) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(path)) : new Settings();
			foreach (var (key, value) in overrides)
			{
				var port = settings.Ports.Keys.FirstOrDefault(k => k.Equals(key, StringComparison.OrdinalIgnoreCase));
				if (port != null) settings.Ports[port] = int.Parse(value);
				else if (key.Equals("Host", StringComparison.OrdinalIgnoreCase)) settings.Host = value;
				else if (key.Equals("DataFile", StringComparison.OrdinalIgnoreCase)) settings.DataFile = value;
				else if (key.Equals("TickMilliseconds", StringComparison.OrdinalIgnoreCase)) settings.TickMilliseconds = int.Parse(value);
				else if (key.Equals("Seed", StringComparison.OrdinalIgnoreCase)) settings.Seed = int.Parse(value);
			}
			if (!Path.IsPathRooted(settings.DataFile))
				settings.DataFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), settings.DataFile);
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

		public MarketData Market { get; }
		public Accounts Accounts { get; }

		public Servers(Settings settings)
		{
			Market = new MarketData(settings.DataFile, settings.Seed, settings.TickMilliseconds);
			Accounts = new Accounts(settings);
			var sm = new ServerManager(settings, Accounts);
			var ds = new DataServer(settings, Market);
			var es = new ExecutionServer(settings, Market, Accounts);
			var fs = new FilterServer(settings, Market);
			var ms = new MetricsServer(settings);
			var chat = new MessagingServer(settings.Host, settings.Port("MessagingServer"));
			parts.AddRange(new IDisposable[] { Market, sm, ds, es, fs, ms, chat });
			foreach (var server in new ProtoServer[] { sm, ds, es, fs, ms }) server.Start();
			chat.Start();
			Market.Start();
		}

		public void Dispose()
		{
			foreach (var part in Enumerable.Reverse(parts)) part.Dispose();
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Contains("--trace"))
			{
				var config = new LoggingConfiguration();
				config.AddRule(LogLevel.Debug, LogLevel.Fatal, new ConsoleTarget("console"));
				LogManager.Configuration = config;
			}
			var settings = Settings.Load(args);
			Servers servers;
			try
			{
				servers = new Servers(settings);
			}
			catch (System.Net.Sockets.SocketException e)
			{
				Console.Error.WriteLine($"Cannot listen: {e.Message}. Is another instance running? Ports are set in appsettings.json or with --Name=port.");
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
