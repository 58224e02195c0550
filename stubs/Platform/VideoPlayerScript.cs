// Stand-in for the platform video player: no video can be played, so nothing is shown.
using UnityEngine;

public class VideoPlayerScript : MonoBehaviour
{
	public void SetWait() { Debug.Log("[Video] wait"); }
	public void PlayVideo() { Debug.Log("[Video] no video available"); }
}
