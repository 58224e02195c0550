/*
 * Fills the difficulty tables: nine levels, each with a shooting entry and an arrival entry,
 * stored once as origin defaults and once as editable custom copies, plus a single minimum and
 * maximum entry for spinners. Init first creates and prefixes every entry. It then sets the nine
 * shooting entries and builds the nine arrival entries from them with Copy and overrides. Only
 * after that does it copy each origin entry into its custom twin. Each step reads values written
 * by the step before, so the order cannot change.
 */
using UnityEngine;

public class ATT_Settings : Settings 
{
	//***************************************************
	public ATT_Settings() {}

	//***************************************************
	public override void Init() 
	{
		// The loops scale with this count, but the per-level blocks below use indices 0 to 8
		// directly, so changing it means editing those blocks too.
		m_nDifficultyCount = 9;


		//init params
		int nCountTab = 2;
		// Layout of both arrays: index i (0 to 8) is the shooting entry of level i and i + 9 its
		// arrival entry, e.g. level 4 arrival sits at 13.
		m_originParams = new ATT_Params[m_nDifficultyCount * nCountTab];
		m_customParams = new ATT_Params[m_nDifficultyCount * nCountTab];

		for(int i = 0; i < m_nDifficultyCount; i++) 
		{			
			m_originParams[i] = new ATT_Params();
			// Each prefix encodes table, half (A for indices 0 to 8, D for 9 to 17) and level,
			// e.g. i = 2 gives ATT_ORIGIN_A_2- and ATT_CUSTOM_D_2-.
			m_originParams[i].m_sPrefix = "ATT_ORIGIN_A_"+i+"-";

			m_customParams[i] = new ATT_Params();
			m_customParams[i].m_sPrefix = "ATT_CUSTOM_A_"+i+"-";

			m_originParams[i+m_nDifficultyCount] = new ATT_Params();
			m_originParams[i+m_nDifficultyCount].m_sPrefix = "ATT_ORIGIN_D_"+i+"-";

			m_customParams[i+m_nDifficultyCount] = new ATT_Params();
			m_customParams[i+m_nDifficultyCount].m_sPrefix = "ATT_CUSTOM_D_"+i+"-";
		}

		//for spinners
		m_minParams = new ATT_Params();
		// Spinner bounds are single entries shared by every level and both halves, with prefixes
		// of their own.
		m_minParams.m_sPrefix = "ATT_MIN-";

		m_maxParams = new ATT_Params();
		m_maxParams.m_sPrefix = "ATT_MAX-";

		//-----------------------------------------------------
		//params ON SHOOTING
		//-----------------------------------------------------
		ATT_Params cParams;

		//AMATEUR 1
		cParams = (ATT_Params)m_originParams[0];
		// Across the nine shooting entries, the group sets heart lives (5, 4, 3) and speed ratios
		// (0.8, 0.9, 1). The position inside a group sets enemy count (6, 10, 15), wagon count (4,
		// 6, 6) and obstacle times. No AI field is assigned here.
		cParams.m_nEnemyCount = 6;
		cParams.m_nEnemyByWagonMax = 2;
		cParams.m_fEnemyIdleDelayMin = 3;
		cParams.m_fEnemyIdleDelayMax = 5;
		cParams.m_nHeartLifeCount = 5;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 4;
		cParams.m_fObstacleMinTime = 5;
		cParams.m_fObstacleMaxTime = 8;
		cParams.m_fTrainSpeedRatio = 0.8f;
		cParams.m_fHorseSpeedRatio = 0.8f;		

		//AMATEUR 2
		cParams = (ATT_Params)m_originParams[1];
		cParams.m_nEnemyCount = 10;
		cParams.m_nEnemyByWagonMax = 2;
		cParams.m_fEnemyIdleDelayMin = 2;
		cParams.m_fEnemyIdleDelayMax = 4;
		cParams.m_nHeartLifeCount = 5;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 6;
		cParams.m_fObstacleMinTime = 4;
		cParams.m_fObstacleMaxTime = 7;
		cParams.m_fTrainSpeedRatio = 0.8f;
		cParams.m_fHorseSpeedRatio = 0.8f;

		//AMATEUR 3
		cParams = (ATT_Params)m_originParams[2];
		cParams.m_nEnemyCount = 15;
		cParams.m_nEnemyByWagonMax = 3;
		cParams.m_fEnemyIdleDelayMin = 1.5f;
		cParams.m_fEnemyIdleDelayMax = 3;
		cParams.m_nHeartLifeCount = 5;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 6;
		cParams.m_fObstacleMinTime = 3;
		cParams.m_fObstacleMaxTime = 6.5f;
		cParams.m_fTrainSpeedRatio = 0.8f;
		cParams.m_fHorseSpeedRatio = 0.8f;

		//DIFFICULT 1
		cParams = (ATT_Params)m_originParams[3];
		cParams.m_nEnemyCount = 6;
		cParams.m_nEnemyByWagonMax = 2;
		cParams.m_fEnemyIdleDelayMin = 5;
		cParams.m_fEnemyIdleDelayMax = 8;
		cParams.m_nHeartLifeCount = 4;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 4;
		cParams.m_fObstacleMinTime = 5;
		cParams.m_fObstacleMaxTime = 8;
		cParams.m_fTrainSpeedRatio = 0.9f;
		cParams.m_fHorseSpeedRatio = 0.9f;

		//DIFFICULT 2
		cParams = (ATT_Params)m_originParams[4];
		cParams.m_nEnemyCount = 10;
		cParams.m_nEnemyByWagonMax = 2;
		cParams.m_fEnemyIdleDelayMin = 1;
		cParams.m_fEnemyIdleDelayMax = 3;
		cParams.m_nHeartLifeCount = 4;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 6;
		cParams.m_fObstacleMinTime = 4;
		cParams.m_fObstacleMaxTime = 7;
		cParams.m_fTrainSpeedRatio = 0.9f;
		cParams.m_fHorseSpeedRatio = 0.9f;

		//DIFFICULT 3
		cParams = (ATT_Params)m_originParams[5];
		cParams.m_nEnemyCount = 15;
		cParams.m_nEnemyByWagonMax = 3;
		cParams.m_fEnemyIdleDelayMin = 1;
		cParams.m_fEnemyIdleDelayMax = 3;
		cParams.m_nHeartLifeCount = 4;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 6;
		cParams.m_fObstacleMinTime = 3;
		cParams.m_fObstacleMaxTime = 6.5f;
		cParams.m_fTrainSpeedRatio = 0.9f;
		cParams.m_fHorseSpeedRatio = 0.9f;

		//TERMINATOR 1
		cParams = (ATT_Params)m_originParams[6];
		cParams.m_nEnemyCount = 6;
		cParams.m_nEnemyByWagonMax = 2;
		cParams.m_fEnemyIdleDelayMin = 3;
		cParams.m_fEnemyIdleDelayMax = 5;
		cParams.m_nHeartLifeCount = 3;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 4;
		cParams.m_fObstacleMinTime = 5;
		cParams.m_fObstacleMaxTime = 8;
		cParams.m_fTrainSpeedRatio = 1;
		cParams.m_fHorseSpeedRatio = 1;

		//TERMINATOR 2
		cParams = (ATT_Params)m_originParams[7];
		cParams.m_nEnemyCount = 10;
		cParams.m_nEnemyByWagonMax = 2;
		cParams.m_fEnemyIdleDelayMin = 2;
		cParams.m_fEnemyIdleDelayMax = 4;
		cParams.m_nHeartLifeCount = 3;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 6;
		cParams.m_fObstacleMinTime = 4;
		cParams.m_fObstacleMaxTime = 7;
		cParams.m_fTrainSpeedRatio = 1;
		cParams.m_fHorseSpeedRatio = 1;

		//TERMINATOR 3
		cParams = (ATT_Params)m_originParams[8];
		cParams.m_nEnemyCount = 15;
		cParams.m_nEnemyByWagonMax = 3;
		cParams.m_fEnemyIdleDelayMin = 1.5f;
		cParams.m_fEnemyIdleDelayMax = 3;
		cParams.m_nHeartLifeCount = 3;
		cParams.m_fPlayerShootDelay = 0.6f;
		cParams.m_nBulletCount = 10;
		cParams.m_fBulletReloadTime = 0.2f;
		cParams.m_nWagonCount = 6;
		cParams.m_fObstacleMinTime = 3;
		cParams.m_fObstacleMaxTime = 6.5f;
		cParams.m_fTrainSpeedRatio = 1;
		cParams.m_fHorseSpeedRatio = 1;

		//-----------------------------------------------------
		//params ON ARRIVAL
		//-----------------------------------------------------
		for(int i = 0; i < m_nDifficultyCount; i++) 
		{	
			// The source index is mirrored: arrival entry 9 + i starts as a copy of shooting entry
			// 8 - i. Index 9 (AMATEUR 1 arrival) therefore inherits TERMINATOR 3's 3 heart lives,
			// 6 wagons and 3 to 6.5 obstacle times, while index 17 inherits AMATEUR 1's 5 lives
			// and 4 wagons. This must run after the shooting blocks it reads and before the
			// overrides below, which it would otherwise erase.
			m_originParams[i + m_nDifficultyCount].Copy(m_originParams[m_nDifficultyCount - 1 - i]);
		}

		//AMATEUR 1
		cParams = (ATT_Params)m_originParams[0 + m_nDifficultyCount];
		// Arrival overrides touch only enemy count, the four AI fields and the speed ratios. The
		// group sets AI shoot and jump range (130, 80, 50); the position sets enemy count (16, 12,
		// 8) and speed ratios (0.8, 0.9, 1). Every other field keeps its mirrored shooting value.
		cParams.m_nEnemyCount = 16;
		cParams.m_fAiShootRange = 130;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 130;
		cParams.m_fTrainSpeedRatio = 0.8f;
		cParams.m_fHorseSpeedRatio = 0.8f;

		//AMATEUR 2
		cParams = (ATT_Params)m_originParams[1 + m_nDifficultyCount];
		cParams.m_nEnemyCount = 12;
		cParams.m_fAiShootRange = 130;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 130;
		cParams.m_fTrainSpeedRatio = 0.9f;
		cParams.m_fHorseSpeedRatio = 0.9f;

		//AMATEUR 3
		cParams = (ATT_Params)m_originParams[2 + m_nDifficultyCount];
		cParams.m_nEnemyCount = 8;
		cParams.m_fAiShootRange = 130;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 130;
		cParams.m_fTrainSpeedRatio = 1;
		cParams.m_fHorseSpeedRatio = 1;

		//DIFFICULT 1
		cParams = (ATT_Params)m_originParams[3 + m_nDifficultyCount];
		cParams.m_nEnemyCount = 16;
		cParams.m_fAiShootRange = 80;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 80;
		cParams.m_fTrainSpeedRatio = 0.8f;
		cParams.m_fHorseSpeedRatio = 0.8f;

		//DIFFICULT 2
		cParams = (ATT_Params)m_originParams[4 + m_nDifficultyCount];
		cParams.m_nEnemyCount = 12;
		cParams.m_fAiShootRange = 80;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 80;
		cParams.m_fTrainSpeedRatio = 0.9f;
		cParams.m_fHorseSpeedRatio = 0.9f;

		//DIFFICULT 3
		cParams = (ATT_Params)m_originParams[5 + m_nDifficultyCount];
		cParams.m_nEnemyCount = 8;
		cParams.m_fAiShootRange = 80;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 80;
		cParams.m_fTrainSpeedRatio = 1;
		cParams.m_fHorseSpeedRatio = 1;

		//TERMINATOR 1
		cParams = (ATT_Params)m_originParams[6 + m_nDifficultyCount];
		cParams.m_nEnemyCount = 16;
		cParams.m_fAiShootRange = 50;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 50;
		cParams.m_fTrainSpeedRatio = 0.8f;
		cParams.m_fHorseSpeedRatio = 0.8f;

		//TERMINATOR 2
		cParams = (ATT_Params)m_originParams[7 + m_nDifficultyCount];
		cParams.m_nEnemyCount = 12;
		cParams.m_fAiShootRange = 50;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 50;
		cParams.m_fTrainSpeedRatio = 0.9f;
		cParams.m_fHorseSpeedRatio = 0.9f;

		//TERMINATOR 3
		cParams = (ATT_Params)m_originParams[8 + m_nDifficultyCount];
		cParams.m_nEnemyCount = 8;
		cParams.m_fAiShootRange = 50;
		cParams.m_fAiShootDelay = 0.6f;
		cParams.m_fAiShootRandom = 0.5f;
		cParams.m_fAiJumpRange = 50;
		cParams.m_fTrainSpeedRatio = 1;
		cParams.m_fHorseSpeedRatio = 1;



		//-----------------------------------------------------		
		for (int i = 0; i < m_nDifficultyCount*nCountTab; i++) 
		{
			// Runs after all origin values are final, so every custom entry, arrival ones
			// included, starts equal to its origin twin; custom entries get no other values in
			// this method.
			m_customParams[i].Copy(m_originParams[i]);
		}

		//-----------------------------------------------------
		//params for spinners
		ATT_Params cMin = (ATT_Params)m_minParams;
		// Lower bounds per field. Every value this method assigns to an origin entry lies between
		// the matching min and max, e.g. enemy counts 6 to 16 against 1 to 16, obstacle min times
		// 3 to 5 against 3 to 6.
		cMin.m_nEnemyCount = 1;
		cMin.m_nEnemyByWagonMax = 1;
		cMin.m_fEnemyIdleDelayMin = 1;
		cMin.m_fEnemyIdleDelayMax = 2;
		cMin.m_nHeartLifeCount = 1;
		cMin.m_fPlayerShootDelay = 0.1f;
		cMin.m_fAiShootRange = 20;
		cMin.m_fAiShootDelay = 0.1f;
		cMin.m_fAiShootRandom = 0.1f;
		cMin.m_fAiJumpRange = 50;
		cMin.m_nBulletCount = 5;
		cMin.m_fBulletReloadTime = 0.05f;
		cMin.m_nWagonCount = 3;
		cMin.m_fObstacleMinTime = 3;
		cMin.m_fObstacleMaxTime = 4;
		cMin.m_fTrainSpeedRatio = 0.5f;
		cMin.m_fHorseSpeedRatio = 0.5f;

		ATT_Params cMax = (ATT_Params)m_maxParams;
		// Max enemy count 16 equals the largest arrival count, and min jump range 50 the
		// TERMINATOR arrival range, so those defaults sit exactly on the spinner limits.
		cMax.m_nEnemyCount = 16;
		cMax.m_nEnemyByWagonMax = 6;
		cMax.m_fEnemyIdleDelayMin = 5;
		cMax.m_fEnemyIdleDelayMax = 9;
		cMax.m_nHeartLifeCount = 9;
		cMax.m_fPlayerShootDelay = 2.5f;
		cMax.m_fAiShootRange = 500;
		cMax.m_fAiShootDelay = 5;
		cMax.m_fAiShootRandom = 2;
		cMax.m_fAiJumpRange = 500;
		cMax.m_nBulletCount = 12;
		cMax.m_fBulletReloadTime = 1;
		cMax.m_nWagonCount = 15;
		cMax.m_fObstacleMinTime = 6;
		cMax.m_fObstacleMaxTime = 12;
		cMax.m_fTrainSpeedRatio = 1.5f;
		cMax.m_fHorseSpeedRatio = 1.5f;

	}
}
