// Stand-in for the Unity engine: static Network, declared; with no connection it acts as a lone peer.
namespace UnityEngine
{
	public static partial class Network
	{
		public static bool isServer { get { return false; } }
		public static bool isMessageQueueRunning = true;

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			return Object.Instantiate(prefab, position, rotation);
		}
		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }
		public static void RemoveRPCs(NetworkPlayer player) { }
		public static void RemoveRPCsInGroup(int group) { }
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetLevelPrefix(int prefix) { }
	}
}
