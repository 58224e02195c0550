/*
 * Keeps running totals of game results and actions, and turns each total into achievement awards
 * by comparing it with thresholds in the game config. AddAchievement updates one counter chosen by
 * the enum. It then passes that counter and a fixed list of indices into GameConfig.AchInfoArray
 * to TestAchievement. TestAchievement calls GameSingleton.SetAchWin with the label of every listed
 * entry whose Value the counter has reached. The static TestAchievement overload that takes an
 * enum runs the same index lists against a value the caller supplies, without touching any
 * counter. The serialization constructor and GetObjectData read and write the counters under
 * matching string keys.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;


/// <summary>
/// Being a struct, an AchievementInfo is copied on assignment, so AddAchievement changes only the
/// instance it is called on; callers must call it on the stored value, not on a local copy.
/// </summary>
[Serializable]
public struct AchievementInfo {
	
	[XmlAttribute]	public int nGameWon;
    [XmlAttribute]	public int nHardGameWon;
    [XmlAttribute]	public int nSoutGameWon;
    [XmlAttribute]	public int nNorthGameWon;
    [XmlAttribute]	public int nDifficultyWon;
    [XmlAttribute]	public int nHardGameWonRow;
	[XmlAttribute]  public int nBattleWon;
	
	[XmlAttribute]  public int nCapturedStateCount;
    [XmlAttribute]  public int nCapturedFortCount;
	
    [XmlAttribute]  public int nTrainAttackCount;
	
	[XmlAttribute]  public int nHotSeatPlayed;
    [XmlAttribute]  public int nLocalPlayed;
    [XmlAttribute]  public int nLocalWon;
	
	
	/// <summary>
	/// Reads each counter under the same key GetObjectData writes. The keys differ from the field
	/// names in places: nSoutGameWon is stored as SouthGameWon and nDifficultyWon as
	/// DifficultyMaskWon. Renaming a key on only one side stops that value from loading.
	/// </summary>
	public AchievementInfo (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
		nGameWon = (int) info.GetValue("GameWon", typeof(int));
        nHardGameWon = (int) info.GetValue("HardGameWon", typeof(int));
        nSoutGameWon = (int) info.GetValue("SouthGameWon", typeof(int));
        nNorthGameWon = (int) info.GetValue("NorthGameWon", typeof(int));
        nDifficultyWon = (int) info.GetValue("DifficultyMaskWon", typeof(int));
        nHardGameWonRow = (int) info.GetValue("HardGameWonRow", typeof(int));
		nBattleWon = (int) info.GetValue("BattleWon", typeof(int));
		
		nCapturedStateCount = (int) info.GetValue("StateCaptured", typeof(int));
		nCapturedFortCount = (int) info.GetValue("FortCaptured", typeof(int));
		
		nTrainAttackCount = (int) info.GetValue("TrainAttack", typeof(int));
		
		nHotSeatPlayed = (int) info.GetValue("HotSeat", typeof(int));
		nLocalPlayed = (int) info.GetValue("LocalPlayed", typeof(int));
		nLocalWon = (int) info.GetValue("LocalWon", typeof(int));
	}

	public void GetObjectData (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
	{
		info.AddValue ("GameWon", nGameWon);
        info.AddValue ("HardGameWon", nHardGameWon);
        info.AddValue ("SouthGameWon", nSoutGameWon);
        info.AddValue ("NorthGameWon", nNorthGameWon);
        info.AddValue ("DifficultyMaskWon", nDifficultyWon);
        info.AddValue ("HardGameWonRow", nHardGameWonRow);
		info.AddValue ("BattleWon", nBattleWon);
		
        info.AddValue ("StateCaptured", nCapturedStateCount);
        info.AddValue ("FortCaptured", nCapturedFortCount);
		
        info.AddValue ("TrainAttack", nTrainAttackCount);
		
		info.AddValue ("HotSeat", nHotSeatPlayed);
		info.AddValue ("LocalPlayed", nLocalPlayed);
		info.AddValue ("LocalWon", nLocalWon);
	}
	
	/// <summary>
	/// Adds nAdd to the counter chosen by GC_Ach and at once tests it against its achievement
	/// entries. The index lists here must stay in step with those in the enum overload of
	/// TestAchievement. Enum values without a case change nothing.
	/// </summary>
	public void AddAchievement (GameCenterAchievement GC_Ach, int nAdd)
	{
		GameSingleton GS_GameSingleton = GameSingleton.Instance;
		GameConfig GC_GameConfig = GS_GameSingleton.gameConfig;

		switch (GC_Ach)
		{
			case GameCenterAchievement.GC_GameWon	:				
				this.nGameWon += nAdd;
				TestAchievement (this.nGameWon, new int [] {0, 1, 2});
				break;
			case GameCenterAchievement.GC_HardGameWon :
				this.nHardGameWon += nAdd;
				TestAchievement (this.nHardGameWon, new int [] {3});
				break;
			case GameCenterAchievement.GC_SoutGameWon :
				this.nSoutGameWon += nAdd;
				TestAchievement (this.nSoutGameWon, new int [] {5});
				break;
			case GameCenterAchievement.GC_NorthGameWon :
				this.nNorthGameWon += nAdd;
				TestAchievement (this.nNorthGameWon, new int [] {4});
				break;
			case GameCenterAchievement.GC_DifficultyWon :
				// Difficulty wins are kept as a bit mask: nAdd picks the bit, masked to 0–31 so
				// the shift stays in range. Winning levels 0, 1 and 2 gives 1|2|4 = 7. The award
				// is tested for exact equality with that entry's Value rather than for reaching
				// it.
				this.nDifficultyWon |= (1 << (nAdd & 31));
				TestAchievement (this.nDifficultyWon, new int [] {6}, true);
				break;
			case GameCenterAchievement.GC_HardGameWonRow :
                // A value of -1 resets the streak to 0; any other value is added, so adding 1
                // three times gives 3 and a following -1 brings it back to 0.
                this.nHardGameWonRow = nAdd == -1 ? 0 : this.nHardGameWonRow + nAdd;
                TestAchievement (this.nHardGameWonRow, new int [] {7});
                break;
			case GameCenterAchievement.GC_BattleWon :
				this.nBattleWon += nAdd;
				TestAchievement (this.nBattleWon, new int [] {11, 12, 13});
				break;
			case GameCenterAchievement.GC_CapturedStateCount :
				this.nCapturedStateCount += nAdd;
				TestAchievement (this.nCapturedStateCount, new int [] {8, 9, 10});
				break;
			case GameCenterAchievement.GC_CapturedFortCount :
				this.nCapturedFortCount += nAdd;
				TestAchievement (this.nCapturedFortCount, new int [] {14, 15, 16});
				break;
			case GameCenterAchievement.GC_TrainAttackCount :
				this.nTrainAttackCount += nAdd;
				TestAchievement (this.nTrainAttackCount, new int [] {17, 18, 19});
				break;
			case GameCenterAchievement.GC_HotseatPlayed :
				this.nHotSeatPlayed += nAdd;
				TestAchievement (this.nHotSeatPlayed, new int [] {20, 21, 22});
				break;
			case GameCenterAchievement.GC_LocalPlayed :
				this.nLocalPlayed += nAdd;
				TestAchievement (this.nLocalPlayed, new int [] {23});
				break;
			case GameCenterAchievement.GC_LocalWon :
				this.nLocalWon += nAdd;
				TestAchievement (this.nLocalWon, new int [] {24, 25});
				break;
			// These three achievements have no counter: reaching this case awards the entry at the
			// fixed index directly.
			case GameCenterAchievement.GC_SpeedWin :
				GS_GameSingleton.SetAchWin (GC_GameConfig.AchInfoArray [26].Label);
				break;
			case GameCenterAchievement.GC_RailMaster :
				GS_GameSingleton.SetAchWin (GC_GameConfig.AchInfoArray [27].Label);
				break;
			case GameCenterAchievement.GC_BigArmy :
				GS_GameSingleton.SetAchWin (GC_GameConfig.AchInfoArray [28].Label);
				break;
		}
	}

	public static void TestAchievement (int nValue, int [] AchArray)
	{
		TestAchievement (nValue, AchArray, false);
	}

    /// <summary>
    /// Awards each listed AchInfoArray entry the value qualifies for. By default an entry qualifies
    /// when nValue is at least its Value; with bJustEgal set, only when nValue equals it. Every
    /// qualifying entry is passed to SetAchWin on every call, not only when it is first crossed. If
    /// entries 0, 1 and 2 had Values 1, 10 and 50, a value of 12 would send the first two.
    /// </summary>
    public static void TestAchievement (int nValue, int [] AchArray, bool bJustEgal)
    {
		GameSingleton GS_GameSingleton = GameSingleton.Instance;
		GameConfig GC_GameConfig = GS_GameSingleton.gameConfig;

        for (int ind = 0;ind < AchArray.Length ; ++ind)
		{
            if (((nValue >= GC_GameConfig.AchInfoArray [AchArray[ind]].Value) && (!bJustEgal))
                                           || ((nValue == GC_GameConfig.AchInfoArray [AchArray[ind]].Value) && (bJustEgal)))
            {
                    GS_GameSingleton.SetAchWin (GC_GameConfig.AchInfoArray [AchArray[ind]].Label);
            }
		}
	}
	
	/// <summary>
	/// Runs the same index lists as AddAchievement against a total the caller already holds,
	/// without storing it in any counter.
	/// </summary>
	public static void TestAchievement (GameCenterAchievement GC_Ach, int nValue)
    {
		GameSingleton GS_GameSingleton = GameSingleton.Instance;
		GameConfig GC_GameConfig = GS_GameSingleton.gameConfig;

		switch (GC_Ach)
		{
			case GameCenterAchievement.GC_GameWon	:				
				TestAchievement (nValue, new int [] {0, 1, 2});
				break;
			case GameCenterAchievement.GC_HardGameWon :
				TestAchievement (nValue, new int [] {3});
				break;
			case GameCenterAchievement.GC_SoutGameWon :
				TestAchievement (nValue, new int [] {5});
				break;
			case GameCenterAchievement.GC_NorthGameWon :
				TestAchievement (nValue, new int [] {4});
				break;
			case GameCenterAchievement.GC_DifficultyWon :
				TestAchievement (nValue, new int [] {6}, true);
				break;
			case GameCenterAchievement.GC_HardGameWonRow :
                TestAchievement (nValue, new int [] {7});
                break;
			case GameCenterAchievement.GC_BattleWon :
				TestAchievement (nValue, new int [] {11, 12, 13});
				break;
			case GameCenterAchievement.GC_CapturedStateCount :
				TestAchievement (nValue, new int [] {8, 9, 10});
				break;
			case GameCenterAchievement.GC_CapturedFortCount :
				TestAchievement (nValue, new int [] {14, 15, 16});
				break;
			case GameCenterAchievement.GC_TrainAttackCount :
				TestAchievement (nValue, new int [] {17, 18, 19});
				break;
			case GameCenterAchievement.GC_HotseatPlayed :
				TestAchievement (nValue, new int [] {20, 21, 22});
				break;
			case GameCenterAchievement.GC_LocalPlayed :
				TestAchievement (nValue, new int [] {23});
				break;
			case GameCenterAchievement.GC_LocalWon :
				TestAchievement (nValue, new int [] {24, 25});
				break;
			case GameCenterAchievement.GC_SpeedWin :
				GS_GameSingleton.SetAchWin (GC_GameConfig.AchInfoArray [26].Label);
				break;
			case GameCenterAchievement.GC_RailMaster :
				GS_GameSingleton.SetAchWin (GC_GameConfig.AchInfoArray [27].Label);
				break;
			case GameCenterAchievement.GC_BigArmy :
				GS_GameSingleton.SetAchWin (GC_GameConfig.AchInfoArray [28].Label);
				break;
		}
	}
}
