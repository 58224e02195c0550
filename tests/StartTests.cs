using UnityEngine;
using Xunit;

public class StartTests
{
	// The game starts at Logo, whose button's 2 s timer brings the title; Loading passes on to the
	// scene the singleton names.
	[Fact]
	public void LogoReachesTitleByItselfAndLoadingPassesOn()
	{
		TestGame.Start();
		UnityHost.LoadScene("Logo");
		UnityHost.Run(1.5f);
		Assert.Equal("Logo", Application.loadedLevelName);
		UnityHost.Run(1f);
		Assert.Equal("Title", Application.loadedLevelName);

		GameSingleton.Instance.LoadScene("Options");
		UnityHost.Run(0.2f);
		Assert.Equal(new[] { "Logo", "Title", "Loading", "Options" }, UnityHost.LoadedScenes.ToArray());
	}
}
