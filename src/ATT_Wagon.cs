/*
 * Sets up one wagon object. Init shifts its sprites for the camera, reads the wagon type's
 * settings from the engine config and builds its windows. It then randomly picks which windows may
 * hold enemies and returns that pick as text. InitWindows can replace the pick from such text, and
 * GetWindow maps positions in the sorted pick to windows. The X and Y getters undo the camera
 * shift, and the delta-Y pair moves the wagon relative to the height recorded at the end of Init.
 */
using UnityEngine;

public class ATT_Wagon : MonoBehaviour 
{
	public enum WAGON_TYPE
	{
		WT_LOCO = 0,
		WT_GOODS,
		WT_CATTLE,
		WT_PASSENGERS,
		WT_ARMY,
		WT_COAL
	}
	PackedSprite 	m_sprites;

	int				m_nNumWagon = -1;
	WAGON_TYPE 		m_nType;

	ATT_Window[] 	m_windowArray;
	int 			m_nWindowCount;

	int[]			m_nWindowIdxArray = null;

	bool			m_bHasWindows = true;
	bool			m_bMoveEnemyInZ;

	/// <summary>
	/// Stays -1 until Init records the local Y, so SetDeltaY and GetDeltaY are meaningful only
	/// after Init.
	/// </summary>
	float			m_fDefaultY = -1;

	//***************************************************
	public string Init(float fPosX, int nNumWagon, int nTypeWagon)
	{
		m_sprites = GetComponent<PackedSprite>();
		if (m_sprites != null)
		{
			//EXPLANATION: because of SuperCamera, I need to adapt the offset (NEW_POS_X = ORIGIN_POS_X - CAMERA_WIDTH / 2)
			m_sprites.offset.x = fPosX - Tools.GetSuperCameraScreenWidth() * 0.5f;

			//EXPLANATION: get all packedsprites in all children to adapt the offet, too
			PackedSprite[] tabSpriteChild = gameObject.GetComponentsInChildren<PackedSprite>();
			foreach (PackedSprite pSprite in tabSpriteChild)
			{
				// Every child ends with the same offset x, e.g. fPosX 300 on a 960-wide screen
				// gives -180.
				pSprite.offset.x = m_sprites.offset.x;
			}

		}


		m_nNumWagon 		= nNumWagon;
		m_nType 			= (WAGON_TYPE)nTypeWagon;

		string sTxt = string.Empty;

		ATT_Config cConfig = ATT_Engine.Instance.m_AttConfig;
		// nTypeWagon both indexes the config array and is cast to WAGON_TYPE, so it must be valid
		// for both.
		m_bHasWindows = cConfig.vWagonsInfosArray[nTypeWagon].bHasWindows;

		m_bMoveEnemyInZ = cConfig.vWagonsInfosArray[nTypeWagon].bMoveEnnemyInZ;

		//fill windows
		if (cConfig.vWagonsInfosArray[nTypeWagon].vWindowsArray != null)
		{
			m_nWindowCount = cConfig.vWagonsInfosArray[nTypeWagon].vWindowsArray.Length;
			m_windowArray = new ATT_Window[m_nWindowCount];

			for (int i = 0; i < m_nWindowCount; i++)
			{
				m_windowArray[i] = new ATT_Window(i, cConfig.vWagonsInfosArray[nTypeWagon].vWindowsArray[i].vPos, cConfig.vWagonsInfosArray[nTypeWagon].vWindowsArray[i].bWindow);
			}
		}
		else
		{
			m_nWindowCount = 0;
			m_windowArray = null;
		}

		
		//If there are windows on this wagon, choose N windows where
		//enemies can be (in z-dim)
		if (m_nWindowCount > 0)
		{
			//reset all windows to not chosen
			for (int i = 0; i < m_nWindowCount; i++)
			{
				// During the pick, m_bIsFree marks a chosen window: false means not yet picked.
				m_windowArray[i].m_bIsFree = false;
			}

			// Capping at the window count keeps the redraw loop finite, since an unpicked window
			// remains while fewer than m_nWindowCount are chosen.
			int nNbWindows = Mathf.Min(ATT_Engine.m_nEnemyByWagonMax, m_nWindowCount);
			
			m_nWindowIdxArray = new int[nNbWindows];

			int nRand = 0;
			for (int i = 0; i < nNbWindows; i++)
			{
				do
				{
					nRand = Random.Range(0, m_nWindowCount);
				}while(m_windowArray[nRand].m_bIsFree);

				m_nWindowIdxArray[i] = nRand;
				m_windowArray[nRand].m_bIsFree = true;
				
			}

			// Sorted so the text and GetWindow follow window order, e.g. picks 4 then 1 give [1,
			// 4] and the text 1%4.
			System.Array.Sort( m_nWindowIdxArray);			
			for (int i = 0; i < m_nWindowIdxArray.Length; i++)
			{
				sTxt += m_nWindowIdxArray[i] + ((i != m_nWindowIdxArray.Length-1) ? "%" : string.Empty);
			}
		}


		//default y for lossage effect
		m_fDefaultY = gameObject.transform.localPosition.y;

		return sTxt;
	}

	//***************************************************
	public void InitWindows(string sTxt)
	{
		// sTxt must hold one or more integers joined by %, since int.Parse throws on any other
		// token, the empty string included. Only the index list is replaced; window flags keep
		// Init's values.
		string[] tabTxt = sTxt.Split( new string[]{ "%" }, System.StringSplitOptions.None );
		int nLength = tabTxt.Length;
		m_nWindowIdxArray = new int[nLength];

 		for (int i = 0; i < nLength; i++)
 		{
 			m_nWindowIdxArray[i] = int.Parse(tabTxt[i]);
 		}

 		sTxt = string.Empty;
 		for (int i = 0; i < m_nWindowIdxArray.Length; i++)
		{
			sTxt += m_nWindowIdxArray[i] + ((i != m_nWindowIdxArray.Length-1) ? "%" : string.Empty);
		}
	}

	//***************************************************
	public void Destroy()
	{
		m_sprites = null;

		if (m_windowArray != null)
		{
			for (int i = 0; i < m_windowArray.Length; i++)
			{
				m_windowArray[i] = null;
			}

			m_windowArray = null;
		}

		m_nWindowIdxArray = null;
	}
	
	//***************************************************
	public float GetX() 
	{ 
		if (m_sprites != null)
		{
			//EXPLANATION: because of SuperCamera, I need to adapt the offset (NEW_POS_X = ORIGIN_POS_X - CAMERA_WIDTH / 2)
			return (m_sprites.offset.x + Tools.GetSuperCameraScreenWidth() * 0.5f + transform.localPosition.x);
		}
		return 0;
	}

	//***************************************************
	public float GetY() 
	{ 
		if (m_sprites != null)
		{
			//EXPLANATION: because of SuperCamera, I need to adapt the offset (NEW_POS_Y = ORIGIN_POS_Y - CAMERA_HEIGHT / 2)
			return (m_sprites.offset.y + Tools.GetSuperCameraScreenHeight() * 0.5f + transform.localPosition.y);
		}
		return 0;
	}

	//***************************************************
	public int GetNumWagon()
	{
		return m_nNumWagon;
	}

	//***************************************************
	public int GetWindowCount()
	{
		return m_nWindowCount;
	}

	public WAGON_TYPE GetWagonType()
	{
		return m_nType;
	}

	//***************************************************
	public bool IsWagonWithoutWindows()
	{
		return !m_bHasWindows;
	}

	//***************************************************
	public bool IsWagonMoveEnemyInZ()
	{
		return m_bMoveEnemyInZ;
	}

	//***************************************************
	public ATT_Window GetWindow(int nNumWindow)
	{
		// nNumWindow is a position in the sorted pick: with picks [1, 4], GetWindow(1) returns
		// window 4.
		if (m_nWindowIdxArray != null && nNumWindow >= 0 && nNumWindow < m_nWindowIdxArray.Length)
			return GetWindowByIdx(m_nWindowIdxArray[nNumWindow]);

		return null;
	}

	//***************************************************
	ATT_Window GetWindowByIdx(int nWindowIdx)
	{

		if (m_windowArray != null && nWindowIdx >= 0 && nWindowIdx < m_nWindowCount)
			return m_windowArray[nWindowIdx];

		return null;
	}

	//***************************************************
	public void SetPosX(float fPosX)
	{
		Vector3 pos = transform.localPosition;
		pos.x = fPosX;
		transform.localPosition = pos;
	}

	//***************************************************
	public void SetDeltaY(float fDeltaY)
	{
		Vector3 pos = transform.localPosition;
		// Example: default Y 20 and fDeltaY 3 put the wagon at 23, and GetDeltaY then returns 3.
		pos.y = m_fDefaultY + fDeltaY;
		transform.localPosition = pos;
	}

	//***************************************************
	public float GetDeltaY()
	{
		return transform.localPosition.y - m_fDefaultY;
	}

}
