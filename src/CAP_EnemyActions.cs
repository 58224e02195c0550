/*
 * Runs the per-enemy action state machine on top of a CAP_Enemy. UpdateActions advances states
 * once the current animation ends: Idle to Watch and back, Shoot to Hide, Hide to Idle, and Hit to
 * removal. Show-to-Shoot and the shot callback are timed every frame regardless of animation.
 * Action is the single entry for state changes: it asks the enemy to play the matching animation,
 * with forcing decided by the current state, and records the new state and its start time only on
 * success. Contains and CanCharge test the cursor against a per-action box supplied by the engine.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////
public class CAP_EnemyActions : EnemyActions
{
    public enum ENEMY_ACTION
    {
        EA_NONE = 0,
        EA_IDLE,
        EA_WATCH,
        EA_SHOW,
        EA_SHOOT,
        EA_HIDE,
        EA_HIT,
        EA_SPAWN
    }

    ////////////////////////////////////////////////////////////////////
    public ENEMY_ACTION	m_action		= ENEMY_ACTION.EA_NONE;
    public CAP_Enemy	m_enemy			= null;

    /// <summary>
    /// Delays in seconds, drawn from the engine's ranges; only the idle delay is scaled by
    /// s_fEnemyPercentDelay.
    /// </summary>
    protected float		m_fNextIdleDelay	= 0.0f;
    protected float		m_fNextShootDelay	= 0.0f;
    protected float		m_fNextHideDelay	= 0.0f;
    /// <summary>
    /// Makes the shot callback fire once per Shoot.
    /// </summary>
    protected bool      m_bHasEnemyShot		= false;

    protected CAP_Engine.EnemyShootDelegate m_enemyShootCbk	= null;

    public CAP_EnemyActions(CAP_Enemy enemy) : base(enemy)
    {
        m_enemy								= enemy;

        m_fNextIdleDelay					= Random.Range(CAP_Engine.Instance.Params.m_fEnemyIdleDelayMin, CAP_Engine.Instance.Params.m_fEnemyIdleDelayMax) * CAP_Engine.s_fEnemyPercentDelay;
        m_fNextShootDelay					= Random.Range(CAP_Engine.Instance.Params.m_fEnemyShootDelayMin, CAP_Engine.Instance.Params.m_fEnemyShootDelayMax);
        m_fNextHideDelay					= Random.Range(CAP_Engine.Instance.Params.m_fEnemyHideDelayMin, CAP_Engine.Instance.Params.m_fEnemyHideDelayMax);

        // A visible enemy starts idling with a forced animation; other enemies start with no
        // state.
        Action(m_enemy.IsVisible() ? ENEMY_ACTION.EA_IDLE : ENEMY_ACTION.EA_NONE);
    }

    public override void Destroy()
    {
        m_action							= ENEMY_ACTION.EA_NONE;

        if(m_enemy != null)
        {
            // Destroying the actions also clears the enemy's place and engine references.
            m_enemy.Destroy();
        }

        m_enemy								= null;

        m_fNextIdleDelay					= 0.0f;
        m_fNextShootDelay					= 0.0f;
        m_fNextHideDelay					= 0.0f;

        m_bHasEnemyShot						= false;

        m_enemyShootCbk						= null;
    }

    public override void UpdateActions()
    {
        // The transitions below wait for the current animation to end.
        if(m_enemy.IsAnimating() == false)
        {
            switch(m_action)
            {
                case ENEMY_ACTION.EA_NONE:
                {
                    break;
                }
                case ENEMY_ACTION.EA_IDLE:
                {
                    // Only the front enemy fidgets. The delay is redrawn even when an active
                    // warning blocks Watch.
                    if(m_enemy.m_nRankInPlace == 0 && Time.time > m_fActionStartTime + m_fNextIdleDelay)
                    {
						if(m_enemy.IsWarningActive() == false)
						{
							Action(ENEMY_ACTION.EA_WATCH);
						}
                        m_fNextIdleDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyIdleDelayMin, CAP_Engine.Instance.Params.m_fEnemyIdleDelayMax) * CAP_Engine.s_fEnemyPercentDelay;
                    }
                    break;
                }
                case ENEMY_ACTION.EA_WATCH:
                {
                    // A finished Watch goes back to Idle; because nothing is animating, Idle plays
                    // without being forced.
                    Action(ENEMY_ACTION.EA_IDLE);
                    break;
                }
                case ENEMY_ACTION.EA_SHOW:
                {
                    break;
                }
                case ENEMY_ACTION.EA_SHOOT:
                {
                    // Shoot lasts at least m_fNextHideDelay seconds before the enemy hides.
                    if(Time.time > m_fActionStartTime + m_fNextHideDelay)
                    {
						Action(ENEMY_ACTION.EA_HIDE);
                        m_fNextHideDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyHideDelayMin, CAP_Engine.Instance.Params.m_fEnemyHideDelayMax);
                        
                    }
                    break;
                }
                case ENEMY_ACTION.EA_HIDE:
                {
                    Action(ENEMY_ACTION.EA_IDLE);
                    break;
                }
                case ENEMY_ACTION.EA_HIT:
                {
                    // After the Hit animation ends, the enemy is removed and the state goes to
                    // None.
                    m_enemy.Disappear(true);
                    Action(ENEMY_ACTION.EA_NONE);
                    break;
                }
                case ENEMY_ACTION.EA_SPAWN:
                {
                    // A front enemy waits its spawn time before it idles.
                    if(Time.time > m_fActionStartTime + CAP_Engine.Instance.Params.m_fEnemyTimeToSpawn)
                    {
                        Action(ENEMY_ACTION.EA_IDLE);
                    }
                    break;
                }
            }
        }

        CAP_Engine cap = CAP_Engine.Instance;
        // Show-to-Shoot timing runs every frame, not only when an animation has ended.
        if(m_action == ENEMY_ACTION.EA_SHOW)
        {
			if(cap.m_NetBehavior == NetworkBehavior.None)
			{
				// Offline only: the front enemy shoots once m_fNextShootDelay has passed since
				// Show. When networked, Show never turns into Shoot here.
				if(m_enemy.m_nRankInPlace == 0 && Time.time > m_fActionStartTime + m_fNextShootDelay)
                {
                    Action(ENEMY_ACTION.EA_SHOOT);
                    m_fNextShootDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyShootDelayMin, CAP_Engine.Instance.Params.m_fEnemyShootDelayMax);
                    m_bHasEnemyShot = false;
                }
			}
			else
			{
				m_bHasEnemyShot	= false;
			}
        }
        else if(m_action == ENEMY_ACTION.EA_SHOOT)
        {
            float fRatio = m_enemy.GetAnimationRatio();
            // Fires the shot once, when the Attack animation passes 20%.
            if(!m_bHasEnemyShot && fRatio > 0.2f)
            {
                EnemyShoot();
                m_bHasEnemyShot = true;
            }
        }

		// Runs for every enemy each frame; the property keeps any true, so one enemy under the cursor
		// is enough.
		cap.ShowHitCursor	= Contains(Tools.GetMousePosition(), cap.IsDefender());
    }

	public bool CanCharge(bool bIsDefender)
	{
        // Charging is allowed only while the cursor is over an enemy that is showing.
        if(Contains(Tools.GetMousePosition(), bIsDefender) == true)
        {
            return GetActionToTest() == CAP_EnemyActions.ENEMY_ACTION.EA_SHOW;
        }
		return false;
	}

    public bool Action(ENEMY_ACTION action)
    {
        if(m_enemy != null)
        {
            switch(action)
            {
                case ENEMY_ACTION.EA_NONE:
                {
                    break;
                }
                case ENEMY_ACTION.EA_IDLE:
                {
                    // Idle is forced from None or Idle; from any other state it waits for the
                    // animation to end.
                    if(m_enemy.Idle(m_action == ENEMY_ACTION.EA_NONE || m_action == ENEMY_ACTION.EA_IDLE) == false)
                        return false;
                    break;
                }
                case ENEMY_ACTION.EA_WATCH:
                {
                    // Watch is forced only from None.
                    if(m_enemy.Watch(m_action == ENEMY_ACTION.EA_NONE) == false)
                        return false;
                    break;
                }
                case ENEMY_ACTION.EA_SHOW:
                {
                    // Show is forced from None, Idle or Watch.
                    if(m_enemy.Show(m_action == ENEMY_ACTION.EA_NONE || m_action == ENEMY_ACTION.EA_IDLE || m_action == ENEMY_ACTION.EA_WATCH) == false)
                        return false;
                    break;
                }
                case ENEMY_ACTION.EA_SHOOT:
                {
                    // Shoot can only follow Show, and it is always forced.
                    if(m_action != ENEMY_ACTION.EA_SHOW || m_enemy.Shoot(true) == false)
                        return false;
                    break;
                }
                case ENEMY_ACTION.EA_HIDE:
                {
                    if(m_enemy.Hide(true) == false)
                        return false;
                    break;
                }
                case ENEMY_ACTION.EA_HIT:
                {
                    m_enemy.Hit();
                    break;
                }
                case ENEMY_ACTION.EA_SPAWN:
                {
                    m_enemy.Spawn();
                    break;
                }
            }
                
            // Reached only when the enemy accepted the action; Hit, Spawn and None always succeed.
            // A refusal leaves the state and start time untouched.
            m_action					= action;
            m_fActionStartTime			= Time.time;
            return true;
        }

        return false;
    }

    public bool Contains(Vector2 v2Pos, bool bIsDefender)
    {
        float x         = m_enemy.GetX	();
        float y         = m_enemy.GetY();
        float fScale    = m_enemy.GetScale();

        float fRatio	= m_enemy.GetAnimationRatio();

        float fScaleHit	= 1.0f;

		// A defender also hits the warning marker's box, which is checked before the animation
		// box.
		if(bIsDefender == true)
		{
			if(m_enemy.IsWarningContain(v2Pos) == true)
			{
				return true;
			}
		}
       

        ENEMY_ACTION action = GetActionToTest();

        CAP_Engine cap	= CAP_Engine.Instance;

        Vector2 offset = Vector2.zero;
        Vector2 size = Vector2.zero;
        // Offset and size for the action come from the engine; fScaleHit stays 1.
        cap.GetEnSizeAndoffsetForAnimation(action, ref offset, ref size);

        switch(action)
        {
            case ENEMY_ACTION.EA_NONE:
            {
                break;
            }
            // None and Idle can never be hit.
            case ENEMY_ACTION.EA_IDLE:
            {
                break;
            }
            case ENEMY_ACTION.EA_WATCH:
            {
                // Watch is hittable after 20% of its animation.
                if(fRatio > 0.2f)
                {
                    return ContainsWithRect(v2Pos, x + offset.x, y + offset.y, size.x * fScaleHit, size.y * fScaleHit, fScale);
                    
                }
                break;
            }
            case ENEMY_ACTION.EA_SHOW:
            {
                if(fRatio > 0.2f)
                {
                    // As Show plays, the x offset grows with the ratio and the box grows up to 40
                    // units taller. With ratio 0.5 and size.y 60, the height is 80.
                    return ContainsWithRect(v2Pos, x + offset.x * fRatio, y + offset.y, size.x * fScaleHit, (size.y + fRatio * 40.0f) * fScaleHit, fScale);
                }
                break;
            }
            case ENEMY_ACTION.EA_SHOOT:
            {
                return ContainsWithRect(v2Pos, x + offset.x, y + offset.y, size.x * fScaleHit, size.y * fScaleHit, fScale);
            }
            case ENEMY_ACTION.EA_HIDE:
            {
                // Hide is hittable only in its first 20%. Inverting the ratio (0.1 becomes 0.9)
                // keeps the box close to its full Show size.
                if(fRatio < 0.2f)
                {
                    fRatio = 1.0f - fRatio;
                    return ContainsWithRect(v2Pos, x + offset.x * fRatio, y + offset.y, size.x * fScaleHit, (size.y + fRatio * 40.0f) * fScaleHit, fScale);
                }
                break;
            }
        }

        return false;
    }

    public ENEMY_ACTION GetActionToTest()
    {
        CAP_Engine cap	= CAP_Engine.Instance;

        // On a client, the playing animation's name decides for Watch, Hide and Show; any other
        // name, Attack included, falls back to m_action.
        if(cap.m_NetBehavior == NetworkBehavior.Client)
        {
            string sAnim = m_enemy.GetAnimationName();
            switch (sAnim)
            {
                case "Watch": return CAP_EnemyActions.ENEMY_ACTION.EA_WATCH;
                case "Hide": return CAP_EnemyActions.ENEMY_ACTION.EA_HIDE;
                case "Show": return CAP_EnemyActions.ENEMY_ACTION.EA_SHOW;
            }
        }

        return m_action;
    }

    public bool ContainsWithRect(Vector2 v2Pos, float fX, float fY, float fWidth, float fHeight, float fScale)
    {
        fWidth	*= fScale;
        fHeight	*= fScale;

        // The box is centred horizontally on fX, with its lower y edge at fY. For example, width
        // 60 at scale 0.5 spans fX-15 to fX+15.
        Rect rect = new Rect(	
            fX - fWidth * 0.5f, 
            fY,
            fWidth,
            fHeight);

        return rect.Contains(v2Pos);
    }

    public void SetEnemyShootDelegate(CAP_Engine.EnemyShootDelegate cbk)
    {
        m_enemyShootCbk	= cbk;
    }

    public void EnemyShoot()
    {
        // Does nothing when no callback was set.
        if(m_enemyShootCbk != null)
        m_enemyShootCbk();
    }
}
