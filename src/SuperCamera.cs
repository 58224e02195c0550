using UnityEngine;

// The 2D camera's virtual screen: scene coordinates run from -size/2 to +size/2 around its centre.
public class SuperCamera
{
	public static Resolution ScreenSize = new Resolution { width = Tools.REF_WIDTH, height = Tools.REF_HEIGHT };
}
