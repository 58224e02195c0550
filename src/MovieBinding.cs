/*
 * Static bridge to native movie functions linked into the iOS player. Each method checks the
 * platform first, so no native call is made elsewhere.
 */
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
		// Only the iPhone player has the native movie symbols; elsewhere no movie plays.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
	  	{
			// Volume is fixed at 1.0, and the native success flag is discarded.
			iosPlayMovie(name, 1.0f, nBottomMargin);
		}
	}

	//***************************************************
	public static bool IsMoviePlaying() 
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
	  	{
			return iosIsMoviePlaying();
		}

		return false;
	}

	//***************************************************
	public static bool DestroyMovie() 
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
	  	{
			iosDestroyMovie();
		}

		// Returns false on every platform, whatever the native call did.
		return false;
	}

}
