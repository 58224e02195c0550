// The map's cut-scenes (ScenePlayer.PlayScene); sent as an int to the other player.

public enum Sce_Type
{
	Sce_Train,
	Sce_Treasure,
}
