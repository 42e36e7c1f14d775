using Xunit;

namespace RentaTia.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsLoadGameAndClientKeyDialog()
		{
			var output = PhoneSession.Run(PhoneSession.NewData(), null, "wait 1", "screen", "tap btnSetKey", "screen");
			Assert.Contains("dialog over RentaTia.MainActivity", output);
			Assert.Contains("EditText txtGameCode", output);
			Assert.Contains("Button btnGetGame", output);
			Assert.Contains("Please enter a valid Game Code or set your Client Key.", output);
			Assert.Contains("Button \"Set key\"", output);
			Assert.DoesNotContain("crash:", output);
		}
	}
}
