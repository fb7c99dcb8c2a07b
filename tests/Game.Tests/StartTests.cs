using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void J01_J02_TheProgramStartsAndShowsTheMainMenu()
	{
		Assert.True(boot());
		Assert.NotNull(live<MainMenu>());
		Assert.NotNull(GM.sc);
		Assert.NotNull(GM.userProfile);
	}
}
