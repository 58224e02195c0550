/*
 * Shows a popup with a countdown. TempoJauge measures elapsed time against a duration, draws it as
 * a circular bar or a width-scaled sprite, and labels the remaining seconds. FreePopupTempo
 * advances it from Update while not paused and enables the continue button when time runs out.
 * Close hides the popup, removes the ad banner if one was set and fires the end callback once.
 * Pause and Resume shift the start time so paused spans are not counted.
 */
using UnityEngine;

[System.Serializable]
public class TempoJauge{
	
	public PackedSprite JaugeSprite;
	public SpriteText    TimeLabel;
	/// <summary>
	/// Seconds on the Time.time clock; all three stay -1 until Start.
	/// </summary>
	public float m_fShowTime;
	public float m_fStartTime;
	public float m_fPauseTime;
    public GameObject    m_JaugeBarObject; // the hexagone bar decor
    public lwEZUICircleProgressBar m_CircleBar;    	
	
	/// <summary>
	/// Full width of the sprite gauge at ratio 1.
	/// </summary>
	public float m_fJaugeSize = 120.0f;
	
	public TempoJauge()
	{
		JaugeSprite  = null;
		TimeLabel	 = null;
		m_fShowTime  = -1.0f;
		m_fStartTime = -1.0f;
		m_fPauseTime = -1.0f;
		m_fJaugeSize = 120.0f;
	}
	
	public void UpdateTime(float fTime)
	{
        float fRatio = Mathf.Clamp(0.0f, fTime / m_fShowTime, 1.0f);
        if (m_CircleBar != null)
        {
            if (m_JaugeBarObject != null)
                m_JaugeBarObject.SetActiveRecursively(false);

            m_CircleBar.Value = fRatio;
        }
        else if (JaugeSprite != null)
        {
            JaugeSprite.SetSize(m_fJaugeSize * fRatio, JaugeSprite.height);
        }
		
		// Remaining time truncated to one decimal: with 10 s shown and 3.47 s elapsed, 65.3
		// becomes 65 and the label reads "6.5s".
		float fClamp = (int)( (m_fShowTime - fTime) * 10 ) / 10.0f; 
        if (TimeLabel!= null)
            TimeLabel.Text = fClamp.ToString() + "s";;
	}
	
	public void Start(float fDuration)
	{
		m_fStartTime = Time.time;
		m_fShowTime  = fDuration;
		UpdateTime(0);
	}

	/// <summary>
	/// Elapsed time is capped at the duration so the gauge never overshoots; returns false once it
	/// is reached.
	/// </summary>
	public bool Update()
	{
		float fTime = Mathf.Min( Time.time - m_fStartTime , m_fShowTime );
		UpdateTime(fTime);
		return fTime < m_fShowTime;
	}
	
	public void Pause()
	{
		m_fPauseTime = Time.time;
	}
	
	/// <summary>
	/// Moves the start forward by the paused span, e.g. a pause at 12 s and a resume at 15 s adds 3
	/// s.
	/// </summary>
	public void Resume()
	{
		m_fStartTime += Time.time - m_fPauseTime;
	}
	
	/// <summary>
	/// When a circular bar exists, the hexagon decor stays hidden and only the bar is toggled.
	/// </summary>
	public void ShowHide(bool bShow)
	{
        if (m_CircleBar != null)
        {
            if (m_JaugeBarObject != null)
                m_JaugeBarObject.SetActiveRecursively(false);

            m_CircleBar.gameObject.SetActiveRecursively(bShow);
        }
        else        
		    m_JaugeBarObject.SetActiveRecursively(bShow);

		TimeLabel.gameObject.SetActiveRecursively(bShow);
		
	}
	
}

public class FreePopupTempo : MonoBehaviour 
{
	
	public TempoJauge m_TempoJauge;
	public UIActionBtn BuyBtn;
	public UIActionBtn ContinueBtn;
	public SpriteText PopupLabel;
	public GameObject PopupObj;
	public GameObject TempoObj;
	
	/// <summary>
	/// Stops Update from advancing the gauge; it is also set on expiry, so the continue button is
	/// enabled only once.
	/// </summary>
	private bool m_bPause;
	
	public delegate void DelegateOnEndTimer();
	private DelegateOnEndTimer m_EndDlg = null;
	
	public const float FREE_STARTSHOWTIME = 4.0f;
	
	private bool m_bIsAd = false;
	
	public enum PopupAlign
	{
		TopLeft = 0,
		TopRight,
		BottomLeft,
		BottomRight,
		Center
	}
	
	// Use this for initialization
	void Start () 
	{
		Tools.SetBtnDelegate(ContinueBtn , new EZValueChangedDelegate(OnContinue) , null);
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		if ( ! m_bPause )
		{
			// On expiry only the continue button changes; the popup stays open until OnContinue
			// closes it.
			if ( ! m_TempoJauge.Update() )
			{
				m_bPause = true;

				Tools.SetButtonStateAndTextActive(ContinueBtn , true);
				
			}
		}

	}
	
	public void OnContinue(IUIObject obj)
	{
		Close();
	}
	
	public void Close()
	{
		
		ShowHide(string.Empty , false, 0);
		// The banner is removed only if SetAd was called for this popup.
		if ( m_bIsAd )
		{
			Lorledor_AdManager.destroyBanner();
			m_bIsAd = false;
		}
		
		// The callback is cleared after it runs, so a second Close does not fire it again.
		if( m_EndDlg != null )
		{
			m_EndDlg();
			m_EndDlg = null;
		}
		
	}
	
	public void ShowHide(string sTxtId  , bool bShow , float fTime)
	{
		ShowHide(sTxtId, bShow, fTime , PopupAlign.Center) ;
	}
	
	public void ShowHide(string sTxtId  , bool bShow , float fTime , PopupAlign align)
	{
		
		// Hiding leaves the gauge state as it is; showing reparents the popup under "Main Camera",
		// sets the text, disables continue and restarts the gauge.
		gameObject.SetActiveRecursively( bShow );
		if (bShow)
		{
			GameObject cameraObject = GameObject.Find("Main Camera");
			if ( cameraObject != null )
			{
				// Scale is saved and written back around SetParentCamera so the popup keeps its
				// own scale under the camera.
				Vector3 vScale = gameObject.transform.localScale;
				Tools.SetParentCamera( gameObject, cameraObject);
				gameObject.transform.localScale = vScale;
			}
			
			if ( PopupLabel != null )
			{
				LangManager langMgr = LangManager.GetInstance();
				langMgr.SetText( PopupLabel , langMgr.GetString(sTxtId) );
			}
			
			Tools.SetButtonStateAndTextActive(ContinueBtn , false);
			m_bPause = false;
			
			m_TempoJauge.Start(fTime);
			
			SetAlign( align );
		}
	}
	
	public void SetBtnDelegate(EZValueChangedDelegate Dlg)
	{
		Tools.SetBtnDelegate( BuyBtn , Dlg , null);
	}
	
	public void Pause()
	{
		m_bPause = true;
		m_TempoJauge.Pause();
		
		if ( m_bIsAd )
			Lorledor_AdManager.destroyBanner();
	}
	
	public void Resume()
	{
		m_bPause = false;
		m_TempoJauge.Resume();
		
		if ( m_bIsAd )
			Lorledor_AdManager.createAlternateBanner(true);
	}
	
	public void SetEndDlg(DelegateOnEndTimer Dlg)
	{
		m_EndDlg = Dlg;
	}
	
	public void SetAd()
	{
		m_bIsAd = true;
		Lorledor_AdManager.createAlternateBanner(true);
	}
	
	public void SetAlign(PopupAlign align)
	{
		if ( PopupObj != null )
		{
			Vector3 vPos = PopupObj.transform.localPosition;
			// Only Center differs; all four corner values place the popup 132 units down.
			if ( align == PopupAlign.Center )
			{
				vPos.x = 0;
				vPos.y = 0;
			}
			else
			{
				vPos.x = 0;
				vPos.y = -132;
			}
			
			PopupObj.transform.localPosition = vPos;
		}
		
	}
	
}
