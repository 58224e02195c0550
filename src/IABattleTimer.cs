/*
 * Holds a caller-supplied array of timer values alongside a same-length array of update times,
 * each set to -1; Destroy drops both.
 */
using UnityEngine;

public struct IABattleTimer
{
	public enum IABattleTimerType
	{
		move, 
		shoot
	}

	public float[] fTimerArray;
	public float[] fUpdateTimerArray;
	public IABattleTimer(float[] fArray)
	{
		fTimerArray = fArray;
		fUpdateTimerArray = new float[fTimerArray.Length];
		for (int i=0;i< fUpdateTimerArray.Length;i++)
		{
			fUpdateTimerArray[i] = -1;
		}
	}
	public void Destroy()
	{
		fTimerArray = null;
		fUpdateTimerArray = null;
	}
}
