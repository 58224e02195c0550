/*
 * Drives an on-screen message popup with an OK button and an optional cancel button. SetText and
 * OpenYesNoPopup set the message and then size the collider and panel around the text and the
 * buttons. In an offline game a press calls the matching delegate at once; in an online game the
 * press goes to GameSingleton.CheckOnePressOnInfoPopup and the buttons are hidden, and a marker
 * may show which side pressed. WaitBeforeActive can keep the OK button disabled behind a
 * TempoJauge timer, which the freemium button pauses while the in-app popup is open and which
 * OnInAppReturn resumes or ends.
 */
using UnityEngine;
using System;

//---------------------------------------------------------------------------------------
// Multi Click
[System.Serializable]
public class MultiClickInfo
{
	public 	GameObject		BoxGroup;
	public 	PackedSprite	TooglePs;
	public 	SpriteText		Label;

	/// <summary>
	/// bIsClient is true when the presser is the client side. With the server on the north side, a
	/// client press plays animation 1 and a server press plays 0; with the server on any other side
	/// the two are swapped.
	/// </summary>
	public void ShowMultiInfo(bool bIsMe)
		{
			if(BoxGroup != null)
			{
				BoxGroup.SetActiveRecursively(true);
				if(TooglePs != null)
				{
					GameSingleton	GameInstance	= GameSingleton.Instance;
					bool bIsClient					= (bIsMe == GameInstance.m_bClientGame);
					int iAnim						= 0;

					if(!bIsClient)
						iAnim						= GameInstance.gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North ? 0 : 1;
					else
						iAnim						= GameInstance.gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North ? 1 : 0;

					TooglePs.PlayAnim(iAnim);
				}
			}
		}
}

//---------------------------------------------------------------------------------------
public class InfoPopup : MonoBehaviour 
{
	public 	SpriteText							m_InfoText;				
	public 	BoxCollider							m_BoxCollider;		
	public 	PanelSkin							m_PanelSkin;
	public 	UIActionBtn							m_PopupButton;
	public 	UIActionBtn							m_CancelButton;
	public 	DelegateOnInfoBtnPress				OnInfoPopDlg;
	public  DelegateOnInfoBtnPress				OnCancelInfoPopDlg;
	public 	bool								m_bShowAtStart              = true;
	public 	bool								m_bShowBtnStart              = true;
	public 	PopupType							m_PopType;			
	public 	MultiClickInfo						m_MultiClickInfo;
	// Tempo Before select btn available /////////////////////////////////////////////
	public  TempoJauge							m_TempoJauge;
	public	GameObject							m_FreemiumParentGameObject;
	public 	UIActionBtn							m_FreemiumBtn;
	/// <summary>
	/// Vector3.zero means the freemium button's own position has not been captured yet.
	/// </summary>
	private	Vector3								m_InitialFreemiumBtnPosition = Vector3.zero;
	private	bool								m_bIsJauge              	 = false;
	///////////////////////////////////////////////////////////////////////////
	
	
	//-----------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		// Wires the OK, cancel and freemium buttons to their handlers before any visibility
		// change.
		Tools.SetBtnDelegate(m_PopupButton,OnPress,null);
		Tools.SetBtnDelegate(m_CancelButton,OnCancel,null);
		Tools.SetBtnDelegate(m_FreemiumBtn,OnFreemiumBtn,null);
		
		ShowHide(m_bShowAtStart);
		ShowOkButton(m_bShowBtnStart);	
		
		// The cancel button is hidden at start only when the buttons are hidden at start;
		// otherwise its visibility is left to ShowHide and the text setters.
		if(!m_bShowBtnStart)
		{
			ShowCancelButton(m_bShowBtnStart);
		}
	}
	
	//-----------------------------------------------------------------------------------------------
	void Update () 
	{
		// TempoJauge.Update returning false ends the wait and re-enables the OK button.
		if(m_bIsJauge && m_TempoJauge != null)
		{
			if(m_TempoJauge.Update() == false)
			{
				StopJauge();
			}
		}
	}
	
	// Stop Jauge
	//-----------------------------------------------------------------------------------------------
	private void StopJauge()
	{
		m_bIsJauge = false;
		Tools.SetButtonStateAndTextActive(m_PopupButton, true);
	}
	
	//-----------------------------------------------------------------------------------------------
	void OnDestroy()
	{
		m_InfoText      = null;
		m_BoxCollider   = null;
		m_PanelSkin     = null;
		m_PopupButton   = null;
		OnInfoPopDlg    = null;
		if(gameObject != null)
		{
			GameObject.Destroy(gameObject);
		}
	}
	
	// Text
	//-----------------------------------------------------------------------------------------------
	public void SetTextAlignement(SpriteText.Alignment_Type Alignment)
{
	  m_InfoText.SetAlignment(Alignment);
	}
	//-----------------------------------------------------------------------------------------------
		public void SetTextId(string sId)
		{
			m_PopType = PopupType.Pop_Ok;
			LangManager	LangInstance        = LangManager.GetInstance();
			SetText(LangInstance.GetString(sId));
		}
	
	//-----------------------------------------------------------------------------------------------
	public void SetText(string sText)
	{
          bool isiphone3Gs = false;
		// Text containing '#' is passed through Tools.DecodeText before display.
		if(sText.Contains("#"))
		{       
			sText = Tools.DecodeText (sText);
		}
		m_PopType = PopupType.Pop_Ok;
		if(m_InfoText != null)
		{
			//Set sentence
			if(isiphone3Gs)
			{
				AssetHolder         AssetHolderInstance = GameSingleton.Instance.AssetHolder;
				m_InfoText.SetFont(AssetHolderInstance.Font3GS,AssetHolderInstance.Font3GSMat);
				m_InfoText.maxWidth = 700;//HARDCODING
			}
			m_InfoText.pixelPerfect = true;
			LangManager	LangInstance        = LangManager.GetInstance();
			
			LangInstance.SetText(m_InfoText,sText);
			if(m_BoxCollider != null)
			{
				// Height is the displayed line count times character size times vertical scale,
				// rounded: 3 lines of size 20 at scale 1 give 60.
				float				fYSize	            = Mathf.RoundToInt(m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y);
				if(isiphone3Gs)
				{
					fYSize *=1.2f;
				}
				Vector3             TransfPos;
				if(m_PopupButton != null)
				{
					// Room for the button is added as twice its height, and the button sits one
					// height above the bottom edge: with height 40 the size 60 becomes 140 and the
					// button y becomes -70 + 40 = -30.
					fYSize +=m_PopupButton.height *2f;
					TransfPos                   = m_PopupButton.transform.localPosition;
					TransfPos.y                 = -fYSize / 2 + m_PopupButton.height;
					TransfPos.x                 = 0f;
					TransfPos.z                 = -1f;
					m_PopupButton.transform.localPosition   = TransfPos;
					m_InfoText.transform.localPosition      = new Vector3(0f, m_PopupButton.height, -1f);
					
				}
				//Position Freemiumbutton
				if(m_FreemiumParentGameObject != null)
				{
					Vector3             Position;
					// The freemium group sits 45 units above the bottom edge, y = -25 for a height
					// of 140.
					Position                    = new Vector3(0, (-fYSize / 2) + (45), -1.0f);
					m_FreemiumParentGameObject.transform.localPosition = Position;
				}
				// Width is 1.5 times the text width, capped at maxWidth: text 300 wide with
				// maxWidth 600 gives 450.
				float				fXSize	            = Mathf.Min(m_InfoText.maxWidth, m_InfoText.TotalWidth * 1.5f);
				//check multiclickpos
				if(m_MultiClickInfo != null && m_MultiClickInfo.BoxGroup != null)
				{
					// The multi-click marker goes to the lower-left corner, inset by 10 and 15:
					// (-215, -55) for a 450 x 140 box.
					m_MultiClickInfo.BoxGroup.transform.localPosition = new Vector3(-fXSize / 2 + 10, (-fYSize / 2) + (15), -1.0f);
				}
				
				m_BoxCollider.size              = new Vector3(fXSize,fYSize,m_BoxCollider.size.z);
				if(m_PanelSkin != null)
				{
					Vector3     vPanelSize      = m_PanelSkin.GetSize();
					vPanelSize.x                = fXSize;
					vPanelSize.y                = fYSize;
					m_PanelSkin.SetSize(vPanelSize);
					m_PanelSkin.Skin();
				}
			}
		}
		// A plain message always ends with the OK button shown and the cancel button hidden.
		activateButton(true);
		ShowCancelButton(false);
	}
	
	//-----------------------------------------------------------------------------------------------
	public void OpenYesNoPopupWithTxtId(string sTextId)
	{
		LangManager	LangInstance        = LangManager.GetInstance();
		OpenYesNoPopup(LangInstance.GetString(sTextId));
	}
	
	//-----------------------------------------------------------------------------------------------
	public void OpenYesNoPopup(string sText)
	{
		bool isiphone3Gs = false;
		// Yes/no layout places the OK button 3/5 of its width left of centre and the cancel button
		// 3/5 of its width right of centre: a width of 100 puts them at -60 and +60.
		m_PopType = PopupType.Pop_YesNo;
		if(m_InfoText != null)
		{
			//Set sentence
			if(isiphone3Gs)
			{
				AssetHolder         AssetHolderInstance = GameSingleton.Instance.AssetHolder;
				m_InfoText.SetFont(AssetHolderInstance.Font3GS,AssetHolderInstance.Font3GSMat);
				m_InfoText.maxWidth = 700;	//HARDCODING
			}
			LangManager	LangInstance        = LangManager.GetInstance();
			LangInstance.SetText(m_InfoText,sText);
			if(m_BoxCollider != null)
			{
				float				fYSize	        = Mathf.RoundToInt(m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y);
				if(isiphone3Gs)
				{
					fYSize *= 1.2f;
				}
				Vector3             TransfPos;
				if(m_PopupButton != null)
				{
					fYSize +=m_PopupButton.height *2f;
					TransfPos               = m_PopupButton.transform.localPosition;
					TransfPos.y             = -fYSize / 2 + m_PopupButton.height;
					TransfPos.x             = -m_PopupButton.width * 3f/5f;
					TransfPos.z             = -1f;
					m_PopupButton.transform.localPosition   = TransfPos;
					m_InfoText.transform.localPosition      = new Vector3(0f, m_PopupButton.height, -1f);
				}
				
				if(m_CancelButton != null)
				{
					TransfPos               = m_CancelButton.transform.localPosition;
					TransfPos.y             = -fYSize / 2 + m_CancelButton.height;
					TransfPos.x             = m_CancelButton.width * 3f/5f;
					TransfPos.z             = -1f;
					m_CancelButton.transform.localPosition  = TransfPos;
					ShowCancelButton(true);
				}
				
                // Width is at least 2.4 button widths so the two side-by-side buttons fit: 240 for
                // buttons 100 wide, even if the text is narrower.
                float				fXSize	        = Mathf.Max(m_PopupButton.width*2.4f,Mathf.Min(m_InfoText.maxWidth, m_InfoText.TotalWidth * 1.5f));
                if(m_MultiClickInfo != null && m_MultiClickInfo.BoxGroup != null)
                {
                    m_MultiClickInfo.BoxGroup.transform.localPosition = new Vector3(-fXSize / 2 + 10, (-fYSize / 2) + (15), -1.0f);
                    
                }
                m_BoxCollider.size      = new Vector3(fXSize, fYSize, m_BoxCollider.size.z);
                if(m_PanelSkin != null)
                {
                    Vector3     vPanelSize  = m_PanelSkin.GetSize();
                    vPanelSize.x            = fXSize;
                    vPanelSize.y            = fYSize;
                    m_PanelSkin.SetSize(vPanelSize);
                    m_PanelSkin.Skin();
                }
				
                activateButton(true);
			}
		}
	}
	//-----------------------------------------------------------------------------------------------
	public void ShowHide(bool bShow)
	{				
		// Stored so that the next Start call, and any reader of this field, sees the current
		// visibility.
		m_bShowAtStart = bShow;
		if(bShow == true)
		{
			// When shown, the popup is attached to the object named "Main Camera" if one exists.
			GameObject		Cam	= GameObject.Find("Main Camera");
			if(Cam != null)
				Tools.SetParentCamera(gameObject, Cam);
		}
		
		// The whole hierarchy is toggled first; the steps below then hide the parts that must stay
		// hidden even when the popup is shown.
		gameObject.SetActiveRecursively(bShow);
		
		switch(m_PopType)
		{
		case PopupType.Pop_Ok:
			ShowCancelButton(false);
			break;
		default:
			break;
		}
		// The multi-click marker is always hidden here and only appears through ShowMultiInfo
		// after a press.
		if(m_MultiClickInfo.BoxGroup != null)
		    m_MultiClickInfo.BoxGroup.SetActiveRecursively(false);
		
		if(m_FreemiumParentGameObject != null)
		{
			// The freemium group stays visible only while the timer is running.
			m_FreemiumParentGameObject.SetActiveRecursively(m_bIsJauge);
		}
	}
	
	//-----------------------------------------------------------------------------------------------
	private void ShowCancelButton(bool bShow)
	{
		if(m_CancelButton != null)
		{
			m_CancelButton.gameObject.SetActiveRecursively(bShow);
		}
	}
	//-----------------------------------------------------------------------------------------------
	private void ShowOkButton(bool bShow)
	{
		// Records the current OK-button visibility, which WaitBeforeActive later checks.
		m_bShowBtnStart = bShow;
		if(m_PopupButton != null)
		{
			m_PopupButton.gameObject.SetActiveRecursively(bShow);
			
			// While the timer runs, the button is shown but kept disabled.
			if(m_bIsJauge == true)
				Tools.SetButtonStateAndTextActive(m_PopupButton, false);
		}
		
	}
	//-----------------------------------------------------------------------------------------------
	public void OnPress (IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
            
        GameSingleton	Instance	= GameSingleton.Instance;
        // Online, the press is handed to GameSingleton and both buttons are hidden so the popup
        // cannot be pressed twice; the delegates are not called here.
        if(Instance.m_bIsOnlineGame)
		{
            ManageMultiInfoClick();

            Instance.CheckOnePressOnInfoPopup(true);	
            activateButton(false);
		}
		else
        {
            // Offline, the confirm delegate runs at once.
            PlayPressAction(true);
        }
	}
	
	//-----------------------------------------------------------------------------------------------
	public void OnCancel(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false);
		
		GameSingleton	Instance	= GameSingleton.Instance;
		if(Instance.m_bIsOnlineGame)
		{
            ManageMultiInfoClick();

            Instance.CheckOnePressOnInfoPopup(false);
            activateButton(false);
		}
        else
        {
            // Offline, the cancel delegate runs at once.
            PlayPressAction(false);
        }
	}
	
	// Buttons
	//-----------------------------------------------------------------------------------------------
	public void activateButton(bool bActive)
	{
		// The OK button goes through ShowOkButton so the timer's disabled state is applied again.
		if(m_PopupButton != null)
			ShowOkButton(bActive);
		if(m_CancelButton != null)
			m_CancelButton.gameObject.SetActiveRecursively(bActive);
	}
	
	//-----------------------------------------------------------------------------------------------
	public void PlayPressAction(bool bConfirm)
	{
		if(bConfirm)
		{
			if(OnInfoPopDlg != null)
			{
				OnInfoPopDlg();
			}
		}
		else
		{
			if(OnCancelInfoPopDlg != null)
			{
				OnCancelInfoPopDlg();
			}
		}
	}
    //-----------------------------------------------------------------------------------------------
	public void ManageMultiInfoClick()
	{
        GameSingleton	Instance	= GameSingleton.Instance;
		// The local press marker is shown only when GetPressToMaskPopup does not return 1, and the
		// pending multi-click info flag is then cleared.
		if(Instance.GetPressToMaskPopup() != 1)
		{
            ShowMultiInfo(true);
            Instance.m_NetLvlLoad.SetInfoMultiClick(false);
        }
    }

    //-----------------------------------------------------------------------------------------------
	public void ShowMultiInfo(bool bIsMe)
	{
		if(m_MultiClickInfo.BoxGroup != null)
		{
			m_MultiClickInfo.BoxGroup.SetActiveRecursively(true);
			if(m_MultiClickInfo.TooglePs != null)
			{
				GameSingleton	GameInstance	= GameSingleton.Instance;
				// Same side-to-animation mapping as MultiClickInfo.ShowMultiInfo, applied to this
				// popup's m_MultiClickInfo.
				bool bIsClient					= (bIsMe == GameInstance.m_bClientGame);
				int iAnim						= 0;
				
				if(!bIsClient)
					iAnim						= GameInstance.gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North ? 0 : 1;
				else
					iAnim						= GameInstance.gameContext.m_NetInfo.GetServerSide() == ARMY_SIDE.AS_North ? 1 : 0;
				
				m_MultiClickInfo.TooglePs.PlayAnim(iAnim);
			}
		}
	}
	
	//-----------------------------------------------------------------------------------------------
	public void ChangeBtnText(string sTxt, int nButton)
	{
		TranslationScript	TextBtn	        = null;
		// nButton 0 selects the OK button; any other value, or 0 when there is no OK button,
		// selects the cancel button.
		if(nButton == 0 && m_PopupButton != null)
		{
			TextBtn							= m_PopupButton.gameObject.GetComponentInChildren<TranslationScript>();
		}
		else if(m_CancelButton != null)
		{
			TextBtn		                	= m_CancelButton.gameObject.GetComponentInChildren<TranslationScript>();
		}
		if(TextBtn != null)
		{
			TextBtn.TextID                  = sTxt;
		}
	}
	
	//-----------------------------------------------------------------------------------------------
	public void WaitBeforeActive(float fWaitTime)
	{
		// The timer is set up only when the OK button is meant to be shown or is active.
		if(m_bShowBtnStart || m_PopupButton.gameObject.active == true)
		{   
			if(m_TempoJauge != null)
			{   
				m_FreemiumParentGameObject.SetActiveRecursively(true);
				// Set button deactivated
				m_bIsJauge = true;
				Tools.SetButtonStateAndTextActive(m_PopupButton, false);
				
				// Start anim jauge
				m_TempoJauge.Start(fWaitTime);
				
				// Modify Position 
				if(m_InitialFreemiumBtnPosition == Vector3.zero)
				{
					m_InitialFreemiumBtnPosition = m_FreemiumBtn.transform.localPosition;
				}
				
				// The OK button moves to the freemium button's place, shifted by the group's y and
				// brought to z = -1. The freemium button is then centred at x = 0 on its own z,
				// 0.9 of its scaled height below that spot. Initial (50, 10, -2) with group y -25
				// and height 40 gives the OK button (50, -15, -1) and the freemium button (0, -26,
				// -2).
				Vector3 vFreePos = m_InitialFreemiumBtnPosition;
				float fFreemiumZ = vFreePos.z;
				vFreePos.z = -1.0f;
				vFreePos.y = vFreePos.y + m_FreemiumParentGameObject.transform.localPosition.y;
				m_PopupButton.transform.localPosition = vFreePos;
				
				vFreePos.x = 0.0f;
				vFreePos.z = fFreemiumZ;
				vFreePos.y = vFreePos.y - m_FreemiumParentGameObject.transform.localPosition.y;
				
				vFreePos.y = vFreePos.y - (m_FreemiumBtn.height * m_FreemiumBtn.transform.localScale.y * 0.9f);
				m_FreemiumBtn.transform.localPosition = vFreePos;
			}
		}
	}
	
	//-----------------------------------------------------------------------------------------------
	private void OnInAppReturn()
	{
		Debug.Log("##### OnInAppReturn ? ");
		GameSingleton gameInstance = GameSingleton.Instance;
		// If the game is still the freemium version on return, the timer resumes; otherwise the
		// wait ends at once, and an online client reports its new freemium state.
		if(GameSingleton.IsFreemiumVersion())
		{
			m_bIsJauge = true;
			m_TempoJauge.Resume();
		}
		else
		{
			Debug.Log("##### Stop jauge no ? ");
			StopJauge();
			
			// send message of net freemium state
			if(gameInstance.m_bIsOnlineGame && gameInstance.m_bClientGame)
			{
				gameInstance.m_NetLvlLoad.SendClientFreemiumState();
			}
		}
	}
	
	//-----------------------------------------------------------------------------------------------
	private void OnFreemiumBtn(IUIObject obj)
	{
		// The timer is paused while the in-app popup is open, and OnInAppReturn decides whether it
		// resumes.
		m_bIsJauge = false;
		m_TempoJauge.Pause();

		GameSingleton.Instance.OpenInAppPopup(false, OnInAppReturn);
	}
}
