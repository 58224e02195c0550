using UnityEngine;

// map: the shop of bonus items on the campaign map; written with the campaign map.
public class ShopPopup : MonoBehaviour
{
	public void ShowHide(bool bShow, bool bSend, bool bAnim, int nMoney, ARMY_SIDE As)
	{
		// map:
	}

	public void BuyItem(ShopItemList Item)
	{
		// map:
	}

	public void SetItemBlinking(ShopItemList Item)
	{
		// map:
	}

	public void SetScrollPosition(float fScrollValue)
	{
		// map:
	}
}
