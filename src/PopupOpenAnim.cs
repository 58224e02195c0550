/*
 * Slides a popup between a closed and an open position over POPUP_OPEN_TIME seconds. The caller
 * sets both positions, calls SetState to choose a state and receive the position to start from,
 * then calls UpdatePosition each frame. UpdatePosition interpolates while opening or closing and
 * switches to the settled state once the time has passed.
 */
using UnityEngine;

public class PopupOpenAnim
{
    public const float POPUP_OPEN_TIME = 0.5f;

    private Vector3         m_v3OpenPosition;
    private Vector3         m_v3ClosePosition;

    /// <summary>
    /// POPST_COUNT is handled by neither switch, so UpdatePosition returns false until SetState is
    /// called.
    /// </summary>
    private POPUP_ANIM_STATE    m_PopState = POPUP_ANIM_STATE.POPST_COUNT;
    private float               m_fPopupTimer = -1.0f;

    public void SetOpenPosition(Vector3 v3Pos)
    {
        m_v3OpenPosition = v3Pos;
    }

    public void SetClosePosition(Vector3 v3Pos)
    {
        m_v3ClosePosition = v3Pos;
    }

    public POPUP_ANIM_STATE GetState()
    {
        return m_PopState;
    }

    public Vector3 SetState(POPUP_ANIM_STATE state)
    {
        Vector3 v3Pos = Vector3.zero;
        switch (state)
        {
            case POPUP_ANIM_STATE.POPST_CLOSE:
                v3Pos = m_v3ClosePosition;
                break;
            case POPUP_ANIM_STATE.POPST_OPENING:
                // Opening an already open popup stays open instead of sliding from the closed
                // position.
                if (m_PopState == POPUP_ANIM_STATE.POPST_OPEN)
                {
                    state = POPUP_ANIM_STATE.POPST_OPEN;
                    v3Pos = m_v3OpenPosition;
                }
                else
                {
                    v3Pos = m_v3ClosePosition;
                }
                break;
            case POPUP_ANIM_STATE.POPST_OPEN:
                v3Pos = m_v3OpenPosition;
                break;
            // Closing an already closed popup stays closed instead of sliding from the open
            // position.
            case POPUP_ANIM_STATE.POPST_CLOSING:
                if (m_PopState == POPUP_ANIM_STATE.POPST_CLOSE)
                {
                    state = POPUP_ANIM_STATE.POPST_CLOSE;
                    v3Pos = m_v3ClosePosition;
                }
                else
                {
                    v3Pos = m_v3OpenPosition;
                }
                break;
        }

        m_PopState = state;
        // The timer restarts on every SetState call, including when the state is redirected to a
        // settled one.
        m_fPopupTimer = Time.time;

        return v3Pos;
    }

    public bool UpdatePosition(ref Vector3 vPos)
    {
        // Ratio is elapsed time over the duration, clamped at 1; 0.25 s after SetState it is 0.5,
        // halfway.
        float fRatio = Mathf.Min((Time.time - m_fPopupTimer) / POPUP_OPEN_TIME, 1.0f);

        switch (m_PopState)
        {
            case POPUP_ANIM_STATE.POPST_OPENING:
                vPos = Vector3.Lerp(m_v3ClosePosition, m_v3OpenPosition, fRatio);
                if (fRatio >= 1.0f)
                {
                    m_PopState = POPUP_ANIM_STATE.POPST_OPEN;
                }
                // Still returns true on the frame that finishes, so the caller receives the final
                // position.
                return true;
            case POPUP_ANIM_STATE.POPST_CLOSING:
                vPos = Vector3.Lerp(m_v3OpenPosition, m_v3ClosePosition, fRatio);
                if (fRatio >= 1.0f)
                {
                    m_PopState = POPUP_ANIM_STATE.POPST_CLOSE;
                }
                return true;
        }

        // In settled states vPos is left unchanged and false is returned.
        return false;
    }
}
