/*
 * Runs an in-game editor for a map board. At start it loads the map prefab named by sMapName,
 * initialises it from sSpecFile, and places one army marker per region at that region's pivot.
 * Each frame, Update turns the pointer into map coordinates through the pinch manager and acts by
 * m_EditMode: picking a region, toggling its neighbours, nudging its position, flag or army anchor
 * with the arrow keys, or editing the regions of a rail route. OnGUI draws the menu whose buttons
 * set m_EditMode, which the next Update reads. W saves to sMapSaveName, A and F toggle army
 * markers and flags, and pinch input pans and zooms the map.
 */
using System.Collections.Generic;

using UnityEngine;

public class MapEditor : MonoBehaviour {
	/// <summary>
	/// Template for the army markers; when null, Start builds no marker array and army edits change
	/// only the stored pivot.
	/// </summary>
	public PackedSprite		ArmyPrefab;
	
	/// <summary>
	/// Set in Start; stays null when sMapName is empty or the loaded resource has no MapBoard.
	/// </summary>
	private MapBoard		m_map;
	/// <summary>
	/// Region picked in SelectCountry mode; the neighbour, position, flag and army modes all work
	/// on it.
	/// </summary>
	private Country			m_SelectedCountry;
	
	/// <summary>
	/// Starts as SelectCountry (value 0); only OnGUI buttons change it.
	/// </summary>
	private EditMode		m_EditMode;
	
	/// <summary>
	/// One marker per region, filled in the order of m_CountryList.
	/// </summary>
	private PackedSprite[]	m_ArmyArray;
	
	/// <summary>
	/// Created in Start once the board is ready; until then GetMapInputPos passes raw input through
	/// and pinch input is ignored.
	/// </summary>
	public MapPinchManager	m_PinchManager;
	
	/// <summary>
	/// Region tints, all with 0.8 alpha.
	/// </summary>
	public static Color COLORDEFAULT		= new Color(1.0f,1.0f,1.0f,0.8f);
	public static Color COLORSELECTED	    = new Color(0.0f,1.0f,0.0f,0.8f);
	public static Color COLORNEIGHBOURG	    = new Color(1.0f,0.0f,0.0f,0.8f);
	
	/// <summary>
	/// Route tints: green for regions passed through, red for the start, blue for the end, as the
	/// label in OnGUI says.
	/// </summary>
	public static Color COLORRW			    = new Color(0.0f,1.0f,0.0f,0.8f);
	public static Color COLORRWSTART	    = new Color(1.0f,0.0f,0.0f,0.8f);
	public static Color COLORRWEND		    = new Color(0.0f,0.0f,1.0f,0.8f);
	
	/// <summary>
	/// Region modes are reached while a region is selected; rail modes are reached through the
	/// Trains button, shown only when none is.
	/// </summary>
	public enum EditMode {
		SelectCountry = 0,
		EditNeighbourg,
		EditPosition,
		EditFlagPosition,
		EditArmyPosition,
		
		EditTrains,
		EditRw,
		EditRwStationStart,
		EditRwStationEnd,
		EditRwPassage,
	}
				

	
	/// <summary>
	/// An empty name skips loading entirely.
	/// </summary>
	public string sMapName = string.Empty;
	public string sSpecFile = string.Empty;
	/// <summary>
	/// An empty name disables the W save key.
	/// </summary>
	public string sMapSaveName = string.Empty;
	
	
	// Use this for initialization
	void Start () {
		Debug.Log("sMapName : " + sMapName);
		if (sMapName != string.Empty) {
			// The "as" cast gives null when the resource is not a GameObject, which the next check
			// handles.
			GameObject go = Instantiate(Resources.Load(sMapName)) as GameObject;
			if (go != null) {
				m_map = go.GetComponent<MapBoard>();
				if (m_map != null && sSpecFile != null) {
					m_map.Init(sSpecFile);
					m_map.ShowHideAllCountry(true,true);
					
					if (ArmyPrefab != null) {
						int nCountryCount = m_map.m_CountryList.Count;
						
						// Sized to the region count, so each region gets exactly one marker.
						m_ArmyArray = new PackedSprite[nCountryCount];
						
						int nCountry = 0;
						foreach (Country kCountry in m_map.m_CountryList) {
							
							m_ArmyArray[nCountry] = Instantiate(ArmyPrefab) as PackedSprite;
							Destroy(m_ArmyArray[nCountry].gameObject.GetComponent<NetworkView>());
															
							// Parented to the background map so markers pan and zoom with it; the
							// local position below is therefore in map space.
							m_ArmyArray[nCountry].transform.parent = m_map.BackGroundMap.transform;
							
							Vector3 vArmyPos = kCountry.m_Infos.m_vPivot;
							// EditArmyPosition uses the same depth, so a moved marker keeps it.
							vArmyPos.z = -1100.0f;
							m_ArmyArray[nCountry].gameObject.transform.localPosition = vArmyPos;
							
							nCountry++;
						}
					}
					
					
					m_PinchManager = new MapPinchManager(m_map.BackGroundMap,1);
				}
			}
		}
	}
	
	/// <summary>
	/// Before Start creates the pinch manager, the input comes back unchanged.
	/// </summary>
	public Vector2 GetMapInputPos(Vector2 input) {
		if (m_PinchManager != null) {
			return m_PinchManager.GetMapInputPos(input);
		}
		
		return input;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Computed every frame, even in modes that ignore it.
		Vector2 vInputPos = GetMapInputPos(Tools.GetTouchPosition((Vector2)Input.mousePosition,true));
		
		switch (m_EditMode) {
		case EditMode.SelectCountry:
			// The old highlight is cleared before the selection changes; a click on no region
			// leaves m_SelectedCountry null, which makes OnGUI show the Trains button.
			if (Input.GetMouseButtonDown(0)) {
				if (m_map != null && IsOutsideMenuBox()) {
					SelectCountry(false);
					m_SelectedCountry = m_map.GetCountryByPos(vInputPos);
					SelectCountry(true);
				}
			}
			break;
		case EditMode.EditNeighbourg:
			{
				// Clicks in the menu box are left to its buttons, as when selecting.
				if (Input.GetMouseButtonDown(0) && IsOutsideMenuBox()) {
					Country country = m_map.GetCountryByPos(vInputPos);
					if (country != null && m_SelectedCountry != null) {
						CountryInfos infos = m_SelectedCountry.m_Infos;
						// Each click toggles: when AddNeighbourg returns false, DeleteNeighbourg
						// is tried and the tint goes back to default.
						if (infos.AddNeighbourg(country.m_Infos.m_nId)) {
							country.SetColor(COLORNEIGHBOURG);
						} else if (infos.DeleteNeighbourg(country.m_Infos.m_nId)) {
							country.SetColor(COLORDEFAULT);
						}
					}
				}
			}
			break;
		case EditMode.EditPosition:
			{
				// MoveVector3 edits the stored value in place through ref; the sprite moves only
				// on frames when a key changed it.
				if (m_SelectedCountry != null && MoveVector3(ref m_SelectedCountry.m_Infos.m_vPosition)) {
					Vector3 vPos = m_SelectedCountry.m_Infos.m_vPosition;
					// Only the sprite's copy gets z = -10; the stored position keeps its own z.
					vPos.z = -10.0f;
					m_SelectedCountry.m_Sprite.transform.localPosition = vPos;
				}
			}
			break;
		case EditMode.EditFlagPosition:
			{
				if (m_SelectedCountry != null && MoveVector3(ref m_SelectedCountry.m_Infos.m_vFlagPos)) {
					Vector3 vPos = m_SelectedCountry.m_Infos.m_vFlagPos;
					// The stored flag position is turned into a position relative to the region
					// sprite. Example: stored (100,50,0), parent z -5, sprite at (80,40,-10) gives
					// (20,10,15).
					vPos.z -= m_SelectedCountry.m_Sprite.transform.parent.transform.localPosition.z;
					vPos -= m_SelectedCountry.m_Sprite.transform.localPosition;
					m_SelectedCountry.m_PsFlag.transform.localPosition = vPos;
				}
			}
			break;
		case EditMode.EditArmyPosition:
			{
				if (m_SelectedCountry != null && MoveVector3(ref m_SelectedCountry.m_Infos.m_vPivot)) {
					Vector3 vPos = m_SelectedCountry.m_Infos.m_vPivot;
					vPos.z = -1100.0f;
					// The region id is used as the marker index, which relies on the marker array
					// being filled in id order; without an army prefab there are no markers.
					if (m_ArmyArray != null) {
						m_ArmyArray[m_SelectedCountry.m_Infos.m_nId].gameObject.transform.localPosition = vPos;
					}
				}
			}
			break;
		// Plain EditRw ignores clicks until one of the start, end or passage buttons is chosen.
		case EditMode.EditRwStationStart:
		case EditMode.EditRwStationEnd:
		case EditMode.EditRwPassage:
			// Clicks in the 200x400 route menu box are left to its buttons.
			if (Input.GetMouseButtonDown(0) && (Input.mousePosition.x > 200 || Input.mousePosition.y < Screen.height - 400)) {
				Country country = m_map.GetCountryByPos(vInputPos);
				if (country != null) {
					EditRwStep(country.m_Infos.m_nId);
				}
			}
			break;
		}
		
		// Edits stay in memory until saved here.
		if (Input.GetKeyDown(KeyCode.W) && m_map != null && sMapSaveName != string.Empty) {
			m_map.SaveFile(sMapSaveName);
		}
		
		if (Input.GetKeyDown(KeyCode.A)) {
			ToggleArmy();
		}
		
		if (Input.GetKeyDown(KeyCode.F)) {
			ToggleFlags();
		}
		
		
		if (m_PinchManager != null) {
			Vector2 vMove = Vector3.zero;
			float fPinch = 1.0f;
			// Move and pinch values come back through ref and are applied only when the call
			// returns true.
			if (MapControllerPlayer.ComputePinchValueForStandAlone(ref vMove,ref fPinch)) {
				m_PinchManager.UpdatePinchWithAddValue(vMove,fPinch,0);
			}
		}
	}
	
	/// <summary>
	/// Nudges vPos by 1 unit per frame while an arrow is held, or by 10 with right Ctrl. Left wins
	/// over right and up over down. Example: right Ctrl with Right and Up moves x by +10 and y by
	/// +10 and returns true.
	/// </summary>
	private bool MoveVector3(ref Vector3 vPos) {
		bool bUpdated = false;
		
		float fMoveDelta = 1.0f;
		if (Input.GetKey(KeyCode.RightControl)) {
			fMoveDelta *= 10.0f;	
		}
		
		if (Input.GetKey(KeyCode.LeftArrow)) {
			vPos.x -= fMoveDelta;
			bUpdated = true;
		} else if (Input.GetKey(KeyCode.RightArrow)) {
			vPos.x += fMoveDelta;
			bUpdated = true;
		}
		
		if (Input.GetKey(KeyCode.UpArrow)) {
			vPos.y += fMoveDelta;
			bUpdated = true;
		} else if (Input.GetKey(KeyCode.DownArrow)) {
			vPos.y -= fMoveDelta;
			bUpdated = true;
		}
		
		return bUpdated;
	}
	
	// False inside the menu box.
	private static bool IsOutsideMenuBox () {
		// Input.mousePosition counts y from the bottom, so the top-left 200x200 box is x <= 200
		// with y >= height - 200. Example: at height 768, a click at (150,600) is inside and
		// returns false.
		return Input.mousePosition.x > 200 || Input.mousePosition.y < Screen.height- 200;
	}
	
	/// <summary>
	/// The new state is the opposite of marker 0's, so markers in mixed states all end up the same.
	/// </summary>
	private void ToggleArmy () {
		if (m_ArmyArray != null  && m_ArmyArray.Length > 0) {
			bool bVisible = !m_ArmyArray[0].gameObject.active;
			ShowHideArmy(bVisible);
		}
	}
	
	private void ShowHideArmy(bool bVisible) {
		if (m_ArmyArray != null) {
			for (int nI=0;nI<m_ArmyArray.Length;nI++) {
				m_ArmyArray[nI].gameObject.SetActiveRecursively(bVisible);
			}
		}
	}
	
	/// <summary>
	/// Unlike ToggleArmy, each flag is flipped on its own, so mixed states stay mixed.
	/// </summary>
	private void ToggleFlags () {
		if (m_map != null) {
			foreach (Country kCountry in m_map.m_CountryList) {
				kCountry.m_PsFlag.gameObject.SetActiveRecursively(!kCountry.m_PsFlag.gameObject.active);
			}
		}
	}
	
	private void ShowHideFlags (bool bVisible) {
		if (m_map != null) {
			foreach (Country kCountry in m_map.m_CountryList) {
				kCountry.m_PsFlag.gameObject.SetActiveRecursively(bVisible);
			}
		}
	}
	
	/// <summary>
	/// Called with false before the selection changes and with true after, so the old region and
	/// its neighbours revert before the new ones are tinted.
	/// </summary>
	private void SelectCountry(bool bSelected) {
		if (m_SelectedCountry != null) {
			m_SelectedCountry.SetColor((bSelected) ? COLORSELECTED : COLORDEFAULT);
			for (int nI=0;nI<m_SelectedCountry.m_Infos.m_nNeighbourgArray.Length;nI++) {
				m_map.GetCountry(m_SelectedCountry.m_Infos.m_nNeighbourgArray[nI]).SetColor((bSelected) ? COLORNEIGHBOURG : COLORDEFAULT);
			}
		}
	}
	
	/// <summary>
	/// Index of the route being edited; it stays -1 until a Rail button in EditTrains sets it, and
	/// SelectRw and EditRwStep index with it.
	/// </summary>
	private int m_nEditRw = -1;
	/// <summary>
	/// Tints the route's first region red, its last blue and the rest green, or resets them all. A
	/// one-region route is shown only in red.
	/// </summary>
	private void SelectRw(bool bSelected) {
		if (m_map != null) {
			List<MapBoard.RailWay> railWays = m_map.GetRailWays();
			MapBoard.RailWay[] railWayArray = railWays.ToArray();
			int nStepCount = railWayArray[m_nEditRw].CountryArray.Length;
			for (int nStep = 0;nStep < nStepCount;nStep++) {
				
				Country kCountry = m_map.GetCountry(railWayArray[m_nEditRw].CountryArray[nStep].nId);
				if (bSelected) {
					if (nStep == 0) {
						kCountry.SetColor(COLORRWSTART);	
					} else if(nStep == nStepCount - 1) {
						kCountry.SetColor(COLORRWEND);	
					} else {
						kCountry.SetColor(COLORRW);	
					}
				} else {
					kCountry.SetColor(COLORDEFAULT);
				}
			}
		}
		
		// Applied after the route colours, so a selected region or its neighbours on the route
		// show selection tints instead.
		if (m_SelectedCountry != null) {
			m_SelectedCountry.SetColor((bSelected) ? COLORSELECTED : COLORDEFAULT);
			for (int nI=0;nI<m_SelectedCountry.m_Infos.m_nNeighbourgArray.Length;nI++) {
				m_map.GetCountry(m_SelectedCountry.m_Infos.m_nNeighbourgArray[nI]).SetColor((bSelected) ? COLORNEIGHBOURG : COLORDEFAULT);
			}
		}
	}
	
	/// <summary>
	/// Makes the region the start or the end of rail route m_nEditRw, or adds it, when it is neither
	/// end, to the regions the route passes through (before the end), or takes it out of them if it is
	/// already one.
	/// </summary>
	private void EditRwStep(int nId) {
		// The steps are copied into a list for editing and written back as a new array at the end.
		MapBoard.RailWay railWay = m_map.GetRailWays()[m_nEditRw];
		List<MapBoard.RailStep> steps = new List<MapBoard.RailStep>(railWay.CountryArray);
		MapBoard.RailStep step = new MapBoard.RailStep();
		step.nId = nId;
		
		// Clearing the old tint first makes a region removed from the route revert to default
		// before SelectRw(true) repaints the route.
		SelectRw(false);
		if (m_EditMode == EditMode.EditRwStationStart) {
			// Start and end are replaced in place, so the route length does not change.
			steps[0] = step;
		} else if (m_EditMode == EditMode.EditRwStationEnd) {
			steps[steps.Count - 1] = step;
		} else if (nId != steps[0].nId && nId != steps[steps.Count - 1].nId) {
			// Only the interior indices 1 to Count-2 are searched, so a hit is always above 0 and
			// -1 means absent. Example: [5,7,9,3] with id 9 gives [5,7,3]; with id 8 it gives
			// [5,7,9,8,3].
			int nStep = steps.FindIndex(1, steps.Count - 2, s => s.nId == nId);
			if (nStep > 0) {
				steps.RemoveAt(nStep);
			} else {
				steps.Insert(steps.Count - 1, step);
			}
		}
		railWay.CountryArray = steps.ToArray();
		SelectRw(true);
	}
	
	/// <summary>
	/// Buttons only set the mode; Update reads it on the next frame.
	/// </summary>
	void OnGUI() {
		switch (m_EditMode) {
		case EditMode.SelectCountry:
			if (m_SelectedCountry != null) {
				// Shown one-based: id 0 displays as MapId 1.
				GUI.Label(new Rect(10,210,180,50),"MapId : " + (m_SelectedCountry.m_Infos.m_nId+1).ToString());
				// Same 200x200 area that IsOutsideMenuBox keeps clicks out of.
				GUI.Box(new Rect(0,0,200,200),string.Empty);
				if (GUI.Button(new Rect(10,10,180,40),"Voisins")) {
					m_EditMode = EditMode.EditNeighbourg;
				}
				if (GUI.Button(new Rect(10,60,180,40),"Position")) {
					m_EditMode = EditMode.EditPosition;
				}
				if (GUI.Button(new Rect(10,110,180,40),"Flag Position")) {
					m_EditMode = EditMode.EditFlagPosition;
					// Flags are forced visible so the moves can be seen; entering army mode does
					// the same for markers.
					ShowHideFlags(true);
				}
				if (GUI.Button(new Rect(10,160,180,40),"Army Position")) {
					m_EditMode = EditMode.EditArmyPosition;
					ShowHideArmy(true);
				}
			} else {
				if (GUI.Button(new Rect(10,10,180,40),"Trains")) {
					m_EditMode = EditMode.EditTrains;
				}		
			}
			
			break;
		case EditMode.EditPosition:
		case EditMode.EditNeighbourg:
		case EditMode.EditFlagPosition:
		case EditMode.EditArmyPosition:
			GUI.Box(new Rect(0,0,200,200),string.Empty);
			if (GUI.Button(new Rect(10,10,180,40),"Fini")) {
				m_EditMode = EditMode.SelectCountry;
			}
			break;
		
		case EditMode.EditTrains:
			{
				List<MapBoard.RailWay> railWays = m_map.GetRailWays();

				// Height is 60 per route plus one row for Fini, while buttons step by 50. Example:
				// 3 routes give a box 240 high, with the last button at y 160.
				GUI.Box(new Rect(0,0,200,(60 * (railWays.Count + 1))),string.Empty);
				if (GUI.Button(new Rect(10,10,180,40),"Fini")) {
					m_EditMode = EditMode.SelectCountry;
				}
				
				for (int nRailWay = 0;nRailWay < railWays.Count;nRailWay++) {
					if (GUI.Button(new Rect(10,10 + 50 * (nRailWay + 1) ,180,40),"Rail " + (nRailWay + 1).ToString())) {
						// The index must be set before SelectRw(true), which reads it.
						m_nEditRw = nRailWay;
						m_EditMode = EditMode.EditRw;
						SelectRw(true);
					}
				}
			}
			break;
		
		case EditMode.EditRw:
		case EditMode.EditRwStationStart:
		case EditMode.EditRwStationEnd:
		case EditMode.EditRwPassage:
			// Matches the 200x400 area that Update keeps rail clicks out of.
			GUI.Box(new Rect(0,0,200,400),string.Empty);
			if (GUI.Button(new Rect(10,10,180,40),"Fini")) {
				SelectRw(false);
				m_EditMode = EditMode.EditTrains;
			}
			if (GUI.Button(new Rect(10,60,180,40),"Gare Depart")) {
				m_EditMode = EditMode.EditRwStationStart;
			}
			if (GUI.Button(new Rect(10,110,180,40),"Gare Fin")) {
				m_EditMode = EditMode.EditRwStationEnd;
			}
			
			if (GUI.Button(new Rect(10,160,180,40),"Traverse")) {
				m_EditMode = EditMode.EditRwPassage;
			}
			GUI.Label(new Rect(10,210,180,180),"En rouge le depart, en bleu l'arrivée et en vert les pays traversé (sens important pour enchainement des troncons)");
			break;
		}
	}
}
