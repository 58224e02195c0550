using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FortAttackTests
{
	// The fort launched from the map: the North (human) attacks the South (computer), with the
	// easiest table (10 enemies over 4 places, one out at a time, 5 hearts). The help popup of the
	// start is closed as a player does.
	static void StartFort()
	{
		TestGame.Start();
		GameSingleton.Instance.GetMapInfo().NorthDifficulty = GameDifficulty.GD_Hard;
		GameSingleton.Instance.GetMapInfo().SouthDifficulty = GameDifficulty.GD_Easy;
		GameContext context = GameSingleton.Instance.gameContext;
		context.m_FromScene = SceneFrom.From_Map;
		context.m_FortInfo.AttackerSide = ARMY_SIDE.AS_North;
		context.m_FortInfo.Fr = (FortResult)(-1);
		UnityHost.LoadScene("FortAttack");
		UnityHost.Run(0.5f);
		GameSingleton.Instance.helpPopup.m_PopButton.HostPress();
		UnityHost.Run(0.1f);
	}

	static List<CAP_Enemy> Enemies()
	{
		return Resources.FindObjectsOfTypeAll(typeof(CAP_Enemy)).Cast<CAP_Enemy>().OrderBy(e => e.GetID()).ToList();
	}

	// An enemy the attacker can hit: a fifth into its watch or show, or shooting.
	static bool IsOut(CAP_Enemy enemy)
	{
		string sAnim = enemy.GetAnimationName();
		return enemy.IsVisible() && !enemy.IsDead() && (((sAnim == "Show" || sAnim == "Watch") && enemy.GetAnimationRatio() > 0.3f) || sAnim == "Attack");
	}

	static void Click(CAP_Enemy enemy)
	{
		UnityHost.Click(enemy.GetX(), enemy.GetY() + 10f);
	}

	// The front enemy of a place is shot as soon as it can be hit.
	static void ShootFront(int nPlace)
	{
		CAP_Enemy front = null;
		Assert.True(RunUntil(() => (front = Enemies().FirstOrDefault(e => e.GetNumHidingPlace() == nPlace && e.m_nRankInPlace == 0 && IsOut(e))) != null, 30f));
		Click(front);
		UnityHost.Frame();
		Assert.True(front.IsDead());
	}

	// Runs frames until the condition holds; false if it did not within the time.
	static bool RunUntil(System.Func<bool> condition, float fSeconds)
	{
		for (float fEnd = Time.time + fSeconds; !condition(); UnityHost.Frame())
		{
			if (Time.time > fEnd)
				return false;
		}
		return true;
	}

	// The attacker clicks every enemy out of cover, until none is left.
	static bool ShootEnemies(float fSeconds)
	{
		return RunUntil(() =>
		{
			CAP_Enemy target = Enemies().FirstOrDefault(IsOut);
			if (target != null)
			{
				Click(target);
			}
			return Enemies().All(e => e.IsDead()) || Hearts() == 0;
		}, fSeconds);
	}

	static int Hearts()
	{
		return Resources.FindObjectsOfTypeAll(typeof(PackedSprite)).Cast<PackedSprite>()
			.Count(s => s.name.StartsWith("Heart(Clone)") && s.GetCurAnim() != null && s.GetCurAnim().name == "Full");
	}

	// A round: the attacker shoots down every defender; the win is recorded for the North in the
	// map, the fort achievement counts, and the end popup goes back to the map.
	[Fact]
	public void AttackerShootsEveryDefenderAndTheWinGoesBackToTheMap()
	{
		StartFort();
		int nEnemies = Enemies().Count;
		Assert.Equal(10, nEnemies);

		Assert.True(ShootEnemies(300f));
		Assert.All(Enemies(), e => Assert.True(e.IsDead()));
		Assert.Equal(FortResult.FR_Att_Complete, GameSingleton.Instance.gameContext.m_FortInfo.Fr);
		Assert.Equal("0 / " + nEnemies, TestGame.Find<SpriteText>(t => t.name == "EnemyCountLabel").Text);

		UnityHost.Run(3.5f);
		GameSingleton.Instance.infoPopup.m_PopupButton.HostPress();
		UnityHost.Run(1f);

		Assert.Equal("Map", Application.loadedLevelName);
		GameSingleton gs = GameSingleton.Instance;
		Assert.Equal(SceneFrom.From_Fort, gs.gameContext.m_FromScene);
		Assert.Equal(1, gs.GetMapInfo().playerInfoArray[(int)ARMY_SIDE.AS_North].nFortWin);
		Assert.Equal(0, gs.GetMapInfo().playerInfoArray[(int)ARMY_SIDE.AS_South].nFortWin);
		Assert.Equal(1, gs.saveData.m_AchievementInfo.nCapturedFortCount);
	}

	// The queue: one enemy shows at each place used, those behind it wait hidden in rank order.
	// When the front one is shot it goes, the next one moves up and comes out after its spawn
	// time (2 s), not after the count of enemies at once (1 here). When a place empties, the next
	// in line of a longer queue moves there and those behind it move up.
	[Fact]
	public void ShotFrontEnemyLeavesItsPlaceToTheNextInLine()
	{
		StartFort();
		List<CAP_Enemy> enemies = Enemies();
		System.Action checkRanks = () =>
		{
			foreach (IGrouping<int, CAP_Enemy> place in enemies.Where(e => e.m_nRankInPlace >= 0).GroupBy(e => e.GetNumHidingPlace()))
			{
				Assert.Equal(Enumerable.Range(0, place.Count()), place.Select(e => e.m_nRankInPlace).OrderBy(r => r));
				Assert.All(place, e => Assert.Equal(e.m_nRankInPlace == 0, e.IsVisible()));
			}
		};
		checkRanks();

		int nPlace = enemies.GroupBy(e => e.GetNumHidingPlace()).First(p => p.Count() == 2).Key;
		CAP_Enemy second = enemies.First(e => e.GetNumHidingPlace() == nPlace && e.m_nRankInPlace == 1);
		ShootFront(nPlace);
		UnityHost.Run(0.6f);
		Assert.Equal(0, second.m_nRankInPlace);
		checkRanks();
		UnityHost.Run(1.2f);
		Assert.Equal(string.Empty, second.GetAnimationName());
		UnityHost.Run(1f);
		Assert.Equal("Idle", second.GetAnimationName());

		CAP_Enemy next = enemies.First(e => e.m_nRankInPlace == 1 && enemies.Count(b => b.GetNumHidingPlace() == e.GetNumHidingPlace() && b.m_nRankInPlace >= 0) == 3);
		ShootFront(nPlace);
		UnityHost.Run(0.6f);
		Assert.Equal(0, next.m_nRankInPlace);
		Assert.True(next.IsVisible());
		checkRanks();
	}

	// An enemy's shot takes a heart, unless the attacker hides (down key held); with no heart left
	// the round is lost, recorded as the attacker's defeat, and the win goes to the South.
	[Fact]
	public void EnemyShotsTakeHeartsUnlessHiddenAndTheLastOneLosesTheFort()
	{
		StartFort();
		int nHearts = Hearts();
		Assert.True(nHearts >= 3);

		Assert.True(RunUntil(() => Enemies().Any(e => e.GetAnimationName() == "Show"), 30f));
		UnityHost.SetAxis("Vertical", -1f);
		Assert.True(RunUntil(() => Enemies().Any(e => e.GetAnimationName() == "Attack" && e.GetAnimationRatio() > 0.3f), 5f));
		Assert.Equal(nHearts, Hearts());

		UnityHost.SetAxis("Vertical", 0f);
		Assert.True(RunUntil(() => Hearts() < nHearts, 30f));
		Assert.Equal(nHearts - 1, Hearts());

		Assert.True(RunUntil(() => Hearts() == 0, 120f));
		UnityHost.Run(3.5f);
		Assert.Equal(FortResult.FR_Att_Defeat, GameSingleton.Instance.gameContext.m_FortInfo.Fr);
		GameSingleton.Instance.infoPopup.m_PopupButton.HostPress();
		UnityHost.Run(1f);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(1, GameSingleton.Instance.GetMapInfo().playerInfoArray[(int)ARMY_SIDE.AS_South].nFortWin);
		Assert.Equal(0, GameSingleton.Instance.saveData.m_AchievementInfo.nCapturedFortCount);
	}

	// Debug mode (the inspector's flag, the host's "debug" argument) plays the custom params kept in
	// PlayerPrefs (3 enemies here); on the tuning screen, RESET then APPLY CUSTOM saves the original
	// values as the custom ones.
	[Fact]
	public void DebugModePlaysAndSavesTheCustomParams()
	{
		TestGame.Start();
		PlayerPrefs.SetInt("CAP_CUSTOM_A_0-EnemyCount", 3);
		TestGame.LoadDebug("FortAttack");
		UnityHost.Frame();
		Assert.Equal(3, Enemies().Count);

		foreach (string sButton in new[] { "DIFFICULTES ( Player Easy / Enemy Easy )", "PARAMETRES", "RESET", "APPLY CUSTOM" })
		{
			UnityHost.ClickGui(sButton);
			UnityHost.Frame();
		}
		Assert.Equal(10, PlayerPrefs.GetInt("CAP_CUSTOM_A_0-EnemyCount", 0));
		Assert.Equal(2f, PlayerPrefs.GetFloat("CAP_CUSTOM_A_0-EnemyTimeToSpawn", 0f));
	}
}
