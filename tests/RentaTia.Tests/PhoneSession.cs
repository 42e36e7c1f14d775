using System;
using System.Diagnostics;
using System.IO;

namespace RentaTia.Tests
{
	/// <summary>Runs the host (stubs/Device) as the phone, with typed commands, as a user would; returns what it printed.</summary>
	static class PhoneSession
	{
		public static string NewData()
		{
			var dir = Path.Combine(Path.GetTempPath(), "rentatia-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Run(string data, string proxy, params string[] commands)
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
			var output = p.StandardOutput.ReadToEndAsync();
			var errors = p.StandardError.ReadToEndAsync();
			foreach (var c in commands) p.StandardInput.WriteLine(c);
			p.StandardInput.Close();
			if (!p.WaitForExit(120000)) p.Kill(true);
			return output.Result + errors.Result;
		}
	}
}
