using UnityEngine;

// map: the board of regions under the map camera; written with the campaign map.
public class MapBoard : MonoBehaviour
{
	public Country GetCountry(int nId)
	{
		// map:
		return null;
	}

	public void ShowHideRailway(int nRailWayId, bool bShow, int nSide)
	{
		// map:
	}
}
