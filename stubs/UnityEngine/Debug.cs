// Stand-in for the Unity engine: Debug log, routed to UnityHost.LogHandler.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { UnityHost.LogHandler?.Invoke(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Log(message); }
	}
}
