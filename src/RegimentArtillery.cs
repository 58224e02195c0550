using UnityEngine;

// The artillery: cannons that halt to fire volleys of cannon balls (they hit every army where they
// land), reload in fFireRate seconds and have a stock of volleys shown on the HUD of a player's side.
public class RegimentArtillery : RegimentInfantry
{
	public const int AMMUNITION = 12;
	public const float CANNONBALL_DAMAGE = 2.0f;
	// The aim misses by up to this much more per unit of the target's speed.
	public const float AIM_SPEED_ERROR = 0.25f;

	private static readonly RegFormation[] FORMATION_ARRAY = { new RegFormation(1, 3, 0, 60), new RegFormation(3, 1, 50, 0) };

	private Vector2 m_vTarget;
	private bool m_bIsFiring = false;

	public RegimentArtillery() : base(UNIT_TYPE.UType_Artillry, FORMATION_ARRAY, 0)
	{
		m_nAmmunition = AMMUNITION;
	}

	protected override PackedSprite GetUnitPrefab(BattleAssetHolder Holder)
	{
		return m_Army.GetArmySide() == ARMY_SIDE.AS_North ? Holder.NorthArtPrefab : Holder.SouthArtPrefab;
	}

	public override void Initialize(int nUnitCount, int nYPos, Battle battle)
	{
		base.Initialize(nUnitCount, nYPos, battle);
		BattleAssetHolder Holder = BattleSingleton.Instance.AssetHolder;
		for (int i = 0; i < nUnitCount; i++)
		{
			m_UnitArray[i].m_fForceUnitLegBottom = Holder.fArtilleryForceLeg;
			m_UnitArray[i].m_fTestAntiRebond = Holder.fArtilleryAntiRebond;
		}
	}

	public override bool Update(BattleField map)
	{
		if (!m_Army.m_bIsIA)
		{
			float fLoad = m_fLastFireTime == -1.0f ? 1.0f : Mathf.Min(1.0f, (Time.time - m_fLastFireTime) / m_UnitInfo.fFireRate);
			m_Army.SetHudCannon(fLoad, m_nAmmunition);
		}
		return base.Update(map);
	}

	// Aims at vTgt.x, missing by up to fHitPrecision (more on a moving target): Fire when loaded,
	// Endfire once the volley is away, Count while reloading or out of cannon balls.
	public override RegimentAction ComputeFire(Vector2 vTgt, float fHitPrecision, float fSpeed)
	{
		if (m_bIsFiring)
			return RegimentAction.ActR_Endfire;
		if (m_nAmmunition == 0 || (m_fLastFireTime != -1.0f && Time.time - m_fLastFireTime < m_UnitInfo.fFireRate))
			return RegimentAction.ActR_Count;

		float fError = fHitPrecision + fSpeed * AIM_SPEED_ERROR;
		m_vTarget = new Vector2(vTgt.x + Random.Range(-fError, fError), 0);
		return RegimentAction.ActR_Fire;
	}

	public override void Fire()
	{
		if (m_bIsFiring || m_nAmmunition == 0)
			return;
		m_bIsFiring = true;
		m_fLastFireTime = Time.time;
		m_nAmmunition--;

		float fDir = m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left ? 1.0f : -1.0f;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_Fire);
				ShotInfo Infos = new ShotInfo();
				Infos.armySide = ARMY_SIDE.AS_Neutral;
				Infos.bIsCannonBall = true;
				Infos.fDamage = CANNONBALL_DAMAGE;
				Infos.vStart = new Vector2(m_UnitArray[i].GetPosX() + fDir * GetfireOffsetX(i), m_UnitArray[i].GetPosY() + GetfireOffsetY(i));
				Infos.vEnd = new Vector2(m_vTarget.x, Infos.vStart.y);
				Infos.fDuration = Mathf.Max(0.1f, Mathf.Abs(Infos.vEnd.x - Infos.vStart.x) / m_UnitInfo.fFireSpeed);
				ShotContainer.Instance.AddShot(BattleSingleton.Instance.CreateShot(Infos));
			}
		}
		PlaySound(m_nFireSound);
	}

	public override void EndFire()
	{
		m_bIsFiring = false;
	}
}
