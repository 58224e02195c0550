// Stand-in for the TestFlight platform service: checkpoints are only logged.
using UnityEngine;

public static class TestFlightBinding
{
	public static void PassCheckpoint(string checkpoint) { Debug.Log("[TestFlight] checkpoint " + checkpoint); }
}
