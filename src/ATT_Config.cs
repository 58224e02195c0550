using UnityEngine;
using System;

/// <summary>
/// Layout of the train attack: locomotive, wheels, smoke, machinist, obstacle offsets and the
/// places of the enemies on each wagon type. Positions are in screen units.
/// </summary>
public class ATT_Config : MonoBehaviour
{
	/// <summary>
	/// A place where an enemy stands: vPos.x from the wagon's left end, vPos.y from its middle
	/// height; bWindow false for a place on the roof or in an open wagon.
	/// </summary>
	[Serializable]
	public class WindowInfo
	{
		public Vector2 vPos;
		public bool bWindow;

		public WindowInfo(float fX, float fY, bool bIsWindow)
		{
			vPos = new Vector2(fX, fY);
			bWindow = bIsWindow;
		}
	}

	/// <summary>
	/// One entry per ATT_Wagon.WAGON_TYPE; the places are sorted from left to right.
	/// </summary>
	[Serializable]
	public class WagonInfo
	{
		public bool bHasWindows;
		public bool bMoveEnnemyInZ;
		public WindowInfo[] vWindowsArray;

		public WagonInfo(bool bWindows, bool bInZ, WindowInfo[] windows)
		{
			bHasWindows = bWindows;
			bMoveEnnemyInZ = bInZ;
			vWindowsArray = windows;
		}
	}

	public bool bHasLocomotive = true;
	public bool m_bMoveTrainInY = true;
	public int m_nWheelWagonCount = 8;

	// The good part of the jump, as a fraction of the two jump clips.
	public float StartJumpRatio = 0.1f;
	public float EndJumpRatio = 0.8f;

	public float m_fWarningDownCoeff = -0.25f;
	public float m_fWarningUpCoeff = 0.05f;

	public Vector2 vMachinistOffset = new Vector2(-812.0f, -250.0f);
	public Vector2 m_LocoWheels = new Vector2(-512.0f, -500.0f);
	public Vector3[] m_LocoSmokeWheelsArray = { new Vector3(-800.0f, -500.0f, 0.0f), new Vector3(-300.0f, -500.0f, 0.0f) };
	public Vector3[] m_WheelPosInWagonArray = { new Vector3(-850.0f, -500.0f, 0.0f), new Vector3(-180.0f, -500.0f, 0.0f) };

	// Offsets of the obstacle types 1 to 6 (OT_ROCK_1 to OT_TREE_2) from the OT_ROCK_0 place.
	public Vector3[] vObsOffsetArray =
	{
		new Vector3(0.0f, 5.0f, 0.0f),
		new Vector3(0.0f, 10.0f, 0.0f),
		new Vector3(0.0f, -20.0f, 0.0f),
		new Vector3(0.0f, 170.0f, 0.0f),
		new Vector3(0.0f, 180.0f, 0.0f),
		new Vector3(0.0f, 190.0f, 0.0f)
	};

	public WagonInfo[] vWagonsInfosArray =
	{
		// WT_LOCO
		new WagonInfo(false, false, null),
		// WT_GOODS
		new WagonInfo(false, false, new WindowInfo[]
		{
			new WindowInfo(180.0f, 120.0f, false), new WindowInfo(400.0f, 120.0f, false),
			new WindowInfo(620.0f, 120.0f, false), new WindowInfo(840.0f, 120.0f, false)
		}),
		// WT_CATTLE
		new WagonInfo(true, true, new WindowInfo[]
		{
			new WindowInfo(200.0f, 40.0f, true), new WindowInfo(400.0f, 40.0f, true),
			new WindowInfo(620.0f, 40.0f, true), new WindowInfo(820.0f, 40.0f, true)
		}),
		// WT_PASSENGERS
		new WagonInfo(true, false, new WindowInfo[]
		{
			new WindowInfo(140.0f, 40.0f, true), new WindowInfo(290.0f, 40.0f, true), new WindowInfo(440.0f, 40.0f, true),
			new WindowInfo(590.0f, 40.0f, true), new WindowInfo(740.0f, 40.0f, true), new WindowInfo(890.0f, 40.0f, true)
		}),
		// WT_ARMY
		new WagonInfo(true, false, new WindowInfo[]
		{
			new WindowInfo(190.0f, 40.0f, true), new WindowInfo(400.0f, 40.0f, true),
			new WindowInfo(620.0f, 40.0f, true), new WindowInfo(830.0f, 40.0f, true), new WindowInfo(930.0f, 120.0f, false)
		}),
		// WT_COAL
		new WagonInfo(false, true, new WindowInfo[]
		{
			new WindowInfo(250.0f, 90.0f, false), new WindowInfo(510.0f, 90.0f, false), new WindowInfo(770.0f, 90.0f, false)
		})
	};
}
