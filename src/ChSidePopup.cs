/*
 * Slides a character portrait popup out and back in when the turn changes. SetTurn opens the popup
 * straight away if it is closed, or starts closing it. When a close finishes, Update switches to
 * the stored character and reopens; when the opening finishes it marks the popup open and stops
 * animating. OpenWithChar snaps the popup open with no slide.
 */
using UnityEngine;

public class ChSidePopup : MonoBehaviour 
{
	//----------
	//	Members
	//----------
	public PackedSprite		m_ChPs;

	bool 					m_bIsAnimating					= false;
	public Vector3 			m_vOpen							= Vector3.zero;
	public Vector3 			m_vClose						= Vector3.zero;

	PopupOpenAnim m_PopupAnim								= new PopupOpenAnim();
	int	m_NextAnimId										= -1;

	// Use this for initialization
	void Start ()
	{
		// Move ui element
		if( m_PopupAnim != null )
		{
			m_PopupAnim.SetClosePosition( m_vClose );
			m_PopupAnim.SetOpenPosition( m_vOpen );

			// The popup starts closed, so the first SetTurn opens it directly with the given
			// character.
			gameObject.transform.localPosition = m_PopupAnim.SetState( POPUP_ANIM_STATE.POPST_CLOSE );
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( m_bIsAnimating )
		{
			Vector3 vTrans 					= gameObject.transform.localPosition;
			if( m_PopupAnim.UpdatePosition( ref vTrans ) )
			{
				gameObject.transform.localPosition = vTrans;
			}
			else if( m_PopupAnim.GetState() == POPUP_ANIM_STATE.POPST_CLOSE )
			{
				// The character shown on reopening is the id stored when the slide began.
				m_ChPs.PlayAnim( m_NextAnimId );
				gameObject.transform.localPosition = m_PopupAnim.SetState( POPUP_ANIM_STATE.POPST_OPENING );
			}
			else
			{
				gameObject.transform.localPosition = m_PopupAnim.SetState( POPUP_ANIM_STATE.POPST_OPEN );
				m_bIsAnimating		= false;
			}
		}
	}
	
	public void SetTurn( int nId )
	{
		if( m_NextAnimId == -1 )
		{
			m_NextAnimId			= nId;
		}
		// Calls made during a slide are ignored, apart from filling m_NextAnimId when it is still
		// −1.
		if( !m_bIsAnimating )
		{
			if( m_PopupAnim.GetState() == POPUP_ANIM_STATE.POPST_CLOSE )
			{
				m_ChPs.PlayAnim( nId );
				gameObject.transform.localPosition = m_PopupAnim.SetState( POPUP_ANIM_STATE.POPST_OPENING );
			}
			else
			{
				gameObject.transform.localPosition = m_PopupAnim.SetState( POPUP_ANIM_STATE.POPST_CLOSING );
			}
			m_bIsAnimating		= true;
			m_NextAnimId = nId;
		}
	}
	
	public void OpenWithChar( int nId )
	{
		m_NextAnimId 			= nId;
		m_ChPs.PlayAnim( nId );
		gameObject.transform.localPosition = m_vOpen;
		m_bIsAnimating			= false;
	}
	
	public void SetScale( Vector3 vScale )
	{
		gameObject.transform.localScale = vScale;
	}
}
