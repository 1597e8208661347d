using UnityEngine;
using Xunit;

// The game and the engine stand-in keep their state in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StaticFunctionsTests
{
	[Fact]
	public void MapNamesAllowLettersDigitsAndSpacesOnly()
	{
		Assert.False(StaticFunctions.ContainsIllegalCharacters("My Map 2"));
		Assert.False(StaticFunctions.ContainsIllegalCharacters("Ägypten"));
		Assert.True(StaticFunctions.ContainsIllegalCharacters("../map"));
		Assert.True(StaticFunctions.ContainsIllegalCharacters(""));
	}

	[Fact]
	public void FindDeepChildSearchesEveryGeneration()
	{
		GameObject root = new GameObject("Root");
		GameObject middle = new GameObject("Middle");
		GameObject leaf = new GameObject("Leaf");
		middle.transform.SetParent(root.transform);
		leaf.transform.SetParent(middle.transform);

		Assert.Same(leaf.transform, root.transform.FindDeepChild("Leaf"));
		Assert.Null(root.transform.FindDeepChild("Missing"));
	}
}
