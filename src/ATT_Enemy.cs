using UnityEngine;

/// <summary>
/// A defender of the train. It waits hidden at a place of a wagon (a window, or a spot on a roof
/// or in an open wagon), shows itself, and may leap at the rider and land on his path, where it
/// scrolls with the ground. Positions are in screen units (origin at the bottom left).
/// </summary>
public class ATT_Enemy : Enemy
{
	private const float JUMP_TIME = 1.0f;
	private const float JUMP_HEIGHT = 80.0f;
	private const float HIT_WIDTH = 80.0f;
	private const float HIT_HEIGHT = 120.0f;
	// Enemies in an open wagon stand further back and come forward when they jump.
	private const float IN_Z_SCALE = 0.8f;

	private int m_nNumWagon = -1;
	private int m_nNumPlacement = -1;

	// Local position on the train before it moved, and the train's last move.
	private Vector3 m_v3BasePos = Vector3.zero;
	private float m_fBaseScale = 1.0f;
	private float m_fTrainPosX = 0.0f;
	private float m_fTrainDeltaY = 0.0f;

	private bool m_bHasJumped = false;
	private bool m_bHasLanded = false;
	private float m_fJumpStartTime = 0.0f;
	private float m_fJumpStartX = 0.0f;
	private float m_fJumpStartY = 0.0f;
	private float m_fJumpEndX = 0.0f;
	private float m_fJumpEndY = 0.0f;

	// Once landed: x = m_fFixPosX + m_fDeltaSpeedX * (time - m_fFixTime).
	private float m_fFixPosX = 0.0f;
	private float m_fFixTime = 0.0f;
	private float m_fDeltaSpeedX = 0.0f;

	private ATT_Engine.EnemyDisappearDelegate m_onDisappearCbk = null;
	private ATT_Engine.EnemyJumpDelegate m_onJumpCbk = null;

	/// <summary>
	/// fPosX is the screen x of the wagon's left end. Returns "wagon#placement".
	/// </summary>
	public string Init(float fPosX, int nNumWagon, int nNumPlacement)
	{
		InitWithPlace(fPosX, nNumWagon, nNumPlacement);

		return m_nNumWagon + "#" + m_nNumPlacement;
	}

	public void InitWithPlace(float fPosX, int nNumWagon, int nNumPlacement)
	{
		m_sprites = GetComponent<SuperSprite>();

		Place(fPosX, nNumWagon, nNumPlacement);

		gameObject.SetActiveRecursively(false);
	}

	public void Destroy()
	{
		m_sprites = null;
		m_onDisappearCbk = null;
		m_onJumpCbk = null;
	}

	public void SetEnemyDisappearDelegate(ATT_Engine.EnemyDisappearDelegate cbk)
	{
		m_onDisappearCbk = cbk;
	}

	public void SetEnemyJumpDelegate(ATT_Engine.EnemyJumpDelegate cbk)
	{
		m_onJumpCbk = cbk;
	}

	/// <summary>
	/// bServer: the move is decided here and is sent to the other machine.
	/// </summary>
	public void ChangeWagon(int nNumWagon, int nNumPlacement, bool bServer)
	{
		Place(nNumWagon * ATT_Engine.WAGON_SIZE_X + Tools.GetSuperCameraScreenWidth() * 0.5f, nNumWagon, nNumPlacement);

		ATT_Engine engine = ATT_Engine.Instance;
		if (bServer && engine.m_NetBehavior != NetworkBehavior.None)
		{
			engine.m_NetInterface.ChangeEnemyPosition(m_nId, nNumWagon, nNumPlacement, false);
		}
	}

	private void Place(float fPosX, int nNumWagon, int nNumPlacement)
	{
		m_nNumWagon = nNumWagon;
		m_nNumPlacement = nNumPlacement;

		ATT_Wagon wagon = ATT_Engine.Instance.GetWagon(nNumWagon);
		ATT_Window window = wagon.GetWindow(nNumPlacement);

		// A placement beyond the wagon's chosen places is spread along the wagon, as the arrows are.
		Vector2 v2Pos = (window != null) ? window.m_v2Position
			: new Vector2((nNumPlacement + 1) * ATT_Engine.WAGON_SIZE_X / (ATT_Engine.m_nEnemyByWagonMax + 1), 0.0f);

		m_v3BasePos.x = fPosX - Tools.GetSuperCameraScreenWidth() * 0.5f + v2Pos.x;
		m_v3BasePos.y = wagon.GetY() - wagon.GetDeltaY() - Tools.GetSuperCameraScreenHeight() * 0.5f + v2Pos.y;
		// Seen through a window, the enemy is behind the wagon; otherwise in front of it.
		m_v3BasePos.z = wagon.transform.localPosition.z + (wagon.IsWagonWithoutWindows() ? -1.0f : 1.0f);

		m_fBaseScale = wagon.IsWagonMoveEnemyInZ() ? IN_Z_SCALE : 1.0f;
		transform.localScale = new Vector3(m_fBaseScale, m_fBaseScale, 1.0f);

		transform.localPosition = new Vector3(m_v3BasePos.x + m_fTrainPosX, m_v3BasePos.y + m_fTrainDeltaY, m_v3BasePos.z);
	}

	/// <summary>
	/// Follows the train: fPosX is how far the train has moved.
	/// </summary>
	public void SetPosX(float fPosX)
	{
		m_fTrainPosX = fPosX;

		Vector3 pos = transform.localPosition;
		pos.x = m_v3BasePos.x + fPosX;
		transform.localPosition = pos;
	}

	/// <summary>
	/// Follows the train's bob.
	/// </summary>
	public void SetPosY(float fDeltaY)
	{
		m_fTrainDeltaY = fDeltaY;

		Vector3 pos = transform.localPosition;
		pos.y = m_v3BasePos.y + fDeltaY;
		transform.localPosition = pos;
	}

	public void Show()
	{
		gameObject.SetActiveRecursively(true);
		PlayAnim("Show");
	}

	public void Idle()
	{
		PlayAnim("Idle");
	}

	/// <summary>
	/// Goes back inside, out of sight, and may be shown again.
	/// </summary>
	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}

	public void Hit()
	{
		m_bIsDead = true;
		PlayAnim("Hit");
	}

	/// <summary>
	/// Leaves the train; it then no longer follows it.
	/// </summary>
	public void Jump()
	{
		m_bHasJumped = true;
		PlayAnim("Jump");

		ATT_Engine.Instance.PlaySfx((int)ATT_Engine.GAME_SOUNDS.GS_E_JUMP);

		if (m_onJumpCbk != null)
			m_onJumpCbk();
	}

	public bool HasJumped()
	{
		return m_bHasJumped;
	}

	/// <summary>
	/// Starts the leap at the rider: it lands at (fLandX, fLandY) after JUMP_TIME, then scrolls at
	/// fDeltaSpeedX with the ground.
	/// </summary>
	public void StartFall(float fLandX, float fLandY, float fDeltaSpeedX)
	{
		m_fJumpStartTime = Time.time;
		m_fJumpStartX = GetX();
		m_fJumpStartY = GetY();
		m_fJumpEndX = fLandX;
		m_fJumpEndY = fLandY;
		m_fDeltaSpeedX = fDeltaSpeedX;
		m_bHasLanded = false;
	}

	/// <summary>
	/// Places a jumped enemy: an arc down to the landing place, growing to its full size, then along
	/// the ground. Returns true on the frame it lands.
	/// </summary>
	public bool UpdateFall()
	{
		float fRatio = Mathf.Clamp01((Time.time - m_fJumpStartTime) / JUMP_TIME);
		bool bLands = !m_bHasLanded && fRatio >= 1.0f;
		if (bLands)
		{
			m_bHasLanded = true;
			SetFixPosX(m_fJumpEndX, m_fDeltaSpeedX);
		}

		float fX = m_bHasLanded ? m_fFixPosX + m_fDeltaSpeedX * (Time.time - m_fFixTime) : Mathf.Lerp(m_fJumpStartX, m_fJumpEndX, fRatio);
		float fY = Mathf.Lerp(m_fJumpStartY, m_fJumpEndY, fRatio) + Mathf.Sin(fRatio * Mathf.PI) * JUMP_HEIGHT;

		SetTransform(fX, fY, Mathf.Lerp(m_fBaseScale, 1.0f, fRatio));

		ATT_Engine engine = ATT_Engine.Instance;
		if (engine.m_NetBehavior == NetworkBehavior.Server)
		{
			engine.m_NetInterface.SendTransformChange(m_nId, fX, fY, GetScale());
		}

		return bLands;
	}

	public void DelayFall(float fDelay)
	{
		m_fJumpStartTime += fDelay;
	}

	public void SetDeltaSpeedX(float fDeltaSpeedX)
	{
		if (fDeltaSpeedX != m_fDeltaSpeedX)
		{
			if (m_bHasLanded)
				SetFixPosX(GetX(), fDeltaSpeedX);
			else
				m_fDeltaSpeedX = fDeltaSpeedX;
		}
	}

	/// <summary>
	/// Restarts the scrolling of a landed enemy from where it stands, for a change of speed.
	/// </summary>
	public void FixInitialPosX()
	{
		if (m_bHasLanded)
			SetFixPosX(GetX(), m_fDeltaSpeedX);
	}

	public void SetFixPosX(float fPosX, float fDeltaSpeedX)
	{
		m_fFixPosX = fPosX;
		m_fFixTime = Time.time;
		m_fDeltaSpeedX = fDeltaSpeedX;

		ATT_Engine engine = ATT_Engine.Instance;
		if (engine.m_NetBehavior == NetworkBehavior.Server)
		{
			engine.m_NetInterface.SentFixPosX(m_nId, fPosX, fDeltaSpeedX);
		}
	}

	public void SetTransform(float fPosX, float fPosY, float fScale)
	{
		transform.localPosition = new Vector3(fPosX - Tools.GetSuperCameraScreenWidth() * 0.5f, fPosY - Tools.GetSuperCameraScreenHeight() * 0.5f, m_v3BasePos.z);
		transform.localScale = new Vector3(fScale, fScale, 1.0f);
	}

	public bool Contains(Vector2 v2Pos)
	{
		float fScale = GetScale();
		Rect rect = new Rect(GetX() - HIT_WIDTH * fScale * 0.5f, GetY() - HIT_HEIGHT * fScale * 0.5f, HIT_WIDTH * fScale, HIT_HEIGHT * fScale);

		return IsVisible() && rect.Contains(v2Pos);
	}

	/// <summary>
	/// bDecrement: the enemy leaves the count (it was shot on the train).
	/// </summary>
	public override void Disappear(bool bDecrement)
	{
		base.Disappear(bDecrement);

		ATT_Engine engine = ATT_Engine.Instance;
		if (engine.m_NetBehavior == NetworkBehavior.Server)
		{
			engine.m_NetInterface.EnemyDisappear(m_nId);
		}

		if (m_onDisappearCbk != null)
			m_onDisappearCbk(bDecrement);
	}

	private void PlayAnim(string sAnim)
	{
		if (m_sprites != null)
			m_sprites.PlayAnim(sAnim);
	}
}
