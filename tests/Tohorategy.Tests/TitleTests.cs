using Xunit;

public class TitleTests
{
	[Fact]
	public void StartPlaysTheLogoSequenceAndEndsOnTheTitleMenu()
	{
		Player p = Play.Start();
		Assert.Contains("guitexture sw_logo", p.Run("wait 1", "screen"));
		string title = p.Run("wait 300", "screen");
		Assert.Contains("sprite NewGame", title);
		Assert.Contains("sound TOHO_BGM000", title);
		Assert.DoesNotContain("error", title);
	}
}
