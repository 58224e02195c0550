using UnityEngine;

// Where a point stands against the river: its bank, gate or bridge, and the bridge id (-1 for none).
public struct SideInfo
{
	public RiverSide RSide;
	public int nBridgeId;
}
