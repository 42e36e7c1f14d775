// The host: a console program that plays the phone and its user. It boots the app as Android does and reads
// typed commands, one a line (README lists them), until `quit`, the end of its input, or the app's last activity ends.
using System;
using System.IO;

namespace Device
{
	static class Program
	{
		static void Main(string[] args)
		{
			var data = "device-data";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--data") data = args[i + 1];
			}
			new Host(Path.GetFullPath(data), Console.Out).Run(Console.In);
		}
	}
}
