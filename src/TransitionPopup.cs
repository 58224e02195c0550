/*
 * Shows a turn-transition banner that slides in from the right, holds at the centre, slides out to
 * the left, and carries a localized message. Start computes the off-screen start and end
 * positions, and StartAnim stamps the time and resets the position. The owner must then call
 * UpdateInTime every frame, since Update does nothing; the banner disables itself when all stages
 * have elapsed. SetText resizes the collider and panel skin to the text height. SetTransitionText
 * builds both this device's text and a key-based string for the other player, and reports which
 * scene the transition leads to.
 */
using UnityEngine;

public class TransitionPopup : MonoBehaviour
{
    public const float TRANSITION_TIME = 3.0f;
    
    public SpriteText m_InfoText;
    public BoxCollider m_BoxCollider;
    public PanelSkin m_PanelSkin;

    private float m_fStartTime;
    private float m_fStartX;
    private float m_fEndX;
    /// <summary>
    /// Durations in seconds of the slide-in, hold and slide-out stages, walked in order by
    /// UpdateInTime; the defaults add up to TRANSITION_TIME.
    /// </summary>
    public float[] TRANSITION_TIME_ARRAY = {0.5f, 2.0f, 0.5f};
    private bool m_bEnable = true;

    // Use this for initialization
    void Start()
    {
        // The start point lies a converted 2000 units to the right, and a collider adds two thirds
        // of its width on each side; for example, 2000 and width 300 give start 2200 and end
        // -2200, so the panel is fully outside at both ends.
        m_fStartX = Tools.ConvertWidthToIPhoneResolution(2000);
        m_fEndX = -m_fStartX;
        if (m_BoxCollider != null)
        {
            float fOffset = m_BoxCollider.size.x / 1.5f;
            m_fStartX += fOffset;
            m_fEndX -= fOffset;
        }

        // The panel skin renders through the object named "Main Camera" when it exists; otherwise
        // RenderCamera is left as it was.
        GameObject target = GameObject.Find("Main Camera");
        if (target != null)
        {
            if (m_PanelSkin != null)
            {
                m_PanelSkin.RenderCamera = target.GetComponent<Camera>();
            }
        }

        Vector3 pos = gameObject.transform.localPosition;
        pos.x = m_fStartX;
        pos.z = 100;
        gameObject.transform.localPosition = pos;
    }
	
	// Update is called once per frame
	void Update ()
    {

    }

    public void UpdateInTime()
    {
        if (m_bEnable)
        {
            int i = 0;
            // Each finished stage's duration is subtracted from the elapsed time to find the
            // current stage and the time within it. At 2.75 s, subtracting 0.5 and 2.0 leaves 0.25
            // s in stage 2, a ratio of 0.5, so x is half of m_fEndX. At 1.2 s, 0.7 s remains in
            // stage 1, which keeps the banner centred.
            float timeInStage = Time.time - m_fStartTime;
            while (i < TRANSITION_TIME_ARRAY.Length && timeInStage > TRANSITION_TIME_ARRAY[i])
            {
                timeInStage -= TRANSITION_TIME_ARRAY[i];
                ++i;
            }

            // Past the last stage (over 3 s with the defaults), the popup disables itself and
            // keeps its last position; IsEnable lets the owner detect this.
            if (i < TRANSITION_TIME_ARRAY.Length)
            {
                float fRatio = timeInStage / TRANSITION_TIME_ARRAY[i];
                Vector3 pos = gameObject.transform.localPosition;
                // Stage 0 moves linearly from m_fStartX to 0, and stage 2 from 0 to m_fEndX; extra
                // array entries beyond index 2 leave x unchanged.
                switch (i)
                {
                    case 0:
                        pos.x = (1f - fRatio) * m_fStartX;
                        break;
                    case 1:
                        pos.x = 0;
                        break;
                    case 2:
                        pos.x = fRatio * m_fEndX;
                        break;
                }

                gameObject.transform.localPosition = pos;
            }
            else
            {
                m_bEnable = false;
            }
        }
    }

    public bool IsEnable()
    {
        return m_bEnable;
    }

    public void SetEnable(bool bEnable)
    {
        m_bEnable = bEnable;
    }

    public void SetEncodedText(string sTxt)
    {
        SetText(Tools.DecodeText(sTxt));
    }

    public void SetText(string sTxt)
    {
        if (m_InfoText != null)
        {
            LangManager.GetInstance().SetText(m_InfoText, sTxt);

            if (m_BoxCollider != null)
            {
                // nNbLines holds the text height in units: line count × character size × vertical
                // scale, rounded; for example, 3 lines of size 20 at scale 1 give 60.
                int nNbLines = Mathf.RoundToInt(m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y);
                // Only the height changes; width and depth keep their values. The panel skin takes
                // the same height and is rebuilt by Skin.
                m_BoxCollider.size = new Vector3(m_BoxCollider.size.x, nNbLines, m_BoxCollider.size.z);
                if (m_PanelSkin != null)
                {
                    Vector3 vSize = m_PanelSkin.GetSize();
                    vSize.y = nNbLines;
                    m_PanelSkin.SetSize(vSize);
                    m_PanelSkin.Skin();
                }
            }
        }
    }

    public void ShowHide(bool bShow)
    {
        gameObject.transform.localPosition = new Vector3(100000, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
    }

    public void StartAnim()
    {
        // The stamped time drives UpdateInTime, and m_bEnable is set again so a finished popup can
        // be replayed.
        m_fStartTime = Time.time;

        Vector3 pos = gameObject.transform.localPosition;
        pos.x = m_fStartX;
        gameObject.transform.localPosition = pos;
        m_bEnable = true;
        ShowHide(true);
    }

    /// <summary>
    /// Fills sTxt with text localized for this device, and sTxtClient with a string key followed by
    /// "#token;key" pairs for the remote side. For example, a northern battle turn gives
    /// "str_trans_05#%CAMP%;str_nordistes#%CAMP2%;str_sudiste". Returns From_Battle, From_Fort or
    /// From_Train for the three attack types and From_Count otherwise. Unhandled types leave both
    /// strings untouched.
    /// </summary>
    public SceneFrom SetTransitionText(TransitionType TType, object data, ref string sTxt, MapSpec map, ref string sTxtClient)
    {
        SceneFrom SceneFromRes = SceneFrom.From_Count;

        MapInfo infos = GameSingleton.Instance.GetMapInfo();
        MultiMode mode = infos.GetMultiMode();

        string sTxtCountry = string.Empty;
        string sTxtAdd = string.Empty;
        int nValue = 0;
        LangManager langMgr = LangManager.GetInstance();
        // These values are read once for all cases; nOutlaw 0 selects the str_indians wording and
        // any other value the str_mexicans wording.
        int nOutlaw = map.GetActualEvent();
        ARMY_SIDE turnSide = map.GetTurnSide();
        int nEventMapId = map.GetEventMapId();
        bool bMapAttackAvoid = map.IsMapAttackAvoid();
        switch (TType)
        {
            case TransitionType.Trans_Battle:
                sTxt = langMgr.GetString("str_trans_05");
                // %CAMP% gets the turn side's plural name and %CAMP2% the opposing side's singular
                // name; the fort attack case follows the same pattern.
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtCountry = langMgr.GetString(turnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                sTxt = sTxt.Replace("%CAMP2%", sTxtCountry);
                sTxtClient = "str_trans_05"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")
                    + "#%CAMP2%;" + (turnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                SceneFromRes = SceneFrom.From_Battle;
                break;
            case TransitionType.Trans_BattleLose:
                sTxt = langMgr.GetString("str_trans_07");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtClient = "str_trans_07"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                break;
            case TransitionType.Trans_BattleWin:
                sTxt = langMgr.GetString("str_trans_06");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtClient = "str_trans_06"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                break;
            case TransitionType.Trans_FortAttack:
                sTxt = langMgr.GetString("str_trans_08");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtCountry = langMgr.GetString(turnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                sTxt = sTxt.Replace("%CAMP2%", sTxtCountry);
                sTxtClient = "str_trans_08"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")
                    + "#%CAMP2%;" + (turnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                SceneFromRes = SceneFrom.From_Fort;
                break;
            case TransitionType.Trans_FortLose:
                sTxt = langMgr.GetString("str_trans_10");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtClient = "str_trans_10"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                break;
            case TransitionType.Trans_FortWin:
                sTxt = langMgr.GetString("str_trans_09");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtClient = "str_trans_09"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                break;
            case TransitionType.Trans_Move:
                switch (mode)
                {
                    case MultiMode.Solo:
                        // In solo and local play only sTxt is filled; sTxtClient keeps whatever
                        // value the caller passed in.
                        sTxt = langMgr.GetString(map.IsControllerIA((int)turnSide) ? "str_trans_04_B" : "str_yourTurn");

                        sTxtCountry = langMgr.GetString(map.IsControllerIA((int)turnSide) ? "str_opponent" : "str_you");
                        sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                        break;
                    case MultiMode.Online:
                        // The remote string tells the client it is their turn when the client
                        // controls turnSide. This device's text takes the opposite view, so each
                        // player sees either their own turn or the opponent's.
                        bool bClient = map.IsControllerClient((int)turnSide);
                        sTxtClient = langMgr.GetString(bClient ? "str_yourTurn" : "str_trans_04_B");
                        sTxtCountry = langMgr.GetString(bClient ? "str_you" : "str_opponent");
                        sTxtClient = (bClient ? "str_yourTurn" : "str_trans_04_B") + "#%CAMP%;" + (bClient ? "str_you" : "str_opponent");

                        sTxt = langMgr.GetString(!bClient ? "str_yourTurn" : "str_trans_04_B");

                        sTxtCountry = langMgr.GetString(!bClient ? "str_you" : "str_opponent");
                        sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                        break;
                    case MultiMode.Local:
                        sTxt = langMgr.GetString("str_trans_04_C");
                        sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                        sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                        break;
                }
                break;
            case TransitionType.Trans_Train:
                sTxt = langMgr.GetString("str_trans_00");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtClient = "str_trans_00"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                break;
            case TransitionType.Trans_TrainAttack:
                sTxt = langMgr.GetString("str_trans_01");
                // Here the roles swap: %CAMP% is the side other than turnSide, in plural, and
                // %CAMP2% is the turn side, in singular.
                sTxtCountry = langMgr.GetString(turnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                sTxt = sTxt.Replace("%CAMP2%", sTxtCountry);
                sTxtClient = "str_trans_01"
                    + "#%CAMP%;" + (turnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")
                    + "#%CAMP2%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                SceneFromRes = SceneFrom.From_Train;
                break;
            case TransitionType.Trans_TrainGain:
                sTxt = langMgr.GetString("str_trans_03");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                // %COUNT% is the turn side's rail station count; a count of 4 puts "#%COUNT%;4"
                // into the client string.
                nValue = map.GetRailStationCount(turnSide);
                sTxt = sTxt.Replace("%COUNT%", nValue.ToString());
                sTxtClient = "str_trans_03"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste")
                    + "#%COUNT%;" + nValue.ToString();
                break;
            case TransitionType.Trans_TrainRobed:
                sTxt = langMgr.GetString("str_trans_03");
                // Same message key as the gain case, but naming the opposing side's singular form,
                // while the count still comes from turnSide.
                sTxtCountry = langMgr.GetString(turnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                nValue = map.GetRailStationCount(turnSide);
                sTxt = sTxt.Replace("%COUNT%", nValue.ToString());
                sTxtClient = "str_trans_03"
                    + "#%CAMP%;" + (turnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste")
                    + "#%COUNT%;" + nValue.ToString();
                break;
            case TransitionType.Trans_TreasureFound:
                sTxt = langMgr.GetString("str_trans_17");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                // data must be a boxed int here, and a boxed bool in the two outlaw cases below;
                // any other type makes the cast throw InvalidCastException.
                sTxt = sTxt.Replace("%COUNT%", ((int)data).ToString());
                sTxtClient = "str_trans_17"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes")
                    + "#%COUNT%;" + ((int)data).ToString();
                break;
            case TransitionType.Trans_Weather:
                sTxt = langMgr.GetString("str_trans_11");
                sTxtCountry = langMgr.GetString(turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtClient = "str_trans_11"
                    + "#%CAMP%;" + (turnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
                break;
            case TransitionType.Trans_IndianAttk:
                bool bIndianAttack = (bool)data;
                // true selects the _1 variant of the message key.
                if (bIndianAttack)
                {
                    sTxt = langMgr.GetString("str_trans_12_1");
                    sTxtClient = "str_trans_12_1";
                }
                else
                {
                    sTxt = langMgr.GetString("str_trans_12");
                    sTxtClient = "str_trans_12";
                }

                sTxtCountry = langMgr.GetString(nOutlaw == 0 ? "str_indians" : "str_mexicans");
                sTxt = sTxt.Replace("%OUTLAW%", sTxtCountry);
                sTxtClient = sTxtClient + "#%OUTLAW%;" + (nOutlaw == 0 ? "str_indians" : "str_mexicans");
                break;
            case TransitionType.Trans_IndianResult:
                bool bIndiansAreWinners = (bool)data;
                if (bIndiansAreWinners)
                {
                    // When the map attack is avoided, the _B keys are used and the side below is
                    // named in plural; otherwise the singular form is used.
                    sTxt = langMgr.GetString(bMapAttackAvoid ? "str_trans_13_B_1" : "str_trans_13_1");
                    sTxtClient = bMapAttackAvoid ? "str_trans_13_B_1" : "str_trans_13_1";
                }
                else
                {
                    sTxt = langMgr.GetString(bMapAttackAvoid ? "str_trans_13_B" : "str_trans_13");
                    sTxtClient = bMapAttackAvoid ? "str_trans_13_B" : "str_trans_13";
                }

                sTxtCountry = langMgr.GetString(nOutlaw == 0 ? "str_indians" : "str_mexicans");
                sTxt = sTxt.Replace("%OUTLAW%", sTxtCountry);
                if (bMapAttackAvoid)
                {
                    // The side comes from the event map's country through GetCountrySide, not from
                    // turnSide. The chosen key is added to the client string unlocalized.
                    sTxtAdd = infos.GetCountrySide(nEventMapId) == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes";
                    sTxtCountry = langMgr.GetString(sTxtAdd);
                }
                else
                {
                    sTxtAdd = infos.GetCountrySide(nEventMapId) == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste";
                    sTxtCountry = langMgr.GetString(sTxtAdd);
                }

                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtClient = sTxtClient + "#%OUTLAW%;" + (nOutlaw == 0 ? "str_indians" : "str_mexicans") + "#%CAMP%;" + sTxtAdd;
                break;
            case TransitionType.Trans_Renfort:
                sTxt = langMgr.GetString("str_trans_14");
                sTxtClient = "str_trans_14";
                break;
            case TransitionType.Trans_RetreatFail:
                sTxt = langMgr.GetString("str_trans_retreatFail");
                sTxtClient = "str_trans_retreatFail";
                break;
            case TransitionType.Trans_RenfortSuccess:
                sTxt = langMgr.GetString("str_trans_15");
                // Reinforcements likewise name the event map's side in plural, with the raw key
                // added to the client string.
                sTxtAdd = infos.GetCountrySide(nEventMapId) == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes";
                sTxtCountry = langMgr.GetString(sTxtAdd);
                sTxt = sTxt.Replace("%CAMP%", sTxtCountry);
                sTxtClient = "str_trans_15" + "#%CAMP%;" + sTxtAdd;
                break;
        }

        return SceneFromRes;
    }
}
