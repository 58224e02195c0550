using UnityEngine;

/// <summary>
/// The game's one lasting object: made on first use, it survives scene loads and holds the save,
/// the settings and tuning, what scenes hand to each other, the shared popups, the free-version
/// manager and the network level loader. Scenes change through Loading (LoadScene).
/// </summary>
public class GameSingleton : MonoBehaviour
{
	static GameSingleton s_Instance;

	public SaveData saveData;
	public GameContext gameContext;
	public GameConfig gameConfig;
	public GameSetting m_GameSetting;
	public AssetHolder AssetHolder;
	public FreeManager m_FreeManager;
	public NetworkLevelLoad m_NetLvlLoad;
	public UDPServer m_UDPServer;
	// Called when the back key (Escape) is pressed; each screen sets its own.
	public DelegateOnInfoBtnPress OnBackPressed;
	public string sNextScene = string.Empty;
	public bool m_bIsOnlineGame;
	public bool m_bClientGame;
	public bool m_bDirtyGame;
	public bool m_bIsTheOpeningInAppPopupShown;
	// Who quit the shared help popup online: 1 the host, 2 the client, 3 both.
	public int m_nHelpPopupReturnMask;

	private InfoPopup m_InfoPopup;
	private HelpPopup m_HelpPopup;
	private TutoPopup m_TutoPopup;
	private AudioSource m_SfxSrc;
	private DelegateOnInfoBtnPress m_OnInAppClose;
	// Online popups: bit 2 of the popup mask asks both players to press; presses seen: 1 host, 2 client.
	private int m_nPopupMask;
	private int m_nInfoPressMask;
	private int m_nHelpPressMask;

	public static GameSingleton Instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject Obj = new GameObject("GameSingleton");
				DontDestroyOnLoad(Obj);
				s_Instance = Obj.AddComponent<GameSingleton>();
				s_Instance.Init();
			}
			return s_Instance;
		}
	}

	void Init()
	{
		m_GameSetting = GameSetting.Load("Settings/GameSetting");
		gameConfig = GameConfig.Load("Settings/GameConfig");
		saveData = SaveLoad.Load();
		gameContext = new GameContext();
		gameContext.m_AmbianceSrc = gameObject.AddComponent<AudioSource>();
		m_SfxSrc = gameObject.AddComponent<AudioSource>();
		AssetHolder = gameObject.AddComponent<AssetHolder>();
		m_FreeManager = gameObject.AddComponent<FreeManager>();
		m_FreeManager.FreePopupTempoPrefab = BuildFreePopupTempo();
		m_FreeManager.InAppPopPrefab = BuildInAppPopup();
		m_NetLvlLoad = NewChild<NetworkLevelLoad>("NetworkLevelLoad", transform);
		m_UDPServer = gameObject.AddComponent<UDPServer>();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && OnBackPressed != null)
		{
			OnBackPressed();
		}
	}

	// Free version -------------------------------------------------------------------------------------

	// Free unless the purchase popup has recorded otherwise.
	public static bool IsFreemiumVersion()
	{
		return PlayerPrefs.GetInt("FreemiumVersion", 1) == 1;
	}

	public static void SetFremiumVersion(bool bIsFreemium)
	{
		PlayerPrefs.SetInt("FreemiumVersion", bIsFreemium ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void ShowFreemiumStart()
	{
		OpenInAppPopup(true);
	}

	public void OpenInAppPopup(bool bCancelAccept)
	{
		OpenInAppPopup(bCancelAccept, null);
	}

	// Without bCancelAccept the popup can be cancelled only after its timer; online the client sees it too.
	public void OpenInAppPopup(bool bCancelAccept, DelegateOnInfoBtnPress OnClose)
	{
		m_OnInAppClose = OnClose;
		m_FreeManager.ShowInAppPopup(!bCancelAccept, OnInAppClose);
		if (IsOnlineHost())
		{
			m_NetLvlLoad.OpenInAppPopup(bCancelAccept);
		}
	}

	void OnInAppClose()
	{
		if (IsOnlineHost())
		{
			m_NetLvlLoad.SendInAppPopupClose();
		}
		DelegateOnInfoBtnPress Dlg = m_OnInAppClose;
		m_OnInAppClose = null;
		if (Dlg != null)
		{
			Dlg();
		}
	}

	// The host closed its purchase popup: the copy shown here closes too.
	public void OnClientInAppClose()
	{
		foreach (InAppPopup Pop in FindObjectsOfType(typeof(InAppPopup)))
		{
			Pop.Close();
		}
	}

	public void ShowTempoPopup(string sTxtId, float fTime, FreePopupTempo.DelegateOnEndTimer Dlg)
	{
		m_FreeManager.ShowTempoPopup(sTxtId, fTime, Dlg);
	}

	/// <summary>
	/// True in the full version. In the free version the text sTxtId is shown, its OK held back for
	/// a while with an offer to buy, and Dlg runs on OK.
	/// </summary>
	public bool IsFreeAdmit(string sTxtId, DelegateOnInfoBtnPress Dlg)
	{
		if (!IsFreemiumVersion())
		{
			return true;
		}
		ShowInfoText(true, Dlg, sTxtId, 1);
		infoPopup.WaitBeforeActive(FreeManager.INFOPOPUP_WAITTIME);
		return false;
	}

	// Scenes and save ----------------------------------------------------------------------------------

	public void ManageResolution(bool bApplyScreenMode)
	{
		Tools.RescaleCamera(Screen.width, Screen.height);
		// The web version draws each scene's cameras into its camera screen.
		if (Application.isWebPlayer)
		{
			FacebookScreen.CheckResolution();
		}
		if (bApplyScreenMode)
		{
			Screen.fullScreen = saveData.m_OptionsInfo.bFullScreen;
		}
	}

	// The scene loads through Loading; the back key waits for the new screen to set its own.
	public void LoadScene(string sScene)
	{
		OnBackPressed = null;
		sNextScene = sScene;
		Application.LoadLevel("Loading");
	}

	// Online the host loads the scene on both sides, once: calls while a load runs are ignored.
	public void LoadNetworkScene(string sScene)
	{
		if (m_bIsOnlineGame)
		{
			if (!Network.isMessageQueueRunning)
			{
				return;
			}
			m_NetLvlLoad.StartLevel(sScene);
		}
		else
		{
			LoadScene(sScene);
		}
	}

	/// <summary>
	/// Hosts the game of that slot and goes to its map; the player who joins it plays the side of
	/// Ctrl_Online (the South in a new game).
	/// </summary>
	public void StartOnlineGame(int nProfile, bool bNewGame)
	{
		saveData.m_OptionsInfo.nSelectedProfile = nProfile;
		if (bNewGame)
		{
			GetMapInfo().SouthCtrl = ControllerMode.Ctrl_Online;
		}
		SetOnlineGame(false);
		if (!m_UDPServer.Host())
		{
			CleanOnlineDisconnect();
			ShowInfoText(true, OnClosePopup, "str_ConnectionFail", 1);
		}
	}

	// The online match of the selected slot: the host plays the side that is not Ctrl_Online.
	public void SetOnlineGame(bool bClientGame)
	{
		MapInfo Info = GetMapInfo();
		GameContext.NetInfo Net = gameContext.m_NetInfo;
		Net.m_ServerSide = (Info.NorthCtrl == ControllerMode.Ctrl_Online) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		Net.m_DifficultyArray[0] = Info.GetDifficulty(Net.m_ServerSide);
		Net.m_DifficultyArray[1] = Info.GetDifficulty((Net.m_ServerSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
		m_bIsOnlineGame = true;
		m_bClientGame = bClientGame;
	}

	public MapInfo GetMapInfo()
	{
		return GetMapInfo(saveData.m_OptionsInfo.nSelectedProfile);
	}

	public MapInfo GetMapInfo(int nProfile)
	{
		return saveData.m_MapInfoArray[nProfile];
	}

	public bool IsSavedGame()
	{
		return GetMapInfo().sSaveDate != string.Empty;
	}

	// The selected slot starts afresh; the player's help choices stay.
	public void SetNewGame()
	{
		int nProfile = saveData.m_OptionsInfo.nSelectedProfile;
		MapInfo Info = new MapInfo();
		Info.nShowHelpMask = saveData.m_MapInfoArray[nProfile].nShowHelpMask;
		saveData.m_MapInfoArray[nProfile] = Info;
	}

	// Saves the game in progress with today's date, which the title shows for the slot.
	public void SaveGame()
	{
		GetMapInfo().sSaveDate = System.DateTime.Now.ToString("dd/MM/yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
		SaveLoad.Save(saveData);
	}

	// The host's online game is lost with the connection.
	public void CleanSaveWithDisconnect()
	{
		SetNewGame();
		SaveLoad.Save(saveData);
	}

	public void CleanOnlineDisconnect()
	{
		m_bIsOnlineGame = false;
		m_bClientGame = false;
	}

	// Which scenes show their help, for every slot.
	public void SetHelpMask(int nMask)
	{
		foreach (MapInfo Info in saveData.m_MapInfoArray)
		{
			Info.nShowHelpMask = nMask;
		}
		SaveLoad.Save(saveData);
	}

	public MultiMode GetMaxMultiModeAvailable()
	{
		return MultiMode.Online;
	}

	public int GetDate()
	{
		return GetMapInfo().nDate;
	}

	public ControllerMode GetArmyController(ARMY_SIDE As)
	{
		MapInfo Info = GetMapInfo();
		return (As == ARMY_SIDE.AS_North) ? Info.NorthCtrl : Info.SouthCtrl;
	}

	public int GetBonusCount(ARMY_SIDE As, ShopItemList Item)
	{
		return GetMapInfo().BonusArray[(int)As * 3 + (int)Item];
	}

	public void AddAchievement(GameCenterAchievement Ach, int nCount)
	{
		saveData.m_AchievementInfo.AddAchievement(Ach, nCount);
		SaveLoad.Save(saveData);
	}

	public void SetAchWin(string sLabel)
	{
		GameCenterBinding.ReportAchievement(sLabel);
	}

	public void PlaySfx(AudioClip Clip, bool bLoop)
	{
		m_SfxSrc.clip = Clip;
		m_SfxSrc.loop = bLoop;
		m_SfxSrc.volume = saveData.m_OptionsInfo.fSfxVolume;
		m_SfxSrc.Play();
	}

	// Online a sprite is made on both sides.
	public PackedSprite InstantiatePackedSprite(PackedSprite Prefab)
	{
		if (m_bIsOnlineGame)
		{
			return Network.Instantiate(Prefab, Prefab.transform.position, Prefab.transform.rotation, 0) as PackedSprite;
		}
		return Instantiate(Prefab) as PackedSprite;
	}

	public static void DestroyNetworkObject(GameObject Obj)
	{
		if (Instance.m_bIsOnlineGame)
		{
			Network.Destroy(Obj);
		}
		else
		{
			Destroy(Obj);
		}
	}

	bool IsOnlineHost()
	{
		return m_bIsOnlineGame && !m_bClientGame;
	}

	// Info popup -----------------------------------------------------------------------------------------

	public InfoPopup infoPopup
	{
		get
		{
			if (m_InfoPopup == null)
			{
				m_InfoPopup = BuildInfoPopup();
			}
			return m_InfoPopup;
		}
	}

	public static void OnClosePopup()
	{
		Instance.ShowInfoText(false, null, string.Empty, 0);
	}

	// Shows or hides the text popup; Dlg runs on OK. Online the host's popup shows on the client too.
	public void ShowInfoText(bool bShow, DelegateOnInfoBtnPress Dlg, string sTxtId, int nPopupMask)
	{
		ShowInfoTextWithOwnerAndDifferentTextForClient(bShow, Dlg, sTxtId, sTxtId, nPopupMask);
	}

	public void ShowInfoTextWithOwnerAndDifferentTextForClient(bool bShow, DelegateOnInfoBtnPress Dlg, string sTxtId, string sClientTxtId, int nPopupMask)
	{
		if (IsOnlineHost())
		{
			m_NetLvlLoad.ShowInfoText(bShow, sClientTxtId, nPopupMask);
		}
		ShowInfoPopup(bShow, Dlg, null, sTxtId, nPopupMask, false);
	}

	public void ShowYesNoPopup(bool bShow, string sTxtId, DelegateOnInfoBtnPress YesDlg, DelegateOnInfoBtnPress NoDlg, int nPopupMask)
	{
		if (IsOnlineHost())
		{
			m_NetLvlLoad.ShowYesNoPopup(bShow, sTxtId, nPopupMask);
		}
		ShowInfoPopup(bShow, YesDlg, NoDlg, sTxtId, nPopupMask, true);
	}

	void ShowInfoPopup(bool bShow, DelegateOnInfoBtnPress YesDlg, DelegateOnInfoBtnPress NoDlg, string sTxtId, int nPopupMask, bool bYesNo)
	{
		InfoPopup Pop = infoPopup;
		m_nPopupMask = nPopupMask;
		m_nInfoPressMask = 0;
		Pop.OnInfoPopDlg = YesDlg;
		Pop.OnCancelInfoPopDlg = NoDlg;
		if (bShow && bYesNo)
		{
			Pop.OpenYesNoPopupWithTxtId(sTxtId);
		}
		else if (bShow)
		{
			Pop.SetTextId(sTxtId);
		}
		Pop.ShowHide(bShow);
	}

	public void SetInfoPopupZ(float fZ)
	{
		Vector3 vPos = infoPopup.transform.localPosition;
		vPos.z = fZ;
		infoPopup.transform.localPosition = vPos;
	}

	public void SetInfoPopupTextAlignement(SpriteText.Alignment_Type Align)
	{
		infoPopup.SetTextAlignement(Align);
		if (IsOnlineHost())
		{
			m_NetLvlLoad.SetInfoTextAlignement((int)Align);
		}
	}

	// Presses needed to close the popup online: 1, or 2 when both players must press.
	public int GetPressToMaskPopup()
	{
		return ((m_nPopupMask & 4) != 0) ? 2 : 1;
	}

	public void CheckOnePressOnInfoPopup(bool bConfirm)
	{
		if (m_bClientGame)
		{
			m_NetLvlLoad.AddOnePopupPress(bConfirm);
		}
		else
		{
			ServerCheckOnePressOnInfoPopup(bConfirm, true);
		}
	}

	// The host counts the presses; the last one needed closes the popup on both sides and answers.
	public void ServerCheckOnePressOnInfoPopup(bool bConfirm, bool bLocal)
	{
		m_nInfoPressMask |= bLocal ? 1 : 2;
		if (GetPressToMaskPopup() == 1 || m_nInfoPressMask == 3)
		{
			m_NetLvlLoad.ShowInfoText(false, string.Empty, 0);
			infoPopup.ShowHide(false);
			infoPopup.PlayPressAction(bConfirm);
		}
	}

	// Help popups ----------------------------------------------------------------------------------------

	public HelpPopup helpPopup
	{
		get
		{
			if (m_HelpPopup == null)
			{
				m_HelpPopup = BuildHelpPopup<HelpPopup>("HelpPopup");
			}
			return m_HelpPopup;
		}
	}

	// The tutorial popup replaces the help popup when the TUTO option is set.
	public TutoPopup tutoPopup
	{
		get
		{
			if (m_TutoPopup == null && m_GameSetting.IsOptions("TUTO"))
			{
				m_TutoPopup = BuildHelpPopup<TutoPopup>("TutoPopup");
			}
			return m_TutoPopup;
		}
	}

	public bool IsHelpShow()
	{
		return (tutoPopup != null && tutoPopup.gameObject.active) || helpPopup.gameObject.active;
	}

	// Dlg runs on the tutorial button; the quit button (if enabled) runs helpPopup.m_OnQuitDlg.
	public void ShowHelp(bool bShow, SceneFrom Sce, DelegateOnHelpPress Dlg, bool bQuitEnable)
	{
		if (IsOnlineHost())
		{
			m_NetLvlLoad.ShowHelpPopup(bShow, Sce, bQuitEnable);
		}
		HelpPopup Pop = helpPopup;
		m_nHelpPressMask = 0;
		m_nHelpPopupReturnMask = 0;
		Pop.m_OnHelpDlg = Dlg;
		Pop.m_OnQuitDlg = null;
		Pop.ShowHide(bShow, bShow ? Sce : SceneFrom.From_Count);
		if (bShow)
		{
			Pop.EnableQuitButton(bQuitEnable);
		}
	}

	public void ShowTuto(bool bShow, SceneFrom Sce, DelegateOnHelpPress Dlg)
	{
		ShowTuto(bShow, Sce, Dlg, 0, ARMY_SIDE.AS_North);
	}

	// nChar picks the adviser shown: the player's difficulty, +3 for the South.
	public void ShowTuto(bool bShow, SceneFrom Sce, DelegateOnHelpPress Dlg, int nChar, ARMY_SIDE As)
	{
		if (IsOnlineHost())
		{
			m_NetLvlLoad.ShowTuto(bShow, Sce, nChar, As);
		}
		m_nHelpPressMask = 0;
		m_nHelpPopupReturnMask = 0;
		tutoPopup.m_OnHelpDlg = Dlg;
		tutoPopup.ShowTuto(bShow, bShow ? Sce : SceneFrom.From_Count, nChar);
	}

	public void CheckOnePressOnHelpPopup(bool bConfirm)
	{
		if (m_bClientGame)
		{
			m_NetLvlLoad.AddOneHelpPopupPress(bConfirm);
		}
		else
		{
			ServerCheckOnePressOnHelpPopup(bConfirm, true);
		}
	}

	// Both players must press; if either quits, the popup answers quit.
	public void ServerCheckOnePressOnHelpPopup(bool bConfirm, bool bLocal)
	{
		int nPlayer = bLocal ? 1 : 2;
		m_nHelpPressMask |= nPlayer;
		if (!bConfirm)
		{
			m_nHelpPopupReturnMask |= nPlayer;
		}
		if (m_nHelpPressMask == 3)
		{
			HelpPopup Pop = (tutoPopup != null && tutoPopup.gameObject.active) ? tutoPopup : helpPopup;
			if (Pop is TutoPopup)
			{
				m_NetLvlLoad.ShowTuto(false, SceneFrom.From_Count, 0, ARMY_SIDE.AS_North);
			}
			else
			{
				m_NetLvlLoad.ShowHelpPopup(false, SceneFrom.From_Count, true);
			}
			Pop.PlayPressAction(m_nHelpPopupReturnMask == 0);
		}
	}

	// Popups of its own ---------------------------------------------------------------------------------

	static T NewChild<T>(string sName, Transform Parent) where T : Component
	{
		GameObject Obj = new GameObject(sName);
		Obj.transform.parent = Parent;
		return Obj.AddComponent<T>();
	}

	static UIActionBtn NewButton(string sName, Transform Parent, string sTxtId)
	{
		UIActionBtn Btn = NewChild<UIActionBtn>(sName, Parent);
		Btn.spriteText = Btn.gameObject.AddComponent<SpriteText>();
		Btn.gameObject.AddComponent<TranslationScript>().m_sTextID = sTxtId;
		return Btn;
	}

	InfoPopup BuildInfoPopup()
	{
		InfoPopup Pop = NewChild<InfoPopup>("InfoPopup", null);
		Pop.m_bShowAtStart = false;
		Pop.m_InfoText = NewChild<SpriteText>("InfoPopupText", Pop.transform);
		Pop.m_PopupButton = NewButton("InfoPopupOk", Pop.transform, "str_btn_ok");
		Pop.m_CancelButton = NewButton("InfoPopupCancel", Pop.transform, "str_btn_cancel");
		Pop.m_FreemiumParentGameObject = new GameObject("InfoPopupFreemium");
		Pop.m_FreemiumParentGameObject.transform.parent = Pop.transform;
		Pop.m_FreemiumBtn = NewButton("InfoPopupBuy", Pop.m_FreemiumParentGameObject.transform, "str_free_buy");
		Pop.m_TempoJauge.TimeLabel = NewChild<SpriteText>("InfoPopupTime", Pop.m_FreemiumParentGameObject.transform);
		Pop.gameObject.SetActiveRecursively(false);
		return Pop;
	}

	T BuildHelpPopup<T>(string sName) where T : HelpPopup
	{
		T Pop = NewChild<T>(sName, null);
		Pop.m_STArray = new SpriteText[6];
		for (int i = 0; i < Pop.m_STArray.Length; i++)
		{
			Pop.m_STArray[i] = NewChild<SpriteText>(sName + "Text" + i, Pop.transform);
		}
		Pop.m_PopButton = NewButton(sName + "Ok", Pop.transform, "str_btn_ok");
		Pop.m_QuitPopButton = NewButton(sName + "Quit", Pop.transform, "str_btn_quit");
		Pop.m_CheckBoxGroup = new GameObject(sName + "CheckBox");
		Pop.m_CheckBoxGroup.transform.parent = Pop.transform;
		Pop.m_ShowToggle = NewChild<UIStateToggleBtn>(sName + "Toggle", Pop.m_CheckBoxGroup.transform);
		Pop.gameObject.SetActiveRecursively(false);
		return Pop;
	}

	// The free-version popups are FreeManager's templates, kept hidden under this object.
	FreePopupTempo BuildFreePopupTempo()
	{
		FreePopupTempo Pop = NewChild<FreePopupTempo>("TempoPopup", transform);
		Pop.PopupLabel = NewChild<SpriteText>("TempoPopupText", Pop.transform);
		Pop.BuyBtn = NewButton("TempoPopupBuy", Pop.transform, "str_free_buy");
		Pop.ContinueBtn = NewButton("TempoPopupContinue", Pop.transform, "str_btn_continue");
		Pop.m_TempoJauge.TimeLabel = NewChild<SpriteText>("TempoPopupTime", Pop.transform);
		Pop.gameObject.SetActiveRecursively(false);
		return Pop;
	}

	InAppPopup BuildInAppPopup()
	{
		InAppPopup Pop = NewChild<InAppPopup>("InAppPopup", transform);
		Pop.CancelBtn = NewButton("InAppCancel", Pop.transform, "str_btn_cancel");
		Pop.ConfirmBtn = NewButton("InAppConfirm", Pop.transform, "str_free_buy");
		Pop.RestoreBtn = NewButton("InAppRestore", Pop.transform, "str_free_restore");
		Pop.m_TempoJauge.TimeLabel = NewChild<SpriteText>("InAppTime", Pop.transform);
		Pop.m_TempoJauge.m_JaugeBarObject = new GameObject("InAppGauge");
		Pop.m_TempoJauge.m_JaugeBarObject.transform.parent = Pop.transform;
		Pop.gameObject.SetActiveRecursively(false);
		return Pop;
	}
}
