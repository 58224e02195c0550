/*
 * Keeps a growing array of treasure records, each holding a value and a map id and, when a board
 * and prefab are assigned, a chest sprite placed on that map's country. Init() builds the records
 * from the game's map info and returns them as a string; Init(string) rebuilds them from such a
 * string. GetTreasure pays out and removes a treasure both here and in the map info.
 */
using UnityEngine;

public class MapTreasureMng : MonoBehaviour {
	
	
	
	
	
	public PackedSprite TreasurePrefab;
	public MapBoard m_MapBoard;	
	
public struct TreasureMap {
	public TreasureInfo info;
	public PackedSprite Ps;
}

private TreasureMap[] m_TreasureMapArray;

// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public string Init(){
		
		 MapInfo map =  GameSingleton.Instance.GetMapInfo();
	
		string sInit = string.Empty;

		bool bFirst = true;
		if(map.TreasureInfoArray != null){
			foreach (TreasureInfo info in map.TreasureInfoArray)
			{	
				if (!bFirst)
				    sInit +="#";
				
				bFirst = false;
				
				// Entries are "value;mapId" joined by "#", so treasures (3,5) and (1,7) give
				// "3;5#1;7".
				sInit = sInit + info.nValue.ToString() + ";" + info.nMapId.ToString() ; 
				InitTreasure(info.nValue,info.nMapId);
			}
		}
		
		return sInit;
	}
	
	public void Init(string sInit){
		
		//CreateTreasure
		string[] treasures = sInit.Split(new string[]{"#"},System.StringSplitOptions.None);
	
     	
		for(int i = 0 ; i< treasures.Length;++i){
			// Empty pieces are skipped, so an empty input string creates no treasure.
			if(treasures[i] != null && treasures[i] != string.Empty){
				string[] treasureInfo = treasures[i].Split(new string[]{";"},System.StringSplitOptions.None);
				// Each piece must hold two integers separated by ";".
				InitTreasure(int.Parse(treasureInfo[0]),int.Parse(treasureInfo[1]));
			
			}
				
		}
		
	}
	
	public void InitTreasure(int nValue , int nMapId){
		
		int nIndex = 0;
		if(m_TreasureMapArray == null){			
			m_TreasureMapArray = new TreasureMap [1];
			
			
		}else{
			// The array grows by one slot per call, and the new record goes in the slot at the old
			// length.
			nIndex = m_TreasureMapArray.Length;
			System.Array.Resize<TreasureMap>(ref m_TreasureMapArray,nIndex+1);
		}
	
		m_TreasureMapArray[nIndex].info = new TreasureInfo(nValue,nMapId);
		
		//Instantiate a new chest
		if(m_MapBoard != null && TreasurePrefab != null){
			m_TreasureMapArray[nIndex].Ps = Instantiate(TreasurePrefab) as PackedSprite; 
			// The prefab's local scale is read before reparenting and written back afterwards, so
			// the chest keeps it under the board.
			Vector3 Scale = m_TreasureMapArray[nIndex].Ps.transform.localScale;
			m_TreasureMapArray[nIndex].Ps.transform.parent = m_MapBoard.transform;
			m_TreasureMapArray[nIndex].Ps.transform.localScale = Scale;
			
			Vector3 vPos = m_MapBoard.GetCountry(nMapId).m_Infos.m_vPivot ;
			// The pivot's z is made relative to the board's world z.
			vPos.z = vPos.z - m_MapBoard.transform.position.z;
			
			m_TreasureMapArray[nIndex].Ps.transform.localPosition = vPos;			
			// Animation index is value minus one, so a value of 1 plays animation 0.
			m_TreasureMapArray[nIndex].Ps.PlayAnim(nValue-1);
		}
		
		
	}
	
	public int GetTreasure(int nMapId){
		
		if(m_TreasureMapArray != null){
			
			for (int i = 0; i< m_TreasureMapArray.Length;++i){
				if(m_TreasureMapArray[i].info.nMapId == nMapId){
					int nReward = m_TreasureMapArray[i].info.nValue;
					DeleteTreasure(nMapId);
					GameSingleton.Instance.GetMapInfo().DeleteTreasure(nMapId);
					return nReward;
				}
			}
			
		}
		// Returns 0 when no treasure sits on that map id.
		return 0;
	}

	public void DeleteTreasure(int nMapId){
		if(m_TreasureMapArray != null){
			for (int i = 0; i< m_TreasureMapArray.Length;++i){
				if(m_TreasureMapArray[i].info.nMapId == nMapId){
					if (m_TreasureMapArray[i].Ps != null) {
						Destroy(m_TreasureMapArray[i].Ps.gameObject);
					}
					// The last record is moved into the freed slot before shrinking, so record
					// order is not kept.
					m_TreasureMapArray[i] = m_TreasureMapArray[m_TreasureMapArray.Length-1];
					System.Array.Resize<TreasureMap>(ref m_TreasureMapArray,m_TreasureMapArray.Length-1);	
				}
				
			}
		}
	}
	
	
	public int [] GetTreasuresCountry(){
			
		if(m_TreasureMapArray != null){
			int[] nIds = new int [m_TreasureMapArray.Length];
				for (int i = 0; i< nIds.Length; ++i){
					nIds[i] = m_TreasureMapArray[i].info.nMapId;
				}
			
			return nIds;
		}
		
		// With no treasure ever created, an empty array is returned.
		return new int[0];
		
	
	
	}
	
}
