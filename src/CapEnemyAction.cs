// A fort enemy's animation as the server sends it to the client; sent as an int, so the order must not change.
public enum CapEnemyAction
{
	Idle,
	Watch,
	Show,
	Shoot,
	Hide,
	Hit,
}
