using UnityEngine;

/// <summary>
/// The web version's buy popup, which FacebookScreen names; the web version has none.
/// </summary>
public class FacebookBuyPopup : MonoBehaviour
{
}
