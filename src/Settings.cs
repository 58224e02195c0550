/*
 * Holds a mini-game's parameter sets as shipped originals and custom copies, with min and max
 * bounds. The two getters turn a difficulty pair and the attacker kind into one slot through
 * GetIndex. The custom sets are read and written only through each entry's Load and Save.
 */
using UnityEngine;

/// <summary>
/// Parameter sets of a mini-game: m_nDifficultyCount slots for a human attacker, then as many for
/// a computer attacker. Slot = player difficulty * 3 + enemy difficulty.
/// </summary>
public class Settings : MonoBehaviour
{
	public int m_nDifficultyCount = 0;

	public Params[] m_originParams = null;
	public Params[] m_customParams = null;

	public Params m_minParams = null;
	public Params m_maxParams = null;

	public virtual void Init()
	{
	}

	public void LoadCustomParams()
	{
		if (m_customParams != null)
		{
			for (int i = 0; i < m_customParams.Length; ++i)
			{
				m_customParams[i].Load();
			}
		}
	}

	public void SaveCustomParams()
	{
		if (m_customParams != null)
		{
			for (int i = 0; i < m_customParams.Length; ++i)
			{
				m_customParams[i].Save();
			}
		}
	}

	public Params GetOriginalParams(Engine.GAME_DIFFICULTY nPlayer, Engine.GAME_DIFFICULTY nEnemy, bool bAttackerIsHuman)
	{
		return m_originParams[GetIndex(nPlayer, nEnemy, bAttackerIsHuman)];
	}

	public Params GetCustomParams(Engine.GAME_DIFFICULTY nPlayer, Engine.GAME_DIFFICULTY nEnemy, bool bAttackerIsHuman)
	{
		return m_customParams[GetIndex(nPlayer, nEnemy, bAttackerIsHuman)];
	}

	private int GetIndex(Engine.GAME_DIFFICULTY nPlayer, Engine.GAME_DIFFICULTY nEnemy, bool bAttackerIsHuman)
	{
		// With m_nDifficultyCount 9, player 1 and enemy 2 against a computer attacker give 1*3+2+9
		// = 14.
		return (int)nPlayer * 3 + (int)nEnemy + (bAttackerIsHuman ? 0 : m_nDifficultyCount);
	}

	/// <summary>
	/// Only clears the four references; the component and its GameObject stay.
	/// </summary>
	public void Destroy()
	{
		m_originParams = null;
		m_customParams = null;
		m_minParams = null;
		m_maxParams = null;
	}
}
