// One timed sound of a map event; a struct, because the event's array slots are written in place.

public struct SceneSound
{
	public int		nSndId;
	public bool		bLoop;
	public float	fStartTime;
	public float	fEndTime;
	public bool		bPlayed;
	public int		nChannel;
}
