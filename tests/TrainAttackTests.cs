using System;
using UnityEngine;
using Xunit;

public class TrainAttackTests
{
	const float HALF_WIDTH = 512f;

	// After TestGame.Start: a train attack as the map launches it: North attacks; each side's controller and South's
	// difficulty come from the map.
	static ATT_Engine Launch(ControllerMode north, ControllerMode south, GameDifficulty southDifficulty, bool bHelp)
	{
		GameSingleton gs = GameSingleton.Instance;
		MapInfo map = gs.GetMapInfo();
		map.NorthCtrl = north;
		map.SouthCtrl = south;
		map.SouthDifficulty = southDifficulty;
		if (!bHelp)
			map.nShowHelpMask = 0;
		gs.gameContext.m_FromScene = SceneFrom.From_Map;
		gs.gameContext.m_TrainInfo.AttackerSide = ARMY_SIDE.AS_North;
		gs.gameContext.m_TrainInfo.Tr = (TrainResult)(-1);
		UnityHost.LoadScene("TrainAttack");
		UnityHost.Frame();
		return ATT_Engine.Instance;
	}

	static ATT_Player Rider { get { return TestGame.Find<ATT_Player>(p => true); } }
	static ATT_Wagon Locomotive { get { return TestGame.Find<ATT_Wagon>(w => w.GetNumWagon() == 0); } }
	static TrainResult Result { get { return GameSingleton.Instance.gameContext.m_TrainInfo.Tr; } }
	static bool EndPopupShown { get { return GameSingleton.Instance.infoPopup.gameObject.active; } }
	static string CounterText { get { return TestGame.Find<SpriteText>(t => t.name == "EnemyCountLabel" && t.Text != "").Text; } }

	static int FullHearts()
	{
		int n = 0;
		foreach (PackedSprite heart in UnityEngine.Object.FindObjectsOfType(typeof(PackedSprite)))
			if (heart.name == "Heart(Clone)" && heart.GetCurAnim().name == "Full")
				n++;
		return n;
	}

	static void PressMenu(string sTextId)
	{
		TestGame.Find<TranslationScript>(t => t.m_sTextID == sTextId && t.gameObject.active).GetComponent<UIButton>().HostPress();
		UnityHost.Frame();
	}

	// AI rider against AI defender, from the map through the help popup to the end popup and back:
	// the winner's side gets a train win and the achievement counts a defender's win (no human).
	[Fact]
	public void ComputerRoundIsRecordedAndGoesBackToTheMap()
	{
		TestGame.Start();
		Launch(ControllerMode.Ctrl_IA, ControllerMode.Ctrl_IA, GameDifficulty.GD_Normal, true);
		UnityHost.Run(0.1f);
		Assert.True(Program.Press("HelpPopupOk"));
		for (int i = 0; i < 4000 && !EndPopupShown; i++)
			UnityHost.Frame();

		Assert.True(EndPopupShown);
		bool bAttackerWon = Result == TrainResult.TR_Att_Complete;
		Assert.True(bAttackerWon || Result == TrainResult.TR_Att_Defeat);
		Assert.Equal(bAttackerWon ? "The raiders stopped the train." : "The train got through!", GameSingleton.Instance.infoPopup.m_InfoText.Text);
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		Assert.Equal(bAttackerWon ? 1 : 0, map.playerInfoArray[(int)ARMY_SIDE.AS_North].nTrainWin);
		Assert.Equal(bAttackerWon ? 0 : 1, map.playerInfoArray[(int)ARMY_SIDE.AS_South].nTrainWin);
		Assert.Equal(bAttackerWon ? 0 : 1, GameSingleton.Instance.saveData.m_AchievementInfo.nTrainAttackCount);

		UnityHost.Run(0.1f);
		Assert.True(Program.Press("InfoPopupOk"));
		UnityHost.Run(0.5f);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(SceneFrom.From_Train, GameSingleton.Instance.gameContext.m_FromScene);
	}

	// A human rider with two life bonuses from the shop (4 hearts at normal + 2). A rock met on the
	// ground costs a heart and halves his speed, so the train pulls away; the jump button clears a
	// rock (and he lands on his path though he shoots in the air), holding the Vertical axis down
	// ducks a tree, and a crack not jumped ends the chase.
	[Fact]
	public void ObstaclesCostHeartsUnlessJumpedOrDuckedAndACrackEndsTheChase()
	{
		TestGame.Start();
		GameSingleton.Instance.GetMapInfo().BonusArray[(int)ShopItemList.SI_LiveUp] = 2;
		ATT_Engine att = Launch(ControllerMode.Ctrl_P1, ControllerMode.Ctrl_P1, GameDifficulty.GD_Normal, false);
		ATT_Player rider = Rider;
		Assert.Equal(6, rider.GetHeartLifeCount());
		Assert.Equal(6, FullHearts());

		att.LaunchObstacle(0, (int)ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0, rider.GetCollisionX() + 200f);
		UnityHost.Run(0.4f);
		Assert.Equal(5, rider.GetHeartLifeCount());
		Assert.Equal(5, FullHearts());
		Assert.Equal("HitRock", rider.GetAnimationName());
		float fLocoX = Locomotive.GetX();
		UnityHost.Run(0.2f);
		Assert.True(Locomotive.GetX() > fLocoX);
		UnityHost.Run(0.5f);
		fLocoX = Locomotive.GetX();
		UnityHost.Run(0.2f);
		Assert.True(Locomotive.GetX() < fLocoX);

		att.LaunchObstacle(0, (int)ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_2, rider.GetCollisionX() + 200f);
		UnityHost.Run(0.1f);
		Assert.True(Program.Press("JumpBtn"));
		UnityHost.Run(0.6f);
		Assert.Equal(5, rider.GetHeartLifeCount());

		float fGroundY = rider.GetY();
		Assert.True(Program.Press("JumpBtn"));
		UnityHost.Run(0.3f);
		Assert.True(rider.GetY() > fGroundY);
		UnityHost.Click(300f, 600f);
		UnityHost.Run(1f);
		Assert.Equal(fGroundY, rider.GetY());

		att.LaunchObstacle(0, (int)ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_1, rider.GetCollisionX() + 200f);
		UnityHost.SetAxis("Vertical", -1f);
		UnityHost.Run(0.5f);
		Assert.Equal("BendDown", rider.GetAnimationName());
		UnityHost.SetAxis("Vertical", 0f);
		UnityHost.Run(0.1f);
		Assert.Equal("GetUp", rider.GetAnimationName());
		Assert.Equal(5, rider.GetHeartLifeCount());

		att.LaunchObstacle(0, (int)ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0, rider.GetCollisionX() + 200f);
		UnityHost.Run(0.5f);
		Assert.Equal("HitFall", rider.GetAnimationName());
		Assert.Equal(0, FullHearts());
		Assert.Equal(TrainResult.TR_Att_Defeat, Result);
		UnityHost.Run(3.1f);
		Assert.True(EndPopupShown);
		Assert.Equal("The train got away.", GameSingleton.Instance.infoPopup.m_InfoText.Text);
	}

	// Hotseat: the defender's click on an arrow over a window shows an enemy there; the rider's
	// click on it kills it (the counter drops) and spends a bullet. Three shoot-speed bonuses bring
	// the shot delay from 0.6 s to 0.3 s; an empty magazine reloads by itself, then he rides on.
	[Fact]
	public void ShotsKillEnemiesAndAnEmptyMagazineReloads()
	{
		TestGame.Start();
		GameSingleton.Instance.GetMapInfo().BonusArray[(int)ShopItemList.SI_ShootSpeed] = 3;
		ATT_Engine att = Launch(ControllerMode.Ctrl_P1, ControllerMode.Ctrl_P1, GameDifficulty.GD_Normal, false);
		Assert.Equal("10 / 10", CounterText);

		GameObject arrow = TestGame.Find<GameObject>(go => go.name == "Arrow(Clone)" && go.active);
		UnityHost.Click(arrow.transform.localPosition.x + HALF_WIDTH, arrow.transform.localPosition.y + 384f);
		UnityHost.Run(0.35f);
		ATT_Enemy enemy = TestGame.Find<ATT_Enemy>(e => e.IsVisible());
		Assert.NotNull(enemy);
		Assert.Equal(9, att.GetBulletCount());

		UnityHost.Click(enemy.GetX(), enemy.GetY());
		UnityHost.Run(0.2f);
		Assert.True(enemy.IsDead());
		Assert.Equal(8, att.GetBulletCount());
		UnityHost.Run(0.5f);
		Assert.False(enemy.IsVisible());
		Assert.Equal("9 / 10", CounterText);

		// A click within the shot delay is refused.
		UnityHost.Click(200f, 500f);
		UnityHost.Run(0.1f);
		UnityHost.Click(200f, 500f);
		UnityHost.Run(0.25f);
		Assert.Equal(7, att.GetBulletCount());
		while (att.GetBulletCount() > 0)
		{
			int nBullets = att.GetBulletCount();
			UnityHost.Click(200f, 500f);
			UnityHost.Run(0.35f);
			Assert.Equal(nBullets - 1, att.GetBulletCount());
		}
		UnityHost.Run(0.2f);
		Assert.Equal("Reload", Rider.GetAnimationName());
		UnityHost.Run(2.3f);
		Assert.Equal(10, att.GetBulletCount());
		Assert.Equal("Run", Rider.GetAnimationName());
	}

	// The computer rider at its best (against a hard human defender, who does nothing) clears every
	// obstacle. Escape pauses the chase under the menu, Continue resumes it, and the attacker wins on
	// the frame the locomotive passes the screen centre, where the rider is.
	[Fact]
	public void TheAttackerWinsWhenTheLocomotivePassesTheScreenCentre()
	{
		TestGame.Start();
		Launch(ControllerMode.Ctrl_IA, ControllerMode.Ctrl_P1, GameDifficulty.GD_Hard, false);
		ATT_Player rider = Rider;
		int nHearts = rider.GetHeartLifeCount();
		UnityHost.Run(10f);

		UnityHost.PressKey(KeyCode.Escape);
		UnityHost.Frame();
		float fLocoX = Locomotive.GetX();
		UnityHost.Run(1f);
		Assert.Equal(fLocoX, Locomotive.GetX());
		PressMenu("str_battle_popmenu_btn_continue");
		UnityHost.Run(0.5f);
		Assert.True(Locomotive.GetX() < fLocoX);

		// The engine tests where the locomotive stood when the frame began.
		float fBeforeX = Locomotive.GetX(), fStartX = fBeforeX;
		for (int i = 0; i < 4000 && Result != TrainResult.TR_Att_Complete; i++)
		{
			fBeforeX = fStartX;
			fStartX = Locomotive.GetX();
			UnityHost.Frame();
		}
		Assert.Equal(TrainResult.TR_Att_Complete, Result);
		Assert.True(fBeforeX >= HALF_WIDTH && fStartX < HALF_WIDTH);
		Assert.Equal(nHearts, rider.GetHeartLifeCount());
		UnityHost.Frame();
		Assert.Equal("Win", rider.GetAnimationName());
	}

	// Debug mode (the inspector's flag, the host's "debug" argument) plays the custom params kept in
	// PlayerPrefs: 3 wagons here, the locomotive and two. Its pause screen's QUIT leaves for the map;
	// on the tuning screen, RESET then APPLY CUSTOM saves the original values as the custom ones.
	[Fact]
	public void DebugModePlaysAndSavesTheCustomParams()
	{
		TestGame.Start();
		PlayerPrefs.SetInt("ATT_CUSTOM_A_0-WagonCount", 3);
		TestGame.LoadDebug("TrainAttack");
		UnityHost.Frame();
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(ATT_Wagon)).Length);
		UnityHost.ClickGui("COMMENCER");
		UnityHost.Frame();
		UnityHost.PressKey(KeyCode.Escape);
		UnityHost.Frame();
		Assert.Contains("Button: QUIT", UnityHost.GuiDrawn);
		UnityHost.ClickGui("QUIT");
		UnityHost.Run(0.5f);
		Assert.Equal("Map", Application.loadedLevelName);

		TestGame.LoadDebug("TrainAttack");
		UnityHost.Frame();
		foreach (string sButton in new[] { "DIFFICULTES ( Player Easy / Enemy Easy )", "PARAMETRES", "RESET", "APPLY CUSTOM" })
		{
			UnityHost.ClickGui(sButton);
			UnityHost.Frame();
		}
		Assert.Equal(4, PlayerPrefs.GetInt("ATT_CUSTOM_A_0-WagonCount", 0));
	}

	// On the tuning screen, as typed to the host: Wagon Count 3 (slider 13) and Enemy By Wagon Max 2
	// (slider 8), applied; the round has the locomotive and two wagons, each offering two places.
	[Fact]
	public void TunedEnemyByWagonMaxCapsEachWagonsPlaces()
	{
		TestGame.Start();
		TestGame.LoadDebug("TrainAttack");
		foreach (string sLine in new[] { "run 0.1", "gui DIFFICULTES ( Player Easy / Enemy Easy )", "run 0.1", "gui PARAMETRES",
			"run 0.1", "slide 13 3", "run 0.1", "slide 8 2", "run 0.1", "gui APPLY CUSTOM", "run 0.1" })
			Program.Execute(sLine);
		ATT_Engine att = ATT_Engine.Instance;
		Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(ATT_Wagon)).Length);
		for (int i = 0; i < att.GetWagonCount(); i++)
		{
			Assert.NotNull(att.GetWagon(i).GetWindow(1));
			Assert.Null(att.GetWagon(i).GetWindow(2));
		}
	}
}
