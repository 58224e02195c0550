using UnityEngine;
using Xunit;

public class FreeVersionTests
{
	static void ToScenarioPicker()
	{
		UnityHost.LoadScene("Title");
		UnityHost.Run(0.1f);
		TestGame.Title.m_playBtn.HostPress();
		TestGame.Title.m_newBtn.HostPress();
		UnityHost.Run(0.5f);
	}

	// A fresh profile is free: a locked scenario is refused and offers the unlock, whose OK waits
	// behind its gauge; nothing starts.
	[Fact]
	public void FreeVersionRefusesALockedScenarioAndOffersTheUnlock()
	{
		TestGame.Start();
		Assert.True(GameSingleton.IsFreemiumVersion());
		ToScenarioPicker();

		TestGame.Find<ScenarioItem>(i => (int)i.ScenarioBtn.data == 2).ScenarioBtn.HostPress();
		InfoPopup popup = GameSingleton.Instance.infoPopup;
		Assert.True(popup.gameObject.active);
		Assert.Equal(UIButton.CONTROL_STATE.DISABLED, popup.m_PopupButton.controlState);
		UnityHost.Run(FreeManager.INFOPOPUP_WAITTIME + 0.5f);
		Assert.NotEqual(UIButton.CONTROL_STATE.DISABLED, popup.m_PopupButton.controlState);
		popup.m_PopupButton.HostPress();
		UnityHost.Run(12f);
		Assert.Equal("Settings", Application.loadedLevelName);
		Assert.True(GameSingleton.IsFreemiumVersion());
	}

	// Once bought (the flag a test sets itself), every scenario plays at once, with no wait.
	[Fact]
	public void FullVersionPlaysAnyScenarioWithoutWaiting()
	{
		TestGame.Start();
		PlayerPrefs.SetInt("FreemiumVersion", 0);
		ToScenarioPicker();
		TestGame.Find<ScenarioItem>(i => (int)i.ScenarioBtn.data == 0).ScenarioBtn.HostPress();
		UnityHost.Run(0.5f);
		Assert.Equal("Map", Application.loadedLevelName);
	}
}
