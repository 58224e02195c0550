/*
 * Saves a three-slot file with player infos, battle speed and unit moves unset, then loads it and
 * checks every slot of the six comes back with those fields filled.
 */
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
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
		// A date of 9 in slot 1 is the one marked value: finding it after the load shows the old
		// slots are kept, not replaced by new ones.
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
