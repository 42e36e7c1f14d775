// Stand-in of the game server: the web server (any host, any of the app's prefixes) and its command line.
using System.Net;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.StaticFiles;

namespace GameServer
{
	public static class Program
	{
		// dotnet run --project stubs/GameServer -- [--port 5080]; the organiser's commands come from stdin
		public static void Main(string[] args)
		{
			int port = 5080;
			for (int i = 0; i < args.Length - 1; i++)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[i + 1]);
				}
			}
			WebApplication app = Server.Start(port, AppContext.BaseDirectory);
			Console.WriteLine("game server stand-in on http://127.0.0.1:" + Server.Port + ", games: " + string.Join(", ", Store.Games.Select(g => g.Code)));
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					string result = Organiser.Run(line);
					if (result != "")
					{
						Console.WriteLine(result);
					}
				}
			});
			reader.IsBackground = true;
			reader.Start();
			app.WaitForShutdownAsync().GetAwaiter().GetResult();
			Server.Stop();
		}
	}

	public static class Server
	{
		static readonly string[] MediaFolders = { "Icons", "Markers", "videos", "BackgroundImages", "EnhanceImages", "EnhanceTextImages" };
		static WebApplication running;

		public static int Port { get; private set; }

		// Starts the stand-in on 127.0.0.1:port (0 for a free one, then see Port); root holds games/ and media/ (default: the program's folder)
		public static WebApplication Start(int port, string root = null)
		{
			Stop();
			Store.Reset(root ?? AppContext.BaseDirectory);
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = Store.Root });
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(options =>
			{
				options.Listen(IPAddress.Loopback, port);
				options.Limits.MaxRequestBodySize = null;
			});
			builder.Services.Configure<FormOptions>(options =>
			{
				options.ValueLengthLimit = int.MaxValue;
				options.MultipartBodyLengthLimit = long.MaxValue;
			});
			builder.Services.Configure<HostOptions>(options => options.ShutdownTimeout = TimeSpan.FromSeconds(2));
			WebApplication app = builder.Build();
			app.Run(Handle);
			app.StartAsync().GetAwaiter().GetResult();
			Port = new Uri(app.Urls.First()).Port;
			running = app;
			return app;
		}

		public static void Stop()
		{
			if (running != null)
			{
				SignalR.AbortAll();
				running.StopAsync().GetAwaiter().GetResult();
				running.DisposeAsync().AsTask().GetAwaiter().GetResult();
				running = null;
			}
		}

		// Requests come through the app's proxy setting in absolute form; only the path counts, whatever its prefix
		static async Task Handle(HttpContext context)
		{
			if (Store.Down)
			{
				// `down`: the server drops every connection until `up`
				context.Abort();
				return;
			}
			try
			{
				string[] parts = (context.Request.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
				string last = parts.Length > 0 ? parts[parts.Length - 1] : "";
				int hub = Array.FindIndex(parts, p => p.Equals("signalr", StringComparison.OrdinalIgnoreCase));
				if (hub >= 0)
				{
					await SignalR.Handle(context, hub + 1 < parts.Length ? parts[hub + 1] : "");
				}
				else if (last.Equals("DataReceiver.aspx", StringComparison.OrdinalIgnoreCase))
				{
					string message;
					if (context.Request.HasFormContentType)
					{
						message = (await context.Request.ReadFormAsync())["Message"];
					}
					else
					{
						message = await new StreamReader(context.Request.Body).ReadToEndAsync();
					}
					string answer = Store.Receive(message ?? "", context.Request.Path);
					context.Response.ContentType = answer.StartsWith("{") ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
					await context.Response.WriteAsync(answer);
				}
				else if (last.Equals("UploadMediaHandler.ashx", StringComparison.OrdinalIgnoreCase))
				{
					await Upload(context);
				}
				else if (last.Equals("webaction.html", StringComparison.OrdinalIgnoreCase))
				{
					context.Response.ContentType = "text/html; charset=utf-8";
					await context.Response.WriteAsync("<!DOCTYPE html><html><body><h1>Web page action</h1><p>Device "
						+ WebUtility.HtmlEncode(context.Request.Query["deviceid"]) + ", game " + WebUtility.HtmlEncode(context.Request.Query["gameid"]) + "</p></body></html>");
				}
				else
				{
					await Media(context, parts);
				}
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("game server: " + context.Request.Path + ": " + ex);
				if (!context.Response.HasStarted)
				{
					context.Response.StatusCode = 500;
				}
			}
		}

		// UploadMediaHandler.ashx: multipart with file, gameid, deviceid, actionid; stored in uploads/GAMEID/DEVICEID/
		static async Task Upload(HttpContext context)
		{
			IFormCollection form = await context.Request.ReadFormAsync();
			IFormFile file = form.Files["file"];
			if (file == null)
			{
				context.Response.StatusCode = 400;
				return;
			}
			string gameId = form["gameid"];
			string deviceId = form["deviceid"];
			string name = Path.GetFileName(file.FileName);
			string dir = Path.Combine(Store.Root, "uploads", SafeName(gameId), SafeName(deviceId));
			Directory.CreateDirectory(dir);
			using (FileStream stream = File.Create(Path.Combine(dir, name)))
			{
				await file.CopyToAsync(stream);
			}
			Store.Add(deviceId, "upload", "upload " + gameId + "/" + name + " " + file.Length + " bytes");
			await context.Response.WriteAsync("OK");
		}

		static string SafeName(string name)
		{
			name = Path.GetFileName(name ?? "");
			return name == "" || name == ".." ? "unknown" : name;
		}

		// Icons/, Markers/, videos/, BackgroundImages/, EnhanceImages/, EnhanceTextImages/ from media/
		static async Task Media(HttpContext context, string[] parts)
		{
			int i = Array.FindIndex(parts, p => MediaFolders.Contains(p, StringComparer.OrdinalIgnoreCase));
			if (i >= 0 && i < parts.Length - 1)
			{
				string folder = MediaFolders.First(f => f.Equals(parts[i], StringComparison.OrdinalIgnoreCase));
				string dir = Path.GetFullPath(Path.Combine(Store.Root, "media", folder)) + Path.DirectorySeparatorChar;
				string file = Path.GetFullPath(Path.Combine(dir, string.Join("/", parts.Skip(i + 1))));
				if (file.StartsWith(dir) && File.Exists(file))
				{
					bool known = new FileExtensionContentTypeProvider().TryGetContentType(file, out string type);
					context.Response.ContentType = known ? type : "application/octet-stream";
					await context.Response.SendFileAsync(file);
					return;
				}
			}
			context.Response.StatusCode = 404;
		}
	}
}
