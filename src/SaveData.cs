using UnityEngine;
using System.Runtime.Serialization;

[System.Serializable]
public class SaveData : ISerializable {
	// Nombre de profils sauvegardables au maximum
	public const int PROFIL_COUNT = 6;
	
	// tableau contenant les données pour les différentes maps
	public MapInfo[] m_MapInfoArray;
	
	public AchievementInfo m_AchievementInfo;
	
	// informations sur les options du jeu (choix utilisateurs, son, etc..
	public OptionsInfo m_OptionsInfo;
	

	public SaveData() {
		InitData();
	}
	
	/// <summary>
	/// Keys must match those written in GetObjectData. If any read throws SerializationException,
	/// every field is reset by InitData and values already read are discarded.
	/// </summary>
	public SaveData(SerializationInfo info, StreamingContext ctxt) {
		try {
			m_MapInfoArray 			= (MapInfo[]) info.GetValue("MapInfos", typeof(MapInfo[]));
			m_AchievementInfo		= (AchievementInfo) info.GetValue("AchInfos", typeof(AchievementInfo));

			m_OptionsInfo			= (OptionsInfo) info.GetValue("OptionInfos", typeof(OptionsInfo));
		}
		catch (SerializationException) {
			InitData();
		}
	}
	
	// Initialise les données du joueur par la passe
	public void InitData() {
		// mapInfo Array
		m_MapInfoArray = new MapInfo[PROFIL_COUNT];
		for (int i = 0; i < m_MapInfoArray.Length; ++i) {
			m_MapInfoArray[i] = new MapInfo();
		}

		// m_AchievementInfo
		m_AchievementInfo = new AchievementInfo();
		
		// options info
		m_OptionsInfo = new OptionsInfo();
	}
	
	// Permet de sauvegarder le joueur
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
		// These keys must stay identical to the ones read in the deserializing constructor.
		info.AddValue("MapInfos", 			m_MapInfoArray);
		info.AddValue("AchInfos",			m_AchievementInfo);

		info.AddValue("OptionInfos", 		m_OptionsInfo);
	}

	
	// renvoi l'index du tableau réél
	public int UpdateMapArmy(ref int nArmyId, int nMapId, bool bIsMerge) {
		int nRes = -1;
		int nProfil = m_OptionsInfo.nSelectedProfile;
		
		ArmyInfo armyInfo = m_MapInfoArray[nProfil].ArmyArray[nArmyId];
		
		// A null army skips the move, but the merge check below still runs.
		if (armyInfo != null) {
			armyInfo.nMapId = nMapId;
			armyInfo.bAlreadyPlay = true;
		}

		if (bIsMerge) {
			// on regarde si merge
			nRes = m_MapInfoArray[nProfil].GetOtherArmyOnMapId(nMapId, nArmyId);
			if (nRes != -1){ // si merge avec une armee apres avoir deplacé la nArmyId
				// on merge pour le modele
				m_MapInfoArray[nProfil].MergeArmy(ref nArmyId, nRes);
				
				return nRes; // on recupere l'index du nouveau tableau
			}
		} 

		return nRes;
	}
	
	public void SetTurnSide(ARMY_SIDE As) {
		int nProfil = m_OptionsInfo.nSelectedProfile;
		m_MapInfoArray[nProfil].nSideTurn = As;
		
		for (int i = 0; i < m_MapInfoArray[nProfil].ArmyArray.Length; ++i ) {
			
			// Every ArmyArray entry must be non-null here.
			if (m_MapInfoArray[nProfil].ArmyArray[i].nSide == As) {
				m_MapInfoArray[nProfil].ArmyArray[i].bAlreadyPlay = false;				
			}
		}
	}

	public void SetHelpAvailable(bool bAvailable) {
		// 63 sets all six low bits of the mask. false clears it to 0.
		int nNewValue = bAvailable?63:0;
		
		for (int i=0;i<PROFIL_COUNT;++i) {
			if (m_MapInfoArray[i]!=null) {
				m_MapInfoArray[i].nShowHelpMask = nNewValue;
			}
		}
	}
}
