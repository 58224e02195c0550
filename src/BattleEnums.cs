// The battle's value sets. Several index arrays or sprite animations, so the order must not change.

public enum BATTLE_SIDE
{
	/// <summary>
	/// BS_Left and BS_Right are the two playable sides; BS_Count after them gives their number.
	/// </summary>
	BS_Left,
	BS_Right,
	BS_Count,
	/// <summary>
	/// Placed after BS_Count so it is never counted as a side.
	/// </summary>
	BS_None,
}

public enum UNIT_TYPE
{
	UType_Infantry,
	UType_Cavalry,
	UType_Artillry,
	/// <summary>
	/// Sizes every per-type array and stands for "no troop" in a strategy's target fields.
	/// </summary>
	UType_Count,
}

public enum UNIT_ANIM
{
	Anim_StandLeft,
	Anim_RunLeft,
	Anim_RunUp,
	Anim_RunDown,
	Anim_Brake,
	Anim_Death,
	Anim_Fire,
	Anim_FireLeft,
	Anim_RunFight,
	Anim_RunFightRight,
	Anim_Count,
}

public enum AnimAvailableBits
{
	/// <summary>
	/// Powers of two, so several bits combine in one mask.
	/// </summary>
	StandLeft = 1,
	StandRight = 2,
	RunUp = 4,
	RunDown = 8,
}

public enum InputMask
{
	/// <summary>
	/// Flags as well; a mask may hold left or right together with up or down.
	/// </summary>
	Input_Left = 1,
	Input_Right = 2,
	Input_Up = 4,
	Input_Down = 8,
}

public enum AvoidRectangle
{
	AR_Left = 1,
	AR_Right = 2,
	AR_Up = 4,
	AR_Down = 8,
}

public enum RegStrategieMove
{
	RSMove_None,
	RSMove_Pos,
	RSMove_Unit,
}

public enum ChargeModif
{
	None,
	Charge,
	Uncharge,
}

public enum TroupAction
{
	TAct_Wait,
	TAct_Attack,
	TAct_Retreat,
}

public enum SubAction
{
	SAct_None,
	SAct_Dodge,
}

public enum BattleState
{
	BS_Run,
	BS_Pause,
}

public enum MapReactor
{
	MapR_Normal,
	MapR_Block,
	MapR_OnBridge,
	MapR_OnUnsafeBridge,
	MapR_Dead,
}

public enum RiverSide
{
	RS_Left,
	RS_GateLeft,
	RS_OnBridge,
	RS_Right,
	RS_GateRight,
}

public enum PositionRegAnim
{
	Anim_Friend,
	Anim_Ennemi,
}
