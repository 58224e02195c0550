/*
 * Base for per-player action logic: holds the player, a defender flag and an action start time
 * that pause and resume keep aligned.
 */
using UnityEngine;

public class PlayerActions
{
	protected float m_fActionStartTime;
	protected bool m_bWasAnimating;

    protected Player m_playerBase;

    protected bool m_bIsDefender;

    public PlayerActions(Player player)
    {
        m_playerBase = player;
    }

    public virtual void Destroy()
    {
        m_fActionStartTime = 0.0f;
        m_bWasAnimating = false;

        m_playerBase = null;
    }

    public virtual void UpdateActions()
    {
    }

    #region Pause / Resume

    /// <summary>
    /// Records that this call paused the player, so OnResume resumes only what it paused.
    /// </summary>
    public virtual void OnPause()
    {
        if (m_playerBase != null && m_playerBase.IsAnimating())
        {
            m_bWasAnimating = true;
            m_playerBase.OnPause();
        }
    }
    public virtual void OnResume()
    {
        if (m_playerBase != null && m_bWasAnimating)
        {
            m_bWasAnimating = false;
            m_playerBase.OnResume();    
        }

        // Shifted even when the player was not animating, so timing measured from the action start
        // leaves out the pause.
        m_fActionStartTime += Engine.Instance.GetPauseTime();
    }

    #endregion

    public virtual void SetDefender(bool bDefender)
    {
        m_bIsDefender = bDefender;
    }

    public bool IsDefender()
    {
        return m_bIsDefender;
    }
}
