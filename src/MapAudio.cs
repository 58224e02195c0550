// The campaign map's sounds (MapSpec.PlaySfx); Aud_Count, the last, means no sound.
public enum MapAudio
{
	Aud_Btn,
	MapAud_RenfortAme,
	MapAud_RenfortFr,
	MapAud_Attack,
	MapAud_Gold,
	MapAud_Train,
	Aud_Count,
}
