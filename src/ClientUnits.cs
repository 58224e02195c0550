using UnityEngine;

// A unit as the online client sees it: the server plays it, the client only shows its life squares,
// its selection and its being targeted.
public class ClientUnits : MonoBehaviour
{
	public const int LIFE_MAX = 4;

	private PackedSprite m_PsSelection;
	private PackedSprite[] m_LifeArray;

	public void Init()
	{
		foreach (PackedSprite Ps in GetComponentsInChildren<PackedSprite>())
		{
			if (Ps.name == "Selection")
			{
				m_PsSelection = Ps;
				break;
			}
		}
		SetSelected(false);

		// The same life squares as Units.InitLifeInfo.
		BattleAssetHolder Holder = BattleSingleton.Instance.AssetHolder;
		PackedSprite Unit = GetComponent<PackedSprite>();
		m_LifeArray = new PackedSprite[LIFE_MAX];
		for (int i = 0; i < LIFE_MAX; i++)
		{
			m_LifeArray[i] = Object.Instantiate(Holder.LifeSquare) as PackedSprite;
			Vector3 vScale = m_LifeArray[i].transform.localScale;
			m_LifeArray[i].transform.parent = transform;
			m_LifeArray[i].transform.localScale = vScale;
			m_LifeArray[i].transform.localPosition = new Vector3((i - (LIFE_MAX - 1) / 2.0f) * 8.0f, 24.0f, Unit != null ? -Unit.height : 0);
		}
	}

	public void Hit(int nLife)
	{
		for (int i = 0; i < m_LifeArray.Length; i++)
		{
			if (nLife <= 0)
				m_LifeArray[i].gameObject.SetActiveRecursively(false);
			else
				m_LifeArray[i].PlayAnim(i < nLife ? 0 : 1);
		}
	}

	public void SetSelected(bool bIsSelect)
	{
		if (m_PsSelection != null)
		{
			m_PsSelection.gameObject.SetActiveRecursively(bIsSelect);
		}
	}

	public void SetTargetted(bool bIsTarget)
	{
		if (m_PsSelection != null)
		{
			m_PsSelection.SetColor(Color.red);
			m_PsSelection.gameObject.SetActiveRecursively(bIsTarget);
		}
	}
}
