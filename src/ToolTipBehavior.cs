/*
 * Measures how long the pointer hovers over an action button by hooking its input delegate, using
 * the one on the same object when none is assigned.
 */
using UnityEngine;

public class ToolTipBehavior : MonoBehaviour {

	public string m_sTxtId;
	public UIActionBtn m_Btn;
	private float m_fStartOverTime = -1.0f;
	// Use this for initialization
	void Start () {
		if (m_Btn == null) {
			m_Btn = gameObject.GetComponent<UIActionBtn>();
		}
		if (m_Btn != null) {
			m_Btn.AddInputDelegate( OnBtnOver );
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void OnBtnOver(ref POINTER_INFO ptr)
	{
        // Move and no-change events keep the time of the first such event; any other event resets
        // it to -1.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE)
        {
            if (m_fStartOverTime == -1f)
            {
                m_fStartOverTime = Time.time;
            }
            else
            {
                if (Time.time - m_fStartOverTime > 0.3f)
                {
                }
            }
        }
        else
        {
            m_fStartOverTime = -1f;
        }
	}
}
