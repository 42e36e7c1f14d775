// Stand-in of the game server: the games, what each device sent, the scores, and the organiser's typed commands.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	// One thing a device sent or uploaded, with the line that `received` prints for it
	public class Sent
	{
		public string Kind;
		public int GameId;
		public int ActionId;
		public string OutsiderId;
		public string Answer;
		public int Tries;
		public string Line;
	}

	public class Device
	{
		public string Id;
		public int GameId;
		public string TeamName = "";
		public string LastLocation;
		public int LocationUpdates;
		public List<Sent> Items = new List<Sent>();
	}

	// A game file of games/, shaped like the app's CcGameDefinition; show, hide and move change it
	public class Game
	{
		public string Code;
		public int Id;
		public JsonObject Data;
		public bool Started;
		public DateTime EndTime = DateTime.MinValue;
	}

	public static class Store
	{
		public static readonly object Lock = new object();
		static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		public static string Root;
		public static List<Game> Games = new List<Game>();
		public static Dictionary<string, Device> Devices = new Dictionary<string, Device>();
		public static List<JsonObject> Messages = new List<JsonObject>();
		public static bool Ended;
		public static bool Down;
		public static DateTime StartTime;

		public static void Reset(string root)
		{
			lock (Lock)
			{
				Root = root;
				Games = new List<Game>();
				foreach (string file in Directory.GetFiles(Path.Combine(root, "games"), "*.json").OrderBy(f => f))
				{
					JsonObject data = JsonNode.Parse(File.ReadAllText(file)).AsObject();
					Games.Add(new Game { Code = Path.GetFileNameWithoutExtension(file), Id = Int(data["Settings"]["GameId"]), Data = data });
				}
				Devices = new Dictionary<string, Device>();
				Messages = new List<JsonObject>();
				Ended = false;
				Down = false;
				StartTime = DateTime.Now;
			}
		}

		// A message posted to DataReceiver.aspx; returns the answer's body
		public static string Receive(string xml, string path = "")
		{
			string type = Field(xml, "RequestType") ?? "";
			lock (Lock)
			{
				Device device = GetDevice(Field(xml, "Device"));
				int gameId = Int(Field(xml, "GameId"));
				device.GameId = gameId != 0 ? gameId : device.GameId;
				string where = " loc " + Field(xml, "LocationId") + " action " + Field(xml, "ActionId");
				Sent sent = new Sent { GameId = gameId, ActionId = Int(Field(xml, "ActionId")), Answer = "" };
				switch (type)
				{
					case "NewGame":
						return NewGame(device, (Field(xml, "Code") ?? "").Trim(), " reseller " + Field(xml, "Reseller") + " at " + path);
					case "LocationUpdate":
						device.LastLocation = Field(xml, "Lat") + " " + Field(xml, "Lon") + " acc " + Field(xml, "Accuracy");
						device.LocationUpdates++;
						return "OK";
					case "CheckMessages":
						device.TeamName = Field(xml, "TeamName") ?? "";
						return CheckMessages(device, Games.FirstOrDefault(g => g.Id == gameId));
					case "SendAction":
						string joker = Field(xml, "Joker");
						sent.Kind = joker == "joker" || joker == "info" ? joker : "answer";
						sent.Answer = Field(xml, "Answer") ?? "";
						sent.Tries = Int(Field(xml, "NrTriesUsed"));
						sent.Line = sent.Kind + where + (sent.Kind == "info" ? "" : " \"" + sent.Answer + "\" tries " + sent.Tries);
						break;
					case "SendPhoto":
					case "SendVideo":
						string photo = Field(xml, "Photo") ?? "";
						JsonNode action = FindAction(Games.FirstOrDefault(g => g.Id == gameId), sent.ActionId);
						sent.Kind = action != null && Str(action["Type"]) == "QRCode" ? "qrcode" : Field(xml, "Kind") == "VideoFrame" ? "videoframe" : "photo";
						sent.Answer = photo == "SKIPPED" || photo == "TIMEREND" ? photo : "";
						sent.Line = sent.Kind + where + (sent.Kind == "qrcode" && photo == "" ? "" : " " + Describe(photo));
						break;
					case "SendOutsider":
						sent.Kind = "outsider";
						sent.OutsiderId = Field(xml, "OutsiderId");
						sent.Answer = Field(xml, "Code") ?? "";
						sent.Line = "outsider " + sent.OutsiderId + " code \"" + sent.Answer + "\" " + Describe(Field(xml, "Photo") ?? "");
						break;
					default:
						return "Unknown RequestType " + type;
				}
				device.Items.Add(sent);
				return "OK";
			}
		}

		static string NewGame(Device device, string code, string from)
		{
			Game game = Games.FirstOrDefault(g => string.Equals(g.Code, code, StringComparison.OrdinalIgnoreCase));
			device.Items.Add(new Sent { Kind = "newgame", Line = "newgame " + code + (game == null ? " (unknown code)" : "") + from });
			if (game == null)
			{
				return JsonSerializer.Serialize(new { ErrorCode = 1, ErrorMessage = code == "" ? "Enter the game code of your game." : "Unknown game code: " + code }, Plain);
			}
			Begin(game);
			device.GameId = game.Id;
			JsonObject answer = (JsonObject)game.Data.DeepClone();
			answer["Settings"]["EndTime"] = game.EndTime;
			answer["Settings"]["NowTime"] = DateTime.Now;
			answer["ErrorCode"] = 0;
			answer["Code"] = game.Code;
			return answer.ToJsonString(Plain);
		}

		// The organiser's messages, the scores (Id -2), the status of each location the organiser changed, outsiders' locations, the clock and OwnScore
		static string CheckMessages(Device device, Game game)
		{
			JsonArray messages = new JsonArray(Messages.Where(m => m["TimeToShow"].GetValue<DateTime>() <= DateTime.Now).Select(m => m.DeepClone()).ToArray());
			JsonArray extra = new JsonArray();
			JsonArray statuses = new JsonArray();
			int between = 10;
			if (game != null)
			{
				Begin(game);
				messages.Add(Message(-2, "Scores", Scoreboard(game), "Message", StartTime));
				foreach (JsonNode loc in Locations(game))
				{
					if (Bool(loc["Changed"]))
					{
						statuses.Add(new JsonObject { ["Id"] = Str(loc["Id"]), ["Visible"] = Bool(loc["Visible"]), ["Lat"] = Dbl(loc["Lat"]), ["Lon"] = Dbl(loc["Lon"]) });
					}
					if (Str(loc["Id"]).StartsWith("outsider"))
					{
						extra.Add(loc.DeepClone());
					}
				}
				between = Int(game.Data["Settings"]["TimeBetweenUpdates"]) > 0 ? Int(game.Data["Settings"]["TimeBetweenUpdates"]) : 10;
			}
			JsonObject answer = new JsonObject
			{
				["Messages"] = messages, ["ExtraLocations"] = extra, ["LocationStatuses"] = statuses,
				["EndTime"] = game == null ? DateTime.MinValue : game.EndTime, ["NowTime"] = DateTime.Now,
				["OwnScore"] = game == null ? 0 : Score(device, game), ["GameStatus"] = Ended ? 0 : 1,
				["TimeBetweenUpdates"] = between, ["IsOutsider"] = false
			};
			return answer.ToJsonString(Plain);
		}

		public static JsonObject Message(int id, string title, string text, string type, DateTime time)
		{
			return new JsonObject
			{
				["Id"] = id, ["MessageText"] = text, ["MessageTitle"] = title, ["MessageType"] = type, ["Persist"] = false,
				["Timestamp"] = time, ["TimeToShow"] = time, ["DeviceIdentification"] = null, ["IsHtml"] = false
			};
		}

		static string Scoreboard(Game game)
		{
			return string.Join("\n", Devices.Values.Where(d => d.GameId == game.Id)
				.Select(d => new { Name = d.TeamName != "" ? d.TeamName : "device " + d.Id, Score = Score(d, game) })
				.OrderByDescending(t => t.Score)
				.Select(t => t.Name + ": " + t.Score));
		}

		// The game's clock starts with its first NewGame; Settings.Duration (minutes) gives its EndTime
		static void Begin(Game game)
		{
			if (!game.Started)
			{
				game.Started = true;
				int minutes = Int(game.Data["Settings"]["Duration"]), seconds = Int(game.Data["Settings"]["DurationSeconds"]);
				game.EndTime = seconds > 0 ? DateTime.Now.AddSeconds(seconds) : minutes > 0 ? DateTime.Now.AddMinutes(minutes) : DateTime.MinValue;
			}
		}

		static string Describe(string photo)
		{
			if (photo == "SKIPPED" || photo == "TIMEREND" || photo == "")
			{
				return photo == "" ? "(no photo)" : photo;
			}
			try
			{
				byte[] bytes = Convert.FromBase64String(photo);
				string type = bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8 ? "jpeg" : bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == 'P' ? "png" : "data";
				return "(" + bytes.Length + " bytes of " + type + ")";
			}
			catch (FormatException)
			{
				return "(" + photo.Length + " characters, not base64)";
			}
		}

		// An upload or push-to-talk message, for `received`
		public static void Add(string deviceId, string kind, string line)
		{
			lock (Lock)
			{
				GetDevice(deviceId).Items.Add(new Sent { Kind = kind, Line = line });
			}
		}

		// The score of a device by the app's own rules, from the last message it sent for each action and outsider
		public static int Score(Device device, Game game)
		{
			Dictionary<string, Sent> last = new Dictionary<string, Sent>();
			foreach (Sent s in device.Items.Where(i => i.GameId == game.Id && (i.ActionId != 0 || i.Kind == "outsider")))
			{
				last[s.Kind == "outsider" ? "outsider" + s.OutsiderId : "action" + s.ActionId] = s;
			}
			return last.Values.Sum(s => Points(game, s));
		}

		static int Points(Game game, Sent s)
		{
			if (s.Kind == "outsider")
			{
				JsonNode outsider = ((JsonArray)game.Data["Outsiders"] ?? new JsonArray()).FirstOrDefault(o => Str(o["Id"]) == s.OutsiderId);
				JsonNode code = outsider == null ? null : ((JsonArray)outsider["Codes"]).FirstOrDefault(c => Str(c["Code"]).Trim().ToLower() == s.Answer.Trim().ToLower());
				return code == null ? 0 : Int(code["NrPoints"]);
			}
			JsonNode action = FindAction(game, s.ActionId);
			if (action == null)
			{
				return 0;
			}
			int points = Int(action["Points"]);
			int wrong = Int(action["WrongPoints"]);
			bool html = Bool(action["IsHtml"]) && !Str(action["Title"]).StartsWith("http://");
			switch (s.Kind)
			{
				case "joker":
					return Str(action["Type"]) == "Question" && !html ? points - wrong * s.Tries : points;
				case "info":
					return points;
				case "answer":
					if (html)
					{
						try
						{
							return JsonNode.Parse(s.Answer)["score"].GetValue<int>();
						}
						catch (Exception)
						{
							return 0;
						}
					}
					return (IsCorrect(action, s.Answer) ? points : 0) - wrong * s.Tries;
				default:
					return s.Answer == "SKIPPED" || s.Answer == "TIMEREND" ? 0 : points;
			}
		}

		// As QuestionInfoFragment judges an answer: an answer id for multiple choice, else numbers or text without case, spaces and accents
		static bool IsCorrect(JsonNode action, string answer)
		{
			int evalType = Int(action["AnswerEvalType"]);
			if (evalType == 1 || evalType == 2)
			{
				return evalType == 1;
			}
			JsonArray answers = (JsonArray)action["Answers"] ?? new JsonArray();
			if (answers.Count > 1)
			{
				return answers.Any(a => Int(a["Id"]).ToString() == answer && Bool(a["Correct"]));
			}
			JsonNode right = answers.FirstOrDefault(a => Bool(a["Correct"]));
			string correct = Str(right?["Answer"]).Trim().ToLower().Replace(" ", "");
			string given = answer.Trim().ToLower().Replace(" ", "");
			CultureInfo us = CultureInfo.CreateSpecificCulture("en-US");
			if (double.TryParse(correct.Replace(',', '.'), NumberStyles.Number, us, out double c))
			{
				return double.TryParse(given.Replace(',', '.'), NumberStyles.Number, us, out double g) && g == c;
			}
			return right != null && string.Compare(correct, given, CultureInfo.InvariantCulture, CompareOptions.IgnoreNonSpace) == 0;
		}

		static Device GetDevice(string id)
		{
			id = id ?? "";
			if (!Devices.TryGetValue(id, out Device device))
			{
				device = new Device { Id = id };
				Devices[id] = device;
			}
			return device;
		}

		public static JsonArray Locations(Game game)
		{
			return (JsonArray)game.Data["Locations"] ?? new JsonArray();
		}

		static JsonNode FindAction(Game game, int actionId)
		{
			if (game == null)
			{
				return null;
			}
			return Locations(game).SelectMany(l => (JsonArray)l["Actions"] ?? new JsonArray()).FirstOrDefault(a => Int(a["Id"]) == actionId);
		}

		// The value of an element of the app's XML messages, leniently: CDATA as it is, else with entities decoded
		public static string Field(string xml, string name)
		{
			Match m = Regex.Match(xml, "<" + name + ">(.*?)</" + name + ">", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			if (!m.Success)
			{
				return null;
			}
			string value = m.Groups[1].Value;
			if (value.StartsWith("<![CDATA[") && value.EndsWith("]]>"))
			{
				return value.Substring(9, value.Length - 12);
			}
			return WebUtility.HtmlDecode(value);
		}

		public static int Int(object value)
		{
			if (value is JsonNode node)
			{
				return node.GetValueKind() == JsonValueKind.Number ? node.GetValue<int>() : Int(node.ToString());
			}
			return int.TryParse(value as string, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : 0;
		}

		public static double Dbl(JsonNode node)
		{
			return node == null ? 0 : node.GetValue<double>();
		}

		public static bool Bool(JsonNode node)
		{
			return node != null && node.GetValueKind() == JsonValueKind.True;
		}

		public static string Str(JsonNode node)
		{
			return node == null ? "" : node.ToString();
		}
	}

	// The organiser's typed commands, one a line, from the console or a test
	public static class Organiser
	{
		public static string Run(string commandLine)
		{
			string line = (commandLine ?? "").Trim();
			int space = line.IndexOf(' ');
			string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			lock (Store.Lock)
			{
				switch (command)
				{
					case "":
						return "";
					case "message":
						Match later = Regex.Match(rest, @"^\+(\d+)\s+");
						rest = rest.Substring(later.Length);
						int bar = rest.IndexOf('|');
						return AddMessage(bar < 0 ? "" : rest.Substring(0, bar).Trim(), rest.Substring(bar + 1).Trim(), "Message", later.Success ? int.Parse(later.Groups[1].Value) : 0);
					case "alert":
						return AddMessage("Alert", rest, "Alert", 0);
					case "show":
					case "hide":
						if (words.Length == 1)
						{
							return SetLocation(words[0], command == "show", 0, 0);
						}
						break;
					case "move":
						if (words.Length == 3 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
							&& double.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
						{
							return SetLocation(words[0], null, lat, lon);
						}
						break;
					case "end":
						Store.Ended = true;
						return "game ended";
					case "down":
					case "up":
						Store.Down = command == "down";
						return "server " + command;
					case "received":
						return Received();
				}
			}
			return "unknown command: " + line + " (commands: message [+SECONDS] TITLE | TEXT, alert TEXT, show LOCID, hide LOCID, move LOCID LAT LON, end, down, up, received)";
		}

		// A message shown SECONDS from now; HTML when its text starts with a tag
		static string AddMessage(string title, string text, string type, int seconds)
		{
			int id = Store.Messages.Count + 1;
			JsonObject message = Store.Message(id, title, text, type, DateTime.Now);
			message["TimeToShow"] = DateTime.Now.AddSeconds(seconds);
			message["IsHtml"] = text.StartsWith("<");
			Store.Messages.Add(message);
			return type.ToLowerInvariant() + " " + id + " added" + (seconds > 0 ? ", shown in " + seconds + " s" : "");
		}

		// show/hide (visible given) or move a location, in every game that has it
		static string SetLocation(string locId, bool? visible, double lat, double lon)
		{
			List<JsonNode> locs = Store.Games.SelectMany(g => Store.Locations(g)).Where(l => string.Equals(Store.Str(l["Id"]), locId, StringComparison.OrdinalIgnoreCase)).ToList();
			foreach (JsonNode loc in locs)
			{
				loc["Changed"] = true;
				if (visible != null)
				{
					loc["Visible"] = visible.Value;
				}
				else
				{
					loc["Lat"] = lat;
					loc["Lon"] = lon;
				}
			}
			if (locs.Count == 0)
			{
				return "unknown location " + locId;
			}
			if (visible != null)
			{
				return "location " + locId + (visible.Value ? " visible" : " hidden");
			}
			return "location " + locId + " moved to " + lat.ToString(CultureInfo.InvariantCulture) + " " + lon.ToString(CultureInfo.InvariantCulture);
		}

		static string Received()
		{
			StringBuilder text = new StringBuilder();
			foreach (Device device in Store.Devices.Values)
			{
				Game game = Store.Games.FirstOrDefault(g => g.Id == device.GameId);
				text.Append("device " + device.Id + ": game " + device.GameId + " team \"" + device.TeamName + "\" score " + (game == null ? 0 : Store.Score(device, game)) + "\n");
				if (device.LastLocation != null)
				{
					text.Append("device " + device.Id + ": location " + device.LastLocation + " (" + device.LocationUpdates + " updates)\n");
				}
				foreach (Sent sent in device.Items)
				{
					text.Append("device " + device.Id + ": " + sent.Line + "\n");
				}
			}
			return text.Length == 0 ? "nothing received" : text.ToString().TrimEnd('\n');
		}
	}
}
