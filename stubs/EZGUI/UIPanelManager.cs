// Replacement for the sprite/GUI plugin: shows one panel at a time.
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION { Forwards, Backwards }
	public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }

	static UIPanelManager s_Instance;
	UIPanel m_Current;

	// The manager of the scene, created on first use when it has none.
	public static UIPanelManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				Object[] found = FindObjectsOfType(typeof(UIPanelManager));
				s_Instance = found.Length > 0 ? (UIPanelManager)found[0] : new GameObject("UIPanelManager").AddComponent<UIPanelManager>();
			}
			return s_Instance;
		}
	}

	public void BringIn(string panelName, MENU_DIRECTION dir)
	{
		foreach (UIPanel p in Resources.FindObjectsOfTypeAll(typeof(UIPanel)))
			if (p.name == panelName)
			{
				BringIn(p, dir);
				return;
			}
		Debug.Log("UIPanelManager: no panel " + panelName);
	}

	// Dismisses the panel shown (or, before any, the shown panels under the manager), then brings
	// the other in.
	public void BringIn(UIPanel panel, MENU_DIRECTION dir)
	{
		if (m_Current != null && m_Current != panel)
			m_Current.Dismiss();
		foreach (UIPanel p in GetComponentsInChildren<UIPanel>())
			if (p != panel)
				p.Dismiss();
		panel.BringIn();
		m_Current = panel;
	}
}
