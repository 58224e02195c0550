// The campaign map's sounds (MapSpec.PlaySfx); Aud_Count, the last, means no sound.
public enum MapAudio
{
	Aud_Btn,
	MapAud_RenfortAme,
	MapAud_RenfortFr,
	Aud_Count,
}
