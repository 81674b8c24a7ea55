/*
 * Runs the campaign map screen. Awake instantiates one of two map prefabs as a child. EnableScreen
 * then sets every tile's state from tutorial flags or stored easy-mode wins, centres the view on
 * the Current tile and selects it. Update slides the bottom start panel between a base x and a
 * hidden x. When a tile is selected, the panel slides out, refreshes its mission label and medals
 * at the hidden edge, and slides back. A second tap on the same tile, or the endless entry, stores
 * the next map and switches to the briefing screen, and _bStartLoading blocks a second launch
 * until EnableScreen clears it.
 */
using UnityEngine;
using System.Linq;
using System;
using Valbezo;
using Valbezo.Game;

public class MapMenuScreenBFF : MonoBehaviour
{
	[SerializeField] private UIPanel			StartPanel; 			//lower panel with load/ready button.
	
	/// <summary>
	/// Shown only when all levels are debug-unlocked or the fifth map's easy mode is won; its recap
	/// always uses the last map in mapInfos.
	/// </summary>
	[SerializeField] private UIPanel			SurvivalPanel; 			//lower panel with load/ready button.
	[SerializeField] private UIPanel			MainMenuPanel; 		//mainmenu panel to return to.
	[SerializeField] private UIPanel        	NotYetAvailableSurvivalPanel; //show as long survival mode does not unlock: warning + dynamic desc

	[SerializeField] private AbstractValbezoPopup	_simpleTextPopupPrefab;

	[SerializeField] private UIPanel 		 	briefingScreen;
	
	[SerializeField] private DailyGiftBFF 		dailyGift;
	[SerializeField] private UINavigation		backNavigation;
	[SerializeField] private UINavigation		optionNavigation;

	[SerializeField] private UINavigation		facebookNavigation;
	
	[SerializeField] private UIPanel 		 	_europeMap;
	[SerializeField] private UIPanel 		 	_russianMap;
	
	/// <summary>
	/// Copy of whichever map prefab Awake picks; it is parented here so GetComponentsInChildren
	/// finds its tiles.
	/// </summary>
	private UIPanel							 	_currentMapPanel;

	[SerializeField] private SocialBarBFF 		socialBar;

    [SerializeField] private TutoMenuManagerBFF _tutoMenuManager;
	
	private bool							_bStartLoading = false;			//set to true when starting a mission after loading screen done
	
	private static MapMenuScreenBFF 		_instance 		= null;
	
	private float							_startPannelBaseXPosition;		//base x coord of bottom panel
	private float							_startPannelHiddenXPosition;	//x coord for bottom panel when game is starting
	/// <summary>
	/// Added to the base x in Awake; e.g. a base x of 100 gives a hidden x of 480.
	/// </summary>
	private float							_startPannelHiddenXDelta = 380;	//x coord for bottom panel when game is starting
	/// <summary>
	/// Signed speed in units per second used by Update: positive slides toward the hidden x,
	/// negative slides back toward the base x.
	/// </summary>
	private float							_movingStartPannelXSpeed;
	private float							_movingStartBasePannelXSpeed = 2500;
	/// <summary>
	/// When true and a tile is selected, Update refreshes the recap and reverses direction once the
	/// panel reaches the hidden x; it is then cleared, so this happens once per selection.
	/// </summary>
	private bool							_startPanelUpdateWhenHiddenAndReapear = true;

	private Color							_startPanelEasyWonColor = new Color(150.0f/255.0f,202.0f/255.0f,1.0f,1.0f);
	private Color							_startPanelEliteWonColor = new Color(1.0f,192.0f/255.0f,0.0f,1.0f);

	public static event Action                  SceneIsReady;
	
	/// <summary>
	/// Horizontal scales of the tiled map background at 4:3 and 16:9 aspects; SetDragBounds
	/// interpolates between the pair for the chosen map.
	/// </summary>
	[SerializeField] private int SizeTilesFor4_3 = 2430;
	[SerializeField] private int SizeTilesFor16_9 = 1980;
	[SerializeField] private int SizeTilesFor4_3_Rus = 2430;
	[SerializeField] private int SizeTilesFor16_9_Rus = 1980;
	
	/// <summary>
	/// Set in Awake to the most recently awakened screen; null before any Awake.
	/// </summary>
	public static MapMenuScreenBFF Instance 	{ get{return _instance;} }
	
	void Awake()
	{
		_instance = this;
		_startPannelBaseXPosition 		= StartPanel.transform.localPosition.x;
		// The hidden position is fixed once from the panel's starting local x; later moves are
		// clamped between these two values.
		_startPannelHiddenXPosition 	= StartPanel.transform.localPosition.x + _startPannelHiddenXDelta;
		
		if( UseRussianMap )
			_currentMapPanel = Instantiate(_russianMap) as UIPanel;
		else
			_currentMapPanel = Instantiate(_europeMap) as UIPanel;			
		
		// Scale and position are reset after parenting so the copy sits at this object's origin at
		// unit scale.
		_currentMapPanel.transform.parent = transform;
		_currentMapPanel.transform.localScale = Vector3.one;
		_currentMapPanel.transform.localPosition = Vector3.zero;
		
		_currentMapPanel.gameObject.SetActive(true);
	}
	
	public bool UseRussianMap
	{
		get
		{
			// Both checks must pass: the build config value must be exactly "true" and the current
			// language must be Russian.
			return PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.russianmapavailable")=="true" && LocManager.GetCurrentLanguage()==LocManager.AvailableLanguages.Russian;
		}
	}
	
	public static void RaiseSceneIsReadyEvent()
	{
		// A C# event with no subscribers is null, so invoking it unchecked would throw.
		if(SceneIsReady!=null)
			SceneIsReady();
	}
	
	/// <summary>
	/// Static, so the selection is shared by every instance; EnableScreen and UnselectMission reset
	/// it to null.
	/// </summary>
	private static UIMapTileBFF _selectedLevel = null;
    public static UIMapTileBFF SelectedTile
    {
        get { return _selectedLevel; }
    }
	
	/// <summary>
	/// Each frame moves the start panel by speed times frame time; e.g. 2500 units/s at 0.02 s
	/// moves 50 units, so a 380-unit trip takes about 8 frames.
	/// </summary>
	void Update()
	{
		Vector3 position = StartPanel.transform.localPosition;
		
		position.x = StartPanel.transform.localPosition.x + Time.deltaTime*_movingStartPannelXSpeed;

		// Reaching the hidden edge with a pending selection updates the recap while the panel is
		// off-screen, then sends the panel back.
		if(position.x>=_startPannelHiddenXPosition)
		{
			if(_startPanelUpdateWhenHiddenAndReapear && _selectedLevel!=null)
			{
				UpdateRecapPanel(_selectedLevel.LevelName, StartPanel);
				
				_movingStartPannelXSpeed = -_movingStartBasePannelXSpeed;
			}

			// The flag is cleared even with no selection, so an unselected panel stays parked at
			// the hidden x.
			_startPanelUpdateWhenHiddenAndReapear = false;
		}
		
		// The clamp stops the panel at either end, so a positive speed holds it hidden and a
		// negative speed holds it at the base.
		position.x = Mathf.Clamp(position.x, _startPannelBaseXPosition, _startPannelHiddenXPosition);

		StartPanel.transform.localPosition = position;
	}




	private void UpdateRecapPanel(string levelName, UIPanel folderPanel)
	{
		Transform labelNameTransform = folderPanel.transform.Find("Label_StartMission");
		if(labelNameTransform!=null)
		{
			UILabel label = labelNameTransform.GetComponent<UILabel>();
			label.KeyLoc = string.Empty;
			// FindIndex gives the map's 0-based position or -1, and +1 turns it into the mission
			// number; e.g. the third map shows 3, and an unknown name shows 0.
			label.text = LocManager.GetLocalisation("MapMenu_MissionName").Replace("@Number@",(Array.FindIndex(StaticGameData.mapInfos, (info => info.mapName == levelName) )+1).ToString());
		}

		bool easyWon = ScoreManager.MissionIsWon(levelName, WaveManager.EMission.E_MISSION_EASY);
		// The elite background counts only when easy is also won.
		bool eliteWon = easyWon && ScoreManager.MissionIsWon(levelName, WaveManager.EMission.E_MISSION_HARD);


		// Transform.Find returns null for a missing child, so these child paths must exist under
		// the given panel.
		folderPanel.transform.Find("MedalsRecap/Sprite_ServiceCross").gameObject.SetActive(ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS));
		folderPanel.transform.Find("MedalsRecap/Sprite_ServiceStar").gameObject.SetActive(ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SERVICE_STAR));
		folderPanel.transform.Find("MedalsRecap/Sprite_SoldierMedal").gameObject.SetActive(ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL));
		
		folderPanel.transform.Find("MedalsRecap/SlicedSprite_ForeGround").gameObject.SetActive(eliteWon);
		folderPanel.transform.Find("MedalsRecap/SlicedSprite_BackGround").gameObject.SetActive(easyWon);
	}

	private void ActivateOrNotAllMissionsByDefault()
	{
		// The indexer is read only after the instance exists and contains the key; the value must
		// be exactly "true".
		bool unlockAll = (BuildConfigVariables.Instance != null && 
		                  BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.unlockAllLevels"))
		    &&  (BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllLevels"] == "true");

		// Both survival panels start hidden so that each branch below only has to show the one it
		// needs.
		SurvivalPanel.gameObject.SetActive(false);
		NotYetAvailableSurvivalPanel.gameObject.SetActive(false);

		if(unlockAll)
		{
			EnableAllMissions(UIMapTileBFF.EMapTileState.Finished);

			SurvivalPanel.gameObject.SetActive(true);
			UpdateRecapPanel(StaticGameData.mapInfos.Last().mapName, SurvivalPanel);
			TopBannerScreenEvents.Instance.EnablePromosOffers(true);
		}
		else if (TutoManager.ShouldDisplayTutoMap)
		{
			// Map tutorial: every tile is closed, the first two are shown finished but locked, and
			// only Map_02b is Current; these named tiles must exist.
			EnableAllMissions(UIMapTileBFF.EMapTileState.Closed);
			GetTileForMission("Map_01").CurrentState = UIMapTileBFF.EMapTileState.FinishedButForcedClosed;
			GetTileForMission("Map_02a").CurrentState = UIMapTileBFF.EMapTileState.FinishedButForcedClosed;
			GetTileForMission("Map_02b").CurrentState = UIMapTileBFF.EMapTileState.Current;
			
			TabManagerBFF.Instance.DisableTabButtonByName("Button_Weapons");
			TabManagerBFF.Instance.DisableTabButtonByName("Button_AirSupport");
			TabManagerBFF.Instance.DisableTabButtonByName("Button_Cup");
			TabManagerBFF.Instance.DisableTabButtonByName("Button_Option");
            TopBannerScreenEvents.Instance.EnablePromosOffers(false);

            _tutoMenuManager.Activate();
            _tutoMenuManager.DisplayTuto(TutoMenuManagerBFF.ETuto.E_MAP);
		}
		else if (TutoManager.ShouldDisplayTutoUpgrade)
		{
			// Upgrade tutorial: no tile is left Current, so CenterOnCurrentMissionAndSelectIt
			// finds none and hides the arrow.
			EnableAllMissions(UIMapTileBFF.EMapTileState.Closed);
			GetTileForMission("Map_01").CurrentState = UIMapTileBFF.EMapTileState.FinishedButForcedClosed;
			GetTileForMission("Map_02a").CurrentState = UIMapTileBFF.EMapTileState.FinishedButForcedClosed;
			GetTileForMission("Map_02b").CurrentState = UIMapTileBFF.EMapTileState.FinishedButForcedClosed;
			GetTileForMission("Map_03a").CurrentState = UIMapTileBFF.EMapTileState.FinishedButForcedClosed;
			
			TabManagerBFF.Instance.DisableTabButtonByName("Button_AirSupport");
			TabManagerBFF.Instance.DisableTabButtonByName("Button_Cup");
            TabManagerBFF.Instance.DisableTabButtonByName("Button_Option");
            TopBannerScreenEvents.Instance.EnablePromosOffers(false);

            _tutoMenuManager.Activate();
            _tutoMenuManager.DisplayTuto(TutoMenuManagerBFF.ETuto.E_MAP_TO_WEAPON);
		}
		else {
			// bascule sur la map en l'état si on avait activé le tuto shotgun et quitté le slot shotgun sans l'acheter 
			if(TutoManager.ShouldDisplayTutoDoWhateverYouWant) {
				// Clearing this flag keeps the upgrade tutorial branch from running on later
				// visits.
				TutoManager.ShouldDisplayTutoUpgrade = false;
				
				_tutoMenuManager.DisplayTuto(TutoMenuManagerBFF.ETuto.E_BACK_TO_MAP);
				TabManagerBFF.Instance.EnableAllButtonsOnMap();
			}

            TopBannerScreenEvents.Instance.EnablePromosOffers(true);

			EnableAllMissions(UIMapTileBFF.EMapTileState.Closed);
			NotYetAvailableSurvivalPanel.gameObject.SetActive(true);

			// i is the 1-based position in mapInfos and advances even when a map has no tile.
			// Tiles whose easy mode is won become Finished. The first tile not won becomes Current
			// and the loop stops, leaving later tiles Closed. E.g. with maps 1 to 3 won, tile 4 is
			// Current.
			int i = 1;
			foreach(StaticGameData.MapInfo mapInfo in StaticGameData.mapInfos)
			{
				bool easyWon = false;
				
				UIMapTileBFF tile = GetTileForMission(mapInfo.mapName);
				if(tile!=null)
				{
					// GetStoredValue must succeed and the stored flag must be true; the key is the
					// map name followed by the easy mission enum's text.
					if(UserSettings.Instance.GetStoredValue(EEnvDict.E_LEVEL_SCORE, mapInfo.mapName+WaveManager.EMission.E_MISSION_EASY, out easyWon) && easyWon)
					{
						// Winning the fifth map's easy mode swaps the locked survival panel for
						// the playable one.
						if(i==5)
						{
							
							NotYetAvailableSurvivalPanel.gameObject.SetActive(false);

							SurvivalPanel.gameObject.SetActive(true);
							UpdateRecapPanel(StaticGameData.mapInfos.Last().mapName, SurvivalPanel);
						}

						tile.CurrentState = UIMapTileBFF.EMapTileState.Finished;
					}
					else
					{
						tile.CurrentState = UIMapTileBFF.EMapTileState.Current;
						break;
					}
				}
				i++;
			}
		}
	}

	private void EnableAllMissions(UIMapTileBFF.EMapTileState state)
	{
		// Covers tiles of the instantiated map because it is a child of this object.
		foreach(UIMapTileBFF tile in GetComponentsInChildren<UIMapTileBFF>())
		{
			tile.CurrentState = state;
		}
	}

	private UIMapTileBFF GetTileForMission(string mapName )
	{
		// Returns null when no child tile has that level name.
		return GetComponentsInChildren<UIMapTileBFF>().ToList().Find( o => o.LevelName == mapName);
	}


	private UIMapTileBFF GetCurrentMissionTile()
	{
		// Matches only the Current state, so a tile already in CurrentSelected is not found.
		return GetComponentsInChildren<UIMapTileBFF>().ToList().Where(o=>o.CurrentState == UIMapTileBFF.EMapTileState.Current).FirstOrDefault();
	}

	private void CenterOnCurrentMissionAndSelectIt()
	{
		UIMapTileBFF currentMissionTile = GetCurrentMissionTile();
		GameObject arrowGo = GetComponentInChildren<ArrowInvasionBFF>().gameObject;
		
		if(currentMissionTile != null)
		{
			UIDraggablePanel draggablePanel = GetComponentInChildren<UIDraggablePanel>();
			
		    Vector3 draggableTarget = currentMissionTile.transform.position;
			// The z is taken from the panel so the move only shifts x and y.
			draggableTarget.z = draggablePanel.transform.position.z;

            // The panel moves by the negated tile position, and RestrictWithinBounds then pulls it
            // back inside its limits when the tile is near a map edge.
            draggablePanel.MoveAbsolute(-draggableTarget);

			draggablePanel.RestrictWithinBounds(true);

			// The invasion arrow is placed on the current tile; it is hidden when no tile is
			// Current.
			arrowGo.transform.position = currentMissionTile.transform.position;

            arrowGo.SetActive(true);

            currentMissionTile.FakePress();
        }
        else
        {
            arrowGo.SetActive(false);
        }
        
    }

	private void onSwitchStartExit()
	{
		// All three map tutorials are hidden because any one of them may be showing when the
		// screen is left.
		_tutoMenuManager.HideTuto(TutoMenuManagerBFF.ETuto.E_MAP);
		_tutoMenuManager.HideTuto(TutoMenuManagerBFF.ETuto.E_MAP_TO_WEAPON);
		_tutoMenuManager.HideTuto(TutoMenuManagerBFF.ETuto.E_BACK_TO_MAP);

		NavigationManager.SetActiveState(socialBar.transform, false);
		
		backNavigation._Destination = GetComponent<UIPanel>(); // after done, go back to itself (i.e. stay... some events need to occur)
		backNavigation._TransitionType = ETransitionType.FromTop;
	}

	/// <summary>
	/// SetDragBounds runs before EnableScreen, so the background is already scaled when centring
	/// restricts the panel to its bounds.
	/// </summary>
	private void onSwitchMiddle()
	{
		SetDragBounds();
	    EnableScreen();
		backNavigation._Destination = MainMenuPanel;
		backNavigation._TransitionType = ETransitionType.None;
		// Options and the social navigation return to this panel.
		optionNavigation._Source = GetComponent<UIPanel>();
		facebookNavigation._Source = GetComponent<UIPanel>();
	}

	
	private void onSwitchFinished()
	{
		// The daily gift popup is requested only on the first visit of the day, and only when no
		// tutorial is displayed.
		if(dailyGift.AlreadyCameThatDay() == false)
		{
		    if (_tutoMenuManager == null || !_tutoMenuManager.IsDisplayingTuto)
		        NotificationsManager.AskForPopup(dailyGift, transform.parent.transform);
		}
		UserSettings.Instance.Synchronize();

		RaiseSceneIsReadyEvent();

		TopBannerScreenEvents.CheckName(false);

        PocketChange.instance.DisplayReward();

        NavigationManager.SetActiveState(socialBar.transform, true);
	}
	
	private void SetDragBounds()
	{
		UICamera cam = (UICamera)FindObjectOfType(typeof(UICamera));
		UIRoot root = (UIRoot)FindObjectOfType(typeof(UIRoot));
		int height = root.activeHeight;
		float aspectU = cam.GetComponent<Camera>().aspect;
		
		UITiledSprite[] sprites = GetComponentsInChildren<UITiledSprite>();
		foreach (UITiledSprite sprite in sprites)
		{
			if (sprite.name == "TiledSprite_MapBg")
			{
				// 0 at 4:3 (aspect 1.333) and 1 at 16:9 (1.333 + 0.444). E.g. aspect 1.5 gives
				// 0.375, so the scale is 2430 + (1980 − 2430) × 0.375 = 2261.25. Mathf.Lerp clamps
				// outside that range.
				float lerpPercent = (aspectU - 1.333f)/0.44444f;
				float scaleX = 0.0f;
				
				if( UseRussianMap )
					scaleX = Mathf.Lerp((float)SizeTilesFor4_3_Rus, (float)SizeTilesFor16_9_Rus, lerpPercent);
				else
					scaleX = Mathf.Lerp((float)SizeTilesFor4_3, (float)SizeTilesFor16_9, lerpPercent);

				sprite.transform.localScale = new Vector3(scaleX, sprite.transform.localScale.y, sprite.transform.localScale.z);
			}
		}
	}

    void EnableScreen()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, true);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
        TabManagerBFF.Instance.SetCurrentTabButton("Button_Back");
		// Tile states must be set before CenterOnCurrentMissionAndSelectIt looks up the Current
		// tile.
		ActivateOrNotAllMissionsByDefault();

        Vector3 position = StartPanel.transform.localPosition;
		
		// The panel starts hidden with a positive speed and the flag cleared, so it stays
		// off-screen until a tile is selected.
		position.x = _startPannelHiddenXPosition;
		
		StartPanel.transform.localPosition = position;

		_movingStartPannelXSpeed = _movingStartBasePannelXSpeed;

		_startPanelUpdateWhenHiddenAndReapear = false;

		// The selection is cleared before centring so the selection made there is treated as a
		// first tap, not a launch.
		_selectedLevel = null;

		_bStartLoading = false;

		CenterOnCurrentMissionAndSelectIt();


	}
	
	public void SelectMission(UIMapTileBFF tile)
	{
		// A second tap on the already selected tile launches the mission instead of reselecting
		// it.
		if(_selectedLevel==tile && _selectedLevel!=null)//second time, same tile = launch game
		{
            onStartGame();
            return;
		}
		_startPanelUpdateWhenHiddenAndReapear = true;
		

		// A positive speed slides the panel out even when it is already visible, so the recap
		// refreshes off-screen.
		_movingStartPannelXSpeed = _movingStartBasePannelXSpeed;

		// The previous tile reverts: CurrentSelected becomes Current and Selected becomes
		// Finished.
		if(_selectedLevel!=null)
		{
		    if (_selectedLevel.CurrentState == UIMapTileBFF.EMapTileState.CurrentSelected)
		    {
				_selectedLevel.CurrentState = UIMapTileBFF.EMapTileState.Current;
		    }
		    else if (_selectedLevel.CurrentState == UIMapTileBFF.EMapTileState.Selected)
		    {
		        _selectedLevel.CurrentState = UIMapTileBFF.EMapTileState.Finished;
		    }
		    else
		    {
				Debug.Log("[MapMenuScreen] should not be here...");
		    }
		}

		// tile must be non-null; its state is read right after.
		_selectedLevel = tile;

		// The Current mission keeps a separate selected state so it can be restored to Current on
		// deselect.
		if(_selectedLevel.CurrentState == UIMapTileBFF.EMapTileState.Current)
	    {
			_selectedLevel.CurrentState = UIMapTileBFF.EMapTileState.CurrentSelected;
	    }
	    else
	    {
			_selectedLevel.CurrentState = UIMapTileBFF.EMapTileState.Selected;
	    }
	}
	
	void UnselectMission()
	{
		// With the flag cleared, the panel slides to the hidden x and stays there.
		_startPanelUpdateWhenHiddenAndReapear = false;
		
		
		_movingStartPannelXSpeed = _movingStartBasePannelXSpeed;

		if(_selectedLevel != null)
		{
		    if (_selectedLevel.CurrentState == UIMapTileBFF.EMapTileState.CurrentSelected)
		    {
				_selectedLevel.CurrentState = UIMapTileBFF.EMapTileState.Current;
		    }
		    else if (_selectedLevel.CurrentState == UIMapTileBFF.EMapTileState.Selected)
		    {
		        _selectedLevel.CurrentState = UIMapTileBFF.EMapTileState.Finished;
		    }
		    else
		    {
				Debug.Log("[MapMenuScreen] should not be here...");
		    }
		}

		_selectedLevel = null;
	}
	
	public void onStartGame()
	{
		// Blocks a second launch until EnableScreen resets the flag; _selectedLevel must be set
		// here.
		if(_bStartLoading) return;
		MissionVariables.Instance.nextMap = _selectedLevel.LevelName;
		NavigationManager.LaunchSwitchStatic( GetComponent<UIPanel>(),  briefingScreen, ETransitionType.FromBottom);

		_bStartLoading = true;
	}
	

	private void OnEndlessNotYetAvailable()
	{
		string[] parameters = new string[] { "EndlessRequirementsPopup_Title", "EndlessRequirementsPopup_Desc" };
		// The two strings are localisation keys for the popup's title and description.
		NotificationsManager.AskForPopup(_simpleTextPopupPrefab, transform.parent, parameters );
	}


    private void OnStartEndless()
    {
		if(_bStartLoading) return;
		
		// Endless mode is started on the last map in mapInfos.
		MissionVariables.Instance.nextMap = StaticGameData.mapInfos.Last().mapName;
		NavigationManager.LaunchSwitchStatic( GetComponent<UIPanel>(),  briefingScreen, ETransitionType.FromBottom);
		
		_bStartLoading = true;

        // The start panel is deactivated so it is not shown over the endless launch.
        NavigationManager.SetActiveState(StartPanel.transform, false);
    }
}
