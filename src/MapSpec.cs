using UnityEngine;

/// <summary>
/// The campaign map's controller. Its sound channels are static: any scene plays map sounds
/// (buttons of the shared popups) with no map loaded.
/// </summary>
public class MapSpec : MonoBehaviour
{
	public const int SFX_CHANNEL_COUNT = 8;

	// The clip of each MapAudio; none until the map sets them.
	public static AudioClip[] s_SfxClipArray = new AudioClip[(int)MapAudio.Aud_Count];
	static AudioSource[] s_SfxChannelArray;

	public enum PopupArmyInfoPos
	{
		// map:
	}

	public NetworkBehavior m_NetBehavior;	// map:
	public NetworkMapInterface m_NetInterface;	// map:
	public MenuPopup m_MenuPopup;	// map:
	public MapBoard m_MapBoard;	// map:
	public ScenePlayer m_ScenePlayer;	// map:
	public PinchManager m_PinchManager;	// map:
	public MapTreasureMng TreasureMng;	// map:
	public UIButton m_SkipButton;	// map:

	public static int PlaySfx(MapAudio Aud, bool bLoop)
	{
		return PlaySfx(Aud, bLoop, -1);
	}

	/// <summary>
	/// Plays the sound on that channel, or on the first free one when nChannel is -1 (the first
	/// channel when none is free), at the sound volume. Returns the channel for StopSfx.
	/// </summary>
	public static int PlaySfx(MapAudio Aud, bool bLoop, int nChannel)
	{
		if (s_SfxChannelArray == null || s_SfxChannelArray[0] == null)
		{
			GameObject Obj = new GameObject("MapSfx");
			DontDestroyOnLoad(Obj);
			s_SfxChannelArray = new AudioSource[SFX_CHANNEL_COUNT];
			for (int i = 0; i < SFX_CHANNEL_COUNT; i++)
			{
				s_SfxChannelArray[i] = Obj.AddComponent<AudioSource>();
			}
		}
		if (nChannel < 0 || nChannel >= SFX_CHANNEL_COUNT)
		{
			nChannel = 0;
			for (int i = SFX_CHANNEL_COUNT - 1; i >= 0; i--)
			{
				if (!s_SfxChannelArray[i].enabled || !s_SfxChannelArray[i].isPlaying)
				{
					nChannel = i;
				}
			}
		}
		AudioSource Src = s_SfxChannelArray[nChannel];
		Src.clip = s_SfxClipArray[(int)Aud];
		Src.loop = bLoop;
		Src.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
		Src.enabled = true;
		Src.Play();
		return nChannel;
	}

	public static void StopSfx(int nChannel)
	{
		if (s_SfxChannelArray != null && s_SfxChannelArray[0] != null && nChannel >= 0 && nChannel < SFX_CHANNEL_COUNT)
		{
			// A disabled source stops playing.
			s_SfxChannelArray[nChannel].enabled = false;
		}
	}

	public void Resume()
	{
		// map:
	}

	public void OnTuto()
	{
		// map:
	}

	public void CheckSaveBeforeExit()
	{
		// map:
	}

	public void LaunchBattle(int nArmyId, int nBattleMapId, bool bReload, int nDefArmyId)
	{
		// map:
	}

	public void LaunchFortAttack(int nArmyId, int nMapId, int nDefArmyId)
	{
		// map:
	}

	public void LaunchTrainAttack(bool bDebug)
	{
		// map:
	}

	public int GetActualEvent()
	{
		// map:
		return 0;
	}

	public ARMY_SIDE GetTurnSide()
	{
		// map:
		return ARMY_SIDE.AS_North;
	}

	public int GetEventMapId()
	{
		// map:
		return -1;
	}

	public bool IsMapAttackAvoid()
	{
		// map:
		return false;
	}

	public bool IsControllerIA(int nSide)
	{
		// map:
		return false;
	}

	public bool IsControllerClient(int nSide)
	{
		// map:
		return false;
	}

	public int GetRailStationCount(ARMY_SIDE As)
	{
		// map:
		return 0;
	}

	public void UpdateCountryHiding()
	{
		// map:
	}

	public ArmyGoldPopup GetGoldPopup()
	{
		// map:
		return null;
	}

	public Country GetCountry(int nId)
	{
		// map:
		return null;
	}

	public void InitMapScene()
	{
		// map:
	}

	public void SetNetInitialized()
	{
		// map:
	}

	public void UpdateDate(int nDate, bool bIsInit)
	{
		// map:
	}

	public void SetTurn(ARMY_SIDE As, int nDiff)
	{
		// map:
	}

	public void SetClientListener(MapClientListener Lst)
	{
		// map:
	}

	public void SetHLList(int[] CountryArray)
	{
		// map:
	}

	public void SetTransitionText(NetworkViewID Id, string sTxt)
	{
		// map:
	}

	public void OnClientSkipButtonPress()
	{
		// map:
	}

	public void EnableButtons(bool bEnable, bool bMenuEnable, bool bSend)
	{
		// map:
	}

	public void ForceStopScene()
	{
		// map:
	}

	public ShopPopup GetShopPopup()
	{
		// map:
		return null;
	}

	public void AskServerAboutMyMoney()
	{
		// map:
	}

	public void ShowHideClientShop(int nMoney, ARMY_SIDE As, int nStockMask)
	{
		// map:
	}

	public void ShowArmyInfo(bool bShow, PopupArmyInfoPos PosType, ArmyInfo Info)
	{
		// map:
	}

	public void ShowDefenderPopup(bool bFortAttack, ARMY_SIDE As)
	{
		// map:
	}

	public void LaunchAttackPopup(ARMY_SIDE As, float fChance, float fValue)
	{
		// map:
	}

	public AttackPopup GetAttackPopup()
	{
		// map:
		return null;
	}

	public void SetEndArmyInfo(int nId, ArmyInfo Info)
	{
		// map:
	}

	public void SetArmyInfoResultAnim(int nId, ArmyInfoPopup.BattleResult Result)
	{
		// map:
	}

	public void UpdateArmyInfoAnim(int nId, float fCoeff)
	{
		// map:
	}

	public void InitMapEvent(ARMY_SIDE As, int nEventId, int nMapEventId, Vector2 vPos)
	{
		// map:
	}

	public void PlayMapEvent(bool bLoop)
	{
		// map:
	}

	public void StopMapEvent()
	{
		// map:
	}

	public void AddBlinkButton(UIButton Btn)
	{
		// map:
	}

	public void RemoveBlinkButton(UIButton Btn)
	{
		// map:
	}

	public void AddBonusInfo(int nSide, ShopItemList Item)
	{
		// map:
	}

	public void UseBonusInfo(int nSide, ShopItemList Item)
	{
		// map:
	}

	public void UpdateItemInfo(int nMask)
	{
		// map:
	}

	public void DisableMapEvent(int nMask)
	{
		// map:
	}

	public void SetParentCamera(GameObject Obj)
	{
		// map:
	}

	public void SetParentMap(GameObject Obj)
	{
		// map:
	}

	public void ShowItemHelp(ShopItemList Item)
	{
		// map:
	}

	public void OpenMenu(bool bSend)
	{
		// map:
	}
}
