// Replacement for the sprite/GUI plugin: the UI manager, holding the UI cameras and in-house remap settings.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public delegate Vector3 RemapInputPositionDelegateByCamera(Vector3 pos, int nCamId);

	static UIManager s_Instance;
	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
	public RemapInputPositionDelegateByCamera m_cbkRemapPositionByCamera;
	public bool m_bUseRemapByCamera;

	public static bool Exists() { return s_Instance != null; }
	public static UIManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				Object[] found = FindObjectsOfType(typeof(UIManager));
				s_Instance = found.Length > 0 ? (UIManager)found[0] : new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_Instance;
		}
	}

	void Awake() { s_Instance = this; }

	public void AddCamera(Camera cam, int mask, float depth, int index)
	{
		var list = new System.Collections.Generic.List<EZCameraSettings>(uiCameras);
		// Depth is dropped here; the library keeps it with the camera as its ray-cast depth.
		list.Insert(Mathf.Clamp(index, 0, list.Count), new EZCameraSettings { camera = cam, mask = mask });
		uiCameras = list.ToArray();
	}
}

[System.Serializable]
public class EZCameraSettings
{
	public Camera camera;
	public int mask;
}
