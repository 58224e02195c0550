using UnityEngine;

/// <summary>
/// The online client's taps on the campaign map: the client makes it with Network.Instantiate and
/// sends each new tap, in map coordinates, to its copy on the host, where the client's side plays it.
/// </summary>
public class MapClientListener : MonoBehaviour
{
	[System.NonSerialized] public MapSpec m_MapSpec;
	[System.NonSerialized] public bool m_bClient;

	void Update()
	{
		if (m_bClient && Input.GetMouseButtonDown(0))
		{
			Vector2 vPos = m_MapSpec.GetMapInputPos(Tools.GetTouchPosition((Vector2)Input.mousePosition, true));
			networkView.RPC("OnMapClickRPC", RPCMode.Server, vPos.x, vPos.y);
		}
	}

	[RPC]
	void OnMapClickRPC(float fX, float fY)
	{
		if (m_MapSpec != null)
		{
			m_MapSpec.OnClientMapClick(new Vector2(fX, fY));
		}
	}
}
