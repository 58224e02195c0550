using UnityEngine;

// map: plays the map's little scenes and their sounds; written with the campaign map.
public class ScenePlayer : MonoBehaviour
{
	public void PlayScene(Sce_Type Sce, ARMY_SIDE As, int nMoney, int nVariante)
	{
		// map:
	}

	public void AddMoney(int nId)
	{
		// map:
	}

	public void PlaySound(int nSndId, bool bLoop, int nChannel)
	{
		// map:
	}

	public void StopSound(int nSndId)
	{
		// map:
	}
}
