using System.IO;
using Xunit;
using static RentaTia.Tests.PhoneSession;

namespace RentaTia.Tests
{
	public class StartTests
	{
		public StartTests() => StartServer();

		[Fact]
		public void StartShowsLoadGameAndClientKeyDialog()
		{
			var output = Run(NewData(), "wait 3", "screen", "tap btnSetKey", "screen", "snap " + Path.GetTempFileName());
			Assert.Contains("dialog over RentaTia.MainActivity", output);
			Assert.Contains("EditText txtGameCode", output);
			Assert.Contains("Button btnGetGame", output);
			Assert.Contains("txtErr \"Enter the game code of your game.\"", output);
			Assert.Contains("Button \"Set key\"", output);
		}

		/// <summary>Job 1: a good code downloads the game, the name step shows its name and icons, then the tabs.</summary>
		[Fact]
		public void LoadGame()
		{
			var data = NewData();
			var output = Run(data, "wait 1", "type txtGameCode DEMO1", "tap btnGetGame", "wait 4", "screen", "type txtname Team A", "select spinIcons 1", "tap btnNameContinue", "wait 1", "screen");
			Assert.Contains("TextView txtSelectUsernameCode \"City Adventure Demo\"", output);
			Assert.Contains("Spinner spinIcons item 0 of 2", output);
			Assert.Contains("tabs: [img2LocationsIcon] img13LocationsIcon img3LocationsMapIcon img18Messages", output);
			Assert.Contains("img4ManualIcon img14", output);
			Assert.True(File.Exists(Path.Combine(data, "sherlock2.png")) && File.Exists(Path.Combine(data, "demo1_bg.jpg")));
			var game = File.ReadAllText(Path.Combine(data, "gamestate.txt"));
			Assert.Contains("\"ChosenName\":\"Team A\"", game);
			Assert.Matches("\"ChosenIcon\":\"(sherlock2|detective)\"", game);
		}

		/// <summary>The load screen's checks: an empty code does nothing, an unknown one shows the server's error, no network says so.</summary>
		[Fact]
		public void LoadGameMistakes()
		{
			var output = Run(NewData(), "wait 1", "type txtGameCode NOPE1", "tap btnGetGame", "wait 1", "screen", "type txtGameCode", "tap btnGetGame", "screen", "net off", "type txtGameCode DEMO1", "tap btnGetGame", "wait 1", "screen");
			var screens = output.Split("> screen");
			Assert.Contains("txtErr \"Unknown game code: NOPE1\"", screens[1]);
			Assert.Contains("txtErr \"Unknown game code: NOPE1\"", screens[2]);
			Assert.Contains("txtErr \"Please check if your internet connection is active.\"", screens[3]);
		}

		/// <summary>Media the server can't give: the load screen reports them and offers Continue; the tabs come when the app is back in front.</summary>
		[Fact]
		public void LoadGameWithMissingMedia()
		{
			var icon = Path.Combine(System.AppContext.BaseDirectory, "media", "videos", "tune.mp3");
			File.Move(icon, icon + ".away");
			try
			{
				var output = Run(NewData(), "wait 1", "type txtGameCode DEMO1", "tap btnGetGame", "wait 8", "screen", "tap btnErrorContinue", "screen", "lock", "unlock", "wait 1", "screen");
				var screens = output.Split("> screen");
				Assert.Contains("txtErr \"Not all media files were downloaded\\nError downloading Loc 11 , MediaFile : tune.mp3\\n\"", screens[1]);
				Assert.Contains("Button btnErrorContinue \"Continue\"", screens[1]);
				Assert.DoesNotContain("dialog", screens[2]);
				Assert.Contains("tabs: [img2LocationsIcon]", screens[3]);
			}
			finally
			{
				File.Move(icon + ".away", icon);
			}
		}

		/// <summary>Job 2: a key from GetEncodedHash of a reseller plus the server id is saved, and the next NewGame carries both; another is refused.</summary>
		[Fact]
		public void ClientKey()
		{
			var data = NewData();
			var output = Run(data, "wait 1", "tap btnSetKey", "type EditText 9lwhX", "tap Set key", "screen", "type EditText sScX3", "tap Set key", "screen", "type txtGameCode NOPE", "tap btnGetGame", "wait 2");
			Assert.Contains("TextView \"Wrong client key\"", output);
			Assert.Contains("toast: Client key saved", output);
			Assert.Equal("{\"resellerid\":2,\"serverid\":3}", File.ReadAllText(Path.Combine(data, "shared_prefs", "net.ralvavio.rentatia_preferences.json")));
			Assert.Contains("newgame NOPE (unknown code) reseller 2 at /cityadventuretest/DataReceiver.aspx", Received(data));
		}

		/// <summary>Job 3 and 27: a saved game comes back on the next start, also on a network that does not answer; back asks, Cancel stays, OK ends the app.</summary>
		[Fact]
		public void ResumeAndExit()
		{
			var data = Demo();
			Run(data, "wait 1", "tap imgJoker", "tap Yes", "wait 11");
			var output = Run(data, "wait 1", "screen", "back", "screen", "tap Cancel", "screen", "back", "tap OK");
			Assert.Contains("tvJockers \": 1\"", output);
			var screens = output.Split("> screen");
			Assert.Contains("activity RentaTia.MainActivity\ntabs: [img2LocationsIcon]", screens[1]);
			Assert.DoesNotContain("dialog", screens[1]);
			Assert.Contains("dialog over RentaTia.MainActivity", screens[2]);
			Assert.Contains("Do you want to exit the application?", screens[2]);
			Assert.Contains("activity RentaTia.MainActivity", screens[3]);
			Assert.EndsWith("app finished\n", output);
			SilentNetwork();
			Assert.Contains("activity RentaTia.MainActivity\ntabs: [img2LocationsIcon]", Run(data, "wait 1", "screen"));
		}
	}
}
