using UnityEngine;

// One game's line in the game lists: its date and the side to play, from MapInfo.GetEncodedString.
public class ServerItemList : MonoBehaviour
{
	public SpriteText m_DateLabel;
	public SpriteText m_SideLabel;

	public void Show(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}

	public void SetInfo(string sInfo)
	{
		string[] sInfoArray = sInfo.Split(';');
		string[] sDateArray = Tools.GetMonthYearTextOfDate(int.Parse(sInfoArray[0]));
		LangManager Lg = LangManager.GetInstance();
		Lg.SetText(m_DateLabel, sDateArray[0] + " " + sDateArray[1]);
		Lg.SetText(m_SideLabel, Lg.GetString((int.Parse(sInfoArray[1]) == (int)ARMY_SIDE.AS_North) ? "str_nordistes" : "str_sudistes"));
	}
}
