using UnityEngine;

public class BattleAssetHolder : MonoBehaviour 
{
	//! Unity Inspector Members
	
	//! Unit Prefab
	public PackedSprite NorthInfPrefab = null;
	public PackedSprite SouthInfPrefab = null;
	public PackedSprite NorthArtPrefab = null;
	public PackedSprite SouthArtPrefab = null;
	public PackedSprite NorthCavPrefab = null;
	public PackedSprite SouthCavPrefab = null;
	public PackedSprite NorthHorsePrefab = null;
	public PackedSprite SouthHorsePrefab = null;

	//! Shot prefab
	public PackedSprite BattleBullet = null;
	public PackedSprite BattleCannonBall = null;
	public PackedSprite BattleCannonBallImpact = null;
	public PackedSprite BattleCrater = null;
	
	//! Explosion prefab
	public int nExplosionAnim = 0;
	public int nMissExplosionAnim = 1;
	public PackedSprite BattlePosition = null;
	public PackedSprite BattleExplosion = null;
	
	//! River and Bridge prefab
	public PackedSprite[] RiverPrefabArray = new PackedSprite[0];
	public Bridge[] BridgePrefabArray = new Bridge[0];
	
	//! Misc Props
	public PackedSprite[] BattlePropsArray = new PackedSprite[0];
	
	//! Battle Floor Graphics Arrays
	public int[] nBattleFieldById = new int[6] { 1, 1, 1, 1, 1, 1 };
	
	//! SFX Arrays
	public AudioClip[] BattleSfxArray = new AudioClip[0];
	public AudioClip[] BattleAmbArray = new AudioClip[0];
	
	//! Unit side physik
	public float fArtilleryForceLeg = 0;
	public float fArtilleryAntiRebond = 0;
	
	//! Networking elements
	public GameObject NetworkRootReg = null;
	
	//! Hud Elements
	public PackedSprite LifeSquare = null;
	
	//! Truly garbage element
	public TransitionPopup TransitionPopupPrefab = null;
	
	/// <summary>
	/// Only the arrays are cleared on destroy; the single prefab fields keep their references.
	/// </summary>
	void OnDestroy()
	{
		//! Because all is prefab here, we reset arrays to null
		RiverPrefabArray = null;
		BridgePrefabArray = null;
		BattlePropsArray = null;
		BattleSfxArray = null;
		BattleAmbArray = null;
	}
}
