using UnityEngine;
using Xunit;

public class TitleFlowTests
{
	// Title: a slot (empty: New and no Continue; solo: no Join), New; the scenario picker; the free
	// version's wait; then the Map scene.
	[Fact]
	public void NewGameOnASlotGoesThroughTheScenarioPickerToTheMap()
	{
		TestGame.Start();
		UnityHost.LoadScene("Title");
		UnityHost.Run(0.1f);
		TestGame.Title.m_playBtn.HostPress();
		TestGame.Title.m_profile2Btn.HostPress();
		Assert.True(TestGame.Title.m_newBtn.gameObject.active);
		Assert.False(TestGame.Title.m_continueBtn.gameObject.active);
		Assert.False(TestGame.Title.m_OnlineJoinBtn.gameObject.active);
		TestGame.Title.m_newBtn.HostPress();
		UnityHost.Run(0.5f);
		Assert.Equal("Settings", Application.loadedLevelName);
		Assert.Equal(1, GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile);

		ScenarioItem locked = TestGame.Find<ScenarioItem>(i => (int)i.ScenarioBtn.data == 0);
		Assert.Equal(UIButton.CONTROL_STATE.DISABLED, locked.ScenarioBtn.controlState);
		TestGame.Find<ScenarioItem>(i => (int)i.ScenarioBtn.data == 1).ScenarioBtn.HostPress();
		UnityHost.Run(5f);
		FreePopupTempo tempo = TestGame.Find<FreePopupTempo>(p => true);
		tempo.ContinueBtn.HostPress();
		UnityHost.Run(0.5f);
		Assert.Equal("Settings", Application.loadedLevelName);
		UnityHost.Run(5.5f);
		tempo.ContinueBtn.HostPress();
		UnityHost.Run(0.5f);

		Assert.Equal("Map", Application.loadedLevelName);
		GameContext context = GameSingleton.Instance.gameContext;
		Assert.Equal(1, context.m_nStartDate);
		Assert.Equal("Scenario/Sce02", context.m_StartScenarioInfo.sScenarioFile);
		Assert.Equal(MultiMode.Solo, GameSingleton.Instance.GetMapInfo().GetMultiMode());
	}
}
