using System.IO;
using System.Linq;
using Xunit;
using static RentaTia.Tests.PhoneSession;

namespace RentaTia.Tests
{
	/// <summary>Job 25: the settings tab (tab 5 of DEMO1, game id 101), behind the PIN 5678.</summary>
	public class SettingsTests
	{
		public SettingsTests() => StartServer();

		static readonly string[] Login = { "wait 1", "tab 5", "tap btnPinCode", "type EditText 5678", "tap Login" };

		/// <summary>The game's photos and videos, where the camera puts them: Pictures/GAMEID/ACTIONID.jpg on the phone's external storage.</summary>
		static string Photos(string data, params string[] names)
		{
			var dir = Path.Combine(data, "sdcard", "Pictures", "101");
			Directory.CreateDirectory(dir);
			foreach (var name in names) File.WriteAllText(Path.Combine(dir, name), "x");
			return dir;
		}

		/// <summary>Job 25: a wrong PIN keeps the settings hidden; version, client key, the GPS boxes (high accuracy takes effect on the next start), open the media folder, upload on wifi (an enhanced photo instead of its original), reset.</summary>
		[Fact]
		public void SettingsTab()
		{
			var data = Demo();
			var photos = Photos(data, "7.jpg", "7_enhance.jpg", "8.jpg", "8_small.jpg", "9.mp4");
			var s = Run(data, "wait 1", "tab 5", "tap btnPinCode", "type EditText 1234", "tap Login", "screen", "tap btnPinCode", "type EditText 5678", "tap Login", "screen",
				"tap btnEditClientKey", "type EditText sScX3", "tap Set key", "tap chkHighAccuracy", "screen", "tap OK", "tap chkMock", "tap btnOpenMediaFolder", "tap btnUploadMedia", "wait 1", "screen").Split("> screen");
			Assert.Contains("textView6 \"RentaTia (version 2.4.1 )\"", s[1]);
			Assert.Contains(" llLogin", s[1]);
			Assert.DoesNotContain(" llSettings", s[1]);
			Assert.Contains("tvClientKey \"No client key set\"", s[2]);
			Assert.Contains("CheckBox chkHighAccuracy [x]", s[2]);
			Assert.Contains("CheckBox chkMock [ ]", s[2]);
			Assert.Contains("Changes will only take effect after restarting the app.", s[3]);
			Assert.Contains("open: chooser \"Open folder\" for android.intent.action.GET_CONTENT " + Path.GetDirectoryName(photos), s[3]);
			Assert.Contains("tvClientKey \"****\"", s[4]);
			Assert.Contains("CheckBox chkHighAccuracy [ ]", s[4]);
			Assert.Contains("CheckBox chkMock [x]", s[4]);
			Assert.DoesNotContain("dialog", s[4]);
			var received = Received(data);
			Assert.Contains("upload 101/8.jpg 1 bytes", received);
			Assert.Contains("upload 101/8_small.jpg 1 bytes", received);
			Assert.Contains("upload 101/9.mp4 1 bytes", received);
			Assert.Contains("upload 101/7_enhance.jpg 1 bytes", received);
			Assert.DoesNotContain("upload 101/7.jpg", received);
			Assert.Equal(new[] { Path.Combine(photos, "7.jpg") }, Directory.GetFiles(photos));

			s = Run(data, Login.Concat(new[] { "screen", "tap btnRestartGame", "tap OK", "wait 1", "screen" }).ToArray()).Split("> screen");
			Assert.Contains("location updates: balanced power", s[0]);
			Assert.Contains("CheckBox chkHighAccuracy [ ]", s[1]);
			Assert.Contains("CheckBox chkMock [x]", s[1]);
			Assert.Contains("txtDl \"Load a game\"", s[2]);
			Assert.Equal("", File.ReadAllText(Path.Combine(data, "gamestate.txt")));
			Assert.True(File.Exists(Path.Combine(data, "welcome.jpg")));
		}

		/// <summary>Delete all media asks; it deletes the downloaded media and the numbered game folders of photos, keeps other files and folders, clears the game and shows the load screen.</summary>
		[Fact]
		public void DeleteMedia()
		{
			var data = Demo();
			var photos = Photos(data, "8.jpg", "9.mp4");
			var other = Path.Combine(data, "sdcard", "Pictures", "Screenshots");
			Directory.CreateDirectory(other);
			File.WriteAllText(Path.Combine(other, "a.jpg"), "x");
			var s = Run(data, Login.Concat(new[] { "tap btnDeleteMedia", "screen", "tap OK", "wait 1", "screen" }).ToArray()).Split("> screen");
			Assert.Contains("Do you want to delete all the media from the device?", s[1]);
			Assert.Contains("txtDl \"Load a game\"", s[2]);
			Assert.False(Directory.Exists(photos));
			Assert.True(File.Exists(Path.Combine(other, "a.jpg")));
			Assert.False(File.Exists(Path.Combine(data, "welcome.jpg")));
			Assert.False(File.Exists(Path.Combine(data, "tune.mp3")));
			Assert.Equal("", File.ReadAllText(Path.Combine(data, "gamestate.txt")));
		}

		/// <summary>Off wifi the upload asks first (Cancel sends nothing); a file whose upload fails stays.</summary>
		[Fact]
		public void UploadOffWifi()
		{
			var data = Demo();
			var photos = Photos(data, "8.jpg");
			var s = Run(data, Login.Concat(new[] { "wifi off", "tap btnUploadMedia", "screen", "tap Cancel", "net off", "tap btnUploadMedia", "tap OK", "wait 1", "screen" }).ToArray()).Split("> screen");
			Assert.Contains("You are currently not on Wifi. Do you still want to upload all media files?", s[1]);
			Assert.DoesNotContain("dialog", s[2]);
			Assert.DoesNotContain("upload", Received(data));
			Assert.True(File.Exists(Path.Combine(photos, "8.jpg")));
		}
	}
}
