/*
 * Mirrors battle events between the peers of an online game through Unity's legacy RPC system.
 * Each public sender returns at once when the game is not online; otherwise it calls
 * networkView.RPC with a method name string. The matching [RPC] receiver on the other peers
 * resolves any NetworkViewID with NetworkView.Find and passes the data to m_Battle, its
 * battlefield, its HUDs or a ClientUnits component. Most senders use OthersBuffered, so the caller
 * does not receive its own call and peers that connect later still get it. Enums travel as ints.
 */
using UnityEngine;

/// <summary>
/// The attribute guarantees that the NetworkView used by every sender below exists on this
/// GameObject.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class NetworkBattleInterface : MonoBehaviour
{
    /// <summary>
    /// Most receivers forward to this battle and do nothing while it is null; CallRetreatRPC and
    /// PlayRegimentSoundRPC go through BattleSingleton instead and still act.
    /// </summary>
    public Battle m_Battle = null;

    #region init
    /// <summary>
    /// AllBuffered means the caller runs the receiver too, so one call does different work on each
    /// peer: the server side starts the battle with InitBattle, and a client side only marks itself
    /// initialized.
    /// </summary>
    public void SendServeurImReady()
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The string must match the receiver method's name exactly; renaming either side without
        // the other breaks the call.
        networkView.RPC("SendServeurImReadyRPC", RPCMode.AllBuffered);
    }

    [RPC]
    public void SendServeurImReadyRPC()
    {
        if(GameSingleton.Instance.m_UDPServer.IsServer())
        {
            if(m_Battle != null)
                m_Battle.InitBattle();
        }
        else
        {
            if(m_Battle != null)
                m_Battle.SetNetInitialized();
        }
    }
    #endregion

    #region components synchronisation
    public void SetParentCamera(NetworkViewID ID)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // Also AllBuffered, so the calling peer parents its own camera as well as the others do.
        networkView.RPC("SetParentCameraRPC", RPCMode.AllBuffered, ID);
    }

    [RPC]
    void SetParentCameraRPC(NetworkViewID ID)
    {
        // If this peer does not know the view, the call is dropped silently.
        NetworkView Nv = NetworkView.Find(ID);
        if(Nv != null)
        {
            if(m_Battle != null)
                m_Battle.SetParentCamera(Nv.gameObject);
        }
    }

    /// <summary>
    /// Only other peers act on this: they reparent the child and turn it into a client-side unit,
    /// while the caller's own objects stay as they are.
    /// </summary>
    public void SetRootParentInClient(NetworkViewID Id, NetworkViewID Child)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetRootParentInClientRPC", RPCMode.OthersBuffered, Id, Child);
    }

    [RPC]
    public void SetRootParentInClientRPC(NetworkViewID Id, NetworkViewID Child)
    {
        NetworkView Nv = NetworkView.Find(Id);
        if(Nv)
        {
            GameObject Root = Nv.gameObject;

            Nv = NetworkView.Find(Child);
            if(Nv != null)
            {
                Nv.gameObject.transform.parent = Root.transform;

                // ClientUnits is the component that HitUnitRPC, SetUnitSelectedRPC and
                // SetUnitTargetedRPC look up, so those calls do nothing for a unit that never went
                // through this RPC.
                ClientUnits Cliu = Nv.gameObject.AddComponent<ClientUnits>();
                Cliu.Init();
            }
        }
    }

    public void HitUnit(NetworkViewID viewID, int nLife)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // nLife reaches ClientUnits.Hit unchanged; the receiver does nothing if the unit has no
        // ClientUnits component.
        networkView.RPC("HitUnitRPC", RPCMode.OthersBuffered, viewID, nLife);
    }

    [RPC]
    public void HitUnitRPC(NetworkViewID Id, int nLife)
    {
        NetworkView Nv = NetworkView.Find(Id);
        if(Nv)
        {
            GameObject Go = Nv.gameObject;
            ClientUnits Cliu = Go.GetComponent<ClientUnits>();
            if(Cliu != null)
                Cliu.Hit(nLife);
        }
    }

    public void SetExplosion(int nNetMask, Vector3 vCPos, int nExplosionAnim)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetExplosionRPC", RPCMode.OthersBuffered, nNetMask, vCPos, nExplosionAnim);
    }

    [RPC]
    public void SetExplosionRPC(int nNetMask, Vector3 vCPos, int nExplosionAnim)
    {
        if(m_Battle != null)
            m_Battle.GetBattleField().SetExplosion(nNetMask, vCPos, nExplosionAnim);
    }

    public void SetHudCannonValue(BATTLE_SIDE Bs, float fPercent)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // BATTLE_SIDE goes out as an int because the receiver's parameter is an int, which it
        // compares against BS_Left.
        networkView.RPC("SetHudCannonValueRPC", RPCMode.OthersBuffered, (int)Bs, fPercent);
    }

    [RPC]
    public void SetHudCannonValueRPC(int Bs, float fPercent)
    {
        if(m_Battle != null)
        {
            HudInfos Hud = null;
            // Any value other than BS_Left selects the right HUD.
            if(Bs == (int)BATTLE_SIDE.BS_Left)
                Hud = m_Battle.m_HudLeftSide;
            else
                Hud = m_Battle.m_HudRightSide;

            if(Hud != null)
                Hud.SetHudCannonValue(fPercent);
        }
    }

    public void SetHudCannonAmmunition(BATTLE_SIDE Bs, int nAmmu)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetHudCannonAmmunitionRPC", RPCMode.OthersBuffered, (int)Bs, nAmmu);
    }

    [RPC]
    public void SetHudCannonAmmunitionRPC(int Bs, int nAmmu)
    {
        if(m_Battle != null)
        {
            HudInfos Hud = null;
            if(Bs == (int)BATTLE_SIDE.BS_Left)
                Hud = m_Battle.m_HudLeftSide;
            else
                Hud = m_Battle.m_HudRightSide;

            if(Hud != null)
                Hud.SetHudCannonAmmunition(nAmmu);
        }
    }

    public void SetHudRegimentType(BATTLE_SIDE Bs, UNIT_TYPE uType)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetHudRegimentTypeRPC", RPCMode.OthersBuffered, (int)Bs, (int)uType);
    }

    [RPC]
    public void SetHudRegimentTypeRPC(int Bs, int uType)
    {
        if(m_Battle != null)
        {
            HudInfos Hud = null;
            if(Bs == (int)BATTLE_SIDE.BS_Left)
                Hud = m_Battle.m_HudLeftSide;
            else
                Hud = m_Battle.m_HudRightSide;

            // The int is passed straight to PlayAnim as its argument, without being cast back to
            // UNIT_TYPE.
            if(Hud != null)
                Hud.RegIcon.PlayAnim(uType);
        }
    }

    public void HitBridge(int nBridgeId)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("HitBridgeRPC", RPCMode.OthersBuffered, nBridgeId);
    }

    [RPC]
    public void HitBridgeRPC(int nBridgeId)
    {
        if(m_Battle != null)
        {
            // A battle without a battlefield ignores the bridge hit.
            BattleField Bf = m_Battle.GetBattleField();
            if(Bf != null)
                Bf.HitBridge(nBridgeId);
        }
    }

    public void HitProps(int nId)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("HitPropsRPC", RPCMode.OthersBuffered, nId);
    }

    [RPC]
    public void HitPropsRPC(int nId)
    {
        if(m_Battle != null)
        {
            BattleField Bf = m_Battle.GetBattleField();
            if(Bf != null)
                Bf.HitProps(nId);
        }        
    }

    public void SetBattleClientListener(BattleClientListener Lst)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // Lst must carry a NetworkView: only its viewID crosses the network, and the receiver
        // looks the object up again by that ID.
        NetworkView Nv = Lst.gameObject.GetComponent<NetworkView>();
        networkView.RPC("SetBattleClientListenerRPC", RPCMode.OthersBuffered, Nv.viewID);
    }

    [RPC]
    void SetBattleClientListenerRPC(NetworkViewID ID)
    {
        // Only the server registers the listener; a client that receives this call ignores it.
        if(GameSingleton.Instance.m_UDPServer.IsServer())
        {
            NetworkView Nv = NetworkView.Find(ID);
            Debug.Log("#### SetBattleClientListenerRPC : " + (Nv != null));

            if(Nv)
            {
                BattleClientListener Bcl = Nv.gameObject.GetComponent<BattleClientListener>();
                if(m_Battle != null)
                    m_Battle.SetBattleListener(Bcl);
            }
        }
    }

    public void SetClientSide(BATTLE_SIDE Bs)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetClientSideRPC", RPCMode.OthersBuffered, (int)Bs);
    }

    [RPC]
    public void SetClientSideRPC(int nBs)
    {
        if(m_Battle != null)
            m_Battle.InitClientListenerSide((BATTLE_SIDE)nBs);
    }

    public void SetUnitSelected(NetworkViewID viewID, bool bIsSelect)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetUnitSelectedRPC", RPCMode.OthersBuffered, viewID, bIsSelect);
    }

    [RPC]
    public void SetUnitSelectedRPC(NetworkViewID viewID, bool bIsSelect)
    {
        NetworkView Nv = NetworkView.Find(viewID);
        if(Nv)
        {
            GameObject Go = Nv.gameObject;
            ClientUnits Cliu = Go.GetComponent<ClientUnits>();
            if(Cliu != null)
                Cliu.SetSelected(bIsSelect);
        }
    }

    public void SetUnitTargeted(NetworkViewID viewID, bool bIsSelect)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetUnitTargetedRPC", RPCMode.OthersBuffered, viewID, bIsSelect);
    }

    [RPC]
    public void SetUnitTargetedRPC(NetworkViewID viewID, bool bIsSelect)
    {
        NetworkView Nv = NetworkView.Find(viewID);
        if(Nv)
        {
            GameObject Go = Nv.gameObject;
            ClientUnits Cliu = Go.GetComponent<ClientUnits>();
            if(Cliu != null)
                Cliu.SetTargetted(bIsSelect);
        }
    }

    public void SetRegTarget(UNIT_TYPE uType, bool bShow, bool bIsTgtPos, Vector3 vPos)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("SetRegTargetRPC", RPCMode.OthersBuffered, (int)uType, bShow, bIsTgtPos, vPos);
    }

    [RPC]
    public void SetRegTargetRPC(int uType, bool bShow, bool bIsTgtPos, Vector3 vPos)
    {
        // Both the battle and its client listener must exist, or the target display is dropped.
        if(m_Battle != null && m_Battle.m_BattleClientListener != null)
            m_Battle.m_BattleClientListener.ShowRegTarget(uType, bShow, bIsTgtPos, vPos);
    }

    public void CallRetreat(ARMY_SIDE As)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("CallRetreatRPC", RPCMode.OthersBuffered, (int)As);
    }

    [RPC]
    public void CallRetreatRPC(int As)
    {
        // There is no m_Battle check here; the retreat goes through BattleSingleton with the int
        // cast back to ARMY_SIDE.
        BattleSingleton.Instance.SetRetreatTransition((ARMY_SIDE)As);
    }

    public void SetFall(PackedSprite Ps)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        // The sprite's GameObject must have a NetworkView, whose viewID identifies the sprite on
        // the other peers.
        NetworkView Nv = Ps.gameObject.GetComponent<NetworkView>();
        networkView.RPC("SetFallRPC", RPCMode.OthersBuffered, Nv.viewID);
    }

    [RPC]
    void SetFallRPC(NetworkViewID ID)
    {
        NetworkView Nv = NetworkView.Find(ID);
        Debug.Log("#### SetFallRPC : " + (Nv != null));

        if(Nv)
        {
            PackedSprite Ps = Nv.gameObject.GetComponent<PackedSprite>();
            // Both a battle and a PackedSprite on the found object are needed before the
            // battlefield applies the fall.
            if(m_Battle != null && Ps != null)
                m_Battle.GetBattleField().SetFall(Ps);
        }
    }

    #endregion

    #region menu system
    public void OnPausePress()
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("OnPausePressRPC", RPCMode.OthersBuffered);
    }

    [RPC]
    void OnPausePressRPC()
    {
        if(m_Battle != null)
        {
            // The receiving peer disables its own pause button and opens the menu with false,
            // while the peer that pressed pause keeps its button.
            m_Battle.m_PauseButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            m_Battle.OpenMenu(false);
        }
    }

    public void OnMenuResume()
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("OnMenuResumeRPC", RPCMode.OthersBuffered);
    }

    [RPC]
    void OnMenuResumeRPC()
    {
        if(m_Battle != null)
            m_Battle.OnNetMenuResume();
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
        if(m_Battle != null)
            m_Battle.OnMenuTuto(bByMenuPopup);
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
        if(m_Battle != null)
            m_Battle.OnMenuQuit(false);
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
        if(m_Battle != null)
            m_Battle.m_MenuPopup.ShowHide(false);
    }
    #endregion

    public void PlayRegimentSound(int nSndId)
    {
        if(!GameSingleton.Instance.m_bIsOnlineGame)
            return;

        networkView.RPC("PlayRegimentSoundRPC", RPCMode.OthersBuffered, nSndId);
    }

    [RPC]
    public void PlayRegimentSoundRPC(int nSndId)
    {
        BattleAssetHolder Holder = BattleSingleton.Instance.AssetHolder;
        // nSndId indexes BattleSfxArray directly, so a value outside the array throws, and a null
        // slot plays nothing.
        if(Holder.BattleSfxArray[nSndId] != null)
            GameSingleton.Instance.PlaySfx(Holder.BattleSfxArray[nSndId], false);
    }
}
