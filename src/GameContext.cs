using UnityEngine;

/// <summary>
/// What one scene hands to the next: where the player comes from, the scenario picked, the fight
/// launched from the map and its result, the end of the game and the online match settings.
/// </summary>
public class GameContext
{
	public class BattleInfo
	{
		public ARMY_SIDE AttackerSide;
		public int nArmyIdAtt = -1;
		public int nArmyIdDef = -1;
		public BattleResult Br;
	}

	public class FortInfo
	{
		public ARMY_SIDE AttackerSide;
		public FortResult Fr;
	}

	public class TrainInfo
	{
		public ARMY_SIDE AttackerSide;
		public TrainResult Tr;
	}

	public class EndInfo
	{
		public bool bIsWin;
		public ARMY_SIDE ArmySide;
		public GameDifficulty Diff;
		public int nMonths;
	}

	/// <summary>
	/// The online match: the host's side, each player's difficulty (0 host, 1 client) and whether
	/// the client still runs the free version.
	/// </summary>
	public class NetInfo
	{
		public ARMY_SIDE m_ServerSide = ARMY_SIDE.AS_North;
		public GameDifficulty[] m_DifficultyArray = { GameDifficulty.GD_Normal, GameDifficulty.GD_Normal };
		public bool m_bClientFreemium = true;

		public ARMY_SIDE GetServerSide()
		{
			return m_ServerSide;
		}

		public GameDifficulty GetDifficulty(int nPlayer)
		{
			return m_DifficultyArray[nPlayer];
		}

		public void SetClientFreemium(bool bIsFreemium)
		{
			m_bClientFreemium = bIsFreemium;
		}
	}

	public SceneFrom m_FromScene = SceneFrom.From_Menu;
	public int m_nStartDate;
	public ScenarioInfo m_StartScenarioInfo;
	public BattleInfo m_BattleInfo = new BattleInfo();
	public FortInfo m_FortInfo = new FortInfo();
	public TrainInfo m_TrainInfo = new TrainInfo();
	public EndInfo m_EndInfo = new EndInfo();
	public NetInfo m_NetInfo = new NetInfo();
	public int BattleMapId = 0;
	public bool m_bIsBattleReload;
	public bool m_bIsDebugLaunch;
	public AudioSource m_AmbianceSrc;

	private AmbScene m_CurrentAmb = AmbScene.Train;
	private bool m_bAmbPlaying;

	/// <summary>
	/// Loops the music of that scene at the music volume; the music already playing goes on.
	/// </summary>
	public void PlayAmbiance(AmbScene Amb)
	{
		if (m_bAmbPlaying && Amb == m_CurrentAmb)
		{
			return;
		}
		m_CurrentAmb = Amb;
		m_bAmbPlaying = true;
		m_AmbianceSrc.clip = Resources.Load("Sounds/Amb_" + Amb) as AudioClip;
		m_AmbianceSrc.loop = true;
		m_AmbianceSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fMusicVolume;
		m_AmbianceSrc.Play();
	}
}
