using UnityEngine;
using System;

/// <summary>
/// Shot container.
/// Install a new game object => the shot container will be this game object
/// 
/// First, use <code>BattleSingleton.CreateShot(ShotInfo Infos)</code> to create a shot
/// then, use <code>BattleSingleton.ShotContainer.AddShot(m_SelectedShot)</code> to add it to the container
/// 
/// <seealso cref="BattleSingleton.CreateShot"/>
/// <seealso cref="ShotContainer.AddShot"/>
/// </summary>
public class ShotContainer : MonoBehaviour
{
    /// <summary>
    /// Starts empty and grows one slot per AddShot; Destroy sets it to null.
    /// </summary>
    public BattleShot[] m_BattleShotArray;


	/// <summary>
	/// Unity builds components through AddComponent, so this constructor only makes sure the array
	/// is never null for a new instance.
	/// </summary>
	private ShotContainer()
	{
        m_BattleShotArray = new BattleShot[0];
    }
	
	public static ShotContainer Instance
	{
		get
		{
			// The first access creates the container on its own object, parented under "Main
			// Camera" when that camera exists.
			if (_instance == null)
			{
				GameObject lGO = new GameObject();
				_instance = lGO.AddComponent<ShotContainer>();
				lGO.name = "ShotContainer";

				GameObject lGoMain = GameObject.Find("Main Camera");
				if ( lGoMain != null )
				{
					lGO.transform.parent = lGoMain.transform;
					lGO.transform.localScale = Vector3.one;
				}
				
			}
			return _instance;
		}
	}
	
	private static ShotContainer _instance = null;

    public void OnDestroy()
    {
        Destroy();
    }

    /// <summary>
    /// Destroys every shot and then nulls the array, so AddShot or Clean after this would
    /// dereference null.
    /// </summary>
    public void Destroy()
    {
        if ( m_BattleShotArray != null )
        {
            for ( int i=0; i < m_BattleShotArray.Length; i++ )
            {
                if ( m_BattleShotArray[i] != null )
                {
                    m_BattleShotArray[i].Destroy();
                    m_BattleShotArray[i] = null;
                }
            }
            m_BattleShotArray = null;
        }
    }

    /// <summary>
    /// Add a shot to this shot container.
    /// Can be called only once per frame per shot
    /// </summary>
    /// <param name="shot">BattleShot instance</param>
    /// <seealso cref="BattleSingleton.CreateShot"/>
    public void AddShot(BattleShot shot)
    {
        int n = m_BattleShotArray.Length;
        // Each add reallocates the array; order follows insertion until Clean moves entries.
        Array.Resize<BattleShot>( ref m_BattleShotArray, n + 1 );
        m_BattleShotArray[n] = shot;

        m_BattleShotArray[n].SetParent(gameObject);
    }
	
	private bool m_bIsInPause;

    /// <summary>
    /// While paused, shots are neither updated nor rebased; on the first unpaused frame every
    /// shot's start time is reset to the battle timer before updating.
    /// </summary>
    public void Update()
    {
        BattleSingleton bSing = BattleSingleton.Instance;
        if ( !bSing.m_bPause )
        {
			if ( m_bIsInPause )
			{
				m_bIsInPause = false;
				// need to update all shots' time
				if ( m_BattleShotArray != null )
				{
					for ( int i=0; i < m_BattleShotArray.Length; i++ )
					{
						// Entries are not null-checked here, so the array must hold no null shots
						// while running.
						m_BattleShotArray[i].UpdateStartTime( bSing.m_fTimer );
					}
				}
			}
			
			if ( m_BattleShotArray != null )
			{
				for ( int i=0; i < m_BattleShotArray.Length; i++ )
				{
					m_BattleShotArray[i].Update();
				}
			}
        }
		else
		{
			m_bIsInPause = true;
		}
    }

    /// <summary>
    /// Clean this instance when a shot must be removed.
    /// <remarks>this call => no more shot in that frame => no call for Shot.Update</remarks>
    /// </summary>
    public void Clean()
    {
        // Removal is swap-with-last then shrink, so i is not advanced after a removal and the
        // swapped-in shot is checked next. Shot order is not kept.
        int i=0;
        while ( i < m_BattleShotArray.Length )
        {
            if ( m_BattleShotArray[i].m_bIsEnded )
            {
                int nLen = m_BattleShotArray.Length;
                m_BattleShotArray[i].Destroy();
                if ( i < nLen - 1 )
                {
                    // replace it by the last one in the list
                    m_BattleShotArray[i] = m_BattleShotArray[nLen - 1];
                }
                // m_BattleShotArray[i] is either replaced by the last one
                // or removed from list if it is the last one
                // shrink the array to the max(n - 1, 0)
                Array.Resize<BattleShot>(ref m_BattleShotArray, nLen - 1);
            }
            else
            {
                ++i;
            }
        }
    }
	
	public void MoveCannonShootOutside()
	{
		if ( m_BattleShotArray != null )
		{
	        for ( int i=0; i < m_BattleShotArray.Length; i++ )
	        {
				if ( m_BattleShotArray[i] != null )
				{
		            if ( m_BattleShotArray[i].m_Infos.armySide == ARMY_SIDE.AS_Neutral )
		            {
						// Only neutral-side shots have their duration doubled; calling this again
						// doubles it again.
						m_BattleShotArray[i].m_Infos.fDuration *= 2.0f;
		            }
				}
	        }
		}
	}
}
