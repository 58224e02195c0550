using UnityEngine;

public class MovieBinding : MonoBehaviour
{
	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern bool iosPlayMovie(string name, float fVolume, int nBottomMargin);

	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern bool iosIsMoviePlaying();	

	[System.Runtime.InteropServices.DllImport("__Internal")]
	private static extern void iosDestroyMovie();	

	//***************************************************
	public static void PlayMovie(string name, int nBottomMargin) 
	{
		// Only the macOS editor is skipped. Every other platform calls the native iOS symbols.
		if (Application.platform != RuntimePlatform.OSXEditor)
	  	{
			iosPlayMovie(name, 1.0f, nBottomMargin);
		}
	}

	//***************************************************
	public static bool IsMoviePlaying() 
	{
		if (Application.platform != RuntimePlatform.OSXEditor)
	  	{
			return iosIsMoviePlaying();
		}

		return false;
	}

	//***************************************************
	public static bool DestroyMovie() 
	{
		if (Application.platform != RuntimePlatform.OSXEditor)
	  	{
			iosDestroyMovie();
		}

		// Always returns false, whatever the platform.
		return false;
	}

}
