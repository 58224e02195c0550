// Stand-in for the Game Center platform service: achievement reports are only logged.
using UnityEngine;

public static class GameCenterBinding
{
	public static void ReportAchievement(string label) { Debug.Log("[GameCenter] achievement " + label); }
}
