/*
 * Builds and drives a regiment that fires straight ahead. The constructor picks its kind's unit
 * stats, formations and volley sound. Initialize creates its units from the side's prefab, places
 * the regiment at its side's edge and lines them up. Fire sends one shot per non-null unit slot.
 * Derived regiments reuse this through the protected constructor and GetUnitPrefab.
 */
using UnityEngine;

// The infantry: riflemen who halt to fire volleys straight ahead.
public class RegimentInfantry : Regiment
{
	// 0: battle order, 1: a file to cross a bridge.
	private static readonly RegFormation[] FORMATION_ARRAY = { new RegFormation(3, 4, 30, 36), new RegFormation(12, 1, 24, 0) };

	private readonly RegFormation[] m_FormationArray;
	protected readonly int m_nFireSound;

	public RegimentInfantry() : this(UNIT_TYPE.UType_Infantry, FORMATION_ARRAY, 5)
	{
	}

	// The regiments that fire straight ahead: their kind, formations and volley sound.
	protected RegimentInfantry(UNIT_TYPE Type, RegFormation[] FormationArray, int nFireSound)
	{
		m_UType = Type;
		// Indexed by the kind's enum value, so UnitInfoArray needs an entry for every UNIT_TYPE
		// built here.
		m_UnitInfo = GameSingleton.Instance.gameConfig.UnitInfoArray[(int)m_UType].Clone();
		m_FormationArray = FormationArray;
		m_nFireSound = nFireSound;
		m_RegFormation = FormationArray[0];
	}

	protected virtual PackedSprite GetUnitPrefab(BattleAssetHolder Holder)
	{
		return m_Army.GetArmySide() == ARMY_SIDE.AS_North ? Holder.NorthInfPrefab : Holder.SouthInfPrefab;
	}

	public override void Initialize(int nUnitCount, int nYPos, Battle battle)
	{
		base.Initialize(nUnitCount, nYPos, battle);
		// A derived class's override picks its own sprite here, and the call comes after
		// base.Initialize.
		PackedSprite Prefab = GetUnitPrefab(BattleSingleton.Instance.AssetHolder);
		m_UnitArray = new Units[nUnitCount];
		for (int i = 0; i < nUnitCount; i++)
		{
			m_UnitArray[i] = new Units(Prefab, m_Root, m_Army.GetBattleSide(), battle, m_UType);
			// Riflemen and cannons halt to fire; riders fire on the move.
			m_UnitArray[i].m_bCanMoveWhenFire = m_UType == UNIT_TYPE.UType_Cavalry;
		}
		m_vPosition = new Vector3(m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left ? GetUnitXLeft() : GetUnitXRight(), GetYPos(nYPos), 0);
		Reorganize(true);
	}

	public override void Fire()
	{
		// -1 marks a regiment that has never fired, so its first volley always goes; later, a
		// volley 1.5 s after the last one with a fire rate of 2 s is dropped.
		if (m_fLastFireTime != -1.0f && Time.time - m_fLastFireTime < m_UnitInfo.fFireRate)
			return;
		m_fLastFireTime = Time.time;

		float fDir = m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left ? 1.0f : -1.0f;
		for (int i = 0; i < m_UnitArray.Length; i++)
		{
			if (m_UnitArray[i] != null)
			{
				m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_Fire);
				ShotInfo Infos = new ShotInfo();
				Infos.armySide = m_Army.GetArmySide();
				Infos.vStart = new Vector2(m_UnitArray[i].GetPosX() + fDir * GetfireOffsetX(i), m_UnitArray[i].GetPosY() + GetfireOffsetY(i));
				Infos.vEnd = Infos.vStart + new Vector2(fDir * m_UnitInfo.fFireRange, 0);
				// Flight time is range over speed: a range of 300 at speed 600 gives 0.5 s.
				Infos.fDuration = m_UnitInfo.fFireRange / m_UnitInfo.fFireSpeed;
				ShotContainer.Instance.AddShot(BattleSingleton.Instance.CreateShot(Infos));
			}
		}
		PlaySound(m_nFireSound);
	}

	public override RegFormation GetFormation()
	{
		return m_RegFormation;
	}

	public override void Reorganize(bool bInit)
	{
		ReorganizeByFormation(GetFormation(), bInit);
	}

	public override void Reorganize(int nFormationId)
	{
		// Only a different id reorganizes; passing the current id does nothing.
		if (nFormationId != m_nFormationId)
		{
			m_nFormationId = nFormationId;
			ReorganizeByFormation(m_FormationArray[nFormationId], false);
		}
	}

	public override float GetUnitSpeed()
	{
		return m_UnitInfo.fUnitSpeed;
	}
}
