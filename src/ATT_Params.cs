/*
 * Holds the tunable numbers for this game mode (enemy counts and idle delays, hearts, player and
 * AI shooting, bullets and reload, wagons, obstacle timing, train and horse speed ratios) and
 * moves them between instances and PlayerPrefs. Copy takes every value from another instance of
 * the same type. Load reads each value under a key made of m_sPrefix plus a fixed name, and Save
 * writes the same keys back and flushes them. Because Load falls back to the current field value
 * when a key is missing, the initializers below act as first-run defaults.
 */
using UnityEngine;

[SerializeField]
public class ATT_Params : Params
{
	/// <summary>
	/// These initial values are what Load keeps when PlayerPrefs has no entry for the matching key.
	/// </summary>
	public int 	m_nEnemyCount 			= 8;
	public int 	m_nEnemyByWagonMax		= 4;
    public float 	m_fEnemyIdleDelayMin	= 1;
    public float 	m_fEnemyIdleDelayMax	= 3;
	public int 	m_nHeartLifeCount 		= 5;
    public float 	m_fPlayerShootDelay 	= 0.5f;
	public float 	m_fAiShootRange 		= 100;
	public float 	m_fAiShootDelay 		= 1;
	public float 	m_fAiShootRandom 		= 0.5f;
	public float 	m_fAiJumpRange 			= 200;
	public int 	m_nBulletCount 			= 10;
	public float 	m_fBulletReloadTime 	= 0.2f;
	public int 	m_nWagonCount 			= 9;
    public float 	m_fObstacleMinTime 		= 5.0f;
	public float 	m_fObstacleMaxTime 		= 8.0f;
	public float 	m_fTrainSpeedRatio		= 1f;
	public float 	m_fHorseSpeedRatio		= 1f;


	public ATT_Params()
	{
		
	}
	
	
	public  override void Copy(Params p)
	{
		// The cast throws InvalidCastException if p is a different Params subtype, and a null p
		// fails on the first field read below.
		ATT_Params srcp = (ATT_Params)p;
		
    	// Every field is an int or a float, so the copy shares no state with the source.
    	m_nEnemyCount 			= srcp.m_nEnemyCount;
		m_nEnemyByWagonMax		= srcp.m_nEnemyByWagonMax;
		m_fEnemyIdleDelayMin	= srcp.m_fEnemyIdleDelayMin;
		m_fEnemyIdleDelayMax	= srcp.m_fEnemyIdleDelayMax;
    	m_nHeartLifeCount 		= srcp.m_nHeartLifeCount;
        m_fPlayerShootDelay 	= srcp.m_fPlayerShootDelay;
	    m_fAiShootRange 		= srcp.m_fAiShootRange;
	    m_fAiShootDelay 		= srcp.m_fAiShootDelay;
	    m_fAiShootRandom 		= srcp.m_fAiShootRandom;
	    m_fAiJumpRange 			= srcp.m_fAiJumpRange;
	    m_nBulletCount 			= srcp.m_nBulletCount;
	    m_fBulletReloadTime 	= srcp.m_fBulletReloadTime;
	    m_nWagonCount 			= srcp.m_nWagonCount;
	    m_fObstacleMinTime 		= srcp.m_fObstacleMinTime;
	 	m_fObstacleMaxTime 		= srcp.m_fObstacleMaxTime;
		m_fTrainSpeedRatio		= srcp.m_fTrainSpeedRatio;
		m_fHorseSpeedRatio		= srcp.m_fHorseSpeedRatio;
	}
	
	public  override void Load()
	{
		// Keys are the prefix followed by the field name without its m_n/m_f marker; for example,
		// a prefix of "P1_" would give "P1_EnemyCount". Int fields use GetInt and float fields use
		// GetFloat, matching the setter used in Save.
		m_nEnemyCount 			= PlayerPrefs.GetInt(m_sPrefix + "EnemyCount", m_nEnemyCount);
		m_nEnemyByWagonMax		= PlayerPrefs.GetInt(m_sPrefix + "EnemyByWagonMax", m_nEnemyByWagonMax);
		m_fEnemyIdleDelayMin	= PlayerPrefs.GetFloat(m_sPrefix + "EnemyIdleDelayMin", m_fEnemyIdleDelayMin);
		m_fEnemyIdleDelayMax	= PlayerPrefs.GetFloat(m_sPrefix + "EnemyIdleDelayMax", m_fEnemyIdleDelayMax);
		m_nHeartLifeCount 		= PlayerPrefs.GetInt(m_sPrefix + "HeartLifeCount", m_nHeartLifeCount);
    	m_fPlayerShootDelay 	= PlayerPrefs.GetFloat(m_sPrefix + "PlayerShootDelay", m_fPlayerShootDelay);
	    m_fAiShootRange 		= PlayerPrefs.GetFloat(m_sPrefix + "AiShootRange", m_fAiShootRange);
	    m_fAiShootDelay 		= PlayerPrefs.GetFloat(m_sPrefix + "AiShootDelay", m_fAiShootDelay);
	    m_fAiShootRandom 		= PlayerPrefs.GetFloat(m_sPrefix + "AiShootRandom", m_fAiShootRandom);
	  	m_fAiJumpRange 			= PlayerPrefs.GetFloat(m_sPrefix + "AiJumpRange", m_fAiJumpRange);
	  	m_nBulletCount 			= PlayerPrefs.GetInt(m_sPrefix + "BulletCount", m_nBulletCount);
	    m_fBulletReloadTime 	= PlayerPrefs.GetFloat(m_sPrefix + "BulletReloadTime", m_fBulletReloadTime);
	  	m_nWagonCount 			= PlayerPrefs.GetInt(m_sPrefix + "WagonCount", m_nWagonCount);
	    m_fObstacleMinTime 		= PlayerPrefs.GetFloat(m_sPrefix + "ObstacleMinTime", m_fObstacleMinTime);
    	m_fObstacleMaxTime 		= PlayerPrefs.GetFloat(m_sPrefix + "ObstacleMaxTime", m_fObstacleMaxTime);
		m_fTrainSpeedRatio		= PlayerPrefs.GetFloat(m_sPrefix + "TrainSpeedRatio", m_fTrainSpeedRatio);
		m_fHorseSpeedRatio		= PlayerPrefs.GetFloat(m_sPrefix + "HorseSpeedRatio", m_fHorseSpeedRatio);
	}
	
	public  override void Save()
	{
		// The key strings and the Int/Float choice must match Load exactly, or the saved value is
		// never read back and the default is kept instead.
		PlayerPrefs.SetInt(m_sPrefix + 		"EnemyCount", 			m_nEnemyCount); 
		PlayerPrefs.SetInt(m_sPrefix + 		"EnemyByWagonMax",		m_nEnemyByWagonMax);
		PlayerPrefs.SetFloat(m_sPrefix +	"EnemyIdleDelayMin",	m_fEnemyIdleDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix +	"EnemyIdleDelayMax",	m_fEnemyIdleDelayMax);
		PlayerPrefs.SetInt(m_sPrefix + 		"HeartLifeCount", 		m_nHeartLifeCount); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"PlayerShootDelay", 	m_fPlayerShootDelay); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"AiShootRange", 		m_fAiShootRange); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"AiShootDelay", 		m_fAiShootDelay); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"AiShootRandom", 		m_fAiShootRandom); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"AiJumpRange", 			m_fAiJumpRange); 
		PlayerPrefs.SetInt(m_sPrefix + 		"BulletCount", 			m_nBulletCount); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"BulletReloadTime", 	m_fBulletReloadTime); 
		PlayerPrefs.SetInt(m_sPrefix + 		"WagonCount", 			m_nWagonCount); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"ObstacleMinTime", 		m_fObstacleMinTime); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"ObstacleMaxTime", 		m_fObstacleMaxTime); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"TrainSpeedRatio", 		m_fTrainSpeedRatio); 
		PlayerPrefs.SetFloat(m_sPrefix + 	"HorseSpeedRatio", 		m_fHorseSpeedRatio); 
		
		// Flushes the values to storage now instead of waiting for the application to quit.
		PlayerPrefs.Save();
	}
}
