/// <summary>
/// A change of one key of a map event's sprite, made when the event is placed on a region: nMask says
/// which end of the key moves, InterInfos how far toward the next or previous key (-1 = unset).
/// </summary>
public class FrameModificator
{
	public struct InterInfo
	{
		public float	fCoeff;
		public float	fSpeed;
		public float	fTime;
	}

	public int			nFrameId;
	public int			nSpriteId;
	public int			nMask;
	public InterInfo	InterInfos;
}
