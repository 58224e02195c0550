/*
 * Drives the title menu: Awake picks the freemium or full layout, Start wires the buttons, and the
 * handlers lead the player through the profile popup, an overwrite confirmation and a multiplayer
 * choice to either a new game or a saved one. The flow is shared through m_nProfileStartId, taken
 * from the pressed play button's data and added to the three profile slots to reach a separate
 * save range, and through GameSingleton's selected profile and OnBackPressed, which each panel
 * step rewrites so the back key undoes that step. Update watches for freemium being switched off
 * at runtime and restores the full layout.
 */
using UnityEngine;
using System.Text;
using System.Xml.Serialization;

public class MNU_Title : MNU_Common
{
    /// <summary>
    /// Slot indices 0 to 2, added to m_nProfileStartId to form the stored profile id.
    /// </summary>
    public enum PROFILE
    {
        P_A,
        P_B,
        P_C,
    }

    /// <summary>
    /// Cast to int for PlaySfx, so the order of members is the sound index.
    /// </summary>
    public enum SOUNDS
    {
        S_OK,
        S_QUIT,
        S_SELECT,
        S_BACK,
    }

    public PackedSprite m_titleSprite;
	public UIActionBtn m_playBtn;
    public UIActionBtn m_successBtn;
    public UIActionBtn m_optionsBtn;
    public UIActionBtn m_quitBtn;
    public UIActionBtn m_FreemiumBtn;
    public UIActionBtn m_FreemiumBtn2;
    public UIActionBtn m_OnlineBtn;
    public UIActionBtn m_OnlineJoinBtn;
    public OnlineGamesPopup m_OnlinePopup;
    public UIPanel m_popupPanel;
    public UIButton m_profile1Btn;
    public UIButton m_profile2Btn;
    public UIButton m_profile3Btn;
    public UIButton m_continueBtn;
    public UIButton m_cancelBtn;
    public UIButton m_newBtn;
    public UIButton m_MultiHotseatBtn;
    public UIButton m_MulticancelBtn;
    public UIButton m_MultiLocalBtn;
    public SpriteText m_statusLabel;
    public SpriteText m_savedateLabel;
    public ServerItemList m_GameInfo;
    /// <summary>
    /// Set to 0 by the play button and to 3 by the online button, so solo slots are ids 0 to 2 and
    /// online slots 3 to 5; any value above 0 routes new games to the multiplayer panel.
    /// </summary>
    private int m_nProfileStartId;
    public UIPanel m_confirmPanel;
    public UIPanel m_MultiPanel;
    /// <summary>
    /// Badge n shows the multiplayer mode of slot m_nProfileStartId plus n.
    /// </summary>
    public PackedSprite[] m_MultiSpritesArray = new PackedSprite[0];
    /// <summary>
    /// Cached at Awake so Update can detect the flag turning off.
    /// </summary>
    public bool m_bFreemiumVersion;
    public TallariaGroup m_TallariaGroup;

    /// <summary>
    /// In freemium mode this sets help mask 63, moves the popup buttons, starts the
    /// Lorledor_AdManager banner and shows the opening popup once per session, guarded by a flag on
    /// the singleton.
    /// </summary>
    private void Awake()
    {
        GameSingleton instance = GameSingleton.Instance;
        instance.ManageResolution(true);

        m_bFreemiumVersion = GameSingleton.IsFreemiumVersion();
        if (m_bFreemiumVersion)
        {
            GameSingleton.Instance.SetHelpMask(63);
            UpdateLayoutForFreemium(true);

            Lorledor_AdManager.init();
            Lorledor_AdManager.createAlternateBanner(true);

            if (!instance.m_bIsTheOpeningInAppPopupShown)
            {
                instance.ShowFreemiumStart();
                instance.m_bIsTheOpeningInAppPopupShown = true;
            }
        }

        // m_FreemiumBtn is shown only in freemium and m_FreemiumBtn2 only in the full version;
        // m_FreemiumBtn2 is handled only when m_FreemiumBtn is assigned.
        if (m_FreemiumBtn != null)
        {
            m_FreemiumBtn.gameObject.SetActiveRecursively(m_bFreemiumVersion);
            if (m_bFreemiumVersion)
            {
                m_FreemiumBtn.SetValueChangedDelegate(OnFreemiumBtn);
            }
            if (m_FreemiumBtn2 != null)
            {
                m_FreemiumBtn2.gameObject.SetActiveRecursively(!m_bFreemiumVersion);
                m_FreemiumBtn2.SetValueChangedDelegate(OnRestoreFreemiumBtn);
            }
        }
    }

	// Use this for initialization
	void Start () 
    {
        GameSingleton gs = GameSingleton.Instance;

        if (m_titleSprite != null)
        {
            // The language name "FR" plays the FR title animation; any other language plays EN.
            m_titleSprite.PlayAnim((LangManager.GetInstance().GetCurrentLanguageName() == "FR")?"FR":"EN");
        }

        // m_nProfileStartId is still 0 here, so the stored id is written back unchanged; a stored
        // id of 3 to 5 matches no profile button, leaving all three enabled.
        ActivateProfile((PROFILE)GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile, false);

        gs.gameContext.PlayAmbiance(AmbScene.Title);

        if (m_OnlineBtn != null)
        {
            // The online button appears only when Online is the highest available multiplayer
            // mode; its data 3 selects the online slot range.
            if (GameSingleton.Instance.GetMaxMultiModeAvailable() == MultiMode.Online)
            {
                Tools.SetBtnDelegate(m_OnlineBtn, new EZValueChangedDelegate(OnPlayButton), 3);
            }
            else
            {
                m_OnlineBtn.gameObject.SetActiveRecursively(false);
            }
        }
        Tools.SetBtnDelegate(m_OnlineJoinBtn, new EZValueChangedDelegate(OnOnlineBtn), null);

        Tools.SetBtnDelegate(m_playBtn, new EZValueChangedDelegate(OnPlayButton), 0);
        if (m_OnlinePopup != null)
        {
            m_OnlinePopup.ShowHide(false);
        }
        if (m_MultiHotseatBtn != null)
        {
            m_MultiHotseatBtn.data = MultiMode.Local;
            m_MultiHotseatBtn.SetValueChangedDelegate(OnMultiLaunch);
        }
        if (m_MultiLocalBtn != null)
        {
            m_MultiLocalBtn.data = MultiMode.Online;
            m_MultiLocalBtn.SetValueChangedDelegate(OnMultiLaunch);
        }
        Tools.SetBtnDelegate(m_MulticancelBtn, new EZValueChangedDelegate(OnMultiCancel), 0);

        // From the root menu the back key quits.
        GameSingleton.Instance.OnBackPressed = OnQuitButton;
    }

    // Update is called once per frame
    void Update()
    {
        // Reacts only to a change from freemium to full; OnRestoreFreemiumBtn handles the reverse.
        if (m_bFreemiumVersion && !GameSingleton.IsFreemiumVersion())
        {
            UpdateLayoutForFreemium(false);

            Lorledor_AdManager.end();
            m_bFreemiumVersion = false;
            if (m_FreemiumBtn != null)
            {
                m_FreemiumBtn.gameObject.SetActiveRecursively(false);
            }
            if (m_FreemiumBtn2 != null)
            {
                m_FreemiumBtn2.gameObject.SetActiveRecursively(true);
            }
        }
    }

    /// <summary>
    /// Calls the base first, then destroys the banner and drops every reference held by the menu.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        Lorledor_AdManager.destroyBanner();

        m_playBtn = null;
        m_successBtn = null;
        m_optionsBtn = null;
        m_quitBtn = null;
        m_FreemiumBtn = null;
        m_FreemiumBtn2 = null;
        m_OnlineBtn = null;
        m_OnlineJoinBtn = null;
        m_OnlinePopup = null;
        m_popupPanel = null;
        m_profile1Btn = null;
        m_profile2Btn = null;
        m_profile3Btn = null;
        m_continueBtn = null;
        m_cancelBtn = null;
        m_newBtn = null;
        m_MultiHotseatBtn = null;
        m_MulticancelBtn = null;
        m_MultiLocalBtn = null;
        m_statusLabel = null;
        m_savedateLabel = null;
        m_GameInfo = null;
        if (m_MultiSpritesArray != null)
        {
            for (int nBcl = 0; nBcl < m_MultiSpritesArray.Length; nBcl++)
            {
                m_MultiSpritesArray[nBcl] = null;
            }
            m_MultiSpritesArray = null;
        }
        m_confirmPanel = null;
        m_MultiPanel = null;
        m_TallariaGroup = null;
    }

    /// <summary>
    /// The button data must be set before UpdateMultiIcone and ActivateProfile, which both read it.
    /// The modulo maps a stored id from either range back to a slot: stored 4 gives P_B, which
    /// becomes id 1 with the play button or 4 with the online button. Without a popup panel this
    /// goes straight to the new-game flow.
    /// </summary>
    private void OnPlayButton(IUIObject obj)
    {
        // The freemium buttons stay disabled while the popup is open; OnPopupCrossButton enables
        // them again.
        EnableFreemiumButtons(false);
        m_nProfileStartId = (int)((UIActionBtn)obj).data;
        UpdateMultiIcone();
        int nIndex = GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile%3;
        ActivateProfile((PROFILE)nIndex, false);
        if (m_OnlineJoinBtn != null)
        {
            m_OnlineJoinBtn.gameObject.SetActiveRecursively(m_nProfileStartId > 0);
        }
        if (m_popupPanel != null)
        {
            m_popupPanel.BringIn();
            GameSingleton.Instance.OnBackPressed = OnPopupCrossButton;
        }
        else
        {
            OnPopupNewButton();
        }

        PlaySfx((int)SOUNDS.S_OK);
    }

    /// <summary>
    /// The three profile handlers pass true so that a manual choice plays the select sound.
    /// </summary>
    private void OnProfile1Button() 
    {
        ActivateProfile(PROFILE.P_A, true);
    }

    private void OnProfile2Button()
    {
        ActivateProfile(PROFILE.P_B, true);
    }

    private void OnProfile3Button()
    {
        ActivateProfile(PROFILE.P_C, true);
    }

    /// <summary>
    /// The chosen slot's button is disabled so it reads as selected while the others stay enabled.
    /// The slot id, for example P_C with start id 3 giving 5, is written to the save options before
    /// IsSavedGame and GetMapInfo fill the labels.
    /// </summary>
    private void ActivateProfile(PROFILE profile, bool bPlaySound)
    {
        GameSingleton instance = GameSingleton.Instance;

        if (m_profile1Btn != null)
        {
            m_profile1Btn.controlIsEnabled = (profile != PROFILE.P_A);
        }
        if (m_profile2Btn != null)
        {
            m_profile2Btn.controlIsEnabled = (profile != PROFILE.P_B);
        }
        if (m_profile3Btn != null)
        {
            m_profile3Btn.controlIsEnabled = (profile != PROFILE.P_C);
        }

        int Id = (int)profile+m_nProfileStartId;
        instance.saveData.m_OptionsInfo.nSelectedProfile = Id;
        LangManager lg = LangManager.GetInstance();
        MapInfo mapinfo = GameSingleton.Instance.GetMapInfo();
        bool bSave = instance.IsSavedGame();
        if (bSave)
        {
            if (m_savedateLabel != null)
            {
                string sSaveDate = mapinfo.sSaveDate;
                // A null or empty save date clears the label.
                if (sSaveDate != null && sSaveDate != string.Empty)
                {
                    lg.SetText(m_savedateLabel, mapinfo.sSaveDate);
                }
                else
                {
                    lg.SetText(m_savedateLabel, string.Empty);
                }
            }
            if (m_GameInfo != null)
            {
                m_GameInfo.Show(true);
                m_GameInfo.SetInfo(mapinfo.GetEncodedString());
            }
        }
        else
        {
            if (m_savedateLabel != null)
            {
                lg.SetText(m_savedateLabel, string.Empty);
            }
            if (m_GameInfo != null)
            {
                m_GameInfo.Show(false);
            }
        }
        if (m_continueBtn != null)
        {
            // Continue is offered only when the slot has a saved game.
            m_continueBtn.gameObject.SetActiveRecursively(bSave);
        }
        if (m_statusLabel != null)
        {
            string sTxt = (bSave) ? "str_profiles_inprogress" : "str_profiles_empty_game";
            lg.SetText(m_statusLabel, lg.GetString(sTxt));
        }

        if (bPlaySound)
        {
            PlaySfx((int)SOUNDS.S_SELECT);
        }
    }

    /// <summary>
    /// For each assigned badge, the slot's mode decides the display: Solo hides it, Local plays
    /// animation 0 and Online plays animation 1; null entries are skipped.
    /// </summary>
    private void UpdateMultiIcone()
    {           
        if (m_MultiSpritesArray != null)
        {
            for (int nBcl = 0; nBcl < m_MultiSpritesArray.Length; nBcl++)
            {
                if (m_MultiSpritesArray[nBcl] != null)
                {
                    MapInfo info = GameSingleton.Instance.GetMapInfo(m_nProfileStartId+nBcl);
                    MultiMode mode = info.GetMultiMode();
                    switch(mode)
                    {
                        case MultiMode.Solo:
                        {
                            m_MultiSpritesArray[nBcl].gameObject.SetActiveRecursively(false);
                            break;
                        }
                        case MultiMode.Local:
                        {
                            m_MultiSpritesArray[nBcl].gameObject.SetActiveRecursively(true);
                            m_MultiSpritesArray[nBcl].PlayAnim(0);
                            break;
                        }
                        case MultiMode.Online:
                        {
                            m_MultiSpritesArray[nBcl].gameObject.SetActiveRecursively(true);
                            m_MultiSpritesArray[nBcl].PlayAnim(1);
                            break;
                        }
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Resets the game context before leaving the menu; an Online save goes through StartOnlineGame
	/// with false, where the scenario screen's new-game launch passes true, and any other save
	/// loads the Map scene.
	/// </summary>
	private void LaunchMap()
    {
        GameSingleton gs = GameSingleton.Instance;
        PlaySfx((int)SOUNDS.S_OK);
        ResetGameContext();

        MapInfo mapinfo = GameSingleton.Instance.GetMapInfo();
        if (mapinfo.GetMultiMode() == MultiMode.Online)
        {
            gs.StartOnlineGame(gs.saveData.m_OptionsInfo.nSelectedProfile, false);
        }
        else
        {
            gs.LoadScene("Map");
        }
    }

    /// <summary>
    /// Closes the profile popup, makes the back key quit again and enables the freemium buttons.
    /// </summary>
    public void OnPopupCrossButton()
    {
        PlaySfx((int)SOUNDS.S_BACK);
        if (m_popupPanel != null)
        {
            m_popupPanel.Dismiss();
        }
        GameSingleton.Instance.OnBackPressed = OnQuitButton;
        EnableFreemiumButtons(true);
    }

    /// <summary>
    /// In freemium, LaunchMap runs as the callback of a 10 second wait popup instead of at once.
    /// </summary>
    private void OnPopupYesButton()
    {
        if (GameSingleton.IsFreemiumVersion())
        {
            GameSingleton.Instance.ShowTempoPopup("str_free_wait_01", 10.0f, LaunchMap);
        }
        else
        {
            LaunchMap();
        }
    }

    /// <summary>
    /// After the overwrite is confirmed, the multiplayer range opens the mode panel and the solo
    /// range starts a Solo game at once.
    /// </summary>
    private void OnConfirmValidateButton()
    {
        PlaySfx((int)SOUNDS.S_OK);
        if (m_confirmPanel != null)
        {
            m_confirmPanel.Dismiss();
        }
        if (m_nProfileStartId > 0)
        {
            if (m_MultiPanel != null)
            {
                m_MultiPanel.BringIn();
            }
            GameSingleton.Instance.OnBackPressed = OnMultiCancel;
        }
        else
        {
            NewGame(MultiMode.Solo);
        }
    }

    /// <summary>
    /// Marks the next scene as entered from the menu, with start date 0 and the dirty-game flag
    /// cleared.
    /// </summary>
    private void ResetGameContext()
    {
        GameSingleton gs = GameSingleton.Instance;
        gs.gameContext.m_FromScene   = SceneFrom.From_Menu;
        gs.gameContext.m_nStartDate  = 0; 
        gs.m_bDirtyGame              = false;
    }

    /// <summary>
    /// Returns from the overwrite confirmation to the profile popup and hands the back key back to
    /// it.
    /// </summary>
    private void OnConfirmCancelButton()
    {
        if (m_confirmPanel != null)
        {
            m_confirmPanel.Dismiss();
        }
        if (m_popupPanel != null)
        {
            m_popupPanel.BringIn();
        }
        GameSingleton.Instance.OnBackPressed = OnPopupCrossButton;
    }

    /// <summary>
    /// Returns from the multiplayer panel to the profile popup; the overload without parameters
    /// exists because OnBackPressed takes no argument.
    /// </summary>
    private void OnMultiCancel(IUIObject obj)
    {
        if (m_MultiPanel != null)
        {
            m_MultiPanel.Dismiss();
        }
        if (m_popupPanel != null)
        {
            m_popupPanel.BringIn();
        }
        GameSingleton.Instance.OnBackPressed = OnPopupCrossButton;
    }

    private void OnMultiCancel()
    {
        OnMultiCancel(null);
    }

    /// <summary>
    /// Three cases: a slot with a save asks for overwrite confirmation, an empty slot in the
    /// multiplayer range opens the mode panel, and an empty solo slot starts a Solo game at once.
    /// </summary>
    private void OnPopupNewButton()
    {
        GameSingleton gs = GameSingleton.Instance;

        PlaySfx((int)SOUNDS.S_OK);

        if (gs.IsSavedGame())
        {
            if (m_popupPanel != null)
            {
                m_popupPanel.Dismiss();
            }
            if (m_confirmPanel != null)
            {
                m_confirmPanel.BringIn();
            }
            GameSingleton.Instance.OnBackPressed = OnConfirmCancelButton;
        }
        else if (m_nProfileStartId > 0)
        {
            if (m_popupPanel != null)
            {
                m_popupPanel.Dismiss();
            }
            if (m_MultiPanel != null)
            {
                m_MultiPanel.BringIn();
            }
            GameSingleton.Instance.OnBackPressed = OnMultiCancel;
        }
        else
        {
            NewGame(MultiMode.Solo);
        }
    }

    /// <summary>
    /// SetNewGame runs before the map info is fetched and given the mode, then the Settings scene
    /// loads.
    /// </summary>
    private void NewGame(MultiMode multi)
    {
        GameSingleton gs = GameSingleton.Instance;

        gs.SetNewGame();
        ResetGameContext();

        MapInfo mapinfo = GameSingleton.Instance.GetMapInfo();
        mapinfo.SetMultiMode(multi);
        gs.LoadScene("Settings");
    }

    /// <summary>
    /// Goes through the Loading scene, which reads sNextScene to find its target.
    /// </summary>
    private void OnSuccessButton()
    {
        GameSingleton.Instance.sNextScene = "Success";
        PlaySfx((int)SOUNDS.S_OK);
        Application.LoadLevel("Loading");
    }

    private void OnOptionsButton()
    {
        GameSingleton instance = GameSingleton.Instance;
        PlaySfx((int)SOUNDS.S_OK);
        instance.gameContext.m_FromScene = SceneFrom.From_Menu;
        instance.LoadScene("Options");
    }

    private void OnQuitButton()
    {
        Debug.Log("QUIT");

        PlaySfx((int)SOUNDS.S_QUIT);
        Application.Quit();
    }

    private void OnFreemiumBtn(IUIObject obj)
    {
        GameSingleton.Instance.OpenInAppPopup(true);
    }

    /// <summary>
    /// Stores 1 under the FreemiumVersion key and switches back to the freemium layout, help mask
    /// and banner, swapping which freemium button is visible.
    /// </summary>
    private void OnRestoreFreemiumBtn(IUIObject obj)
    {
        PlayerPrefs.SetInt("FreemiumVersion", (int)1);
        m_bFreemiumVersion = true;
        
        UpdateLayoutForFreemium(true);
        GameSingleton.Instance.SetHelpMask(63);
        Lorledor_AdManager.createAlternateBanner(true);

        if (m_FreemiumBtn != null)
        {
            m_FreemiumBtn.gameObject.SetActiveRecursively(true);
        }
        if (m_FreemiumBtn2 != null)
        {
            m_FreemiumBtn2.gameObject.SetActiveRecursively(false);
        }
    }
    
    /// <summary>
    /// Clears the back action while the online popup is shown.
    /// </summary>
    private void OnOnlineBtn(IUIObject obj)
    {
        GameSingleton.Instance.OnBackPressed = null;
        if (m_OnlinePopup != null)
        {
            m_OnlinePopup.ShowHide(true);
        }
    }

    /// <summary>
    /// The button data holds the MultiMode set in Start: Local for the hotseat button, Online for
    /// m_MultiLocalBtn.
    /// </summary>
    void OnMultiLaunch(IUIObject obj)
    {
        MultiMode mode = (MultiMode)((int)obj.Data);       
        MapInfo mapinfo = GameSingleton.Instance.GetMapInfo();
        mapinfo.SetMultiMode(mode);
        NewGame(mode);
    }

    /// <summary>
    /// Logs the name and view id of each NetworkView found through Resources.FindObjectsOfTypeAll.
    /// </summary>
    void TraceNetworkView()
    {
        NetworkView[] objects = Resources.FindObjectsOfTypeAll(typeof(NetworkView)) as NetworkView[];
        foreach (NetworkView nv in objects)
        {
            Debug.Log("#### NV : "+nv.name+" ID : "+nv.viewID);
        }
    }

    /// <summary>
    /// Freemium lifts the three popup buttons to y -270 instead of -300 and sets the confirm
    /// panel's bring-in vector y to 100 instead of 0.
    /// </summary>
    void UpdateLayoutForFreemium(bool bIsFreemium)
    {
        ChangeButtonFreemiumPosition(m_continueBtn, bIsFreemium);
        ChangeButtonFreemiumPosition(m_cancelBtn, bIsFreemium);
        ChangeButtonFreemiumPosition(m_newBtn, bIsFreemium);
        if (m_confirmPanel != null)
        {
            EZTransition trans = m_confirmPanel.GetTransition(UIPanelManager.SHOW_MODE.BringInForward);
            trans.animParams[0].vec = new Vector3(0.0f,bIsFreemium?100.0f:0.0f,10.0f);
        }
    }

    void ChangeButtonFreemiumPosition(UIButton Btn, bool bIsFreemium)
    {
        if (Btn != null)
        {
            Vector3 v3Pos = Btn.transform.localPosition;
            v3Pos.y = (bIsFreemium)?-270.0f:-300.0f;
            Btn.transform.localPosition = v3Pos;
        }
    }

    /// <summary>
    /// Enables or disables the freemium button and the Tallaria group together.
    /// </summary>
    void EnableFreemiumButtons(bool bEnable)
    {
        Tools.EnableBtn(m_FreemiumBtn, bEnable);
        if (m_TallariaGroup != null)
        {
            m_TallariaGroup.Enable(bEnable);
        }
    }
}
