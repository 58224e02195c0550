using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// Online games: the host opens its game on the game port and answers, on the same port over UDP,
/// the players looking for a game with the game's info; a joining player asks the game address,
/// lists the answers and connects to one, which its selected slot then mirrors. Address and port:
/// GAME_NET_ADDRESS and GAME_NET_PORT, else the game settings.
/// </summary>
public class UDPServer : MonoBehaviour
{
	const string QUERY = "GAME?";
	const float QUERY_DELAY = 1.0f;

	// A game that answered: where from, and "MapInfo.GetEncodedString;North and South controllers;
	// North and South difficulties;board prefab;board file;event file".
	public class GameFound
	{
		public IPEndPoint m_EndPoint;
		public string m_sInfo;
	}

	public List<GameFound> m_GameList = new List<GameFound>();
	private UdpClient m_Udp;
	// The game joined.
	private string m_sInfo;
	private float m_fNextQuery;

	public bool IsServer()
	{
		return Network.isServer;
	}

	// False when the game port cannot be opened.
	public bool Host()
	{
		CloseUdp();
		if (Network.InitializeServer(1, GetPort(), false) != NetworkConnectionError.NoError)
		{
			return false;
		}
		m_Udp = new UdpClient(new IPEndPoint(IPAddress.Parse(GetAddress()), GetPort()));
		return true;
	}

	// Starts looking for games; m_GameList fills as they answer.
	public void Join()
	{
		CloseUdp();
		m_GameList.Clear();
		m_Udp = new UdpClient();
		m_fNextQuery = Time.time;
	}

	public void Connect(int nGame)
	{
		GameFound Game = m_GameList[nGame];
		m_sInfo = Game.m_sInfo;
		CloseUdp();
		Network.Connect(Game.m_EndPoint.Address.ToString(), Game.m_EndPoint.Port);
	}

	public void Disconnect()
	{
		Network.Disconnect();
		CloseUdp();
		m_GameList.Clear();
	}

	void Update()
	{
		if (m_Udp == null)
		{
			return;
		}
		while (m_Udp.Available > 0)
		{
			IPEndPoint From = null;
			string sMsg;
			try
			{
				sMsg = Encoding.UTF8.GetString(m_Udp.Receive(ref From));
			}
			catch (SocketException)
			{
				continue;
			}
			MapInfo Info = GameSingleton.Instance.GetMapInfo();
			// A new game is offered once its board is laid out.
			if (IsServer() && sMsg == QUERY && Info.sMapPrefab != string.Empty)
			{
				byte[] Answer = Encoding.UTF8.GetBytes(string.Join(";", Info.GetEncodedString(), (int)Info.NorthCtrl, (int)Info.SouthCtrl, (int)Info.NorthDifficulty, (int)Info.SouthDifficulty, Info.sMapPrefab, Info.sMapFile, Info.sEventFile));
				m_Udp.Send(Answer, Answer.Length, From);
			}
			else if (!IsServer() && m_GameList.FindIndex(g => g.m_EndPoint.Equals(From)) < 0)
			{
				m_GameList.Add(new GameFound { m_EndPoint = From, m_sInfo = sMsg });
			}
		}
		if (!IsServer() && Time.time >= m_fNextQuery)
		{
			m_fNextQuery = Time.time + QUERY_DELAY;
			byte[] Query = Encoding.UTF8.GetBytes(QUERY);
			m_Udp.Send(Query, Query.Length, GetAddress(), GetPort());
		}
	}

	// The host loads the map at once; the player who joins loads it from the buffered load.
	void OnServerInitialized()
	{
		GameSingleton.Instance.m_NetLvlLoad.StartMultiGame();
	}

	// The game is full: it is no longer offered.
	void OnPlayerConnected(NetworkPlayer Player)
	{
		CloseUdp();
	}

	// The joiner's slot takes the host's sides, difficulties and board.
	void OnConnectedToServer()
	{
		GameSingleton Gs = GameSingleton.Instance;
		MapInfo Info = Gs.GetMapInfo();
		string[] sInfoArray = m_sInfo.Split(';');
		Info.SetMultiMode(MultiMode.Online);
		Info.NorthCtrl = (ControllerMode)int.Parse(sInfoArray[3]);
		Info.SouthCtrl = (ControllerMode)int.Parse(sInfoArray[4]);
		Info.NorthDifficulty = (GameDifficulty)int.Parse(sInfoArray[5]);
		Info.SouthDifficulty = (GameDifficulty)int.Parse(sInfoArray[6]);
		Info.sMapPrefab = sInfoArray[7];
		Info.sMapFile = sInfoArray[8];
		Info.sEventFile = sInfoArray[9];
		Gs.SetOnlineGame(true);
	}

	// The joiner tells the host in each new scene whether it runs the free version.
	void OnNetworkLoadedLevel()
	{
		if (GameSingleton.Instance.m_bClientGame)
		{
			GameSingleton.Instance.m_NetLvlLoad.SendClientFreemiumState();
		}
	}

	void OnDestroy()
	{
		CloseUdp();
	}

	void CloseUdp()
	{
		if (m_Udp != null)
		{
			m_Udp.Close();
			m_Udp = null;
		}
	}

	string GetAddress()
	{
		return System.Environment.GetEnvironmentVariable("GAME_NET_ADDRESS") ?? GameSingleton.Instance.m_GameSetting.sNetAddress;
	}

	int GetPort()
	{
		string sPort = System.Environment.GetEnvironmentVariable("GAME_NET_PORT");
		return (sPort != null) ? int.Parse(sPort) : GameSingleton.Instance.m_GameSetting.nNetPort;
	}
}
