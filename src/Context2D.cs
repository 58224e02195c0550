using UnityEngine;

// The scale from the 1024x768 layout the 2D scenes are made for to the screen.
public class Context2D
{
	static Context2D s_Instance;

	public Vector3 v3Scale = Vector3.one;

	public static Context2D GetInstance()
	{
		if (s_Instance == null)
		{
			s_Instance = new Context2D();
		}
		return s_Instance;
	}
}
