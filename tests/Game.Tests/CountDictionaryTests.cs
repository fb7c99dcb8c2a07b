using Xunit;

public class CountDictionaryTests
{
	[Fact]
	public void AddingTwoCountsSumsSharedKeysAndKeepsTheOthers()
	{
		var a = new CountDictionary<string>();
		a.Increment("infantry", 2);
		a.Increment("tank");
		var b = new CountDictionary<string>();
		b.Increment("infantry", 3);
		b.Increment("ship", 0);

		var sum = a + b;

		Assert.Equal(5, sum["infantry"]);
		Assert.Equal(1, sum["tank"]);
		Assert.False(sum.ContainsKey("ship"));
		Assert.Equal(6, sum.Sum);
		Assert.Equal(-5, (-sum)["infantry"]);
	}
}
