using UnityEngine;

// Shared assets of the popups: the smaller font for low-resolution devices.
public class AssetHolder : MonoBehaviour
{
	public TextAsset Font3GS;
	public Material Font3GSMat;
}
