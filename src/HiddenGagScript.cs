/*
 * Makes a sprite clickable. Each frame while active, it maps the object's box collider to a screen
 * rectangle and, on a left click inside it, plays the named animation and calls the registered
 * callback. A PackedSprite takes precedence over a SuperSprite when both exist. A click is ignored
 * while the chosen sprite is still animating, so the callback fires at most once per playback.
 * Active switches the whole check off, and AnimName picks the clip, "Gag" by default.
 */
using UnityEngine;

public class HiddenGagScript : MonoBehaviour
{
    public delegate void TriggerHiddenGag();
    private BoxCollider m_box = null;
    private PackedSprite m_sprites = null;
    private SuperSprite m_superSprite = null;
    private TriggerHiddenGag m_triggerCbk = null;
    private bool m_bIsActive = true;
    private string m_sAnimName = "Gag";
    // Use this for initialization
    void Start ()
    {
        // Components are fetched only once here, so components added later are not seen by Update.
        m_box = GetComponent<BoxCollider>();
        m_sprites = GetComponent<PackedSprite>();
        m_superSprite = GetComponent<SuperSprite>();

    }

    public void SetTriggerHiddenGag(TriggerHiddenGag cbk)
    {
        m_triggerCbk = cbk;
    }

    public bool Active
    {
        get { return m_bIsActive; }
        set { m_bIsActive = value; }
    }

    public string AnimName
    {
        get { return m_sAnimName; }
        set { m_sAnimName = value; }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (m_bIsActive)
        {
            // Without either sprite component, or without a BoxCollider, clicks do nothing.
            if (m_sprites != null || m_superSprite != null)
            {
                if (m_box != null)
                {
                    // The local position plus the collider centre is offset by half the screen
                    // size, treating localPosition as relative to the screen centre; for example,
                    // screen width 480 and x 40 give a centre of 280, and the rect is built around
                    // that point.
                    float x = SuperCamera.ScreenSize.width*0.5f + transform.localPosition.x + m_box.center.x;
                    float y = SuperCamera.ScreenSize.height*0.5f + transform.localPosition.y + m_box.center.y;
                    Rect area = new Rect(x - m_box.size.x * 0.5f, y - m_box.size.y * 0.5f, m_box.size.x, m_box.size.y);
                    if (Input.GetMouseButtonDown(0))
                    {
                        if (area.Contains(Tools.GetMousePosition()))
                        {
                            if (m_sprites != null)
                            {
                                if (!m_sprites.IsAnimating())
                                {
                                    m_sprites.PlayAnim(m_sAnimName);
                                    if (m_triggerCbk != null)
                                    {
                                        m_triggerCbk.Invoke();
                                    }
                                }
                            }
                            else if (m_superSprite != null)
                            {
                                if (!m_superSprite.IsAnimating())
                                {
                                    m_superSprite.PlayAnim(m_sAnimName);
                                    if (m_triggerCbk != null)
                                    {
                                        m_triggerCbk.Invoke();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
