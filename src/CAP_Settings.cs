/// <summary>
/// Builds every parameter set for the mode: eighteen factory sets, eighteen matching custom sets,
/// and one lower-bound and one upper-bound set. Init fills the first nine factory sets by hand,
/// copies them into the second nine, and then seeds each custom set from the factory set at the
/// same index. Several values depend on CAP_Engine.Instance.m_bIsPiratesRules at the moment Init
/// runs, so that flag must be set first; changing it later leaves these sets untouched until Init
/// runs again. Each set gets its own PlayerPrefs prefix, so stored values never collide.
/// </summary>
public class CAP_Settings : Settings
{
    public override void Init()
    {
        // The engine is read once here, and only its m_bIsPiratesRules flag is used, to choose
        // hiding-place counts and some enemy shoot delays.
        CAP_Engine engine = CAP_Engine.Instance;
        // Both arrays share one layout: index i (0–8) is the first mode for difficulty i, and
        // index i + 9 is the second mode for the same difficulty, so with two modes each array
        // holds 18 sets.
        m_nDifficultyCount = 9;
        int nDifficultyModeCount = 2;
        this.m_originParams = new CAP_Params[this.m_nDifficultyCount * nDifficultyModeCount];
        this.m_customParams = new CAP_Params[this.m_nDifficultyCount * nDifficultyModeCount];
        // Prefixes combine origin or custom, the mode letter and the difficulty index; for
        // example, i = 4 gives CAP_ORIGIN_A_4- and CAP_CUSTOM_D_4-. They must stay unique or two
        // sets would read and write the same keys.
        for (int i = 0; i < this.m_nDifficultyCount; i++)
        {
            this.m_originParams[i] = new CAP_Params();
            this.m_originParams[i].m_sPrefix = "CAP_ORIGIN_A_" + i + "-";
            this.m_customParams[i] = new CAP_Params();
            this.m_customParams[i].m_sPrefix = "CAP_CUSTOM_A_" + i + "-";

            this.m_originParams[i + m_nDifficultyCount] = new CAP_Params();
            this.m_originParams[i + m_nDifficultyCount].m_sPrefix = "CAP_ORIGIN_D_" + i + "-";
            this.m_customParams[i + m_nDifficultyCount] = new CAP_Params();
            this.m_customParams[i + m_nDifficultyCount].m_sPrefix = "CAP_CUSTOM_D_" + i + "-";
        }

        this.m_minParams = new CAP_Params();
        this.m_minParams.m_sPrefix = "CAP_MIN" + "-";
        this.m_maxParams = new CAP_Params();
        this.m_maxParams.m_sPrefix = "CAP_MAX" + "-";

		//Level 1 attack
		CAP_Params cap = (CAP_Params)this.m_originParams[0];
		// Difficulties 0–2, 3–5 and 6–8 repeat the same enemy ramp: 10, 13 and 16 enemies, with 1,
		// 2 and 3 at once. The three groups differ only in lives (5, 4, 3) and hide-empty speed
		// (0.1, 0.15, 0.2).
		cap.m_nEnemyCount = 10;
		cap.m_fEnemyIdleDelayMin = 3f;
		cap.m_fEnemyIdleDelayMax = 6f;
		cap.m_fEnemyShootDelayMin = 1f;
		cap.m_fEnemyShootDelayMax = 2f;
		cap.m_fEnemyHideDelayMin = 1.5f;
		cap.m_fEnemyHideDelayMax = 2f;
		cap.m_fEnemyShowDelayMin = 3f;
		cap.m_fEnemyShowDelayMax = 6f;
		cap.m_nEnemyAtSameTime = 1;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 5;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.1f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		// The hiding-place count is 6 under pirates rules and 7 otherwise, while HidingPlaceUsed
		// stays 4 in both cases.
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceCount = 6;
		}
		else
		{
			cap.m_nHidingPlaceCount = 7;
		}
		cap.m_nHidingPlaceUsed = 4;
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;

		//Level 2 attack
		cap = (CAP_Params)this.m_originParams[1];
		cap.m_nEnemyCount = 13;
		cap.m_fEnemyIdleDelayMin = 2.5f;
		cap.m_fEnemyIdleDelayMax = 5.5f;
		// m_fEnemyShootDelayMin is set in the branch below, so the shoot range is 1–1.75 under
		// pirates rules and 0.75–1.75 otherwise.
		cap.m_fEnemyShootDelayMax = 1.75f;
		cap.m_fEnemyHideDelayMin = 1f;
		cap.m_fEnemyHideDelayMax = 1.75f;
		cap.m_fEnemyShowDelayMin = 2.5f;
		cap.m_fEnemyShowDelayMax = 6f;
		cap.m_nEnemyAtSameTime = 2;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 5;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.1f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceCount = 6;
			cap.m_fEnemyShootDelayMin = 1f;
			// At this level 4 of 6 places are used under pirates rules and 5 of 7 otherwise.
			cap.m_nHidingPlaceUsed = 4;
		}
		else
		{
			cap.m_fEnemyShootDelayMin = 0.75f;
			cap.m_nHidingPlaceCount = 7;
			cap.m_nHidingPlaceUsed = 5;
		}
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;

		//Level 3 attack
		cap = (CAP_Params)this.m_originParams[2];
        cap.m_nEnemyCount = 16;
		cap.m_fEnemyIdleDelayMin = 2.25f;
		cap.m_fEnemyIdleDelayMax = 5f;
		cap.m_fEnemyShootDelayMin = 0.5f;
		cap.m_fEnemyShootDelayMax = 1.25f;
		cap.m_fEnemyHideDelayMin = 0.75f;
		cap.m_fEnemyHideDelayMax = 1.5f;
		cap.m_fEnemyShowDelayMin = 2.25f;
		cap.m_fEnemyShowDelayMax = 6f;
		// Three enemies at once fits both hiding counts; if a custom edit later lowers
		// HidingPlaceCount below this, CAP_Params.Load lowers it to match on the next load.
		cap.m_nEnemyAtSameTime = 3;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 5;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.1f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceUsed = 5;
			cap.m_nHidingPlaceCount = 6;
			cap.m_fEnemyShootDelayMin = 0.75f;
		}
		else
		{
			// Without pirates rules all seven places are in use (7 of 7); with them, 5 of 6.
			cap.m_nHidingPlaceUsed = 7;
			cap.m_nHidingPlaceCount = 7;
			cap.m_fEnemyShootDelayMin = 0.5f;
		}
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;

		// Same enemy values as index 0; only lives (4) and hide-empty speed (0.15) change.
		cap = (CAP_Params)this.m_originParams[3];
		cap.m_nEnemyCount = 10;
		cap.m_fEnemyIdleDelayMin = 3f;
		cap.m_fEnemyIdleDelayMax = 6f;
		cap.m_fEnemyShootDelayMin = 1f;
		cap.m_fEnemyShootDelayMax = 2f;
		cap.m_fEnemyHideDelayMin = 1.5f;
		cap.m_fEnemyHideDelayMax = 2f;
		cap.m_fEnemyShowDelayMin = 3f;
		cap.m_fEnemyShowDelayMax = 6f;
		cap.m_nEnemyAtSameTime = 1;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 4;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.15f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceCount = 6;
		}
		else
		{
			cap.m_nHidingPlaceCount = 7;
		}
		cap.m_nHidingPlaceUsed = 4;
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;

		// Mirrors index 1 except for lives (4) and hide-empty speed (0.15).
		cap = (CAP_Params)this.m_originParams[4];
		cap.m_nEnemyCount = 13;
		cap.m_fEnemyIdleDelayMin = 2.5f;
		cap.m_fEnemyIdleDelayMax = 5.5f;
		cap.m_fEnemyShootDelayMax = 1.75f;
		cap.m_fEnemyHideDelayMin = 1f;
		cap.m_fEnemyHideDelayMax = 1.75f;
		cap.m_fEnemyShowDelayMin = 2.5f;
		cap.m_fEnemyShowDelayMax = 6f;
		cap.m_nEnemyAtSameTime = 2;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 4;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.15f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceCount = 6;
			cap.m_fEnemyShootDelayMin = 1f;
			cap.m_nHidingPlaceUsed = 4;
		}
		else
		{
			cap.m_fEnemyShootDelayMin = 0.75f;
			cap.m_nHidingPlaceCount = 7;
			cap.m_nHidingPlaceUsed = 5;
		}
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;

		// Mirrors index 2 except for lives (4) and hide-empty speed (0.15).
		cap = (CAP_Params)this.m_originParams[5];
        cap.m_nEnemyCount = 16;
		cap.m_fEnemyIdleDelayMin = 2.25f;
		cap.m_fEnemyIdleDelayMax = 5f;
		cap.m_fEnemyShootDelayMin = 0.5f;
		cap.m_fEnemyShootDelayMax = 1.25f;
		cap.m_fEnemyHideDelayMin = 0.75f;
		cap.m_fEnemyHideDelayMax = 1.5f;
		cap.m_fEnemyShowDelayMin = 2.25f;
		cap.m_fEnemyShowDelayMax = 6f;
		cap.m_nEnemyAtSameTime = 3;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 4;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.15f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceUsed = 5;
			cap.m_nHidingPlaceCount = 6;
			cap.m_fEnemyShootDelayMin = 0.75f;
		}
		else
		{
			cap.m_nHidingPlaceUsed = 7;
			cap.m_nHidingPlaceCount = 7;
			cap.m_fEnemyShootDelayMin = 0.5f;
		}
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;

		// The group with the fewest lives: 3 hearts and hide-empty speed 0.2, otherwise the same
		// as index 0.
		cap = (CAP_Params)this.m_originParams[6];
		cap.m_nEnemyCount = 10;
		cap.m_fEnemyIdleDelayMin = 3f;
		cap.m_fEnemyIdleDelayMax = 6f;
		cap.m_fEnemyShootDelayMin = 1f;
		cap.m_fEnemyShootDelayMax = 2f;
		cap.m_fEnemyHideDelayMin = 1.5f;
		cap.m_fEnemyHideDelayMax = 2f;
		cap.m_fEnemyShowDelayMin = 3f;
		cap.m_fEnemyShowDelayMax = 6f;
		cap.m_nEnemyAtSameTime = 1;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 3;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.2f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceCount = 6;
		}
		else
		{
			cap.m_nHidingPlaceCount = 7;
		}
		cap.m_nHidingPlaceUsed = 4;
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;

		// Mirrors index 1 except for lives (3) and hide-empty speed (0.2).
		cap = (CAP_Params)this.m_originParams[7];
		cap.m_nEnemyCount = 13;
		cap.m_fEnemyIdleDelayMin = 2.5f;
		cap.m_fEnemyIdleDelayMax = 5.5f;
		cap.m_fEnemyShootDelayMax = 1.75f;
		cap.m_fEnemyHideDelayMin = 1f;
		cap.m_fEnemyHideDelayMax = 1.75f;
		cap.m_fEnemyShowDelayMin = 2.5f;
		cap.m_fEnemyShowDelayMax = 6f;
		cap.m_nEnemyAtSameTime = 2;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 3;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.2f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceCount = 6;
			cap.m_fEnemyShootDelayMin = 1f;
			cap.m_nHidingPlaceUsed = 4;
		}
		else
		{
			cap.m_fEnemyShootDelayMin = 0.75f;
			cap.m_nHidingPlaceCount = 7;
			cap.m_nHidingPlaceUsed = 5;
		}
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;

		// Mirrors index 2 except for lives (3) and hide-empty speed (0.2).
		cap = (CAP_Params)this.m_originParams[8];
        cap.m_nEnemyCount = 16;
		cap.m_fEnemyIdleDelayMin = 2.25f;
		cap.m_fEnemyIdleDelayMax = 5f;
		cap.m_fEnemyShootDelayMin = 0.5f;
		cap.m_fEnemyShootDelayMax = 1.25f;
		cap.m_fEnemyHideDelayMin = 0.75f;
		cap.m_fEnemyHideDelayMax = 1.5f;
		cap.m_fEnemyShowDelayMin = 2.25f;
		cap.m_fEnemyShowDelayMax = 6f;
		cap.m_nEnemyAtSameTime = 3;
		cap.m_fEnemyTimeToSpawn = 2f;
		cap.m_fEnemyEndPercentDelay = 50f;
		cap.m_nHeartLifeCount = 3;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 6f;
		cap.m_fPlayerHideEmptySpeed = 0.2f;
		cap.m_fPlayerHideFullSpeed = 0.3f;
		cap.m_fPlayerShootDelay = 0.6f;
		if (engine.m_bIsPiratesRules)
		{
			cap.m_nHidingPlaceUsed = 5;
			cap.m_nHidingPlaceCount = 6;
			cap.m_fEnemyShootDelayMin = 0.75f;
		}
		else
		{
			cap.m_nHidingPlaceUsed = 7;
			cap.m_nHidingPlaceCount = 7;
			cap.m_fEnemyShootDelayMin = 0.5f;
		}
		cap.m_nBulletCount = 10;
		cap.m_fBulletReloadTime = 0.2f;
		
        // The second mode starts as an exact copy of the first for each difficulty. Copy keeps the
        // target's prefix, so index i + 9 still stores under its D key. This loop must run after
        // all nine sets above are filled.
        for (int i = 0; i < m_nDifficultyCount; i++)
        {
            this.m_originParams[i + m_nDifficultyCount].Copy(this.m_originParams[i]);
        }
        // Every one of the 18 custom slots starts equal to the factory set at the same index. It
        // must run after the previous loop so that slots 9–17 copy filled values rather than
        // constructor defaults.
        for (int i = 0; i < m_nDifficultyCount * nDifficultyModeCount; i++)
        {
            this.m_customParams[i].Copy(this.m_originParams[i]);
        }

        // Init Min & Max
		cap = (CAP_Params)this.m_minParams;
        // Lower bounds for each value; every factory value at indices 0–8 sits at or above these.
        // Together with the 100 in the max set, the 0 here keeps EnemyEndPercentDelay within
        // 0–100.
        cap.m_nEnemyCount = 1;
		cap.m_fEnemyIdleDelayMin = 1f;
		cap.m_fEnemyIdleDelayMax = 3f;
		cap.m_fEnemyShootDelayMin = 0.1f;
		cap.m_fEnemyShootDelayMax = 1f;
		cap.m_fEnemyHideDelayMin = 0.1f;
		cap.m_fEnemyHideDelayMax = 1f;
		cap.m_fEnemyShowDelayMin = 2f;
		cap.m_fEnemyShowDelayMax = 4f;
		cap.m_nEnemyAtSameTime = 1;
		cap.m_fEnemyTimeToSpawn = 0.1f;
		cap.m_fEnemyEndPercentDelay = 0f;
		cap.m_nHeartLifeCount = 1;
		cap.m_fPlayerIdleDelayMin = 1f;
		cap.m_fPlayerIdleDelayMax = 4f;
		cap.m_fPlayerHideEmptySpeed = 0.01f;
		cap.m_fPlayerHideFullSpeed = 0.01f;
		cap.m_fPlayerShootDelay = 0.1f;
		cap.m_nHidingPlaceCount = 1;
		cap.m_nHidingPlaceUsed = 1;
		cap.m_nBulletCount = 5;
		cap.m_fBulletReloadTime = 0.05f;
        
        // Upper bounds. Factory values for enemy count (16), hiding places (7) and the player's
        // shortest idle delay (4) already sit on these limits.
        cap = (CAP_Params)this.m_maxParams;
        // EnemyAtSameTime may go up to 5 here, but CAP_Params.Load caps it at the set's
        // HidingPlaceCount; with 6 or 7 places, the limit of 5 is the one that applies.
        cap.m_nEnemyCount = 16;
		cap.m_fEnemyIdleDelayMin = 6f;
		cap.m_fEnemyIdleDelayMax = 9f;
		cap.m_fEnemyShootDelayMin = 1.5f;
		cap.m_fEnemyShootDelayMax = 3f;
		cap.m_fEnemyHideDelayMin = 1.5f;
		cap.m_fEnemyHideDelayMax = 3f;
		cap.m_fEnemyShowDelayMin = 4f;
		cap.m_fEnemyShowDelayMax = 9f;
		cap.m_nEnemyAtSameTime = 5;
		cap.m_fEnemyTimeToSpawn = 5f;
		cap.m_fEnemyEndPercentDelay = 100f;
		cap.m_nHeartLifeCount = 9;
		cap.m_fPlayerIdleDelayMin = 4f;
		cap.m_fPlayerIdleDelayMax = 8f;
		cap.m_fPlayerHideEmptySpeed = 0.5f;
		cap.m_fPlayerHideFullSpeed = 0.5f;
		cap.m_fPlayerShootDelay = 2.5f;
		cap.m_nHidingPlaceCount = 7;
		cap.m_nHidingPlaceUsed = 7;
		cap.m_nBulletCount = 12;
		cap.m_fBulletReloadTime = 1f;
    }
}
