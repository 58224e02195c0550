/*************************************************************************
 *	
 *	AnimatedSprite
 *	
 *	animated sprite Helper Class
 *	
 *************************************************************************/

using UnityEngine;

/// <summary>
/// Drives a keyframe sequence on a PackedSprite, a SuperSprite or both. Each AnimKey interpolates
/// position x/y, rotation and scale over its fDuration. Entering a key sets the sprite's
/// visibility, may start a sprite animation and may play a sound. PlayAnim starts at key 0, and
/// callers then poll UpdateAnim each frame and react to the AnimReturn it gives.
/// </summary>
public class AnimatedSprite
{
	//-----------------------------------------------------------------------
	//	Membres
	//-----------------------------------------------------------------------
	
	public PackedSprite		m_Ps;
	public SuperSprite		m_Ss;
	
	/// <summary>
	/// Keys in play order, grown one slot at a time by AddKeyFrame; it starts empty and Destroy
	/// sets it to null.
	/// </summary>
	public AnimKey[]		m_KeyArray;
	
	public int				m_nCurrentKey;
	/// <summary>
	/// Time.time when the current key was entered; UpdateAnim measures elapsed time from here.
	/// </summary>
	public float			m_fKeyStartTime;
	
	public bool				m_bIsPlaying;
	public bool				m_bIsLoop;
	
	//-----------------------------------------------------------------------
	//	Name	:	AnimatedSprite
	//	Object	:	Constructeur
	//-----------------------------------------------------------------------
	public AnimatedSprite()
	{
		m_Ps 				= null;
		m_Ss 				= null;
		
		// An empty array rather than null, so AddKeyFrame can read Length before any key exists.
		m_KeyArray			= new AnimKey[0];
		
		m_bIsPlaying		= false;
	}
	//-----------------------------------------------------------------------
	//	Name	:	Destroy
	//	Object	:	Detruit l'objet
	//-----------------------------------------------------------------------
	public void Destroy()
	{
		if( m_Ps != null )
		{
			// Destroys the whole GameObjects that carry the sprites, not just the sprite
			// components.
			GameObject.Destroy( m_Ps.gameObject );
		}
		if( m_Ss != null )
		{
			GameObject.Destroy( m_Ss.gameObject );
		}
		m_Ps 				= null;
		m_Ss 				= null;
		
		// After this, SetKeyFrame returns Anim_End, while AddKeyFrame and DebugPrint would
		// dereference null.
		m_KeyArray			= null;
	}
	//-----------------------------------------------------------------------
	//	Name	:	AddKeyFrame
	//	Object	:	Ajoute une frame clé d'animation
	//-----------------------------------------------------------------------
	public void AddKeyFrame( AnimKey key )
	{
		// Resize allocates a new array and copies the old keys, so each added key costs a copy of
		// all earlier ones.
		int nIndex 			= m_KeyArray.Length;
		System.Array.Resize<AnimKey>( ref m_KeyArray, nIndex+1 );
		m_KeyArray[ nIndex ] = key;
	}
	
	public void DebugPrint()
	{
		Debug.Log( "#####################################################" );
		Debug.Log( "#### anim count : " + m_KeyArray.Length );
		for( int i=0; i<m_KeyArray.Length; i++ )
		{
			m_KeyArray[ i ].DebugPrint();
		}
	}

	//-----------------------------------------------------------------------
	//	Name	:	PlayAnim
	//	Object	:	Joue l'animation courante
	//-----------------------------------------------------------------------
	public void PlayAnim( bool bIsLoop )
	{
		// Needs at least one key, since SetKeyFrame(0) and UpdateAnim index m_KeyArray[0]
		// directly.
		m_nCurrentKey 		= 0;
		m_bIsLoop			= bIsLoop;
		
		// Must be set before SetKeyFrame, because SetKeyFrame calls UpdateAnim, which does nothing
		// unless playing.
		m_bIsPlaying		= true;
		SetKeyFrame( 0 );
	}
	
	/// <summary>
	/// Applies the entry effects of key nkey without changing m_nCurrentKey, so the caller must
	/// keep the two in step as PlayAnim and UpdateAnim do.
	/// </summary>
	public AnimReturn SetKeyFrame( int nkey )
	{
		if( m_KeyArray != null )
		{
			if( m_Ps != null )
			{
				m_Ps.gameObject.SetActiveRecursively( m_KeyArray[ nkey ].bVisible );
				if( m_KeyArray[ nkey].nAnimId != -1 )
				{
					m_Ps.PlayAnim( m_KeyArray[ nkey].nAnimId );
				}
			}
			if( m_Ss != null )
			{
				m_Ss.gameObject.SetActiveRecursively( m_KeyArray[ nkey ].bVisible );
				if( m_KeyArray[ nkey].nAnimId != -1 )
				{
					m_Ss.PlayAnim( m_KeyArray[ nkey].nAnimId );
				}
			}
			// Resetting the start time and then calling UpdateAnim snaps the sprite to the key's
			// start pose, since elapsed 0 gives fCoeff 0. The inner UpdateAnim result is ignored.
			m_fKeyStartTime = Time.time;
			UpdateAnim();
			
			// Audio part
			if( m_KeyArray[ nkey].mapAudio != MapAudio.Aud_Count )
			{
				// Aud_Count is used as the "no sound" marker, so any other value plays an effect
				// once on key entry.
				MapSpec.PlaySfx( m_KeyArray[ nkey].mapAudio, false );
			}
			
			// Anim_Cbk tells the caller that this key asks for a callback; otherwise Anim_Play.
			return ( m_KeyArray[ nkey].bPlayCbk ? AnimReturn.Anim_Cbk : AnimReturn.Anim_Play );
		}
		// Reached only after Destroy has cleared the key array.
		return AnimReturn.Anim_End;
	}
		
	//-----------------------------------------------------------------------
	//	Name	:	UpdateAnim
	//	Object	:	Joue l'animation courante
	//-----------------------------------------------------------------------
	public AnimReturn UpdateAnim()
	{
		// Computes fCoeff = elapsed / duration, capped at 1. For example, 0.25 s into a 0.5 s key
		// gives 0.5, so x = vStart.x + (vEnd.x − vStart.x) × 0.5, and rotation and scale use the
		// same coefficient. When the key's time is up, the method advances and returns
		// SetKeyFrame's result for the new key.
		if( m_bIsPlaying )
		{
			float fCurrentTime	= Time.time;
			float fElapsedTime 	= fCurrentTime - m_fKeyStartTime;
			
			float fCoeff		= Mathf.Min( 1.0f, fElapsedTime / m_KeyArray[ m_nCurrentKey ].fDuration );
			
			float fPosX			= m_KeyArray[ m_nCurrentKey ].vStart.x + ( m_KeyArray[ m_nCurrentKey ].vEnd.x - m_KeyArray[ m_nCurrentKey ].vStart.x ) * fCoeff;
			float fPosY			= m_KeyArray[ m_nCurrentKey ].vStart.y + ( m_KeyArray[ m_nCurrentKey ].vEnd.y - m_KeyArray[ m_nCurrentKey ].vStart.y ) * fCoeff;
			
			// Starting from the current local position keeps z; if both sprites exist, the
			// SuperSprite's position is the one used.
			Vector3 vPos		= Vector3.zero;
			if( m_Ps != null )
			{
				vPos			= m_Ps.transform.localPosition;
			}
			if( m_Ss != null )
			{
				vPos			= m_Ss.transform.localPosition;
			}
			vPos.x				= fPosX;
			vPos.y				= fPosY;
			
			float fRotate		= m_KeyArray[ m_nCurrentKey ].fStartRotate + ( m_KeyArray[ m_nCurrentKey ].fEndRotate - m_KeyArray[ m_nCurrentKey ].fStartRotate ) * fCoeff;
			float fScale		= m_KeyArray[ m_nCurrentKey ].fStartScale + ( m_KeyArray[ m_nCurrentKey ].fEndScale - m_KeyArray[ m_nCurrentKey ].fStartScale ) * fCoeff;
			
			if( m_Ps != null )
			{
				m_Ps.transform.localPosition= vPos;
				// Sets world rotation about the z axis, not local rotation.
				m_Ps.transform.rotation	= Quaternion.AngleAxis( fRotate, Vector3.forward );
				// Only the PackedSprite honours bIsFlipped, mirroring it with a negative x scale.
				m_Ps.transform.localScale= new Vector3( ( m_KeyArray[ m_nCurrentKey ].bIsFlipped ) ? -fScale : fScale, fScale, fScale );
			}
			if( m_Ss != null )
			{
				m_Ss.transform.localPosition= vPos;
				m_Ss.transform.rotation	= Quaternion.AngleAxis( fRotate, Vector3.forward );
				m_Ss.transform.localScale= new Vector3( fScale, fScale, fScale );
			}
			AnimReturn nReturn 	= AnimReturn.Anim_Play;
			// The key change is checked after posing, so a key's last frame lands exactly on its
			// end values because the coefficient is capped at 1.
			if( fElapsedTime >= m_KeyArray[ m_nCurrentKey ].fDuration )
			{
				if( m_nCurrentKey < ( m_KeyArray.Length - 1 ) )
				{
					m_nCurrentKey++;
				}
				else
				{
					m_nCurrentKey 	= 0;
					if( !m_bIsLoop )
					{
						// Non-looping playback stops here without calling SetKeyFrame, so the
						// sprite stays in the last key's end pose.
						m_bIsPlaying= false;
						return AnimReturn.Anim_End;
					}
				}
				// Entering the next key re-poses the sprite at that key's start and may play its
				// sound; this nests one SetKeyFrame-to-UpdateAnim call.
				nReturn				= SetKeyFrame( m_nCurrentKey );
			}
			return nReturn;
		}
		return AnimReturn.Anim_End;
	}
}
