using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RentaTia.Tests
{
	/// <summary>The phone (the host, stubs/Device, run as its own process, as Android runs the app) and the game server stand-in (in this process).</summary>
	static class PhoneSession
	{
		static string proxy;
		static string demo;
		static TcpListener silent;

		/// <summary>A fresh game server: no device has sent anything yet.</summary>
		public static void StartServer()
		{
			Server.Start(0);
			proxy = "http://127.0.0.1:" + Server.Port;
		}

		/// <summary>A network that takes the app's connections and never answers.</summary>
		public static void SilentNetwork()
		{
			silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			proxy = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
		}

		public static string NewData()
		{
			var dir = Path.Combine(Path.GetTempPath(), "rentatia-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Types the commands into the phone, one a line, until they end; returns what it printed. "server …" is the organiser's command, given once the phone has begun the command before it; "until …" holds the next commands until the server has received that from this phone.</summary>
		public static string Run(string data, params string[] commands)
		{
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Device.dll") + "\" --data \"" + data + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			start.Environment["HTTP_PROXY"] = proxy ?? "http://127.0.0.1:9";
			using var p = Process.Start(start);
			var output = new StringBuilder();
			int begun = 0;
			p.OutputDataReceived += (_, e) =>
			{
				if (e.Data == null) return;
				lock (output) output.AppendLine(e.Data);
				if (e.Data.StartsWith("> ")) Interlocked.Increment(ref begun);
			};
			p.BeginOutputReadLine();
			var errors = p.StandardError.ReadToEndAsync();
			int typed = 0;
			foreach (var c in commands)
			{
				if (c.StartsWith("server "))
				{
					SpinWait.SpinUntil(() => Volatile.Read(ref begun) >= typed, 60000);
					Organiser.Run(c.Substring(7));
					continue;
				}
				if (c.StartsWith("until "))
				{
					SpinWait.SpinUntil(() => Volatile.Read(ref begun) >= typed && Received(data).Contains(c.Substring(6)), 60000);
					continue;
				}
				p.StandardInput.WriteLine(c);
				typed++;
			}
			p.StandardInput.Close();
			if (!p.WaitForExit(180000)) p.Kill(true);
			p.WaitForExit();
			var text = output + errors.Result;
			Assert.DoesNotContain("crash:", text);
			return text;
		}

		/// <summary>The commands of loading a game and choosing the team's name.</summary>
		public static readonly string[] LoadDemo = { "wait 1", "type txtGameCode DEMO1", "tap btnGetGame", "wait 4", "type txtname Team A", "tap btnNameContinue", "wait 1" };

		/// <summary>A new phone on which DEMO1 was loaded and saved: each test gets its own copy, its own device.</summary>
		public static string Demo()
		{
			if (demo == null)
			{
				demo = NewData();
				Run(demo, LoadDemo);
				Assert.True(File.Exists(Path.Combine(demo, "gamestate.txt")));
			}
			var copy = NewData();
			foreach (var file in Directory.GetFiles(demo, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".device-id")))
			{
				var target = Path.Combine(copy, Path.GetRelativePath(demo, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			return copy;
		}

		public static string DeviceId(string data) => File.ReadAllText(Path.Combine(data, ".device-id")).Trim();

		/// <summary>What the server received from that phone.</summary>
		public static string Received(string data) => string.Join("\n", Organiser.Run("received").Split('\n').Where(l => l.StartsWith("device " + DeviceId(data) + ":")));
	}
}
