/*
 * Loads a credits text resource, turns it into coloured SpriteText content, and scrolls that text
 * upward at a fixed speed until it has fully passed the screen, then calls an optional end
 * callback. ParseFile fills the text and recomputes the shared START_Y and SIZE_Y bounds from the
 * screen and text height. Start parses the file and leaves the credits idle at START_Y. A caller
 * must call StartScrolling to begin, and can register a callback with SetEndDelegate.
 */
using UnityEngine;

public class CreditsScript : MonoBehaviour
{
    public SpriteText creditsText;

    // Use this for initialization
    void Start ()
    {
        ParseFile("Credits_UK");

        StopScrolling();
    }
    /// <summary>
    /// These bounds are static, so ParseFile in any instance overwrites them for every instance;
    /// the literals apply only until a file parses.
    /// </summary>
    static float START_Y = -400;
    static float SIZE_Y = 10000;
    static float PIXEL_BY_SECOND = 60f;

    bool m_bIsScrolling = false;
    float m_fTimer = 0;
    float m_y = 0;
    DelegateOnCreditFinished m_EndCbk = null;

	// Update is called once per frame
	void Update ()
    {
	    if (m_bIsScrolling)
        {
            // Position is derived from the time elapsed since StartScrolling rather than from
            // per-frame steps, so y = START_Y + seconds × 60; starting from -256, the text is at
            // -136 after 2 s.
            float fDt = Time.time - m_fTimer;
            float fDy = fDt * PIXEL_BY_SECOND;
            float newY = START_Y + fDy;
            if (newY != m_y)
            {
                m_y = newY;
                Vector3 v = creditsText.gameObject.transform.position;
                v.y = m_y;
                creditsText.gameObject.transform.position = v;
                // SIZE_Y is the text height plus one screen height; for example 100 lines × size
                // 10 × spacing 1.1 + 480 = 1580 units, about 26 s at 60 per second. Scrolling is
                // stopped before the callback runs, so it fires only once.
                if (m_y >= START_Y + SIZE_Y)
                {
                    StopScrolling();
                    if (m_EndCbk != null)
                    {
                        m_EndCbk.Invoke();
                    }
                }
            }
        }
	}

    void OnDestroy()
    {
        m_EndCbk = null;
    }

    void ParseFile(string sName)
    {
        string sFile = "Texts/" + sName;
        string sTxt = null;

        // Resources.Load gives null when no asset exists at that path, which leads to the error
        // log below.
        TextAsset txtAssetLang = Resources.Load(sFile) as TextAsset;
        if (txtAssetLang != null)
        {
            sTxt = txtAssetLang.ToString();
        }

        if (sTxt != null && sTxt != string.Empty)
        {
            //fix BOM
            // A leading U+FEFF byte order mark is dropped so it does not appear in the first
            // credits line.
            if (sTxt[0] == '\uFEFF')
            {
                sTxt = sTxt.Substring(1);
            }

            string[] sLineArray = sTxt.Split('\n');
            string sCreditsTxt = string.Empty;
            // The loop starts at index 1 and ends before the last element, so the file's first
            // line and the piece after its final newline are never shown.
            for (int i = 1; i < sLineArray.Length - 1; i++)
            {
                // A leading '#' or '%' is stripped, and the line is wrapped between a colour's
                // string form and white's, so the tint ends with that line.
                if (sLineArray[i].Length > 0 && sLineArray[i][0] == '#')
                {
                    sCreditsTxt += new Color(1, 0.4f, 0.1f) + sLineArray[i].Substring(1) + Color.white + '\n';
                }
                else if (sLineArray[i].Length > 0 && sLineArray[i][0] == '%')
                {
                    sCreditsTxt += new Color(0, 1, 1) + sLineArray[i].Substring(1) + Color.white + '\n';
                }
                else
                {
                    sCreditsTxt += sLineArray[i] + '\n';
                }
            }

            LangManager.GetInstance().SetText(creditsText, sCreditsTxt);
            // The start is half a screen plus 16 units below the centre, so the text begins just
            // out of view.
            START_Y = -SuperCamera.ScreenSize.height * 0.5f - 16f;
            SIZE_Y = creditsText.GetDisplayLineCount()*creditsText.characterSize*creditsText.lineSpacing*creditsText.transform.localScale.y + SuperCamera.ScreenSize.height;
            txtAssetLang = null;
        }
        else
        {
            Debug.LogError(sFile + " is missing !");
        }
    }

    public void StartScrolling()
    {
        m_bIsScrolling = true;
        m_fTimer = Time.time;
        ResetY();
    }

    private void ResetY()
    {
        m_y = START_Y;
    }

    public void StopScrolling()
    {
        m_bIsScrolling = false;
        ResetY();
    }

    public void SetEndDelegate(DelegateOnCreditFinished Cbk)
    {
        m_EndCbk = Cbk;
    }
}
