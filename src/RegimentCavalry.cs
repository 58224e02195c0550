using UnityEngine;

// The cavalry: it charges through the enemy, sabres out; off the charge it rides at 70% speed.
public class RegimentCavalry : Regiment
{
	public const int FIRE_SOUND = 3;

	// 0: battle order, 1: a file to cross a bridge.
	private static readonly RegFormation[] FORMATION_ARRAY = { new RegFormation(3, 3, 40, 40), new RegFormation(9, 1, 36, 0) };

	public RegimentCavalry()
	{
		m_UType = UNIT_TYPE.UType_Cavalry;
		m_UnitInfo = GameSingleton.Instance.gameConfig.UnitInfoArray[(int)m_UType].Clone();
		m_RegFormation = FORMATION_ARRAY[0];
	}

	public override void Initialize(int nUnitCount, int nYPos, Battle battle)
	{
		base.Initialize(nUnitCount, nYPos, battle);
		BattleAssetHolder Holder = BattleSingleton.Instance.AssetHolder;
		PackedSprite Prefab = m_Army.GetArmySide() == ARMY_SIDE.AS_North ? Holder.NorthCavPrefab : Holder.SouthCavPrefab;
		m_UnitArray = new Units[nUnitCount];
		for (int i = 0; i < nUnitCount; i++)
			m_UnitArray[i] = new Units(Prefab, m_Root, m_Army.GetBattleSide(), battle, m_UType);
		m_vPosition = new Vector3(m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left ? GetUnitXLeft() : GetUnitXRight(), GetYPos(nYPos), 0);
		Reorganize(true);
	}

	public override void Fire()
	{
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
				Infos.fDuration = m_UnitInfo.fFireRange / m_UnitInfo.fFireSpeed;
				ShotContainer.Instance.AddShot(BattleSingleton.Instance.CreateShot(Infos));
			}
		}
		PlaySound(FIRE_SOUND);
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
		if (nFormationId != m_nFormationId)
		{
			m_nFormationId = nFormationId;
			ReorganizeByFormation(FORMATION_ARRAY[nFormationId], false);
		}
	}

	public override float GetUnitSpeed()
	{
		return m_MoveMode == RegMoveMode.Move_Charge ? m_UnitInfo.fUnitSpeed : m_UnitInfo.fUnitSpeed * 0.7f;
	}
}
