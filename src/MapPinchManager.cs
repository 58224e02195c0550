using UnityEngine;

/// <summary>
/// Pan and zoom of the board: moves and scales the board object under the camera, keeps it on
/// screen, and turns a screen point into a board point.
/// </summary>
public class MapPinchManager
{
	public const float	SCALE_MAX		= 3.0f;

	private GameObject	m_Map;
	private float		m_fScaleMin;

	public MapPinchManager( GameObject map, int nScaleMin )
	{
		m_Map			= map;
		m_fScaleMin		= nScaleMin;
		SetPinchValue( new Vector3( m_fScaleMin, m_fScaleMin, 1.0f ), m_Map.transform.localPosition );
	}

	/// <summary>
	/// Screen point (camera space, centre 0,0) to board point: undoes the board's offset and scale.
	/// </summary>
	public Vector2 GetMapInputPos( Vector2 vInput )
	{
		Vector3 vPos	= m_Map.transform.localPosition;
		return ( vInput - new Vector2( vPos.x, vPos.y ) ) / m_Map.transform.localScale.x;
	}

	/// <summary>
	/// Adds a drag and multiplies the zoom; the board may leave the screen by nMargin pixels at most.
	/// </summary>
	public void UpdatePinchWithAddValue( Vector2 vMove, float fPinch, int nMargin )
	{
		float fScale	= Mathf.Clamp( m_Map.transform.localScale.x * fPinch, m_fScaleMin, SCALE_MAX );
		Vector3 vPos	= m_Map.transform.localPosition + new Vector3( vMove.x, vMove.y, 0.0f );
		float fMaxX		= ( fScale - 1.0f ) * Screen.width * 0.5f + nMargin;
		float fMaxY		= ( fScale - 1.0f ) * Screen.height * 0.5f + nMargin;
		vPos.x			= Mathf.Clamp( vPos.x, -fMaxX, fMaxX );
		vPos.y			= Mathf.Clamp( vPos.y, -fMaxY, fMaxY );
		SetPinchValue( new Vector3( fScale, fScale, 1.0f ), vPos );
	}

	public void SetPinchValue( Vector3 vScale, Vector3 vMove )
	{
		m_Map.transform.localScale		= vScale;
		m_Map.transform.localPosition	= vMove;
	}
}
