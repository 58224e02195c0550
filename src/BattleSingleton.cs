using UnityEngine;

// The battle's shared state: the scene's asset holder, the pause of the shots, the retreat notice,
// and the shot factory. Made on first use, it goes with the battle scene.
public class BattleSingleton : MonoBehaviour
{
	public BattleAssetHolder AssetHolder = null;
	public bool m_bPause = false;
	// When the pause began: shots move their start time past it on resume.
	public float m_fTimer = 0.0f;

	private TransitionPopup m_TransitionPopup = null;

	private static BattleSingleton _instance = null;

	public static BattleSingleton Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("BattleSingleton").AddComponent<BattleSingleton>();
				Object[] HolderArray = Object.FindObjectsOfType(typeof(BattleAssetHolder));
				if (HolderArray.Length > 0)
				{
					_instance.AssetHolder = HolderArray[0] as BattleAssetHolder;
				}
			}
			return _instance;
		}
	}

	// Units move to targets of their own; their regiment root stays where it was made.
	public bool IsMoveWithoutRoot()
	{
		return true;
	}

	public void SetPause(bool bPause)
	{
		if (bPause && !m_bPause)
		{
			m_fTimer = Time.time;
		}
		m_bPause = bPause;
	}

	public bool IsTransitionVisible()
	{
		return m_TransitionPopup != null && m_TransitionPopup.IsEnable();
	}

	// The notice that an army retreats slides over the field.
	public void SetRetreatTransition(ARMY_SIDE As)
	{
		if (m_TransitionPopup == null)
		{
			if (AssetHolder == null || AssetHolder.TransitionPopupPrefab == null)
				return;
			m_TransitionPopup = Object.Instantiate(AssetHolder.TransitionPopupPrefab) as TransitionPopup;
			Tools.SetParentCamera(m_TransitionPopup.gameObject, Camera.mainCamera.gameObject);
		}
		m_TransitionPopup.SetText(LangManager.GetInstance().GetString(As == ARMY_SIDE.AS_North ? "str_battle_retreat_north" : "str_battle_retreat_south"));
		m_TransitionPopup.StartAnim();
	}

	void Update()
	{
		if (IsTransitionVisible())
		{
			m_TransitionPopup.UpdateInTime();
		}
	}

	public BattleShot CreateShot(ShotInfo Infos)
	{
		PackedSprite Prefab = Infos.bIsCannonBall ? AssetHolder.BattleCannonBall : AssetHolder.BattleBullet;
		PackedSprite Ps = Prefab != null ? Object.Instantiate(Prefab) as PackedSprite : null;
		return new BattleShot(Infos, Ps);
	}
}
