using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of online games to join, opened from the title: while open it looks for games
/// (UDPServer.Join) and shows a line per game found; a line's button joins that game.
/// </summary>
public class OnlineGamesPopup : MonoBehaviour
{
	const float ITEM_SPACING = 60.0f;

	public ServerItemList m_ItemPrefab;
	public UIButton m_CancelBtn;
	private List<ServerItemList> m_ItemList = new List<ServerItemList>();

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
		ClearItems();
		if (bShow)
		{
			Tools.SetBtnDelegate(m_CancelBtn, new EZValueChangedDelegate(OnCancel), null);
			GameSingleton.Instance.m_UDPServer.Join();
		}
	}

	void Update()
	{
		List<UDPServer.GameFound> GameList = GameSingleton.Instance.m_UDPServer.m_GameList;
		if (GameList.Count < m_ItemList.Count)
		{
			ClearItems();
		}
		for (int i = m_ItemList.Count; i < GameList.Count; i++)
		{
			ServerItemList Item = Instantiate(m_ItemPrefab) as ServerItemList;
			Item.transform.parent = transform;
			Item.transform.localPosition = new Vector3(0.0f, -i * ITEM_SPACING, 0.0f);
			Item.SetInfo(GameList[i].m_sInfo);
			Tools.SetBtnDelegate(Item.m_JoinBtn, new EZValueChangedDelegate(OnJoin), i);
			m_ItemList.Add(Item);
		}
	}

	void OnJoin(IUIObject obj)
	{
		GameSingleton.Instance.m_UDPServer.Connect((int)obj.Data);
	}

	void OnCancel(IUIObject obj)
	{
		GameSingleton.Instance.m_UDPServer.Disconnect();
		ShowHide(false);
	}

	void ClearItems()
	{
		foreach (ServerItemList Item in m_ItemList)
		{
			Destroy(Item.gameObject);
		}
		m_ItemList.Clear();
	}
}
