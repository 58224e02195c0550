/*
 * Shows an attack roll on a 260-pixel gauge from x −130 to +130. A north bar and a south bar meet
 * at the win-chance split, a goal cursor marks that split, and a second cursor moves. Init lays
 * out the gauge and decides success when the rolled value is below the chance. SetAnimTime then
 * sweeps the moving cursor back and forth and stops it at the rolled value once the coefficient
 * reaches 1.
 */
using System;

using UnityEngine;

public class AttackPopup : MonoBehaviour 
{
	//------------------------
	//	Members
	//------------------------
	public PackedSprite				m_NorthJauge;
	public PackedSprite				m_SouthJauge;
	public PackedSprite				m_GoalCursor;
	public PackedSprite				m_Cursor;
	
	public PackedSprite				m_JaugeLeft;
	public PackedSprite				m_JaugeRight;
	public PackedSprite				m_JaugeCenter;
	
	private float					m_Value;
	bool							m_bIsAttackComplete				= false;

	const float						fXMin							= -130.0f;
	const float						fXMax							= +130.0f;
	/// <summary>
	/// Number of full gauge lengths the cursor travels before its final stretch to the rolled
	/// value.
	/// </summary>
	const int						nPassage						= 4;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	
	//------------------------------------------------------------------
	//	Name	:	ShowHide
	//	Object	:	Visualy hide attack popup
	//------------------------------------------------------------------
	public void ShowHide( bool bShow )
	{
		gameObject.SetActiveRecursively( bShow );
	}
	
	//------------------------------------------------------------------
	//	Name	:	Init
	//	Object	:	Update values
	//------------------------------------------------------------------
	public void Init( ARMY_SIDE Attacker, float fChanceToWin, float fValue )
	{
		Debug.Log( "#### Attacker : " + Attacker + " ## " + fChanceToWin + " ## " + fValue );
		// Success is decided from the raw values, before they are mirrored for a south attacker.
		m_bIsAttackComplete		= fValue < fChanceToWin;
		m_Value					= fValue;
		
		// Calcul pixel position in popup
		const float				fMax	= 260.0f;
		// The attacker's share always sits on its own side. For example, chance 0.3 gives x 78 for
		// the north bar on the left; a south attacker mirrors it to 182, leaving a 78-wide south
		// bar on the right, and value 0.6 becomes 0.4. Either way the final cursor lands inside
		// the attacker's bar exactly when the attack succeeds.
		float x					= fChanceToWin * fMax;
		if( Attacker == ARMY_SIDE.AS_South )
		{
			x					= fMax - x;
			m_Value				= 1.0f - m_Value;
		}

		
		// Update ui values
		Vector3 v				= Vector3.zero;
		if( m_Cursor != null )
		{
			v					= m_Cursor.gameObject.transform.localPosition;
			v.x					= fXMin;
			m_Cursor.gameObject.transform.localPosition	= v;
		}
		if( m_GoalCursor != null )
		{
			v 					= m_GoalCursor.gameObject.transform.localPosition;
			v.x					= fXMin + x;
			m_GoalCursor.gameObject.transform.localPosition	= v;
		}
	
		PackedSprite PsNorth	= m_NorthJauge;
		PackedSprite PsSouth	= m_SouthJauge;
		if( PsNorth != null )
		{
			v 					= PsNorth.gameObject.transform.localPosition;
			v.x					= fXMin;
			PsNorth.gameObject.transform.localPosition	= v;

			PsNorth.width 		= x;
			PsNorth.SetSize( x, PsNorth.height );
		}
		if( PsSouth != null )
		{
			v 					= PsSouth.gameObject.transform.localPosition;
			v.x					= fXMin + x;
			PsSouth.gameObject.transform.localPosition	= v;

			PsSouth.SetSize( fMax-x, PsSouth.height );
		}

		if( m_JaugeLeft != null )
		{
			v 					= m_JaugeLeft.gameObject.transform.localPosition;
			v.x					= fXMin;
			m_JaugeLeft.gameObject.transform.localPosition	= v;
		}
		if( m_JaugeRight != null )
		{
			v 					= m_JaugeRight.gameObject.transform.localPosition;
			v.x					= fXMax;
			m_JaugeRight.gameObject.transform.localPosition	= v;
		}
		
		if( m_JaugeCenter != null )
		{
			v 					= m_JaugeCenter.gameObject.transform.localPosition;
			v.x					= 0.0f;
			m_JaugeCenter.gameObject.transform.localPosition	= v;
			
			// The centre piece spans the full 260 width around x 0.
			m_JaugeCenter.SetSize( fMax, m_JaugeCenter.height );
		}
		
		// Refresh popup
		ShowHide( true );
	}
	
	//------------------------------------------------------------------
	//	Name	:	SetAnimTime
	//	Object	:	
	//------------------------------------------------------------------
	public void SetAnimTime( float fCoeff )
	{
		float x 				= 0.0f;
		float fMax				= 260.0f;
		
		if( fCoeff >= 1.0f )
		{
			x					= m_Value * fMax;
		}
		else
		{
			// The cursor path is 4 × 260 plus value × 260 long and is folded onto the gauge: even
			// passes run left to right and odd passes right to left. For example, value 0.5 and
			// coeff 0.5 give total 1170, x 585, pass 2 and a position of 65. The fourth pass is
			// even, so the path ends at value × 260, matching the coeff ≥ 1 branch.
			float fTotalMax		= fMax * nPassage + m_Value * fMax;
			x					= fCoeff * fTotalMax;
			
			int nPass 			= (int)( x / fMax );
			if( nPass % 2 == 0 )
			{
				x				-= fMax * nPass;
			}
			else
			{
				x				= fMax - ( x - ( fMax * nPass ) );
			}
		}
		
		if( m_Cursor != null )
		{
			Vector3 v			= m_Cursor.gameObject.transform.localPosition;
			v.x					= fXMin + x;
			m_Cursor.gameObject.transform.localPosition			= v;
		}
	}
	
	//------------------------------------------------------------------
	//	Name	:	IsSuccess
	//	Object	:	Title says it all
	//------------------------------------------------------------------
	public bool IsSuccess()
	{
		return m_bIsAttackComplete;
	}
}
