// Stand-in for the Unity engine: NetworkView, declared; without a connection an RPC only logs, as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class NetworkView : Behaviour
	{
		static int s_nNextId;
		static readonly Dictionary<NetworkViewID, NetworkView> s_Views = new Dictionary<NetworkViewID, NetworkView>();
		public int group;
		NetworkViewID m_ViewID;

		public NetworkView() { viewID = new NetworkViewID(++s_nNextId); }

		public NetworkViewID viewID
		{
			get { return m_ViewID; }
			set { s_Views.Remove(m_ViewID); m_ViewID = value; s_Views[value] = this; }
		}

		public static NetworkView Find(NetworkViewID viewID)
		{
			return s_Views.TryGetValue(viewID, out NetworkView v) && v != null ? v : null;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Debug.LogError("Can't send RPC function since no connection was started. (" + name + ")");
		}
	}
}
