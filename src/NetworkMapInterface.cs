/*
 * Mirrors map-scene actions from one peer onto the others in an online match, using Unity's legacy
 * NetworkView RPCs. Each public method returns at once in an offline game. Otherwise it flattens
 * its arguments into RPC-legal types and sends them to a matching [RPC] method, which rebuilds the
 * values and applies them to the shared MapSpec, the GameSingleton game context, or an object
 * found by its NetworkViewID. Buffered modes make the server keep each call and replay it, in
 * order, to peers that connect later. Calls sent with RPCMode.Server are not buffered.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(NetworkView))]
public class NetworkMapInterface : MonoBehaviour
{

	/// <summary>
	/// Local map controller that most receivers forward to. Most receivers check it for null and
	/// then drop the call. The receivers that write the game context, and SetObjectActiveRPC,
	/// SetArmyPlayedRPC and PlayPsAnimRPC, never read it.
	/// </summary>
	public MapSpec m_mapSpec;


	/// <summary>
	/// The target object is sent by its NetworkView's viewID so each peer can resolve its own copy.
	/// If the object has no NetworkView, nothing is sent. AllBuffered also runs the RPC on the
	/// sender.
	/// </summary>
	public void SetObjectActive(GameObject obj, bool bActive)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		NetworkView cm = obj.GetComponent<NetworkView>();
		if (cm != null) {
			networkView.RPC("SetGameObjectActiveRPC", RPCMode.AllBuffered, cm.viewID, bActive);
		}
	}
	
	/// <summary>
	/// NetworkView.Find resolves the ID on this peer. Only the renderer is toggled, so the object
	/// keeps updating while it is hidden.
	/// </summary>
	[RPC]
	private void SetGameObjectActiveRPC(NetworkViewID ID, bool bShow)
	{
		NetworkView cm = NetworkView.Find(ID);
		if (cm) {
			cm.gameObject.renderer.enabled = bShow;
		}
	}


	public void SetArmyPlayed(GameObject obj, bool bPlay)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		NetworkView cm = obj.GetComponent<NetworkView>();
		if (cm != null) {
			networkView.RPC("SetArmyPlayedRPC", RPCMode.AllBuffered, cm.viewID, bPlay);
		}
	}
	
	/// <summary>
	/// Among the sprites found in the object's hierarchy, this toggles only those named
	/// "PlayedArmy". Other sprites on the same army keep their visibility.
	/// </summary>
	[RPC]
	private void SetArmyPlayedRPC(NetworkViewID ID, bool bShow)
	{
		NetworkView cm = NetworkView.Find(ID);
		if (cm) {
			PackedSprite[] sprites = cm.gameObject.GetComponentsInChildren<PackedSprite>();
			foreach (PackedSprite obj in sprites) {
				if (obj.name == "PlayedArmy")
					obj.gameObject.renderer.enabled = bShow;
			}
		}
	}



	/// <summary>
	/// This sends no arguments, so every peer recomputes country hiding from its own MapSpec state.
	/// </summary>
	public void HideAllCountry()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("HideAllCountryRPC", RPCMode.AllBuffered);
	}
	
	[RPC]
	public void HideAllCountryRPC()
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.UpdateCountryHiding();
		}
	}



	public void SetArmyGoldInfos(int i, int nMoney)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SetArmyGoldInfosRPC", RPCMode.AllBuffered, i, nMoney);
	}
	
	[RPC]
	public void SetArmyGoldInfosRPC(int i, int nMoney)
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.GetGoldPopup().SetInfos(i, nMoney);
		}
	}






	/// <summary>
	/// The ARMY_SIDE enum is sent as an int because legacy RPCs accept only a fixed set of
	/// parameter types. The receiver casts it back.
	/// </summary>
	public void SetCountrySide(int nId, ARMY_SIDE nSide, bool bForceShow)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SetCountrySideRPC", RPCMode.AllBuffered, nId, (int)nSide, bForceShow);
	}

	/// <summary>
	/// GetCountry's result is used without a null check. bForceShow only ever shows the country and
	/// never hides it.
	/// </summary>
	[RPC]
	public void SetCountrySideRPC(int nId, int nSide, bool bForceShow)
	{
		if(m_mapSpec != null)
		{
			Country c = m_mapSpec.GetCountry(nId);
			c.UpdateCountrySide((ARMY_SIDE)nSide);
			if(bForceShow)
				c.ShowHide(true);
		}
	}


	/// <summary>
	/// The enum side is converted to an int for transport. The receiver passes that int straight to
	/// ShowHideRailway without casting it back.
	/// </summary>
	public void ShowRailway(int nRailWayId, bool bShow, ARMY_SIDE nSide)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("ShowRailwayRPC", RPCMode.AllBuffered, nRailWayId, bShow, (int)nSide);
	}
	
	[RPC]
	public void ShowRailwayRPC(int nRailWayId, bool bShow, int nSide)
	{
		if(m_mapSpec != null)
			m_mapSpec.m_MapBoard.ShowHideRailway(nRailWayId, bShow, nSide);
	}




	/// <summary>
	/// AllBuffered means the sender also receives this, so every peer takes one of the two branches
	/// below.
	/// </summary>
	public void SendServeurImReady()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SendServeurImReadyRPC", RPCMode.AllBuffered);
	}

	/// <summary>
	/// The branch is chosen by each peer's own role, not by who sent the call. The server starts
	/// the map scene, and every client marks its network setup as done. A client that joins later
	/// also reaches SetNetInitialized through the buffered replay.
	/// </summary>
	[RPC]
	public void SendServeurImReadyRPC()
	{
		if(GameSingleton.Instance.m_UDPServer.IsServer())
		{
			if(m_mapSpec != null)
				m_mapSpec.InitMapScene();
		}
		else if(m_mapSpec != null)
			m_mapSpec.SetNetInitialized();
	}




	/// <summary>
	/// OthersBuffered skips the sender, so this never changes the sender's own date display.
	/// </summary>
	public void UpdateDate(int nDate, bool bIsInit)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("UpdateDateRPC", RPCMode.OthersBuffered, nDate, bIsInit);
	}

	[RPC]
	public void UpdateDateRPC(int nDate, bool bIsInit)
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.UpdateDate(nDate, bIsInit);
		}
	}




	public void SetTurnAnimation(ARMY_SIDE As, int nDiff)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SetTurnAnimationRPC", RPCMode.OthersBuffered, (int)As, nDiff);
	}
	
	[RPC]
	public void SetTurnAnimationRPC(int nSide, int nDiff)
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.SetTurn((ARMY_SIDE)nSide, nDiff);
		}
	}





	/// <summary>
	/// The listener's viewID is sent so the server can find the client's MapClientListener
	/// instance. Unlike SetObjectActive, there is no null check on cm before reading viewID.
	/// </summary>
	public void SetMapClientListener(MapClientListener Lst)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		NetworkView cm = Lst.gameObject.GetComponent<NetworkView>();
		networkView.RPC("SetMapClientListenerRPC", RPCMode.OthersBuffered, cm.viewID);
	}
	
	[RPC]
	private void SetMapClientListenerRPC(NetworkViewID ID)
	{
		// Only the server peer attaches the listener. Clients receive the buffered call and ignore
		// it.
		if(GameSingleton.Instance.m_UDPServer.IsServer())
		{
			NetworkView cm = NetworkView.Find(ID);
			// Logs whether the ID resolved to a view on this peer.
			Debug.Log("#### SetMapClientListenerRPC : " + (cm != null));
			if (cm) {
				MapClientListener cLst = cm.gameObject.GetComponent<MapClientListener>();


				if(m_mapSpec != null)
				{
					m_mapSpec.SetClientListener(cLst);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Legacy RPCs cannot carry arrays, so the ids are joined into one string with ';' between them
	/// and none after the last. For example, {3, 7, 12} becomes "3;7;12".
	/// </summary>
	public void SetHLCountry(int[] ctrArray)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		string sLsttxt = string.Empty;
		for(int i = 0; i < ctrArray.Length; ++i)
		{
			sLsttxt += ctrArray[i].ToString() + (i != ctrArray.Length - 1 ? ";" : string.Empty);
		}

		networkView.RPC("SetHLCountryRPC", RPCMode.OthersBuffered, sLsttxt);
	}
	
	[RPC]
	public void SetHLCountryRPC(string sTxt)
	{
		// Splitting "3;7;12" gives three strings that parse back to {3, 7, 12}. An empty string
		// still splits into one empty element, which is why the next check replaces the array.
		string[] sArray = sTxt.Split(new string[]{";"}, StringSplitOptions.None);
		int[] ctrArray = new int[sArray.Length];

		// Without this check, the single empty element would reach int.Parse, and that throws on
		// an empty string. Any non-numeric piece would also throw there.
		if(sTxt == string.Empty)
			ctrArray = new int[0];
		else
		{
			for(int i = 0; i < sArray.Length; ++i)
			{
				ctrArray[i] = int.Parse(sArray[i]);
			}
		}

		if(m_mapSpec != null)
		{
			m_mapSpec.SetHLList(ctrArray);
		}
	}





	/// <summary>
	/// The NetworkViewID is forwarded unresolved, so MapSpec.SetTransitionText does any lookup of
	/// the target itself.
	/// </summary>
	public void SetTransitionText(NetworkViewID id, string sTxt)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SetTransitionTextRPC", RPCMode.OthersBuffered, id, sTxt);
	}

	[RPC]
	public void SetTransitionTextRPC(NetworkViewID id, string sTxt)
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.SetTransitionText(id, sTxt);
		}
	}




	public void OnSkipButtonPress()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("OnSkipButtonPressRPC", RPCMode.OthersBuffered);
	}

	[RPC]
	public void OnSkipButtonPressRPC()
	{
		if(m_mapSpec != null)
			m_mapSpec.OnClientSkipButtonPress();
	}




	public void EnableButtons(bool bEnable, bool bMenuEnable)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("EnableButtonsRPC", RPCMode.OthersBuffered, bEnable, bMenuEnable);
	}

	[RPC]
	public void EnableButtonsRPC(bool bEnable, bool bMenuEnable)
	{
		// The third argument is fixed at false for calls that arrive over the network.
		if(m_mapSpec != null)
			m_mapSpec.EnableButtons(bEnable, bMenuEnable, false);
	}


	/// <summary>
	/// The scene type and side enums are sent as ints and cast back in PlaySceneRPC. Money and
	/// variant travel unchanged.
	/// </summary>
	public void PlayScene(Sce_Type Sce, ARMY_SIDE As, int nMoney, int nVariante)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("PlaySceneRPC", RPCMode.OthersBuffered, (int)Sce, (int)As, nMoney, nVariante);
	}

	[RPC]
	public void PlaySceneRPC(int nSceneType, int nArmySide, int nMoney, int nVariante)
	{
		if(m_mapSpec != null)
			m_mapSpec.m_ScenePlayer.PlayScene((Sce_Type)nSceneType, (ARMY_SIDE)nArmySide, nMoney, nVariante);
	}




	public void StopScene()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("StopSceneRPC", RPCMode.OthersBuffered);
	}

	[RPC]
	public void StopSceneRPC()
	{
		if(m_mapSpec != null)
			m_mapSpec.ForceStopScene();
	}


	public void AddScenePlayerMoney(int nId)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("AddScenePlayerMoneyRPC", RPCMode.OthersBuffered, nId);
	}

	[RPC]
	public void AddScenePlayerMoneyRPC(int nId)
	{
		// Both MapSpec and its scene player must exist, or the money update is dropped.
		if(m_mapSpec != null && m_mapSpec.m_ScenePlayer != null)
			m_mapSpec.m_ScenePlayer.AddMoney(nId);
	}



	public void ShowHideShop(bool bShow, ARMY_SIDE As)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("ShowHideShopRPC", RPCMode.OthersBuffered, bShow, (int)As);
	}
	
	[RPC]
	public void ShowHideShopRPC(bool bShow, int nSide)
	{
		if(m_mapSpec != null)
		{
			ShopPopup sp = m_mapSpec.GetShopPopup();
			if(sp != null)
			{
				// The ShowHide call is made with fixed false, false and -1 arguments. Only the
				// visibility and side come from the sender.
				sp.ShowHide(bShow, false, false, -1, (ARMY_SIDE)nSide);
			}
		}
	}



	/// <summary>
	/// RPCMode.Server delivers this only to the server and does not buffer it, so a purchase
	/// request is never replayed to peers that join later.
	/// </summary>
	public void AskServerToBuy(ShopItemList ItemType)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("AskServerToBuyRPC", RPCMode.Server, (int)ItemType);
	}
	
	/// <summary>
	/// This runs on the server. The buy goes through the server's ShopPopup, so BuyItem runs
	/// against the server's state and not the requester's.
	/// </summary>
	[RPC]
	public void AskServerToBuyRPC(int nItemType)
	{
		if(m_mapSpec != null)
		{
			Debug.Log("##### AskServerToBuyRPC ");
			ShopPopup sp = m_mapSpec.GetShopPopup();
			if(sp != null)
			{
				sp.BuyItem((ShopItemList)nItemType);
			}
		}
	}




	/// <summary>
	/// This sends no identity of its own. MapSpec.AskServerAboutMyMoney on the server decides the
	/// reply, and TellClientMoney can carry that reply back.
	/// </summary>
	public void AskServerAboutMyMoney()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("AskServerAboutMyMoneyRPC", RPCMode.Server);
	}
	
	[RPC]
	public void AskServerAboutMyMoneyRPC()
	{
		if(m_mapSpec != null)
			m_mapSpec.AskServerAboutMyMoney();
	}


	/// <summary>
	/// The stock mask is passed as a plain int and reaches ShowHideClientShop unchanged.
	/// </summary>
	public void TellClientMoney(int nMoney, ARMY_SIDE nSide, int nStockMask)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("TellClientMoneyRPC", RPCMode.OthersBuffered, nMoney, (int)nSide, nStockMask);
	}
	
	[RPC]
	public void TellClientMoneyRPC(int nMoney, int nSide, int nStockMask)
	{
		if(m_mapSpec != null)
			m_mapSpec.ShowHideClientShop(nMoney, (ARMY_SIDE)nSide, nStockMask);
	}






	/// <summary>
	/// ArmyInfo cannot be sent as an RPC parameter, so its fields are flattened into ints.
	/// </summary>
	public void ShowArmyInfo(bool bShow, MapSpec.PopupArmyInfoPos PosType, ArmyInfo info)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;

		// These defaults are sent when info is null: map id -1, side 0 and zero troops. The
		// receiver always builds a non-null ArmyInfo, so a null on the sender arrives as { -1, 0,
		// 0, 0, 0 }.
		int nMapId =-1;
		int nSide = 0;
		int nInf = 0;
		int nCav = 0;
		int nArt = 0;

		if(info != null)
		{
			nMapId = info.nMapId;
			nSide = (int)info.nSide;
			nInf = info.nInf;
			nCav = info.nCav;
			nArt = info.nArt;
		}

		networkView.RPC("ShowArmyInfoRPC", RPCMode.OthersBuffered, bShow, (int)PosType, nMapId, nSide, nInf, nCav, nArt);
	}

	[RPC]
	public void ShowArmyInfoRPC(bool bShow, int PosType, int nMapId, int nSide, int nInf, int nCav, int nArt)
	{
		if(m_mapSpec != null)
		{
			// This rebuilds the ArmyInfo field by field, in the same order the sender flattened
			// it.
			ArmyInfo info = new ArmyInfo();
			info.nMapId = nMapId;
			info.nSide = (ARMY_SIDE)nSide;
			info.nInf = nInf;
			info.nCav = nCav;
			info.nArt = nArt;
			m_mapSpec.ShowArmyInfo(bShow, (MapSpec.PopupArmyInfoPos)PosType, info);
		}
	}




	public void ShowDefenderPopup(bool bFortAttack, ARMY_SIDE As)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("ShowDefenderPopupRPC", RPCMode.OthersBuffered, bFortAttack, (int)As);
	}

	[RPC]
	public void ShowDefenderPopupRPC(bool bFortAttack, int As)
	{
		if(m_mapSpec != null)
			m_mapSpec.ShowDefenderPopup(bFortAttack, (ARMY_SIDE)As);
	}


	/// <summary>
	/// When bShow is false, fChance and fValue are still sent but the receiver ignores them.
	/// </summary>
	public void ShowAttackPopup(bool bShow, ARMY_SIDE As, float fChance, float fValue)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("ShowAttackPopupRPC", RPCMode.OthersBuffered, bShow, (int)As, fChance, fValue);
	}

	[RPC]
	public void ShowAttackPopupRPC(bool bShow, int As, float fChance, float fValue)
	{
		if(m_mapSpec != null)
		{
			// Showing goes through LaunchAttackPopup with the chance and value. Hiding calls the
			// popup's ShowHide directly.
			if(bShow)
				m_mapSpec.LaunchAttackPopup((ARMY_SIDE)As, fChance, fValue);
			else
				m_mapSpec.GetAttackPopup().ShowHide(false);
		}
	}

	public void UpdateAttackInfo(float fCoeff)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("UpdateAttackInfoRPC", RPCMode.OthersBuffered, fCoeff);
	}

	[RPC]
	public void UpdateAttackInfoRPC(float fCoeff)
	{
		if(m_mapSpec != null)
			m_mapSpec.GetAttackPopup().SetAnimTime(fCoeff);
	}



	/// <summary>
	/// Unlike ShowArmyInfo, this reads info's fields with no null check, so a null info throws
	/// before anything is sent.
	/// </summary>
	public void SetEndArmyInfo(int nId, ArmyInfo info)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SetEndArmyInfoRPC", RPCMode.OthersBuffered, nId, 
		                info.nMapId, (int)info.nSide, info.nInf, info.nCav, info.nArt);
	}

	[RPC]
	public void SetEndArmyInfoRPC(int nId, int nMapId, int nSide, int nInf, int nCav, int nArt)
	{
		if(m_mapSpec != null)
		{
			ArmyInfo info = new ArmyInfo();
			info.nMapId = nMapId;
			info.nSide = (ARMY_SIDE)nSide;
			info.nInf = nInf;
			info.nCav = nCav;
			info.nArt = nArt;
			m_mapSpec.SetEndArmyInfo(nId, info);
		}
	}


	public void SetArmyInfoResultAnim(int nId, int nAnim)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SetArmyInfoResultAnimRPC", RPCMode.OthersBuffered, nId, nAnim);
	}

	[RPC]
	public void SetArmyInfoResultAnimRPC(int nId, int nAnim)
	{
		// The int is cast back to ArmyInfoPopup.BattleResult, so the sender's nAnim is expected to
		// be one of that enum's values.
		if(m_mapSpec != null)
			m_mapSpec.SetArmyInfoResultAnim(nId, (ArmyInfoPopup.BattleResult)nAnim);
	}



	public void UpdateArmyInfoAnim(int nId, float fCoeff)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("UpdateArmyInfoAnimRPC", RPCMode.OthersBuffered, nId, fCoeff);
	}

	[RPC]
	public void UpdateArmyInfoAnimRPC(int nId, float fCoeff)
	{
		if(m_mapSpec != null)
			m_mapSpec.UpdateArmyInfoAnim(nId, fCoeff);
	}



	/// <summary>
	/// Vector2 is not an RPC parameter type, so the position is split into its x and y floats.
	/// InitMapEventRPC rebuilds the vector.
	/// </summary>
	public void InitMapEvent(ARMY_SIDE As, int EventId, int nMapEventId, Vector2 vPos)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("InitMapEventRPC", RPCMode.OthersBuffered, (int)As, EventId, nMapEventId, vPos.x, vPos.y);
	}

	[RPC]
	public void InitMapEventRPC(int nAs, int EventId, int nMapEventId, float vPosX, float vPosY)
	{
		if(m_mapSpec != null)
			m_mapSpec.InitMapEvent((ARMY_SIDE)nAs, EventId, nMapEventId, new Vector2(vPosX, vPosY));
	}


	public void PlayMapEvent(bool bLoop)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("PlayMapEventRPC", RPCMode.OthersBuffered, bLoop);
	}

	[RPC]
	public void PlayMapEventRPC(bool bLoop)
	{
		if(m_mapSpec != null)
			m_mapSpec.PlayMapEvent(bLoop);
	}



	public void StopMapEvent()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("StopMapEventRPC", RPCMode.OthersBuffered);
	}

	[RPC]
	public void StopMapEventRPC()
	{
		if(m_mapSpec != null)
			m_mapSpec.StopMapEvent();
	}



	/// <summary>
	/// The sprite animation is addressed by the object's viewID. AllBuffered plays it on the sender
	/// too, and on any peer that joins later.
	/// </summary>
	public void PlayPsAnim(GameObject obj, int nAnim)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		NetworkView cm = obj.GetComponent<NetworkView>();
		if (cm != null) {
			networkView.RPC("PlayPsAnimRPC", RPCMode.AllBuffered, cm.viewID, nAnim);
		}
	}
	
	[RPC]
	private void PlayPsAnimRPC(NetworkViewID ID, int nAnim)
	{
		NetworkView cm = NetworkView.Find(ID);
		if (cm) {
			// This looks for the PackedSprite on the object itself only, not on its children. If
			// none is found, nothing plays.
			PackedSprite sp = cm.gameObject.GetComponent<PackedSprite>();
			if(sp != null)
			{
				sp.PlayAnim(nAnim);
			}
		}
	}


	public void AddBlinkButton(string sName)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("AddBlinkButtonRPC", RPCMode.OthersBuffered, sName);
	}
	
	[RPC]
	private void AddBlinkButtonRPC(string sName)
	{
		// The name sent with the call is not used here. The receiver always adds the skip button.
		if(m_mapSpec != null)
			m_mapSpec.AddBlinkButton(m_mapSpec.m_SkipButton);
	}

	public void RemoveBlinkButton(string sName)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("RemoveBlinkButtonRPC", RPCMode.OthersBuffered, sName);
	}
	
	[RPC]
	private void RemoveBlinkButtonRPC(string sName)
	{
		// As in AddBlinkButtonRPC, the name is not used, and the skip button is the one removed.
		if(m_mapSpec != null)
			m_mapSpec.RemoveBlinkButton(m_mapSpec.m_SkipButton);
	}




	/// <summary>
	/// The side is already an int here, so only the shop item enum needs to be converted.
	/// </summary>
	public void AddBonusInfo(int nSide, ShopItemList Si)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("AddBonusInfoRPC", RPCMode.OthersBuffered, nSide, (int)Si);
	}
	
	[RPC]
	private void AddBonusInfoRPC(int nSide, int nShop)
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.AddBonusInfo(nSide, (ShopItemList)nShop);
		}
	}




	public void UseBonusInfo(int nSide, ShopItemList Si)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("UseBonusInfoRPC", RPCMode.OthersBuffered, nSide, (int)Si);
	}
	
	[RPC]
	private void UseBonusInfoRPC(int nSide, int nShop)
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.UseBonusInfo(nSide, (ShopItemList)nShop);
		}
	}




	/// <summary>
	/// The mask is forwarded as a plain int to MapSpec.UpdateItemInfo, which interprets its bits.
	/// </summary>
	public void SetItemInfos(int nMask)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("SetItemInfosRPC", RPCMode.OthersBuffered, nMask);
	}
	
	[RPC]
	private void SetItemInfosRPC(int nMask)
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.UpdateItemInfo(nMask);
		}
	}



	public void DisableMapEvent(int nMask)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("DisableMapEventRPC", RPCMode.OthersBuffered, nMask);
	}

	[RPC]
	private void DisableMapEventRPC(int nMask)
	{
		if(m_mapSpec != null)
			m_mapSpec.DisableMapEvent(nMask);
	}




	public void SetItemBlinking(ShopItemList Si)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SetItemBlinkingRPC", RPCMode.OthersBuffered, (int)Si);
	}
	
	[RPC]
	private void SetItemBlinkingRPC(int Si)
	{
		if(m_mapSpec != null)
		{
			ShopPopup sp = m_mapSpec.GetShopPopup();
			if(sp != null)
			{
				sp.SetItemBlinking((ShopItemList)Si);
			}
		}
	}




	/// <summary>
	/// The ID is resolved on the receiving peer. If this peer has no view with that ID, the call is
	/// dropped.
	/// </summary>
	public void SetParentCamera(NetworkViewID ID)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("SetParentCameraRPC", RPCMode.OthersBuffered, ID);
	}
	
	[RPC]
	private void SetParentCameraRPC(NetworkViewID ID)
	{
		NetworkView cm = NetworkView.Find(ID);
		if (cm != null)
		{
			if(m_mapSpec != null)
			{
				m_mapSpec.SetParentCamera(cm.gameObject);
			}
		}
	}





	public void SetParentMap(NetworkViewID ID)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("SetParentMapRPC", RPCMode.OthersBuffered, ID);
	}
	
	[RPC]
	private void SetParentMapRPC(NetworkViewID ID)
	{
		NetworkView cm = NetworkView.Find(ID);
		if (cm != null)
		{
			if(m_mapSpec != null)
			{
				m_mapSpec.SetParentMap(cm.gameObject);
			}
		}
	}


	public void SetBattleMapId(int nId)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("SetBattleMapIdRPC", RPCMode.OthersBuffered, nId);
	}
	
	/// <summary>
	/// This writes straight to the game context and does not need MapSpec, so it works even before
	/// a map controller is assigned.
	/// </summary>
	[RPC]
	private void SetBattleMapIdRPC(int nId)
	{
		GameSingleton.Instance.gameContext.BattleMapId = nId;
	}





	public void SetFortInfo(ARMY_SIDE AttackerSide, bool bDebugLaunch)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("SetFortInfoRPC", RPCMode.OthersBuffered, (int)AttackerSide, bDebugLaunch);
	}
	
	/// <summary>
	/// Both this and SetAttInfoRPC overwrite the same shared m_bIsDebugLaunch flag, so whichever
	/// arrives last wins. The attacker side goes into separate fort and train info.
	/// </summary>
	[RPC]
	private void SetFortInfoRPC(int nSide, bool bDebug)
	{
		GameContext gc = GameSingleton.Instance.gameContext;
		gc.m_FortInfo.AttackerSide = (ARMY_SIDE)nSide;
		gc.m_bIsDebugLaunch = bDebug;
	}




	public void SetAttInfo(ARMY_SIDE AttackerSide, bool bDebugLaunch)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("SetAttInfoRPC", RPCMode.OthersBuffered, (int)AttackerSide, bDebugLaunch);
	}
	
	[RPC]
	private void SetAttInfoRPC(int nSide, bool bDebug)
	{
		GameContext gc = GameSingleton.Instance.gameContext;
		gc.m_TrainInfo.AttackerSide = (ARMY_SIDE)nSide;
		gc.m_bIsDebugLaunch = bDebug;
	}





	public void SetEndParamters(bool bIsWin, ARMY_SIDE As, GameDifficulty Diff, int nMonths)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("SetEndParamtersRPC", RPCMode.OthersBuffered, bIsWin, (int)As, (int)Diff, nMonths);
	}
	
	/// <summary>
	/// This fills the game context's end info from four separate arguments. The side and difficulty
	/// enums are cast back from ints.
	/// </summary>
	[RPC]
	public void SetEndParamtersRPC(bool bIsWin, int As, int Diff, int nMonths)
	{
		GameContext gc = GameSingleton.Instance.gameContext;
		gc.m_EndInfo.bIsWin = bIsWin;
		gc.m_EndInfo.ArmySide = (ARMY_SIDE)As;
		gc.m_EndInfo.Diff = (GameDifficulty)Diff;
		gc.m_EndInfo.nMonths = nMonths;
	}




	public void PlaySceSound(int nSndId, bool bLoop, int nChannel)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;

		networkView.RPC("PlaySceSoundRPC", RPCMode.OthersBuffered, nSndId, bLoop, nChannel);
	}

	[RPC]
	public void PlaySceSoundRPC(int nSndId, bool bLoop, int nChannel)
	{
		// This uses m_ScenePlayer without a null check. Only MapSpec itself is checked.
		if(m_mapSpec != null)
			m_mapSpec.m_ScenePlayer.PlaySound(nSndId, bLoop, nChannel);
	}



	public void StopSceSound(int nSndId)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		
		networkView.RPC("StopSceSoundRPC", RPCMode.OthersBuffered, nSndId);
	}
	
	[RPC]
	public void StopSceSoundRPC(int nSndId)
	{
		if(m_mapSpec != null)
			m_mapSpec.m_ScenePlayer.StopSound(nSndId);
	}




	public void ShowItemHelp(ShopItemList ItemType)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("ShowItemHelpRPC", RPCMode.OthersBuffered, (int)ItemType);
	}
	
	[RPC]
	public void ShowItemHelpRPC(int nItemType)
	{
		if(m_mapSpec != null)
			m_mapSpec.ShowItemHelp((ShopItemList)nItemType);
	}





	public void OpenMenu()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("OpenMenuRPC", RPCMode.OthersBuffered);
	}
	
	[RPC]
	public void OpenMenuRPC()
	{
		if(m_mapSpec != null)
			m_mapSpec.OpenMenu(false);
	}


	public void OnTuto()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("OnTutoRPC", RPCMode.OthersBuffered);
	}
	
	[RPC]
	public void OnTutoRPC()
	{
		if(m_mapSpec != null)
			m_mapSpec.OnTuto();
	}



	public void OnMenuQuit()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("OnMenuQuitRPC", RPCMode.OthersBuffered);
	}
	
	[RPC]
	public void OnMenuQuitRPC()
	{
		if(m_mapSpec != null)
		{
			m_mapSpec.m_MenuPopup.OnMenuQuit();
		}
	}


	public void OnMenuOptions()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("OnMenuOptionsRPC", RPCMode.OthersBuffered);
	}
	
	[RPC]
	public void OnMenuOptionsRPC()
	{
		// Options are opened with a null argument for calls that arrive over the network.
		if(m_mapSpec != null)
			m_mapSpec.m_MenuPopup.OnOptions(null);
	}



	public void OnMenuResume()
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("OnMenuResumeRPC", RPCMode.OthersBuffered);
	}
	
	[RPC]
	public void OnMenuResumeRPC()
	{
		if(m_mapSpec != null)
			m_mapSpec.Resume();
	}




	public void SetShopScrollPosition(float fScrollValue)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SetShopScrollPositionRPC", RPCMode.OthersBuffered, fScrollValue);
	}
	
	[RPC]
	public void SetShopScrollPositionRPC(float fScrollValue)
	{
		// GetShopPopup's result is used directly here, unlike ShowHideShopRPC, which checks it for
		// null.
		if(m_mapSpec != null)
			m_mapSpec.GetShopPopup().SetScrollPosition(fScrollValue);
	}




	/// <summary>
	/// Vector3 is a legal RPC type, so scale and move are sent whole. Because the call is buffered,
	/// a late joiner replays every pinch step in order, not just the last one.
	/// </summary>
	public void SendPinchValues(Vector3 vScale, Vector3 vMove)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("SendPinchValuesRPC", RPCMode.OthersBuffered, vScale, vMove);
	}
	
	[RPC]
	public void SendPinchValuesRPC(Vector3 vScale, Vector3 vMove)
	{
		// If either MapSpec or its pinch manager is missing, the pinch values are dropped.
		if(m_mapSpec != null && m_mapSpec.m_PinchManager != null)
			m_mapSpec.m_PinchManager.SetPinchValue(vScale, vMove);
	}




	/// <summary>
	/// The treasure setup travels as one opaque string. TreasureMng.Init on each receiving peer
	/// parses it.
	/// </summary>
	public void InitTreasure(string sInit)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("InitTreasureRPC", RPCMode.OthersBuffered, sInit);
	}
	
	[RPC]
	public void InitTreasureRPC(string sInit)
	{
		if(m_mapSpec != null && m_mapSpec.TreasureMng != null)
			m_mapSpec.TreasureMng.Init(sInit);
	}
	



	public void DeleteTreasure(int nMapId)
	{
		if (! GameSingleton.Instance.m_bIsOnlineGame)
			return;
		networkView.RPC("DeleteTreasureRPC", RPCMode.OthersBuffered, nMapId);
	}
	
	/// <summary>
	/// This removes a treasure by map id, but only when the treasure manager exists on this peer.
	/// </summary>
	[RPC]
	public void DeleteTreasureRPC(int nMapId)
	{
		if(m_mapSpec != null && m_mapSpec.TreasureMng != null)
			m_mapSpec.TreasureMng.DeleteTreasure(nMapId);
	}
}
