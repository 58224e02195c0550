using UnityEngine;

/// <summary>
/// The rider beside the train. Positions are in screen units (origin at the bottom left); the
/// offsets move it from the place it was created at.
/// </summary>
public class ATT_Player : Player
{
	// The front of the horse, where obstacles and jumping enemies meet the rider.
	private const float COLLISION_OFFSET_X = 60.0f;

	private Vector3 m_v3DefaultPos = Vector3.zero;
	private bool m_bHasLost = false;

	private ATT_Engine.StumbleDelegate m_onStumbleCbk = null;
	private ATT_Engine.TreeDelegate m_onTreeCbk = null;
	private ATT_Engine.FallDelegate m_onFallCbk = null;
	private ATT_Engine.RunDelegate m_onRunCbk = null;

	public void Init(int nHeartLifeCount)
	{
		m_sprites = GetComponent<SuperSprite>();
		m_nHeartLifeCount = nHeartLifeCount;
		m_v3DefaultPos = transform.localPosition;

		UpdateShootDelayWithBonus(ATT_Engine.Instance.Params.m_fPlayerShootDelay);
		m_fLastShootTime = Time.time - m_fShootDelay;

		PlayAnim("Run");
	}

	public void Destroy()
	{
		m_sprites = null;

		m_onStumbleCbk = null;
		m_onTreeCbk = null;
		m_onFallCbk = null;
		m_onRunCbk = null;
	}

	public void SetOnStumbleDelegate(ATT_Engine.StumbleDelegate cbk)
	{
		m_onStumbleCbk = cbk;
	}

	public void SetOnTreeDelegate(ATT_Engine.TreeDelegate cbk)
	{
		m_onTreeCbk = cbk;
	}

	public void SetOnFallDelegate(ATT_Engine.FallDelegate cbk)
	{
		m_onFallCbk = cbk;
	}

	public void SetOnRunDelegate(ATT_Engine.RunDelegate cbk)
	{
		m_onRunCbk = cbk;
	}

	/// <summary>
	/// Running again gives back the full speed that a hit took, on the rider's path (a shot in a
	/// jump ends the jump's arc where it was).
	/// </summary>
	public bool Run(bool bFromReload)
	{
		AddOffsetY(0);
		PlayAnim("Run");

		if (m_onRunCbk != null)
			m_onRunCbk();

		return true;
	}

	/// <summary>
	/// Refused until the shoot delay has passed since the last shot.
	/// </summary>
	public bool Shoot(bool bPlayAnim)
	{
		if (Time.time < m_fLastShootTime + m_fShootDelay)
			return false;

		m_fLastShootTime = Time.time;

		if (bPlayAnim)
			PlayAnim("Shoot");

		return true;
	}

	public bool BendDown(bool bPlayAnim)
	{
		if (bPlayAnim)
			PlayAnim("BendDown");

		ATT_Engine.Instance.PlaySfx((int)ATT_Engine.GAME_SOUNDS.GS_P_CROUCH);
		return true;
	}

	/// <summary>
	/// Only a bent rider can get up.
	/// </summary>
	public bool GetUp(bool bWasBent)
	{
		if (!bWasBent)
			return false;

		PlayAnim("GetUp");
		return true;
	}

	/// <summary>
	/// The jump animation is made of two clips.
	/// </summary>
	public bool Jump(bool bPlayAnim)
	{
		if (bPlayAnim)
			PlayAnim("Jump");

		ATT_Engine.Instance.PlaySfx((int)ATT_Engine.GAME_SOUNDS.GS_P_JUMP);
		return true;
	}

	public void HitRock()
	{
		LoseHeartLife();
		PlayAnim("HitRock");

		if (m_onStumbleCbk != null)
			m_onStumbleCbk(m_nHeartLifeCount);
	}

	public void HitTree()
	{
		LoseHeartLife();
		PlayAnim("HitTree");

		if (m_onTreeCbk != null)
			m_onTreeCbk(m_nHeartLifeCount);
	}

	/// <summary>
	/// Falling in a crack ends the chase whatever the hearts left.
	/// </summary>
	public void HitFall()
	{
		m_nHeartLifeCount = 0;
		PlayAnim("HitFall");
		OnLost();

		if (m_onFallCbk != null)
			m_onFallCbk(m_nHeartLifeCount);
	}

	public void Win()
	{
		PlayAnim("Win");
	}

	public void Lose()
	{
		PlayAnim("Lose");
		OnLost();
	}

	public void Reload()
	{
		AddOffsetY(0);
		PlayAnim("Reload");
	}

	public void AddOffsetX(float fOffsetX)
	{
		Vector3 pos = transform.localPosition;
		pos.x = m_v3DefaultPos.x + fOffsetX;
		transform.localPosition = pos;
	}

	public void AddOffsetY(float fOffsetY)
	{
		Vector3 pos = transform.localPosition;
		pos.y = m_v3DefaultPos.y + fOffsetY;
		transform.localPosition = pos;
	}

	public float GetX()
	{
		return transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f;
	}

	public float GetY()
	{
		return transform.localPosition.y + Tools.GetSuperCameraScreenHeight() * 0.5f;
	}

	public float GetCollisionX()
	{
		return GetX() + COLLISION_OFFSET_X;
	}

	private void LoseHeartLife()
	{
		if (m_nHeartLifeCount > 0)
			--m_nHeartLifeCount;
	}

	// The lose sound plays and the machinist laughs once, on the first fall or final pose.
	private void OnLost()
	{
		if (m_bHasLost)
			return;

		m_bHasLost = true;

		ATT_Engine engine = ATT_Engine.Instance;
		engine.PlaySfx((int)ATT_Engine.GAME_SOUNDS.GS_LOSE);
		engine.PlayMachinistAnim("Laugh");
	}

	private void PlayAnim(string sAnim)
	{
		if (m_sprites != null)
			m_sprites.PlayAnim(sAnim);
	}
}
