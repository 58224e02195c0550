// Stand-in for the Unity engine: legacy networking value types.
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Unity's legacy networking enums and id types; NetworkConnectionError keeps only three of
	/// Unity's many values.
	/// </summary>
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, CreateSocketOrThreadFailure = -2 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }

	public struct NetworkViewID
	{
		internal int m_nId;
		internal NetworkViewID(int id) { m_nId = id; }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.m_nId == b.m_nId; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.m_nId != b.m_nId; }
		public override bool Equals(object o) { return o is NetworkViewID v && v.m_nId == m_nId; }
		public override int GetHashCode() { return m_nId; }
		public override string ToString() { return "ViewID " + m_nId.ToString(CultureInfo.InvariantCulture); }
	}

	// The server is player 0; each client that joins gets the next index.
	public struct NetworkPlayer
	{
		internal int m_nIndex;
		internal NetworkPlayer(int index) { m_nIndex = index; }
		public override string ToString() { return m_nIndex.ToString(CultureInfo.InvariantCulture); }
	}
}
