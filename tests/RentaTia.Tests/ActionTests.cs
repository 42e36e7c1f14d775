using System.Linq;
using Xunit;
using static RentaTia.Tests.PhoneSession;

namespace RentaTia.Tests
{
	/// <summary>Jobs 8–12 and 20: the actions of a location, opened from the list where the GPS puts the team.</summary>
	public class ActionTests
	{
		public ActionTests() => StartServer();

		/// <summary>Walks to a location of DEMO1 and taps its row.</summary>
		static string[] Open(string latLon, string name) => new[] { "gps " + latLon, "wait 1", "tap " + name };

		/// <summary>Runs the commands on a phone with DEMO1 loaded; returns what came after each `screen`.</summary>
		static string[] Screens(string data, params string[][] steps) => Run(data, steps.SelectMany(s => s).Prepend("wait 1").ToArray()).Split("> screen");

		/// <summary>Job 8: open answers, as text (case, spaces and accents ignored) and as a number ("1665,0" is 1665); empty does nothing; wrong costs points and a try.</summary>
		[Fact]
		public void OpenQuestions()
		{
			var s = Screens(Demo(),
				Open("52.3731 4.8926", "Capital"), new[] { "tap okImage", "screen", "type answer londen", "tap okImage", "screen", "tap OK", "type answer pA rÍs", "tap okImage", "screen", "tap OK" },
				Open("52.3731 4.89319", "Palace"), new[] { "type answer 1665,0", "tap okImage", "screen", "tap OK", "screen" });
			Assert.Contains("activity RentaTia.ActionActivity", s[1]);
			Assert.Contains("TextView textViewQ \"What is the capital of France?\"", s[1]);
			Assert.DoesNotContain("dialog", s[1]);
			Assert.Contains("dialog over RentaTia.ActionActivity", s[2]);
			Assert.Contains("Sorry, that's not the right answer. You lose 2 points.\\n\\nJe hebt nog 2 pogingen.\\n\\nYou have 2 tries left.", s[2]);
			Assert.Contains("Well done, that's the right answer! You earn 10 points.", s[3]);
			Assert.Contains("sound: ok", s[3]);
			Assert.Contains("You earn 10 points.", s[4]);
			Assert.Contains("activity RentaTia.MainActivity", s[5]);
			Assert.Contains("txtScore \"Score : 18\"", s[5]);
		}

		/// <summary>Job 8: multiple choice by its radio buttons; no choice does nothing; a wrong one costs 5 and a try, the right one scores.</summary>
		[Fact]
		public void MultipleChoice()
		{
			var s = Screens(Demo(), Open("52.3731 4.89378", "River"),
				new[] { "tap okImage", "screen", "tap IJ", "screen", "tap okImage", "screen", "tap OK", "tap Amstel", "tap okImage", "screen", "tap OK", "screen" });
			Assert.Contains("RadioButton [ ] \"Amstel\"\n            RadioButton [ ] \"IJ\"\n            RadioButton [ ] \"Rhine\"", s[1]);
			Assert.DoesNotContain("dialog", s[1]);
			Assert.Contains("RadioButton [x] \"IJ\"", s[2]);
			Assert.Contains("You lose 5 points.\\n\\nJe hebt nog 1 pogingen.\\n\\nYou have 1 tries left.", s[3]);
			Assert.Contains("You earn 15 points.", s[4]);
			Assert.Contains("txtScore \"Score : 10\"", s[5]);
		}

		/// <summary>Job 8: the follow-ups of location 4 by ShowType: 105 after a right answer, 106 after a wrong one (no tries left: the solution).</summary>
		[Fact]
		public void ConditionalFollowUps()
		{
			var right = Screens(Demo(), Open("52.3731 4.89437", "Follow-up"),
				new[] { "type answer 8", "tap okImage", "tap OK", "screen", "type answer Yellow", "tap okImage", "tap OK", "screen" });
			Assert.Contains("TextView Title \"Right!\"", right[1]);
			Assert.Contains("activity RentaTia.MainActivity", right[2]);
			Assert.Contains("txtScore \"Score : 15\"", right[2]);
			var wrong = Screens(Demo(), Open("52.3731 4.89437", "Follow-up"),
				new[] { "type answer 12,0", "tap okImage", "screen", "tap OK", "screen", "type answer 7", "tap okImage", "tap OK", "screen" });
			Assert.Contains("Sorry, that's not the right answer.\\n\\nHet juiste antwoord is: \\n\\nThe right answer is: \\n8\"", wrong[1]);
			Assert.Contains("TextView Title \"Second chance\"", wrong[2]);
			Assert.Contains("txtScore \"Score : 3\"", wrong[3]);
		}

		/// <summary>Jobs 9 and 20: the info shows its image; OK scores and finishes it, the location's LocsVisible shows location 15, the info stays readable.</summary>
		[Fact]
		public void Info()
		{
			var s = Screens(Demo(), Open("52.37346 4.8926", "Welcome"), new[] { "screen", "tap okImage", "screen", "tap Welcome", "screen" });
			Assert.Contains("ImageView imageViewQ image 32x32", s[1]);
			Assert.Contains("ImageView okImage src finishquestionbubble", s[1]);
			Assert.DoesNotContain("Secret", s[1]);
			Assert.Contains("txtScore \"Score : 5\"", s[2]);
			Assert.Contains("tvNavOutsiderTitlex \"Secret\"", s[2]);
			Assert.Contains("TextView textViewQ \"Welcome to the City Adventure demo. Walk to the numbered locations.\"", s[3]);
			Assert.DoesNotContain("okImage", s[3]);
		}

		/// <summary>Job 10: the page gets its state; CSharp.Update scores (replacing the last state's score), counts tries, and a solved state finishes it.</summary>
		[Fact]
		public void HtmlPuzzle()
		{
			var data = Demo();
			var s = Screens(data, Open("52.37346 4.89319", "The safe"), new[] { "screen",
				"js CSharp.Update {\"correctCode\":\"4711\",\"codeGiven\":\"1\",\"nrWrong\":1,\"score\":-5,\"initialized\":true} {}", "back", "screen", "tap The safe", "screen",
				"js CSharp.Update {\"correctCode\":\"4711\",\"codeGiven\":\"4711\",\"nrWrong\":1,\"solved\":true,\"finished\":true,\"score\":25} {\"seen\":1}", "wait 6", "screen" });
			Assert.Contains("WebView webView page \"The safe The code of the safe is written on the door: 4711. Check\"", s[1]);
			Assert.Contains("script update('{\\\"nrWrong\\\":0,\\\"solved\\\":false,\\\"hintsBought\\\":0,\\\"score\\\":0,\\\"finished\\\":false,\\\"correctCode\\\":\\\"4711\\\",\\\"codeGiven\\\":null,\\\"initialized\\\":true}', '{}');", s[1]);
			Assert.Contains("txtScore \"Score : -5\"", s[2]);
			Assert.Contains("script update('{\\\"nrWrong\\\":1,", s[3]);
			Assert.Contains("txtScore \"Score : 25\"", s[4]);
			var received = Received(data);
			Assert.Contains("score 25", received);
			Assert.Matches("answer loc 6 action 108 \"\\{\"nrWrong\":1,\"solved\":true,.*\" tries 2", received);
		}

		/// <summary>Job 11: the web page opens with the device id and the game id.</summary>
		[Fact]
		public void WebPage()
		{
			var data = Demo();
			var s = Screens(data, Open("52.37346 4.89378", "Web page"), new[] { "screen" });
			Assert.Contains("WebView webView url http://www.gameserver.example/cc/webaction.html?deviceid=" + DeviceId(data) + "&gameid=101", s[1]);
		}

		/// <summary>Job 12: the clock starts on a tap and counts down; answered in time it scores; run out, the action gets TIMEREND, the alarm sounds, the location closes, done.</summary>
		[Fact]
		public void TimedLocation()
		{
			var intime = Screens(Demo(), Open("52.37418 4.8926", "Against the clock"), new[] { "screen", "tap imgClockIcon", "wait 2", "screen", "type answer 42", "tap okImage", "tap OK", "screen" });
			Assert.Contains("You have 60 seconds for this location. Tap the clock to start.", intime[1]);
			Assert.Matches("TextView timeView \"00:5\\d\"", intime[2]);
			Assert.Contains("TextView Title \"Quick\"", intime[2]);
			Assert.Contains("txtScore \"Score : 20\"", intime[3]);
			var data = Demo();
			var late = Screens(data, Open("52.37418 4.8926", "Against the clock"), new[] { "tap imgClockIcon", "wait 61", "screen", "wait 5", "tap Against the clock", "screen" });
			Assert.Contains("sound: alarm", late[1]);
			Assert.Contains("activity RentaTia.MainActivity", late[1]);
			Assert.Contains("activity RentaTia.MainActivity", late[2]);
			Assert.Contains("answer loc 13 action 115 \"TIMEREND\" tries 0", Received(data));
		}

		/// <summary>Job 20: the mp3 plays on its button (unlimited tries meanwhile); the video plays full screen and closes when done or on home.</summary>
		[Fact]
		public void Media()
		{
			var s = Screens(Demo(),
				Open("52.37382 4.89378", "Tune"), new[] { "tap mp3", "screen", "type answer music", "tap okImage", "screen", "tap OK", "type answer Nothing", "tap okImage", "tap OK" },
				Open("52.37382 4.89437", "Clip"), new[] { "screen", "tap vid", "screen", "wait 6", "screen", "tap vid", "home", "screen", "tap okImage", "screen" });
			Assert.Contains("sound: tune.mp3", s[1]);
			Assert.Contains("Sorry, that's not the right answer.\\n\\nJe mag het opnieuw proberen.\\n\\nYou can try again.", s[2]);
			Assert.Contains("ImageView vid src videobutton", s[3]);
			Assert.DoesNotContain("okImage", s[3]);
			Assert.Contains("activity RentaTia.VideoActivity\n  LinearLayout linearLayout1\n    VideoView videoView playing ", s[4]);
			Assert.Contains("video: ", s[4]);
			Assert.Contains("TextView textViewQ \"Watch the clip of the square.\"", s[5]);
			Assert.Contains("activity RentaTia.ActionActivity", s[6]);
			Assert.Contains("txtScore \"Score : 15\"", s[7]);
		}
	}
}
