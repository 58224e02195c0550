/*
 * Runs one fort attack as a subclass of Engine, either offline or on the server, and mirrors it on
 * a client. Awake picks the role and Init creates the attacker; InitCap then draws the enemies as
 * a serial string, sends it to the client on the server, and builds them through InitEnemys, which
 * is also how a client builds them. Each frame, Update drives the enemy and player controllers and
 * retires dead enemies so the queue at each hiding place moves up; it also turns a defender's
 * click into a shot. Shots, kills, hearts, bullets and states are applied here and, on the server,
 * sent on through m_NetInterface, while a client mostly applies what the network receivers hand
 * it. An enemy's index in m_enemyArray is its id, and rank 0 in a place marks the front, active
 * enemy.
 */
using UnityEngine;

/// <summary>
/// The fort attack. The defenders queue at the fort's hiding places, only the front one of each shows;
/// the attacker shoots them down before they take all his hearts. Offline and on the server the
/// game runs here; a client only plays what the server sends.
/// </summary>
public class CAP_Engine : Engine
{
	#region Delegate
	/// <summary>
	/// InitEnemys hands an instance that wraps OnEnemyShoot to the enemy controller on every
	/// machine except a client.
	/// </summary>
	public delegate void EnemyShootDelegate();
	/// <summary>
	/// Every player controller built in InitEnemys gets one that wraps OnPlayerShoot, so human, AI
	/// and network-driven attackers all score through the same code.
	/// </summary>
	public delegate void PlayerShootDelegate(Vector2 v2ShootPos);
	#endregion

	// Indices in m_audioArray; 12 and 13 are an enemy showing and hiding (CAP_Enemy).
	public enum GAME_SOUNDS
	{
		GS_HEARTLIFE_LOST = 1,
		GS_WIN = 2,
		GS_LOSE = 3,
		/// <summary>
		/// Played through PlayNetSfx, so on the server the client hears it too.
		/// </summary>
		GS_E_SHOOT = 4,
		GS_P_RELOAD = 9,
		GS_P_SHOOT = 10,
		GS_E_HIT = 11,
	}

	#region Public Variables

	/// <summary>
	/// Indexed by the place numbers written in the enemy serial; DrawEnemys and RefillHidingPlace
	/// use only its first Params.m_nHidingPlaceCount entries, while InitEnemys resets the count of
	/// every entry.
	/// </summary>
	public CAP_HidingPlace[] m_hidingPlaceArray = null;
	/// <summary>
	/// Holds the enemies' hit boxes read by GetEnSizeAndoffsetForAnimation; Awake adds a component
	/// when the scene leaves this empty.
	/// </summary>
	public CAP_Config m_CapConfig = null;
	// One hiding place fewer (CAP_Settings); set in the scene, before the settings are made.
	public bool m_bIsPiratesRules = false;
	/// <summary>
	/// Shown only when the local machine attacks (Init), and given to the human attacker
	/// controller.
	/// </summary>
	public UIButton m_hideBtn = null;

	/// <summary>
	/// Added in Awake only for an online game; offline it stays null.
	/// </summary>
	public NetworkCapInterface m_NetInterface;

	// The enemies' delays are scaled from 1 down to m_fEnemyEndPercentDelay percent as they fall.
	public static float s_fEnemyPercentDelay = 1.0f;

	#endregion

	#region Private Variables

	/// <summary>
	/// False until InitCap or, on a client, SetNetInitialized runs; until then Update skips the
	/// game and, on a client, resends the ready message every frame.
	/// </summary>
	private bool m_bNetInitialized = false;
	/// <summary>
	/// Decided in Init; it picks the player controller and decides which screen shows a defender's
	/// shot marker.
	/// </summary>
	private bool m_bIsPlayerAttacker = false;

	private CAP_Player m_player = null;
	private CAP_PlayerActions m_playerActions = null;
	/// <summary>
	/// An enemy's index here is the id given to CAP_Enemy.Init, which the network receivers and the
	/// enemy controller's Action use.
	/// </summary>
	private CAP_Enemy[] m_enemyArray = null;
	/// <summary>
	/// A CAP_EnemyAIController, except on a client, where a plain CAP_EnemyActionsArray is used and
	/// Update never calls its UpdateActions.
	/// </summary>
	private CAP_EnemyActionsArray m_enemyActions = null;

	#endregion

	/// <summary>
	/// Null when the singleton is another Engine subclass, since the cast uses as.
	/// </summary>
	public static new CAP_Engine Instance { get { return s_instance as CAP_Engine; } }
	/// <summary>
	/// Null as well when m_params is not a CAP_Params.
	/// </summary>
	public CAP_Params Params { get { return m_params as CAP_Params; } }

	#region Start

	/// <summary>
	/// Runs before Start, and it sets m_NetBehavior, which Start, Init and most methods below
	/// branch on.
	/// </summary>
	protected void Awake()
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		gameSingleton.ManageResolution(true);

		if (m_CapConfig == null)
		{
			m_CapConfig = gameObject.AddComponent<CAP_Config>();
		}

		// Offline by default; only an online game overrides this below.
		m_NetBehavior = NetworkBehavior.None;

		if (gameSingleton.m_bIsOnlineGame)
		{
			InitNetworkControllers(gameSingleton.gameContext.m_FortInfo.AttackerSide);

			m_NetInterface = gameObject.AddComponent<NetworkCapInterface>();
			m_NetInterface.m_Cap = this;

			// The machine that hosts the UDP server runs the game; the other one mirrors it.
			m_NetBehavior = gameSingleton.m_UDPServer.IsServer() ? NetworkBehavior.Server : NetworkBehavior.Client;
		}
		else
		{
			InitControllers(gameSingleton.gameContext.m_FortInfo.AttackerSide);
		}
	}

	/// <summary>
	/// Offline the round is built at once, and a client announces that it is ready; the server does
	/// neither here.
	/// </summary>
	override protected void Start()
	{
		base.Start();

		GameSingleton.Instance.gameContext.PlayAmbiance(AmbScene.Battle);

		switch (m_NetBehavior)
		{
			case NetworkBehavior.None:
				InitCap();
				break;
			case NetworkBehavior.Client:
				m_NetInterface.SendServeurImReady();
				break;
		}
	}

	/// <summary>
	/// Reloads the whole scene, so everything created here is built again from Awake on.
	/// </summary>
	protected override void Restart()
	{
		Application.LoadLevel("FortAttack");
	}

	override protected Settings CreateSetting()
	{
		return gameObject.AddComponent<CAP_Settings>();
	}

	// The player; the enemies follow in InitCap, or on a client when the server sends them.
	override protected void Init()
	{
		// Reset for each game because the static value outlives the scene and OnEnemyKilled lowers
		// it.
		s_fEnemyPercentDelay = 1.0f;

		if (m_PlayerPath != null)
		{
			// Index 0 is the prefab for a north-army attacker and index 1 the one for a south-army
			// attacker.
			GameObject player = Resources.Load(m_PlayerPath[m_bIsAttackerInNorthArmy ? 0 : 1]) as GameObject;
			m_player = InstantiateGameObject(player).AddComponent<CAP_Player>();
			m_player.Init(m_nHeartLifeCountToInstanciate);
		}

		// Online, the local machine attacks when it is the server and the server holds the
		// attacker side, or when it is the client and the server does not.
		m_bIsPlayerAttacker = (m_attackerCtrl != GAME_CONTROLLER.GC_AI);
		if (m_NetBehavior != NetworkBehavior.None)
		{
			// Example: if the server holds the defender side, IsServerAttacker is false; on the
			// server false == true gives false, so it defends, and on the client false == false
			// gives true, so it attacks.
			m_bIsPlayerAttacker = (IsServerAttacker() == (m_NetBehavior == NetworkBehavior.Server));
		}
		m_bDefender = !m_bIsPlayerAttacker;

		if (m_hideBtn != null)
		{
			m_hideBtn.gameObject.SetActiveRecursively(m_bIsPlayerAttacker);
		}
	}

	/// <summary>
	/// Builds the round offline or on the server; a client gets the same enemies later, through
	/// InitEnemys, from the serial sent here.
	/// </summary>
	public void InitCap()
	{
		// Set first, so Update runs the game from the next frame on.
		m_bNetInitialized = true;

		string sEnemies = DrawEnemys();
		if (m_NetBehavior == NetworkBehavior.Server)
		{
			// Sent before anything is built, so the client builds from the same string.
			m_NetInterface.SendCapEnnemies(sEnemies);
		}

		UpdateHeartLifes();
		InitHeartsLife();
		// -1 makes InitPlayerBonus read the shoot-speed bonus count of the attacking army.
		InitPlayerBonus(-1);

		InitEnemys(sEnemies);
	}

	public void SetNetInitialized()
	{
		m_bNetInitialized = true;
	}

	/// <summary>
	/// Draws the enemies as "template#place" joined by ';': the places used are drawn among the
	/// fort's places and filled in turn, the templates from the defending army's half of the paths.
	/// </summary>
	private string DrawEnemys()
	{
		// Only places that exist in the scene and are allowed by the settings can be drawn.
		int nPlaceCount = Mathf.Min(Params.m_nHidingPlaceCount, m_hidingPlaceArray.Length);
		// Example: with 5 places allowed and 3 used, three of places 0 to 4 are drawn below.
		int nPlaceUsed = Mathf.Min(Params.m_nHidingPlaceUsed, nPlaceCount);

		int[] places = new int[nPlaceCount];
		for (int i = 0; i < nPlaceCount; ++i)
		{
			places[i] = i;
		}
		// A partial Fisher-Yates shuffle: the integer Random.Range excludes its upper bound, so j
		// runs from i to nPlaceCount-1, and after step i the entries places[0..i] are distinct
		// random places.
		for (int i = 0; i < nPlaceUsed; ++i)
		{
			int j = UnityEngine.Random.Range(i, nPlaceCount);
			int nPlace = places[i];
			places[i] = places[j];
			places[j] = nPlace;
		}

		// The first half of m_enemyPath belongs to one army and the second half to the other; with
		// an odd count, for example 7, an attacker in the north army gets templates 3 to 6 and any
		// other attacker gets templates 0 to 2.
		int nTemplates = m_enemyPath.Length;
		int nStart = m_bIsAttackerInNorthArmy ? nTemplates / 2 : 0;
		int nEnd = m_bIsAttackerInNorthArmy ? nTemplates : nTemplates / 2;

		string sSerial = string.Empty;
		for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
		{
			// Enemies are dealt round-robin over the drawn places: with places 4, 1, 2 and 7
			// enemies, enemy i goes to places[i % 3], which gives 4, 1, 2, 4, 1, 2, 4, so the
			// queues differ by at most one. There must be at least one used place when there are
			// enemies, because the index is taken modulo nPlaceUsed.
			sSerial += ((i == 0) ? string.Empty : ";") + UnityEngine.Random.Range(nStart, nEnd) + "#" + places[i % nPlaceUsed];
		}
		return sSerial;
	}

	/// <summary>
	/// Builds the enemies of the serial (DrawEnemys) in its order, so the ranks come out the same
	/// on both machines, then their controllers and the HUD.
	/// </summary>
	public void InitEnemys(string sSerial)
	{
		// The enemy count is taken from the serial, not from the settings, so a client builds
		// exactly what the server drew.
		string[] strEnemyInfos = sSerial.Split(';');
		m_nEnemyCountToInstanciate = strEnemyInfos.Length;
		m_nEnemyCount = m_nEnemyCountToInstanciate;

		// Cleared for every place in the scene, including places beyond the settings' count.
		for (int i = 0; i < m_hidingPlaceArray.Length; ++i)
		{
			m_hidingPlaceArray[i].m_nEnemyCount = 0;
		}

		// A cache indexed by template number, so each prefab is loaded once and reused for the
		// enemies that share it.
		GameObject[] templates = new GameObject[m_enemyPath.Length];
		m_enemyArray = new CAP_Enemy[m_nEnemyCountToInstanciate];
		for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
		{
			string[] strInfos = strEnemyInfos[i].Split('#');
			// int.Parse throws on a malformed entry, and a place number out of range passes a null
			// hiding place to Init.
			int nTemplate = int.Parse(strInfos[0]);
			int nPlace = int.Parse(strInfos[1]);

			if (templates[nTemplate] == null)
			{
				templates[nTemplate] = Resources.Load(m_enemyPath[nTemplate]) as GameObject;
			}

			m_enemyArray[i] = InstantiateGameObject(templates[nTemplate]).AddComponent<CAP_Enemy>();
			m_enemyArray[i].SetCAPEngine(this);
			// The id i is also the enemy's position in the serial, so both machines give the same
			// enemy the same id.
			m_enemyArray[i].Init(GetHidingPlace(nPlace), nPlace, i);
		}

		// The computer always times the enemies; a human defender makes the showing ones fire.
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			// No shoot callback here, because a client's enemies act only on the server's
			// messages.
			m_enemyActions = new CAP_EnemyActionsArray(m_enemyArray);
		}
		else
		{
			m_enemyActions = new CAP_EnemyAIController(m_enemyArray);
			m_enemyActions.SetEnemyShootDelegate(new EnemyShootDelegate(OnEnemyShoot));
		}

		if (m_player != null)
		{
			if (m_bIsPlayerAttacker)
			{
				m_playerActions = new CAP_PlayerHumanController(m_player, m_hideBtn);
			}
			else if (m_NetBehavior == NetworkBehavior.None)
			{
				// The offline AI attacker is given the enemy controller, whose GetTargetPos yields
				// a showing or shooting enemy to aim at.
				m_playerActions = new CAP_PlayerAIController(m_player, m_enemyActions);
			}
			else
			{
				// Online, the defending machine runs the attacker from the orders it gets.
				m_playerActions = new CAP_PlayerActions(m_player);
			}
			// Every attacker's shot comes back through OnPlayerShoot, where bullets, hits and the
			// win are settled.
			m_playerActions.SetPlayerShootDelegate(new PlayerShootDelegate(OnPlayerShoot));
		}

		// Called as base.Init, so Engine's Init runs here and not the override above.
		base.Init();
	}

	/// <summary>
	/// Releases each controller before the objects it drives: the player controller, then the
	/// player, then the enemy controller, then the enemy objects, and the base last.
	/// </summary>
	protected override void Destroy()
	{
		if (m_playerActions != null)
		{
			m_playerActions.Destroy();
			m_playerActions = null;
		}

		if (m_player != null)
		{
			m_player.Destroy();
			DestroyObject(m_player.gameObject);
			m_player = null;
		}

		if (m_enemyActions != null)
		{
			m_enemyActions.Destroy();
			m_enemyActions = null;
		}

		if (m_enemyArray != null)
		{
			for (int i = 0; i < m_enemyArray.Length; ++i)
			{
				if (m_enemyArray[i] != null)
				{
					DestroyObject(m_enemyArray[i].gameObject);
				}
			}
			m_enemyArray = null;
		}

		base.Destroy();
	}

	#endregion

	#region Update

	override protected void Update()
	{
		// A client asks the server for the game until it is initialised.
		if (m_bNetInitialized == false)
		{
			if (m_NetBehavior == NetworkBehavior.Client)
			{
				m_NetInterface.SendServeurImReady();
			}
			return;
		}

		// Only while playing and after the enemies exist; base.Update runs in every case.
		if (m_nState == GAME_STATE.GS_PLAYING && m_enemyActions != null)
		{
			// Set again below by each enemy under the cursor.
			m_bUseHitCursorOnGui = false;

			if (m_NetBehavior == NetworkBehavior.Client)
			{
				// The server's enemies act through its messages; the dead go once their animation ends.
				for (int i = 0; i < m_enemyArray.Length; ++i)
				{
					// A client hides a dead enemy only after its death animation ends; the place
					// bookkeeping was already done when the Hit message arrived in SetEnemyAction.
					if (m_enemyArray[i].IsDead() && m_enemyArray[i].IsVisible() && !m_enemyArray[i].IsAnimating())
					{
						m_enemyArray[i].Disappear(true);
					}
				}
			}
			else
			{
				m_enemyActions.UpdateActions();

				// A dead enemy that has gone leaves its place to the one behind it.
				for (int i = 0; i < m_enemyArray.Length; ++i)
				{
					// The test m_nRankInPlace >= 0 makes this run once per enemy, since
					// EnemyLeavePlace sets the rank to -1.
					if (m_enemyArray[i].IsDead() && !m_enemyArray[i].IsVisible() && m_enemyArray[i].m_nRankInPlace >= 0)
					{
						EnemyLeavePlace(m_enemyArray[i]);
					}
				}
			}

			if (m_playerActions != null)
			{
				m_playerActions.UpdateActions();
			}

			// The press that closes a popup is not taken as a shot; on a client, OnDefenderShoot
			// forwards the click to the server.
			if (IsDefender() && !m_bIsPressToClosePopup && Input.GetMouseButtonDown(0))
			{
				OnDefenderShoot(Tools.GetMousePosition());
			}
		}

		base.Update();
	}

	#endregion

	#region Hiding places

	public CAP_HidingPlace GetHidingPlace(int nNumHidingPlace)
	{
		if (m_hidingPlaceArray != null && nNumHidingPlace >= 0 && nNumHidingPlace < m_hidingPlaceArray.Length)
		{
			return m_hidingPlaceArray[nNumHidingPlace];
		}
		return null;
	}

	// Ids come from the network too.
	private CAP_Enemy GetEnemy(int nId)
	{
		if (m_enemyArray != null && nId >= 0 && nId < m_enemyArray.Length)
		{
			return m_enemyArray[nId];
		}
		return null;
	}

	/// <summary>
	/// An enemy of rank nRank has left the place: those behind it move up one rank, and the one
	/// that reaches the front comes out.
	/// </summary>
	public void ReRankHidingPlace(int nNumHidingPlace, int nRank)
	{
		// Example: ranks 0, 1, 2 in place 3 and rank 0 leaves, so nRank is 0; the others become 0
		// and 1, and the new rank 0 is brought to the front. The leaving enemy still holds its old
		// rank, which is not above nRank, so it is not moved.
		for (int i = 0; i < m_enemyArray.Length; ++i)
		{
			CAP_Enemy enemy = m_enemyArray[i];
			if (enemy != null && enemy.GetNumHidingPlace() == nNumHidingPlace && enemy.m_nRankInPlace > nRank)
			{
				enemy.m_nRankInPlace--;
				enemy.ChangeJustPositionPlace(nNumHidingPlace);

				if (enemy.m_nRankInPlace == 0)
				{
					BringToFront(enemy);
				}
			}
		}
	}

	// A dead enemy leaves its place; its rank -1 keeps it out of the places from then on.
	private void EnemyLeavePlace(CAP_Enemy enemy)
	{
		int nNumHidingPlace = enemy.GetNumHidingPlace();
		CAP_HidingPlace place = GetHidingPlace(nNumHidingPlace);

		// The count drops before the re-rank and the refill, which test it.
		place.m_nEnemyCount--;
		ReRankHidingPlace(nNumHidingPlace, enemy.m_nRankInPlace);
		// Set only after ReRankHidingPlace, which needs the old rank.
		enemy.m_nRankInPlace = -1;

		// A client never refills; the server sends its moves through ChangeEnemyPlace.
		if (m_NetBehavior != NetworkBehavior.Client && place.m_nEnemyCount == 0)
		{
			RefillHidingPlace();
		}

		// Recounted because this enemy left and the re-rank or refill may have put another at rank
		// 0.
		m_enemyActions.ComputeActiveEnemies();
	}

	// A place has emptied: the next in line of the longest queue moves to a free place of the fort.
	private void RefillHidingPlace()
	{
		CAP_Enemy waiting = null;
		for (int i = 0; i < m_enemyArray.Length; ++i)
		{
			// Among the second-in-line enemies (rank 1), picks the one whose place holds the most
			// enemies; with the strict >, a tie keeps the first one found in m_enemyArray.
			if (m_enemyArray[i].m_nRankInPlace == 1 && (waiting == null || GetHidingPlace(m_enemyArray[i].GetNumHidingPlace()).m_nEnemyCount > GetHidingPlace(waiting.GetNumHidingPlace()).m_nEnemyCount))
			{
				waiting = m_enemyArray[i];
			}
		}

		// No place has a second enemy, so nobody can move.
		if (waiting == null)
			return;

		int nPlaceCount = Mathf.Min(Params.m_nHidingPlaceCount, m_hidingPlaceArray.Length);
		// Counts the empty places among those the settings allow; the place that just emptied is
		// among them and can be drawn again.
		int nFreeCount = 0;
		for (int i = 0; i < nPlaceCount; ++i)
		{
			if (m_hidingPlaceArray[i].m_nEnemyCount == 0)
			{
				nFreeCount++;
			}
		}

		// Example: with free places 1 and 4 and nChosen 1, place 1 only lowers the counter to 0
		// and place 4 is taken. With no free place, Random.Range(0, 0) returns 0, the loop finds
		// nothing and nobody moves.
		int nChosen = UnityEngine.Random.Range(0, nFreeCount);
		for (int i = 0; i < nPlaceCount; ++i)
		{
			if (m_hidingPlaceArray[i].m_nEnemyCount == 0 && nChosen-- == 0)
			{
				ChangeEnemyPlace(waiting.GetID(), i);
				return;
			}
		}
	}

	public void ChangeEnemyPlace(int nEnId, int nPlaceFound)
	{
		// Also the receiver of the server's moves on a client, so ids and places from the network
		// are checked before use.
		CAP_Enemy enemy = GetEnemy(nEnId);
		CAP_HidingPlace place = GetHidingPlace(nPlaceFound);
		if (enemy == null || place == null)
			return;

		if (m_NetBehavior == NetworkBehavior.Server)
		{
			// Only the server relays; a client running this for a received move does not echo it
			// back.
			m_NetInterface.ChangeEnemyPlace(nEnId, nPlaceFound);
		}

		// Those behind it in the place it leaves move up one rank.
		int nOldPlace = enemy.GetNumHidingPlace();
		int nOldRank = enemy.m_nRankInPlace;
		enemy.ChangePlace(place, nPlaceFound);
		// Runs after the move, so the moved enemy, now in another place, is not shifted along with
		// the ones it left.
		ReRankHidingPlace(nOldPlace, nOldRank);

		// If the new place makes it the front enemy, it comes out the same way as one that moved
		// up.
		if (enemy.m_nRankInPlace == 0)
		{
			BringToFront(enemy);
		}
	}

	// The front enemy shows again and waits its spawn time; a client shows it with its first action.
	private void BringToFront(CAP_Enemy enemy)
	{
		if (m_NetBehavior == NetworkBehavior.Client)
			return;

		enemy.gameObject.SetActiveRecursively(true);
		enemy.ShowHideWarningPs(false);
		// EA_SPAWN starts the enemy's cycle again in the enemy controller, using its index as the
		// id.
		m_enemyActions.Action(CAP_EnemyActions.ENEMY_ACTION.EA_SPAWN, enemy.GetID());
	}

	/// <summary>
	/// Hit box of an enemy action, from CAP_Config; its table starts at EA_WATCH (Watch, Show,
	/// Shoot, Hide). Other actions leave both values as they are.
	/// </summary>
	public void GetEnSizeAndoffsetForAnimation(CAP_EnemyActions.ENEMY_ACTION action, ref Vector2 vOffset, ref Vector2 vSize)
	{
		// Actions declared before EA_WATCH give a negative index and those beyond the table's end
		// are out of range; both are skipped.
		int nIndex = (int)action - (int)CAP_EnemyActions.ENEMY_ACTION.EA_WATCH;
		if (nIndex >= 0 && nIndex < m_CapConfig.m_EnHitInfoArray.Length)
		{
			vOffset = m_CapConfig.m_EnHitInfoArray[nIndex].vOffset;
			vSize = m_CapConfig.m_EnHitInfoArray[nIndex].vSize;
		}
	}

	#endregion

	#region Shots

	/// <summary>
	/// Plays the sound here and, on the server, asks the client to play the same index.
	/// </summary>
	private void PlayNetSfx(GAME_SOUNDS sound)
	{
		PlaySfx((int)sound);
		if (m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.PlaySound((int)sound);
		}
	}

	// The attacker's shot, offline or on the server.
	private void OnPlayerShoot(Vector2 v2ShootPos)
	{
		// With no bullet left the shot does nothing: no sound, no marker and no hit.
		if (m_nBulletCount > 0 && m_bulletArray != null)
		{
			// The bullet is spent whether or not it hits.
			SetBulletsCounts(m_nBulletCount - 1);
			if (m_NetBehavior == NetworkBehavior.Server)
			{
				m_NetInterface.SendbulletsCounts(m_nBulletCount);
			}

			bool bHasTouched = m_enemyActions.OnPlayerShoot(v2ShootPos);

			UpdateShootSprite(v2ShootPos, m_bIsPlayerAttacker, bHasTouched, false);
			if (m_NetBehavior == NetworkBehavior.Server)
			{
				// The client gets the opposite owner flag, which matches its own
				// m_bIsPlayerAttacker because the roles are swapped there.
				m_NetInterface.UpdateShootSprite(v2ShootPos, !m_bIsPlayerAttacker, bHasTouched, false);
			}

			PlayNetSfx(GAME_SOUNDS.GS_P_SHOOT);
			if (bHasTouched)
			{
				PlayNetSfx(GAME_SOUNDS.GS_E_HIT);
				// Only the attacker's hit counts an enemy as killed.
				OnEnemyKilled();
			}
		}
	}

	private void OnEnemyKilled()
	{
		m_nEnemyCount--;
		if (m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetEnemyCount(m_nEnemyCount);
		}

		// Lerps from 1 toward the end percent as the share of killed enemies grows. Example: end
		// percent 40, 10 enemies, 4 left: t = 1 - 4/10 = 0.6, and the scale is 1 + (0.4 - 1) * 0.6
		// = 0.64.
		s_fEnemyPercentDelay = Mathf.Lerp(1.0f, Params.m_fEnemyEndPercentDelay / 100.0f, 1.0f - (float)m_nEnemyCount / m_nEnemyCountToInstanciate);

		// Tested with <=, so a count that fell below zero still ends the game.
		if (m_nEnemyCount <= 0)
		{
			ChangeState(GAME_STATE.GS_WIN);
			PlayNetSfx(GAME_SOUNDS.GS_WIN);
		}
	}

	// The defender's order, at the cursor or sent by the client.
	private void OnDefenderShoot(Vector2 v2ShootPos)
	{
		if (m_NetBehavior == NetworkBehavior.Client)
		{
			m_NetInterface.ShootAtPosition(v2ShootPos, true);
			return;
		}

		// No bullet is spent; a hit here means an enemy was made to fire.
		bool bHasTouched = m_enemyActions.OnDefenderShoot(v2ShootPos);

		// The owner flag is true on the defending machine, so UpdateShootSprite shows the marker
		// there only.
		UpdateShootSprite(v2ShootPos, !m_bIsPlayerAttacker, bHasTouched, true);
		if (m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.UpdateShootSprite(v2ShootPos, m_bIsPlayerAttacker, bHasTouched, true);
		}
	}

	// An enemy's shot lands: the attacker loses a heart unless he is hidden.
	private void OnEnemyShoot()
	{
		// The sound plays even when the shot does no harm.
		PlayNetSfx(GAME_SOUNDS.GS_E_SHOOT);

		// m_player is tested before m_playerActions because InitEnemys creates the controller only
		// when a player exists.
		if (m_nState != GAME_STATE.GS_PLAYING || m_player == null || m_playerActions.IsHiding())
			return;

		m_player.LoseHeartLife();
		m_playerActions.Action(CapPlayerAction.Hit);
		SetPlayerLife(m_player.GetHeartLifeCount());
	}

	/// <summary>
	/// A shot received from the network: a defender's click is resolved by OnDefenderShoot, and an
	/// attacker's goes to the player controller's ShootAt. The Vector3 converts implicitly to a
	/// Vector2, dropping z.
	/// </summary>
	public void ShootAtPosition(Vector3 v3ShootPos, bool bDefender)
	{
		if (bDefender)
		{
			OnDefenderShoot(v3ShootPos);
		}
		else if (m_playerActions != null)
		{
			m_playerActions.ShootAt(v3ShootPos);
		}
	}

	/// <summary>
	/// Shows where a shot landed; a defender's order shows on his own screen only.
	/// </summary>
	public void UpdateShootSprite(Vector2 v2ShootPos, bool bIsOwner, bool bHasTouched, bool bDefender)
	{
		if (m_shootSprites != null && (!bDefender || bIsOwner))
		{
			Vector3 shootPos = m_shootSprites.transform.localPosition;
			// Moves the origin from the screen's corner to its centre: on a 1024 by 768 screen, a
			// shot at (612, 400) puts the sprite at (100, 16).
			shootPos.x = v2ShootPos.x - Tools.GetSuperCameraScreenWidth() * 0.5f;
			shootPos.y = v2ShootPos.y - Tools.GetSuperCameraScreenHeight() * 0.5f;
			m_shootSprites.transform.localPosition = shootPos;

			m_shootSprites.gameObject.SetActiveRecursively(true);
			m_shootSprites.PlayAnim(bHasTouched ? "Touched" : "Missed");
			m_shootTime = Time.time;
		}
	}

	public void SetPlayerLife(int nLife)
	{
		if (m_player != null)
		{
			m_player.SetHeartLifeCount(nLife);
		}

		if (m_heartLifeArray != null)
		{
			for (int i = 0; i < m_heartLifeArray.Length; ++i)
			{
				// Hearts below nLife show full: with 5 hearts and nLife 3, indices 0 to 2 are full
				// and 3 to 4 empty.
				m_heartLifeArray[i].PlayAnim((i < nLife) ? "Full" : "Empty");
			}
		}

		// Plays on every call, whatever the new count.
		PlaySfx((int)GAME_SOUNDS.GS_HEARTLIFE_LOST);

		if (m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetPlayerLife(nLife);
		}

		// On a client this has no effect: the state comes from the server.
		if (nLife == 0)
		{
			ChangeState(GAME_STATE.GS_LOSE);
			PlayNetSfx(GAME_SOUNDS.GS_LOSE);
		}
	}

	override protected void OnBulletReloaded()
	{
		PlaySfx((int)GAME_SOUNDS.GS_P_RELOAD);

		if (m_NetBehavior == NetworkBehavior.Server)
		{
			// The client's bullet display follows each reload.
			m_NetInterface.SendbulletsCounts(m_nBulletCount);
		}
	}

	override protected void OnAllBulletsReloaded()
	{
		if (m_playerActions != null)
		{
			// Puts the attacker back to Idle once every bullet is reloaded.
			m_playerActions.Action(CapPlayerAction.Idle);
		}
	}

	#endregion

	#region Network receivers

	public void SetEnemyAction(int nId, int action, bool bForceAnim)
	{
		CAP_Enemy enemy = GetEnemy(nId);
		if (enemy == null)
			return;

		// Only a front enemy acts, so an action shows a hidden one.
		if (!enemy.IsVisible())
		{
			enemy.gameObject.SetActiveRecursively(true);
			// A hidden enemy that shows again gets back the warning particles its own state holds.
			enemy.ShowHideWarningPs(enemy.IsWarningActive());
		}

		enemy.SetClientAction((CapEnemyAction)action, bForceAnim);

		if ((CapEnemyAction)action == CapEnemyAction.Hit)
		{
			// On a client, the Hit message does the place bookkeeping that Update does elsewhere;
			// BringToFront does nothing there and no refill runs, so later moves and spawns arrive
			// as messages.
			EnemyLeavePlace(enemy);
		}
	}

	public void ShowHideWarningPs(int nId, bool bShow)
	{
		CAP_Enemy enemy = GetEnemy(nId);
		if (enemy != null)
		{
			enemy.ShowHideWarningPs(bShow);
		}
	}

	// The server's animation of the attacker.
	public void SetPlayerAction(int action, bool bForceAnim)
	{
		if (m_player != null)
		{
			m_player.Play((CapPlayerAction)action);
		}
	}

	// The client attacker's order.
	public void SetPlayerAction(int nAction)
	{
		if (m_playerActions != null)
		{
			m_playerActions.Action((CapPlayerAction)nAction);
		}
	}

	/// <summary>
	/// Overwrites the count only; unlike OnEnemyKilled, it neither ends the game nor changes the
	/// delay scale.
	/// </summary>
	public void SetEnemyCount(int nEnemyCount)
	{
		m_nEnemyCount = nEnemyCount;
	}

	/// <summary>
	/// A pause from the other machine goes to Pause, which sends nothing back, unlike OnPause; a
	/// resume goes to OnResume, which relays it on the server.
	/// </summary>
	public void SetPause(bool bPause)
	{
		if (bPause)
		{
			Pause();
		}
		else
		{
			OnResume();
		}
	}

	public void InitPlayerBonus(int nBonus)
	{
		if (nBonus == -1)
		{
			nBonus = GameSingleton.Instance.GetBonusCount((m_bIsAttackerInNorthArmy) ? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South, ShopItemList.SI_ShootSpeed);
		}

		if (m_player != null)
		{
			m_player.SetShootBonusCount(nBonus);
		}

		if (m_NetBehavior == NetworkBehavior.Server)
		{
			// The client's player gets the same shoot bonus.
			m_NetInterface.SetShootBonusCount(nBonus);
		}
	}

	/// <summary>
	/// Keeps the player's own heart count in step with the hearts the base sets up.
	/// </summary>
	public override void InitHeartLifes(int nCount)
	{
		base.InitHeartLifes(nCount);

		if (m_player != null)
		{
			m_player.SetHeartLifeCount(nCount);
		}
	}

	#endregion

	#region State

	/// <summary>
	/// Sends one-argument calls, virtual ones included, through the client filter below.
	/// </summary>
	public override void ChangeState(GAME_STATE state)
	{
		ChangeState(state, false);
	}

	public void ChangeState(GAME_STATE state, bool bForceChange)
	{
		// A client only takes the server's states.
		if (m_NetBehavior == NetworkBehavior.Client && !bForceChange)
		{
			return;
		}

		if (m_NetBehavior == NetworkBehavior.Server)
		{
			// The server sends the state before applying it.
			m_NetInterface.ChangeState((int)state);
		}

		base.ChangeState(state);

		GameContext gameContext = GameSingleton.Instance.gameContext;
		switch (state)
		{
			case GAME_STATE.GS_WIN:
				gameContext.m_FortInfo.Fr = FortResult.FR_Att_Complete;
				// A client leaves the attacker's win animation to the server's SetPlayerAction
				// messages.
				if (m_playerActions != null && m_NetBehavior != NetworkBehavior.Client)
				{
					m_playerActions.Action(CapPlayerAction.Win);
				}
				break;

			case GAME_STATE.GS_LOSE:
				gameContext.m_FortInfo.Fr = FortResult.FR_Att_Defeat;
				if (m_playerActions != null && m_NetBehavior != NetworkBehavior.Client)
				{
					m_playerActions.Action(CapPlayerAction.Lose);
				}
				break;

			case GAME_STATE.GS_QUIT:
				gameContext.m_FromScene = SceneFrom.From_Fort;
				break;
		}
	}

	override public void ShowEndPopup()
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		GameContext gameContext = gameSingleton.gameContext;
		bool bIsAttackerWin = (gameContext.m_FortInfo.Fr == FortResult.FR_Att_Complete);

		// The server or the offline game credits the fort to the winning army.
		if (m_NetBehavior != NetworkBehavior.Client)
		{
			ARMY_SIDE winner = gameContext.m_FortInfo.AttackerSide;
			if (!bIsAttackerWin)
			{
				// Example: a south attacker lost, so the north army is credited with the fort.
				winner = (winner == ARMY_SIDE.AS_South) ? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South;
			}
			gameSingleton.GetMapInfo().AddPlayerInfo((int)winner, PlayerInfo.InfoType.FortWin, 1);
		}

		if (m_NetBehavior != NetworkBehavior.None)
		{
			ShowNetworkEndPopup(bIsAttackerWin);
			return;
		}

		// Offline, bIsWin is the human's own result: the attacker won and the human attacks, or
		// the attacker lost and the human defends.
		bool bIsWin = (bIsAttackerWin == m_bIsAttackerHumanPlayer);
		// A fort is captured by a human attacker's victory.
		if (bIsWin && m_bIsAttackerHumanPlayer)
		{
			gameSingleton.AddAchievement(GameCenterAchievement.GC_CapturedFortCount, 1);
		}

		TestFlightBinding.PassCheckpoint("End Fort Attack : " + ((bIsWin) ? "Win, " : "Loose, "));

		// The text key is "str_fort_" plus "att_" or "def_", then "win" or "lose".
		string sText = "str_fort_" + (m_bIsAttackerHumanPlayer ? "att_" : "def_") + ((bIsWin) ? "win" : "lose");
		gameSingleton.SetInfoPopupZ(70);
		gameSingleton.ShowInfoText(true, OnEndPopupPress, sText, 1);
		gameSingleton.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
	}

	private void ShowNetworkEndPopup(bool bIsAttackerWin)
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		bool bIsServerAttacker = IsServerAttacker();
		// bIsWin is the server's result; the client's is its opposite.
		bool bIsWin = (bIsAttackerWin == bIsServerAttacker);

		if (bIsAttackerWin)
		{
			if (bIsServerAttacker)
			{
				// The achievement goes to whichever machine attacked: the server adds it locally,
				// or sends it to the client through m_NetLvlLoad.
				gameSingleton.AddAchievement(GameCenterAchievement.GC_CapturedFortCount, 1);
			}
			else
			{
				gameSingleton.m_NetLvlLoad.SendAchievement(GameCenterAchievement.GC_CapturedFortCount, 1);
			}
		}

		// The client gets the opposite role and outcome.
		string sText = "str_fort_" + (bIsServerAttacker ? "att_" : "def_") + ((bIsWin) ? "win" : "lose");
		string sClientText = "str_fort_" + (!bIsServerAttacker ? "att_" : "def_") + ((!bIsWin) ? "win" : "lose");
		gameSingleton.ShowInfoTextWithOwnerAndDifferentTextForClient(true, OnEndPopupPress, sText, sClientText, 5);
		gameSingleton.SetInfoPopupTextAlignement(SpriteText.Alignment_Type.Center);
	}

	public override bool IsServerAttacker()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;
		// True when the side the server plays is the attacking side.
		return (gameContext.m_FortInfo.AttackerSide == gameContext.m_NetInfo.GetServerSide());
	}

	public bool IsDefender()
	{
		return !m_bIsPlayerAttacker;
	}

	#endregion

	#region Pause, help and menu

	protected override void ShowHelp(bool bQuitEnable)
	{
		GameSingleton gameSingleton = GameSingleton.Instance;

		// With quitting allowed the menu shows instead; otherwise the tutorial option picks the
		// tutorial or the help screen, and either resumes through OnResume.
		if (bQuitEnable)
		{
			ShowMenu(true);
		}
		else if (gameSingleton.m_GameSetting.IsOptions("TUTO"))
		{
			gameSingleton.ShowTuto(true, SceneFrom.From_Fort, OnResume);
		}
		else
		{
			gameSingleton.ShowHelp(true, SceneFrom.From_Fort, OnResume, bQuitEnable);
		}
	}

	override protected bool IsHelp()
	{
		return GameSingleton.Instance.GetMapInfo().IsHelpShow(SceneFrom.From_Fort);
	}

	protected override void OnPause()
	{
		// Marks this machine as the one that asked for the pause; online, the other machine is
		// told before everything pauses here.
		m_bIsMyOrder = true;
		if (m_NetBehavior != NetworkBehavior.None)
		{
			m_NetInterface.SetPause(true);
		}

		Pause();
	}

	/// <summary>
	/// Shared by local and remote pauses, and it sends nothing by itself.
	/// </summary>
	public void Pause()
	{
		base.OnPause();

		if (m_playerActions != null)
		{
			m_playerActions.OnPause();
		}

		if (m_enemyActions != null)
		{
			m_enemyActions.OnPause();
		}
	}

	override protected void OnResume()
	{
		// Only the server sends the resume; a client's resume stays local.
		if (m_NetBehavior == NetworkBehavior.Server)
		{
			m_NetInterface.SetPause(false);
		}

		base.OnResume();

		if (m_playerActions != null)
		{
			m_playerActions.OnResume();
		}

		if (m_enemyActions != null)
		{
			m_enemyActions.OnResume();
		}
	}

	public override void OnMenuResume()
	{
		base.OnMenuResume();

		if (m_NetBehavior != NetworkBehavior.None)
		{
			m_NetInterface.OnMenuResume();
		}

		OnNetMenuResume();
	}

	public override void OnNetMenuTuto(bool bByMenuPopup)
	{
		m_NetInterface.OnMenuTuto(bByMenuPopup);
	}

	public override void ShowTuto(bool bByMenuPopup, int nPlayerChar, ARMY_SIDE PlayerSide)
	{
		GameSingleton gameSingleton = GameSingleton.Instance;

		if (gameSingleton.m_GameSetting.IsOptions("TUTO"))
		{
			// When opened from the menu popup, closing returns through OnMenuResume, which also
			// tells the other machine; otherwise it returns through OnResume.
			if (bByMenuPopup)
			{
				gameSingleton.ShowTuto(true, SceneFrom.From_Fort, OnMenuResume, nPlayerChar, PlayerSide);
			}
			else
			{
				gameSingleton.ShowTuto(true, SceneFrom.From_Fort, OnResume, nPlayerChar, PlayerSide);
			}
		}
		else if (bByMenuPopup)
		{
			gameSingleton.ShowHelp(true, SceneFrom.From_Fort, OnMenuResume, true);
		}
		else
		{
			gameSingleton.ShowHelp(true, SceneFrom.From_Fort, OnResume, false);
		}
	}

	public override void OnNetMenuQuit()
	{
		m_NetInterface.OnMenuQuit();
	}

	public override void OnNetHideMenu()
	{
		m_NetInterface.HideMenuPopup();
	}

	public override void ShowClientMenu(bool bShow, bool bIsMyOrder)
	{
		m_NetInterface.ShowClientPopup(bShow, bIsMyOrder);
	}

	#endregion

	#region Debug tuning

	protected override void InitGameTuning()
	{
		// originalParams are the values the settings give for the current difficulties and
		// controller; minParams and maxParams are the settings' bounds for each value.
		CAP_Params originalParams = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, (m_attackerCtrl != GAME_CONTROLLER.GC_AI)) as CAP_Params;
		CAP_Params actualParams = Params;
		CAP_Params minParams = m_settings.m_minParams as CAP_Params;
		CAP_Params maxParams = m_settings.m_maxParams as CAP_Params;

		// The order of the variables gives the indices of UpdateGameTuning and SaveGameTuning.
		m_gameTuning = new GameTuning(20);

		m_gameTuning.AddVariable("Heart Lifes", originalParams.m_nHeartLifeCount, actualParams.m_nHeartLifeCount, minParams.m_nHeartLifeCount, maxParams.m_nHeartLifeCount, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Player Shoot Delay", originalParams.m_fPlayerShootDelay, actualParams.m_fPlayerShootDelay, minParams.m_fPlayerShootDelay, maxParams.m_fPlayerShootDelay);
		m_gameTuning.AddVariable("Hide Gauge Empty Speed", originalParams.m_fPlayerHideEmptySpeed, actualParams.m_fPlayerHideEmptySpeed, minParams.m_fPlayerHideEmptySpeed, maxParams.m_fPlayerHideEmptySpeed, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Full Speed", originalParams.m_fPlayerHideFullSpeed, actualParams.m_fPlayerHideFullSpeed, minParams.m_fPlayerHideFullSpeed, maxParams.m_fPlayerHideFullSpeed);
		m_gameTuning.AddVariable("Player Bullet Count", originalParams.m_nBulletCount, actualParams.m_nBulletCount, minParams.m_nBulletCount, maxParams.m_nBulletCount, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Bullet Reload Time", originalParams.m_fBulletReloadTime, actualParams.m_fBulletReloadTime, minParams.m_fBulletReloadTime, maxParams.m_fBulletReloadTime);
		m_gameTuning.AddVariable("Enemy Count", originalParams.m_nEnemyCount, actualParams.m_nEnemyCount, minParams.m_nEnemyCount, maxParams.m_nEnemyCount, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Enemy At Same Time", originalParams.m_nEnemyAtSameTime, actualParams.m_nEnemyAtSameTime, minParams.m_nEnemyAtSameTime, maxParams.m_nEnemyAtSameTime, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Hiding Place Count", originalParams.m_nHidingPlaceCount, actualParams.m_nHidingPlaceCount, minParams.m_nHidingPlaceCount, maxParams.m_nHidingPlaceCount, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Hiding Place Used", originalParams.m_nHidingPlaceUsed, actualParams.m_nHidingPlaceUsed, minParams.m_nHidingPlaceUsed, maxParams.m_nHidingPlaceUsed, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Enemy Idle Delay Min", originalParams.m_fEnemyIdleDelayMin, actualParams.m_fEnemyIdleDelayMin, minParams.m_fEnemyIdleDelayMin, maxParams.m_fEnemyIdleDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", originalParams.m_fEnemyIdleDelayMax, actualParams.m_fEnemyIdleDelayMax, minParams.m_fEnemyIdleDelayMax, maxParams.m_fEnemyIdleDelayMax);
		m_gameTuning.AddVariable("Enemy Show Delay Min", originalParams.m_fEnemyShowDelayMin, actualParams.m_fEnemyShowDelayMin, minParams.m_fEnemyShowDelayMin, maxParams.m_fEnemyShowDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", originalParams.m_fEnemyShowDelayMax, actualParams.m_fEnemyShowDelayMax, minParams.m_fEnemyShowDelayMax, maxParams.m_fEnemyShowDelayMax);
		m_gameTuning.AddVariable("Enemy Shoot Delay Min", originalParams.m_fEnemyShootDelayMin, actualParams.m_fEnemyShootDelayMin, minParams.m_fEnemyShootDelayMin, maxParams.m_fEnemyShootDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", originalParams.m_fEnemyShootDelayMax, actualParams.m_fEnemyShootDelayMax, minParams.m_fEnemyShootDelayMax, maxParams.m_fEnemyShootDelayMax);
		m_gameTuning.AddVariable("Enemy Hide Delay Min", originalParams.m_fEnemyHideDelayMin, actualParams.m_fEnemyHideDelayMin, minParams.m_fEnemyHideDelayMin, maxParams.m_fEnemyHideDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", originalParams.m_fEnemyHideDelayMax, actualParams.m_fEnemyHideDelayMax, minParams.m_fEnemyHideDelayMax, maxParams.m_fEnemyHideDelayMax);
		m_gameTuning.AddVariable("Enemy Time To Spawn", originalParams.m_fEnemyTimeToSpawn, actualParams.m_fEnemyTimeToSpawn, minParams.m_fEnemyTimeToSpawn, maxParams.m_fEnemyTimeToSpawn);
		m_gameTuning.AddVariable("Enemy End Percent Delay", originalParams.m_fEnemyEndPercentDelay, actualParams.m_fEnemyEndPercentDelay, minParams.m_fEnemyEndPercentDelay, maxParams.m_fEnemyEndPercentDelay);
	}

	protected override void UpdateGameTuning()
	{
		CAP_Params originalParams = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, (m_attackerCtrl != GAME_CONTROLLER.GC_AI)) as CAP_Params;
		CAP_Params actualParams = Params;

		// The indices follow the AddVariable order in InitGameTuning: 0 is the heart lifes and 19
		// the end percent delay.
		m_gameTuning.SetValue(0, originalParams.m_nHeartLifeCount, actualParams.m_nHeartLifeCount);
		m_gameTuning.SetValue(1, originalParams.m_fPlayerShootDelay, actualParams.m_fPlayerShootDelay);
		m_gameTuning.SetValue(2, originalParams.m_fPlayerHideEmptySpeed, actualParams.m_fPlayerHideEmptySpeed);
		m_gameTuning.SetValue(3, originalParams.m_fPlayerHideFullSpeed, actualParams.m_fPlayerHideFullSpeed);
		m_gameTuning.SetValue(4, originalParams.m_nBulletCount, actualParams.m_nBulletCount);
		m_gameTuning.SetValue(5, originalParams.m_fBulletReloadTime, actualParams.m_fBulletReloadTime);
		m_gameTuning.SetValue(6, originalParams.m_nEnemyCount, actualParams.m_nEnemyCount);
		m_gameTuning.SetValue(7, originalParams.m_nEnemyAtSameTime, actualParams.m_nEnemyAtSameTime);
		m_gameTuning.SetValue(8, originalParams.m_nHidingPlaceCount, actualParams.m_nHidingPlaceCount);
		m_gameTuning.SetValue(9, originalParams.m_nHidingPlaceUsed, actualParams.m_nHidingPlaceUsed);
		m_gameTuning.SetValue(10, originalParams.m_fEnemyIdleDelayMin, actualParams.m_fEnemyIdleDelayMin);
		m_gameTuning.SetValue(11, originalParams.m_fEnemyIdleDelayMax, actualParams.m_fEnemyIdleDelayMax);
		m_gameTuning.SetValue(12, originalParams.m_fEnemyShowDelayMin, actualParams.m_fEnemyShowDelayMin);
		m_gameTuning.SetValue(13, originalParams.m_fEnemyShowDelayMax, actualParams.m_fEnemyShowDelayMax);
		m_gameTuning.SetValue(14, originalParams.m_fEnemyShootDelayMin, actualParams.m_fEnemyShootDelayMin);
		m_gameTuning.SetValue(15, originalParams.m_fEnemyShootDelayMax, actualParams.m_fEnemyShootDelayMax);
		m_gameTuning.SetValue(16, originalParams.m_fEnemyHideDelayMin, actualParams.m_fEnemyHideDelayMin);
		m_gameTuning.SetValue(17, originalParams.m_fEnemyHideDelayMax, actualParams.m_fEnemyHideDelayMax);
		m_gameTuning.SetValue(18, originalParams.m_fEnemyTimeToSpawn, actualParams.m_fEnemyTimeToSpawn);
		m_gameTuning.SetValue(19, originalParams.m_fEnemyEndPercentDelay, actualParams.m_fEnemyEndPercentDelay);
	}

	protected override void SaveGameTuning()
	{
		CAP_Params actualParams = Params;

		actualParams.m_nHeartLifeCount = m_gameTuning.GetValueInt(0);
		actualParams.m_fPlayerShootDelay = m_gameTuning.GetValue(1);
		actualParams.m_fPlayerHideEmptySpeed = m_gameTuning.GetValue(2);
		actualParams.m_fPlayerHideFullSpeed = m_gameTuning.GetValue(3);
		actualParams.m_nBulletCount = m_gameTuning.GetValueInt(4);
		actualParams.m_fBulletReloadTime = m_gameTuning.GetValue(5);
		actualParams.m_nEnemyCount = m_gameTuning.GetValueInt(6);
		actualParams.m_nEnemyAtSameTime = m_gameTuning.GetValueInt(7);
		actualParams.m_nHidingPlaceCount = m_gameTuning.GetValueInt(8);
		actualParams.m_nHidingPlaceUsed = m_gameTuning.GetValueInt(9);
		actualParams.m_fEnemyIdleDelayMin = m_gameTuning.GetValue(10);
		actualParams.m_fEnemyIdleDelayMax = m_gameTuning.GetValue(11);
		actualParams.m_fEnemyShowDelayMin = m_gameTuning.GetValue(12);
		actualParams.m_fEnemyShowDelayMax = m_gameTuning.GetValue(13);
		actualParams.m_fEnemyShootDelayMin = m_gameTuning.GetValue(14);
		actualParams.m_fEnemyShootDelayMax = m_gameTuning.GetValue(15);
		actualParams.m_fEnemyHideDelayMin = m_gameTuning.GetValue(16);
		actualParams.m_fEnemyHideDelayMax = m_gameTuning.GetValue(17);
		actualParams.m_fEnemyTimeToSpawn = m_gameTuning.GetValue(18);
		actualParams.m_fEnemyEndPercentDelay = m_gameTuning.GetValue(19);

		// Only the counts for the next game change; the enemies already built are not rebuilt
		// here.
		UpdateCountToInstantiate();
	}

	protected override void UpdateCountToInstantiate()
	{
		CAP_Params actualParams = Params;

		m_nHeartLifeCountToInstanciate = actualParams.m_nHeartLifeCount;
		m_nEnemyCount = actualParams.m_nEnemyCount;
		// Only the number to draw; InitEnemys then replaces it with the serial's length.
		m_nEnemyCountToInstanciate = actualParams.m_nEnemyCount;
		m_nBulletCount = actualParams.m_nBulletCount;
		m_nBulletCountToInstanciate = actualParams.m_nBulletCount;
	}

	protected override string GetExplicationText()
	{
		string sText = "=== ATTAQUE DU FORT ===\n\n";
		sText += "Objectif : Abattre tous les defenseurs du fort !\n\n";
		sText += "Commandes 'Attaquant' :\n";
		sText += " - Cliquer sur un ennemi pour le tuer\n";
		sText += " - Maintenir le bouton ou la fleche bas pour se cacher\n\n";
		sText += "Commandes 'Defenseur' :\n";
		sText += " - Cliquer sur un ennemi qui se montre pour le faire tirer\n";

		return sText;
	}

	#endregion
}
