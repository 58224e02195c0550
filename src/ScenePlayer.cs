using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's cut-scenes: a train bringing a side its gold, or a chest found, with the gold counted
/// up as each bag arrives (AddMoney) and the scene's sounds, each on its own channel.
/// </summary>
public class ScenePlayer : MonoBehaviour
{
	public PackedSprite			m_ScenePs;			// two animations per Sce_Type (variants)
	public PackedSprite			m_FlagPs;			// one animation per side
	public SpriteText			m_MoneyLabel;

	private Dictionary<int, int> m_ChannelDic		= new Dictionary<int, int>();
	private bool				m_bIsPlaying;

	void Start()
	{
		if( !m_bIsPlaying )
		{
			gameObject.SetActiveRecursively( false );
		}
	}

	public void PlayScene( Sce_Type Sce, ARMY_SIDE As, int nMoney, int nVariante )
	{
		m_bIsPlaying		= true;
		gameObject.SetActiveRecursively( true );
		m_ScenePs.PlayAnim( (int)Sce * 2 + nVariante );
		m_FlagPs.PlayAnim( (int)As );
		LangManager.GetInstance().SetText( m_MoneyLabel, "0x" );
	}

	/// <summary>
	/// Bag nId (from 0) has arrived: the label counts nId+1.
	/// </summary>
	public void AddMoney( int nId )
	{
		LangManager.GetInstance().SetText( m_MoneyLabel, ( nId + 1 ).ToString() + "x" );
	}

	public void PlaySound( int nSndId, bool bLoop, int nChannel )
	{
		m_ChannelDic[ nSndId ] = MapSpec.PlaySfx( (MapAudio)nSndId, bLoop, nChannel );
	}

	public void StopSound( int nSndId )
	{
		if( m_ChannelDic.ContainsKey( nSndId ) )
		{
			MapSpec.StopSfx( m_ChannelDic[ nSndId ] );
			m_ChannelDic.Remove( nSndId );
		}
	}

	public void StopScene()
	{
		foreach( int nChannel in m_ChannelDic.Values )
		{
			MapSpec.StopSfx( nChannel );
		}
		m_ChannelDic.Clear();
		m_bIsPlaying		= false;
		gameObject.SetActiveRecursively( false );
	}
}
