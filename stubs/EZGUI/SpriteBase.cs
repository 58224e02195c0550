// Replacement for the sprite/GUI plugin: a sprite that plays named animations in game time.
using UnityEngine;

public class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);
	public delegate void AnimFrameDelegate(SpriteBase sprite, int frame);

	public UVAnimation[] animations = new UVAnimation[0];
	int m_nCurAnim;
	bool m_bAnimating, m_bPaused, m_bReverse;
	float m_fStart, m_fPausedAt;
	AnimCompleteDelegate m_AnimComplete;
	AnimFrameDelegate m_AnimFrame;

	public int CurAnimIndex { get { return m_nCurAnim; } }
	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { m_AnimComplete = del; }
	public void SetAnimFrameDelegate(AnimFrameDelegate del) { m_AnimFrame = del; }

	// A name or index the sprite does not have is added, so placeholder sprites can play anything.
	public void PlayAnim(string name)
	{
		int i = System.Array.FindIndex(animations, a => a != null && a.name == name);
		Play(i >= 0 ? i : AddAnim(name), false);
	}
	public void PlayAnim(int index) { Play(index, false); }
	public void PlayAnimInReverse(int index) { Play(index, true); }

	int AddAnim(string name)
	{
		System.Array.Resize(ref animations, animations.Length + 1);
		animations[animations.Length - 1] = new UVAnimation { name = name };
		return animations.Length - 1;
	}

	void Play(int index, bool bReverse)
	{
		while (index >= animations.Length)
			AddAnim("Anim" + animations.Length);
		m_nCurAnim = index;
		m_bReverse = bReverse;
		m_bAnimating = true;
		m_bPaused = false;
		m_fStart = Time.time;
	}

	float Elapsed() { return (m_bPaused ? m_fPausedAt : Time.time) - m_fStart; }
	bool Ended() { UVAnimation a = animations[m_nCurAnim]; return a.loopCycles >= 0 && Elapsed() >= a.CycleTime * (a.loopCycles + 1); }

	public bool IsAnimating() { return m_bAnimating && !m_bPaused && !Ended(); }
	public void StopAnim() { m_bAnimating = false; }
	public void PauseAnim() { if (m_bAnimating && !m_bPaused) { m_bPaused = true; m_fPausedAt = Time.time; } }
	public void UnpauseAnim() { if (m_bPaused) { m_bPaused = false; m_fStart += Time.time - m_fPausedAt; } }

	// The current animation, its position set from the time played.
	public UVAnimation GetCurAnim()
	{
		if (m_nCurAnim >= animations.Length)
			return null;
		UVAnimation a = animations[m_nCurAnim];
		int n = a.GetFrameCount();
		int f = Ended() ? n - 1 : (int)(Elapsed() / a.CycleTime * n) % n;
		a.m_nCurFrame = m_bReverse ? n - 1 - f : f;
		return a;
	}

	void Update()
	{
		if (m_bAnimating && !m_bPaused && Ended())
		{
			m_bAnimating = false;
			if (m_AnimFrame != null)
				m_AnimFrame(this, GetCurAnim().GetCurPosition());
			if (m_AnimComplete != null)
				m_AnimComplete(this);
		}
	}
}

[System.Serializable]
public class UVAnimation
{
	public string name = "";
	public int loopCycles;          // -1 loops for ever
	public float framerate = 30f;
	public int frameCount;          // 0: no frames, one cycle lasts 1 s
	internal int m_nCurFrame;

	internal float CycleTime { get { return frameCount > 0 ? frameCount / framerate : 1f; } }
	public int GetCurPosition() { return m_nCurFrame; }
	public int GetFrameCount() { return frameCount > 0 ? frameCount : Mathf.Max(1, Mathf.RoundToInt(framerate)); }
}
