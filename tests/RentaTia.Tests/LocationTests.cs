using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static RentaTia.Tests.PhoneSession;

namespace RentaTia.Tests
{
	/// <summary>Jobs 4, 5, 6, 7, 17, 18 on DEMO1 (action radius 15 m; Capital at 52.3731 4.8926, Palace 40 m east of it, Mister X at 52.37418 4.89378) and DEMO2 (fixed order, no GPS, ends 30 s after loading).</summary>
	public class LocationTests
	{
		public LocationTests() => StartServer();

		static string Qr(string name) => "camera " + Path.Combine(AppContext.BaseDirectory, "media", "qrcodes", name + ".png");

		/// <summary>The row of a location in the list, between two separator lines.</summary>
		static string Row(string screen, string name) => screen.Split("View bg gradiant_gray_border_top\n").First(r => r.Contains("\"" + name + "\""));

		/// <summary>Job 4: distances from the fix in green or red; a tap opens a location only in range, a visited one from anywhere.</summary>
		[Fact]
		public void LocationsList()
		{
			var output = Run(Demo(), "wait 1", "screen", "tap Capital", "gps 52.3731 4.8926", "screen", "tap Palace", "screen", "tap Capital", "screen", "back", "gps 52.3731 4.89319", "tap Capital", "screen");
			var screens = output.Split("> screen");
			Assert.Contains("CircleText=1 CircleColor=#F4B400", screens[1]);
			Assert.Contains("tvNavOutsiderTitle \"? m\" color #FF0000", Row(screens[1], "Capital"));
			Assert.Contains("ImageView imgQrCode src iconqrcode", Row(screens[1], "QR code"));
			Assert.Contains("ImageView imgLimit src icontimer", Row(screens[1], "Against the clock"));
			Assert.DoesNotContain("ImageView imgJoker", Row(screens[1], "Against the clock"));
			Assert.Contains("\"0 m\" color #228B22", Row(screens[2], "Capital"));
			Assert.Contains("\"40 m\" color #FF0000", Row(screens[2], "Palace"));
			Assert.DoesNotContain("\"Secret\"", screens[1]);
			Assert.StartsWith("\nactivity RentaTia.MainActivity", screens[2]);
			Assert.StartsWith("\nactivity RentaTia.MainActivity", screens[3]);
			Assert.StartsWith("\nactivity RentaTia.ActionActivity", screens[4]);
			Assert.Contains("location_name \"Capital\"", screens[4]);
			Assert.Contains("location_name \"Capital\"", screens[5]);
		}

		/// <summary>Job 5: the bonus tab lists the bonus locations, then the outsiders; an outsider opens its screen.</summary>
		[Fact]
		public void BonusTab()
		{
			var output = Run(Demo(), "wait 1", "gps 52.37418 4.89319", "tab 1", "screen", "tap Mister X", "screen", "back", "tap Bonus", "screen");
			var screens = output.Split("> screen");
			Assert.Contains("tabs: img2LocationsIcon [img13LocationsIcon]", screens[1]);
			Assert.Matches("\"Bonuslocaties\\\\n\\\\nBonus locations\"[^>]*\"Bonus\"[^>]*\"Outsiders\\\\n\\\\nOutsiders\"[^>]*CircleText=! [^>]*\"Mister X\"", screens[1]);
			Assert.Contains("\"0 m\" color #228B22", Row(screens[1], "Bonus"));
			Assert.DoesNotContain("\"Capital\"", screens[1]);
			Assert.Contains("\"40 m\" color #FF0000", screens[1].Substring(screens[1].IndexOf("\"Mister X\"")));
			Assert.StartsWith("\nactivity RentaTia.OutsiderActivity", screens[2]);
			Assert.StartsWith("\nactivity RentaTia.ActionActivity", screens[3]);
			Assert.Contains("location_name \"Bonus\"", screens[3]);
		}

		/// <summary>Job 6: the fused location delivers the host's fixes every 5 s; a jump over 200 m is ignored three times, then taken, and the map and list follow.</summary>
		[Fact]
		public void GpsFixes()
		{
			var output = Run(Demo(), "wait 1", "tab 2", "gps 52.3731 4.8926", "gps 52.38 4.9", "screen", "wait 16", "screen", "tab 0", "screen");
			var screens = output.Split("> screen");
			Assert.Contains("location updates: high accuracy, every 5 s", output);
			Assert.Contains("marker \"Team A\" at 52.373100,4.892600", screens[1]);
			Assert.Matches("marker \"Team A\" at 52.380000,4.900000\n +circle at 52.380000,4.900000 radius 15 m", screens[2]);
			Assert.Contains("\"917 m\" color #FF0000", Row(screens[3], "Capital"));
		}

		/// <summary>Job 6: with the GPS off when the tabs are set up, the app asks to turn it on.</summary>
		[Fact]
		public void GpsOffAlert()
		{
			var commands = LoadDemo.ToList();
			commands.InsertRange(commands.IndexOf("tap btnNameContinue"), new[] { "gps off" });
			commands.Add("screen");
			var output = Run(NewData(), commands.ToArray());
			Assert.Contains("dialog over RentaTia.MainActivity", output);
			Assert.Contains("GPS is turned off. In order to play the game, you need to enable GPS", output);
		}

		/// <summary>Job 6: with mock GPS on (settings), fixes with an accuracy are ignored and a tap on the map moves the team.</summary>
		[Fact]
		public void MockGps()
		{
			var output = Run(Demo(), "wait 1", "tab 2", "mapclick 52.3731 4.8926", "tab 5", "tap btnPinCode", "type EditText 5678", "tap Login", "tap chkMock", "tab 2", "gps 52.3731 4.8926 8", "screen", "mapclick 52.3731 4.89319", "screen");
			var screens = output.Split("> screen");
			Assert.DoesNotContain("Team A", screens[1]);
			Assert.Contains("marker \"Palace\" at 52.373100,4.893190 green", screens[2]);
			Assert.Contains("marker \"Team A\" at 52.373100,4.893190", screens[2]);
		}

		/// <summary>Job 7: a marker per location, the team's marker and circle, green in range with one in-range sound; a marker opens its location or outsider in range only; an icon that can't be decoded leaves the row and the marker without it.</summary>
		[Fact]
		public void MapTab()
		{
			var output = Run(Demo(), "wait 1", "tab 2", "screen", "gps 52.3731 4.8926", "screen", "gps 52.37311 4.8926", "screen", "marker Palace", "marker Capital", "screen", "back", "marker Mister X", "gps 52.37418 4.89378", "screen", "marker Mister X", "screen");
			var screens = output.Split("> screen");
			Assert.Contains("tabs: img2LocationsIcon img13LocationsIcon [img3LocationsMapIcon]", screens[1]);
			Assert.Equal(15, Regex.Matches(screens[1], "marker \"").Count);
			Assert.Contains("marker \"Mister X\" at 52.374180,4.893780", screens[1]);
			Assert.DoesNotContain("\"Secret\"", screens[1]);
			Assert.Contains("marker \"Capital\" at 52.373100,4.892600 green", screens[2]);
			Assert.Contains("marker \"Palace\" at 52.373100,4.893190\n", screens[2]);
			Assert.Matches("marker \"Team A\" at 52.373100,4.892600\n +circle at 52.373100,4.892600 radius 15 m", screens[2]);
			Assert.Contains("sound: inrange", screens[2]);
			Assert.DoesNotContain("sound: inrange", screens[3]);
			Assert.Contains("location_name \"Capital\"", screens[4]);
			Assert.Contains("marker \"Mister X\" at 52.374180,4.893780 green", screens[5]);
			Assert.StartsWith("\nactivity RentaTia.OutsiderActivity", screens[6]);
			var data = Demo();
			var snap = Path.Combine(data, "bonus-tab.png");
			var icon = Path.Combine(data, "bonus.png");
			File.WriteAllText(icon, "not a picture");
			var state = Path.Combine(data, "gamestate.txt");
			File.WriteAllText(state, Regex.Replace(File.ReadAllText(state), "\"IconFile\":\"[^\"]*\"", "\"IconFile\":\"" + icon + "\""));
			var broken = Run(data, "wait 1", "tab 1", "snap " + snap, "tab 2", "screen");
			Assert.True(File.Exists(snap));
			Assert.Contains("marker \"Bonus\" at", broken);
		}

		/// <summary>Job 17: the header's QR button opens the open location of a code; a done one's code and an unknown code say so.</summary>
		[Fact]
		public void QrButton()
		{
			var output = Run(Demo(), "wait 1", Qr("DEMO1-QR7"), "tap scanQR", "tap scanQR", "screen", "tap OK", Qr("DEMO1-OTHER"), "tap scanQR", "screen", "tap OK", Qr("DEMO1-QR3"), "tap scanQR", "screen");
			var screens = output.Split("> screen");
			Assert.Contains("You have already completed this location.", screens[1]);
			Assert.Contains("This QR code is not valid.", screens[2]);
			Assert.Contains("location_name \"River\"", screens[3]);
		}

		/// <summary>Job 18: a joker finishes a location with its points; No leaves it.</summary>
		[Fact]
		public void Joker()
		{
			var output = Run(Demo(), "wait 1", "tap imgJoker", "tap No", "screen", "tap imgJoker", "tap Yes", "tap imgJoker", "tap Yes", "wait 1", "screen");
			var screens = output.Split("> screen");
			Assert.Contains("tvJockers \": 2\"", screens[1]);
			Assert.Contains("Score : 20", screens[2]);
			Assert.DoesNotContain("ldJocker", screens[2]);
			Assert.DoesNotContain("imgJoker", screens[2]);
			Assert.DoesNotContain("topsel", Row(screens[2], "Palace"));
		}

		/// <summary>Job 18 and 4: in a fixed-order game only the current location opens and skips; Yes skips it; after the game's end no row opens.</summary>
		[Fact]
		public void SkipAndGameOver()
		{
			var data = NewData();
			var output = Run(data, "wait 1", "type txtGameCode DEMO2", "tap btnGetGame", "wait 3", "type txtname Team B", "tap btnNameContinue", "wait 1", "screen", "tap Snapshot", "tap imgSkip", "tap No", "screen", "tap imgSkip", "tap Yes", "screen", "tap Snapshot", "screen", "back", "wait 26", "tap Finish", "screen");
			var screens = output.Split("> screen");
			Assert.Contains("topsel", Row(screens[1], "Start"));
			Assert.Contains("imgSkip", Row(screens[1], "Start"));
			Assert.DoesNotContain("topsel", Row(screens[1], "Snapshot"));
			Assert.StartsWith("\nactivity RentaTia.MainActivity", screens[2]);
			Assert.Contains("imgSkip", Row(screens[2], "Start"));
			Assert.DoesNotContain("imgSkip", Row(screens[3], "Start"));
			Assert.Contains("imgSkip", Row(screens[3], "Snapshot"));
			Assert.StartsWith("\nactivity RentaTia.ActionActivity", screens[4]);
			Assert.Contains("txtTime \"Game time is over\"", screens[5]);
			Assert.StartsWith("\nactivity RentaTia.MainActivity", screens[5]);
			Assert.Contains("SKIPPED", Received(data));
		}
	}
}
