// The fort attacker's action; sent as an int, so the order must not change. The animation of each bears its name.
public enum CapPlayerAction
{
	Idle,
	Shoot,
	Reload,
	Hide,
	Hit,
	Win,
	Lose,
}
