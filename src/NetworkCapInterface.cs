/*
 * Mirrors the events of a CAP_Engine session between online peers through Unity's legacy RPC
 * system. Each public sender does nothing unless the game is online; otherwise it calls
 * networkView.RPC by method name. The matching [RPC] receiver on the other peers passes the values
 * to m_Cap and does nothing while m_Cap is null. Only SendServeurImReady uses AllBuffered and so
 * also runs on the caller. All the other senders use OthersBuffered, so the caller is left out and
 * peers that connect later still get the buffered calls.
 */
using UnityEngine;

/// <summary>
/// Unlike the battle interface, this class has no RequireComponent, so the GameObject must already
/// carry a NetworkView for the networkView property to work.
/// </summary>
public class NetworkCapInterface : MonoBehaviour
{
    /// <summary>
    /// Every receiver forwards to this engine and skips its work while it is null.
    /// </summary>
    public CAP_Engine m_Cap = null;

    #region init
    /// <summary>
    /// Because the mode is AllBuffered the caller also runs the receiver: the server side starts
    /// the session with InitCap, and a client side only marks itself initialized.
    /// </summary>
    public void SendServeurImReady()
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SendServeurImReadyRPC", RPCMode.AllBuffered);
    }

    [RPC]
    public void SendServeurImReadyRPC()
    {
        if(GameSingleton.Instance.m_UDPServer.IsServer())
        {
            if(m_Cap != null)
                m_Cap.InitCap();
        }
        else
        {
            if(m_Cap != null)
                m_Cap.SetNetInitialized();
        }
    }

    public void SendCapEnnemies(string sTxt)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The text goes to InitEnemys on the other peers unchanged, so its layout is whatever that
        // method parses.
        networkView.RPC("SendCapEnnemiesRPC", RPCMode.OthersBuffered, sTxt);
    }

    [RPC]
    public void SendCapEnnemiesRPC(string sTxt)
    {
        if(m_Cap != null)
            m_Cap.InitEnemys(sTxt);
    }
    #endregion


    #region state switching

    public void SetClientEnemyAction(int nId, CapEnemyAction action, bool bForceAnim)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The CapEnemyAction enum goes out as an int, and the receiver passes that int on to
        // SetEnemyAction without casting it back.
        networkView.RPC("SetClientEnemyActionRPC", RPCMode.OthersBuffered, nId, (int)action, bForceAnim);
    }

    [RPC]
    public void SetClientEnemyActionRPC(int nId, int action, bool bForceAnim)
    {
        if(m_Cap != null)
            m_Cap.SetEnemyAction(nId, action, bForceAnim);
    }

    public void SetClientPlayerAction(CapPlayerAction action, bool bForceAnim)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // This path carries bForceAnim; SetNetworkPlayerAction below sends only the action, and
        // its receiver calls a different SetPlayerAction overload.
        networkView.RPC("SetClientPlayerActionRPC", RPCMode.OthersBuffered, (int)action, bForceAnim);
    }

    [RPC]
    public void SetClientPlayerActionRPC(int action, bool bForceAnim)
    {
        if(m_Cap != null)
            m_Cap.SetPlayerAction(action, bForceAnim);
    }

    public void SendbulletsCounts(int nBulletCount)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SendbulletsCountsRPC", RPCMode.OthersBuffered, nBulletCount);
    }

    [RPC]
    public void SendbulletsCountsRPC(int nBulletCount)
    {
        if(m_Cap != null)
            m_Cap.SetBulletsCounts(nBulletCount);
    }

    public void ChangeEnemyPlace(int nEnId, int nPlaceFound)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("ChangeEnemyPlaceRPC", RPCMode.OthersBuffered, nEnId, nPlaceFound);
    }

    [RPC]
    public void ChangeEnemyPlaceRPC(int nEnId, int nPlaceFound)
    {
        if(m_Cap != null)
            m_Cap.ChangeEnemyPlace(nEnId, nPlaceFound);
    }
    #endregion

    #region enemy count synch

    public void SetEnemyCount(int nEnemyCount)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetEnemyCountRPC", RPCMode.OthersBuffered, nEnemyCount);
    }

    [RPC]
    public void SetEnemyCountRPC(int nEnemyCount)
    {
        if(m_Cap != null)
            m_Cap.SetEnemyCount(nEnemyCount);
    }
    #endregion

    #region player life count synch
    public void SetPlayerLife(int nLife)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetPlayerLifeRPC", RPCMode.OthersBuffered, nLife);
    }

    [RPC]
    public void SetPlayerLifeRPC(int nLife)
    {
        if(m_Cap != null)
            m_Cap.SetPlayerLife(nLife);
    }
    #endregion

    #region player shoot

    public void ShootAtPosition(Vector2 vPos, bool bDefender)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The RPC carries a Vector3, so the 2D position gets z set to 0.
        networkView.RPC("ShootAtPositionRPC", RPCMode.OthersBuffered, new Vector3(vPos.x, vPos.y, 0.0f), bDefender);
    }

    [RPC]
    public void ShootAtPositionRPC(Vector3 v3MousePos, bool bDefender)
    {
        if(m_Cap != null)
            m_Cap.ShootAtPosition(v3MousePos, bDefender);
    }

    public void ChangeState(int nState)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("ChangeStateRPC", RPCMode.OthersBuffered, nState);
    }

    [RPC]
    public void ChangeStateRPC(int nState)
    {
        // The int is cast back to Engine.GAME_STATE and passed with true as the second argument.
        if(m_Cap != null)
            m_Cap.ChangeState((Engine.GAME_STATE)nState, true);
    }

    public void SetNetworkPlayerAction(int nAction)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetNetworkPlayerActionRPC", RPCMode.OthersBuffered, nAction);
    }

    [RPC]
    public void SetNetworkPlayerActionRPC(int nAction)
    {
        // Uses the one-argument SetPlayerAction, unlike SetClientPlayerActionRPC.
        if(m_Cap != null)
            m_Cap.SetPlayerAction(nAction);
    }

    #endregion

    #region pause
    public void SetPause(bool bPause)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetPauseRPC", RPCMode.OthersBuffered, bPause);
    }

    [RPC]
    public void SetPauseRPC(bool bPause)
    {
        if(m_Cap != null)
            m_Cap.SetPause(bPause);
    }
    #endregion

    #region sfx
    public void PlaySound(int nSndId)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;
        networkView.RPC("PlaySoundRPC", RPCMode.OthersBuffered, nSndId);
    }
    [RPC]
    public void PlaySoundRPC(int nSndId)
    {
        if(m_Cap != null)
            m_Cap.PlaySfx(nSndId);
    }
    #endregion

    #region hud
    public void SetLifeCount(int nCount)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;
        networkView.RPC("SetLifeCountRPC", RPCMode.OthersBuffered, nCount);
    }
    [RPC]
    public void SetLifeCountRPC(int nCount)
    {
        // The count rebuilds the heart display through InitHeartLifes, separate from
        // SetPlayerLifeRPC, which calls SetPlayerLife.
        if(m_Cap != null)
            m_Cap.InitHeartLifes(nCount);
    }

    public void SetShootBonusCount(int nCount)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;
        networkView.RPC("SetShootBonusCountRPC", RPCMode.OthersBuffered, nCount);
    }
    [RPC]
    public void SetShootBonusCountRPC(int nCount)
    {
        if(m_Cap != null)
            m_Cap.InitPlayerBonus(nCount);
    }

    public void UpdateShootSprite(Vector2 v2ShootPos, bool bIsOwner, bool bHasTouched, bool bDefender)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The position is widened to a Vector3 with z set to 0 so it can be sent.
        networkView.RPC("UpdateShootSpriteRPC", RPCMode.OthersBuffered, new Vector3(v2ShootPos.x, v2ShootPos.y, 0.0f), bIsOwner, bHasTouched, bDefender);
    }
    [RPC]
    public void UpdateShootSpriteRPC(Vector3 v3ShootPos, bool bIsOwner, bool bHasTouched, bool bDefender)
    {
        if(m_Cap != null)
            m_Cap.UpdateShootSprite((Vector2)v3ShootPos, bIsOwner, bHasTouched, bDefender);
    }

    public void ShowHideWarningPs(int nId, bool bShow)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("ShowHideWarningPsRPC", RPCMode.OthersBuffered, nId, bShow);
    }

    [RPC]
    public void ShowHideWarningPsRPC(int nId, bool bShow)
    {
        if(m_Cap != null)
            m_Cap.ShowHideWarningPs(nId, bShow);
    }
    #endregion

    #region menu system
    public void OnMenuResume()
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("OnMenuResumeRPC", RPCMode.OthersBuffered);
    }

    [RPC]
    void OnMenuResumeRPC()
    {
        if(m_Cap != null)
            m_Cap.OnNetMenuResume();
    }

    public void OnMenuTuto(bool bByMenuPopup)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The string is spelled "OnMenututoRPC" to match the receiver below, not this sender's
        // name.
        networkView.RPC("OnMenututoRPC", RPCMode.OthersBuffered, bByMenuPopup);
    }

    [RPC]
    void OnMenututoRPC(bool bByMenuPopup)
    {
        if(m_Cap != null)
            m_Cap.OnMenuTuto(bByMenuPopup);
    }

    public void OnMenuQuit()
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("OnMenuQuitRPC", RPCMode.OthersBuffered);
    }

    [RPC]
    void OnMenuQuitRPC()
    {
        if(m_Cap != null)
            m_Cap.OnMenuQuit(false);
    }

    public void HideMenuPopup()
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("HideMenuPopupRPC", RPCMode.OthersBuffered);
    }

    [RPC]
    void HideMenuPopupRPC()
    {
        if(m_Cap != null)
            m_Cap.m_MenuPopup.ShowHide(false);
    }

    public void ShowClientPopup(bool bShow, bool bIsMyOrder)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("ShowClientPopupRPC", RPCMode.OthersBuffered, bShow, bIsMyOrder);
    }

    [RPC]
    void ShowClientPopupRPC(bool bShow, bool bIsMyOrder)
    {
        // The popup is shown or hidden through ShowMenu, with bIsMyOrder passed through as the
        // caller set it.
        if(m_Cap != null)
            m_Cap.ShowMenu(bShow, bIsMyOrder);
    }
    #endregion
}
