using UnityEngine;

// online: finds and announces online games and opens the connection; written with the online play.
public class UDPServer : MonoBehaviour
{
	public bool IsServer()
	{
		// online:
		return Network.isServer;
	}

	public void Host(bool bNewGame)
	{
		// online:
	}

	public void Join()
	{
		// online:
	}

	public void Disconnect()
	{
		// online:
	}
}
