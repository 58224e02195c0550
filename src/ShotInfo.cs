using UnityEngine;

// What a shot is: who fired it (AS_Neutral for cannon balls, which hit everyone), how hard it hits,
// and its flight from vStart to vEnd in fDuration seconds.
public class ShotInfo
{
	public ARMY_SIDE armySide;
	public float fResistance = 1.0f;
	public float fDamage = 1.0f;
	public float fDuration = 1.0f;
	public Vector2 vStart;
	public Vector2 vEnd;
	public bool bIsCannonBall;
}
