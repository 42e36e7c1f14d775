using System.IO;
using Xunit;
using static RentaTia.Tests.PhoneSession;

namespace RentaTia.Tests
{
	public class PushToTalkTests
	{
		public PushToTalkTests() => StartServer();

		/// <summary>Job 26: holding the mic button records, releasing sends it to the game's channel on the admin hub.</summary>
		[Fact]
		public void HoldRecordReleaseSend()
		{
			var data = Demo();
			var one = Path.Combine(data, "one.3gpp");
			var two = Path.Combine(data, "two.3gpp");
			File.WriteAllText(one, "first message");
			File.WriteAllText(two, "second, longer message");
			Run(data, "wait 1", "until pttlogin CC_101", "mic " + one, "touch btnMic down", "touch btnMic up", "mic " + two, "touch btnMic down", "touch btnMic up", "wait 1");
			var received = Received(data);
			Assert.Contains("pttlogin CC_101", received);
			Assert.Contains("ptt CC_101 (13 bytes)", received);
			Assert.Contains("ptt CC_101 (22 bytes)", received);
		}
	}
}
