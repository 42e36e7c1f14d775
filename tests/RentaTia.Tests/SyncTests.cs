using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using Xunit;
using static RentaTia.Tests.PhoneSession;

namespace RentaTia.Tests
{
	/// <summary>Jobs 21–24: background sync, the messages tab, the header with the end of the game and the upload, the manual (DEMO1 syncs every 5 s; DEMO2 ends 30 s after loading).</summary>
	public class SyncTests
	{
		public SyncTests() => StartServer();

		static readonly string[] LoadDemo2 = { "wait 1", "type txtGameCode DEMO2", "tap btnGetGame", "wait 4", "type txtname Team B", "tap btnNameContinue", "wait 1" };

		static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

		/// <summary>Job 21: the last GPS fix, an answer with its tries and an info are sent, each once over several rounds.</summary>
		[Fact]
		public void BackgroundSync()
		{
			var data = Demo();
			Run(data, "wait 1", "gps 52.3731 4.8926", "wait 1", "tap Capital", "type answer londen", "tap okImage", "tap OK", "type answer Paris", "tap okImage", "tap OK",
				"gps 52.37346 4.8926", "wait 1", "tap Welcome", "tap okImage", "wait 12");
			var received = Received(data);
			Assert.Contains("location 52.37346 4.8926 acc 0", received);
			Assert.Equal(1, Count(received, "answer loc 1 action 101 \"paris\" tries 1"));
			Assert.Equal(1, Count(received, "info loc 5 action 107"));
			Assert.Contains("score 13", received);
		}

		/// <summary>Job 22: messages (text, HTML) newest first under the scores, the alert as a dialog, the new-message icon and sound; the changed scores replace the old ones; hide, show and move reach the list and the map; `end` resets to the load screen.</summary>
		[Fact]
		public void Messages()
		{
			var data = Demo();
			foreach (var c in new[] { "message First | Hello teams", "message News | <p>Meet at the <b>Dam</b></p>", "alert Watch out" }) Organiser.Run(c);
			var s = Run(data, "wait 6", "screen", "tap OK", "screen", "server hide 1", "server show 15", "server move 2 52.3732 4.8927", "wait 6", "screen", "tab 3", "screen",
				"tab 2", "gps 52.3731 4.8926", "wait 1", "screen", "tab 0", "screen", "tap Palace", "type answer 1665", "tap okImage", "tap OK", "tab 3", "wait 6", "screen").Split("> screen");
			Assert.Contains("dialog over RentaTia.MainActivity", s[1]);
			Assert.Contains("TextView \"Watch out\"", s[1]);
			Assert.Contains("sound: newmsg", s[1]);
			Assert.Contains("tabs: [img2LocationsIcon] img13LocationsIcon img3LocationsMapIcon img18MessagesIconNew", s[2]);
			Assert.Contains("\"Capital\"", s[2]);
			Assert.DoesNotContain("\"Capital\"", s[3]);
			Assert.Contains("\"Secret\"", s[3]);
			Assert.Matches("\\[img18MessagesIcon\\][^>]*\"Scores\"\n.*: 0[^>]*\"Alert\"\n.*\"Watch out\"[^>]*\"News\"\n *WebView webviewHtml page \"Meet at the Dam\"[^>]*\"First\"\n.*\"Hello teams\"", s[4]);
			Assert.Contains("marker \"Palace\" at 52.373200,4.892700", s[5]);
			Assert.DoesNotContain("marker \"Capital\"", s[5]);
			Assert.Contains("marker \"Secret\"", s[5]);
			Assert.DoesNotContain("\"Capital\"", s[6]);
			Assert.Contains("\"13 m\" color #228B22", s[6]);
			Assert.Contains("tvMessage \"Team A: 10", s[7]);
			Assert.Contains("txtScore \"Score : 10\"", s[7]);
			Organiser.Run("end");
			var ended = Run(data, "wait 6", "screen");
			Assert.Contains("TextView txtDl \"Load a game\"", ended);
			Assert.Equal("", File.ReadAllText(Path.Combine(data, "gamestate.txt")));
		}

		/// <summary>Job 23: the countdown and score; at the end "Game time is over", only the last location of the fixed route left, the upload area (off wifi it asks for wifi); a failed upload, or a photo that can't be opened, says so and stays; the upload sends the enhanced photo for its original and resets.</summary>
		[Fact]
		public void HeaderEndAndUpload()
		{
			var data = NewData();
			var s = Run(data, LoadDemo2.Concat(new[] { "screen", "tap Start", "type answer 4", "tap okImage", "tap OK", "tap Snapshot", "camera " + Path.Combine(AppContext.BaseDirectory, "media", "qrcodes", "DEMO1-QR7.png"),
				"tap imgTakePhoto", "wait 1", "tap btnTakePicture", "wait 1", "tap btnOk", "wait 1", "tap btnCreate", "tap Yes", "wait 30", "screen", "wifi off", "wait 1", "screen" }).ToArray()).Split("> screen");
			Assert.Matches("txtTimeRight \"Fixed Route\"\n.*\n *TextView txtTime \"00:00:[12]\\d\"\n *TextView txtScore \"Score : 0\"", s[1]);
			Assert.Contains("TextView txtTime \"Game time is over\"\n        TextView txtScore \"Score : 30\"", s[2]);
			Assert.Contains("Button btnMediaUpload \"Upload photos and videos\"", s[2]);
			Assert.Contains("\"Finish\"", s[2]);
			Assert.DoesNotContain("\"Start\"", s[2]);
			Assert.Contains("txtupload \"Go on Wifi to upload photos and videos\"", s[3]);
			Assert.DoesNotContain("btnMediaUpload", s[3]);
			Organiser.Run("down");
			var failed = Run(data, "wait 1", "tap btnMediaUpload", "wait 9", "screen", "tap OK", "screen").Split("> screen");
			Assert.Contains("Something went wrong during the upload of photos and videos files. Please try again.", failed[1]);
			Assert.Contains("btnMediaUpload", failed[2]);
			Assert.Contains("\"GameEnded\":true", File.ReadAllText(Path.Combine(data, "gamestate.txt")));
			Organiser.Run("up");
			using (File.Open(Path.Combine(data, "sdcard", "Pictures", "102", "202_small.jpg"), FileMode.Open, FileAccess.Read, FileShare.None))
			{
				Assert.Contains("Something went wrong during the upload", Run(data, "wait 1", "tap btnMediaUpload", "wait 9", "screen"));
			}
			Assert.Contains("TextView txtDl \"Load a game\"", Run(data, "wait 1", "tap btnMediaUpload", "wait 3", "screen"));
			var received = Received(data);
			Assert.Matches("photo loc 2 action 202 \\(\\d+ bytes of jpeg\\)", received);
			Assert.Contains("upload 102/202_enhance.jpg", received);
			Assert.Contains("upload 102/202_small.jpg", received);
			Assert.DoesNotContain("upload 102/202.jpg", received);
		}

		/// <summary>Job 24: the manual tab shows the game's ManualHtml in its WebView.</summary>
		[Fact]
		public void Manual()
		{
			var output = Run(Demo(), "wait 1", "tab 4", "screen");
			Assert.Contains("tabs: img2LocationsIcon img13LocationsIcon img3LocationsMapIcon img18MessagesIcon [img4ManualIcon] img14", output);
			Assert.Contains("WebView webviewManual page \"How to play Walk to a numbered location on the map and open it when you are there.", output);
		}

		/// <summary>Error paths of jobs 21 and 22: a send that fails with the network off is counted in NrRetries and sent once on a later round; a message not yet due stays out of the list until it is due.</summary>
		[Fact]
		public void RetryAndMessageLaterDue()
		{
			Organiser.Run("message Now | Here");
			var data = NewData();
			var s = Run(data, LoadDemo2.Concat(new[] { "net off", "tap Start", "type answer 4", "tap okImage", "tap OK", "wait 6", "net on", "tab 1", "server message +3 Later | Soon", "screen", "wait 9", "screen" }).ToArray()).Split("> screen");
			Assert.Matches("\"NrRetries\":[1-9]", File.ReadAllText(Path.Combine(data, "gamestate.txt")));
			Assert.Equal(1, Count(Received(data), "answer loc 1 action 201 \"4\" tries 0"));
			Assert.DoesNotContain("Soon", s[1]);
			Assert.Contains("tvMessage \"Here\"", s[2]);
			Assert.Contains("tvMessage \"Soon\"", s[2]);
		}
	}
}
