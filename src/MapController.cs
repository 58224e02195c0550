using UnityEngine;

/// <summary>
/// Gives the orders of one side on the campaign map: MapSpec starts it at the side's move phase and
/// asks it for orders each frame while no move is running.
/// </summary>
public abstract class MapController
{
	protected MapSpec		m_Map;
	protected ARMY_SIDE		m_Side;

	public MapController( MapSpec map, ARMY_SIDE As )
	{
		m_Map			= map;
		m_Side			= As;
	}

	public virtual void StartTurn()
	{
	}

	public abstract void UpdateOrders();
}
