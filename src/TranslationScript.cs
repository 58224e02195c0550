using UnityEngine;

// Puts the text of its id on the SpriteText of its object, at start and whenever the id changes.
public class TranslationScript : MonoBehaviour
{
	public string m_sTextID = string.Empty;

	public string TextID
	{
		get { return m_sTextID; }
		set
		{
			m_sTextID = value;
			Translate();
		}
	}

	void Start()
	{
		Translate();
	}

	void Translate()
	{
		SpriteText Txt = GetComponent<SpriteText>();
		if (Txt != null && m_sTextID != string.Empty)
		{
			LangManager Lg = LangManager.GetInstance();
			Lg.SetText(Txt, Lg.GetString(m_sTextID));
		}
	}
}
