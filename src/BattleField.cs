/*
 * Builds one battle map and answers the battle's questions about it. The constructor picks a
 * layout file from the context's map id plus a random variant. It then loads textures and audio,
 * instantiates props, river and bridges under the parent transform, and keeps them in arrays that
 * the query methods share. Movement queries test a unit against props (blocking), the river
 * (death) and bridges (safe crossing or gates). Shot resolution marks hits on props and bridges
 * and spawns craters and explosions. When the battle runs as server, these events go through
 * m_NetInterface, and HitBridge, HitProps and SetExplosion take the same arguments so the visuals
 * can be replayed.
 */
using UnityEngine;
using BattlefieldEnums;
using System.Collections.Generic;


public class BattleField
{
#region CONSTANTS
	/// <summary>
	/// Edge selectors passed to IsAvailableWay; ComputeBlockMask passes the prop edge that the
	/// moving rect is pressed against.
	/// </summary>
	const int EDGE_LEFT = 0;
	const int EDGE_RIGHT = 1;
	const int EDGE_UP = 2;
	const int EDGE_DOWN = 3;
	/// <summary>
	/// EDGE_VERT and EDGE_HOR serve as shared goto targets inside IsAvailableWay's loop, after the
	/// four edge cases have tested their own span.
	/// </summary>
	const int EDGE_VERT = 4;
	const int EDGE_HOR = 5;
	
	/// <summary>
	/// Depth given to craters; explosions are drawn 700 units nearer in z than this.
	/// </summary>
	const int CRATER_Z = 1400;
#endregion

	private BattlefieldInfo m_BFInfo;
	private MeshRenderer	m_BackgroundMesh;
	private MeshRenderer	m_CausticMesh;
	/// <summary>
	/// Holds only props whose prefab id was in range, so an index here can differ from the index in
	/// m_BFInfo.PropsArray. These indices are what RectMoveTo reports, what ComputeBlockMask takes
	/// and what goes over the network in HitProps.
	/// </summary>
	private Props[]			m_PropsArray;
	private PackedSprite	m_RiverPS;
	private River			m_River;
	/// <summary>
	/// Null when the map file lists no bridges. An entry stays null when its prefab id was out of
	/// range.
	/// </summary>
	private Bridge[]		m_BridgeArray;

	/// <summary>
	/// Craters are never removed during the battle; they are only destroyed in Destroy.
	/// </summary>
	private List<PackedSprite> m_CraterList = new List<PackedSprite>(); 
	/// <summary>
	/// Falling units created by SetFall, advanced and removed by Update.
	/// </summary>
	private AnimatedSprite[] m_ASpriteArray = new AnimatedSprite[]{};
	/// <summary>
	/// Both sources sit on the background object: the first plays one-shot effects, the second
	/// loops the map ambiance.
	/// </summary>
	private AudioSource		m_MapAudioSrc;
	private AudioSource		m_MapAmbAudioSrc;
	
	private Transform		m_ParentTransform;
	private Battle			m_Battle;

	public BattleField(MeshRenderer bkg, Transform PT, Battle battle, MeshRenderer Caustic)
	{
		m_Battle = battle;
		m_ParentTransform = PT;
		
		GameContext curContext = GameSingleton.Instance.gameContext;
		GameSingleton.Instance.gameContext.PlayAmbiance(AmbScene.Battle);
		
		BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;
		int nMapId = curContext.BattleMapId;
		// Each map id owns ten file slots. For example, map 3 with two variants gives 30 or 31,
		// because Random.Range with ints excludes the upper bound, and the "00" format pads map 0
		// variant 4 to "04".
		nMapId = (nMapId * 10) + Random.Range(0, ah.nBattleFieldById[nMapId]);
		string sId = string.Format("{0:00}", nMapId);
		
		m_BFInfo = new BattlefieldInfo();
		m_BFInfo.loadFromFile("BattleField/Battle_" + sId);
		
		m_BackgroundMesh = bkg;
		m_CausticMesh = Caustic;
		
		// The order matters: LoadTexture needs m_BFInfo and the background mesh, and InitRiver
		// ends by building m_River, which RectMoveTo and ResolveTheRiver read.
		LoadTexture();
		InitProps();
		InitRiver();
		InitBridge();
	}
	
	public void Update()
	{
		// Finished animations are removed by moving the last entry into their slot and shrinking
		// the array by one. The index is not advanced after a removal, so the moved entry is
		// checked in the same pass, and array order is not preserved.
		if(m_ASpriteArray.Length > 0)
		{
			for(int i = 0; i < m_ASpriteArray.Length; )
			{
				if(m_ASpriteArray[i].UpdateAnim() == AnimReturn.Anim_End)
				{
					// destroy and remove the animation doing this
					if(i != m_ASpriteArray.Length-1)
					{
						m_ASpriteArray[i].Destroy();
						m_ASpriteArray[i] = m_ASpriteArray[m_ASpriteArray.Length-1];
						m_ASpriteArray[m_ASpriteArray.Length-1] = null;
					}
					else
					{
						m_ASpriteArray[i].Destroy();
						m_ASpriteArray[i] = null;
					}
					System.Array.Resize(ref m_ASpriteArray, m_ASpriteArray.Length-1);
				}
				else ++i; // continue with the next one
			}
		}
	}
	
	public void Destroy()
	{
		// Teardown releases every Unity object this class instantiated: props, river sprite,
		// bridges (through their own Destroy), craters and falling units. It then drops references
		// to the layout data and meshes.
		if(m_PropsArray!=null)
		{
			for(int i = 0; i < m_PropsArray.Length; ++i)
			{
				if(m_PropsArray[i]!=null)
				{
					if(m_PropsArray[i].m_Ps != null)
					{
						MonoBehaviour.Destroy(m_PropsArray[i].m_Ps.gameObject);
					}
					m_PropsArray[i] = null;
				}
			}
			m_PropsArray = null;
		}
		
		if(m_RiverPS!=null)
		{
			MonoBehaviour.Destroy(m_RiverPS.gameObject);
			m_RiverPS = null;
		}
		
		if(m_BridgeArray!=null)
		{
			for(int i = 0; i < m_BridgeArray.Length; ++i)
			{
				if(m_BridgeArray[i]!=null)
				{
					m_BridgeArray[i].Destroy();
					m_BridgeArray[i] = null;
				}
			}
			m_BridgeArray = null;
		}
		
		foreach(var eachSprite in m_CraterList)
		{
			if(eachSprite!=null)
			{
				MonoBehaviour.Destroy(eachSprite.gameObject);
			}
		}

		for(int i = 0; i < m_ASpriteArray.Length; ++i)
		{
			m_ASpriteArray[i].Destroy();
			m_ASpriteArray[i] = null;
		}
		m_ASpriteArray = null;

		m_CraterList.Clear();
		m_CraterList = null;
		m_BFInfo.Destroy();
		m_BFInfo = null;
		m_BackgroundMesh = null;
		
		if(m_River!=null)
		{
			m_River.Destroy();
		}
		m_River = null;
	}
	
	private void LoadTexture()
	{
		// A missing texture leaves the material's current texture in place.
		Texture tex = Resources.Load("Textures/Battle/Background/" + m_BFInfo.sBkgName) as Texture;
		if(tex != null)
		{
			Material mt = m_BackgroundMesh.material;
			if(mt != null)
			{
				mt.SetTexture("_MainTex", tex);
			}
		}

		// The caustic layer is optional. When it is present, SetCausticValue is applied to the
		// background with 0 and to the caustic mesh with 1.
		if(m_CausticMesh!=null)
		{
			tex = Resources.Load("Textures/Battle/Background/" + m_BFInfo.sCausticName) as Texture;
			if(tex != null)
			{
				Material mt = m_CausticMesh.material;
				if(mt != null)
				{
					mt.SetTexture("_MainTex", tex);
				}				
			}
			m_BFInfo.SetCausticValue(m_BackgroundMesh.gameObject, 0);
			m_BFInfo.SetCausticValue(m_CausticMesh.gameObject, 1);
		}

		m_MapAudioSrc = m_BackgroundMesh.gameObject.AddComponent<AudioSource>();
		m_MapAmbAudioSrc = m_BackgroundMesh.gameObject.AddComponent<AudioSource>();

		if(m_MapAmbAudioSrc!=null)
		{
			BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;
			GameContext curContext = GameSingleton.Instance.gameContext;
			
			// Maps the battle map id to an ambiance slot; for example map 4 uses slot 1. Ids not
			// listed keep -1, so no ambiance plays.
			int iAmb = -1;
			switch(curContext.BattleMapId)
			{
			case 1: case 5: { iAmb = 0; } break;
			case 3: case 4: { iAmb = 1; } break;
			case 0: { iAmb = 2; } break;
			case 2: { iAmb = 3; } break;
			}

			if(iAmb >= 0 && iAmb < ah.BattleAmbArray.Length && ah.BattleAmbArray[iAmb] != null)
			{
				m_MapAmbAudioSrc.clip = ah.BattleAmbArray[iAmb];
				// Ambiance volume follows the saved sound-effect volume setting, read once here.
				m_MapAmbAudioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
				m_MapAmbAudioSrc.loop = true;
				m_MapAmbAudioSrc.Play();
			}
		}
	}
	
	private void PlaySfx(AudioClip clip)
	{
		if(m_MapAudioSrc != null)
		{
			// Volume is re-read from the options on every call, so a changed setting applies to
			// the next one-shot.
			m_MapAudioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
			m_MapAudioSrc.PlayOneShot(clip);
		}
	}

	/// <summary>
	/// nSndId must be a valid index into BattleSfxArray. On a server the id is forwarded even when
	/// no local clip is assigned.
	/// </summary>
	private void PlaySfx(int nSndId)
	{
		BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;

		if(ah.BattleSfxArray[nSndId] != null)
		{
			PlaySfx(ah.BattleSfxArray[nSndId]);
		}

		if(m_Battle != null && m_Battle.m_NetBehavior == NetworkBehavior.Server)
		{
			m_Battle.m_NetInterface.PlayRegimentSound(nSndId);
		}
	}

	private void InitProps()
	{
		BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;
		m_PropsArray = new Props[]{};
		for(int i = 0; i < m_BFInfo.PropsArray.Length; ++i)
		{
			// Props whose id has no prefab are skipped instead of leaving a null slot, so
			// m_PropsArray has no null entries.
			if(m_BFInfo.PropsArray[i].nPropId < ah.BattlePropsArray.Length)
			{
				PackedSprite Ps = Object.Instantiate(ah.BattlePropsArray[m_BFInfo.PropsArray[i].nPropId]) as PackedSprite;

				// The prefab's local scale is captured before reparenting and written back
				// afterwards, keeping its authored size under the parent.
				Vector3 vScale = Ps.transform.localScale;
				Tools.SetParentCamera(Ps.gameObject, m_ParentTransform.gameObject);
				Ps.transform.localScale = vScale;

				Ps.transform.localPosition = m_BFInfo.PropsArray[i].vPos;
				int lgth = m_PropsArray.Length;
				// The array grows by one for each accepted prop.
				System.Array.Resize(ref m_PropsArray, lgth+1);
				m_PropsArray[lgth] = new Props(Ps);
			}
		}
	}
	
	private void InitRiver()
	{
		BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;
		
		// A river id of -1 means the map has no river; an out-of-range id is treated the same way.
		if(m_BFInfo.nRiverId != -1 && m_BFInfo.nRiverId < ah.RiverPrefabArray.Length)
		{
			m_RiverPS = Object.Instantiate(ah.RiverPrefabArray[m_BFInfo.nRiverId]) as PackedSprite;
			
			if(m_ParentTransform != null)
			{
				// Scale and local position are saved and restored around the parent change so the
				// sprite keeps its prefab placement relative to the new parent.
				Vector3 vScale = m_RiverPS.transform.localScale;
				Vector3 vLPos = m_RiverPS.transform.localPosition;
				m_RiverPS.transform.parent = m_ParentTransform;
				m_RiverPS.transform.localScale = vScale;
				m_RiverPS.transform.localPosition = vLPos;
			}
			
			SetRiverInfo();
		}
	}

	private void InitBridge()
	{
		// A null id array means no bridges, and m_BridgeArray then stays null.
		if(m_BFInfo.nBridgeArrayId != null)
		{
			BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;
			m_BridgeArray = new Bridge[m_BFInfo.nBridgeArrayId.Length];
	
			for(int i = 0; i < m_BridgeArray.Length; ++i)
			{
				if(m_BFInfo.nBridgeArrayId[i] < ah.BridgePrefabArray.Length)
				{
					m_BridgeArray[i] = Object.Instantiate(ah.BridgePrefabArray[m_BFInfo.nBridgeArrayId[i]]) as Bridge;
	
					if(m_ParentTransform != null)
					{
						Vector3	vScale = m_BridgeArray[i].transform.localScale;
						Vector3 vLPos = m_BridgeArray[i].transform.localPosition;
						m_BridgeArray[i].transform.parent = m_ParentTransform;
						m_BridgeArray[i].transform.localScale = vScale;
						m_BridgeArray[i].transform.localPosition = vLPos;
					}
				}
			}
		}
	}
	
	private void SetRiverInfo()
	{
		if(m_RiverPS!=null)
		{
			m_River = m_RiverPS.gameObject.GetComponent<River>();
			// The first four assignments are overwritten below. The final rect is the mask's size
			// centred on the river sprite's local position: a sprite at x 0 with a 512-wide mask
			// gets x -256.
			m_River.m_TextureRect.width = 512f;
			m_River.m_TextureRect.height = 768f;
			m_River.m_TextureRect.x = m_RiverPS.transform.localPosition.x - m_RiverPS.width/2f;
			m_River.m_TextureRect.y = m_RiverPS.transform.localPosition.y - m_RiverPS.height/2f;

			m_River.m_TextureRect.width = m_River.m_TextureMask.width;
			m_River.m_TextureRect.height = m_River.m_TextureMask.height;
			m_River.m_TextureRect.x = m_RiverPS.transform.localPosition.x - m_River.m_TextureRect.width/2f;
			m_River.m_TextureRect.y = m_RiverPS.transform.localPosition.y - m_River.m_TextureRect.height/2f;
		}
	}
	
	public MapReactor MoveTo(Vector3 vPos, ref Vector3 vTgt)
	{
		MapReactor res = MapReactor.MapR_Normal;
		
		// Every prop is asked and may adjust vTgt. When several props react, the last non-normal
		// result in array order is returned.
		for(int i = 0; i < m_PropsArray.Length; ++i)
		{
			MapReactor curRes = m_PropsArray[i].MoveTo(vPos, ref vTgt);
			if(curRes != MapReactor.MapR_Normal)
			{
				res = curRes;
			}
		}
		return res;
	}
	
	public MapReactor RectMoveTo(ref Rect finalRect, ref int nId)
	{
		// Rebuilds the river info on demand. With no river sprite this does nothing and m_River
		// stays null.
		if(m_River == null)
		{
			SetRiverInfo();
		}

		MapReactor res = MapReactor.MapR_Normal;
		MapReactor curRes = MapReactor.MapR_Normal;

		for(int i = 0; i < m_PropsArray.Length; ++i)
		{
			curRes = m_PropsArray[i].RectMoveTo(ref finalRect);
			
			if(curRes != MapReactor.MapR_Normal)
			{
				// nId receives the index of the last prop that blocked. It is left unchanged when
				// nothing blocks.
				if(curRes == MapReactor.MapR_Block)
				{
					nId = i;
				}
				res = curRes;
			}
		}
		
		// The river test uses the rect's horizontal centre at its y edge. A river result overrides
		// any prop result, and on an unsafe bridge the snapped y is written back into finalRect.
		Vector2 vPos = new Vector2(finalRect.x+finalRect.width/2f, finalRect.y);
		curRes = ResolveTheRiver(ref vPos, true);
		if(curRes != MapReactor.MapR_Normal)
		{
			finalRect.y = vPos.y;
			return curRes;
		}
		
		return res;
	}
	
	public MapReactor ResolveTheRiver(ref Vector2 vPos, bool bSafety)
	{
		// Outside the river the answer is always normal. Inside it, bridges are checked in index
		// order and the first safe one wins. On an unsafe part, with bSafety set,
		// GetSafeNearestPoint may move vPos and the result is the unsafe-bridge value. Anything
		// else in the river is death, including a river with no bridges.
		if(m_River != null && m_River.IsInRiver(vPos))
		{
			if(m_BridgeArray!=null)
			{
				for(int i = 0; i < m_BridgeArray.Length; ++i)
				{
					if(m_BridgeArray[i]!=null)
					{
						
						OnBridgeState onState = m_BridgeArray[i].IsOnBridge(vPos);
						if(onState == OnBridgeState.Bri_OnSafe)
						{
							return MapReactor.MapR_OnBridge;
						}
						else if (onState == OnBridgeState.Bri_OnNoSafe && bSafety)
						{
							if(m_BridgeArray[i].GetSafeNearestPoint(ref vPos))
							{
								return MapReactor.MapR_OnUnsafeBridge;
							}
						}
					}
				}
			}
			return MapReactor.MapR_Dead;
		}
		
		return MapReactor.MapR_Normal;
	}
	
	// Shots
	
	public bool Resolve(ref ShotContainer Sc, Battle battle)
	{
		bool bDestroyBridge = false;
		// bDestroyBridge stays set for the rest of the call once any bridge is hit. It selects the
		// splash sound for later shots and is the return value.
		int nBridgeLgth = m_BridgeArray!=null?m_BridgeArray.Length:0;
		for(int i = 0; i < Sc.m_BattleShotArray.Length; ++i)
		{
			// Shots whose resistance is already zero are skipped entirely.
			if(Sc.m_BattleShotArray[i].m_Infos.fResistance != 0f)
			{
				bool bExplose = true;
				
				// Games Props
				for(int j = 0; j < m_PropsArray.Length; ++j)
				{
					if(m_PropsArray[j] != null)
					{
						Rect rPr = m_PropsArray[j].m_RectInfos;
						bool bNeutral = (Sc.m_BattleShotArray[i].m_Infos.armySide == ARMY_SIDE.AS_Neutral);
						// Rolled once per shot and prop. Random.Range(0,50) returns 0 to 49, so a
						// non-neutral shot is tested against a prop only 1 time in 50, while
						// neutral shots are always tested.
						bool bRandomHit = Random.Range(0,50) <= 0;

						if(bRandomHit || bNeutral)
						{
							if(Tools.IsRectIntersection(ref Sc.m_BattleShotArray[i].m_Rect, rPr))
							{
								// A non-neutral shot loses its resistance on a prop. Any shot that
								// hits is ended and leaves no crater or explosion.
								if(Sc.m_BattleShotArray[i].m_Infos.armySide != ARMY_SIDE.AS_Neutral)
								{
									Sc.m_BattleShotArray[i].m_Infos.fResistance = 0f;
								}
																
								Sc.m_BattleShotArray[i].m_bIsEnded = true;
								bExplose = false;

								// Visual feedback
								if(bNeutral && m_PropsArray[j].m_Ps.textureAnimations.Length > 1)
								{
									if(m_PropsArray[j].m_Ps.CurAnimIndex != 1)
									{
										m_PropsArray[j].m_Ps.PlayAnim(1);
										if(battle.m_NetBehavior == NetworkBehavior.Server)
										{
											battle.m_NetInterface.HitProps(j);
										}
									}
								}
							}
						}
					}
				}
				
				
				// The shot's centre point is used for both the bridge test and the crater
				// position.
				Vector2 vPos = new Vector2(Sc.m_BattleShotArray[i].m_Rect.x+Sc.m_BattleShotArray[i].m_Rect.width/2f, Sc.m_BattleShotArray[i].m_Rect.y+Sc.m_BattleShotArray[i].m_Rect.height/2f);
				for(int j = 0; j < nBridgeLgth; ++j)
				{
					if(m_BridgeArray[j] != null && m_BridgeArray[j].m_bIsBreakable)
					{
						// Only neutral shots damage bridges, and only when their centre lies on a
						// breakable bridge's safe part.
						if(Sc.m_BattleShotArray[i].m_Infos.armySide == ARMY_SIDE.AS_Neutral)
						{
							if(m_BridgeArray[j].IsOnBridge(vPos) == OnBridgeState.Bri_OnSafe)
							{
								m_BridgeArray[j].Hit();
								bDestroyBridge = true;
								bExplose = false;
								if(battle.m_NetBehavior == NetworkBehavior.Server)
								{
									battle.m_NetInterface.HitBridge(j);
								}
							}
						}
					}
				}

				// no damages left on the map
				if(Sc.m_BattleShotArray[i].m_Infos.armySide == ARMY_SIDE.AS_Neutral && bExplose)
				{
					BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;

					// vPos is two-dimensional, so vCPos starts at z 0 before being set to crater
					// depth.
					Vector3 vCPos = vPos;
					vCPos.z = CRATER_Z;
					int nExplosionAnim = ah.nMissExplosionAnim;
					int nNetMask = 0;
					
					// no river? we do a crater
					if(ResolveTheRiver(ref vPos, false) == MapReactor.MapR_Normal) 
					{
						if(ah.BattleCrater != null)
						{
							// Bit 1 of the network mask records a crater and bit 2 an explosion,
							// matching the tests in SetExplosion.
							nNetMask |= 0x00000001;
							PackedSprite Pc = Object.Instantiate(ah.BattleCrater) as PackedSprite;
							Vector3 vScale = Pc.transform.localScale;
							Tools.SetParentCamera(Pc.gameObject, m_ParentTransform.gameObject);
							Pc.transform.localPosition = vCPos;
							Pc.transform.localScale = vScale;
							int nAnimCount = Pc.animations.Length;
							// The crater variant is picked at random among the sprite's
							// animations.
							Pc.PlayAnim(Random.Range(0, nAnimCount));
							m_CraterList.Add(Pc);
						}
						nExplosionAnim = ah.nExplosionAnim;
						PlaySfx(1); // splash
					}
					else if(bDestroyBridge)
					{
						PlaySfx(1); // splash
					}
					
					if(ah.BattleExplosion != null)
					{
						// big explosion in the river on Bouvines & Tournai
						if(nExplosionAnim == ah.nExplosionAnim || m_BFInfo.nRiverId == 1)
						{
							nNetMask |= 0x00000002;
							// The explosion is pushed 700 units nearer in z and then restored, so
							// the network message carries the crater depth.
							vCPos.z -= 700f;
							PackedSprite Pe = Object.Instantiate(ah.BattleExplosion) as PackedSprite;
							Vector3 vScale = Pe.transform.localScale;
							Tools.SetParentCamera(Pe.gameObject, m_ParentTransform.gameObject);
							Pe.transform.localScale = vScale;
							Pe.transform.localPosition = vCPos;
							Pe.PlayAnim(nExplosionAnim);
							// OnAnimEvent destroys the explosion object when its animation
							// completes, so these sprites need no list.
							Pe.SetAnimCompleteDelegate(new SpriteBase.AnimCompleteDelegate(this.OnAnimEvent));
							vCPos.z += 700f;
						}
					}
					
					if(nNetMask!=0 && battle.m_NetBehavior == NetworkBehavior.Server)
					{
						battle.m_NetInterface.SetExplosion(nNetMask, vCPos, nExplosionAnim);
					}
				}
			}
		}
		return bDestroyBridge;
	}
	
	public void SetExplosion(int nNetMask, Vector3 vCPos, int nExplosionAnim)
	{
		BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;

		// Replays Resolve's visuals from the mask. The crater picks its own random animation. The
		// explosion is drawn 700 units nearer than the received position, and only when the
		// received animation index is 0 or the river id is 1.
		if((nNetMask & 1) != 0 && ah.BattleCrater != null)
		{
			PackedSprite Pc = Object.Instantiate(ah.BattleCrater) as PackedSprite;
			Vector3 vScale = Pc.transform.localScale;
			Tools.SetParentCamera(Pc.gameObject, m_ParentTransform.gameObject);
			Pc.transform.localPosition = vCPos;
			Pc.transform.localScale = vScale;
			int nAnimCount = Pc.animations.Length;
			Pc.PlayAnim(Random.Range(0, nAnimCount));
			m_CraterList.Add(Pc);
		}
		if((nNetMask & 2) != 0 && ah.BattleExplosion != null)
		{
			// big explosion in the river on Bouvines & Tournai
			if(nExplosionAnim == 0 || m_BFInfo.nRiverId == 1)
			{
				vCPos.z -= 700f;
				PackedSprite Pe = Object.Instantiate(ah.BattleExplosion) as PackedSprite;
				Vector3 vScale = Pe.transform.localScale;
				Tools.SetParentCamera(Pe.gameObject, m_ParentTransform.gameObject);
				Pe.transform.localScale = vScale;
				Pe.transform.localPosition = vCPos;
				Pe.PlayAnim(nExplosionAnim);
				Pe.SetAnimCompleteDelegate(new SpriteBase.AnimCompleteDelegate(this.OnAnimEvent));
			}
		}
	}
	
	public int ComputeBlockMask(Rect rPos, Vector2 vDir, int nPropId)
	{
		// Returns how a rect that is pressed against prop nPropId while moving along vDir can
		// slide around it. Bit 0x8 means sliding by fDown, 0x4 by fUp, 0x1 by fLeft and 0x2 by
		// fRight; 0 means no slide.
		Rect rProp = m_PropsArray[nPropId].m_RectInfos;
		int nBlockMask = 0;
		float fXDelta = -1f, fYDelta = -1f;
		
		// Contact is detected by exact equality of edges truncated to int. Moving with negative y
		// is blocked when the prop's y+height edge meets the rect's y edge.
		bool isDownBlock = vDir.y<0f && (int)(rProp.y + rProp.height) == (int)rPos.y;
		bool isUpBlock = vDir.y>0f && (int)rProp.y == (int)(rPos.y + rPos.height);
		bool isRightBlock = vDir.x>0f && (int)rProp.x == (int)(rPos.x + rPos.width);
		bool isLeftBlock = vDir.x<0f && (int)(rProp.x + rProp.width) == (int)rPos.x;

		if(isRightBlock || isLeftBlock)
		{
			float fDown = Mathf.Abs(rProp.y-(rPos.y+rPos.height));
			float fUp = Mathf.Abs(rProp.y + rProp.height-rPos.y);
			int nRetEdge = IsAvailableWay(nPropId, 10f, isRightBlock?EDGE_LEFT:EDGE_RIGHT, rPos.y+rPos.height/2f);
			switch(nRetEdge)
			{
			case 0x0c:
				// Both ways are open. With no vertical motion the shorter distance wins: fDown 5
				// and fUp 20 gives 0x8. Otherwise the sign of vDir.y decides.
				fYDelta = Mathf.Min(fDown, fUp);
				if(vDir.y == 0f)
				{
					nBlockMask |= (fDown<fUp?0x8:0x4);
				}
				else
				{
					nBlockMask |= (vDir.y>0f?0x4:0x8);
				}
				break;
			case 0x08:
				fYDelta = fDown;
				nBlockMask |= 0x8;
				break;
			case 0x04:
				fYDelta = fUp;
				nBlockMask |= 0x4;
				break;
			}
		}

		if(isDownBlock || isUpBlock)
		{
			float fLeft = Mathf.Abs(rProp.x-(rPos.x+rPos.width));
			float fRight = Mathf.Abs(rProp.x + rProp.width-rPos.x);
			int nRetEdge = IsAvailableWay(nPropId, 10f, isDownBlock?EDGE_UP:EDGE_DOWN, rPos.x+rPos.width/2f);
			switch(nRetEdge)
			{
			case 0x03:
				fXDelta = Mathf.Min(fLeft, fRight);
				if(vDir.x == 0f)
				{
					nBlockMask |= (fLeft<fRight?0x1:0x2);
				}
				else
				{
					nBlockMask |= (vDir.x>0f?0x2:0x1);
				}
				break;
			case 0x01:
				fXDelta = fLeft;
				nBlockMask |= 0x1;
				break;
			case 0x02:
				fXDelta = fRight;
				nBlockMask |= 0x2;
				break;
			}
		}
		
		
		// When both a vertical and a horizontal slide are possible, only the one with the smaller
		// distance is kept; a tie keeps the horizontal bits.
		if(fYDelta != -1f && fXDelta != -1f)
		{
			if(fYDelta < fXDelta)
			{
				nBlockMask &= (0x8|0x4);
			}
			else
			{
				nBlockMask &= (0x2|0x1);
			}
		}

		return nBlockMask;
	}
	
	public int IsAvailableWay(int nPropId, float fOffset, int nEdge, float fPos)
	{
		// Starts with both ways along the chosen edge open (0x0c for left or right, 0x03 for up or
		// down) and widens the prop's span along that edge by fOffset. Every other prop then
		// clears the side it covers, and the AND across props can leave 0.
		int nResEdge = 0;
		Rect rProp = m_PropsArray[nPropId].m_RectInfos;
		float fLeft = rProp.x, fRight = rProp.x + rProp.width;
		float fDown = rProp.y, fUp = rProp.y + rProp.height;
		switch(nEdge)
		{
		case EDGE_LEFT: 
			goto case EDGE_RIGHT;
		case EDGE_RIGHT:
			nResEdge = 0x0c;
			fDown-=fOffset;
			fUp+=fOffset;
			break;
		case EDGE_UP: 
			goto case EDGE_DOWN;
		case EDGE_DOWN:
			nResEdge = 0x03;
			fLeft-=fOffset;
			fRight+=fOffset;
			break;
		}
		for(int i = 0; i < m_PropsArray.Length; ++i)
		{
			if(i != nPropId)
			{
				Rect r = m_PropsArray[i].m_RectInfos;
				int nIntersect = 0;
				
				switch(nEdge)
				{
				case EDGE_LEFT:  
					// Another prop matters only when the tested edge lies strictly inside its
					// extent across that edge.
					if ( fLeft>r.x && fLeft<r.x+r.width )
						goto case EDGE_VERT;
					break;
				case EDGE_RIGHT: 
					if ( fRight>r.x && fRight<r.x+r.width )
						goto case EDGE_VERT;
					break;
				case EDGE_UP: 
					if ( fUp>r.y && fUp<r.y+r.height )
						goto case EDGE_HOR;
					break;
				case EDGE_DOWN:  
					if ( fDown>r.y && fDown<r.y+r.height )
						goto case EDGE_HOR;
					break;
					
					
				case EDGE_VERT:
					// Example: span 100 to 200 widened by 10 gives 90 to 210. A neighbour with y
					// 150 and height 100 has only its y edge inside, so bit 1 keeps just 0x08.
					// When both of its edges fall inside, fPos decides which side remains.
					nIntersect |= (r.y<fUp && r.y>fDown) ? 0x01 : 0;
					nIntersect |= (r.y+r.height<fUp && r.y+r.height>fDown) ? 0x02 : 0;
					switch(nIntersect)
					{
					case 1: nResEdge &= 0x08; break;
					case 2: nResEdge &= 0x04; break;
					case 3: if ( fPos>r.y ) nResEdge &= 0x04; else nResEdge &= 0x08; break;
					}
					break;
				case EDGE_HOR:
					nIntersect |= ( r.x<fRight && r.x>fLeft ) ? 0x01 : 0;
					nIntersect |= ( r.x+r.width<fRight && r.x+r.width>fLeft ) ? 0x02 : 0;
					switch(nIntersect)
					{
					case 1: nResEdge &= 0x01; break;
					case 2: nResEdge &= 0x02; break;
					case 3: if ( fPos>r.x ) nResEdge &= 0x2; else nResEdge &= 0x1; break;
					}
					break;
				}
			}
		}
		return nResEdge;
	}
	
	public bool IsaRiver()
	{
		return m_River != null;
	}

	public SideInfo GetRiverSide(Vector2 vPos)
	{
		return GetRiverSide(vPos, 0f);
	}

	public SideInfo GetRiverSide(Vector2 vPos, float fLegOffset)
	{
		// m_BridgeArray and its entries must be non-null here. The first bridge whose gate
		// contains the point sets the side and the id. Otherwise the bridge id is -1 and the bank
		// comes from the sign of x, negative meaning left.
		vPos.y += fLegOffset;

		SideInfo RSide = new SideInfo();
		for(int i = 0; i < m_BridgeArray.Length; ++i)
		{
			if(m_BridgeArray[i].IsInBridgeGate(vPos, ref RSide.RSide))
			{
				RSide.nBridgeId = i;
				return RSide;
			}
		}
		RSide.nBridgeId = -1;
		RSide.RSide = vPos.x < 0f ? RiverSide.RS_Left : RiverSide.RS_Right;
		return RSide;
	}

	public void ComputeBridgeTarget(ref SideInfo Rs_me, SideInfo Rs_other, Vector2 vPos, ref Vector2 vTgt, ref float fDist, int nForcedId, BATTLE_SIDE ForbidSide)
	{
		// The comparisons rely on the declared order of RiverSide. Values above RS_GateLeft count
		// as not on the left bank, and RS_Right through RS_GateRight count as the right bank. When
		// both positions need no crossing, vTgt and fDist are left unchanged.
		switch(Rs_me.RSide)
		{
		case RiverSide.RS_Left:
			if(Rs_other.RSide > RiverSide.RS_GateLeft)
			{
				if(Rs_other.RSide == RiverSide.RS_OnBridge)
				{
					vTgt = m_BridgeArray[Rs_other.nBridgeId].GetGatePos(GATE_TYPE.GateLeft);
					fDist = m_BridgeArray[Rs_other.nBridgeId].GetGateDistance();
				}
				else
				{
					// nForcedId -1 makes GetNearestBridge search; any other value fixes the
					// bridge, and the chosen id is stored in Rs_me.
					Rs_me.nBridgeId = nForcedId;
					vTgt = GetNearestBridge(vPos, Rs_me.RSide, ref Rs_me.nBridgeId);
					fDist = m_BridgeArray[Rs_me.nBridgeId].GetGateDistance();
				}
			}
			break;
		case RiverSide.RS_GateLeft:
			if(Rs_other.RSide > RiverSide.RS_GateLeft)
			{
				if(Rs_other.RSide == RiverSide.RS_OnBridge)
				{
					if(Rs_me.nBridgeId != Rs_other.nBridgeId)
					{
						vTgt = m_BridgeArray[Rs_other.nBridgeId].GetGatePos(GATE_TYPE.GateLeft);
						fDist = m_BridgeArray[Rs_other.nBridgeId].GetGateDistance();
					}
				}
				else
				{
					vTgt = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateRight);
					fDist = m_BridgeArray[Rs_me.nBridgeId].GetGateDistance();
				}
			}
			break;
		case RiverSide.RS_OnBridge:
			if(Rs_other.RSide <= RiverSide.RS_GateLeft)
			{
				vTgt = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateLeft);
				fDist = m_BridgeArray[Rs_me.nBridgeId].GetGateDistance();
			}
			else if(RiverSide.RS_Right <= Rs_other.RSide && Rs_other.RSide <= RiverSide.RS_GateRight)
			{
				vTgt = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateRight);
				fDist = m_BridgeArray[Rs_me.nBridgeId].GetGateDistance();
			}
			else
			{
				if(Rs_me.nBridgeId != Rs_other.nBridgeId)
				{
					fDist = m_BridgeArray[Rs_me.nBridgeId].GetGateDistance();
					// On different bridges, ForbidSide picks the exit gate: BS_Count means no
					// restriction and takes the nearest gate, and each battle side leaves by the
					// opposite gate.
					switch(ForbidSide)
					{
					case BATTLE_SIDE.BS_Count: vTgt = GetNearestGate(vPos, Rs_me.nBridgeId); break;
					case BATTLE_SIDE.BS_Left: vTgt = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateRight); break;
					case BATTLE_SIDE.BS_Right: vTgt = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateLeft); break;
					}
				}
			}
			break;
		case RiverSide.RS_GateRight:
			if(RiverSide.RS_Right <= Rs_other.RSide && Rs_other.RSide <= RiverSide.RS_GateRight)
			{
				// no target
			}
			else
			{
				if(Rs_other.RSide == RiverSide.RS_OnBridge)
				{
					if(Rs_me.nBridgeId != Rs_other.nBridgeId)
					{
						fDist = m_BridgeArray[Rs_other.nBridgeId].GetGateDistance();
						vTgt = m_BridgeArray[Rs_other.nBridgeId].GetGatePos(GATE_TYPE.GateRight);
					}
				}
				else
				{
					fDist = m_BridgeArray[Rs_me.nBridgeId].GetGateDistance();
					vTgt = m_BridgeArray[Rs_me.nBridgeId].GetGatePos(GATE_TYPE.GateLeft);
				}
			}
			break;
		case RiverSide.RS_Right:
			if(RiverSide.RS_Right <= Rs_other.RSide && Rs_other.RSide <= RiverSide.RS_GateRight)
			{
				// no target
			}
			else
			{
				if(Rs_other.RSide == RiverSide.RS_OnBridge)
				{
					fDist = m_BridgeArray[Rs_other.nBridgeId].GetGateDistance();
					vTgt = m_BridgeArray[Rs_other.nBridgeId].GetGatePos(GATE_TYPE.GateRight);
				}
				else
				{
					Rs_me.nBridgeId = nForcedId;
					vTgt = GetNearestBridge(vPos, Rs_me.RSide, ref Rs_me.nBridgeId);
					fDist = m_BridgeArray[Rs_me.nBridgeId].GetGateDistance();
				}
			}
			break;
		}
	}

	public Vector2 GetNearestBridge(Vector2 vPos, RiverSide Rs, ref int nId)
	{
		// A preset id skips the search. Broken bridges are ignored, distance is measured only
		// along y to the gate on the caller's bank, and fMin -1 marks that nothing has been found
		// yet. With no intact bridge, nId stays -1 and Vector2.zero is returned.
		if(nId == -1)
		{
			float fMin = -1f;
			float fDelta = 0f;
			for(int i = 0; i < m_BridgeArray.Length; ++i)
			{
				if(m_BridgeArray[i].GetState() != BRIDGE_State.BRI_BROKEN)
				{
					if(Rs == RiverSide.RS_Left)
					{
						fDelta = System.Math.Abs(m_BridgeArray[i].GetGatePos(GATE_TYPE.GateLeft).y - vPos.y);
					}
					else
					{
						fDelta = System.Math.Abs(m_BridgeArray[i].GetGatePos(GATE_TYPE.GateRight).y - vPos.y);
					}
					if(fDelta < fMin || fMin == -1f)
					{
						fMin = fDelta;
						nId = i;
					}
				}
			}
		}
		if(nId != -1)
		{
			if(Rs == RiverSide.RS_Left)
			{
				return m_BridgeArray[nId].GetGatePos(GATE_TYPE.GateLeft);
			}
			else
			{
				return m_BridgeArray[nId].GetGatePos(GATE_TYPE.GateRight);
			}
		}
		return Vector2.zero;
	}
	
	public Vector2 GetNearestGate(Vector2 vPos, int nId)
	{
		Vector2 vLGate = m_BridgeArray[nId].GetGatePos(GATE_TYPE.GateLeft);
		Vector2 vRGate = m_BridgeArray[nId].GetGatePos(GATE_TYPE.GateRight);
		
		float fDLeft = (vLGate - vPos).magnitude;
		float fDRight = (vRGate - vPos).magnitude;
		// Straight-line distance; on a tie the right gate is returned.
		if(fDLeft < fDRight)
		{
			return vLGate;
		}
		else
		{
			return vRGate;
		}
	}
	
	public float GetBridgeDelta(int nId)
	{
		// Out-of-range ids give -1 instead of a distance.
		if(nId >= 0 && nId < m_BridgeArray.Length)
		{
			return m_BridgeArray[nId].GetGateDistance();
		}
		return -1f;
	}
	
	/// <summary>
	/// Completion callback for explosion sprites; it destroys the whole object once its animation
	/// ends.
	/// </summary>
	public void OnAnimEvent(SpriteBase sprt)
	{
		MonoBehaviour.Destroy(sprt.gameObject);
	}
	
	public bool SetFall(PackedSprite Ps)
	{
		Debug.Log("#### SetFall ");


		// The unit's position is taken as its local position plus its parent's local position.
		Vector3 vPos = Ps.transform.localPosition + Ps.transform.parent.localPosition;
		SideInfo RSide = GetRiverSide(vPos);
		Vector2 vOffset = Vector2.zero;
		// The offset moves half a sprite width toward the river on each bank. Gate cases also fall
		// through to the bridge case, which shifts half a height up or down using the bridge's
		// IsUp.
		switch(RSide.RSide)
		{
		case RiverSide.RS_Left: vOffset.x += Ps.width/2f; break;
		case RiverSide.RS_Right: vOffset.x -= Ps.width/2f; break;
		case RiverSide.RS_GateLeft: vOffset.x += Ps.width/2f; goto case RiverSide.RS_OnBridge;
		case RiverSide.RS_GateRight: vOffset.x -= Ps.width/2f; goto case RiverSide.RS_OnBridge;
		case RiverSide.RS_OnBridge: 
			vOffset.y += m_BridgeArray[RSide.nBridgeId].IsUp(vPos) ? Ps.height/2f : -Ps.height/2f; break;
		}
		
		// Units fall with an animation only when the application name setting matches the fixed
		// string and the river id is 1. Every other case shows an explosion.
		bool bUnitFall = GameSingleton.Instance.m_GameSetting.sAppName == "NorthVsSouth" && m_BFInfo.nRiverId == 1;
		if(!bUnitFall)
		{
			BattleAssetHolder ah = BattleSingleton.Instance.AssetHolder;
			if(ah.BattleExplosion != null)
			{
				PackedSprite Pe = Object.Instantiate(ah.BattleExplosion) as PackedSprite;
				Vector3 vScale = Pe.transform.localScale;
				Tools.SetParentCamera(Pe.gameObject, m_ParentTransform.gameObject);
				Pe.transform.localScale = vScale;
				vPos.y += Ps.BottomRight.y + Pe.height/2f;
				vPos.x += vOffset.x;
				vPos.y += vOffset.y;
				Pe.transform.localPosition = vPos;
				Pe.PlayAnim(1);
				Pe.SetAnimCompleteDelegate(new SpriteBase.AnimCompleteDelegate(this.OnAnimEvent));
				// The unit is detached from its parent. The method still returns true when no
				// explosion prefab exists, but the unit then stays attached.
				Ps.transform.parent = null;
			}
			
			return true;
		}
		else
		{
			AnimatedSprite ASpr = new AnimatedSprite();
			ASpr.m_Ps = Ps;
			// The falling unit moves under the battlefield parent at z 1000 and shrinks from scale
			// 1 to 0.2 over a duration of 1 while sliding toward the offset point. It is appended
			// to m_ASpriteArray so Update advances it and destroys it at the end.
			Ps.transform.parent = m_ParentTransform;
			vPos.z = 1000f;

			AnimKey Ak;
			Ak = new AnimKey();
			Ak.SetDefaultValues();
			Ak.vStart = vPos;
			vPos.x += vOffset.x;
			vPos.y += vOffset.y - Ps.width/2f;
			Ak.bIsFlipped = Ps.gameObject.transform.localScale.x < 0f;
			Ak.vEnd = vPos;
			Ak.fStartScale = 1f;
			Ak.fEndScale = 0.2f;
			Ak.fDuration = 1f;
			ASpr.AddKeyFrame(Ak);
			ASpr.PlayAnim(false);
			System.Array.Resize(ref m_ASpriteArray, m_ASpriteArray.Length+1);
			m_ASpriteArray[m_ASpriteArray.Length-1] = ASpr;
			return false;
		}
	}
	
	// NETWORK INTERFACE
	
	public void HitBridge(int nId)
	{
		// Same effect as a bridge hit in Resolve, without the network call.
		PlaySfx(1); // splash
		m_BridgeArray[nId].Hit();
	}
	
	public void HitProps(int nId)
	{
		// Same prop feedback as a neutral hit in Resolve, without the network call.
		if(m_PropsArray[nId].m_Ps.textureAnimations.Length > 1)
		{
			if(m_PropsArray[nId].m_Ps.CurAnimIndex != 1)
			{
				m_PropsArray[nId].m_Ps.PlayAnim(1);
			}
		}
	}
	
}
