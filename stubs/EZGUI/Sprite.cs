// Replacement for the sprite/GUI plugin: the plain sprite (a texture window with UV clips).
using UnityEngine;

public class Sprite : SpriteRoot
{
	public UVAnimation_Multi[] animations = new UVAnimation_Multi[0];
	public Vector2 lowerLeftPixel;

	public void SetLowerLeftPixel(int x, int y) { lowerLeftPixel = new Vector2(x, y); }
}

[System.Serializable]
public class UVAnimation_Multi
{
	public UVAnimation_Auto[] clips = new UVAnimation_Auto[0];

	// Frames are not drawn here, so there is nothing to rebuild from the clips.
	public void BuildUVAnim(SpriteRoot s) { }
}

[System.Serializable]
public class UVAnimation_Auto : UVAnimation
{
	public Vector2 start;
}
