using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// A battle launched from the map's attack: North (army 0) attacks South (army 1) on field nMapId.
	static MapInfo StartMapBattle(ControllerMode NorthCtrl, int nMapId, ArmyInfo North, ArmyInfo South)
	{
		TestGame.Start();
		GameSingleton Gs = GameSingleton.Instance;
		MapInfo Map = Gs.GetMapInfo();
		Map.nShowHelpMask = 0;
		Map.NorthCtrl = NorthCtrl;
		Map.SouthCtrl = ControllerMode.Ctrl_IA;
		Map.ArmyArray = new[] { North, South };
		GameContext Ctx = Gs.gameContext;
		Ctx.m_BattleInfo.AttackerSide = ARMY_SIDE.AS_North;
		Ctx.m_BattleInfo.nArmyIdAtt = 0;
		Ctx.m_BattleInfo.nArmyIdDef = 1;
		Ctx.m_FromScene = SceneFrom.From_Map;
		Ctx.BattleMapId = nMapId;
		UnityHost.LoadScene("Battle");
		return Map;
	}

	static ArmyInfo Army(ARMY_SIDE Side, int nInf, int nCav, int nArt)
	{
		return new ArmyInfo { nSide = Side, nInf = nInf, nCav = nCav, nArt = nArt };
	}

	// Runs until the end popup shows (false if it never does within fMaxSeconds).
	static bool RunToEndPopup(float fMaxSeconds)
	{
		for (float t = 0; t < fMaxSeconds; t += 1f)
		{
			UnityHost.Run(1f);
			if (GameSingleton.Instance.infoPopup.gameObject.active)
				return true;
		}
		return false;
	}

	static GameObject[] Units(string sPrefab)
	{
		return UnityHost.AllGameObjects().Where(go => go.name == sPrefab + "(Clone)" && go.active).ToArray();
	}

	[Fact]
	public void TwoAIArmiesFightToTheEndAndTheSurvivorsGoBackToTheMap()
	{
		MapInfo Map = StartMapBattle(ControllerMode.Ctrl_IA, 0, Army(ARMY_SIDE.AS_North, 4, 2, 1), Army(ARMY_SIDE.AS_South, 6, 3, 2));
		UnityHost.Run(3f);
		Assert.NotEmpty(Units("NorthInfPrefab"));
		Assert.NotEmpty(Units("SouthCavPrefab"));

		Assert.True(RunToEndPopup(600f));
		GameContext Ctx = GameSingleton.Instance.gameContext;
		int nNorth = Map.ArmyArray[0].nInf + Map.ArmyArray[0].nCav + Map.ArmyArray[0].nArt;
		int nSouth = Map.ArmyArray[1].nInf + Map.ArmyArray[1].nCav + Map.ArmyArray[1].nArt;
		Assert.True(nNorth < 7 || nSouth < 11);
		switch (Ctx.m_BattleInfo.Br)
		{
			case BattleResult.BR_Def_Defeat: Assert.Equal(0, nSouth); break;
			case BattleResult.BR_Att_Defeat: Assert.Equal(0, nNorth); break;
			default: Assert.True(nNorth > 0 && nSouth > 0); break;
		}
		Assert.Contains(UnityHost.AllGameObjects(), go => go.name == "BattleCrater(Clone)");
		// With the attacker played by the AI, the player's side is the defender: its win counts toward
		// the battles-won achievement.
		bool bDefenderWon = Ctx.m_BattleInfo.Br == BattleResult.BR_Att_Defeat || Ctx.m_BattleInfo.Br == BattleResult.BR_Att_Retreat;
		Assert.Equal(bDefenderWon ? 1 : 0, GameSingleton.Instance.saveData.m_AchievementInfo.nBattleWon);

		GameSingleton.Instance.infoPopup.m_PopupButton.HostPress();
		UnityHost.Run(1f);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(SceneFrom.From_Battle, Ctx.m_FromScene);
	}

	static Vector2 FieldPos(GameObject Unit)
	{
		return Unit.transform.localPosition + Unit.transform.parent.localPosition;
	}

	// A tap on the first unit of that prefab selects its regiment, a tap at fX, fY (screen) orders it there.
	static void Order(string sPrefab, float fX, float fY)
	{
		Vector2 vUnit = FieldPos(Units(sPrefab)[0]);
		UnityHost.Click(vUnit.x + 512f, vUnit.y + 384f);
		UnityHost.Run(0.1f);
		UnityHost.Click(fX, fY);
	}

	static void Shoot(ARMY_SIDE Side, bool bCannon, Vector2 vFrom, Vector2 vTo)
	{
		ShotInfo Infos = new ShotInfo { armySide = Side, bIsCannonBall = bCannon, fDamage = bCannon ? 2f : 1f, vStart = vFrom, vEnd = vTo, fDuration = 0.1f };
		ShotContainer.Instance.AddShot(BattleSingleton.Instance.CreateShot(Infos));
		UnityHost.Run(0.3f);
	}

	static int LostLife(GameObject Unit)
	{
		return Unit.GetComponentsInChildren<PackedSprite>().Count(ps => ps.name == "LifeSquare(Clone)" && ps.CurAnimIndex == 1);
	}

	// A bullet hits the first enemy on its way, not its own side; a cannon ball hits where it lands and
	// leaves a crater; a unit that loses its four life squares dies and stays on the field.
	[Fact]
	public void ShotsHitUnitsAndKillThem()
	{
		StartMapBattle(ControllerMode.Ctrl_IA, 0, Army(ARMY_SIDE.AS_North, 1, 0, 0), Army(ARMY_SIDE.AS_South, 1, 0, 0));
		UnityHost.Run(0.5f);
		GameObject South = Units("SouthInfPrefab")[0];
		Vector2 vPos = FieldPos(South);
		Shoot(ARMY_SIDE.AS_South, false, vPos - new Vector2(40f, 0f), vPos + new Vector2(40f, 0f));
		Assert.Equal(0, LostLife(South));
		Shoot(ARMY_SIDE.AS_North, false, vPos - new Vector2(40f, 0f), vPos + new Vector2(40f, 0f));
		Assert.Equal(1, LostLife(South));
		Assert.Empty(ShotContainer.Instance.m_BattleShotArray);

		vPos = FieldPos(South);
		Shoot(ARMY_SIDE.AS_Neutral, true, vPos + new Vector2(0f, 200f), vPos);
		Assert.Equal(3, LostLife(South));
		Assert.Contains(UnityHost.AllGameObjects(), go => go.name == "BattleCrater(Clone)");
		vPos = FieldPos(South);
		Shoot(ARMY_SIDE.AS_Neutral, true, vPos + new Vector2(0f, 200f), vPos);
		Assert.Equal("Main Camera", South.transform.parent.name);
		Assert.Equal((int)UNIT_ANIM.Anim_Death, South.GetComponent<PackedSprite>().CurAnimIndex);
		Assert.True(RunToEndPopup(5f));
		Assert.Equal(BattleResult.BR_Def_Defeat, GameSingleton.Instance.gameContext.m_BattleInfo.Br);
	}

	// The player picks a regiment and a place on the touch pad; the retreat button, or the menu's Quit,
	// retreats the player's army: a retreat, with its survivors written back.
	[Fact]
	public void APlayerOrdersItsRegimentsAndRetreats()
	{
		MapInfo Map = StartMapBattle(ControllerMode.Ctrl_P1, 0, Army(ARMY_SIDE.AS_North, 6, 3, 0), Army(ARMY_SIDE.AS_South, 3, 0, 0));
		UnityHost.Run(0.5f);
		Order("NorthInfPrefab", 512f - 100f, 384f - 200f);
		UnityHost.Run(0.1f);
		GameObject Marker = UnityHost.AllGameObjects().First(go => go.name == "UType_Infantry_N");
		Assert.True(Marker.active);
		Assert.Equal(new Vector2(-100f, -200f), (Vector2)Marker.transform.localPosition);

		TestGame.Find<UIActionBtn>(b => b.name == "Tact_RetreatButton").HostPress();
		Assert.True(RunToEndPopup(60f));
		Assert.Equal(BattleResult.BR_Att_Retreat, GameSingleton.Instance.gameContext.m_BattleInfo.Br);
		Assert.Equal(9, Map.ArmyArray[0].nInf + Map.ArmyArray[0].nCav);
		Assert.All(Units("NorthInfPrefab"), go => Assert.True(FieldPos(go).x < -500f));

		Map = StartMapBattle(ControllerMode.Ctrl_P1, 0, Army(ARMY_SIDE.AS_North, 6, 3, 0), Army(ARMY_SIDE.AS_South, 3, 0, 0));
		UnityHost.Run(1f);
		TestGame.Find<UIActionBtn>(b => b.name == "PauseButton").HostPress();
		UnityHost.Run(0.1f);
		TestGame.Find<TranslationScript>(t => t.m_sTextID == "str_battle_popmenu_btn_quit").GetComponent<UIActionBtn>().HostPress();
		Assert.True(RunToEndPopup(5f));
		Assert.Equal(BattleResult.BR_Att_Retreat, GameSingleton.Instance.gameContext.m_BattleInfo.Br);
		Assert.Equal(6, Map.ArmyArray[0].nInf);
	}

	// Regiments cross the river on its bridges; two cannon balls break the wooden bridge (the stone
	// one holds), and the units standing over the water fall in.
	[Fact]
	public void ABrokenBridgeDropsItsUnitsInTheRiver()
	{
		MapInfo Map = StartMapBattle(ControllerMode.Ctrl_P1, 1, Army(ARMY_SIDE.AS_North, 3, 0, 0), Army(ARMY_SIDE.AS_South, 0, 0, 1));
		UnityHost.Run(0.5f);
		Bridge Wood = TestGame.Find<Bridge>(b => b.m_bIsBreakable);
		Shoot(ARMY_SIDE.AS_Neutral, true, new Vector2(0f, 300f), new Vector2(0f, 120f));
		Assert.Equal(BattlefieldEnums.BRIDGE_State.BRI_DAMAGED, Wood.GetState());

		Order("NorthInfPrefab", 512f, 384f + 120f);
		UnityHost.Run(30f);
		GameObject[] OverWater = Units("NorthInfPrefab").Where(go => Mathf.Abs(FieldPos(go).x) < 20f).ToArray();
		Assert.NotEmpty(OverWater);
		Assert.All(Units("NorthInfPrefab"), go => Assert.True(Mathf.Abs(FieldPos(go).y - 120f) < 30f));

		Shoot(ARMY_SIDE.AS_Neutral, true, new Vector2(-50f, 300f), new Vector2(-50f, 120f));
		Assert.Equal(BattlefieldEnums.BRIDGE_State.BRI_BROKEN, Wood.GetState());
		Assert.All(OverWater, go => Assert.True(go == null));
		Assert.Equal(BattlefieldEnums.BRIDGE_State.BRI_NORMAL, TestGame.Find<Bridge>(b => !b.m_bIsBreakable).GetState());
	}

	// The player's cavalry rides to the top right corner, past where the AI's infantry may stand to
	// fire at it, and stays there: the AI finds no enemy within reach and retreats.
	[Fact]
	public void AnAIWithNoEnemyInReachRetreats()
	{
		MapInfo Map = StartMapBattle(ControllerMode.Ctrl_P1, 0, Army(ARMY_SIDE.AS_North, 0, 1, 0), Army(ARMY_SIDE.AS_South, 2, 0, 0));
		UnityHost.Run(0.5f);
		Order("NorthCavPrefab", 1020f, 684f);
		Assert.True(RunToEndPopup(120f));
		Assert.Equal(BattleResult.BR_Def_Retreat, GameSingleton.Instance.gameContext.m_BattleInfo.Br);
		Assert.Equal(1, Map.ArmyArray[0].nCav);
		Assert.Equal(1020f - 512f, FieldPos(Units("NorthCavPrefab")[0]).x, 1);
	}
}
