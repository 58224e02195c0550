using UnityEngine;

// map: the map's zoom and scroll; written with the campaign map.
public class PinchManager : MonoBehaviour
{
	public void SetPinchValue(Vector3 vScale, Vector3 vMove)
	{
		// map:
	}
}
