// Stand-in for the Unity engine: static Network, Unity's legacy networking between two processes over TCP
// (one server, one client). Reads arrive on background threads and are applied at the start of a frame
// (Poll); while a server is up or a connection is open or being made, or the game asked whether it is the
// server in the frame before (as it does each frame while it looks for games), a frame lasts at least 1/30 s of
// wall-clock time. Views made by Network.Instantiate show their maker's Transform on the other peer.
// Without a connection it acts as a lone peer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	public static partial class Network
	{
		internal enum Ev { Initialized, Accepted, Connected, Failed, Data, Closed }
		internal sealed class NetEvent
		{
			internal Ev m_Kind;
			internal int m_nSession;
			internal NetworkLink m_Link;
			internal TcpClient m_Client;
			internal byte[] m_Data;
		}
		sealed class Buffered
		{
			internal int m_nSender, m_nGroup;
			internal byte[] m_Data;
		}

		static readonly ConcurrentQueue<NetEvent> s_Inbox = new ConcurrentQueue<NetEvent>();
		static readonly List<Buffered> s_Buffer = new List<Buffered>(); // server: buffered RPCs and instantiates, in order
		static readonly List<(int group, byte[] data, bool buffered)> s_Held = new List<(int, byte[], bool)>();
		static readonly HashSet<int> s_Disabled = new HashSet<int>();
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static TimeSpan s_LastFrame;
		static NetworkPeerType s_PeerType;
		static TcpListener s_Listener;
		static NetworkLink s_Peer;
		static int s_nSession, s_nPlayer, s_nNextPlayer = 1, s_nNextAlloc;
		static bool s_bClosing, s_bAsked;
		static Queue<NetworkViewID> s_Given;
		internal static List<NetworkViewID> s_Spawned; // set while Network.Instantiate clones
		internal static int s_nLevelPrefix;

		public static bool isMessageQueueRunning = true;
		public static bool isServer { get { s_bAsked = true; return s_PeerType == NetworkPeerType.Server; } }
		static bool isClient { get { return s_PeerType == NetworkPeerType.Client; } }
		public static NetworkPlayer player { get { return new NetworkPlayer(s_nPlayer); } }
		internal static bool IsConnected { get { return s_PeerType == NetworkPeerType.Server || s_PeerType == NetworkPeerType.Client; } }

		// Listens on every address of this machine at listenPort, as Unity does; one client at a time is accepted.
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			// The connections and useNat arguments are ignored; Unity caps incoming players by
			// connections and uses NAT punchthrough when useNat is true.
			TcpListener listener = TcpListener.Create(listenPort);
			try { listener.Start(); }
			catch (SocketException)
			{
				Debug.LogError("Failed to initialize network interface. Is the listen port already in use?");
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			s_Listener = listener;
			s_PeerType = NetworkPeerType.Server;
			s_nPlayer = 0;
			int nSession = s_nSession;
			Post(new NetEvent { m_Kind = Ev.Initialized, m_nSession = nSession });
			Background(() =>
			{
				try
				{
					while (true)
						Post(new NetEvent { m_Kind = Ev.Accepted, m_nSession = nSession, m_Client = listener.AcceptTcpClient() });
				}
				catch (Exception) { }
			});
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(string IP, int remotePort)
		{
			s_PeerType = NetworkPeerType.Connecting;
			int nSession = s_nSession;
			Background(() =>
			{
				TcpClient client = new TcpClient();
				try
				{
					client.Connect(IP, remotePort);
					Post(new NetEvent { m_Kind = Ev.Connected, m_nSession = nSession, m_Client = client });
				}
				catch (Exception)
				{
					client.Dispose();
					Post(new NetEvent { m_Kind = Ev.Failed, m_nSession = nSession });
				}
			});
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			if (s_PeerType != NetworkPeerType.Disconnected && !s_bClosing)
				Shutdown(NetworkDisconnection.Disconnected);
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (!IsConnected)
				return Object.Instantiate(prefab, position, rotation);
			Object clone = Spawn(prefab, position, rotation, group, null, out List<NetworkViewID> ids);
			if (clone == null)
				return null;
			BinaryWriter w = Begin('I', true, group);
			w.Write(PathOf((prefab as GameObject ?? ((Component)prefab).gameObject).transform));
			WriteVector(w, position);
			w.Write(rotation.x); w.Write(rotation.y); w.Write(rotation.z); w.Write(rotation.w);
			w.Write(ids.Count);
			foreach (NetworkViewID id in ids)
				w.Write(id.m_nId);
			Send(group, End(w), true);
			return clone;
		}

		// Clones; its views take the ids given (a peer's instantiate), else newly allocated ones.
		static Object Spawn(Object prefab, Vector3 position, Quaternion rotation, int group, Queue<NetworkViewID> given, out List<NetworkViewID> ids)
		{
			s_Given = given;
			s_Spawned = ids = new List<NetworkViewID>();
			Object clone;
			try { clone = Object.Instantiate(prefab, position, rotation); }
			finally { s_Given = null; s_Spawned = null; }
			if (clone != null)
				foreach (NetworkView v in (clone as GameObject ?? ((Component)clone).gameObject).GetComponentsInChildren<NetworkView>(true))
				{
					v.group = group;
					v.m_bOwned = given == null;
				}
			return clone;
		}
		internal static NetworkViewID NextSpawnID()
		{
			NetworkViewID id = s_Given != null && s_Given.Count > 0 ? s_Given.Dequeue() : new NetworkViewID(0x40000000 | (s_nPlayer << 20) | ++s_nNextAlloc);
			s_Spawned.Add(id);
			return id;
		}
		static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		public static void Destroy(GameObject gameObject)
		{
			NetworkView view = gameObject.networkView;
			if (IsConnected && view != null)
			{
				BinaryWriter w = Begin('D', false, view.group);
				w.Write(view.viewID.m_nId);
				Send(view.group, End(w), false);
			}
			Object.Destroy(gameObject);
		}

		public static void RemoveRPCs(NetworkPlayer player) { Remove(false, player.m_nIndex); }
		public static void RemoveRPCsInGroup(int group) { Remove(true, group); }
		static void Remove(bool bGroup, int n)
		{
			if (isServer)
				s_Buffer.RemoveAll(b => (bGroup ? b.m_nGroup : b.m_nSender) == n);
			else if (isClient)
			{
				BinaryWriter w = Writer('X');
				w.Write(bGroup);
				w.Write(n);
				s_Peer.Send(End(w));
			}
		}

		// Messages of a disabled group wait, in order, until it is enabled again.
		public static void SetSendingEnabled(int group, bool enabled)
		{
			if (!enabled)
			{
				s_Disabled.Add(group);
				return;
			}
			s_Disabled.Remove(group);
			foreach (var m in s_Held.FindAll(h => h.group == group))
			{
				s_Held.Remove(m);
				Transmit(m.group, m.data, m.buffered);
			}
		}

		public static void SetLevelPrefix(int prefix) { s_nLevelPrefix = prefix; }

		internal static bool SendRPC(NetworkView view, string name, bool bBuffered, object[] args)
		{
			BinaryWriter w = Begin('R', bBuffered, view.group);
			w.Write(view.viewID.m_nId);
			w.Write(name);
			w.Write((byte)args.Length);
			foreach (object a in args)
				if (!WriteArg(w, a))
				{
					Debug.LogError("Can't send RPC function '" + name + "': argument of type " + (a == null ? "null" : a.GetType().Name) + " is not supported");
					return false;
				}
			Send(view.group, End(w), bBuffered);
			return true;
		}

		static void Send(int group, byte[] data, bool bBuffered)
		{
			if (s_Disabled.Contains(group))
				s_Held.Add((group, data, bBuffered));
			else
				Transmit(group, data, bBuffered);
		}

		static void Transmit(int group, byte[] data, bool bBuffered)
		{
			if (isServer && bBuffered)
				s_Buffer.Add(new Buffered { m_nSender = s_nPlayer, m_nGroup = group, m_Data = data });
			s_Peer?.Send(data);
		}

		internal static void Post(NetEvent e) { s_Inbox.Enqueue(e); }
		static void Background(ThreadStart work) { new Thread(work) { IsBackground = true }.Start(); }

		// Start of a frame: pacing, then what arrived, in order; the peer's messages wait while the queue is stopped.
		internal static void Poll()
		{
			if (s_PeerType != NetworkPeerType.Disconnected || s_bAsked)
			{
				TimeSpan left = s_LastFrame + TimeSpan.FromSeconds(1.0 / 30.0) - s_Clock.Elapsed;
				if (left > TimeSpan.Zero)
					Thread.Sleep(left);
			}
			s_LastFrame = s_Clock.Elapsed;
			s_bAsked = false;
			if (IsConnected)
				SendStates();
			while (s_Inbox.TryPeek(out NetEvent e) && (isMessageQueueRunning || e.m_Kind != Ev.Data) && s_Inbox.TryDequeue(out e))
				Handle(e);
		}

		// The Transforms of the views this peer instantiated, where they changed since last sent.
		static void SendStates()
		{
			foreach (NetworkView v in NetworkView.s_Views.Values)
			{
				if (v == null || !v.m_bOwned)
					continue;
				Transform t = v.transform;
				// The local position, rotation and scale are sent whatever the view observes and
				// however its synchronization is set, whereas Unity serializes the observed
				// component as that setting directs, and not at all when it is off.
				var state = (t.localPosition, t.localRotation, t.localScale);
				if (state.Equals(v.m_Sent))
					continue;
				v.m_Sent = state;
				BinaryWriter w = Begin('S', false, v.group);
				w.Write(v.viewID.m_nId);
				WriteVector(w, t.localPosition);
				w.Write(t.localRotation.x); w.Write(t.localRotation.y); w.Write(t.localRotation.z); w.Write(t.localRotation.w);
				WriteVector(w, t.localScale);
				Send(v.group, End(w), false);
			}
		}

		static void Handle(NetEvent e)
		{
			if (e.m_Link != null ? e.m_Link != s_Peer : e.m_nSession != s_nSession)
			{
				e.m_Client?.Dispose();
				return;
			}
			switch (e.m_Kind)
			{
			case Ev.Initialized:
				Broadcast("OnServerInitialized", null);
				break;
			case Ev.Accepted:
				if (s_Peer != null)
				{
					e.m_Client.Dispose();
					break;
				}
				s_Peer = new NetworkLink(e.m_Client, s_nNextPlayer++);
				BinaryWriter w = Writer('W');
				w.Write(s_Peer.m_nPlayer);
				s_Peer.Send(End(w));
				foreach (Buffered b in s_Buffer)
					s_Peer.Send(b.m_Data);
				Broadcast("OnPlayerConnected", new NetworkPlayer(s_Peer.m_nPlayer));
				break;
			case Ev.Connected:
				s_Peer = new NetworkLink(e.m_Client, 0);
				break;
			case Ev.Failed:
				s_PeerType = NetworkPeerType.Disconnected;
				Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
				break;
			case Ev.Closed:
				if (isServer)
				{
					NetworkPlayer gone = new NetworkPlayer(s_Peer.m_nPlayer);
					s_Peer.Close();
					s_Peer = null;
					Broadcast("OnPlayerDisconnected", gone);
				}
				else
				{
					bool bWasClient = isClient;
					Shutdown(NetworkDisconnection.LostConnection);
					if (!bWasClient)
						Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
				}
				break;
			case Ev.Data:
				Receive(e.m_Data);
				break;
			}
		}

		static void Receive(byte[] data)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			char kind = (char)r.ReadByte();
			if (kind == 'W')
			{
				s_nPlayer = r.ReadInt32();
				s_PeerType = NetworkPeerType.Client;
				Broadcast("OnConnectedToServer", null);
				return;
			}
			if (kind == 'X')
			{
				Remove(r.ReadBoolean(), r.ReadInt32());
				return;
			}
			bool bBuffered = r.ReadBoolean();
			int nGroup = r.ReadInt32();
			if (r.ReadInt32() < s_nLevelPrefix)
				return;
			if (isServer && bBuffered)
				s_Buffer.Add(new Buffered { m_nSender = s_Peer.m_nPlayer, m_nGroup = nGroup, m_Data = data });
			if (kind == 'I')
			{
				string sPath = r.ReadString();
				Vector3 pos = ReadVector(r);
				Quaternion rot = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
				Queue<NetworkViewID> given = new Queue<NetworkViewID>();
				for (int i = r.ReadInt32(); i > 0; i--)
					given.Enqueue(new NetworkViewID(r.ReadInt32()));
				GameObject prefab = PlayerLoop.s_GameObjects.Find(go => !go.m_bDestroyed && PathOf(go.transform) == sPath);
				if (prefab == null)
					Debug.LogError("Network.Instantiate: no prefab at '" + sPath + "'");
				else
					Spawn(prefab, pos, rot, nGroup, given, out _);
				return;
			}
			NetworkViewID id = new NetworkViewID(r.ReadInt32());
			NetworkView view = NetworkView.Find(id);
			if (kind == 'S')
			{
				if (view != null)
				{
					view.transform.localPosition = ReadVector(r);
					view.transform.localRotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
					view.transform.localScale = ReadVector(r);
				}
				return;
			}
			string sName = kind == 'R' ? r.ReadString() : "Destroy";
			if (view == null)
				Debug.LogError("Could't invoke RPC function '" + sName + "' because the networkView '" + id + "' doesn't exist");
			else if (kind == 'D')
				Object.Destroy(view.gameObject);
			else
			{
				object[] args = new object[r.ReadByte()];
				for (int i = 0; i < args.Length; i++)
					args[i] = ReadArg(r);
				view.Invoke(sName, args);
			}
		}

		static void Broadcast(string name, object arg)
		{
			foreach (GameObject go in PlayerLoop.s_GameObjects.ToArray())
				if (!go.m_bDestroyed && !go.InPrefab)
					Messages.Send(go, name, arg);
		}

		// A peer that was connected gets OnDisconnectedFromServer while still server or client, as in Unity.
		static void Shutdown(NetworkDisconnection how)
		{
			s_nSession++;
			s_Listener?.Stop();
			s_Listener = null;
			s_Peer?.Close();
			s_Peer = null;
			if (IsConnected)
			{
				s_bClosing = true;
				Broadcast("OnDisconnectedFromServer", how);
				s_bClosing = false;
			}
			s_PeerType = NetworkPeerType.Disconnected;
			s_Buffer.Clear();
			s_Held.Clear();
			while (s_Inbox.TryDequeue(out NetEvent e))
				e.m_Client?.Dispose();
			s_nLevelPrefix = 0;
		}

		internal static void Reset()
		{
			s_PeerType = NetworkPeerType.Disconnected;
			Shutdown(NetworkDisconnection.Disconnected);
			isMessageQueueRunning = true;
			s_Disabled.Clear();
			s_nPlayer = 0;
			s_nNextPlayer = 1;
			s_nNextAlloc = 0;
			NetworkView.Reset();
		}
	}
}
