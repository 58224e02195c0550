using System.Collections.Generic;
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

	// The support group: the rating's buttons reach the SDK only while the rate button has opened
	// their popup; the tell button sends the mail.
	[Fact]
	public void SupportButtonsRateOnlyFromTheirPopupAndTellByMail()
	{
		TestGame.Start();
		UnityHost.LoadScene("Title");
		UnityHost.Run(0.1f);
		TallariaGroup support = TestGame.Title.m_TallariaGroup;
		List<string> logs = TestGame.Logs();
		support.SneakRateBtn.HostPress();
		Assert.Empty(logs);
		support.rateBtn.HostPress();
		Assert.True(support.SneakPopup.active);
		support.SneakRateBtn.HostPress();
		Assert.Contains(logs, l => l.StartsWith("[SDK] app store page"));
		support.SneakCloseBtn.HostPress();
		Assert.False(support.SneakRateBtn.gameObject.active);
		support.tellBtn.HostPress();
		Assert.Contains("[SDK] e-mail not available: " + LangManager.GetInstance().GetString("str_anu_mailSubjet"), logs);
	}
}
