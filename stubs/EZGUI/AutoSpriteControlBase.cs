// Replacement for the sprite/GUI plugin: what every control holds (text, data, delegates) and what a tap does.
using System.Reflection;
using UnityEngine;

public abstract class AutoSpriteControlBase : SpriteBase, IUIObject
{
	public SpriteText spriteText;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public object data;
	public bool bCallbackWhenDisable;   // input delegates still hear a disabled control
	string m_sText = "";
	bool m_bEnabled = true;
	EZValueChangedDelegate m_Changed;
	EZInputDelegate m_Input;

	public object Data { get { return data; } set { data = value; } }
	public string Text
	{
		get { return spriteText != null ? spriteText.Text : m_sText; }
		set { m_sText = value; if (spriteText != null) spriteText.Text = value; }
	}
	public virtual bool controlIsEnabled { get { return m_bEnabled; } set { m_bEnabled = value; } }
	protected virtual bool IsPressable() { return m_bEnabled; }

	public void SetValueChangedDelegate(EZValueChangedDelegate del) { m_Changed = del; }
	public void AddInputDelegate(EZInputDelegate del) { m_Input += del; }
	public void RemoveInputDelegate(EZInputDelegate del) { m_Input -= del; }

	// Stand-in only: what a tap on the control does (the host's "press" command).
	public void HostPress()
	{
		if (!gameObject.active)
			return;
		bool bPressable = IsPressable();
		if (m_Input != null && (bPressable || bCallbackWhenDisable))
		{
			POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.PRESS };
			m_Input(ref ptr);
			ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
			m_Input(ref ptr);
		}
		if (bPressable)
			Tap();
	}

	// Fires the value-changed delegate, then the inspector's method to invoke (private ones too).
	protected virtual void Tap()
	{
		if (m_Changed != null)
			m_Changed(this);
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
			return;
		for (System.Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodToInvoke, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (m != null)
			{
				m.Invoke(scriptWithMethodToInvoke, null);
				return;
			}
		}
		Debug.LogError("No method " + methodToInvoke + " on " + scriptWithMethodToInvoke.name);
	}
}
