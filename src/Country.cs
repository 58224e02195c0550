/*
 * Holds one country on the map. It builds a GameObject with a Sprite under the camera transform
 * and textures it from Resources under "Country/". When a prefab is given it also adds a flag.
 * Side changes go through UpdateCountrySide, which stores the side, decides whether the flag shows
 * and tints the sprite by side. IsInTexture tests a point against the texture's alpha for hit
 * testing.
 */
using System;
using UnityEngine;

public class Country
{
    public CountryInfos		m_Infos;
	public Sprite			m_Sprite;
	public PackedSprite		m_PsFlag;

	private Texture2D		m_Texture;
	
	//------------------------------------------------------------------
	//	Name	:	Country ( Constructor )
	//	Object	:	
	//------------------------------------------------------------------
	public Country( CountryInfos infos, PackedSprite ArmyFlag, Transform CameraTransform )
	{
		m_Infos 			= infos;
		
		// Creation de l'emplacement du pays
		GameObject obj		= new GameObject();
		m_Sprite 			= obj.AddComponent<Sprite>();
		obj.name			= m_Infos.m_sName;
		obj.gameObject.transform.parent = CameraTransform;
		obj.gameObject.transform.localScale = Vector3.one;
		
		// Chargement de la texture associée
		LoadTexture();
		
		// Creation du drapeau
		if( ArmyFlag != null )
		{
			m_PsFlag 		= GameObject.Instantiate( ArmyFlag ) as PackedSprite;
			m_PsFlag.transform.parent = obj.transform;
			m_PsFlag.transform.localScale = Vector3.one;
			// The flag's position is m_vFlagPos made relative to the country object, whose
			// position LoadTexture set from m_vPosition, or which stays at zero if the texture did
			// not load.
			m_PsFlag.transform.localPosition = m_Infos.m_vFlagPos - obj.transform.localPosition;
			UpdateCountrySide();
		}
		// Neutral countries start hidden.
		ShowHide( m_Infos.m_ArmySide != ARMY_SIDE.AS_Neutral );
	}
	
	//------------------------------------------------------------------
	//	Name	:	m_CountryColorArray 
	//	Object	:	Couleurs des cartes à chaque camp
	//------------------------------------------------------------------
	static public Color[]	COUNTRYCOLORARRAY =
	{
		new Color(50.0f/255.0f,50.0f/255.0f,255.0f/255.0f),// Alliés
		new Color( 0.0f/255.0f, 0.0f/255.0f,  0.0f/255.0f),// Central
		new Color( 255.0f/255.0f, 255.0f/255.0f, 255.0f/255.0f)	// Neutre
	};
	
	public void UpdateCountrySide()
	{
		UpdateCountrySide( m_Infos.m_ArmySide );
	}
	
	//------------------------------------------------------------------
	//	Name	:	UpdateCountrySide
	//	Object	:	Rafraichit l'etat d'un pays ( drapeau )
	//------------------------------------------------------------------
	public void UpdateCountrySide( ARMY_SIDE As )
	{
		m_Infos.m_ArmySide = As;

		GameSingleton instance = GameSingleton.Instance;
		if( m_PsFlag != null )
		{
			bool bHasFlag 		= false;
			// The flag's animation index equals the side value.
			int nSide 			= (int) As;

			// With the "STATIONSFLAGS" option, flags mark rail stations regardless of side;
			// otherwise every non-neutral country shows one.
			if( instance.m_GameSetting.IsOptions( "STATIONSFLAGS" ) )
			{
				bHasFlag 		= m_Infos.m_bIsRailStation;
			}
			else
			{
				bHasFlag 		= ( As != ARMY_SIDE.AS_Neutral );
			}
			m_PsFlag.gameObject.SetActiveRecursively( bHasFlag );
			if( bHasFlag  )
			{
				m_PsFlag.PlayAnim( nSide );
			}
		}
		{
			// COUNTRYCOLORARRAY is indexed by the side value, so its order must follow ARMY_SIDE;
			// the tint is drawn at alpha 0.8.
			Color color			= COUNTRYCOLORARRAY[ (int) m_Infos.m_ArmySide ];
			color.a				= 0.80f;
			m_Sprite.SetColor( new Color( color.r, color.g, color.b, color.a ) );
		}
	}

	public void SetColor( Color color )
	{
		m_Sprite.SetColor( new Color( color.r, color.g, color.b, color.a ) );
	}

	public void LoadTexture()
	{
		m_Texture 				= Resources.Load( "Country/" + m_Infos.m_sTexName ) as Texture2D;
		if( m_Texture != null )
		{
			m_Sprite.height 	= m_Texture.height;
			// The converted width may differ from the texture width, and IsInTexture rescales x to
			// make up for it.
			m_Sprite.width 		= Tools.ConvertWidthToIPhoneResolution( m_Texture.width );
			m_Sprite.gameObject.renderer.material.mainTexture = m_Texture;
			m_Sprite.gameObject.renderer.material.shader = Shader.Find( "Transparent/Vertex Colored" );
			m_Sprite.gameObject.transform.localPosition	= m_Infos.m_vPosition;		
			
			m_Sprite.SetUVs( new Rect( 0.0f, 0.0f, 1.0f, 1.0f ) );
		}
	}
	//------------------------------------------------------------------
	//	Name	:	ShowHide
	//	Object	:	Visual hide given country
	//------------------------------------------------------------------
	public void ShowHide( bool bIsShow )
	{
		m_Sprite.gameObject.SetActiveRecursively( bIsShow );
		UpdateCountrySide();
	}

	public bool IsInTexture( Vector2 vPos )
	{
		// vPos is in sprite pixels; x is scaled to texture pixels and capped at the last column,
		// while y is used as is. For example, sprite width 200, texture width 100 and x 150 give u
		// 75. A point hits when alpha is at least 0.2.
		if( m_Texture != null )
		{
			float u 		= vPos.x;
			if( m_Texture.width != m_Sprite.width )
			{
				u 			= Mathf.Min( m_Texture.width-1, ( u/m_Sprite.width ) * m_Texture.width );
			}
			Color color		= m_Texture.GetPixel( (int)u, (int)vPos.y );
			return color.a >= 0.20f;
		}
		return false;
	}
	
	//------------------------------------------------------------------
	//	Name		:	ReplaceCountry
	//	Object		:	Put Country Into Right empacement ( from map )
	//------------------------------------------------------------------
	public void ReplaceCountry()
	{
		// Moves the sprite back to its stored map position.
		m_Sprite.gameObject.transform.localPosition	= m_Infos.m_vPosition;		
	}
	
	//------------------------------------------------------------------
	//	Name		:	PrintTexture
	//	Object		:	Visual debuging only
	//------------------------------------------------------------------
	public void PrintTexture()
	{
		string sOut 		= string.Empty;
		if( m_Texture != null )
		{
			// Samples every fourth row from the top down and every fourth column, printing '.' for
			// any non-zero alpha as a text outline of the country.
			for( int i=m_Texture.height; i>=0; i-=4 )
			{
				for( int j=0; j<m_Texture.width; j+=4 )
				{
					Color color 	= m_Texture.GetPixel( j, i );
					sOut 			+= ( color.a != 0.0f ) ?  "." : " ";
				}
				sOut			+= "\n";
			}
		}
		Debug.Log( " ## " + ( ( m_Texture != null ) ? m_Texture.name : string.Empty ) + "\n" + sOut );
	}
	
	//------------------------------------------------------------------
	//	Name		:	ShowFlag
	//	Object		:	Visualy displays country flag from gamehud
	//------------------------------------------------------------------
	public void ShowFlag( bool bIsShow )
	{
		if( m_PsFlag != null )
		{
			m_PsFlag.gameObject.SetActiveRecursively( bIsShow );
		}
	}
}
