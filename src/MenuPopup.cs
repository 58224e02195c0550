/*
 * Builds and runs the pause menu for the map scene. InitForMapScene adds labelled buttons through
 * AddButton, which clones the prefab, parents it under the popup, sets its click delegate and text
 * ID, then calls Resize to restack every row and fit the collider and panel skin. Click handlers
 * play a button sound and act through the MapSpec given to SetMapSpec; in networked games they
 * also notify the other player. Start hides the popup, and ShowHide resets button availability,
 * which IsMeTheOwner combines with the active state.
 */
using UnityEngine;

public class MenuPopup : MonoBehaviour
{
	public UIActionBtn MenuButtonPrefab;
		
	public SpriteText MenuTitle;
	
	public BoxCollider m_BoxCollider;
	
	public PanelSkin m_PanelSkin;
	
	MapSpec m_MapSpec = null;
	
	bool m_bIsBtnAvailable = false;
	
	UIActionBtn[] m_BtnArray = new UIActionBtn[0];
	
	// Use this for initialization
	void Start ()
	{
		// The popup starts hidden, so buttons added later are deactivated by the check at the end
		// of AddButton.
		ShowHide(false);
	}
	
	public void InitForMapScene()
	{
		AddButton ("str_battle_popmenu_btn_continue", 	new EZValueChangedDelegate(OnResume));
		AddButton ("str_battle_popmenu_btn_options", 	new EZValueChangedDelegate(OnOptions));
		AddButton ("HLP_Menu", 							new EZValueChangedDelegate(OnTuto));
		AddButton ("str_battle_popmenu_btn_quit", 		new EZValueChangedDelegate(OnQuit));
		
        GameSingleton gSingle  = GameSingleton.Instance;
        // Debug buttons are shown when no game settings object exists.
        bool bIsDebug = true;
        if (gSingle.m_GameSetting != null)
        {
            bIsDebug = gSingle.m_GameSetting.bIsDebugMenu;
        }

        if (bIsDebug)
        {
            AddButton("str_dbgmenu_battle", new EZValueChangedDelegate(OnBattle));
            AddButton("str_dbgmenu_fort", new EZValueChangedDelegate(OnFort));
            AddButton("str_dbgmenu_train", new EZValueChangedDelegate(OnTrain));
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void OnDestroy()
	{
		MenuButtonPrefab = null;
		MenuTitle = null;
		m_BoxCollider = null;
		m_PanelSkin = null;
		m_MapSpec = null;
		// Destroys the GameObject of each button this popup instantiated, skipping null slots.
		if (null != m_BtnArray)
		{
			for (int i=0 ; i < m_BtnArray.Length; i++)
			{
				if (null != m_BtnArray[i])
				{
					GameObject.Destroy(m_BtnArray[i].gameObject);
					m_BtnArray[i] = null;
				}
			}
			m_BtnArray = null;
		}
	}
	
	public void SetButtonAvailable(bool bIsAvailable)
	{
		m_bIsBtnAvailable = bIsAvailable;
		// Only changes the control state of each button; the popup's active state is left as it
		// is.
		for (int i=0;i<m_BtnArray.Length;i++)
			m_BtnArray[i].SetControlState(bIsAvailable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
	}
	
	public void ShowHide(bool bIsShow)
	{
		gameObject.SetActiveRecursively(bIsShow);
		// Showing or hiding always resets availability to true, whatever SetButtonAvailable set
		// before.
		m_bIsBtnAvailable = true;
	}
	
	public void AddButton(string sTxtId, EZValueChangedDelegate del)
	{
		if (null != MenuButtonPrefab)
		{
			UIActionBtn newBtn = Instantiate(MenuButtonPrefab) as UIActionBtn;
			// Reparenting through transform.parent keeps the world transform, which can change
			// localScale, so the prefab's scale is saved here and put back after.
			Vector3 vTempScale		= newBtn.transform.localScale;
			newBtn.gameObject.transform.parent	= gameObject.transform;
			newBtn.transform.localScale		= vTempScale;
			
			newBtn.SetValueChangedDelegate(del);
			TranslationScript txt = newBtn.gameObject.GetComponentInChildren<TranslationScript>();
			if (null != txt)
			{
				txt.m_sTextID = sTxtId;
			}
			
			// Add this button reference to array
			int iNewSize = m_BtnArray.Length;
			// The array grows by one per added button, and Resize then lays out every row again.
			System.Array.Resize<UIActionBtn>(ref m_BtnArray, iNewSize+1);
			m_BtnArray[iNewSize] = newBtn;
			Resize();
			
			// Keeps a button added while the popup is hidden from showing on its own.
			if (!gameObject.active)
				newBtn.gameObject.SetActiveRecursively(false);
		}
	}
	
	public void Resize()
	{
		Vector3 vButtonLocation = Vector3.zero;
		if (m_BtnArray.Length > 0)
		{
			float fBtnHeight = m_BtnArray[0].height;
			float fMargin = 1.3f;
			float fRowCount = m_BtnArray.Length;
			if (null != MenuTitle)
				fRowCount++;
			
			// Centres the stack on the local origin: with 4 buttons plus a title (fRowCount 5) and
			// button height 10, the first row sits at 4*10*1.3/2 = 26, and each row steps down 13.
			vButtonLocation.y = (fRowCount-1) * fBtnHeight*fMargin/2;
			// A z of -10 places the rows in front of the panel at z 0.
			vButtonLocation.z = -10.0f;
			
			if (null != MenuTitle)
			{
				MenuTitle.transform.localPosition = vButtonLocation;
				vButtonLocation.y -= fMargin*fBtnHeight;
			}
			
			for (int i=0;i<m_BtnArray.Length;i++)
			{
				m_BtnArray[i].gameObject.transform.localPosition = vButtonLocation;
				
				vButtonLocation.y -= fMargin*fBtnHeight;
			}
			
			if (null != m_BoxCollider)
			{
				// Calibrate the size of the panel
				float fPanelH = fBtnHeight * fMargin * fRowCount;
				// Taking the larger of the two widths means the collider never becomes narrower
				// than it already is.
				float fPanelW = Mathf.Max(m_BtnArray[0].width*fMargin, m_BoxCollider.size.x);
				m_BoxCollider.size = new Vector3(fPanelW, fPanelH, m_BoxCollider.size.z);
				
				if (null != m_PanelSkin)
				{
					Vector3 vSkinSize = m_PanelSkin.GetSize();
					vSkinSize.y = fPanelH;
					vSkinSize.x = fPanelW;
					m_PanelSkin.SetSize(vSkinSize);
					m_PanelSkin.Skin();
				}
			}
		}
	}
	
	public void SetMapSpec(MapSpec map) { m_MapSpec = map; }
	
	public void OnResume(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		if (null != m_MapSpec)
		{
			m_MapSpec.Resume();
			// Resuming locally comes first; only networked games send the resume message.
			if (m_MapSpec.m_NetBehavior != NetworkBehavior.None)
			{// Tell the other player that the battle has resumed.
				m_MapSpec.m_NetInterface.OnMenuResume();
			}
				
		}
	}
	
	public void OnTuto(IUIObject obj)
	{
		// OnResume also plays the button sound, so choosing this button plays it twice.
		OnResume(null);
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		if (null != m_MapSpec)
		{
			m_MapSpec.OnTuto();
		}
	}
	
	public void OnOptions(IUIObject obj)
	{
		// A client only forwards the request to the host and does not load the Options scene
		// itself.
		if(m_MapSpec.m_NetBehavior == NetworkBehavior.Client)
		{
			// Tell the host that the client has asked for options.
			m_MapSpec.m_NetInterface.OnMenuOptions();
		}
		else
		{
			m_MapSpec.CheckSaveBeforeExit();
			MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
			
			GameSingleton gSingle  = GameSingleton.Instance;
			gSingle.gameContext.m_FromScene = SceneFrom.From_Map;
			if (gSingle.m_bIsOnlineGame)
				gSingle.LoadNetworkScene("Options");
			else
				gSingle.LoadScene("Options");
		}
	}
	
	public void OnQuit(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		if (m_MapSpec.m_NetBehavior != NetworkBehavior.Client)
		{	// If this isn't the client's quit game, the message is tossed.
			// If we process it here, the loop continues forever.
			m_MapSpec.CheckSaveBeforeExit();
		}
		
		// Both host and client notify the other side before the popup hides and the Title scene
		// loads.
		if (m_MapSpec.m_NetBehavior != NetworkBehavior.None)
		{
			m_MapSpec.m_NetInterface.OnMenuQuit();
		}
		OnMenuQuit();
	
		GameSingleton gSingle  = GameSingleton.Instance;
		// Online games close the UDP connection before the Title scene is loaded.
		if (gSingle.m_bIsOnlineGame)
			gSingle.m_UDPServer.Disconnect();
		gSingle.LoadScene("Title");
	}
	
	/// <summary>
	/// Parameterless overload that forwards null as the clicked object.
	/// </summary>
	void OnQuit() { OnQuit(null); }
	
	public void OnMenuQuit()
	{
		ShowHide(false);
	}
	
	public void OnBattle(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		m_MapSpec.LaunchBattle(-1, Random.Range(0,25), false, -1);
		// Each debug launcher hides the popup after starting its attack.
		ShowHide(false);
	}
	
	public void OnFort(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		m_MapSpec.LaunchFortAttack(-1, -1, -1);
		ShowHide(false);
	}
	
	public void OnTrain(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		m_MapSpec.LaunchTrainAttack(true);
		ShowHide(false);
	}
	
	
	public bool IsMeTheOwner()
	{
		// True only while the popup is active and availability has not been turned off.
		return gameObject.active && m_bIsBtnAvailable;
	}
	
}
