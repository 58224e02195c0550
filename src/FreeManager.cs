/*
 * Owns one timed "tempo" popup and one in-app purchase popup, created from prefabs in Awake and
 * recreated when missing. ShowTempoPopup starts the timer popup and wires its buy button to
 * OnTempoPurchaseBtn, which pauses the timer and opens the purchase popup. When that popup
 * returns, OnInAppTempoReturn resumes the timer in the freemium version and closes it otherwise.
 * In online client games these steps go through the network level loader instead of the local
 * callbacks. GetAddTime and ResetTimer keep per-side move counters in the map info.
 */
using UnityEngine;

public class FreeManager : MonoBehaviour 
{
	
	public FreePopupTempo FreePopupTempoPrefab = null;
	public InAppPopup	  InAppPopPrefab = null;
	
	private FreePopupTempo m_FreePopupTempo = null;
	private InAppPopup	   m_InAppPop = null;
	
	/// <summary>
	/// Optional callbacks for the buy press and the purchase popup's return; each ShowTempoPopup
	/// call clears them, so the setters must be called after it.
	/// </summary>
	public  DelegateOnInfoBtnPress m_OnTempoBtnDlg = null;
	public  DelegateOnInfoBtnPress m_OnTempoBackDlg = null;
	public  DelegateOnInfoBtnPress m_OnClientBackDlg = null;
	
	public const float FREE_WAITTIME	   = 10.0f;
	public const float INFOPOPUP_WAITTIME  = 5.0f;
	/// <summary>
	/// Extra seconds per counted unit move in GetAddTime, capped at MAX_MOVE_TIME.
	/// </summary>
	public float fAddTimeByUnit = 0.5f;
	public const float MAX_MOVE_TIME = 15.0f;
	
	public const float TIME_BEFORE_CANCEL = 6f;
	
	void Awake()
	{
		InitFreeTempoPopup();
		InitInAppPopup();
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void InitFreeTempoPopup()
	{
		if ( FreePopupTempoPrefab != null )
		{
			m_FreePopupTempo = Instantiate(FreePopupTempoPrefab) as FreePopupTempo;
			// Hidden at once, so the popup appears only when ShowTempoPopup is called.
			m_FreePopupTempo.ShowHide( string.Empty ,false ,0.0f);
		}
	}
	
	void InitInAppPopup()
	{
		if ( InAppPopPrefab != null )
		{
			m_InAppPop = Instantiate(InAppPopPrefab) as InAppPopup;
			m_InAppPop.Close();	
		}
	}
	
	
	
	void OnTempoPurchaseBtn(IUIObject obj)
	{
		if ( m_InAppPop == null )
			InitInAppPopup();
		
		// The countdown is paused before the purchase popup opens, so time spent buying is not
		// counted.
		m_FreePopupTempo.Pause();
		m_InAppPop.Open(true, false);
		m_InAppPop.m_BtnDlg = new DelegateOnInfoBtnPress( OnInAppTempoReturn );
		
		GameSingleton gs = GameSingleton.Instance;
		if ( gs.m_bIsOnlineGame && gs.m_bClientGame)
			gs.m_NetLvlLoad.OnInAppTempoBtnCbk();
		else
			OnInAppTempoBtnCbk();
	}
	
	public void OnInAppTempoBtnCbk()
	{
		if ( m_OnTempoBtnDlg != null )
			m_OnTempoBtnDlg();
	}
	
	void OnInAppTempoReturn()
	{
		bool bEnd = false;

		// In the freemium version the countdown continues from where it paused; otherwise Close
		// runs the popup's end callback, and bEnd tells listeners to drop their delegates.
		if ( GameSingleton.IsFreemiumVersion() ) {
			m_FreePopupTempo.Resume();
		} else {
			m_FreePopupTempo.Close();
			bEnd = true;
		}
		
		GameSingleton gs = GameSingleton.Instance;
		if ( gs.m_bIsOnlineGame && gs.m_bClientGame)
		{
			gs.m_NetLvlLoad.SendClientFreemiumState();
			gs.m_NetLvlLoad.OnInAppTempoReturnCbk(bEnd);
		}
		else
			OnInAppTempoReturnCbk(bEnd);
	}
	
	public void OnInAppTempoReturnCbk(bool bEnd)
	{
		// Delegates are cleared only after a final return, and only when a back delegate was set.
		if ( m_OnTempoBackDlg != null )
		{
			m_OnTempoBackDlg();
			
			if ( bEnd )
			{
				m_OnTempoBtnDlg = null;
				m_OnTempoBackDlg= null;
			}
		}
	}
	
	public void ShowInAppPopup(bool bTimer , DelegateOnInfoBtnPress Dlg)
	{
		if ( m_InAppPop == null )
			InitInAppPopup();

		m_InAppPop.Open(true,bTimer);
		m_InAppPop.m_BtnDlg = Dlg;
	}
	
	public void ShowTempoPopup(string sTxtId , float fTime , FreePopupTempo.DelegateOnEndTimer Dlg , ARMY_SIDE As , FreePopupTempo.PopupAlign align)
	{
		
		GameSingleton gs = GameSingleton.Instance;
		if ( gs.m_bIsOnlineGame )
		{
			GameContext gc = gs.gameContext;
			// Online, when the requesting side is not the server's side, the request goes over the
			// network and nothing is shown locally; otherwise it is shown here as an ad popup.
			if ( gc.m_NetInfo.GetServerSide() != As ) {
				gs.m_NetLvlLoad.ShowTempoPopup(sTxtId , fTime, true, (int)align);
				return;
			}
		}
		ShowTempoPopup(sTxtId , fTime , Dlg, true, align);
	}
	
	/// <summary>
	/// Plain variant with no ad and centered alignment.
	/// </summary>
	public void ShowTempoPopup(string sTxtId , float fTime , FreePopupTempo.DelegateOnEndTimer Dlg)
	{
		ShowTempoPopup(sTxtId , fTime , Dlg, false , FreePopupTempo.PopupAlign.Center );
	}
	
	public void ShowTempoPopup(string sTxtId , float fTime , FreePopupTempo.DelegateOnEndTimer Dlg , bool bIsAd , FreePopupTempo.PopupAlign align)
	{

		if ( m_FreePopupTempo == null )
			InitFreeTempoPopup();
		
		m_FreePopupTempo.ShowHide( sTxtId ,true,fTime, align );
		m_FreePopupTempo.SetBtnDelegate( new EZValueChangedDelegate(OnTempoPurchaseBtn) );
		m_FreePopupTempo.SetEndDlg(Dlg);
		// Drops callbacks left over from the previous popup.
		m_OnTempoBtnDlg = null;
		m_OnTempoBackDlg= null;	
		
		if ( bIsAd )
		   m_FreePopupTempo.SetAd();
       
	}
	
	/// <summary>
	/// The counter is raised before use: with fAddTimeByUnit 0.5, the third call for a side returns
	/// 1.5 s, and from the 30th call on the result stays at 15 s. nSide must index UnitMoveArray.
	/// </summary>
	public float GetAddTime(int nSide)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		mapInfo.UnitMoveArray[nSide]++;
		return Mathf.Min( MAX_MOVE_TIME , mapInfo.UnitMoveArray[nSide] * fAddTimeByUnit );
	}
	
	/// <summary>
	/// Zeroes every side's counter, so the next GetAddTime returns one unit's worth.
	/// </summary>
	public void ResetTimer()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		for (int i = 0; i < mapInfo.UnitMoveArray.Length; i++)
				mapInfo.UnitMoveArray[i] = 0;
	}
	
	public void SetTempoBtnDlg(DelegateOnInfoBtnPress Dlg)
	{
		m_OnTempoBtnDlg = Dlg;
	}
	
	public void SetTempoBackDlg(DelegateOnInfoBtnPress Dlg)
	{
		m_OnTempoBackDlg = Dlg;
	}
}
