using Xunit;

public class NewGameTests : GameTest
{
	[Fact]
	public void J05_J24_ANewGameFromTheScenarioOpensTheGameSceneWithItsMap()
	{
		Assert.True(startNewGame());
		Assert.Equal(8, GM.regions.count);
	}
}
