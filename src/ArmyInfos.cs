/*
 * Shows one army's side of a battle: a country name, a defender or battle-result badge, a
 * character portrait, and an icon and count for each regiment type. SetInfo stores the starting
 * infantry, cavalry and artillery counts and the side. SetEndInfo stores the final counts, and
 * UpdateInfos then displays counts between the two from a coefficient, so both setters must run
 * first. ShowDefender instead shows a defender badge and hides the regiment rows.
 */
using System;

using UnityEngine;

[System.Serializable]
public class RegInfo
{
	/// <summary>
	/// Pairs a regiment icon with its count label.
	/// </summary>
	public PackedSprite		Ps;
	public SpriteText		St;
	
	public void Destroy()
	{
		Ps 				= null;
		St 				= null;
	}
}

public class ArmyInfoPopup : MonoBehaviour
{
	public SpriteText			m_CountryLabel;
	
	/// <summary>
	/// Side stored by SetInfo; UpdateInfos uses it to pick the icon animation set.
	/// </summary>
	public ARMY_SIDE			m_As;
	
	public PackedSprite			m_BattleResult;
	public PackedSprite			m_Defender;
	public PackedSprite			m_Character;
	
	public ArmyRegimentInfo		m_StartInfo;
	public ArmyRegimentInfo		m_EndInfo;
	
	public RegInfo[]			m_RegInfoArray					= new RegInfo[ 0 ];
	
	private const float 		BLINKTIME						= 0.20f;

	/// <summary>
	/// Values double as animation indices for m_BattleResult.
	/// </summary>
	public enum BattleResult
	{
		Win				= 0,
		Retreat			= 1,
		Defeat			= 2,
	};

	void Start () 
	{
	}
	
	void Update () 
	{
	}
	
	public void Destroy()
	{
		// Only drops references; none of the GameObjects are destroyed.
		if( m_RegInfoArray != null )
		{
			for( int i=0; i<m_RegInfoArray.Length; ++i )
			{
				if( m_RegInfoArray[ i ] != null )
				{
					m_RegInfoArray[ i ].Destroy();
					m_RegInfoArray[ i ] = null;
				}
			}
			m_RegInfoArray = null;
		}
		m_CountryLabel 	= null;
	}

	//------------------------------------------------------------------
	//	Name	:	ShowHide
	//	Object	:	
	//------------------------------------------------------------------
	public void ShowHide( bool bShow )
	{
		// Showing or hiding the whole popup also hides the result and defender badges, which
		// SetBattleResultAnim or ShowDefender bring back.
		gameObject.SetActiveRecursively( bShow );
		m_BattleResult.gameObject.SetActiveRecursively( false );
		m_Defender.gameObject.SetActiveRecursively( false );
	}
	
	public void ShowDefender( bool bFortAttack, string sCtry, int nCharacter )
	{
		gameObject.SetActiveRecursively( true );
		m_Defender.gameObject.SetActiveRecursively( true );
		// Animation 1 marks a fort attack and 0 anything else; in the non-fort case the country
		// label is also hidden.
		m_Defender.PlayAnim( (bFortAttack) ? 1 : 0 );
		m_BattleResult.gameObject.SetActiveRecursively( false );
		if( !bFortAttack && m_CountryLabel != null )
		{
			m_CountryLabel.gameObject.SetActiveRecursively( false );
		}
		for( int i=0; i<m_RegInfoArray.Length; ++i )
		{
			m_RegInfoArray[ i ].Ps.gameObject.SetActiveRecursively( false );
			m_RegInfoArray[ i ].St.gameObject.SetActiveRecursively( false );
		}
		// An empty sCtry skips the label; otherwise it is a key looked up through GetString.
		if( sCtry != String.Empty && m_CountryLabel != null )
		{
			LangManager lmanager	= LangManager.GetInstance();
			lmanager.SetText( m_CountryLabel, lmanager.GetString( sCtry ) );
		}
		if( m_Character != null )
		{
			m_Character.PlayAnim( nCharacter );
		}
	}
	
	//------------------------------------------------------------------
	//	Name	:	SetInfo
	//	Object	:	
	//------------------------------------------------------------------
	public void SetInfo( ArmyInfo Ainfo, Country Ctry, int nCharacter )
	{
		m_StartInfo.nInf	= Ainfo.nInf;
		m_StartInfo.nCav	= Ainfo.nCav;
		m_StartInfo.nArt	= Ainfo.nArt;
		m_As				= Ainfo.nSide;
		
		if( Ctry != null && m_CountryLabel != null )
		{
			LangManager lmanager	= LangManager.GetInstance();
			lmanager.SetText( m_CountryLabel, lmanager.GetString( Ctry.m_Infos.m_sName ) );
		}
		
		for( int i=0; i<m_RegInfoArray.Length; ++i )
		{
			RegInfo reginfo = m_RegInfoArray[ i ];
			
			// Slot i plays animation i for the south side and i + 3 otherwise. Slots 0, 1 and 2
			// show infantry, cavalry and artillery, and any further slot gets an icon but no text.
			reginfo.Ps.PlayAnim( i + ( ( Ainfo.nSide == ARMY_SIDE.AS_South ) ? 0 : 3 ) );
			switch( i )
			{
			case 0:
				LangManager.GetInstance().SetText( reginfo.St, Ainfo.nInf.ToString() );
				break;
			case 1:
				LangManager.GetInstance().SetText( reginfo.St, Ainfo.nCav.ToString() );
				break;
			case 2:
				LangManager.GetInstance().SetText( reginfo.St, Ainfo.nArt.ToString() );
				break;
			}
		}
		if( m_Character != null )
		{
			m_Character.PlayAnim( nCharacter );
		}
	}
	
	//------------------------------------------------------------------
	//	Name	:	SetEndInfo
	//	Object	:	
	//------------------------------------------------------------------
	public void SetEndInfo( ArmyInfo Ainfo )
	{
		m_EndInfo.nInf	= Ainfo.nInf;
		m_EndInfo.nCav	= Ainfo.nCav;
		m_EndInfo.nArt	= Ainfo.nArt;
	}
	
	//------------------------------------------------------------------
	//	Name	:	UpdateInfos
	//	Object	:	Update Popup values
	//------------------------------------------------------------------
	public void UpdateInfos( float fCoeff )
	{
		// fCoeff 0 shows the starting counts and 1 shows the end counts. For example, start 100,
		// end 40 and coeff 0.25 give 40 + (int)(60 × 0.75) = 85. The int cast truncates toward
		// zero, which moves the shown value toward the end count whether counts shrink or grow.
		int nInf		= m_EndInfo.nInf + (int) ( ( m_StartInfo.nInf - m_EndInfo.nInf ) * ( 1.0f - fCoeff ) );
		int nCav		= m_EndInfo.nCav + (int) ( ( m_StartInfo.nCav - m_EndInfo.nCav ) * ( 1.0f - fCoeff ) );
		int nArt		= m_EndInfo.nArt + (int) ( ( m_StartInfo.nArt - m_EndInfo.nArt ) * ( 1.0f - fCoeff ) );
		
		for( int i=0; i<m_RegInfoArray.Length; ++i )
		{
			RegInfo reginfo = m_RegInfoArray[ i ];
			
			reginfo.Ps.PlayAnim( i + ( ( m_As == ARMY_SIDE.AS_South ) ? 0 : 3 ) );
			switch( i )
			{
			case 0:
				LangManager.GetInstance().SetText( reginfo.St, nInf.ToString() );
				break;
			case 1:
				LangManager.GetInstance().SetText( reginfo.St, nCav.ToString() );
				break;
			case 2:
				LangManager.GetInstance().SetText( reginfo.St, nArt.ToString() );
				break;
			}
		}
	}
	
	//------------------------------------------------------------------
	//	Name	:	SetBattleResultAnim
	//	Object	:	
	//------------------------------------------------------------------
	public void SetBattleResultAnim( BattleResult result )
	{
		if( m_BattleResult != null )
		{
			m_BattleResult.gameObject.SetActiveRecursively( true );
			// The enum cast gives animation 0, 1 or 2.
			m_BattleResult.PlayAnim( (int) result  );
		}
	}
}
