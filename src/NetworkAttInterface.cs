/*
 * Relays game events between the two peers of an online match through Unity's legacy networking
 * RPCs. Each public sender returns early in offline games, otherwise calls networkView.RPC with
 * the name of a matching [RPC] receiver, and that receiver forwards the arguments to the
 * ATT_Engine in m_Att. Setup is a handshake: SendServeurImReady first, then the wagon and enemy
 * strings, whose receiver confirms with SendServeurTrainIsOk. Most senders use OthersBuffered, so
 * the call runs only on the other peer and is stored for replay to players who connect later.
 */
using UnityEngine;

public class NetworkAttInterface : MonoBehaviour {
	/// <summary>
	/// Every receiver tests this field, so while it is null incoming calls are dropped rather than
	/// queued; buffered calls are not replayed once it is set.
	/// </summary>
	public ATT_Engine m_Att = null;

	/// <summary>
	/// Dispatch is by the string name, so each RPC name passed below must match its receiver
	/// exactly; a renamed receiver without the string changed fails only at runtime.
	/// </summary>
	public void SendServeurImReady()
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Because this is AllBuffered, the sender runs the receiver too, so whichever peer sends
		// it, the server side ends up in InitAtt and the client side in SetNetInitialized.
		networkView.RPC("SendServeurImReadyRPC", RPCMode.AllBuffered);
	}

	[RPC]
	public void SendServeurImReadyRPC()
	{
		// The branch depends only on which role this machine holds, not on who sent the call.
		if(GameSingleton.Instance.m_UDPServer.IsServer())
		{
			if(m_Att != null)
				m_Att.InitAtt();
		}
		else
		{
			if(m_Att != null)
				m_Att.SetNetInitialized();
		}
	}


	public void SendServeurTrainIsOk()
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// AllBuffered, so the sender's own engine also runs InitWhenTrainIsReady, not only the
		// peer's.
		networkView.RPC("SendServeurTrainIsOkRPC", RPCMode.AllBuffered);
	}
	
	[RPC]
	public void SendServeurTrainIsOkRPC()
	{
		if(m_Att != null)
			m_Att.InitWhenTrainIsReady();
	}


	public void SendTrainMove(float fX,float fDeltaY)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Unlike the other senders this is unbuffered Others, so a peer that connects later
		// receives no backlog of train moves, only moves sent while it is present.
		networkView.RPC("SendTrainMoveRPC", RPCMode.Others, fX, fDeltaY);
	}

	[RPC]
	public void SendTrainMoveRPC(float fX,float fDeltaY)
	{
		if(m_Att != null)
			m_Att.MoveTrain(fX, fDeltaY);
	}


	public void SendWagonsAndEnnemies(string sWg,string sEn)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// OthersBuffered means the sending peer does not build its own train here; only the
		// receiver runs the three init steps and the confirmation.
		networkView.RPC("SendWagonsAndEnnemiesRPC", RPCMode.OthersBuffered, sWg, sEn );
	}
	[RPC]
	public void SendWagonsAndEnnemiesRPC(string sWg,string sEn)
	{
		if(m_Att != null)
		{
			// Wagons are set up, then enemies, then InitStuff, all before the confirmation below
			// is sent.
			m_Att.InitWagons(sWg);
			m_Att.InitEnemies(sEn);
			m_Att.InitStuff();

			// The receiving peer confirms the train is built. Because that confirmation is
			// AllBuffered, both sides run InitWhenTrainIsReady after this point.
			SendServeurTrainIsOk();
		}
	}
	
	public void SendbulletsCounts(int nBulletCount)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Buffered, so every count sent is stored and replayed in sending order to a peer
		// connecting later.
		networkView.RPC("SendbulletsCountsRPC", RPCMode.OthersBuffered, nBulletCount );
	}
	[RPC]
	public void SendbulletsCountsRPC(int nBulletCount)
	{
		if(m_Att != null)
		{
			m_Att.SetBulletsCounts(nBulletCount);
		}
	}
	public void SetEnemyCount(int nEnemyCount)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("SetEnemyCountRPC", RPCMode.OthersBuffered, nEnemyCount );
	}
	[RPC]
	public void SetEnemyCountRPC(int nEnemyCount)
	{
		if(m_Att != null)
		{
			m_Att.SetEnemyCount(nEnemyCount);
		}
	}
	public void SetPlayerLife(int nLife,float fNewSpeed)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("SetPlayerLifeRPC", RPCMode.OthersBuffered, nLife, fNewSpeed );
	}
	[RPC]
	public void SetPlayerLifeRPC(int nLife,float fNewSpeed)
	{
		if(m_Att != null)
		{
			// The false flag is passed as a fixed value on the receiving side; the sender's life
			// and speed arrive unchanged.
			m_Att.UpdateHeartLifes(nLife,fNewSpeed,false);
		}
	}
	public void LaunchObstacle(int nId,int nType, float fPosX)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("LaunchObstacleRPC", RPCMode.OthersBuffered, nId, nType, fPosX );
	}
	[RPC]
	public void LaunchObstacleRPC(int nId,int nType, float fPosX)
	{
		if(m_Att != null)
		{
			m_Att.LaunchObstacle(nId, nType, fPosX);
		}
	}
	public void UpdateObstaclePos(int nId,Vector3 vPos)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Each position update is buffered as well, so a late peer replays every stored update for
		// the id in order.
		networkView.RPC("UpdateObstaclePosRPC", RPCMode.OthersBuffered, nId, vPos );
	}
	[RPC]
	public void UpdateObstaclePosRPC(int nId,Vector3 vPos)
	{
		if(m_Att != null)
		{
			m_Att.UpdateObstaclePos(nId, vPos);
		}
	}
	public void ShootAtPosition(Vector2 vPos)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Legacy RPC parameters accept Vector3 but not Vector2, so the point is widened with z 0;
		// for example (3.5, 2) arrives as (3.5, 2, 0).
		networkView.RPC("ShootAtPositionRPC", RPCMode.OthersBuffered, new Vector3(vPos.x,vPos.y,0) );
	}
	[RPC]
	public void ShootAtPositionRPC(Vector3 v3MousePos)
	{
		if(m_Att != null)
		{
			m_Att.ShootAtPosition(v3MousePos);
		}
	}
	public void ChangeState(int nState)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// The state travels as an int and the receiver casts it back to Engine.GAME_STATE, so both
		// peers must share the same enum values.
		networkView.RPC("ChangeStateRPC", RPCMode.OthersBuffered, nState );
	}
	[RPC]
	public void ChangeStateRPC(int nState)
	{
		if(m_Att != null)
		{
			// The receiver always passes true as the second argument, unlike a local state change
			// made through this engine call.
			m_Att.ChangeState((Engine.GAME_STATE)nState,true);
		}
	}
	public void SetNetworkPlayerAction( int nAction)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("SetNetworkPlayerActionRPC", RPCMode.OthersBuffered, nAction );
	}
	[RPC]
	public void SetNetworkPlayerActionRPC(int nAction)
	{
		if(m_Att != null)
		{
			m_Att.SetPlayerAction( nAction);
		}
	}
	public void SetNetworkEnemyAction(int nId,int action )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("SetNetworkEnemyActionRPC", RPCMode.OthersBuffered, nId, action );
	}
	[RPC]
	public void SetNetworkEnemyActionRPC(int nId,int action)
	{
		if(m_Att != null)
		{
			m_Att.SetEnemyAction( nId, action);
		}
	}
	public void ChangeEnemyPosition(int nId,int nNumWagon,int nNumPlacement,bool bServer )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// The bServer flag is sent as given by the caller and passed through untouched, so the
		// receiver learns which side issued the move.
		networkView.RPC("ChangeEnemyPositionRPC", RPCMode.OthersBuffered, nId, nNumWagon, nNumPlacement, bServer );
	}
	[RPC]
	public void ChangeEnemyPositionRPC(int nId,int nNumWagon,int nNumPlacement,bool bServer)
	{
		if(m_Att != null)
		{
			m_Att.ChangeEnemyPosition( nId,  nNumWagon,  nNumPlacement, bServer );
		}
	}
	public void LaunchEnemy(float fButtonPosX,int nNumWagon,int nNumPlacement )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Paired with the receive log below, so sent and received values can be matched across
		// both machines.
		Debug.Log("#### Send LaunchEnemy : "+fButtonPosX+" ## "+nNumWagon+" ## "+nNumPlacement);
		networkView.RPC("LaunchEnemyRPC", RPCMode.OthersBuffered, fButtonPosX, nNumWagon, nNumPlacement );
	}
	[RPC]
	public void LaunchEnemyRPC(float fButtonPosX,int nNumWagon,int nNumPlacement)
	{
		Debug.Log("#### Receive LaunchEnemy : "+fButtonPosX+" ## "+nNumWagon+" ## "+nNumPlacement);
		if(m_Att != null)
		{
			m_Att.LaunchEnemy( fButtonPosX,  nNumWagon,  nNumPlacement );
		}
	}
	public void SetPause(bool bPause )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("SetPauseRPC", RPCMode.OthersBuffered, bPause );
	}
	[RPC]
	public void SetPauseRPC(bool bPause )
	{
		if(m_Att != null)
		{
			m_Att.SetPause( bPause  );
		}
	}
	public void SetPausePress()
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Carries no argument: the receiver always pauses the peer, unlike SetPause which forwards
		// whichever flag was passed.
		networkView.RPC("SetPausePressRPC", RPCMode.OthersBuffered );
	}
	[RPC]
	public void SetPausePressRPC()
	{
		if(m_Att != null)
		{
			m_Att.SetPause(true);
		}
	}
	public void SentFixPosX(int nId,float fPosX,float fDeltaSpeedX )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Sends the position together with a speed delta, so the receiver gets both the fixed x
		// and the rate to apply to that enemy id.
		networkView.RPC("SentFixPosXRPC", RPCMode.OthersBuffered, nId,  fPosX, fDeltaSpeedX);
	}
	[RPC]
	public void SentFixPosXRPC(int nId,float fPosX,float fDeltaSpeedX )
	{
		if(m_Att != null)
		{
			m_Att.SetEnemyFixPosX( nId,  fPosX, fDeltaSpeedX);
		}
	}

	public void SendTransformChange(int nId, float fPosX, float fPosY, float fScale )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("SendTransformChangeRPC", RPCMode.OthersBuffered, nId,  fPosX, fPosY, fScale);
	}

	[RPC]
	public void SendTransformChangeRPC(int nId,float fPosX, float fPosY,float fScale)
	{
		if(m_Att != null)
		{
			// The receiver hands the values to an engine method of the same name as this sender.
			m_Att.SendTransformChange( nId, fPosX, fPosY, fScale);
		}
	}

	public void EnemyDisappear(int nId )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("EnemyDisappearRPC", RPCMode.OthersBuffered, nId);
	}
	[RPC]
	public void EnemyDisappearRPC(int nId)
	{
		if(m_Att != null)
		{
			m_Att.EnemyDisappear( nId );
		}
	}
	public void SetLifeCount(int nCount )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("SetLifeCountRPC", RPCMode.OthersBuffered, nCount);
	}
	[RPC]
	public void SetLifeCountRPC(int nCount)
	{
		if(m_Att != null)
		{
			// A life count received here reinitialises the hearts through InitHeartLifes, unlike
			// SetPlayerLifeRPC, which updates them.
			m_Att.InitHeartLifes( nCount );
		}
	}
	public void SetShootBonusCount(int nCount )
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("SetShootBonusCountRPC", RPCMode.OthersBuffered, nCount);
	}
	[RPC]
	public void SetShootBonusCountRPC(int nCount)
	{
		if(m_Att != null)
		{
			m_Att.InitPlayerBonus( nCount );
		}
	}
	public void PlayShootSound(bool bHasTouch)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("PlayShootSoundRPC", RPCMode.OthersBuffered, bHasTouch);
	}
	[RPC]
	public void PlayShootSoundRPC(bool bHasTouch)
	{
		if(m_Att != null)
		{
			m_Att.PlayShootSound( bHasTouch );
		}
	}

	public void SendShootResultAtPosition(Vector3 vPos, bool bHasTouch)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Reaches the two-argument ShootAtPosition overload, which takes the hit result, whereas
		// ShootAtPositionRPC passes only the position.
		networkView.RPC("SendShootResultAtPositionRPC", RPCMode.OthersBuffered, vPos, bHasTouch);
	}
	[RPC]
	public void SendShootResultAtPositionRPC(Vector3 vPos, bool bHasTouch)
	{
		if(m_Att != null)
		{
			m_Att.ShootAtPosition(vPos,bHasTouch);
		}
	}

	public void OnMenuResume()
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("OnMenuResumeRPC", RPCMode.OthersBuffered );
	}
	/// <summary>
	/// The menu receivers are private; RPC dispatch finds them by name, so the access level does
	/// not stop them being called.
	/// </summary>
	[RPC]
	void OnMenuResumeRPC()
	{
		if(m_Att != null)
		{
			m_Att.OnNetMenuResume();
		}
	}

	public void OnMenuTuto(bool bByMenuPopup)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// The string uses the receiver's spelling "OnMenututoRPC", which differs in case from the
		// sender's name and must stay in step with it.
		networkView.RPC("OnMenututoRPC", RPCMode.OthersBuffered, bByMenuPopup);
	}
	[RPC]
	void OnMenututoRPC(bool bByMenuPopup)
	{
		if(m_Att != null)
		{
			m_Att.OnMenuTuto(bByMenuPopup);
		}
	}

	public void OnMenuQuit()
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("OnMenuQuitRPC", RPCMode.OthersBuffered);
	}
	[RPC]
	void OnMenuQuitRPC()
	{
		Debug.Log("#### OnMenuQuitRPC");
		if(m_Att != null)
		{
			// The peer quits with false as the argument, whereas a quit chosen locally calls
			// OnMenuQuit elsewhere with its own value.
			m_Att.OnMenuQuit(false);
		}
	}
	public void HideMenuPopup()
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		networkView.RPC("HideMenuPopupRPC", RPCMode.OthersBuffered);
	}
	[RPC]
	void HideMenuPopupRPC()
	{
		if(m_Att != null)
		{
			Debug.Log("#### Hide MenuPopup ");
			// This receiver reaches into the engine's m_MenuPopup directly instead of going
			// through an engine method.
			m_Att.m_MenuPopup.ShowHide(false);
		}
	}
	public void ShowClientPopup(bool bShow,bool bIsMyOrder)
	{
		if(GameSingleton.Instance.m_bIsOnlineGame == false)
			return;
		// Both flags are forwarded unchanged, so bIsMyOrder describes the sender's view, not the
		// receiver's.
		networkView.RPC("ShowClientPopupRPC", RPCMode.OthersBuffered,bShow,bIsMyOrder);
	}
	[RPC]
	void ShowClientPopupRPC(bool bShow,bool bIsMyOrder)
	{
		if(m_Att != null)
		{
			m_Att.ShowMenu(bShow,bIsMyOrder);
		}
	}
}
