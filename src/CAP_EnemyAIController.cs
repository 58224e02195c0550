/*
 * Schedules which enemies come out to shoot. A fixed number of slots, each an EnemyActionInfo
 * timer, run side by side, and every frame each slot's timer advances. Half a second before a
 * timer expires, its slot picks an active enemy that no other slot holds and shows that enemy's
 * warning marker. When the timer expires, the enemy is sent EA_SHOW through the base class's
 * Action. The base class supplies the enemy action array and the active-enemy count, and the
 * engine's pause time is folded in on resume.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////
public class EnemyActionInfo
{
    /// <summary>
    /// Index into m_actionArray of the enemy this slot has picked; -1 until the first pick.
    /// </summary>
    public int      nNumEnemy           = -1;
    public float    fAccumulatedTime	= 0.0f;
    public float    fNextTime           = 0.0f;

    /// <summary>
    /// True between the warning being shown and the show order being given.
    /// </summary>
    public  bool bWarningShow			= false;

    public EnemyActionInfo()
    {
        nNumEnemy			= -1;
        fAccumulatedTime    = 0.0f;
        fNextTime           = 0.0f;

		bWarningShow		= false;
    }
}

/////////////////////////////////////////////////////////////////////
public class CAP_EnemyAIController : CAP_EnemyActionsArray
{
    ////////////////////////////////////////////////////////////////////

	private const float WARNING_SHOW_TIME	= 0.5f;


    ////////////////////////////////////////////////////////////////////
    private EnemyActionInfo[]					m_enemyActionInfoArray		= null;
    /// <summary>
    /// Number of slots in use; it can shrink below the array length but never grows.
    /// </summary>
    private int                                 m_enemyActionInfoCount		= 0;

    ////////////////////////////////////////////////////////////////////
    public CAP_EnemyAIController(CAP_Enemy[] enemies) : base(enemies)
    {
        // Slots = min(enemies allowed at once, active enemies). For example, 3 allowed with 2
        // active gives 2 slots.
        m_enemyActionInfoCount = CAP_Engine.Instance.Params.m_nEnemyAtSameTime;
        if(m_nActiveEnemyCount < m_enemyActionInfoCount)
        {
            m_enemyActionInfoCount = m_nActiveEnemyCount;
        }

        m_enemyActionInfoArray = new EnemyActionInfo[m_enemyActionInfoCount];
        for(int i = 0; i < m_enemyActionInfoCount; ++i)
        {
            m_enemyActionInfoArray[i] = new EnemyActionInfo();
            InitNextTime(i, true);
        }
    }

    public override void Destroy()
    {
        base.Destroy();

        m_enemyActionInfoArray = null;
    }

    public override void UpdateActions()
    {
        base.UpdateActions();
        for(int i = 0; i < m_enemyActionInfoCount; ++i)
        {
            ManageEnemyActionInfo(i);
        }
    }

    private void ManageEnemyActionInfo(int nNumEnemyActionInfo)
    {
        if(nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount)
        {
            EnemyActionInfo info = m_enemyActionInfoArray[nNumEnemyActionInfo];
            info.fAccumulatedTime += Time.deltaTime;

            // The warning window opens WARNING_SHOW_TIME before expiry. With fNextTime 4, an enemy
            // is picked once 3.5 s have accumulated and shown after 4 s. Once bWarningShow is set,
            // this branch is skipped so the else-if can run.
            if(info.fAccumulatedTime > (info.fNextTime -WARNING_SHOW_TIME) && info.bWarningShow == false)
            {
                ChooseEnemyToShoot(nNumEnemyActionInfo);
                
                float fSpawnTime = m_actionArray[info.nNumEnemy].m_enemy.GetSpawnTime();
                // An enemy spawned less than SPAWN_TIME_MIN ago would refuse Show, so the slot
                // restarts its timer instead of warning.
                if((Time.time - fSpawnTime) < CAP_Enemy.SPAWN_TIME_MIN)
                {
                    InitNextTime(nNumEnemyActionInfo, false);
                }
                else
                {
                    info.bWarningShow = true;
                    m_actionArray[info.nNumEnemy].m_enemy.ShowHideWarningPs(true);
                }

            }
            else if(info.fAccumulatedTime > info.fNextTime)
            {
                // The flag is cleared and a new delay drawn whether or not the enemy actually
                // showed.
                TellEnemyToShoot(nNumEnemyActionInfo);
                info.bWarningShow = false;
                InitNextTime(nNumEnemyActionInfo, false);
            }
        }
    }

    private void InitNextTime(int nNumEnemyActionInfo, bool bFirstInit)
    {
        if(nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount)
        {
            EnemyActionInfo info = m_enemyActionInfoArray[nNumEnemyActionInfo];
            // Random show delay, scaled by the engine's global percentage.
            info.fNextTime = Random.Range(CAP_Engine.Instance.Params.m_fEnemyShowDelayMin, CAP_Engine.Instance.Params.m_fEnemyShowDelayMax) * CAP_Engine.s_fEnemyPercentDelay;

            if(bFirstInit)
            {
                // On the first draw, adding SPAWN_TIME_MIN keeps the first pick from landing
                // before an enemy could pass Show's spawn check.
                info.fNextTime += CAP_Enemy.SPAWN_TIME_MIN;
            }

            info.fAccumulatedTime = 0.0f;
        }
    }

    private void ChooseEnemyToShoot(int nNumEnemyActionInfo)
    {
        if(nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount)
        {
            EnemyActionInfo info = m_enemyActionInfoArray[nNumEnemyActionInfo];
            bool bContinue = false;

            do
            {
                bContinue = false;
                // Rerolls until the pick differs from every other slot's; the slot's own previous
                // enemy may be chosen again.
                info.nNumEnemy = ChooseAnActiveEnemy();

			    for(int i = 0; i < m_enemyActionInfoCount; ++i)
			    {
				    if(i != nNumEnemyActionInfo && info.nNumEnemy == m_enemyActionInfoArray[i].nNumEnemy)
				    {
						bContinue = true;
				    }
			    }
            
            } while(bContinue);
        }
    }

    public void TellEnemyToShoot(int nNumEnemyActionInfo)
    {
        if(nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount)
        {
            EnemyActionInfo info	= m_enemyActionInfoArray[nNumEnemyActionInfo];
            CAP_Engine cap			= CAP_Engine.Instance;
            // Networked only: an enemy already in EA_SHOW is not sent it again.
            if(cap.m_NetBehavior != NetworkBehavior.None && m_actionArray[info.nNumEnemy].m_action == CAP_EnemyActions.ENEMY_ACTION.EA_SHOW)
            {
                return;
            }

			Action(CAP_EnemyActions.ENEMY_ACTION.EA_SHOW, info.nNumEnemy);
        }
    }

    public override void ComputeActiveEnemies()
    {
        base.ComputeActiveEnemies();
        // Only ever shrinks the slot count; the array keeps its original length.
        if(m_nActiveEnemyCount < m_enemyActionInfoCount)
        {
            m_enemyActionInfoCount = m_nActiveEnemyCount;
        }
    }

    public override void OnResume()
    {
        base.OnResume();

        float time = CAP_Engine.Instance.GetPauseTime();

        for(int i = 0; i < m_enemyActionInfoCount; ++i)
        {
            EnemyActionInfo info = m_enemyActionInfoArray[i];
            // Adding the pause length to both keeps fNextTime − fAccumulatedTime, the time left,
            // unchanged.
            info.fAccumulatedTime += time;
            info.fNextTime += time;
        }
    }
}
