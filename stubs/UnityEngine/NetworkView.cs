// Stand-in for the Unity engine: NetworkView; an RPC runs the [RPC] methods of that name on the scripts of
// its GameObject, here and/or on the peer. Without a connection an RPC only logs, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class NetworkView : Behaviour
	{
		const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static int s_nSceneViews;
		static readonly Dictionary<NetworkViewID, NetworkView> s_Views = new Dictionary<NetworkViewID, NetworkView>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
		public int group;
		NetworkViewID m_ViewID;

		// Views of a level (scene built or added later) are numbered in creation order under the level prefix,
		// so two peers building the same level get the same ids; Network.Instantiate hands out its own ids.
		public NetworkView() { viewID = Network.s_Spawned != null ? Network.NextSpawnID() : NextSceneID(); }

		static NetworkViewID NextSceneID()
		{
			NetworkViewID id;
			do
				id = new NetworkViewID((Network.s_nLevelPrefix << 16) + ++s_nSceneViews);
			while (Find(id) != null);
			return id;
		}
		internal static void RestartSceneIDs() { s_nSceneViews = 0; }
		internal static void Reset()
		{
			s_Views.Clear();
			s_nSceneViews = 0;
		}

		public NetworkViewID viewID
		{
			get { return m_ViewID; }
			set
			{
				if (s_Views.TryGetValue(m_ViewID, out NetworkView v) && ReferenceEquals(v, this))
					s_Views.Remove(m_ViewID);
				m_ViewID = value;
				s_Views[value] = this;
			}
		}

		public static NetworkView Find(NetworkViewID viewID)
		{
			return s_Views.TryGetValue(viewID, out NetworkView v) && v != null ? v : null;
		}

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (!Network.IsConnected)
			{
				Debug.LogError("Can't send RPC function since no connection was started. (" + name + ")");
				return;
			}
			bool bBuffered = mode == RPCMode.OthersBuffered || mode == RPCMode.AllBuffered;
			if ((mode != RPCMode.Server || !Network.isServer) && !Network.SendRPC(this, name, bBuffered, args))
				return;
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer))
				Invoke(name, args);
		}

		internal void Invoke(string name, object[] args)
		{
			bool bFound = false;
			foreach (Component c in gameObject.m_Components.ToArray())
			{
				if (c.m_bDestroyed || !(c is MonoBehaviour mb))
					continue;
				MethodInfo m = Array.Find(Methods(c.GetType(), name), x => Fits(x, args));
				if (m == null)
					continue;
				bFound = true;
				try
				{
					if (m.Invoke(c, args) is IEnumerator routine)
						mb.StartCoroutine(routine);
				}
				catch (TargetInvocationException e) { Messages.LogException(e.InnerException); }
			}
			if (!bFound)
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to'" + gameObject.name + "'");
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			if (!s_Methods.TryGetValue((type, name), out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(FLAGS))
						if (m.Name == name && m.IsDefined(typeof(RPCAttribute), true))
							list.Add(m);
				s_Methods[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		static bool Fits(MethodInfo m, object[] args)
		{
			ParameterInfo[] p = m.GetParameters();
			if (p.Length != args.Length)
				return false;
			for (int i = 0; i < p.Length; i++)
				if (args[i] == null ? p[i].ParameterType.IsValueType : !p[i].ParameterType.IsInstanceOfType(args[i]))
					return false;
			return true;
		}
	}
}
