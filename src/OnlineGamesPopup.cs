using UnityEngine;

// The list of online games to join, opened from the title.
public class OnlineGamesPopup : MonoBehaviour
{
	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}
}
