// Replacement for the sprite/GUI plugin: a sprite whose animations chain animations of other sprites.
using UnityEngine;

public class SuperSprite : MonoBehaviour
{
	public SuperSpriteAnim[] animations = new SuperSpriteAnim[0];
	int m_nAnim = -1, m_nElem, m_nLoop;
	bool m_bPlaying, m_bPaused;
	PackedSprite m_Own;

	public SuperSpriteAnim GetCurAnim()
	{
		if (m_nAnim < 0)
			return null;
		animations[m_nAnim].m_nCurElem = m_nElem;
		return animations[m_nAnim];
	}
	public SpriteBase CurrentSprite { get { return m_nAnim < 0 ? null : SpriteOf(animations[m_nAnim].spriteAnims[m_nElem]); } }

	// An element without a sprite (as in an animation added for a name the sprite lacks) plays on a
	// packed sprite of a child object of its own.
	SpriteBase SpriteOf(SuperSpriteAnimElement e)
	{
		if (e.sprite != null)
			return e.sprite;
		if (m_Own == null)
		{
			GameObject go = new GameObject(name + "_sprite");
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			m_Own = go.AddComponent<PackedSprite>();
		}
		return m_Own;
	}

	public void PlayAnim(string animName)
	{
		int i = System.Array.FindIndex(animations, a => a != null && a.name == animName);
		if (i < 0)
		{
			i = animations.Length;
			System.Array.Resize(ref animations, i + 1);
			animations[i] = new SuperSpriteAnim { name = animName, spriteAnims = new[] { new SuperSpriteAnimElement { animName = animName } } };
		}
		PlayAnim(i);
	}

	public void PlayAnim(int index)
	{
		if (m_bPlaying)
			CurrentSprite.StopAnim();
		m_nAnim = index;
		m_nElem = m_nLoop = 0;
		m_bPlaying = true;
		m_bPaused = false;
		StartElement();
	}

	void StartElement()
	{
		SuperSpriteAnimElement e = animations[m_nAnim].spriteAnims[m_nElem];
		SpriteOf(e).PlayAnim(e.animName);
	}

	bool IsLastElement() { SuperSpriteAnim a = animations[m_nAnim]; return m_nElem == a.spriteAnims.Length - 1 && a.loopCycles >= 0 && m_nLoop >= a.loopCycles; }
	public bool IsAnimating() { return m_bPlaying && !m_bPaused && (!IsLastElement() || CurrentSprite.IsAnimating()); }
	public void StopAnim() { if (m_bPlaying) { m_bPlaying = false; CurrentSprite.StopAnim(); } }
	public void PauseAnim() { if (m_bPlaying && !m_bPaused) { m_bPaused = true; CurrentSprite.PauseAnim(); } }
	public void UnpauseAnim() { if (m_bPaused) { m_bPaused = false; CurrentSprite.UnpauseAnim(); } }

	void Update()
	{
		if (!m_bPlaying || m_bPaused || CurrentSprite.IsAnimating())
			return;
		if (IsLastElement())
		{
			m_bPlaying = false;
			return;
		}
		if (++m_nElem == animations[m_nAnim].spriteAnims.Length)
		{
			m_nElem = 0;
			m_nLoop++;
		}
		StartElement();
	}
}

[System.Serializable]
public class SuperSpriteAnim
{
	public string name = "";
	public int loopCycles;          // -1 loops for ever
	public SuperSpriteAnimElement[] spriteAnims = new SuperSpriteAnimElement[0];
	internal int m_nCurElem;

	// Index of the element now playing.
	public int GetCurAnim() { return m_nCurElem; }
}

[System.Serializable]
public class SuperSpriteAnimElement
{
	public SpriteBase sprite;
	public string animName = "";
}
