/*
 * Holds one scripted map event. ReadMapEventFromXml fills it from a MAPEVENT element: trigger
 * chance or turn interval, candidate region ids, animated sprites with keyframes, timed sounds and
 * FRAMEMOD retargeting rules. ComputeMapEvent decides whether the event fires and picks a region.
 * SetMapEventMapId then retargets keyframes to that region's position, and Play restarts the timer
 * and sounds. UpdateMapEvent is polled to drive sounds and animations, calling the map's resolve
 * methods on animation callbacks until all sprites end. m_ParentGameObject must be set before
 * reading for sprites to be parented.
 */
using System.Xml;


using UnityEngine;

public class MapEvent {
	
	
	/// <summary>
	/// Selects the resolve call in UpdateMapEvent and the fixed retargeting in SetMapEventMapId.
	/// </summary>
	public MapEventType		mapEventType;
	/// <summary>
	/// Chance from 0 to 1 per check; -1 switches to the nTurnModulo interval.
	/// </summary>
	public float			fPercent;
	public int				nTurnModulo;
	public int[]			CountryIdArray;
	public AnimatedSprite[]	AnimSpriteArray;
	/// <summary>
	/// When set, a region qualifies only with a non-neutral army on it; otherwise the region's own
	/// side must be non-neutral.
	/// </summary>
	public bool				m_bNeedArmyPresent;
	public bool				m_bIsSingular;
	
	/// <summary>
	/// Time.time at Play; sound start and end times are measured from it.
	/// </summary>
	public float			m_fStartTime;
	
	public SceneSound[]		m_SceneSoundArray;
	
	public FrameModificator[] m_FrameModArray;
	
	public GameObject m_ParentGameObject;
	

	
	
	/// <summary>
	/// Attributes are read from the reader's current node, so it must sit on MAPEVENT. Percent uses
	/// the invariant culture, so "0.5" parses in any locale.
	/// </summary>
	public void ReadMapEventFromXml(ref XmlReader xr) {
		int nCtrCount;
		
		nCtrCount = int.Parse(xr.GetAttribute("CtryCount"));
		
		fPercent		= float.Parse(xr.GetAttribute("Percent"), System.Globalization.CultureInfo.InvariantCulture);
		nTurnModulo		= int.Parse(xr.GetAttribute("TurnModulo"));
		m_bNeedArmyPresent	= Tools.ReadBool(xr.GetAttribute("ArmyPresent"),false);
		m_bIsSingular		= Tools.ReadBool(xr.GetAttribute("IsSingular"),false);
		
		mapEventType	= (MapEventType)System.Enum.Parse(typeof(MapEventType),xr.GetAttribute("EventType"));
		// Sections are looked for in the order CTRYLIST, ANIMSPRITE, SOUNDLIST.
		if (Tools.FindStartElement("CTRYLIST",ref xr)) {
			// Sized from CtryCount; if a CTRY is missing, the loop stops and the remaining entries
			// stay 0.
			CountryIdArray = new int[nCtrCount];
			for (int nI=0;nI<nCtrCount;nI++) {
				if (!Tools.FindStartElement("CTRY",ref xr)) {
					Debug.LogError("Error in XML File, can't find expected CTRY");
					break;
				}
				CountryIdArray[nI] = int.Parse(xr.GetAttribute("nId"));
			}
		}
		if (Tools.FindStartElement("ANIMSPRITE",ref xr)) {
			int nSpriteCount;
			nSpriteCount = int.Parse(xr.GetAttribute("Sprite"));
			// Every slot gets an AnimatedSprite even when its SPRITE element is not found.
			AnimSpriteArray = new AnimatedSprite[nSpriteCount];
			
			for (int nI=0;nI<nSpriteCount;nI++) {
				AnimSpriteArray[nI] = new AnimatedSprite();
				if (Tools.FindStartElement("SPRITE",ref xr)) {
					
					string sPrefabName = Tools.GetXmlAttribute(xr,"sPriteName",string.Empty);
					
					if (sPrefabName != string.Empty) {
						GameObject go = Object.Instantiate(Resources.Load(sPrefabName)) as GameObject;
						AnimSpriteArray[nI].m_Ps = go.GetComponent<PackedSprite>();
						
						
					}
				
					if (m_ParentGameObject != null && AnimSpriteArray[nI].m_Ps != null) {
						Tools.SetParentCamera(AnimSpriteArray[nI].m_Ps.gameObject,m_ParentGameObject);
						Vector3 vSpritePos = AnimSpriteArray[nI].m_Ps.gameObject.transform.localPosition;
						// Removes the parent's z so the sprite's depth stays relative to the
						// parent.
						vSpritePos.z -= m_ParentGameObject.transform.localPosition.z;
						AnimSpriteArray[nI].m_Ps.gameObject.transform.localPosition = vSpritePos;
					}
					
					
					// Collects KEY children until the SPRITE end tag.
					while (xr.Read() && !(xr.Name.ToUpper() == "SPRITE" && xr.NodeType == XmlNodeType.EndElement)) {
						
						if (xr.NodeType == XmlNodeType.Element) {
							if (xr.Name.ToUpper() == "KEY") {
								AnimKey animKey = new AnimKey();
								animKey.ReadFromXml(ref xr);
								AnimSpriteArray[nI].AddKeyFrame(animKey);
							}
						}
					}
					
					AnimSpriteArray[nI].PlayAnim(true);
				}
			}
			
		}
		if (Tools.FindStartElement("SOUNDLIST",ref xr)) {
			int nSoundCount;
			nSoundCount = int.Parse(xr.GetAttribute("Sounds"));
			m_SceneSoundArray = new SceneSound[nSoundCount];
			
			for (int nI=0;nI<nSoundCount;nI++) {
				if (!Tools.FindStartElement("SOUND",ref xr)) {
					Debug.LogError("Error in XML File, can't find expected SOUND");
					break;
				}
				
				// The id is given as a MapAudio name and stored as its int value; an fEndTime of
				// -1 means no end.
				m_SceneSoundArray[nI].nSndId		= (int)System.Enum.Parse(typeof(MapAudio),xr.GetAttribute("nSndId"));
				m_SceneSoundArray[nI].bLoop			= Tools.ReadBool(xr.GetAttribute("bLoop"),false);
				m_SceneSoundArray[nI].fStartTime	= Tools.GetXmlFloatAttribute(xr,"fStartTime",0);
				m_SceneSoundArray[nI].fEndTime		= Tools.GetXmlFloatAttribute(xr,"fEndTime",-1);
			}
			
		}
		
		// Remaining children up to the MAPEVENT end tag; only FRAMEMOD is handled.
		while (xr.Read() && !(xr.Name.ToUpper() == "MAPEVENT" && xr.NodeType == XmlNodeType.EndElement)) {
						
			if (xr.NodeType == XmlNodeType.Element) {
				switch(xr.Name.ToUpper()) {
				case "FRAMEMOD":
					ReadFrameMod(ref xr);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Each MOD grows the array by one. FrameId, SpriteId and Mask default to 0, and fCoeff, fSpeed
	/// and fTime default to -1, meaning unset.
	/// </summary>
	public void ReadFrameMod(ref XmlReader xr) {
		while (xr.Read() && !(xr.Name.ToUpper() == "FRAMEMOD" && xr.NodeType == XmlNodeType.EndElement)) {
						
			if (xr.NodeType == XmlNodeType.Element) {
				switch(xr.Name.ToUpper()) {
				case "MOD":
					int arrayIdx = 0;
					if (m_FrameModArray == null) {
						m_FrameModArray = new FrameModificator[1];
					} else {
						arrayIdx = m_FrameModArray.Length;
						System.Array.Resize(ref m_FrameModArray,arrayIdx+1);
					}
					
					m_FrameModArray[arrayIdx] = new FrameModificator();
					
					m_FrameModArray[arrayIdx].nFrameId = Tools.GetXmlIntAttribute(xr,"FrameId",0);
					m_FrameModArray[arrayIdx].nSpriteId = Tools.GetXmlIntAttribute(xr,"SpriteId",0);
					m_FrameModArray[arrayIdx].nMask = Tools.GetXmlIntAttribute(xr,"Mask",0);
					
					m_FrameModArray[arrayIdx].InterInfos.fCoeff = Tools.GetXmlFloatAttribute(xr,"fCoeff",-1);
					m_FrameModArray[arrayIdx].InterInfos.fSpeed = Tools.GetXmlFloatAttribute(xr,"fSpeed",-1);
					m_FrameModArray[arrayIdx].InterInfos.fTime = Tools.GetXmlFloatAttribute(xr,"fTime",-1);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true when every sprite's UpdateAnim returned Anim_End this call; an Anim_Cbk
	/// triggers the type's resolve. With bPlayOnly, callbacks are skipped and the result stays
	/// true.
	/// </summary>
	public bool UpdateMapEvent(MapSpec map,bool bPlayOnly) {
		bool bFinished = true;
		
		UpdateSound();
		
		for (int nI=0;nI<AnimSpriteArray.Length;nI++) {
			AnimReturn ret = AnimSpriteArray[nI].UpdateAnim();
			if (!bPlayOnly) {
				if (ret == AnimReturn.Anim_Cbk) {
					switch(mapEventType) {
					case MapEventType.Evt_Indian:
						map.ResolveEventAttack();
						break;
					case MapEventType.Evt_Mexican:
						map.ResolveEventAttack();
						break;
					case MapEventType.Evt_Renfort:
						map.ResolveRenfort();
						break;
					}
				}
			
				bFinished = bFinished && ret == AnimReturn.Anim_End;
			}
		}
		return bFinished;
	}
	
	public void DisableMapEvent() {
		for (int nI=0;nI<AnimSpriteArray.Length;nI++) {
			if (AnimSpriteArray[nI].m_Ps != null) {
				AnimSpriteArray[nI].m_Ps.gameObject.SetActiveRecursively(false);
			}
		}	
	}
	
	public void Play(bool bIsLoop) {
		m_fStartTime = Time.time;
		ResetSounds();
		for (int nI=0;nI<AnimSpriteArray.Length;nI++) {
			AnimSpriteArray[nI].PlayAnim(bIsLoop);
		}
	}
	
	/// <summary>
	/// Returns a qualifying region id or -1. Example: fPercent 0.3 fires when the random draw is at
	/// most 0.3; with fPercent -1 and nTurnModulo 4, date 8 fires and date 9 does not.
	/// </summary>
	public int ComputeMapEvent(MapSpec map) {
		bool bCanDo = false;
		
		if (fPercent != -1) {
			bCanDo = fPercent >= Random.Range(0,1.0f);
		} else {
			int nCurrentDate = GameSingleton.Instance.GetDate();
			bCanDo = (nCurrentDate % nTurnModulo) == 0;
		}
		
		if (bCanDo) {
			
			int[] validCountryArray = new int[0];
			MapInfo mapInfos = GameSingleton.Instance.GetMapInfo();
			
			for (int nI=0;nI<CountryIdArray.Length;nI++) {
				bool bCountryCorrect = false;
				
				if (m_bNeedArmyPresent) {
					int out_idArmy = -1;
					
					bCountryCorrect = mapInfos.GetArmyOnMapId(CountryIdArray[nI],ref out_idArmy) != ARMY_SIDE.AS_Neutral;
				} else {
					bCountryCorrect = mapInfos.GetCountrySide(CountryIdArray[nI]) != ARMY_SIDE.AS_Neutral;
				}
				
				if (bCountryCorrect) {
					// Grows by one per qualifying region; the int Random.Range below excludes its
					// upper bound.
					System.Array.Resize(ref validCountryArray,validCountryArray.Length + 1);
					validCountryArray[validCountryArray.Length - 1] = CountryIdArray[nI];
				}
			}
			
			if (validCountryArray.Length > 0) {
				return validCountryArray[Random.Range(0,validCountryArray.Length)];
			}
			
		}
		
		return -1;
	}
	
	
	/// <summary>
	/// When FRAMEMOD rules exist, they replace the per-type switch. Mask bits: 1 sets the key's
	/// start to vPos, 2 sets its end, 8 moves its end toward the next key's start, and 4 moves its
	/// start along from the previous key's end.
	/// </summary>
	public void SetMapEventMapId(ARMY_SIDE As ,int nMapId, Vector2 vPos) {
		if (m_FrameModArray != null) {
			foreach(FrameModificator mod in m_FrameModArray) {
				if ((mod.nMask & 1) != 0) {
					AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId].vStart = vPos;
				}
				if ((mod.nMask & 2) != 0) {
					AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId].vEnd = vPos;
				}
				if ((mod.nMask & 8) != 0) {
					Vector2 vFrameStart = AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId].vStart;
					// Bit 8 reads key nFrameId+1, so that key must exist.
					Vector2 vNextStart = AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId+1].vStart;
					
					Vector2 vInterPos = vFrameStart;
					// Example: start (0,0), next start (10,0) and fCoeff 0.5 give an end of (5,0);
					// with fSpeed 2 the duration becomes 2.5.
					if (mod.InterInfos.fCoeff != -1) {
						vInterPos += (vNextStart - vFrameStart) * mod.InterInfos.fCoeff;
						
						if (mod.InterInfos.fSpeed != -1) {
							AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId].fDuration = (vInterPos - vFrameStart).magnitude / mod.InterInfos.fSpeed;
						}
					} else if ( mod.InterInfos.fTime != -1) {
						// Moves fTime*fSpeed units toward the next start; fTime 2 and fSpeed 3
						// give 6 units.
						Vector2 vDir = (vNextStart - vFrameStart).normalized;
						float fDist = mod.InterInfos.fTime * mod.InterInfos.fSpeed;
						vInterPos = vFrameStart + fDist * vDir;
					}
					
					AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId].vEnd = vInterPos;
					
				}
				if ((mod.nMask & 4) != 0) {
					// Bit 4 reads key nFrameId-1, so nFrameId must be at least 1.
					Vector2 vPreviousEnd = AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId-1].vEnd;
					Vector2 vFrameEnd = AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId].vEnd;
					
					Vector2 vInterPos = vPreviousEnd;
					if (mod.InterInfos.fCoeff != -1) {
						vInterPos += (vFrameEnd - vPreviousEnd) * mod.InterInfos.fCoeff;
						if (mod.InterInfos.fSpeed != -1) {
							AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId].fDuration = (vInterPos - vPreviousEnd).magnitude / mod.InterInfos.fSpeed;
						}
					} else if ( mod.InterInfos.fTime != -1) {
						Vector2 vDir = (vFrameEnd - vPreviousEnd).normalized;
						float fDist = mod.InterInfos.fTime * mod.InterInfos.fSpeed;
						vInterPos = vPreviousEnd + fDist * vDir;
					}
					AnimSpriteArray[mod.nSpriteId].m_KeyArray[mod.nFrameId].vStart = vInterPos;
					
				}
				
			}
			
			return;
		}
		
		
		switch(mapEventType) {
		case MapEventType.Evt_Indian:
			// Key 2 ends and key 3 stays at the region, so sprite 1 travels there and holds.
			AnimSpriteArray[1].m_KeyArray[2].vEnd = vPos;
			AnimSpriteArray[1].m_KeyArray[3].vStart = vPos;
			AnimSpriteArray[1].m_KeyArray[3].vEnd = vPos;
			break;
		case MapEventType.Evt_Renfort:
			// The side's int value picks sprite 1's animation while it is briefly active, and the
			// reinforcement sound is chosen by side.
			AnimSpriteArray[1].m_Ps.gameObject.SetActiveRecursively(true);
			AnimSpriteArray[1].m_Ps.PlayAnim((int)As);
			AnimSpriteArray[1].m_Ps.gameObject.SetActiveRecursively(false);
			AnimSpriteArray[1].m_KeyArray[1].mapAudio = (As == ARMY_SIDE.AS_French) ? MapAudio.MapAud_RenfortFr : MapAudio.MapAud_RenfortAme;
			break;
			
			
		}
		
	}
	
	
	public void UpdateSound() {
		float fCurrent = Time.time - m_fStartTime;
		
		if (m_SceneSoundArray != null) {
			
			for (int nI=0;nI<m_SceneSoundArray.Length;nI++) {
				// Bit 1 means an end time is set and bit 2 that it has passed; 3 means a timed
				// sound is over. Example: start 1, end 3 plays at t=1.2, stops at t=3.1 and is not
				// replayed. With fEndTime -1 the value never reaches 3, so the sound is never
				// stopped here.
				int nFlags = ((m_SceneSoundArray[nI].fEndTime != -1) ? 1 : 0) | ((m_SceneSoundArray[nI].fEndTime < fCurrent) ? 2 : 0);
				
				if (!m_SceneSoundArray[nI].bPlayed && m_SceneSoundArray[nI].fStartTime <= fCurrent && nFlags != 3)  {
					m_SceneSoundArray[nI].nChannel = MapSpec.PlaySfx((MapAudio)m_SceneSoundArray[nI].nSndId,m_SceneSoundArray[nI].bLoop);
					m_SceneSoundArray[nI].bPlayed = true;
				} else if (nFlags == 3 && m_SceneSoundArray[nI].bPlayed) {
					m_SceneSoundArray[nI].bPlayed = false;
					MapSpec.StopSfx(m_SceneSoundArray[nI].nChannel);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Playing channels are not stopped; only the played marks are cleared, so the sounds start
	/// again after Play.
	/// </summary>
	public void ResetSounds() {
		if (m_SceneSoundArray != null) {
			
			for (int nI=0;nI<m_SceneSoundArray.Length;nI++) {
				m_SceneSoundArray[nI].bPlayed = false;
			}
			
		}
	}
}
