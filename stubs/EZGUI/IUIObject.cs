// Replacement for the sprite/GUI plugin: the control interface, its delegates and pointer info.
public interface IUIObject
{
	object Data { get; set; }
}

public delegate void EZValueChangedDelegate(IUIObject obj);
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, TAP, MOVE }
	public INPUT_EVENT evt;
}
