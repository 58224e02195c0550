/*
 * Shows a gold popup with one slot per army: a flag, a gold count label and a row of bonus icons.
 * Awake creates missing flags from a prefab. Start sets the open and closed positions of
 * PopupOpenAnim, places the popup open and hides every bonus icon. Update then moves the popup
 * while its slide runs. Bonus icons act as a packed list: AddBonus fills the first free slot, and
 * UseBonus removes an entry by shifting later icons one slot left.
 */
using System;

using UnityEngine;

[System.Serializable]
public class GoldArmyInfo
{
	public PackedSprite		PsFlag;
	public SpriteText		GoldLabel;
	public PackedSprite[]	PsBonusArray;
}

public class ArmyGoldPopup : MonoBehaviour 
{
	//---------
	//	Array
	//---------
	public PackedSprite		FlagArmyPrefab;
	/// <summary>
	/// Indexed by army id in SetInfos, AddBonus, UseBonus and MaskBonus.
	/// </summary>
	public GoldArmyInfo[]	m_ArmyInfoArray					= new GoldArmyInfo[ 0 ];

	PopupOpenAnim m_PopupAnim								= new PopupOpenAnim();
	
	void Awake()
	{
		if( FlagArmyPrefab != null )
		{
			for( int i=0; i<m_ArmyInfoArray.Length; ++i )
			{
				if( m_ArmyInfoArray[ i ].PsFlag == null )
				{
					m_ArmyInfoArray[ i ].PsFlag	= GameObject.Instantiate( FlagArmyPrefab ) as PackedSprite;
					// The flag is parented beside the gold label with a fixed −42 x offset, so
					// GoldLabel must be assigned when the flag is created here.
					m_ArmyInfoArray[ i ].PsFlag.transform.parent = m_ArmyInfoArray[ i ].GoldLabel.transform.parent;
					m_ArmyInfoArray[ i ].PsFlag.transform.transform.localPosition = new Vector3( -42.0f, 0.0f, 0.0f );
				}
			}
		}
	}

	// Use this for initialization
	void Start () 
	{
		m_PopupAnim.SetOpenPosition( gameObject.transform.position );
		
		Vector3 vPosClose		= gameObject.transform.position;
		BoxCollider box 		= GetComponentInChildren<BoxCollider>();
		if( box != null )
		{
			// The closed position sits above y 384 by the collider's height, so the popup slides
			// fully out of view.
			vPosClose.y			= 384.0f + box.size.y;
		}
		m_PopupAnim.SetClosePosition( vPosClose );
		
		gameObject.transform.position = m_PopupAnim.SetState( POPUP_ANIM_STATE.POPST_OPEN );
		
		for( int i=0; i<m_ArmyInfoArray.Length; ++i )
		{
			MaskBonus( i );
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 vTrans 		= new Vector3();
		if( m_PopupAnim.UpdatePosition( ref vTrans ) )
		{
			gameObject.transform.position = vTrans;
		}
	}
	
	public void SetState( POPUP_ANIM_STATE state )
	{
		gameObject.transform.position = m_PopupAnim.SetState( state );
	}	
	
	public void SetInfos( int nArmyId, int nGold )
	{
		// Ids at or past the slot count are ignored; the flag's animation index equals the army
		// id.
		if( nArmyId < m_ArmyInfoArray.Length )
		{
			m_ArmyInfoArray[ nArmyId ].PsFlag.PlayAnim( nArmyId );
			m_ArmyInfoArray[ nArmyId ].GoldLabel.pixelPerfect = true;
			LangManager.GetInstance().SetText( m_ArmyInfoArray[ nArmyId ].GoldLabel, nGold.ToString() + "x" );
		}
	}
	
	public void AddBonus( int nArmyId, ShopItemList Si )
	{
		// The umbrella bonus uses icon animation 0, and every other item uses 1.
		int nAnim 			= ( Si == ShopItemList.SI_Umbrella ) ? 0 : 1;
		for( int i=0; i< m_ArmyInfoArray[ nArmyId ].PsBonusArray.Length; ++i )
		{
			PackedSprite ps = m_ArmyInfoArray[ nArmyId ].PsBonusArray[ i ];
			// Icons are filled from the front, so the first inactive slot ends the used part. An
			// active slot already showing the same bonus also stops the search, so each bonus type
			// appears at most once.
			if( ps.gameObject.active == false )
			{
				ps.gameObject.SetActiveRecursively( true );
				ps.PlayAnim( nAnim );
				return;
			}
			else
			if( ps.CurAnimIndex == nAnim )
			{
				return;
			}
		}
		
	}
		
	public void UseBonus( int nArmyId, ShopItemList Si )
	{
		// From the first active icon that matches, each slot takes the animation of the next
		// active icon, and the last used slot is hidden. For example, slots showing [0, 1, empty]
		// with bonus 0 used become [1, hidden]. With no match, nothing changes.
		int nAnim 			= ( Si == ShopItemList.SI_Umbrella ) ? 0 : 1;
		int nIndex			= -1;
		for( int i=0; i< m_ArmyInfoArray[ nArmyId ].PsBonusArray.Length; ++i )
		{
			PackedSprite ps = m_ArmyInfoArray[ nArmyId ].PsBonusArray[ i ];
			if( ps.gameObject.active == true && ps.CurAnimIndex == nAnim )
			{
				nIndex 		= i;
			}
			if( nIndex != -1 )
			{
				int nNextIndex 	= i + 1;
				if( nNextIndex < m_ArmyInfoArray[ nArmyId ].PsBonusArray.Length && m_ArmyInfoArray[ nArmyId ].PsBonusArray[ nNextIndex ].gameObject.active == true )
				{
					m_ArmyInfoArray[ nArmyId ].PsBonusArray[ i ].PlayAnim( m_ArmyInfoArray[ nArmyId ].PsBonusArray[ nNextIndex ].CurAnimIndex );
				}
				else
				{
					m_ArmyInfoArray[ nArmyId ].PsBonusArray[ i ].gameObject.SetActiveRecursively( false );
				}
			}
		}
	}
	
	public void MaskBonus( int nArmyId )
	{
		for( int i=0; i< m_ArmyInfoArray[ nArmyId ].PsBonusArray.Length; ++i )
		{
			m_ArmyInfoArray[ nArmyId ].PsBonusArray[ i ].gameObject.SetActiveRecursively( false );
		}
	}
}
