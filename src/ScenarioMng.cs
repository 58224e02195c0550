/*
 * Builds the scenario selection screen: ScenarioMng reads scenario entries from an XML settings
 * file into ScenarioObject pairs, creates one ScenarioItem per entry at a configured position, and
 * starts the chosen scenario. Each ScenarioItem holds a title, a scenario button whose data is the
 * entry index, a help button whose data is the description text id, and a padlock. In freemium
 * mode every entry except index 1 is locked and a press opens the IsFreeAdmit prompt; when that
 * prompt returns with freemium off, all entries unlock.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using UnityEngine;

public class ScenarioItem : MonoBehaviour
{
    public UIButton HelpBtn;
    public UIButton ScenarioBtn;
    public SpriteText sTitle;
    public GameObject Padlock;

    /// <summary>
    /// The padlock starts hidden; only Disable shows it.
    /// </summary>
    private void Awake()
    {
        ShowPadlock(false);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetTitle(string sTxtId)
    {
        LangManager lg = LangManager.GetInstance();
        lg.SetText(sTitle, lg.GetString(sTxtId));
    }

    public void SetSceBtnDel(EZValueChangedDelegate Dlg, int nId)
    {
        Tools.SetBtnDelegate(ScenarioBtn, Dlg, nId);
    }

    public void SetHelpBtnDel(EZValueChangedDelegate Dlg, string sTxtId)
    {
        Tools.SetBtnDelegate(HelpBtn, Dlg, sTxtId);
    }

    public void Disable()
    {
        ScenarioBtn.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        ShowPadlock(true);
    }

    public void Enable()
    {
        ScenarioBtn.SetControlState(UIButton.CONTROL_STATE.NORMAL); 
        ShowPadlock(false);
    }

    public void ShowPadlock(bool bShow)
    {
        if (Padlock != null)
        {
            Padlock.SetActiveRecursively(bShow);
        }
    }
}

/// <summary>
/// Pairs parsed scenario data with its on-screen item; item stays null until InitItems runs.
/// </summary>
public class ScenarioObject
{
    public ScenarioItem item;
    public ScenarioInfo info;
}

public class ScenarioMng : MNU_Common
{
    public enum SOUNDS
    {
        S_OK,
        S_BACK,
    }

    public ScenarioItem ScenarioitemPrefab;
    public UIButton BackBtn;

    /// <summary>
    /// Local positions indexed like the scenarios, so it needs at least as many entries as there
    /// are SCE elements.
    /// </summary>
    public Vector2[] ScenarioPositionArray;
    /// <summary>
    /// Null until the first SCE element is read, then grown by one per element.
    /// </summary>
    private ScenarioObject[] m_ScenarioInfoArray;

    void Start()
    {
        GameSingleton.Instance.ManageResolution(true);
        Init();
        Tools.SetBtnDelegate(BackBtn, new EZValueChangedDelegate(OnBackPress), null);
    }

    void Update()
    {
    }

    /// <summary>
    /// Loading must come first because InitItems iterates the loaded array.
    /// </summary>
    private void Init()
    {
        LoadTextFile("Settings/Scenario");
        InitItems();
    }

    /// <summary>
    /// When the loader reports bLang true, one leading character is consumed before XML parsing.
    /// Each SCE element, matched in any letter case, appends one entry, and missing attributes
    /// become empty strings. Repeated calls append to the existing array. Returns false, adding
    /// nothing, when the text is empty.
    /// </summary>
    public bool LoadTextFile(string sFileName)
    {
        bool bLang = true;
        string sTxt = Tools.LoadTextFile(sFileName, ".xml", ref bLang);

        if (sTxt != string.Empty)
        {
            StringReader reader = new StringReader(sTxt);
            if (bLang)
            {
                reader.Read();
            }
            XmlReader xrReader = XmlReader.Create(reader);

            while (xrReader.Read())
            {
                if (xrReader.NodeType == XmlNodeType.Element)
                {
                    switch (xrReader.Name.ToUpper())
                    {
                        case "SCE":
                            {
                                int nIndex = 0;
                                if (m_ScenarioInfoArray == null)
                                {
                                    m_ScenarioInfoArray = new ScenarioObject[1];
                                }
                                else
                                {
                                    nIndex = m_ScenarioInfoArray.Length;
                                    Array.Resize(ref m_ScenarioInfoArray, nIndex + 1);
                                }
                                m_ScenarioInfoArray[nIndex] = new ScenarioObject();
                                m_ScenarioInfoArray[nIndex].info = new ScenarioInfo();
                                m_ScenarioInfoArray[nIndex].info.sTitleTxtId = Tools.GetXmlAttribute(xrReader, "sTitle", string.Empty);
                                m_ScenarioInfoArray[nIndex].info.sDescTxtId = Tools.GetXmlAttribute(xrReader, "sDesc", string.Empty);
                                m_ScenarioInfoArray[nIndex].info.sMapFile = Tools.GetXmlAttribute(xrReader, "sMapFile", string.Empty);
                                m_ScenarioInfoArray[nIndex].info.sMapPrefab = Tools.GetXmlAttribute(xrReader, "sMap", string.Empty);
                                m_ScenarioInfoArray[nIndex].info.sScenarioFile = Tools.GetXmlAttribute(xrReader, "sSceFile", string.Empty);
                                break;
                            }
                    }
                }
            }

            return true;
        }
        return false;
    }

    public void InitItems()
    {
        bool bFreemium = GameSingleton.IsFreemiumVersion();

        // The prefab's local scale is saved before reparenting and restored after, because Unity
        // keeps world scale when the parent changes.
        for (int nBcl = 0; nBcl < m_ScenarioInfoArray.Length; nBcl++)
        {
            m_ScenarioInfoArray[nBcl].item = Instantiate(ScenarioitemPrefab) as ScenarioItem;
            Vector3 v3Scale                               = m_ScenarioInfoArray[nBcl].item.transform.localScale;
            m_ScenarioInfoArray[nBcl].item.transform.parent = transform;
            m_ScenarioInfoArray[nBcl].item.transform.localScale = v3Scale;

            Vector3 v3Pos = m_ScenarioInfoArray[nBcl].item.transform.localPosition;
            v3Pos.x = ScenarioPositionArray[nBcl].x;
            v3Pos.y = ScenarioPositionArray[nBcl].y;
            m_ScenarioInfoArray[nBcl].item.transform.localPosition = v3Pos;

            m_ScenarioInfoArray[nBcl].item.SetTitle(m_ScenarioInfoArray[nBcl].info.sTitleTxtId);
            m_ScenarioInfoArray[nBcl].item.SetHelpBtnDel(new EZValueChangedDelegate(OnHelpPress), m_ScenarioInfoArray[nBcl].info.sDescTxtId);
            m_ScenarioInfoArray[nBcl].item.SetSceBtnDel(new EZValueChangedDelegate(OnScePress), nBcl);
            // In freemium only index 1 stays playable; the others are disabled but still report
            // presses through bCallbackWhenDisable, so OnBtnInput can open the prompt.
            if (bFreemium && nBcl != 1)
            {
                m_ScenarioInfoArray[nBcl].item.Disable();
                m_ScenarioInfoArray[nBcl].item.ScenarioBtn.AddInputDelegate(OnBtnInput);
                m_ScenarioInfoArray[nBcl].item.ScenarioBtn.bCallbackWhenDisable = true;
            }
        }
    }

    /// <summary>
    /// The button data is the description text id set in InitItems.
    /// </summary>
    public void OnHelpPress(IUIObject obj)
    {
        GameSingleton.Instance.ShowInfoText(true, GameSingleton.OnClosePopup, (string)obj.Data, 1);
    }

    /// <summary>
    /// The entry index is stored as the start date and also selects the scenario info; in freemium
    /// the launch waits for a 10 second popup.
    /// </summary>
    public void OnScePress(IUIObject obj)
    {
        GameSingleton gs = GameSingleton.Instance;
        int nId = (int)obj.Data;
        GameContext gameContext = gs.gameContext;
        gameContext.m_nStartDate = nId;
        gameContext.m_StartScenarioInfo = m_ScenarioInfoArray[nId].info;
        PlaySfx((int)SOUNDS.S_OK);
        if (GameSingleton.IsFreemiumVersion())
        {
            Lorledor_AdManager.createAlternateBanner(true);
            gs.ShowTempoPopup("str_free_wait_01", 10.0f, LaunchGame);
        }
        else
        {
            LaunchGame();
        }
    }

    /// <summary>
    /// Destroys the banner, logs the chosen map options and multiplayer mode as a checkpoint, then
    /// starts an online game as new or loads the Map scene.
    /// </summary>
    void LaunchGame()
    {
        Lorledor_AdManager.destroyBanner();

        GameSingleton gs = GameSingleton.Instance;
        MapInfo mapinfo = GameSingleton.Instance.GetMapInfo();
        string sLog = "New Game : ";
        sLog += (mapinfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Automatic))?"Automatic, ":"Arcade, ";
        sLog += (mapinfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Renfort))?"Renfort, ":"no renfort, ";
        sLog += (mapinfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather))?"Storm, ":"Sun, ";
        sLog += (mapinfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack))?"Attack, ":"Peace, ";
        sLog += mapinfo.GetMultiMode().ToString();
        TestFlightBinding.PassCheckpoint(sLog);
        if (mapinfo.GetMultiMode() == MultiMode.Online)
        {
            gs.StartOnlineGame(gs.saveData.m_OptionsInfo.nSelectedProfile, true);
        }
        else
        {
            gs.LoadScene("Map");
        }
    }

    /// <summary>
    /// Back returns to the Settings scene.
    /// </summary>
    private void OnBackPress(IUIObject obj)
    {
        PlaySfx((int)SOUNDS.S_BACK);
        GameSingleton.Instance.LoadScene("Settings");
    }

    /// <summary>
    /// Only PRESS events open the prompt, so other pointer events on a locked item do nothing.
    /// </summary>
    private void OnBtnInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
        {
            GameSingleton.Instance.IsFreeAdmit("str_free_optUna", OnInAppReturn);
        }
    }

    /// <summary>
    /// Closes the popup; if freemium is now off, every item is unlocked and loses the press handler
    /// and the disabled callback, so no further prompts appear.
    /// </summary>
    private void OnInAppReturn()
    {
        GameSingleton.OnClosePopup();
        if (!GameSingleton.IsFreemiumVersion())
        {
            Lorledor_AdManager.end();
            for (int nBcl = 0; nBcl < m_ScenarioInfoArray.Length; nBcl++)
            {
                m_ScenarioInfoArray[nBcl].item.Enable();
                m_ScenarioInfoArray[nBcl].item.ScenarioBtn.RemoveInputDelegate(OnBtnInput);
                m_ScenarioInfoArray[nBcl].item.ScenarioBtn.bCallbackWhenDisable = false;
            }
        }
    }
}
