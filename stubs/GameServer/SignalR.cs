// Stand-in of the game server: the ASP.NET SignalR 2 hub "AdminHub" that push-to-talk uses, on SignalR 2's HTTP protocol
// (negotiate, serverSentEvents or longPolling, start, send, poll, reconnect, abort, ping; no WebSockets, which the proxy can't pass).
using System.Text.Json;
using Microsoft.AspNetCore.WebUtilities;

namespace GameServer
{
	public static class SignalR
	{
		static readonly Dictionary<string, CancellationTokenSource> connections = new Dictionary<string, CancellationTokenSource>();

		public static async Task Handle(HttpContext context, string verb)
		{
			string token = context.Request.Query["connectionToken"];
			bool longPolling = context.Request.Query["transport"] == "longPolling";
			switch (verb.ToLowerInvariant())
			{
				case "negotiate":
					string id = Guid.NewGuid().ToString();
					Connection(id);
					string url = context.Request.Path.Value;
					string protocol = context.Request.Query["clientProtocol"];
					await Text(context, JsonSerializer.Serialize(new
					{
						Url = url.Substring(0, url.Length - "/negotiate".Length),
						ConnectionToken = id,
						ConnectionId = id,
						KeepAliveTimeout = 20.0,
						DisconnectTimeout = 30.0,
						ConnectionTimeout = 110.0,
						TryWebSockets = false,
						ProtocolVersion = string.IsNullOrEmpty(protocol) ? "1.5" : protocol,
						TransportConnectTimeout = 5.0,
						LongPollDelay = 0.0
					}));
					break;
				case "connect":
				case "reconnect":
					string first = verb.ToLowerInvariant() == "connect" ? "{\"C\":\"d-0\",\"S\":1,\"M\":[]}" : "{\"C\":\"d-0\",\"M\":[]}";
					if (longPolling)
					{
						await Text(context, first);
						break;
					}
					context.Response.ContentType = "text/event-stream";
					context.Response.Headers.CacheControl = "no-cache";
					await Event(context, "initialized");
					await Event(context, first);
					CancellationToken stop = Until(context, token);
					while (!stop.IsCancellationRequested)
					{
						try
						{
							await Task.Delay(7000, stop);
							await Event(context, "{}");
						}
						catch (Exception)
						{
							break;
						}
					}
					break;
				case "poll":
					try
					{
						// A poll in this stub ends after 5 seconds with an empty message list,
						// well before the 110-second ConnectionTimeout that negotiate advertises,
						// whereas a SignalR 2 server holds a long poll open until a message
						// arrives or that timeout passes, so the client re-polls far more often
						// here.
						await Task.Delay(5000, Until(context, token));
					}
					catch (OperationCanceledException)
					{
					}
					if (!context.RequestAborted.IsCancellationRequested)
					{
						// Every reply carries the same "d-0" cursor and an empty M list, and the
						// stub never sends any hub message to a client, so client-side handlers
						// registered on the hub proxy never fire against it.
						await Text(context, "{\"C\":\"d-0\",\"M\":[]}");
					}
					break;
				case "start":
					await Text(context, "{\"Response\":\"started\"}");
					break;
				case "ping":
					await Text(context, "{\"Response\":\"pong\"}");
					break;
				case "send":
					// the .NET client posts "data=..." without a Content-Type
					string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
					await Text(context, Invoke(QueryHelpers.ParseQuery(body)["data"]));
					break;
				case "abort":
					lock (connections)
					{
						if (token != null && connections.TryGetValue(token, out CancellationTokenSource source))
						{
							source.Cancel();
							connections.Remove(token);
						}
					}
					break;
				default:
					context.Response.StatusCode = 404;
					break;
			}
		}

		// {"H":"AdminHub","M":"SendPttMsg","A":[...],"I":0} → {"I":"0"}, or with "E" when there is no such hub or method
		static string Invoke(string data)
		{
			using (JsonDocument document = JsonDocument.Parse(data))
			{
				JsonElement call = document.RootElement;
				string hub = Get(call, "H");
				string method = Get(call, "M");
				string callId = Get(call, "I");
				JsonElement[] args = call.TryGetProperty("A", out JsonElement a) ? a.EnumerateArray().ToArray() : new JsonElement[0];
				string error = null;
				if (!hub.Equals("AdminHub", StringComparison.OrdinalIgnoreCase))
				{
					error = "'" + hub + "' Hub could not be resolved.";
				}
				else if (method.Equals("LoginPtt", StringComparison.OrdinalIgnoreCase) && args.Length == 2)
				{
					Store.Add(Arg(args[1]), "pttlogin", "pttlogin " + Arg(args[0]));
				}
				else if (method.Equals("SendPttMsg", StringComparison.OrdinalIgnoreCase) && args.Length == 3)
				{
					// SendPttMsg(base64Audio, channelId, deviceId): the audio is kept in uploads/ptt/CHANNEL/
					byte[] audio = Convert.FromBase64String(Arg(args[0]));
					string dir = Path.Combine(Store.Root, "uploads", "ptt", Path.GetFileName(Arg(args[1])));
					Directory.CreateDirectory(dir);
					File.WriteAllBytes(Path.Combine(dir, Path.GetFileName(Arg(args[2])) + "_" + DateTime.Now.ToString("HHmmssfff") + ".3gpp"), audio);
					Store.Add(Arg(args[2]), "ptt", "ptt " + Arg(args[1]) + " (" + audio.Length + " bytes)");
				}
				else
				{
					error = "'" + method + "' method could not be resolved on hub '" + hub + "'.";
				}
				Dictionary<string, string> result = new Dictionary<string, string> { ["I"] = callId };
				if (error != null)
				{
					result["E"] = error;
				}
				return JsonSerializer.Serialize(result);
			}
		}

		public static void AbortAll()
		{
			lock (connections)
			{
				foreach (CancellationTokenSource source in connections.Values)
				{
					source.Cancel();
				}
				connections.Clear();
			}
		}

		static CancellationTokenSource Connection(string token)
		{
			lock (connections)
			{
				if (!connections.TryGetValue(token ?? "", out CancellationTokenSource source))
				{
					source = new CancellationTokenSource();
					connections[token ?? ""] = source;
				}
				return source;
			}
		}

		// Until the client goes, aborts the connection, or the server stops
		static CancellationToken Until(HttpContext context, string token)
		{
			IHostApplicationLifetime lifetime = context.RequestServices.GetRequiredService<IHostApplicationLifetime>();
			return CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, Connection(token).Token, lifetime.ApplicationStopping).Token;
		}

		static string Get(JsonElement element, string name)
		{
			return element.TryGetProperty(name, out JsonElement value) ? Arg(value) : "";
		}

		static string Arg(JsonElement value)
		{
			return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
		}

		static async Task Event(HttpContext context, string data)
		{
			await context.Response.WriteAsync("data: " + data + "\n\n");
			await context.Response.Body.FlushAsync();
		}

		static Task Text(HttpContext context, string json)
		{
			context.Response.ContentType = "application/json; charset=utf-8";
			return context.Response.WriteAsync(json);
		}
	}
}
