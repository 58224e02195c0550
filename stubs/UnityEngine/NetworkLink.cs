// Stand-in for the Unity engine: the wire of the legacy networking. A message is a little-endian int32
// length and a body: a kind byte ('W' welcome, 'R' RPC, 'I' instantiate, 'D' destroy, 'X' remove RPCs),
// for R/I/D a header (buffered, group, level prefix), then its fields; RPC arguments are tagged values.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
	// One TCP link to the other peer; a background thread reads whole messages into Network's inbox.
	internal sealed class NetworkLink
	{
		readonly TcpClient m_Client;
		readonly NetworkStream m_Stream;
		internal readonly int m_nPlayer;

		internal NetworkLink(TcpClient client, int player)
		{
			m_Client = client;
			m_nPlayer = player;
			client.NoDelay = true;
			m_Stream = client.GetStream();
			new Thread(Read) { IsBackground = true }.Start();
		}

		// A failed write closes the link; the reader then reports it closed.
		internal void Send(byte[] data)
		{
			byte[] frame = new byte[4 + data.Length];
			BitConverter.TryWriteBytes(frame, data.Length);
			data.CopyTo(frame, 4);
			try { m_Stream.Write(frame, 0, frame.Length); }
			catch (Exception) { Close(); }
		}

		internal void Close() { m_Client.Close(); }

		void Read()
		{
			try
			{
				BinaryReader r = new BinaryReader(m_Stream);
				while (true)
				{
					int n = r.ReadInt32();
					byte[] data = r.ReadBytes(n);
					if (data.Length < n)
						break;
					Network.Post(new Network.NetEvent { m_Kind = Network.Ev.Data, m_Link = this, m_Data = data });
				}
			}
			catch (Exception) { }
			Network.Post(new Network.NetEvent { m_Kind = Network.Ev.Closed, m_Link = this });
		}
	}

	public static partial class Network
	{
		static BinaryWriter Writer(char kind)
		{
			BinaryWriter w = new BinaryWriter(new MemoryStream());
			w.Write((byte)kind);
			return w;
		}
		static BinaryWriter Begin(char kind, bool bBuffered, int group)
		{
			BinaryWriter w = Writer(kind);
			w.Write(bBuffered);
			w.Write(group);
			w.Write(s_nLevelPrefix);
			return w;
		}
		static byte[] End(BinaryWriter w) { return ((MemoryStream)w.BaseStream).ToArray(); }

		static void WriteVector(BinaryWriter w, Vector3 v) { w.Write(v.x); w.Write(v.y); w.Write(v.z); }
		static Vector3 ReadVector(BinaryReader r) { return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); }

		// RPC arguments: int, float, bool, string, Vector3, NetworkViewID.
		static bool WriteArg(BinaryWriter w, object a)
		{
			switch (a)
			{
			case int i: w.Write((byte)'i'); w.Write(i); break;
			case float f: w.Write((byte)'f'); w.Write(f); break;
			case bool b: w.Write((byte)'b'); w.Write(b); break;
			case string s: w.Write((byte)'s'); w.Write(s); break;
			case Vector3 v: w.Write((byte)'v'); WriteVector(w, v); break;
			case NetworkViewID id: w.Write((byte)'n'); w.Write(id.m_nId); break;
			default: return false;
			}
			return true;
		}

		static object ReadArg(BinaryReader r)
		{
			switch ((char)r.ReadByte())
			{
			case 'i': return r.ReadInt32();
			case 'f': return r.ReadSingle();
			case 'b': return r.ReadBoolean();
			case 's': return r.ReadString();
			case 'v': return ReadVector(r);
			default: return new NetworkViewID(r.ReadInt32());
			}
		}
	}
}
