/*
 * A two-state toggle built from a pair of UIButtons, where only the button matching the current
 * state is active. A click switches the state and then notifies one registered callback,
 * preferring the one that also receives the data field.
 */
using UnityEngine;
public class ToggleButtons : MonoBehaviour
{
    public delegate void OnButtonValidateDelegate(int nState);
    public delegate void OnButtonValidateDelegateWithData(int nState, object data);

    public static int STATE_OFF = 0;
    public static int STATE_ON = 1;
    OnButtonValidateDelegate m_onButtonValidateCbk = null;
    OnButtonValidateDelegateWithData m_onButtonValidateCbkWithData = null;
    public object data;
    public UIButton m_buttonOff = null;
    public UIButton m_buttonOn = null;

    private int m_nState = STATE_OFF;

    // Use this for initialization
    void Start()
    {
        // Each button is registered with the state its click should switch to, which is the
        // opposite of the state in which it is shown.
        Tools.SetBtnDelegate(m_buttonOff, OnButtonValidate, STATE_ON);
        Tools.SetBtnDelegate(m_buttonOn, OnButtonValidate, STATE_OFF);
    }

    public int GetState()
    {
        return this.m_nState;
    }

    public void SetButtonValidateDelegate(OnButtonValidateDelegate cbk)
    {
        m_onButtonValidateCbk = cbk;
    }

    public void SetButtonWithDataValidateDelegate(OnButtonValidateDelegateWithData cbk)
    {
        m_onButtonValidateCbkWithData = cbk;
    }

    /// <summary>
    /// Sets the state and visibility without invoking callbacks; both buttons must be assigned.
    /// </summary>
    public void SetButtonState(int nState)
    {
        this.m_nState = nState;
        bool bIsOff = (nState == STATE_OFF);
        m_buttonOff.gameObject.SetActiveRecursively(bIsOff);
        m_buttonOn.gameObject.SetActiveRecursively(!bIsOff);
    }

    public void SetButtonEnable(bool bEnable)
    {
        m_buttonOff.SetControlState((bEnable ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.DISABLED));
        m_buttonOn.SetControlState((bEnable ? UIButton.CONTROL_STATE.ACTIVE : UIButton.CONTROL_STATE.DISABLED));
    }

    void OnButtonValidate(IUIObject obj)
    {
        if (m_buttonOff != null && m_buttonOn != null)
        {
            UIButton btn = (UIButton)obj;
            // The clicked button's data is cast to int and taken as the new state.
            SetButtonState((int)btn.data);
            // The data callback runs only when both it and data are non-null; otherwise the plain
            // callback runs, if one is set.
            if (m_onButtonValidateCbkWithData != null && this.data != null)
            {
                m_onButtonValidateCbkWithData(m_nState, this.data);
            }
            else if (m_onButtonValidateCbk != null)
            {
                m_onButtonValidateCbk(m_nState);
            }
        }
    }
}
