// The bridge value sets of the battlefield.
namespace BattlefieldEnums
{
	public enum OnBridgeState
	{
		Bri_OnSafe,
		Bri_OnNoSafe,
		Bri_Off,
	}

	public enum GATE_TYPE
	{
		GateLeft,
		GateRight,
	}

	public enum BRIDGE_State
	{
		BRI_NORMAL,
		BRI_DAMAGED,
		BRI_BROKEN,
	}
}
