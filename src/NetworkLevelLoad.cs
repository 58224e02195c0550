/*
 * Relays multiplayer events over a legacy Unity NetworkView: buffered level loads with per-level
 * view-ID prefixes, disconnect and connection-failure handling, and mirroring of popups,
 * animations, sound effects, achievements and in-app screens to other peers. Most public methods
 * only call networkView.RPC with the name of a matching ...RPC method. Enums are cast to int for
 * transport and cast back on arrival, and the receiver forwards the call to
 * GameSingleton.Instance. Many senders do nothing when m_bIsOnlineGame is false. LoadLevel pauses
 * incoming messages and group-0 sending while the scene changes, then sends OnNetworkLoadedLevel
 * to every Transform.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Every method here sends or receives through networkView, so the component must be present on
/// this object.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class NetworkLevelLoad : MonoBehaviour
{
	/// <summary>
	/// Group 1 keeps level-load and popup RPCs apart from gameplay traffic on group 0, so LoadLevel
	/// can switch off group-0 sending without blocking itself.
	/// </summary>
	void Awake() {
		// Network level loading is done in a separate channel.
		networkView.group = 1;
	}

	/// <summary>
	/// Prefix of the most recent load, updated on every peer inside LoadLevel; a new load sends it
	/// plus one, so after prefix 3 the next scene gets 4.
	/// </summary>
	int lastLevelPrefix = 0;
	
	public void StartLevel( string sLevelName ){
		// Buffered RPCs in both groups are cleared first, so a peer joining later replays only
		// this LoadLevel and not earlier loads or popup calls sent on this view.
		Network.RemoveRPCsInGroup(0);
		Network.RemoveRPCsInGroup(1);
		// AllBuffered also runs the RPC locally, so the caller loads the level through the same
		// path as the other peers.
		networkView.RPC( "LoadLevel", RPCMode.AllBuffered, sLevelName, lastLevelPrefix + 1 );
	}
	
	/// <summary>
	/// Same steps as StartLevel, with the scene name fixed to "Map".
	/// </summary>
	public void StartMultiGame(){
		Network.RemoveRPCsInGroup(0);
		Network.RemoveRPCsInGroup(1);
		networkView.RPC( "LoadLevel", RPCMode.AllBuffered, "Map", lastLevelPrefix + 1 );
	}
	
	/// <summary>
	/// Runs as a coroutine on every peer, and on late joiners when the buffer is replayed.
	/// </summary>
	[RPC] IEnumerator LoadLevel(string level, int levelPrefix)
	{
		Debug.Log("Loading level " + level + " with prefix " + levelPrefix);
	    lastLevelPrefix = levelPrefix;
		
		// There is no reason to send any more data over the network on the default channel,
		// because we are about to load the level, thus all those objects will get deleted anyway
		Network.SetSendingEnabled(0, false);	

		// We need to stop receiving because first the level must be loaded.
		// Once the level is loaded, rpc's and other state update attached to objects in the level are allowed to fire
		Network.isMessageQueueRunning = false;
		
		// All network views loaded from a level will get a prefix into their NetworkViewID.
		// This will prevent old updates from clients leaking into a newly created scene.
		Network.SetLevelPrefix(levelPrefix);
		
		// All message and sending switches above must be set before this call, or updates for the
		// old scene could reach the new one.
		GameSingleton.Instance.LoadScene(level);
		
		// Two frames and then 0.2 seconds pass before queued messages resume, so RPCs and state
		// updates aimed at the new level arrive after its objects exist.
		yield return null;
		yield return null;
		yield return new WaitForSeconds(0.2f);

		// Allow receiving data again
		Network.isMessageQueueRunning = true;
	    // Now the level has been loaded and we can start sending out data to clients
	    Network.SetSendingEnabled(0, true);
		
		// Notify our objects that the level and the network is ready
		Transform[] TransformArray = FindObjectsOfType(typeof(Transform)) as Transform[];
		// DontRequireReceiver lets objects without an OnNetworkLoadedLevel method be skipped
		// without an error.
		for (int i = 0; i < TransformArray.Length; i++)
	        TransformArray[i].SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Unity callback on the server after it disconnects and on a client that loses or closes its
	/// link; only the server wipes its save here, a client only logs the reason.
	/// </summary>
	void OnDisconnectedFromServer(NetworkDisconnection info) {
		GameSingleton Singleton = GameSingleton.Instance;
		
		if (Network.isServer){
			Singleton.CleanSaveWithDisconnect();
			Debug.Log("Local server connection disconnected");
		}else{
			if (info == NetworkDisconnection.LostConnection){
				Debug.Log("Lost connection to the server");
			}
			else{
				Debug.Log("Successfully diconnected from the server" + info);
			}
		}
		
		// Both roles then drop the client flag, mark the game dirty, clear online state and show
		// the lost-connection popup.
		Singleton.m_bClientGame = false;
		Singleton.m_bDirtyGame = true;
		
		Singleton.CleanOnlineDisconnect();
		
		Debug.Log("## OnDisconnectedFromServer : " + Singleton.m_bIsOnlineGame);
		ShowLoseConnection();
	}
	
	/// <summary>
	/// Button callback for the lost-connection popup: hides the popup, clears the dirty flag and
	/// returns to the Title scene.
	/// </summary>
	void OnBackToMainMenu(){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.m_bDirtyGame = false;
		Singleton.ShowInfoText(false, null, "", 0);
		
		Application.LoadLevel("Title");
	}
	
	void ShowLoseConnection(){
		GameSingleton Singleton = GameSingleton.Instance;
		// No popup while the Ending scene is loaded.
		if (Application.loadedLevelName != "Ending"){
			Singleton.ShowInfoText(true, OnBackToMainMenu, "Multi_ConnectLoose", 1);
		}
	}
	
	/// <summary>
	/// Server callback: the leaving player's buffered RPCs are removed so new joiners don't replay
	/// them, then the UDP server is disconnected and the popup shown.
	/// </summary>
	void OnPlayerDisconnected( NetworkPlayer player ) {
		Debug.Log("Clean up after player " + player);
		Network.RemoveRPCs(player);
	
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.m_UDPServer.Disconnect();
		ShowLoseConnection();
	}
	
	void OnServerInitialized() {
		Debug.Log("Server initialized and ready");
	}
	
	// ================================================================================================
	// Info popup
	// ================================================================================================
	public void ShowInfoText( bool bIsShow, string sTxtId, int nPopupMask ){
		// OthersBuffered does not run locally, so the caller must update its own screen; buffering
		// makes a peer joining later replay the popup.
		networkView.RPC("ShowInfoTextRPC", RPCMode.OthersBuffered, bIsShow, sTxtId, nPopupMask);
	}
	
	[RPC]
	public void ShowInfoTextRPC( bool bIsShow, string sTxtId, int nPopupMask ){
		GameSingleton Singleton = GameSingleton.Instance;
		// The sender's button callback cannot cross the network, so the receiver shows the popup
		// with a null callback.
		Singleton.ShowInfoText(bIsShow, null, sTxtId, nPopupMask);
	}
	
	public void SetInfoTextAlignement( int nAlign ){
		networkView.RPC("SetInfoTextAlignementRPC", RPCMode.OthersBuffered, nAlign);
	}
	
	[RPC]
	public void SetInfoTextAlignementRPC( int nAlign ){
		GameSingleton Singleton = GameSingleton.Instance;
		// The int must be a value of SpriteText.Alignment_Type, as cast here.
		Singleton.infoPopup.SetTextAlignement((SpriteText.Alignment_Type)nAlign);
	}
	
	public void ChangeInfoPopupBtnText( string sTxtId, int nBtnId ){
		networkView.RPC("ChangeInfoPopupBtnTextRPC", RPCMode.OthersBuffered, sTxtId, nBtnId);
	}
	
	[RPC]
	public void ChangeInfoPopupBtnTextRPC( string sTxtId, int nBtnId ){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.infoPopup.ChangeBtnText(sTxtId, nBtnId);
	}
	
	public void ShowYesNoPopup(bool bIsShow, string sTxt, int nPopupMask){
		networkView.RPC("ShowYesNoPopupRPC", RPCMode.OthersBuffered, bIsShow, sTxt, nPopupMask);
	}
	
	[RPC]
	public void ShowYesNoPopupRPC(bool bIsShow, string sTxt, int nPopupMask){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.ShowYesNoPopup(bIsShow, sTxt, null, null, nPopupMask);
	}
	
	// ================================================================================================
	// Client and server connect to the info popup
	public void AddOnePopupPress( bool bConfirm ){
		// Only the server receives presses; clients and server both report each confirm or cancel
		// through this call.
		networkView.RPC("AddOnePopupPressRPC", RPCMode.Server, bConfirm);
	}
	
	[RPC]
	public void AddOnePopupPressRPC( bool bConfirm ){
		GameSingleton Singleton = GameSingleton.Instance;
		// The server tallies the press; the second argument is false for presses arriving through
		// this RPC.
		Singleton.ServerCheckOnePressOnInfoPopup(bConfirm, false);
	}
	
	// ================================================================================================
	// Help popup
	public void ShowHelpPopup( bool bIsShow, SceneFrom Sce, bool bQuitEnable ){
		// SceneFrom travels as an int and is cast back in ShowHelpPopupRPC.
		networkView.RPC("ShowHelpPopupRPC", RPCMode.OthersBuffered, bIsShow, (int)Sce, bQuitEnable);
	}
	
	[RPC]
	public void ShowHelpPopupRPC( bool bIsShow, int sce, bool bQuitEnable ){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.ShowHelp(bIsShow, (SceneFrom)sce, null, bQuitEnable);
	}
	
	public void ShowTuto( bool bIsShow, SceneFrom Sce, int nChar, ARMY_SIDE As ){
		// Both enums are sent as ints, in the order ShowTutoRPC reads them.
		networkView.RPC("ShowTutoRPC", RPCMode.OthersBuffered, bIsShow, (int)Sce, nChar, (int)As);
	}
	
	[RPC]
	public void ShowTutoRPC( bool bIsShow, int sce, int nChar, int nAs ){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.ShowTuto(bIsShow, (SceneFrom)sce, null, nChar, (ARMY_SIDE)nAs);
	}
	
	public void AddOneHelpPopupPress( bool bConfirm ){
		// Like AddOnePopupPress, but tallied for the help popup.
		networkView.RPC("AddOneHelpPopupPressRPC", RPCMode.Server, bConfirm);
	}
	
	[RPC]
	public void AddOneHelpPopupPressRPC(bool bConfirm){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.ServerCheckOnePressOnHelpPopup(bConfirm, false);
	}
	
	// ================================================================================================
	public void PlayPsAnim(GameObject obj, int nAnim){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		// Only objects with a NetworkView can be named across peers; others are skipped and
		// nothing is sent.
		NetworkView MainView = obj.GetComponent<NetworkView>();
		if (MainView != null)
			networkView.RPC("PlayPsAnimRPC", RPCMode.AllBuffered, MainView.viewID, nAnim);
	}
	
	[RPC]
	void PlayPsAnimRPC( NetworkViewID ID, int nAnim ){
		// The view is looked up by ID on each peer, including the sender under AllBuffered; a
		// missing view or a missing PackedSprite does nothing.
		NetworkView MainView = NetworkView.Find(ID);
		
		if (MainView){
			PackedSprite Anim  = MainView.gameObject.GetComponent<PackedSprite>();
			if (Anim != null)
				Anim.PlayAnim(nAnim);
		}
	}
	
	// ================================================================================================
	public void SetInfoMultiClick( bool bHelpPopup ){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		networkView.RPC("SetInfoMultiClickRPC", RPCMode.OthersBuffered, bHelpPopup);
	}
	
	[RPC]
	public void SetInfoMultiClickRPC( bool bHelpPopup ){
		GameSingleton Singleton = GameSingleton.Instance;
		// For the help case the TUTO option picks the tutorial popup over the help popup;
		// otherwise the info popup is used, and all three receive false.
		if (bHelpPopup){
			if (Singleton.m_GameSetting.IsOptions("TUTO"))
				Singleton.tutoPopup.ShowMultiInfo(false);
			else
				Singleton.helpPopup.ShowMultiInfo(false);
		}else{
			Singleton.infoPopup.ShowMultiInfo(false);
		}
	}
	
	// ================================================================================================
	public void SendAchievement( GameCenterAchievement Ach, int nCount ){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		networkView.RPC("SendAchievementRPC", RPCMode.OthersBuffered, (int)Ach, nCount);
	}
	
	[RPC]
	void SendAchievementRPC( int nAch, int nCount ){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.AddAchievement((GameCenterAchievement)nAch, nCount);
	}
	
	// ================================================================================================
	public void StopMapSfx( int nChannel ){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		networkView.RPC("StopMapSfxRPC", RPCMode.OthersBuffered, nChannel);
	}
	
	[RPC]
	void StopMapSfxRPC( int nChannel ){
		MapSpec.StopSfx(nChannel);
	}
	
	// ================================================================================================
	public void PlayMapSfx( int nId, bool bLoop, int nChannel ){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		networkView.RPC("PlayMapSfxRPC", RPCMode.OthersBuffered, nId, bLoop, nChannel);
	}
	
	[RPC]
	void PlayMapSfxRPC( int nId, bool bLoop, int nChannel ){
		MapSpec.PlaySfx((MapAudio)nId, bLoop, nChannel);
	}
	
	// ================================================================================================
	// Set the first unit created by client to train only to the main camera
	public void SetChildrenToMainCamera( NetworkViewID ID  ){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		networkView.RPC("SetChildrenToMainCameraRPC", RPCMode.OthersBuffered, ID);
	}
	
	[RPC]
	void SetChildrenToMainCameraRPC( NetworkViewID ID ){
		NetworkView MainView = NetworkView.Find(ID);
		
		if (MainView != null){
			// The camera is found by the object name "Main Camera"; making it the parent makes the
			// unit follow the camera.
			GameObject MainCamera = GameObject.Find("Main Camera");
			if (MainCamera != null){
				MainView.gameObject.transform.parent = MainCamera.transform;
			}
		}
	}
	
	// ================================================================================================
	public void SendClientFreemiumState(){
		// The log runs before the online check, so it appears in offline games too.
		Debug.Log("##### SendClientFreemiumState : " + GameSingleton.IsFreemiumVersion());
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		networkView.RPC("SendClientFreemiumStateRPC", RPCMode.OthersBuffered, GameSingleton.IsFreemiumVersion());
	}
	
	[RPC]
	void SendClientFreemiumStateRPC(bool bIsFreemium){
		Debug.Log("##### SendClientFreemiumStateRPC : " + bIsFreemium);
		
		// Stores the other peer's freemium flag in the shared game context.
		GameContext Context = GameSingleton.Instance.gameContext;
		Context.m_NetInfo.SetClientFreemium(bIsFreemium);
	}
	
	/// <summary>
	/// Client callback when a connection attempt fails: clears the client flag, stops the UDP
	/// server and shows a popup whose button runs OnConnectionFailPress.
	/// </summary>
	void OnFailedToConnect(NetworkConnectionError error) {
		Debug.Log("Could not connect to server: " + error);	
		
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.m_bClientGame = false;
		Singleton.m_UDPServer.Disconnect();
		Singleton.ShowInfoText(true, OnConnectionFailPress, "str_ConnectionFail", 1);
	}
	
	public void OnConnectionFailPress(){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.ShowInfoText(false, null, "", 0);
		// Hides the popup and calls Join again; each further failure brings the popup back, so the
		// player can keep retrying.
		Singleton.m_UDPServer.Join();
	}
	
	
	// ================================================================================================
	// Start In app pressed : all clients must show popup
	public void OpenInAppPopup( bool bCancelAccept ){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		// Peers show the in-app popup with the same bCancelAccept value as the caller.
		networkView.RPC("OpenInAppPopupRPC", RPCMode.OthersBuffered, bCancelAccept);
	}
	
	[RPC]
	void OpenInAppPopupRPC( bool bCancelAccept ){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.OpenInAppPopup(bCancelAccept);
	}
	
	// ================================================================================================
	// InApp is clos reset the Screen
	public void SendInAppPopupClose(){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		// Peers reset their screen through OnClientInAppClose when the caller's in-app popup
		// closes.
		networkView.RPC("SendInAppPopupCloseRPC", RPCMode.OthersBuffered);
	}
	
	[RPC]
	void SendInAppPopupCloseRPC(){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.OnClientInAppClose();
	}
	
	// ================================================================================================
	// Send tempo display to all clients
	public void ShowTempoPopup( string sTxtId, float fTime, bool bIsAd, int nAlign ){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		// The alignment travels as an int and is cast back to FreePopupTempo.PopupAlign.
		networkView.RPC("ShowTempoPopupRPC", RPCMode.OthersBuffered, sTxtId, fTime, bIsAd, nAlign);
	}
	
	[RPC]
	void ShowTempoPopupRPC( string sTxtId, float fTime, bool bIsAd, int nAlign ){
		GameSingleton Singleton = GameSingleton.Instance;
		// A null callback is passed, so a peer's timed popup runs no sender-side action.
		Singleton.m_FreeManager.ShowTempoPopup(sTxtId, fTime, null, bIsAd, (FreePopupTempo.PopupAlign)nAlign);
	}
	
	// ================================================================================================
	// Server receive return from In App : send this to client
	public void OnInAppTempoReturnCbk( bool bEnd ){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		// Forwards the server's in-app result flag to the peers' free manager.
		networkView.RPC("OnInAppTempoReturnCbkRPC", RPCMode.OthersBuffered, bEnd);
	}
	
	[RPC]
	void OnInAppTempoReturnCbkRPC( bool bEnd ){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.m_FreeManager.OnInAppTempoReturnCbk(bEnd);
	}
	
	// ================================================================================================
	// Server receive return from In App : send this to client
	public void OnInAppTempoBtnCbk(){
		if (!GameSingleton.Instance.m_bIsOnlineGame) return;
		// No arguments are sent; peers run their own OnInAppTempoBtnCbk.
		networkView.RPC("OnInAppTempoBtnCbkRPC", RPCMode.OthersBuffered);
	}
	
	[RPC]
	void OnInAppTempoBtnCbkRPC(){
		GameSingleton Singleton = GameSingleton.Instance;
		Singleton.m_FreeManager.OnInAppTempoBtnCbk();
	}
}
