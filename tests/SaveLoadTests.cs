using UnityEngine;
using Xunit;

public class SaveLoadTests
{
	// A profile saved in one run is loaded by the next, and the title shows its date.
	[Fact]
	public void SavedProfileIsLoadedAtTheNextStart()
	{
		TestGame.Start();
		GameSingleton gs = GameSingleton.Instance;
		gs.saveData.m_OptionsInfo.nSelectedProfile = 2;
		MapInfo info = gs.GetMapInfo();
		info.nDate = 5;
		info.SetMultiMode(MultiMode.Local);
		info.ArmyArray = new[] { new ArmyInfo { nInf = 3, nCav = 1, nMapId = 7, nSide = ARMY_SIDE.AS_South } };
		info.TreasureInfoArray = new[] { new TreasureInfo(2, 12) };
		info.AddPlayerInfo(1, PlayerInfo.InfoType.FortWin, 2);
		gs.SaveGame();

		UnityHost.Reset();
		gs = GameSingleton.Instance;
		info = gs.GetMapInfo();
		Assert.Equal(2, gs.saveData.m_OptionsInfo.nSelectedProfile);
		Assert.Equal(5, info.nDate);
		Assert.Equal(MultiMode.Local, info.GetMultiMode());
		int nArmyId = -1;
		Assert.Equal(ARMY_SIDE.AS_South, info.GetArmyOnMapId(7, ref nArmyId));
		Assert.Equal(1, info.ArmyArray[0].nCav);
		Assert.Equal(12, info.TreasureInfoArray[0].nMapId);
		Assert.Equal(2, info.playerInfoArray[1].nFortWin);
		Assert.True(gs.IsSavedGame());

		UnityHost.LoadScene("Title");
		UnityHost.Run(0.1f);
		Assert.Equal(info.sSaveDate, TestGame.Title.m_savedateLabel.Text);
	}

	// A file from before the 6 slots, player infos, battle speed and unit moves is repaired.
	[Fact]
	public void OldSaveFileIsRepairedOnLoad()
	{
		TestGame.Start();
		SaveData old = new SaveData();
		old.m_MapInfoArray = new MapInfo[3];
		for (int i = 0; i < 3; i++)
		{
			old.m_MapInfoArray[i] = new MapInfo { playerInfoArray = null, fBattleSpeed = 0f, UnitMoveArray = null };
		}
		old.m_MapInfoArray[1].nDate = 9;
		SaveLoad.Save(old, SaveLoad.GetCurrentFilePath());

		SaveData save = SaveLoad.Load();
		Assert.Equal(6, save.m_MapInfoArray.Length);
		Assert.Equal(9, save.m_MapInfoArray[1].nDate);
		foreach (MapInfo info in save.m_MapInfoArray)
		{
			Assert.Equal(2, info.playerInfoArray.Length);
			Assert.Equal(0, info.playerInfoArray[0].nDeathArmy);
			Assert.Equal(0.6f, info.fBattleSpeed);
			Assert.Equal(2, info.UnitMoveArray.Length);
		}
	}
}
