/*
 * Renders the game's cameras into one off-screen texture shown on a sprite plane, and maps input
 * positions from the browser window back into that texture's coordinates. Awake keeps the object
 * across level loads and stores its camera in a static. Start builds the 760x570 texture, puts it
 * on the "RenderPlane" sprite, calls ScanCameras and hides the "Wall". ScanCameras points each
 * other camera that has no target texture at that texture and installs GetMousePosition as the UI
 * manager's input remapper. The static helpers reach the instance fields through m_Camera, so they
 * depend on Awake having run.
 */
using UnityEngine;

public class FacebookScreen : MonoBehaviour
{
	
	private const float Y_BORDER_SIZE = 0;
	
	/// <summary>
	/// Virtual resolution of the render texture and render plane; Start reads these once, so later
	/// changes do not resize the texture.
	/// </summary>
	public static float m_fWidth = 760;
	public static float m_fHeight = 570;
	
	/// <summary>
	/// Reference size of the web window area that GetPosInWebWindow fits to the screen's aspect
	/// ratio.
	/// </summary>
	public static float m_FBWidth = 760;	
	public static float m_FBHeight = 720;
	
	/// <summary>
	/// Set at the end of Start; CheckResolution uses it to choose between rescanning cameras and
	/// loading the camera scene.
	/// </summary>
	public static bool m_bLoaded = false;
	
	public Sprite m_sprRender;
	
	public bool m_bIsFullScreen;
	
	/// <summary>
	/// Created in Start and given by ScanCameras to every camera it redirects; null until Start
	/// runs.
	/// </summary>
	static RenderTexture m_txGameScreen = null;
	/// <summary>
	/// Camera on this object, set in Awake; the static helpers fetch the FacebookScreen instance
	/// through it, so calling them before Awake fails.
	/// </summary>
	static Camera 		 m_Camera		= null;
	public static bool m_bResolutionError = false;
	/// <summary>
	/// True only after CheckResolution found render-texture support; RemapScreenPos applies the
	/// plane scaling only in this mode.
	/// </summary>
	static bool 		 m_bRenderToTextureMode = false;
	public static bool	m_bIsCameraScan = false;
	public FacebookProfil m_FaceBookProfil = null;
	/// <summary>
	/// Filled from the reference size in Tools rather than the device screen; CheckResolution
	/// refreshes it the same way.
	/// </summary>
	public static Resolution ScreenSize = GetScreenSize();
	
    void Awake()
	{
		
		Debug.Log("* FacebookCamera Awake()");
		
		// Keeps this camera object alive across level loads so that the static m_Camera stays
		// valid.
		DontDestroyOnLoad(this); 
		
		m_Camera = GetComponent<Camera>();
		
		
	}
	
	void Start () 
	{
		
		Debug.Log("* FacebookCamera Start()");
		
		m_txGameScreen = new RenderTexture((int)m_fWidth,(int)m_fHeight,24);
		m_txGameScreen.filterMode = FilterMode.Bilinear;
		m_txGameScreen.isPowerOfTwo = false;
		m_txGameScreen.format = RenderTextureFormat.ARGB32; //ARGB32

		// met a jour le render plane avec la resolution virtuelle
		GameObject renderPlane = GameObject.Find("RenderPlane");
		// If the plane is missing, m_sprRender keeps its inspector value, and the remap methods
		// still read its size and position.
		if (renderPlane != null)
		{
			Debug.Log("* FacebookScreen Applying Texture");
			m_sprRender = renderPlane.GetComponent<Sprite>();
		    m_sprRender.renderer.material.mainTexture = m_txGameScreen;
			m_sprRender.SetSize( m_fWidth, m_fHeight );
			m_sprRender.SetUVs( new Rect(0,0,1,1) );
			DontDestroyOnLoad(renderPlane); 
		}		
		
		Debug.Log("* FacebookScreen ScanCameras()");
		// Must come after the texture is created, because ScanCameras assigns m_txGameScreen to
		// each camera it finds.
		ScanCameras();
		
		GameObject wall = GameObject.Find("Wall");
		DontDestroyOnLoad(wall); 
		ResizeWall();
		
		
		Debug.Log("* FacebookScreen OK, End Start");
		
		// From now on CheckResolution rescans cameras directly instead of loading the camera scene
		// again.
		m_bLoaded = true;
		
	}
	
	/// <summary>
	/// Only deactivates the "Wall" object and its children; does nothing if no such object exists.
	/// </summary>
	public void ResizeWall()
	{
		GameObject wall = GameObject.Find("Wall");
		if ( wall != null )
		{
			wall.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Stretches one axis of the reference area to match the screen's aspect ratio, then rescales
	/// vPos from screen pixels into that stretched area and shifts it so the reference area stays
	/// centered. Returns whether either axis was rescaled.
	/// </summary>
	public static bool GetPosInWebWindow( ref Vector3 vPos)
	{
		bool bChanged = false;
		float fScreenAspectRatio = (float)UnityEngine.Screen.width/(float)UnityEngine.Screen.height;
	    float fTextureAspectRatio = m_FBWidth/m_FBHeight;
		float fNewTextureWidth = m_FBWidth;
	    float fNewTextureHeight = m_FBHeight;
		Vector2 OffsetVect = Vector2.zero;
		// Exact float comparison; when the ratios match, neither dimension is stretched and both
		// offsets stay zero.
		if ( fScreenAspectRatio != fTextureAspectRatio )
		{
			// Aspect ratio not equal, recaculate

			if (fScreenAspectRatio < fTextureAspectRatio)
			{
				// texture height matches screen height
				fNewTextureHeight= (fNewTextureHeight * fTextureAspectRatio) / fScreenAspectRatio;;
				// Example: an 800x800 screen has ratio 1.0, below 760/720, so the height grows to
				// 760 and the offset is -20; a click at (400,400) then maps to (380,360).
				OffsetVect.y = -(fNewTextureHeight - m_FBHeight ) / 2.0f;
				
			}
			else 
			{
				// texture width matches screen width
				fNewTextureWidth = (fNewTextureWidth* fScreenAspectRatio)/ fTextureAspectRatio;
				OffsetVect.x = -(fNewTextureWidth - m_FBWidth ) / 2.0f;
			}

        }
		
		// Each axis is changed only when the fitted size differs from the screen size, so a
		// 760x720 screen leaves vPos untouched and returns false.
		if ( UnityEngine.Screen.width != fNewTextureWidth)
		{
			// scale is not 1:1
			bChanged = true;
			vPos.x /= UnityEngine.Screen.width;
			vPos.x *= fNewTextureWidth;
			vPos.x += OffsetVect.x;
			
		}
		
		// y
		if ( UnityEngine.Screen.height != fNewTextureHeight)
		{
			// scale is not 1:1
			bChanged = true;
			vPos.y /= UnityEngine.Screen.height;
			vPos.y *= fNewTextureHeight;
			vPos.y += OffsetVect.y;
		}
		
		
		
		return bChanged;

	}

	// met à l'échelle la position en 'ScreenPos'
	public static Vector2 RemapScreenPos(Vector2 v2Pos)
	{
		// Widened to Vector3 for the ref call; z is 0 and is dropped again on return.
		Vector3 vPos = v2Pos;
		GetPosInWebWindow( ref vPos );
		
		// The window position is scaled by the plane's size over the virtual resolution, then
		// offset by the plane's world position.
		if ( m_bRenderToTextureMode ) {
			FacebookScreen fbWindow = m_Camera.gameObject.GetComponent<FacebookScreen>();
			vPos.x *= fbWindow.m_sprRender.width /  m_fWidth;
			vPos.y *= fbWindow.m_sprRender.height /  m_fHeight;
			
			vPos.x += fbWindow.m_sprRender.transform.position.x;
			vPos.y += fbWindow.m_sprRender.transform.position.y;
		}
		
		return vPos;
		
	}
	
	/// <summary>
	/// Installed by ScanCameras as the UI manager's per-camera remap callback; positions for camera
	/// id 0 pass through unchanged.
	/// </summary>
	public static Vector3 GetMousePosition(Vector3 vPos , int nCamId)
	{
		
		if ( nCamId != 0 )
		{
			// Example: with the plane at (380,285), half the virtual size, the shift is (380,360),
			// so the center of the reference area maps to (0,0).
			FacebookScreen fbWindow = m_Camera.gameObject.GetComponent<FacebookScreen>();
			
			// to web plug in
			GetPosInWebWindow( ref vPos );	
			// remap camera virtual res to plane
			vPos.x -= m_FBWidth / 2 + (fbWindow.m_sprRender.transform.position.x - m_fWidth / 2);
			vPos.y -= m_FBHeight / 2 + (fbWindow.m_sprRender.transform.position.y - m_fHeight / 2);
				
		}
		 
		return vPos;
		
	}
	
	public static void ScanCameras()
	{
		float width  = UnityEngine.Screen.width;
		float height = UnityEngine.Screen.height;
        float aspectRatio = width/height;
		// Horizontal stretch relative to 4:3; a 1920x1080 screen gives 1.7778/1.3333, about 1.33.
		float screenScale = aspectRatio / 1.33333333f;
		
		Vector2 vRes = new Vector2(m_fWidth , m_fHeight);
		foreach (Camera cam in FindObjectsOfType(typeof(Camera)))
		{ 
			// Skips this object's own camera and any camera that already has a target texture, so
			// later scans leave cameras handled earlier alone.
			if (cam != m_Camera && cam.targetTexture == null)
			{
				cam.targetTexture = m_txGameScreen;
				cam.rect = new Rect(0.0f,0.0f,vRes.x,vRes.y);		
				cam.transform.localScale = new Vector3( screenScale , 1.0f , 1.0f );
				
				// Sprites and panels are re-bound after the camera's target changes; the true
				// argument includes inactive children.
				foreach (SpriteRoot sprRoot in cam.GetComponentsInChildren<SpriteRoot>(true) as SpriteRoot[]) {
					sprRoot.SetCamera();
				}
				
				foreach (PanelSkin panelSkin in cam.GetComponentsInChildren<PanelSkin>(true) as PanelSkin[]) {
					panelSkin.Skin();
				}
            }
		}
		
		Tools.RescaleCamera(vRes.x , vRes.y);
		
		FacebookScreen fbWindow = m_Camera.gameObject.GetComponent<FacebookScreen>();
		// From here on, UI input positions are routed through GetMousePosition.
		UIManager.instance.m_cbkRemapPositionByCamera = new UIManager.RemapInputPositionDelegateByCamera( GetMousePosition );
		UIManager.instance.AddCamera(m_Camera , 512 , float.PositiveInfinity,0);
		UIManager.instance.m_bUseRemapByCamera = true;
		
		m_bIsCameraScan = true;
		
	}
	
	public static void CheckResolution()
	{
		Debug.Log("#### CheckResolution : " + SystemInfo.supportsRenderTextures + " ## " + m_bLoaded );
		ScreenSize = GetScreenSize();
		
		if ( SystemInfo.supportsRenderTextures)
		{
			
			m_bRenderToTextureMode = true;
			
			// Before Start has finished, loading the "FacebookCamera" scene additively brings in
			// the object whose Start performs the scan; afterwards ScanCameras runs directly to
			// pick up new cameras.
			if (m_bLoaded)
			{
				ScanCameras();
				
								
			} else {
				Debug.Log("+++++++++++++++BEFORE LoadLevelAdditive+++++++++++++++++++++++++++++++++++++++++++++");
				
				Application.LoadLevelAdditive("FacebookCamera");
				
				Debug.Log("+++++++++++++++AFTER LoadLevelAdditive+++++++++++++++++++++++++++++++++++++++++++++");
			}
		} else{
			Debug.Log("##############NO RENDER TO TEXTURE############################################");
			m_bRenderToTextureMode = false;
		}
	}
	
	/// <summary>
	/// Returns the reference size from Tools, not the device screen; other Resolution fields keep
	/// their defaults.
	/// </summary>
	public static Resolution GetScreenSize()
	{
		Resolution res = new Resolution();
		res.width = Tools.REF_WIDTH;
		res.height = Tools.REF_HEIGHT;
		
		return res;
	}
	
	/// <summary>
	/// Null when m_Camera is unset or its object has no FacebookScreen.
	/// </summary>
	public static FacebookProfil GetFacebookProfil()
	{
		if (m_Camera != null)
		{
			FacebookScreen fbWindow = m_Camera.gameObject.GetComponent<FacebookScreen>();
			if ( fbWindow != null )
				return fbWindow.m_FaceBookProfil;
		}
		return null;
	}
	
	public static FacebookBuyPopup GetFacebookBuyPopup()
	{
		return null;
	}
	
	/// <summary>
	/// Changes the stored flag to follow Screen.fullScreen and calls ResizeWall only on a change,
	/// so repeated calls do work only on transitions.
	/// </summary>
	public static void CheckFullScreen()
	{
		if (m_Camera != null)
		{
			FacebookScreen fbWindow = m_Camera.gameObject.GetComponent<FacebookScreen>();
			if ( fbWindow != null && Screen.fullScreen != fbWindow.m_bIsFullScreen)
			{
				fbWindow.m_bIsFullScreen = !fbWindow.m_bIsFullScreen;
				fbWindow.ResizeWall();
				
			}
		}
	}
}
