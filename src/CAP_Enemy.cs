/*
 * Drives one enemy sprite that sits in a hiding place: it positions and scales the sprite from the
 * place, plays Idle, Watch, Show, Attack, Hide and Hit animations, and shows a warning marker.
 * Each action method uses the same gate (forced, or no animation running), and on a network server
 * it is mirrored to clients through the engine's net interface; clients replay received actions
 * through SetClientAction. SetCAPEngine must run before any action method, since SendClientAction
 * reads m_Engine. Show is also held back until more than SPAWN_TIME_MIN seconds have passed since
 * Spawn.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////
public class CAP_Enemy : Enemy
{
    ////////////////////////////////////////////////////////////////////
    public const float SPAWN_TIME_MIN = 3.0f;

    ////////////////////////////////////////////////////////////////////
    private CAP_HidingPlace m_place				= null;
    /// <summary>
    /// Stays -1 until ChangePlace or ChangeJustPositionPlace sets it.
    /// </summary>
    private int				m_nNumHidingPlace	= -1;
    private	float			m_fSpawnTime		= 0.0f;

    /// <summary>
    /// Position of this enemy in its place's queue: 0 is the front enemy, and later arrivals get 1,
    /// 2 and so on. ChangePlace sets it from the place's count before incrementing.
    /// </summary>
    public int				m_nRankInPlace		= 0;

    ////////////////////////////////////////////////////////////////////
    private CAP_Engine		m_Engine			= null;

    /// <summary>
    /// Found by child name in SearchWarningPs; stays null if there is no such child, and the marker
    /// code then skips it.
    /// </summary>
    public PackedSprite		m_WarningPs			= null;
    /// <summary>
    /// Set only when networking is on; the AI reads it to hold back Watch and to detect an active
    /// warning.
    /// </summary>
    public bool				m_bIsWarning		= false;

    /// <summary>
    /// Order matters: ChangePlace positions and ranks the enemy, then the warning child is looked
    /// up before it is hidden. ShowHideWarningPs reads CAP_Engine.Instance, so the engine must
    /// already exist.
    /// </summary>
    public void Init(CAP_HidingPlace place, int nNumHidingPlace, int nId)
    {
        m_nId = nId;
        
        ChangePlace(place, nNumHidingPlace);
        SearchWarningPs();
        ShowHideWarningPs(false);
    }

    public void Destroy()
    {
        m_place = null;
        m_Engine = null;
    }

    public void ChangePlace(CAP_HidingPlace place, int nNumHidingPlace)
    {
        // Leaving the old place frees a slot there; the ranks of enemies still in the old place
        // are not changed here.
        if(m_place != null)
        {
            m_place.m_nEnemyCount--;
        }

        m_place					= place;
        m_nNumHidingPlace		= nNumHidingPlace;

        if(m_place != null)
        {
            // Post-increment: the rank takes the count before this enemy joined. For example, a
            // place holding 2 gives rank 2, and its count becomes 3.
            m_nRankInPlace = m_place.m_nEnemyCount++;
        }

        m_sprites = GetComponent<SuperSprite>();
        if(m_sprites != null)
        {
            Vector3 p = Vector3.zero;
            // The sprite is placed relative to screen centre plus the place offset. Each rank
            // lifts it 5 units in y and 1 in z, so rank 2 sits 10 units higher and 2 deeper than
            // the front enemy.
            p.x = place.GetX()	- SuperCamera.ScreenSize.width	* 0.5f + place.m_v3Offset.x;
            p.y = place.GetY()	- SuperCamera.ScreenSize.height * 0.5f + place.m_v3Offset.y + m_nRankInPlace * 5.0f;
            p.z = 201.0f		+ place.GetZ                           ()                    + m_nRankInPlace;

            transform.localPosition = p;

            Vector3 s = Vector3.one;
            // Scale shrinks with height. InverseLerp clamps y to [-200, 0], so y = -200 or lower
            // gives 1.0, y = -100 gives 0.8, and y = 0 or higher gives 0.6.
            float fScale = Mathf.Lerp(1.0f, 0.6f, Mathf.InverseLerp(-200.0f, 0.0f, p.y));
            // A nonzero place scale overrides the height-based value.
            if(place.m_fScale != 0.0f)
            {
                fScale = place.m_fScale;
            }
            s.x = fScale;
            s.y = fScale;
            transform.localScale = s;
        }

        // Only the front enemy (rank 0) stays visible and restarts its spawn timer; queued enemies
        // disappear.
        if(m_nRankInPlace > 0)
        {
            Disappear(true);
        }
        else
        {
            Spawn();
        }
    }

    /// <summary>
    /// Moves the enemy to another place's position without touching place enemy counts, rank, spawn
    /// time or visibility. The scale comes only from the height lerp, not from the place's
    /// m_fScale.
    /// </summary>
    public void ChangeJustPositionPlace(int nNumHidingPlace)
    {
        m_place = CAP_Engine.Instance.GetHidingPlace(nNumHidingPlace);
        m_nNumHidingPlace = nNumHidingPlace;

        m_sprites = GetComponent<SuperSprite>();
        if(m_sprites != null)
        {
            Vector3 p = Vector3.zero;
            p.x = m_place.GetX() - SuperCamera.ScreenSize.width * 0.5f + m_place.m_v3Offset.x;
            p.y = m_place.GetY() - SuperCamera.ScreenSize.height * 0.5f + m_place.m_v3Offset.y + m_nRankInPlace * 5.0f;
            p.z = 201.0f + m_place.GetZ() + m_nRankInPlace;
            transform.localPosition = p;

            Vector3 s = Vector3.one;
            float fScale = Mathf.Lerp(1.0f, 0.6f, Mathf.InverseLerp(-200.0f, 0.0f, p.y));
            s.x = fScale;
            s.y = fScale;
            transform.localScale = s;
        }
    }

    public int GetNumHidingPlace()
    {
        return m_nNumHidingPlace;
    }

    /// <summary>
    /// Plays the animation only when forced or when nothing is animating; forcing stops the current
    /// animation first. Returns true when it played. Idle is mirrored with bForceAnim false,
    /// whatever was passed.
    /// </summary>
    public bool Idle(bool bForceAnim)
    {
        if(m_sprites == null || m_bIsDead)
            return false;

        if(bForceAnim == true || m_sprites.IsAnimating() == false)
        {
            if(bForceAnim == true)
            {
                m_sprites.StopAnim();
            }

            m_sprites.PlayAnim("Idle");
            SendClientAction(CapEnemyAction.Idle, false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Same gate as Idle, but the mirrored action carries the caller's bForceAnim.
    /// </summary>
    public bool Watch(bool bForceAnim)
    {
        if(m_sprites == null || m_bIsDead)
            return false;

        if(bForceAnim == true || m_sprites.IsAnimating() == false)
        {
            if(bForceAnim == true)
            {
                m_sprites.StopAnim();
            }

            m_sprites.PlayAnim("Watch");
            SendClientAction(CapEnemyAction.Watch, bForceAnim);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Plays the Attack animation and also hides the warning marker.
    /// </summary>
    public bool Shoot(bool bForceAnim)
    {
        if(m_sprites == null || m_bIsDead)
            return false;

        if(bForceAnim == true || m_sprites.IsAnimating() == false)
        {
            if(bForceAnim == true)
            {
                m_sprites.StopAnim();
            }

            m_sprites.PlayAnim("Attack");
            SendClientAction(CapEnemyAction.Shoot, bForceAnim);

            ShowHideWarningPs(false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike the other actions, Hide does not check m_bIsDead, so a dead enemy can still hide. It
    /// plays sound effect 13 before the animation.
    /// </summary>
    public bool Hide(bool bForceAnim)
    {
        if(m_sprites == null)
            return false;

        if(bForceAnim == true || m_sprites.IsAnimating() == false)
        {
            if(bForceAnim == true)
            {
                m_sprites.StopAnim();
            }

            CAP_Engine.Instance.PlaySfx(13);
            m_sprites.PlayAnim("Hide");
            SendClientAction(CapEnemyAction.Hide, bForceAnim);

            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Requires the enemy to be alive and spawned for more than SPAWN_TIME_MIN seconds. Every
    /// refusal is logged, including one caused only by a running animation.
    /// </summary>
    public bool Show(bool bForceAnim)
    {
        if(m_sprites != null && !m_bIsDead && IsSpawnedForSomeTime())
        {
            if(bForceAnim == true || m_sprites.IsAnimating() == false)
            {
                if(bForceAnim == true)
                {
                    m_sprites.StopAnim();
                }

                CAP_Engine.Instance.PlaySfx(12);
                m_sprites.PlayAnim("Show");
                SendClientAction(CapEnemyAction.Show, bForceAnim);

                return true;
            }
        }
        Debug.Log("#### dont Show : " + GetID() + " m_bIsDead :" + m_bIsDead + " IsSpawnedForSomeTime() " + IsSpawnedForSomeTime() + " bForceAnim : " + bForceAnim);
        return false;
    }

    /// <summary>
    /// Always interrupts the current animation and marks the enemy dead, which blocks later Idle,
    /// Watch, Shoot and Show calls. A second Hit returns false.
    /// </summary>
    public bool Hit()
    {
        if(m_sprites == null || m_bIsDead)
            return false;

        m_sprites.StopAnim();
        m_sprites.PlayAnim("Hit");
        m_bIsDead = true;
        ShowHideWarningPs(false);
        SendClientAction(CapEnemyAction.Hit, false);

        return true;
    }

    public void Spawn()
    {
        m_fSpawnTime = Time.time;
    }

    public float GetSpawnTime()
    {
        return m_fSpawnTime;
    }

    /// <summary>
    /// The test is strictly greater: at exactly 3 seconds after Spawn, Show is still refused.
    /// </summary>
    public bool IsSpawnedForSomeTime()
    {
        float fTime = Time.time - m_fSpawnTime;
        return fTime > SPAWN_TIME_MIN;
    }

    public void SetCAPEngine(CAP_Engine cap)
    { 
        m_Engine = cap;
    }

    /// <summary>
    /// Only a server mirrors actions; m_Engine must be set first, or this dereferences null.
    /// </summary>
    public void SendClientAction(CapEnemyAction action, bool bForceAnim)
    {
        if(m_Engine.m_NetBehavior == NetworkBehavior.Server)
        {
            m_Engine.m_NetInterface.SetClientEnemyAction(m_nId, action, bForceAnim);
        }
    }

    /// <summary>
    /// Replays an action received from the server. On a client SendClientAction sends nothing, so
    /// this does not echo back. Values without a case are ignored.
    /// </summary>
    public void SetClientAction(CapEnemyAction action, bool bForceAnim)
    {
        switch(action)
        {
            case CapEnemyAction.Hide:
            {
                Hide(bForceAnim);
                break;
            }
            case CapEnemyAction.Hit:
            {
                Hit();
                break;
            }
            case CapEnemyAction.Idle:
            {
                Idle(bForceAnim);
                break;
            }
            case CapEnemyAction.Shoot:
            {
                Shoot(bForceAnim);
                break;
            }
            case CapEnemyAction.Show:
            {
                Show(bForceAnim);
                break;
            }
            case CapEnemyAction.Watch:
            {
                Watch(bForceAnim);
                break;
            }
        }
    }

    public void SearchWarningPs()
    {
        // Looks only at direct children named CAP_Warning.
        Transform warning = gameObject.transform.FindChild("CAP_Warning");
        if(warning != null)
        {
            m_WarningPs = warning.gameObject.GetComponent<PackedSprite>();
        }
    }

    /// <summary>
    /// With networking on, the flag is recorded and a server forwards it, but only the defender
    /// actually sees the marker. Offline, the marker is always hidden and m_bIsWarning is left as
    /// it was.
    /// </summary>
    public void ShowHideWarningPs(bool bShow)
    {
        CAP_Engine cap	= CAP_Engine.Instance;
		if(cap.m_NetBehavior != NetworkBehavior.None)
		{
			m_bIsWarning	= bShow;

			if(cap.m_NetBehavior == NetworkBehavior.Server)
			{
				cap.m_NetInterface.ShowHideWarningPs(GetID(), bShow);
			}

			if(cap.IsDefender() == false)
			{
				bShow	= false;
			}
		}
		else
		{
			bShow	= false;
		}

        if(m_WarningPs != null)
        {
            m_WarningPs.gameObject.SetActiveRecursively(bShow);
        }
    }

    public bool IsWarningActive()
    {
        return m_bIsWarning;
    }

    public bool IsWarningContain(Vector2 v2Pos)
    {
        CAP_Engine cap	= CAP_Engine.Instance;
        if(cap.m_NetBehavior != NetworkBehavior.None)
        {
            if(m_bIsWarning && m_WarningPs != null)
            {
                // Builds the marker's box in screen space: the parent position plus the child
                // offset scaled by the parent, with the size scaled by both transforms.
                Vector2 vPosition = m_WarningPs.transform.parent.localPosition;
                vPosition.x += m_WarningPs.transform.localPosition.x * m_WarningPs.transform.parent.transform.localScale.x;
                vPosition.y += m_WarningPs.transform.localPosition.y * m_WarningPs.transform.parent.transform.localScale.y;

                float width = m_WarningPs.width * m_WarningPs.transform.localScale.x* m_WarningPs.transform.parent.transform.localScale.x;
                float height = m_WarningPs.height * m_WarningPs.transform.localScale.y * m_WarningPs.transform.parent.transform.localScale.y;

                // Shifts by the fixed 512 and 384 and subtracts half the size, so the box is
                // centred on the marker. For example, a 100-wide sprite under a 0.5 parent scale
                // spans 50 units, starting 25 left of centre.
                vPosition.x += 512.0f - (width * 0.5f);
                vPosition.y += 384.0f - (height * 0.5f);
                
                // Strict comparisons leave points on the edges outside the box.
                return (v2Pos.x > vPosition.x && v2Pos.x <(vPosition.x + width) && v2Pos.y > vPosition.y && v2Pos.y < (vPosition.y + height));
            }
        }
        return false;
    }
}
