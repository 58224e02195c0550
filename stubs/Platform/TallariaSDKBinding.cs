// Stand-in for the app-store/support platform SDK: not available, so nothing is opened or sent.
using UnityEngine;

public static class TallariaSDKBinding
{
	public static void OpenWebPage(string url, string backLabel) { Debug.Log("[SDK] web page not available: " + url); }
	public static void OpenAppStorePage(string appId) { Debug.Log("[SDK] app store page not available: " + appId); }
	public static void SendEmail(string subject, string body) { Debug.Log("[SDK] e-mail not available: " + subject); }
}
