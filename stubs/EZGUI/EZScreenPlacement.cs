// Replacement for the sprite/GUI plugin: screen placement, with the in-house global scale.
using UnityEngine;

public class EZScreenPlacement : MonoBehaviour
{
	public static float fScaleX = 1f;
	public static float fScaleY = 1f;
}
