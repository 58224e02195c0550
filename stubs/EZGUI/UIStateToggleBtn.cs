// Replacement for the sprite/GUI plugin: a button that steps through its states on each tap.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	const int STATE_COUNT = 2;      // the game's toggles are on/off
	public int defaultState;
	int m_nState;

	public int StateNum { get { return m_nState; } }
	public void SetToggleState(int s) { m_nState = s; }

	void Start() { SetToggleState(defaultState); }

	protected override void Tap()
	{
		m_nState = (m_nState + 1) % STATE_COUNT;
		base.Tap();
	}
}
