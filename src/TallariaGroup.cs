/*
 * Wires the contact, rate and tell buttons to TallariaSDKBinding calls, with rating going through
 * a popup first. The rate button shows the popup and its close button hides it; both go through
 * OnSneakShowBtn, which reads a bool from the button data. The popup's own rate button opens the
 * store page.
 */
using UnityEngine;

public class TallariaGroup : MonoBehaviour
{
    const string sAppId = "YOUR_APP_STORE_ID";
    const string sSupportUrlFR = "http://help.example/doku.php";
    const string sSupportUrl = "http://help.example/doku.php?id=english_support";

    public UIActionBtn contactBtn;
    public UIActionBtn rateBtn;
    public UIActionBtn tellBtn;
    public GameObject SneakPopup;
    public UIActionBtn SneakCloseBtn;
    public UIActionBtn SneakRateBtn;

    void Start()
    {
        Tools.SetBtnDelegate(contactBtn, OnContact, null);
        Tools.SetBtnDelegate(rateBtn, OnSneakShowBtn, true);
        Tools.SetBtnDelegate(SneakCloseBtn, OnSneakShowBtn, false);
        Tools.SetBtnDelegate(SneakRateBtn, OnRate, null);
        Tools.SetBtnDelegate(tellBtn, OnTell, null);
        // The contact button is wired but switched off here; Enable later toggles it together with
        // the other two.
        Tools.SetBtnActive(contactBtn, false);

        OnSneakShow(false);
    }

    public static void OnRate(IUIObject btn)
    {
        TallariaSDKBinding.OpenAppStorePage(sAppId);
    }
    public static void OnContact(IUIObject btn)
    {
        LangManager Lang = LangManager.GetInstance();
        // Only the "FR" language gets the French support page; every other language gets the
        // English one. The localized back label is passed along with the page.
        if (Lang.GetCurrentLanguageName() == "FR")
        {
            TallariaSDKBinding.OpenWebPage(sSupportUrlFR, Lang.GetString("str_options_btn_back"));
        }
        else
        {
            TallariaSDKBinding.OpenWebPage(sSupportUrl, Lang.GetString("str_options_btn_back"));
        }
    }
    public static void OnTell(IUIObject btn)
    {
        LangManager Lang = LangManager.GetInstance();
        TallariaSDKBinding.SendEmail(Lang.GetString("str_anu_mailSubjet"), Lang.GetString("str_anu_mailBody"));
    }

    public void Enable(bool bEnable)
    {
        Tools.EnableBtn(contactBtn, bEnable);
        Tools.EnableBtn(rateBtn, bEnable);
        Tools.EnableBtn(tellBtn, bEnable);
    }

    public void OnSneakShowBtn(IUIObject btn)
    {
        // The cast requires the button's data to be a bool; Start supplies it as the third
        // SetBtnDelegate argument.
        bool bShow = (bool)((UIActionBtn)btn).data;
        OnSneakShow(bShow);
    }
    public void OnSneakShow(bool bShow)
    {
        if (SneakPopup != null)
        {
            SneakPopup.SetActiveRecursively(bShow);
        }
    }
}
