/*
 * Keeps the player's current action and decides which requested actions may replace it. It calls
 * the matching player animation method, reports local decisions to the network, and fires shots.
 * Action is the single entry point: it checks m_action, calls into the player, sends the action
 * when it is a local decision, then records the action and its start time. Each frame,
 * UpdateActions first lets EndOfAnimationActions choose a follow-up action once the animation
 * ends. It then lifts the player along a sine arc during the valid jump window, and fires a
 * pending shot once the shoot animation passes 10%. OnObstacleDetected turns an obstacle into a
 * hit action unless the player is jumping or bending at the right moment.
 */
using UnityEngine;

public class ATT_PlayerActions : PlayerActions
{
	/// <summary>
	/// SendNetworkAction sends these values as ints, so renumbering them changes what goes over the
	/// network.
	/// </summary>
	public enum PLAYER_ACTION : int
	{
		PA_NONE = 0,
		PA_RUN = 1,
		PA_SHOOT = 2,
		PA_BEND_DOWN = 3,
		PA_GET_UP = 4,
		PA_JUMP = 5,
		PA_HIT_ROCK = 6,
		PA_HIT_TREE = 7,
		PA_HIT_FALL = 8,
		PA_WIN = 9,
		PA_LOSE = 10,
		PA_RELOAD = 11,
	}

	protected PLAYER_ACTION m_action;
	protected ATT_Player m_player;
	/// <summary>
	/// Target of the next shot, written by ShootAtPosition or a subclass and read when the shot
	/// fires in UpdateActions.
	/// </summary>
	protected Vector2 m_v2ShootPos = Vector2.zero;
	/// <summary>
	/// Makes each PA_SHOOT fire only once; Action clears it whenever a new shoot is accepted.
	/// </summary>
	protected bool m_bHasPlayerShot = false;
	
    protected ATT_Engine.PlayerShootDelegate m_onPlayerShootCbk;	// 回调函数

	public ATT_PlayerActions(ATT_Player player) : base(player)
	{
		m_player = player;
		// Going through Action also sets m_fActionStartTime and, when networked, sends PA_NONE as
		// a local decision.
		Action(PLAYER_ACTION.PA_NONE);
	}

	
	public override void Destroy ()
	{
		base.Destroy ();
		m_action = PLAYER_ACTION.PA_NONE;
		m_v2ShootPos = Vector2.zero;
		m_bHasPlayerShot = false;
	}

	/// <summary>
	/// Chooses the follow-up action only after the current animation has finished. Bend-down, win
	/// and lose restart themselves so the pose is held. None, run, fall and reload leave the state
	/// as it is.
	/// </summary>
	public void EndOfAnimationActions()
	{
		if (!m_player.IsAnimating())
		{
			switch(m_action)
			{
				case PLAYER_ACTION.PA_NONE: 
				{
				} 
				break;
				case PLAYER_ACTION.PA_RUN: 
				{				
				} 
				break;
				case PLAYER_ACTION.PA_SHOOT: 
				{			
					// Running out of bullets with a shot goes straight into reloading instead of
					// running.
					if (ATT_Engine.Instance.GetBulletCount() == 0)
					{
						Action(PLAYER_ACTION.PA_RELOAD);
					}
					else
					{
						Action(PLAYER_ACTION.PA_RUN);	
					}
				} 
				break;
				case PLAYER_ACTION.PA_BEND_DOWN: 
				{					
					Action(PLAYER_ACTION.PA_BEND_DOWN);
				} 
				break;
				case PLAYER_ACTION.PA_GET_UP:
				{				
					Action(PLAYER_ACTION.PA_RUN);
				} 
				break;
				case PLAYER_ACTION.PA_JUMP:
				{				
					Action(PLAYER_ACTION.PA_RUN);
					// Puts the player back at ground height once the jump ends.
					m_player.AddOffsetY(0);
				} 
				break;
				case PLAYER_ACTION.PA_HIT_FALL:
				{	
				} 
				break;
				case PLAYER_ACTION.PA_HIT_ROCK:
				case PLAYER_ACTION.PA_HIT_TREE:
				{				
					// A hit with hearts left resumes running (or reloading on an empty magazine);
					// at zero hearts the player loses.
					if (m_player.GetHeartLifeCount() > 0)
					{
						if (ATT_Engine.Instance.GetBulletCount() == 0)
						{
							Action(PLAYER_ACTION.PA_RELOAD);
						}
						else
						{
							Action(PLAYER_ACTION.PA_RUN);	
						}
					}
					else
					{
						Action(PLAYER_ACTION.PA_LOSE);	
					}
				} break;
				case PLAYER_ACTION.PA_WIN: 
				{				
					Action(PLAYER_ACTION.PA_WIN);
				} break;
				case PLAYER_ACTION.PA_LOSE: 
				{				
					Action(PLAYER_ACTION.PA_LOSE);
				} break;
				case PLAYER_ACTION.PA_RELOAD:
				{				
				} break;
			}			
		}
	}
	
	public override void UpdateActions()
	{
		EndOfAnimationActions();
		
		// The jump's overall progress is (index + ratio) / 2, the same measure IsGoodJumping uses.
		float fRatio = m_player.GetAnimationRatio();
		int index = m_player.GetAnimationIndex();
		
		if (IsJumping())
		{
			if (IsGoodJumping())
			{	
				ATT_Config AttConfig = ATT_Engine.Instance.m_AttConfig;
				
				// Clamps progress to the jump window, then rescales it to 0..1. Example: with a
				// window of 0.2..0.8 and progress 0.5, the result is 0.5, so the offset is
				// sin(π/2)*100 = 100 at the peak. At either edge of the window it is 0.
				fRatio = Mathf.Clamp((index + fRatio) / 2, AttConfig.StartJumpRatio, AttConfig.EndJumpRatio);				
				fRatio = (fRatio - AttConfig.StartJumpRatio) / (AttConfig.EndJumpRatio - AttConfig.StartJumpRatio);
				
				m_player.AddOffsetY(Mathf.Sin(fRatio * Mathf.PI) * 100);
			}
			else
			{
				// Outside the valid window the player stays on the ground.
				m_player.AddOffsetY(0);	
			}
		}
		
		ATT_Engine ATTEngine = ATT_Engine.Instance;
		if (ATTEngine.m_NetBehavior == NetworkBehavior.Client)
		{
			GameContext GlbContext = GameSingleton.Instance.gameContext;
			// When the attacking side is the server, a client takes its shot timing from the
			// server, so it stops here.
			bool bIsServerSideAttacker = (GlbContext.m_TrainInfo.AttackerSide == GlbContext.m_NetInfo.GetServerSide());
			if (bIsServerSideAttacker)
			{
				// 网络子机模式, 不用自己判断发射子弹的时机
				return;
			}
		}

		// Fires once per shoot action, as soon as the animation is 10% through.
		if (m_action == PLAYER_ACTION.PA_SHOOT && !m_bHasPlayerShot && fRatio >= 0.1f)
		{
			// A networked defender only marks the shot as done and does not fire here.
			if (ATTEngine.m_NetBehavior == NetworkBehavior.None
				|| !ATTEngine.IsDefender()
				)
			{
				// 单机模式, 或者不是防守方, 这里立即调用自己的射击函数
				if (ATTEngine.m_NetBehavior == NetworkBehavior.Client)
				{
					// A client reports the shot position to the network interface instead of
					// invoking the callback.
					ATTEngine.m_NetInterface.ShootAtPosition(m_v2ShootPos);
				}
				else if (m_onPlayerShootCbk != null)
				{
					m_onPlayerShootCbk(m_v2ShootPos);
				}
			}

			// Set even when no shot was issued, so this branch does not run again for the same
			// shoot.
			m_bHasPlayerShot = true;
		}
	}

    /// <summary>
    /// Invokes the callback directly with the given position, with no animation timing or network
    /// checks.
    /// </summary>
    public void PlayShootDelegate(Vector2 vPos)
    {
		Debug.Log("#### PlayShootDelegate ");
        // 执行回调函数
		if (m_onPlayerShootCbk != null)
		{
	        m_onPlayerShootCbk(vPos);   
		}
    }

	// 被石头绊了一下以后，再次被惯性向前踉跄一段
	public void UpdateForLastStumble()
	{
		if (m_action == PLAYER_ACTION.PA_HIT_ROCK)
		{
			// The X push grows with the stumble animation: 500 * ratio, e.g. 250 at ratio 0.5.
			float fRatio = m_player.GetAnimationRatio();	
			m_player.AddOffsetX(250*2 * fRatio);
		}
	}

	public void UpdateForFall()
	{
		if (m_action == PLAYER_ACTION.PA_HIT_FALL)
		{			
			// Seconds since the fall began. Y drops by 200·t² and X advances by 100·t; at t = 2
			// that is -800 and 200.
			float fRatio = Time.time - m_fActionStartTime;
			m_player.AddOffsetY(-200 * fRatio * fRatio);
			m_player.AddOffsetX(100 * fRatio);
		}
	}
	
	public bool Action(PLAYER_ACTION action)
	{
		// Treats the request as a local decision, so it is sent over the network when networked.
		return Action(action, true);
	}
	
	public bool Action(PLAYER_ACTION action, bool bIsMyOwnDecision)
	{
		if (m_player != null)
		{
	        // 判断是否是好的跳： 是跳、且精确的跳跃时间
			bool bIsGoodJumping = IsGoodJumping();	
			
			switch (action)
			{
				case PLAYER_ACTION.PA_NONE: 
				{
				} break;
				case PLAYER_ACTION.PA_RUN: 
				{
					// Run is told whether it follows a reload.
					if (!m_player.Run(m_action == PLAYER_ACTION.PA_RELOAD))
					{
						return false;	
					}
				} break;
				case PLAYER_ACTION.PA_SHOOT: 
				{
					// Shooting is refused while hit, falling or reloading. Shoot receives false
					// only while inside the valid jump window.
					if (m_action != PLAYER_ACTION.PA_HIT_ROCK &&
						m_action != PLAYER_ACTION.PA_HIT_TREE &&
						m_action != PLAYER_ACTION.PA_HIT_FALL &&
						m_action != PLAYER_ACTION.PA_RELOAD)
					{
						if (!m_player.Shoot(!bIsGoodJumping))
						{
							return false;	
						}
						
						// A newly accepted shoot re-arms the fire-once flag used in UpdateActions.
						m_bHasPlayerShot = false;
					}
					else
					{
						return false;
					}
				} break;
				case PLAYER_ACTION.PA_BEND_DOWN: 
				{
					// 只有非跳、非撞石头、非撞倒树、非绊倒摔的情况下才可以弯腰
					if (m_action != PLAYER_ACTION.PA_BEND_DOWN &&
						!bIsGoodJumping  &&
						m_action != PLAYER_ACTION.PA_HIT_ROCK &&
						m_action != PLAYER_ACTION.PA_HIT_TREE &&
						m_action != PLAYER_ACTION.PA_HIT_FALL &&
						m_action != PLAYER_ACTION.PA_RELOAD)
					{
						if (!m_player.BendDown(true))
						{
							return false;
						}
					}			
					else
					{
						return false;
					}
				} break;
				case PLAYER_ACTION.PA_GET_UP:
				{
					// GetUp is told whether the player is currently bent down.
					if (!m_player.GetUp(m_action == PLAYER_ACTION.PA_BEND_DOWN))
					{
						return false;	
					}
				} break;
				case PLAYER_ACTION.PA_JUMP:
				{
					// 只有非跳、非撞石头、非撞倒树、非绊倒摔的情况下才可以跳
					if (!bIsGoodJumping &&
						m_action != PLAYER_ACTION.PA_HIT_ROCK &&
						m_action != PLAYER_ACTION.PA_HIT_TREE &&
						m_action != PLAYER_ACTION.PA_HIT_FALL &&
						m_action != PLAYER_ACTION.PA_RELOAD)
					{
						if (!m_player.Jump(true))
						{	
							return false;
						}
					}			
					else
					{
						return false;
					}
				} break;
				case PLAYER_ACTION.PA_HIT_FALL:
				{
					// A second fall request while already falling is refused.
					if (m_action == PLAYER_ACTION.PA_HIT_FALL)
					{
						return false;	
					}
					
					m_player.HitFall();
				} break;
				case PLAYER_ACTION.PA_HIT_ROCK:
				{					
					// A new rock or tree hit is refused while any hit or fall is in progress, so
					// hits cannot stack on one another.
					if (m_action == PLAYER_ACTION.PA_HIT_FALL ||
					   	m_action == PLAYER_ACTION.PA_HIT_TREE ||
					   	m_action == PLAYER_ACTION.PA_HIT_ROCK)
					{
						return false;	
					}					
					
					m_player.HitRock();
				} break;
				case PLAYER_ACTION.PA_HIT_TREE:
				{					
					if (m_action == PLAYER_ACTION.PA_HIT_FALL ||
					   	m_action == PLAYER_ACTION.PA_HIT_TREE ||
					   	m_action == PLAYER_ACTION.PA_HIT_ROCK)
					{
						return false;	
					}

					m_player.HitTree();
				} break;
				case PLAYER_ACTION.PA_WIN: 
				{
					m_player.Win();
				} break;
				case PLAYER_ACTION.PA_LOSE: 
				{
					m_player.Lose();
				} break;
				case PLAYER_ACTION.PA_RELOAD: 
				{
					m_player.Reload();
					// Starts both the player's reload animation and the engine's reload, using the
					// configured reload time.
					ATT_Engine.Instance.Reload(ATT_Engine.Instance.Params.m_fBulletReloadTime);
				} break;
			}
			
			// 给网络系统发送一个动作信号
			SendNetworkAction(action, bIsMyOwnDecision);
	
			// m_fActionStartTime is what UpdateForFall measures elapsed time from.
			m_action = action;
			m_fActionStartTime = Time.time;
			
			return true;
		}
		
		// With no player, every request is refused and nothing is sent.
		return false;
	}

	public void SendNetworkAction(ATT_PlayerActions.PLAYER_ACTION action, bool bIsMyOwnDecision)
	{
		ATT_Engine ATTEngine = ATT_Engine.Instance;
		// Actions applied with bIsMyOwnDecision false are not sent again.
		if (bIsMyOwnDecision && ATTEngine.m_NetBehavior != NetworkBehavior.None)
		{
			ATTEngine.m_NetInterface.SetNetworkPlayerAction((int)action);
		}
	}
	
    // 设置 player1 队射击回调
    public void SetPlayerShootDelegate(ATT_Engine.PlayerShootDelegate cbk)
    {
        m_onPlayerShootCbk = cbk;
    }
	
	public bool OnObstacleDetected(ATT_Obstacle.OBSTACLE_TYPE type)
	{
		// Only one flag can be set per call. OT_COUNT is handled like a rock.
		bool bRock = false, bCrack = false, bTree = false, bNone = false;
		switch (type)
		{
			case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0: 
			case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1: 
			case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_2: 
			{
				if (!IsGoodJumping())
				{
					bRock = true;
				}
			} break;
			case ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0: 
			{
				if (!IsGoodJumping())
				{				
					bCrack = true;
				}
			} break;
			case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0: 
			case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_1: 
			case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2: 
			{
				if (!IsGoodBendingDown())
				{	
					bTree = true;
				}
			} break;	
			case ATT_Obstacle.OBSTACLE_TYPE.OT_COUNT: 
			{
				if (!IsGoodJumping())
				{			
					bNone = true;
				}
			} break;			
		}
		
		// Returns true whenever a hit was detected, even if Action refused the hit because one was
		// already in progress.
		if (bRock || bNone) 
		{
			Action(PLAYER_ACTION.PA_HIT_ROCK);
			
			return true;
		}
		else if (bCrack) 
		{
			Action(PLAYER_ACTION.PA_HIT_FALL);
			
			return true;
		}
		else if (bTree) 
		{
			Action(PLAYER_ACTION.PA_HIT_TREE);
			
			return true;
		}	
		
		return false;
	}
	
	public bool IsJumping()
	{	
		return m_action == PLAYER_ACTION.PA_JUMP;
	}

	// 是否在跳跃中	
	public bool IsGoodJumping()
	{
        ATT_Config AttConfig = ATT_Engine.Instance.m_AttConfig;

		float fRatio = m_player.GetAnimationRatio();
		int index = m_player.GetAnimationIndex();
		
		if (IsJumping())
		{
			// Example with a 0.2..0.8 window: index 0 and ratio 0.3 give 0.15, not yet good; index
			// 1 and ratio 0.2 give 0.6, good. Both bounds are exclusive.
			fRatio = (index + fRatio)/2;
			
			return fRatio > AttConfig.StartJumpRatio && fRatio < AttConfig.EndJumpRatio;
		}
		
		return false;	
	}

	// 是否在弯腰躲避中			
	public bool IsBendingDown()
	{	
		return m_action == PLAYER_ACTION.PA_BEND_DOWN;
	}
	
	public bool IsGettingUp()
	{
		return m_action == PLAYER_ACTION.PA_GET_UP;
	}

	public bool IsGoodBendingDown()
	{
		// Bending has no timing window: being in the bend-down action is enough to pass under a
		// tree.
		return IsBendingDown();
	}
	
	public void ShootAtPosition(Vector2 v2ShootPos)
	{
		m_v2ShootPos = v2ShootPos;
	}
	
	
	
	
	
	// for network
	public virtual void SetObstaclePosX(float fPosX)
	{
	}
	
	/// <summary>
	/// These network setters do nothing here; a subclass can override them.
	/// </summary>
	public virtual void SetObstacleType(ATT_Obstacle.OBSTACLE_TYPE type)
	{
	}

	public virtual void SetEnemyPos(Vector2 v2Pos)
	{		
	}
}
