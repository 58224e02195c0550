/*
 * Holds one window slot of a wagon: its index in the wagon, position, window flag, and the flag
 * ATT_Wagon.Init uses to mark picked slots.
 */
using UnityEngine;

public class ATT_Window 
{
	public int m_nNumInWagon;
	public Vector2 m_v2Position = Vector2.zero;
	public bool m_bIsFree = true;
	public bool m_bIsWindow = true;

	//***************************************************
	public ATT_Window(int nNum, Vector2 v2Pos, bool bIsWindow) 
	{
		m_nNumInWagon = nNum;
		m_v2Position = v2Pos;
		m_bIsFree = true;
		m_bIsWindow = bIsWindow;
	}
}
