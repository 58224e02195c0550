/*
 * Turns local input into Action requests each frame, after the base state update has run. Input
 * comes from the on-screen jump and bend buttons, the vertical keyboard axis, and the mouse.
 * Buttons and keys act on edges: a press is acted on once, by comparing with last frame's button
 * state or with a has-done flag. If a button fires an action, mouse input is skipped for that
 * frame. Otherwise a click away from the player shoots or reloads, and a press held on the player
 * becomes a bend or a jump depending on vertical drag. Finally ShowNopCursor is set from whether
 * the pointer is in the screen area that can be blocked, and not over the player or a button.
 */
using UnityEngine;

public class ATT_PlayerHumanController : ATT_PlayerActions
{
	private bool m_bIsPlayer1 = true;
  
	/// <summary>
	/// Time of a mouse press on the player; 0 means no such press is pending. OnResume shifts it by
	/// the paused time.
	/// </summary>
	private float m_fInputOnPlayerStartTime = 0;
	private float m_fInputOnPlayerStartY = 0;
	
    private UIButton m_jumpBtn;
    private UIButton m_bendDownBtn;

    /// <summary>
    /// States seen last frame, so a button acts only when it first becomes ACTIVE or first leaves
    /// it.
    /// </summary>
    private UIButton.CONTROL_STATE m_nLastJumpBtnState;
    private UIButton.CONTROL_STATE m_nLastBendDownBtnState;

    /// <summary>
    /// Keep a held key from repeating. The jump and bend flags clear when the axis returns to 0,
    /// and the get-up flag clears while the axis is down.
    /// </summary>
    private bool m_bHasJump = false;
    private bool m_bHasBentDown = false;
    private bool m_bHasGotUp = true;
	
    public ATT_PlayerHumanController(ATT_Player player, bool bIsPlayer1, UIButton jumpBtn, UIButton bendDownBtn) 
			: base(player)
	{
		m_bIsPlayer1 = bIsPlayer1;
		m_jumpBtn = jumpBtn;
		m_bendDownBtn = bendDownBtn;
	}
	
	public override void  Destroy()
	{
	 	base.Destroy();
	}
	
	public override void UpdateActions()
	{
    	// Runs first, so end-of-animation transitions and shot firing happen before this frame's
    	// new input.
    	base.UpdateActions();
	
		Vector3 vPos = Tools.GetMousePosition();
        
		// 屏蔽 top
        bool bIsInTopScreen = vPos.y <= Tools.GetSuperCameraScreenHeight() - 100 && vPos.y >= 100;
		
		// 角色的占用范围		
		float fRatio = m_player.GetAnimationRatio();
		int index = m_player.GetAnimationIndex();
		// The lift is applied only during the first animation index of a jump.
		float fSin = IsJumping() && index == 0 ? Mathf.Sin(fRatio * Mathf.PI) : 0;
		float fBendDown = IsBendingDown() ? 1 : 0;
		// Hit box around the player. Example: a standing player at (300, 200) gives x 220..440 and
		// y 80..280. A jump raises y by up to 100, and jumping or bending trims the height by up
		// to 10.
		Rect rWorldRect = new Rect(m_player.GetX() - 80,  
		                           m_player.GetY() - 120 + fSin * 100, 
		                           220,
		                           200 - fSin * 10 - fBendDown * 10);
		Vector2 vMouseScreenPos = new Vector2(vPos.x, vPos.y);
		bool bIsPlayerScreenPos = rWorldRect.Contains(vMouseScreenPos);			

		// 鼠标在角色上的话，就不屏蔽范围了
		if (bIsPlayerScreenPos)
		{
			// Pointing at the player never shows the blocked cursor.
			bIsInTopScreen = false;      
		}		

		
		// 下面是监听两个按钮的响应
        // 如果跳按钮btn按下
        bool bInputOccur = false;
        if (m_jumpBtn != null)
        {
    
            if (m_jumpBtn.controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                // Acts only on the frame the button enters ACTIVE.
                if (m_nLastJumpBtnState != UIButton.CONTROL_STATE.ACTIVE)
                {
                    Action(ATT_PlayerActions.PLAYER_ACTION.PA_JUMP);
					bInputOccur = true;
                }

				// Pressing or hovering a button clears the blocked-cursor flag.
				bIsInTopScreen = false;        
            }
            else
            {
                if (m_jumpBtn.controlState == UIButton.CONTROL_STATE.OVER)
                {
					bIsInTopScreen = false;   
                }
            }

            m_nLastJumpBtnState = m_jumpBtn.controlState;
        }

        // 如果弯腰按钮btn按下
        if (m_bendDownBtn != null)
        {
            if (m_bendDownBtn.controlState == UIButton.CONTROL_STATE.ACTIVE)
            {
                if (m_nLastBendDownBtnState != UIButton.CONTROL_STATE.ACTIVE)
                {
                    Action(ATT_PlayerActions.PLAYER_ACTION.PA_BEND_DOWN);
					bInputOccur = true;
                }
                
				bIsInTopScreen = false;     
            }
            else
            {
                // 如果弯腰按钮btn抬起
                if (m_nLastBendDownBtnState == UIButton.CONTROL_STATE.ACTIVE)
                {
                    Action(ATT_PlayerActions.PLAYER_ACTION.PA_GET_UP);
					bInputOccur = true;
                }

                if (m_bendDownBtn.controlState == UIButton.CONTROL_STATE.OVER)
                {             
                    bIsInTopScreen = false;       
                } 
            }

            m_nLastBendDownBtnState = m_bendDownBtn.controlState;
        }
 
        // 键盘上下键控制
		float fVertical = Input.GetAxisRaw("Vertical");
		// Only player 1 reads the keyboard.
		if (!m_bIsPlayer1)
			fVertical = 0;
        if (fVertical > 0)
        {
            // 执行跳
            if (!m_bHasJump)
            {
                // The flag is set only when the jump is accepted, so a refused jump is retried on
                // later frames while the key is held.
                if (Action(ATT_PlayerActions.PLAYER_ACTION.PA_JUMP))
                {
                    m_bHasJump = true;
                }
            }
        }
        else if (fVertical < 0)
        {
            // 执行弯腰
            if (!m_bHasBentDown)
            {
                if (Action(ATT_PlayerActions.PLAYER_ACTION.PA_BEND_DOWN))
                {
                    m_bHasBentDown = true;
                }
            }

            // Arms the get-up that runs once the axis returns to 0.
            m_bHasGotUp = false;
        }
        else // 0
        {
            // 执行站立
            if (!m_bHasGotUp)
            {
                if (Action(ATT_PlayerActions.PLAYER_ACTION.PA_GET_UP))
                {
                    m_bHasGotUp = true;
                }
            }

            m_bHasBentDown = false;
            m_bHasJump = false;
        }

		// Skipping the rest also leaves ShowNopCursor as it was on the previous frame.
		if (bInputOccur)
		{
			return ;
		}
		
		// mouse
   		if (vMouseScreenPos.y <= Tools.GetSuperCameraScreenHeight() - 100 && m_bIsPlayer1)
		{		
			ATT_Engine ATTEngine = ATT_Engine.Instance; 
	        // While a popup is being closed by this press, the mouse is ignored.
	        if (ATTEngine.m_bIsPressToClosePopup)
	        {
				// don't do nothing,
	        }
	        else if (Input.GetMouseButtonDown(0))
			{
				if (bIsPlayerScreenPos)
				{		
					// A press on the player starts a gesture instead of a shot.
					m_fInputOnPlayerStartTime = Time.time;
					m_fInputOnPlayerStartY = vMouseScreenPos.y;
				}
				else
				{
			        if (ATTEngine.GetBulletCount() == 0)
			        {
			            Action(ATT_PlayerActions.PLAYER_ACTION.PA_RELOAD);
			        }
			        else
			        {
						Action(ATT_PlayerActions.PLAYER_ACTION.PA_SHOOT);
						// Setting the position after Action is early enough, because UpdateActions
						// fires the shot only once the animation reaches 10%.
						m_v2ShootPos = vPos;
					}
				}
			}
			else if (Input.GetMouseButton(0))
			{
				// After a 0.1 s hold, the pointer's height decides the move. Example with a start
				// y of 300: y 320 bends, y 360 jumps. Only a successful jump clears the start
				// time, so a bend can still be undone on release.
				if (m_fInputOnPlayerStartTime > 0 && Time.time > m_fInputOnPlayerStartTime + 0.1f)
				{
					bool bSucceed = false;
					if (vMouseScreenPos.y < m_fInputOnPlayerStartY + 50)
					{			
						Action(ATT_PlayerActions.PLAYER_ACTION.PA_BEND_DOWN);
					}
					else
					{
						bSucceed = Action(ATT_PlayerActions.PLAYER_ACTION.PA_JUMP);
					}
					
					if (bSucceed)
				 		m_fInputOnPlayerStartTime = 0;
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				// Releasing after a bend gets up near the start height, or jumps if the pointer
				// was dragged 50 or more above it.
				if (m_fInputOnPlayerStartTime > 0  && m_action == PLAYER_ACTION.PA_BEND_DOWN)
				{
					if (vMouseScreenPos.y < m_fInputOnPlayerStartY + 50)
					{			
						Action(ATT_PlayerActions.PLAYER_ACTION.PA_GET_UP);
					}
					else
					{
						Action(ATT_PlayerActions.PLAYER_ACTION.PA_JUMP);
					}
				}
				// Any release ends the gesture.
				m_fInputOnPlayerStartTime = 0;
			}        
		}	
		else
		{
			bIsInTopScreen = false;       
		}
		
		// 仅在鼠标操作时，屏蔽上侧屏幕边界
		ATT_Engine.Instance.ShowNopCursor = bIsInTopScreen;
	}
	
    public override void OnResume()
    {
        base.OnResume();
        float fPausedTime = ATT_Engine.Instance.GetPauseTime();

        // Example: a press at 10 s followed by a 5 s pause moves the start to 15 s, so the hold
        // timer ignores time spent paused.
        if (m_fInputOnPlayerStartTime > 0)
        {
            m_fInputOnPlayerStartTime += fPausedTime;
        }
    }
	

    /// <summary>
    /// Tests vPos against a rectangle centred on the button's local position and scaled by its
    /// local scale; for example, width 100 at scale 2 and x 0 spans -100..100. vPos must be in the
    /// same local space.
    /// </summary>
    public bool IsButtonTouch(Vector3 vPos, UIButton Btn)
    {
        float fWidth = Btn.width * Btn.transform.localScale.x;
        float fHeight = Btn.height * Btn.transform.localScale.y;

        float fX = Btn.transform.localPosition.x - fWidth / 2;
        float fY = Btn.transform.localPosition.y - fHeight / 2;
        if (vPos.x >= fX && vPos.x <= fX + fWidth && vPos.y >= fY && vPos.y <= fY + fHeight)
        {
            return true;
        }

        return false;
    }
}
