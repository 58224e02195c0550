/*
 * Shows a month and year caption, a turn flag, and a one-shot date animation. SetDate fills both
 * captions from Tools and LangManager. SetDateAnim hides the month caption while the animation
 * plays and raises a flag; Update polls that flag until the animation ends and then swaps the
 * caption back. SetTurn plays the flag animation forwards or in reverse depending on the side.
 */
using UnityEngine;

public class DatePopup : MonoBehaviour
{
	public 	SpriteText		m_StMonth;
	public 	SpriteText		m_StYear;
	public 	PackedSprite	m_PsFlagTurn;		
	public 	PackedSprite	m_DateAnim;			
			bool			m_bDateAnimPlay = false;
	
	// Use this for initialization
	void Start () 
	{		
		bool	bIsIpad	= false;
		
		// The animation starts hidden and is only shown by SetDateAnim.
		if(m_DateAnim != null)
			m_DateAnim.gameObject.SetActiveRecursively(false);
			
		if(bIsIpad)
		{
			Vector3	vec	= new Vector3(1.3f, 1.3f, 1.3f);
			Vector3	pos	= Vector3.zero;

			gameObject.transform.localScale	= vec;

			vec			= new Vector3(0.6f, 0.6f, 0.6f);
			if(m_StMonth != null)
			{
				m_StMonth.transform.localScale	= vec;

				pos					= m_StMonth.transform.localPosition;
				pos.y				= 5;
				m_StMonth.transform.localPosition	= pos;
			}
			
			if(m_StYear != null)
			{
				m_StYear.transform.localScale	= vec;

				pos					= m_StYear.transform.localPosition;
				pos.y				= 5;
				m_StYear.transform.localPosition	= pos;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Runs once when the animation stops: the flag is cleared, so later frames do nothing
		// until SetDateAnim is called again.
		if(m_bDateAnimPlay && !m_DateAnim.IsAnimating())
		{
			m_DateAnim.gameObject.SetActiveRecursively(false);
			m_StMonth.gameObject.SetActiveRecursively(true);

			m_bDateAnimPlay	= false;
		}
	}
	
	void OnDestroy()
	{
		m_StMonth = null;
		m_StYear = null;
		m_PsFlagTurn = null;
	}
	
	public void SetDate(int nDate)
	{
		// Index 0 of the returned pair is the month text and index 1 is the year text.
		string[] sTabMnYr = Tools.GetMonthYearTextOfDate(nDate);
		
		if(m_StMonth != null)
			LangManager.GetInstance().SetText(m_StMonth,sTabMnYr[0]);

		if(m_StYear != null)
			LangManager.GetInstance().SetText(m_StYear,sTabMnYr[1]);
	}
	
	public void SetDateAnim()
	{
		m_DateAnim.gameObject.SetActiveRecursively(true);
		m_StMonth.gameObject.SetActiveRecursively(false);
		
		m_DateAnim.PlayAnim(0);
		m_bDateAnimPlay	= true;
	}
	
	public void SetTurn(ARMY_SIDE As)
	{
		if(m_PsFlagTurn != null)
		{
			// The same animation clip serves both sides: it plays reversed for the north side and
			// forwards for any other side.
			if(As == ARMY_SIDE.AS_North)
				m_PsFlagTurn.PlayAnimInReverse(0);
			else
				m_PsFlagTurn.PlayAnim(0);
		}
	}
}
