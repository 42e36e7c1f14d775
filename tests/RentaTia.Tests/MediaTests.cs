using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SkiaSharp;
using Xunit;
using static RentaTia.Tests.PhoneSession;

namespace RentaTia.Tests
{
	/// <summary>Jobs 13–16 and 19: photo, photo enhance, video, QR action and outsider, with the camera seeing what the test gives it.</summary>
	public class MediaTests
	{
		public MediaTests() => StartServer();

		static readonly SKColor Orange = new SKColor(255, 128, 0), Teal = new SKColor(0, 128, 128);

		static string[] Open(string latLon, string name) => new[] { "gps " + latLon, "wait 1", "tap " + name };

		static string[] Screens(string data, params string[][] steps) => Run(data, steps.SelectMany(s => s).Prepend("wait 1").ToArray()).Split("> screen");

		/// <summary>The camera sees a plain colour (a JPEG made here).</summary>
		static string Scene(SKColor color)
		{
			var file = Path.Combine(Path.GetTempPath(), "rentatia-scene-" + color.ToString().TrimStart('#') + ".jpg");
			using (var bmp = new SKBitmap(800, 600))
			{
				bmp.Erase(color);
				using (var f = File.Create(file)) bmp.Encode(f, SKEncodedImageFormat.Jpeg, 90);
			}
			return "camera " + file;
		}

		static string Qr(string name) => "camera " + Path.Combine(AppContext.BaseDirectory, "media", "qrcodes", name + ".png");

		static string Picture(string data, string name) => Path.Combine(data, "sdcard", "Pictures", "101", name);

		/// <summary>The image's size, and whether its pixel at x, y is (nearly) the colour.</summary>
		static (int, int, bool) Image(string file, int x, int y, SKColor color)
		{
			using var bmp = SKBitmap.Decode(file);
			var p = bmp.GetPixel(x, y);
			return (bmp.Width, bmp.Height, Math.Abs(p.Red - color.Red) + Math.Abs(p.Green - color.Green) + Math.Abs(p.Blue - color.Blue) < 40);
		}

		/// <summary>Job 13: the preview runs; flash and the second camera; the take button shows the shot; Retry starts over; OK writes the photo and its small copy of what the camera saw and hands on to the editor.</summary>
		[Fact]
		public void Photo()
		{
			var data = Demo();
			var s = Screens(data, Open("52.37346 4.89437", "Team photo"), new[] { Scene(Orange), "tap imgTakePhoto", "screen", "tap switchFlash", "screen",
				"tap switchCamera", "screen", "tap btnTakePicture", "screen", "tap btnRetry", "screen", "tap btnTakePicture", "tap btnOk", "screen" });
			Assert.Contains("activity RentaTia.CameraActivity", s[1]);
			Assert.Contains("TextureView textureView camera 0 preview, flash off", s[1]);
			Assert.Contains("camera 0 preview, flash torch", s[2]);
			Assert.Contains("camera 1 preview, flash off", s[3]);
			Assert.Contains("ImageView imgPhoto image 720x1280", s[4]);
			Assert.Contains("Button btnRetry \"Retry\"", s[4]);
			Assert.Contains("camera 1 preview", s[5]);
			Assert.Contains("ImageButton btnTakePicture", s[5]);
			Assert.Contains("activity RentaTia.PhotoEditActivity", s[6]);
			Assert.Equal((1536, 2048, true), Image(Picture(data, "110.jpg"), 768, 1024, Orange));
			Assert.Equal((720, 1280, true), Image(Picture(data, "110_small.jpg"), 360, 640, Orange));
		}

		/// <summary>Job 14: a balloon with text, dragged, zoomed, turned, flipped, a sticker brought to front and removed; Create asks, Yes saves the photo as placed and scores. A landscape photo opens the landscape editor.</summary>
		[Fact]
		public void PhotoEnhance()
		{
			var data = Demo();
			string[] take = { Scene(Orange), "tap imgTakePhoto", "tap btnTakePicture", "tap btnOk" };
			var s = Screens(data, Open("52.37346 4.89437", "Team photo"), take, new[] { "tap llPhotoElements/0", "screen", "type textText Hello Dam", "tap Yes",
				"touch TextBalloon down", "touch TextBalloon move 300 400", "touch TextBalloon up", "tap btnZoomIn", "tap btnRotateRight", "tap btnFlipX",
				"tap llPhotoElements/10", "tap btnSend", "tap btnRemove", "screen", "tap btnCreate", "screen", "tap No", "tap btnCreate", "tap Yes", "wait 1", "screen" });
			Assert.Contains("EditText textText hint \"Text in the balloon\"", s[1]);
			Assert.Single(Regex.Matches(s[2], "TextBalloon image"));
			Assert.Contains("ImageView image 8x8 clickable", s[2]);
			Assert.Contains("Are you done? The photo will be saved and sent", s[3]);
			Assert.Contains("txtScore \"Score : 20\"", s[4]);
			Assert.Equal((720, 960, false), Image(Picture(data, "110_enhance.jpg"), 300, 400, Orange));
			Assert.Equal((720, 960, true), Image(Picture(data, "110_enhance.jpg"), 600, 900, Orange));
			var land = Demo();
			var l = Screens(land, Open("52.37346 4.89437", "Team photo"), take.Prepend("turn landscape").ToArray(), new[] { "screen", "tap btnCreate", "tap Yes" });
			Assert.Contains("activity RentaTia.PhotoEditActivity (landscape)", l[1]);
			Assert.Contains("ImageView imgPhoto image 1280x720", l[1]);
			Assert.Equal((2048, 1536, true), Image(Picture(land, "110.jpg"), 1024, 768, Orange));
			Assert.True(File.Exists(Picture(land, "110_enhance.jpg")));
		}

		/// <summary>Job 15: the recorder previews, counts up to the limit and stops there; OK scores; the three frames at 1/6, 3/6 and 5/6 of the time show what the camera saw then.</summary>
		[Fact]
		public void Video()
		{
			var data = Demo();
			var s = Screens(data, Open("52.37382 4.8926", "Video"), new[] { Scene(Orange), "tap imgTakePhoto", "screen", "tap btnTakePicture", "wait 3",
				Qr("DEMO1-OTHER"), "screen", "wait 3", "screen", "tap btnOk", "wait 6", "screen" });
			Assert.Contains("activity RentaTia.VideoRecordActivity (landscape)", s[1]);
			Assert.Contains("VideoView videoView camera 0 preview", s[1]);
			Assert.Matches("ImageButton btnStopPicture .*\n +TextView txtTime \"\\d / 5\"", s[2]);
			Assert.Contains("recorded: " + Picture(data, "111.mp4"), s[2]);
			Assert.Matches("TextView txtTime \"[45] / 5\"", s[3]);
			Assert.Contains("Button btnOk \"OK\"", s[3]);
			Assert.Contains("txtScore \"Score : 25\"", s[4]);
			var frames = Regex.Matches(Received(data), "videoframe loc 9 action 111 \\((\\d+) bytes of jpeg\\)").Select(m => m.Groups[1].Value).ToList();
			Assert.Equal(3, frames.Count);
			Assert.Equal(frames[0], frames[1]);
			Assert.NotEqual(frames[1], frames[2]);
		}

		/// <summary>Job 16: no code or another code is wrong; the location's code finishes it with its points; skip asks, and marks it SKIPPED without points; an image of the action that is missing is left out.</summary>
		[Fact]
		public void QrAction()
		{
			var s = Screens(Demo(), Open("52.37382 4.89319", "QR code"), new[] { Scene(Orange), "tap imgTakePhoto", "screen", "tap OK",
				Qr("DEMO1-OTHER"), "tap imgTakePhoto", "screen", "tap OK", Qr("DEMO1-QR7"), "tap imgTakePhoto", "screen" });
			Assert.Contains("scanner: no code", s[0]);
			Assert.Contains("Wrong QR code", s[1]);
			Assert.Contains("scanner: DEMO1-OTHER", s[1]);
			Assert.Contains("This is not the right QR code for this location.", s[2]);
			Assert.Contains("ActionActivity went under the dialog \"Goed gedaan!\n\nWell done!\"", s[2]);
			Assert.Contains("txtScore \"Score : 15\"", s[3]);
			var data = Demo();
			var state = Path.Combine(data, "gamestate.txt");
			File.WriteAllText(state, Regex.Replace(File.ReadAllText(state), "(\"Id\":112,[^{]*?\"Video\":)null", "$1{\"MediaUrl\":\"lamp.jpg\",\"File\":\"" + Path.Combine(data, "lamp.jpg") + "\"}"));
			var skip = Screens(data, Open("52.37382 4.89319", "QR code"), new[] { "tap imgSkip", "screen", "tap Keep looking", "screen", "tap imgSkip", "tap OK", "wait 6", "screen" });
			Assert.Contains("Skip this location?", skip[1]);
			Assert.Contains("ImageView imgSkip src skipbutton clickable", skip[2]);
			Assert.Contains("txtScore \"Score : 0\"", skip[3]);
			Assert.Contains("qrcode loc 10 action 112 SKIPPED", Received(data));
		}

		/// <summary>Job 19: the photo of the outsider, then a wrong typed code and a wrong scanned one; the right code, typed in other case, gives its points and joker, once.</summary>
		[Fact]
		public void Outsider()
		{
			var data = Demo();
			var s = Screens(data, Open("52.37418 4.89378", "Mister X").Prepend("tab 1").ToArray(), new[] { Scene(Teal), "tap button1", "tap btnTakePicture", "tap btnOk", "screen",
				"tap photoView", "type EditText MRX-99", "tap Check code", "screen", "tap OK", Qr("DEMO1-QR7"), "tap nfcView", "screen", "tap OK",
				"tap photoView", "type EditText mrx-42", "tap Check code", "screen", "back", "tap photoView", "type EditText mrx-42", "tap Check code", "tap OK", "tab 0", "screen" });
			Assert.Contains("tvDone \"Foto gemaakt.", s[1]);
			Assert.Contains("ImageView nfcView src qrbutton clickable", s[1]);
			Assert.Contains("This code is not correct. Please try again.", s[2]);
			Assert.Contains("scanner: DEMO1-QR7", s[2]);
			Assert.Contains("Wrong code", s[3]);
			Assert.Contains("You earn 25 points and 1 jokers.", s[4]);
			Assert.Contains("txtScore \"Score : 25\"", s[5]);
			Assert.Contains("tvJockers \": 3\"", s[5]);
			Assert.Equal((1536, 2048, true), Image(Picture(data, "outsider_1.jpg"), 768, 1024, Teal));
			Assert.Equal((720, 1280, true), Image(Picture(data, "outsider_1_small.jpg"), 360, 640, Teal));
		}

		/// <summary>Jobs 13 and 15: backing out of the camera brings the photo button back and writes nothing; a video stopped early can be retried (its file goes) or left without points, also while recording, and the camera is free again for the next photo.</summary>
		[Fact]
		public void CancelAndRetry()
		{
			var data = Demo();
			var s = Screens(data, Open("52.37346 4.89437", "Team photo"), new[] { "tap imgTakePhoto", "back", "screen", "back" },
				Open("52.37382 4.8926", "Video"), new[] { "tap imgTakePhoto", "tap btnTakePicture", "wait 1", "tap btnStopPicture", "screen", "tap btnRetry", "screen", "tap btnTakePicture", "back", "screen", "back", "wait 5" },
				Open("52.37346 4.89437", "Team photo"), new[] { "tap imgTakePhoto", "screen" });
			Assert.Contains("activity RentaTia.ActionActivity", s[1]);
			Assert.Contains("ImageView imgTakePhoto src photobuttonpng clickable", s[1]);
			Assert.Matches("TextView txtTime \"\\d / 5\"", s[2]);
			Assert.Contains("Button btnRetry \"Retry\"", s[2]);
			Assert.Contains("ImageButton btnTakePicture", s[3]);
			Assert.Contains("ImageView imgTakePhoto src moviebutton clickable", s[4]);
			Assert.Contains("TextureView textureView camera 0 preview", s[5]);
			Assert.False(File.Exists(Picture(data, "110.jpg")));
			Assert.False(File.Exists(Picture(data, "111.mp4")));
		}
	}
}
