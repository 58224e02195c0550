using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The campaign map on Maps/Map01 and Scenario/Sce01: a 4x3 grid of regions 200 px apart (row 0 at
// y 200: Michigan 0, Ohio 1, Pennsylvania 2, NewYork 3; row 1: Missouri 4, Kentucky 5, Virginia 6,
// Maryland 7; row 2: Texas 8 .. Carolina 11). North (human) armies: 0 on 2, 1 on 1, 2 on 7; South
// (AI): 3 on 6, 4 on 9, 5 on 10. A chest of 2 gold lies on Kentucky. Railways: 3-2-1, 11-10-9, 1-5-9.
public class MapTests
{
	const int AUTOMATIC = 1 << (int)MapEventInfo.Me_Automatic;
	const int WEATHER = 1 << (int)MapEventInfo.Me_Weather;
	const int RENFORT = 1 << (int)MapEventInfo.Me_Renfort;

	// A new campaign as the scenario picker starts it, options as given, help already seen unless
	// its mask says otherwise.
	static MapInfo NewCampaign(int nEnvironmentMask, int nShowHelpMask = 0)
	{
		TestGame.Start();
		GameSingleton gs = GameSingleton.Instance;
		gs.SetNewGame();
		MapInfo info = gs.GetMapInfo();
		info.nShowHelpMask = nShowHelpMask;
		info.nEnvironmentMask = nEnvironmentMask;
		gs.gameContext.m_StartScenarioInfo = new ScenarioInfo { sMapFile = "Maps/Map01", sMapPrefab = "MapBoard", sScenarioFile = "Scenario/Sce01" };
		UnityHost.LoadScene("Map");
		UnityHost.Run(12f);
		return info;
	}

	// A tap on the region at that grid place (screen centre is the board's 0,0).
	static void Tap(int nCol, int nRow)
	{
		UnityHost.Click(512 - 300 + 200 * nCol, 384 + 200 - 200 * nRow);
		UnityHost.Run(0.1f);
	}

	// A human move: tap the army, tap the region, then the free version's wait and its Continue.
	static void Move(int nFromCol, int nFromRow, int nToCol, int nToRow)
	{
		Tap(nFromCol, nFromRow);
		MoveTo(nToCol, nToRow);
	}

	static void MoveTo(int nToCol, int nToRow)
	{
		Tap(nToCol, nToRow);
		UnityHost.Run(FreeManager.MAX_MOVE_TIME);
		TestGame.Find<FreePopupTempo>(p => true).ContinueBtn.HostPress();
		UnityHost.Run(5f);
	}

	// Frame by frame until the test holds, at most twenty minutes of game time.
	static void RunUntil(System.Func<bool> test)
	{
		for (int i = 0; i < 36000 && !test(); i++)
			UnityHost.Frame();
	}

	// The North ends its turn; the game runs until the North may move again.
	static void EndNorthTurn()
	{
		UIButton skip = Program.FindObject("m_SkipButton").GetComponent<UIButton>();
		skip.HostPress();
		RunUntil(() => skip.controlIsEnabled);
	}

	static string Month()
	{
		return TestGame.Find<DatePopup>(p => true).m_StMonth.Text;
	}

	// The human moves three armies (a capture with a chest, two that merge; the rail reaches only
	// through held regions) and ends the turn; the AI plays
	// the South; the next month comes with the North's turn.
	[Fact]
	public void TurnsAlternateWithAHumanAndAnAIMoveAndTheDateMovesOn()
	{
		MapInfo info = NewCampaign(AUTOMATIC);
		Assert.Equal(ARMY_SIDE.AS_North, info.nSideTurn);
		Assert.Equal("April", Month());
		Assert.Equal(4, info.MoneyArray[(int)ARMY_SIDE.AS_North]);

		Tap(1, 0);
		MapSpec map = TestGame.Find<MapSpec>(m => true);
		Assert.Equal(MapSpec.COLORHL, map.GetCountry(3).m_Sprite.color);
		Assert.NotEqual(MapSpec.COLORHL, map.GetCountry(9).m_Sprite.color);
		MoveTo(1, 1);
		int nArmy = -1;
		Assert.Equal(ARMY_SIDE.AS_North, info.GetArmyOnMapId(5, ref nArmy));
		Assert.Equal(ARMY_SIDE.AS_North, info.GetCountrySide(5));
		Assert.Equal(6, info.MoneyArray[(int)ARMY_SIDE.AS_North]);
		Assert.True(info.ArmyArray[nArmy].bAlreadyPlay);

		Move(3, 1, 3, 0);
		Move(2, 0, 3, 0);
		Assert.Equal(5, info.ArmyArray.Length);
		Assert.Equal(ARMY_SIDE.AS_North, info.GetArmyOnMapId(3, ref nArmy));
		Assert.Equal(10, info.ArmyArray[nArmy].nInf);
		Assert.Equal(2, info.ArmyArray[nArmy].nCav);

		Program.Press("m_SkipButton");
		UnityHost.Run(1f);
		Assert.Equal(ARMY_SIDE.AS_South, info.nSideTurn);
		Assert.Equal("April", Month());
		ArmyInfo[] before = System.Array.ConvertAll(info.ArmyArray, a => a.GetClone());
		UnityHost.Run(40f);

		Assert.Equal(ARMY_SIDE.AS_North, info.nSideTurn);
		Assert.Equal(1, info.nDate);
		Assert.Equal("May", Month());
		Assert.Contains(info.ArmyArray, a => a.nSide == ARMY_SIDE.AS_South && System.Array.Find(before, b => b.nSide == a.nSide && b.nMapId == a.nMapId && b.nInf == a.nInf) == null);
		Assert.All(info.ArmyArray, a => Assert.Equal(a.nSide == ARMY_SIDE.AS_South, a.bAlreadyPlay));
	}

	// An attack loads the battle with the context filled; back on the map, the result is shown and
	// applied: the beaten defender retreats to a region of its side, the attacker takes the region.
	[Fact]
	public void AnAttackLoadsTheBattleAndItsResultIsAppliedOnReturn()
	{
		MapInfo info = NewCampaign(0);
		UnityHost.RegisterScene("Battle", () => new GameObject("Main Camera").AddComponent<Camera>());
		Move(2, 0, 2, 1);
		UnityHost.Run(4f);

		GameContext gc = GameSingleton.Instance.gameContext;
		Assert.Equal("Battle", Application.loadedLevelName);
		Assert.Equal(SceneFrom.From_Map, gc.m_FromScene);
		Assert.False(gc.m_bIsDebugLaunch);
		Assert.Equal(ARMY_SIDE.AS_North, gc.m_BattleInfo.AttackerSide);
		Assert.Equal(0, gc.m_BattleInfo.nArmyIdAtt);
		Assert.Equal(3, gc.m_BattleInfo.nArmyIdDef);
		Assert.InRange(gc.BattleMapId, 0, 1);

		info.UpdateArmy(0, new ArmyRegimentInfo { nInf = 4, nCav = 1, nArt = 1 });
		info.UpdateArmy(3, new ArmyRegimentInfo { nInf = 2 });
		gc.m_BattleInfo.Br = BattleResult.BR_Def_Retreat;
		gc.m_FromScene = SceneFrom.From_Battle;
		GameSingleton.Instance.LoadScene("Map");
		UnityHost.Run(2f);
		MapSpec map = TestGame.Find<MapSpec>(m => true);
		Assert.Equal((int)ArmyInfoPopup.BattleResult.Win, map.m_LeftArmyInfo.m_BattleResult.CurAnimIndex);
		Assert.Equal((int)ArmyInfoPopup.BattleResult.Retreat, map.m_RightArmyInfo.m_BattleResult.CurAnimIndex);
		UnityHost.Run(6f);

		int nArmy = -1;
		Assert.Equal(ARMY_SIDE.AS_North, info.GetArmyOnMapId(6, ref nArmy));
		Assert.Equal(4, info.ArmyArray[nArmy].nInf);
		Assert.Equal(ARMY_SIDE.AS_North, info.GetCountrySide(6));
		Assert.Equal(ARMY_SIDE.AS_South, info.GetArmyOnMapId(10, ref nArmy));
		Assert.Equal(5, info.ArmyArray[nArmy].nInf);
		Assert.Equal(5, info.ArmyArray.Length);
		Assert.Equal(SceneFrom.From_Map, gc.m_FromScene);
	}

	// The map's help, turned off from its check box and on again, is on for the next campaigns.
	[Fact]
	public void HelpTurnedOffAndOnAgainStaysOn()
	{
		MapInfo info = NewCampaign(0, 1 << (int)SceneFrom.From_Map);
		Program.Press("HelpPopupToggle");
		Assert.False(info.IsHelpShow(SceneFrom.From_Map));
		Program.Press("HelpPopupToggle");
		Assert.True(info.IsHelpShow(SceneFrom.From_Map));
	}

	// Under a locale that writes decimals with a comma, the board and its events read as anywhere
	// and the campaign starts.
	[Fact]
	public void TheCampaignStartsUnderACommaLocale()
	{
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = "\u00A0";
		CultureInfo.CurrentCulture = comma;
		try
		{
			NewCampaign(0);
			Assert.Equal("April", Month());
			Assert.Equal(0.5f, TestGame.Find<MapSpec>(m => true).GetCountry(0).m_Infos.m_fRailWayTime);
		}
		finally
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}
	}

	// Quit from the pause menu saves the campaign; the next run's title shows the slot's date and its
	// Continue brings the same map back.
	[Fact]
	public void QuitSavesTheCampaignAndContinueRestoresIt()
	{
		MapInfo info = NewCampaign(0);
		Move(1, 0, 1, 1);
		Program.Press("m_MenuButton");
		UnityHost.Run(0.1f);
		TestGame.Find<TranslationScript>(t => t.m_sTextID == "str_battle_popmenu_btn_quit").transform.parent.GetComponent<UIActionBtn>().HostPress();
		UnityHost.Run(0.5f);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(File.Exists(SaveLoad.GetCurrentFilePath()));

		UnityHost.Reset();
		SceneTable.Register();
		UnityHost.LoadScene("Title");
		UnityHost.Run(0.1f);
		TestGame.Title.m_playBtn.HostPress();
		TestGame.Title.m_profile1Btn.HostPress();
		Assert.True(TestGame.Title.m_continueBtn.gameObject.active);
		Assert.Equal(GameSingleton.Instance.GetMapInfo().sSaveDate, TestGame.Title.m_savedateLabel.Text);
		TestGame.Title.m_continueBtn.HostPress();
		UnityHost.Run(10.5f);
		TestGame.Find<FreePopupTempo>(p => true).ContinueBtn.HostPress();
		UnityHost.Run(4f);

		Assert.Equal("Map", Application.loadedLevelName);
		info = GameSingleton.Instance.GetMapInfo();
		int nArmy = -1;
		Assert.Equal(ARMY_SIDE.AS_North, info.GetArmyOnMapId(5, ref nArmy));
		Assert.True(info.ArmyArray[nArmy].bAlreadyPlay);
		Assert.Equal(ARMY_SIDE.AS_North, info.nSideTurn);
		Assert.Equal(6, info.MoneyArray[(int)ARMY_SIDE.AS_North]);
		Assert.True(Program.FindObject("Kentucky").active);
	}

	// The North buys the umbrella (3 of its 4 gold) and ends its turns: the first storm that strikes
	// it uses the umbrella up and it moves that month; the next one takes a month's moves.
	[Fact]
	public void AStormStopsASideUnlessItHoldsTheUmbrellaFromTheShop()
	{
		MapInfo info = NewCampaign(AUTOMATIC | WEATHER);
		Program.Press("m_ShopButton");
		Program.Press("SI_Umbrella");
		Program.Press("m_CloseBtn");
		Assert.Equal(1, info.MoneyArray[(int)ARMY_SIDE.AS_North]);
		Assert.Equal(1, GameSingleton.Instance.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella));

		// Months go by (10% storms) until the umbrella (the North's umbrella slot) is gone.
		int nDate;
		do { nDate = info.nDate; EndNorthTurn(); } while (info.BonusArray[(int)ShopItemList.SI_Umbrella] == 1 && info.nDate < 12);
		Assert.Equal(0, info.BonusArray[(int)ShopItemList.SI_Umbrella]);
		Assert.Equal(nDate + 1, info.nDate);
		// Unsheltered, the North is at its moves again only a month later than its turn.
		do { nDate = info.nDate; EndNorthTurn(); } while (info.nDate == nDate + 1 && info.nDate < 12);
		Assert.Equal(nDate + 2, info.nDate);
	}

	// The one-off reinforcement (15% a turn, Events/Events01) gives the army of its region half a
	// battle's 6 infantry, once: it does not come back in the next months.
	[Fact]
	public void AOneOffReinforcementAddsItsUnitsOnce()
	{
		MapInfo info = NewCampaign(AUTOMATIC | RENFORT);
		MapSpec map = TestGame.Find<MapSpec>(m => true);
		UIButton skip = Program.FindObject("m_SkipButton").GetComponent<UIButton>();
		// The North ends its turns as they come, until an event is under way or month 12 comes.
		System.Func<bool> eventOn = () => { if (skip.controlIsEnabled) skip.HostPress(); return map.GetActualEvent() != -1 || info.nDate >= 12; };
		RunUntil(eventOn);
		Assert.Equal((int)MapEventType.Evt_Renfort, map.GetActualEvent());
		int nArmy = -1;
		info.GetArmyOnMapId(map.GetEventMapId(), ref nArmy);
		ArmyInfo army = info.ArmyArray[nArmy];
		int nInf = army.nInf;
		RunUntil(() => map.GetActualEvent() == -1);
		Assert.Equal(nInf + 3, army.nInf);

		RunUntil(eventOn);
		Assert.Equal(12, info.nDate);
		Assert.Equal(-1, map.GetActualEvent());
	}

	// A cut-down of 2 artillery (strength 6) to 4 breaks one gun into infantry and keeps going.
	[Fact]
	public void ArmyStrengthCutBreaksAHeavyUnitAndGoesOn()
	{
		ArmyRegimentInfo cut = new ArmyInfo { nArt = 2 }.SetArmyStrength(4);
		Assert.Equal(1, cut.nArt);
		Assert.Equal(1, cut.nInf);
		cut = new ArmyInfo { nCav = 1 }.SetArmyStrength(1);
		Assert.Equal(0, cut.nCav);
		Assert.Equal(1, cut.nInf);
	}
}
