/*
 * Holds one complete set of tuning values for the mode: enemy timing ranges, spawn pacing, lives,
 * player hide speeds, hiding-place counts and ammo. Copy takes every tuning value from another set
 * but keeps this set's m_sPrefix. Load reads each value from PlayerPrefs under m_sPrefix plus a
 * fixed key name, and Save writes them back and flushes. Because keys are built from m_sPrefix,
 * the prefix must be set before Load or Save, and two sets sharing a prefix would overwrite each
 * other's stored values.
 */
using UnityEngine;

[SerializeField]
public class CAP_Params : Params
{
    /// <summary>
    /// Fields with initializers are defaults that hold until Init, Copy or Load overwrites them;
    /// the int fields without initializers start at 0.
    /// </summary>
    public int m_nEnemyCount;
	public float m_fEnemyIdleDelayMin = 4f;
	public float m_fEnemyIdleDelayMax = 7f;
	public float m_fEnemyShootDelayMin = 0.5f;
	public float m_fEnemyShootDelayMax = 1f;
	public float m_fEnemyHideDelayMin = 1f;
	public float m_fEnemyHideDelayMax = 2f;
	public float m_fEnemyShowDelayMin = 5f;
	public float m_fEnemyShowDelayMax = 8f;
	public int m_nEnemyAtSameTime = 1;
	public float m_fEnemyTimeToSpawn = 2f;
	/// <summary>
	/// Treated as a percentage: the settings bounds keep it between 0 and 100.
	/// </summary>
	public float m_fEnemyEndPercentDelay = 50f;
	public int m_nHeartLifeCount;
	public float m_fPlayerIdleDelayMin = 4f;
	public float m_fPlayerIdleDelayMax = 6f;
	public float m_fPlayerHideEmptySpeed = 0.05f;
	public float m_fPlayerHideFullSpeed = 0.5f;
	public float m_fPlayerShootDelay = 0.5f;
	/// <summary>
	/// Load clamps m_nHidingPlaceUsed and m_nEnemyAtSameTime to this count, so after a load it is
	/// their ceiling.
	/// </summary>
	public int m_nHidingPlaceCount;
	public int m_nHidingPlaceUsed;
	public int m_nBulletCount = 10;
	public float m_fBulletReloadTime = 0.2f;

    /// <summary>
    /// The direct cast throws InvalidCastException if p is not a CAP_Params, and a null p fails at
    /// the first field read. m_sPrefix is not copied, so this set still loads and saves under its
    /// own keys.
    /// </summary>
    public override void Copy(Params p)
    {
		CAP_Params cap = (CAP_Params)p;
        m_nEnemyCount = cap.m_nEnemyCount;
		m_fEnemyIdleDelayMin = cap.m_fEnemyIdleDelayMin;
		m_fEnemyIdleDelayMax = cap.m_fEnemyIdleDelayMax;
		m_fEnemyShootDelayMin = cap.m_fEnemyShootDelayMin;
		m_fEnemyShootDelayMax = cap.m_fEnemyShootDelayMax;
		m_fEnemyHideDelayMin = cap.m_fEnemyHideDelayMin;
		m_fEnemyHideDelayMax = cap.m_fEnemyHideDelayMax;
		m_fEnemyShowDelayMin = cap.m_fEnemyShowDelayMin;
		m_fEnemyShowDelayMax = cap.m_fEnemyShowDelayMax;
		m_nEnemyAtSameTime = cap.m_nEnemyAtSameTime;
		m_fEnemyTimeToSpawn = cap.m_fEnemyTimeToSpawn;
		m_fEnemyEndPercentDelay = cap.m_fEnemyEndPercentDelay;
		m_nHeartLifeCount = cap.m_nHeartLifeCount;
		m_fPlayerIdleDelayMin = cap.m_fPlayerIdleDelayMin;
		m_fPlayerIdleDelayMax = cap.m_fPlayerIdleDelayMax;
		m_fPlayerHideEmptySpeed = cap.m_fPlayerHideEmptySpeed;
		m_fPlayerHideFullSpeed = cap.m_fPlayerHideFullSpeed;
		m_fPlayerShootDelay = cap.m_fPlayerShootDelay;
		m_nHidingPlaceCount = cap.m_nHidingPlaceCount;
		m_nHidingPlaceUsed = cap.m_nHidingPlaceUsed;
		m_nBulletCount = cap.m_nBulletCount;
		m_fBulletReloadTime = cap.m_fBulletReloadTime;
    }

    /// <summary>
    /// GetInt and GetFloat return the passed default when a key is missing, so any value never
    /// saved keeps what Init or Copy put there; for that reason Load must run after those, not
    /// before.
    /// </summary>
    public override void Load()
    {
        m_nEnemyCount = PlayerPrefs.GetInt(m_sPrefix + "EnemyCount", m_nEnemyCount);
		m_fEnemyShowDelayMin = PlayerPrefs.GetFloat(m_sPrefix + "EnemyShowDelayMin", m_fEnemyShowDelayMin);
		m_fEnemyShowDelayMax = PlayerPrefs.GetFloat(m_sPrefix + "EnemyShowDelayMax", m_fEnemyShowDelayMax);
		m_fEnemyShootDelayMin = PlayerPrefs.GetFloat(m_sPrefix + "EnemyShootDelayMin", m_fEnemyShootDelayMin);
		m_fEnemyShootDelayMax = PlayerPrefs.GetFloat(m_sPrefix + "EnemyShootDelayMax", m_fEnemyShootDelayMax);
		m_fEnemyHideDelayMin = PlayerPrefs.GetFloat(m_sPrefix + "EnemyHideDelayMin", m_fEnemyHideDelayMin);
		m_fEnemyHideDelayMax = PlayerPrefs.GetFloat(m_sPrefix + "EnemyHideDelayMax", m_fEnemyHideDelayMax);
		m_fEnemyIdleDelayMin = PlayerPrefs.GetFloat(m_sPrefix + "EnemyIdleDelayMin", m_fEnemyIdleDelayMin);
		m_fEnemyIdleDelayMax = PlayerPrefs.GetFloat(m_sPrefix + "EnemyIdleDelayMax", m_fEnemyIdleDelayMax);
		m_nEnemyAtSameTime = PlayerPrefs.GetInt(m_sPrefix + "EnemyAtSameTime", m_nEnemyAtSameTime);
		m_fEnemyTimeToSpawn = PlayerPrefs.GetFloat(m_sPrefix + "EnemyTimeToSpawn", m_fEnemyTimeToSpawn);
		m_fEnemyEndPercentDelay = PlayerPrefs.GetFloat(m_sPrefix + "EnemyEndPercentDelay", m_fEnemyEndPercentDelay);
		m_nHeartLifeCount = PlayerPrefs.GetInt(m_sPrefix + "HeartLifeCount", m_nHeartLifeCount);
		// The two hide speeds are stored under GaugeEmptySpeed and GaugeFullSpeed rather than
		// their field names; Save uses the same keys, so renaming one side alone would cut off the
		// stored values.
		m_fPlayerHideEmptySpeed = PlayerPrefs.GetFloat(m_sPrefix + "GaugeEmptySpeed", m_fPlayerHideEmptySpeed);
		m_fPlayerHideFullSpeed = PlayerPrefs.GetFloat(m_sPrefix + "GaugeFullSpeed", m_fPlayerHideFullSpeed);
		m_fPlayerShootDelay = PlayerPrefs.GetFloat(m_sPrefix + "PlayerShootDelay", m_fPlayerShootDelay);
		m_nHidingPlaceCount = PlayerPrefs.GetInt(m_sPrefix + "HidingPlaceCount", m_nHidingPlaceCount);
		m_nHidingPlaceUsed = PlayerPrefs.GetInt(m_sPrefix + "HidingPlaceUsed", m_nHidingPlaceUsed);
		m_nBulletCount = PlayerPrefs.GetInt(m_sPrefix + "BulletCount", m_nBulletCount);
		m_fBulletReloadTime = PlayerPrefs.GetFloat(m_sPrefix + "BulletReloadTime", m_fBulletReloadTime);
		// Clamping runs after every read so it sees the loaded count. Example: stored
		// HidingPlaceCount 6, HidingPlaceUsed 7 and EnemyAtSameTime 2 give Used 6 and AtSameTime
		// 2.
		m_nHidingPlaceUsed = Mathf.Min(m_nHidingPlaceUsed, m_nHidingPlaceCount);
		m_nEnemyAtSameTime = Mathf.Min(m_nEnemyAtSameTime, m_nHidingPlaceCount);
    }

    /// <summary>
    /// Key names must match Load exactly. No clamping happens here, so values are written as they
    /// are and only corrected on the next Load.
    /// </summary>
    public override void Save()
    {
        PlayerPrefs.SetInt(m_sPrefix + "EnemyCount", m_nEnemyCount);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyShowDelayMin", m_fEnemyShowDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyShowDelayMax", m_fEnemyShowDelayMax);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyShootDelayMin", m_fEnemyShootDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyShootDelayMax", m_fEnemyShootDelayMax);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyHideDelayMin", m_fEnemyHideDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyHideDelayMax", m_fEnemyHideDelayMax);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyIdleDelayMin", m_fEnemyIdleDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyIdleDelayMax", m_fEnemyIdleDelayMax);
		PlayerPrefs.SetInt(m_sPrefix + "EnemyAtSameTime", m_nEnemyAtSameTime);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyTimeToSpawn", m_fEnemyTimeToSpawn);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyEndPercentDelay", m_fEnemyEndPercentDelay);
		PlayerPrefs.SetInt(m_sPrefix + "HeartLifeCount", m_nHeartLifeCount);
		PlayerPrefs.SetFloat(m_sPrefix + "GaugeEmptySpeed", m_fPlayerHideEmptySpeed);
		PlayerPrefs.SetFloat(m_sPrefix + "GaugeFullSpeed", m_fPlayerHideFullSpeed);
		PlayerPrefs.SetFloat(m_sPrefix + "PlayerShootDelay", m_fPlayerShootDelay);
		PlayerPrefs.SetInt(m_sPrefix + "HidingPlaceCount", m_nHidingPlaceCount);
		PlayerPrefs.SetInt(m_sPrefix + "HidingPlaceUsed", m_nHidingPlaceUsed);
		PlayerPrefs.SetInt(m_sPrefix + "BulletCount", m_nBulletCount);
		PlayerPrefs.SetFloat(m_sPrefix + "BulletReloadTime", m_fBulletReloadTime);
        // Flushes PlayerPrefs to persistent storage once, after all the writes above.
        PlayerPrefs.Save();
    }
}
