/*
 * Runs the end-of-mission result screen. ShowMissionResult records the outcome with ScoreManager,
 * fills the labels and medal flags, and then calls StartMenuAnimation. That starts a chained
 * sequence: optional tutorial and war goody popups, three tallies (bunker status, enemies, score),
 * the money tally and the top banner XP animation. Each step moves on in one of two ways: by
 * subscribing a handler to a TextCounter's EndTextCounting event, or by naming a resume method in
 * the messages given to NotificationsManager; the next step removes the subscription the previous
 * one added. Child widgets are found by GameObject name in Init, which setWinState and Start call
 * lazily and which must run before any setter that writes to a label. The panel stays unclickable
 * until the XP animation ends, after which promotion, promo and rating popups may follow.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Game;
using Object = UnityEngine.Object;
using UnityEngine;
using Random = UnityEngine.Random;

public class ResultPanelBFF : MonoBehaviour {

    [SerializeField]
    private AbstractValbezoPopup _raterPopup;
    [SerializeField]
    private AbstractValbezoPopup _medalPopup;
    [SerializeField]
    private AbstractValbezoPopup _newMedalPopup;
    [SerializeField]
    private AbstractValbezoPopup _bernardLaGachettePopup;
    [SerializeField]
    private AbstractValbezoPopup _dedeLaBraisePopup;
    [SerializeField]
    private AbstractValbezoPopup[] _levelUpPopups = new AbstractValbezoPopup[0];
    [SerializeField]
    private PopupLevelUpPromo _levelUpPromo;
    [SerializeField]
    private PopupLevelUpPromo _retryPromo;
    [SerializeField]
    private AbstractValbezoPopup[] _warGoodiesPopup = new AbstractValbezoPopup[0];

    /// <summary>
    /// Moved sideways in ActOnShareButton depending on whether the share button is shown.
    /// </summary>
    [SerializeField]
    private GameObject _betterScore;

    /// <summary>
    /// The three medal colliders are set every frame in Update, once the sequence is finished, to
    /// whether the matching medal is held on this map.
    /// </summary>
    public BoxCollider serviceStarButton;
    public BoxCollider serviceCrossButton;
    public BoxCollider soldierMedalButton;

    /// <summary>
    /// Seconds passed as the duration of each tally: bunker status, enemies, score, money and money
    /// bonus.
    /// </summary>
    public float countingTime = 2f;

    [SerializeField]
    private AudioClip _victoryAudioClip;
    [SerializeField]
    private AudioClip _defeatAudioClip;
    [SerializeField]
    private Color _victoryColor = Color.blue;
    [SerializeField]
    private Color _defeatColor = Color.red;
    [SerializeField]
    private UIPanel _dollarBoxFree;

    // UI Elements
    private UILabel _bunkerStatusTitleLabel;
    private UILabel _bunkerStatusCountLabel;
    private UILabel _enemiesCountLabel;
    private UILabel _scoreCountLabel;
    private UILabel _missionTitle;
    /// <summary>
    /// These counts are the final values each tally counts up to from zero; Init clears their
    /// labels, so the labels stay empty until their counter starts.
    /// </summary>
    private int _bunkerStatusCount;
    private int _enemiesCount;
    private int _scoreCount;

    private UILabel _highScoreTitleLabel;
    private UILabel _highScoreCountLabel;

    private UILabel _timeTitleD;
    private UILabel _timeCountD;

    private UILabel _moneyWonBonusLabel;
    private UISprite _goldBonus;
    private UISprite _x2;

    private UILabel _bunkerStatusGoalLabel;
    private int _bunkerStatusGoal;
    private UILabel _enemiesGoalLabel;
    private int _enemiesGoal;
    private UILabel _scoreGoalLabel;
    private int _scoreGoal;
    private UILabel _moneyWonLabel;
    private int _moneyWon;
    private UILabel _missionDifficulty;
    private UIButton _actionButton;
    private UIButton _buyButton;
    private UIButton _navigationButton;
    private UIButton _shareButton;
    private UISprite _scoreBackGround;
    private UISprite _serviceCross;
    private UISprite _dollars;
    private UISprite _serviceCrossNo;
    private UISprite _serviceStar;
    private UISprite _serviceStarNo;
    private UISprite _soldierMedal;
    private UISprite _soldierMedalNo;
    private UISprite _spriteTitle;
    private UISprite _check;

    // Private variables
    private bool _alreadyInit = false;
    /// <summary>
    /// -1 means no high score yet, and Init then shows "--" instead of a number. A value set before
    /// Init is kept here and written to the label once Init finds it.
    /// </summary>
    private int _highScoreCount = -1;
    private bool _win;
    private bool _serviceStarWon;
    private bool _serviceCrossWon;
    private bool _soldierMedalWon;
    /// <summary>
    /// The just-won flags choose, at each tally, whether it ends on a new medal popup or moves
    /// straight on. The following step reads the same flag to remove the matching handler, so the
    /// flags must not change while the sequence runs.
    /// </summary>
    private bool _justWonServiceStar;
    private bool _justWonServiceCross;
    private bool _justWonSoldierMedal;
    /// <summary>
    /// True only when Init subscribed OnBuyCoinsDoubler, which happens only while the coin doubler
    /// is not owned. OnDisable checks it so it only removes a handler that was added.
    /// </summary>
    private bool _hasSubscribed;
    /// <summary>
    /// Set by FinishedAnimation; until then Update leaves the medal colliders alone.
    /// </summary>
    private bool _animationIsFinished;
    /// <summary>
    /// _retry blocks further reloads once a retry has started. _alreadySeenRetryPopup lets the
    /// retry promo show at most once per panel, so the next Action click goes straight to the
    /// reload.
    /// </summary>
    private bool _retry = false;
    private bool _alreadySeenRetryPopup = false;
    private TopBannerScreenEvents _topBanner;
    /// <summary>
    /// Kept so Init can pick the high score title key when isHighScore was set before the label was
    /// found.
    /// </summary>
    private bool _isHighScore;

    // War goodies
    private bool _justWonWarGoody;
    /// <summary>
    /// Both indices come from SetWarGoodyEarned. The collection index selects the popup in
    /// _warGoodiesPopup, and both indices are passed to that popup as text.
    /// </summary>
    private int _wonWarGoodyCollectionIndex;
    private int _wonWarGoodyIndex;

    public UILabel MissionTitle {
        get { return _missionTitle; }
        set { _missionTitle = value; }
    }

    public UIButton ShareButton {
        get { return _shareButton; }
        set { _shareButton = value; }
    }

    public UILabel MissionDifficulty {
        get { return _missionDifficulty; }
        set { _missionDifficulty = value; }
    }

    public int BunkerStatusCount {
        get { return _bunkerStatusCount; }
        set { _bunkerStatusCount = value; }
    }

    public int BunkerStatusGoal {
        get { return _bunkerStatusGoal; }
        // Needs Init to have found the label. In endless levels the value is in seconds and is
        // shown as whole minutes: 300 gives "5:00", and 90 gives "1:00" because integer division
        // drops the remainder. Otherwise the value is a percentage, so 75 gives "75%".
        set {
            _bunkerStatusGoalLabel.KeyLoc = string.Empty;
            if (IsEndless) {
                _bunkerStatusGoalLabel.text = (value / 60).ToString() + ":00";
                _bunkerStatusGoal = value;
            } else {
                _bunkerStatusGoalLabel.text = value.ToString() + "%";
                _bunkerStatusGoal = value;
            }
        }
    }

    public int EnemiesGoal {
        get { return _enemiesGoal; }
        set {
            // Like ScoreGoal, this writes the label as well as the field, so it can only be set
            // after Init. The stored goal is what StartCountingEnemies passes to the counter when
            // the service cross was just won.
            _enemiesGoalLabel.text = value.ToString();
            _enemiesGoal = value;
        }
    }

    public int ScoreGoal {
        get { return _scoreGoal; }
        set {
            _scoreGoalLabel.text = value.ToString();
            _scoreGoal = value;
        }
    }

    public int EnemiesCount {
        get { return _enemiesCount; }
        set { _enemiesCount = value; }
    }

    public int HighScoreCount {
        get { return _highScoreCount; }
        set {
            // The null check lets the value be set before Init; the field keeps it for Init to
            // display.
            if (_highScoreCountLabel != null) {
                _highScoreCountLabel.text = value.ToString();
            }
            _highScoreCount = value;
        }
    }

    public bool isHighScore {
        // Write-only. Picks the title key the same way Init does, and stores the flag for the case
        // where the label has not been found yet.
        set {
            if (_highScoreTitleLabel != null) {
                if (value == true) {
                    _highScoreTitleLabel.KeyLoc = "Menu_NewHighScore";
                }
                else {
                    _highScoreTitleLabel.KeyLoc = "Menu_HighScore";
                }
            }

            _isHighScore = value;
        }
    }

    public int MoneyWon {
        get { return _moneyWon; }
        set { _moneyWon = value; }
    }

    public int ScoreCount {
        set { _scoreCount = value; }
    }

    /// <summary>
    /// Unlike HighScoreCount, this writes to the label without a null check, so Init must have run
    /// first.
    /// </summary>
    public String TimeCount {
        set { _timeCountD.text = value; }
    }

    private void Start() {
        // Init may already have run from setWinState. The flag prevents a second run, which would,
        // among other things, add the OnBuyCoinsDoubler handler again.
        if (!_alreadyInit) {
            Init();
        }

        Valbezo.BrandBoostAndroid.ShowBrandBoostBanner(true);
        Debug.Log (" Result menu start ---->>>>>>    Valbezo.BrandBoostAndroid.ShowBrandBoostBanner");

    }

    public void Init() {

        // The purchase handler is added only while the coin doubler is not owned. A later purchase
        // refreshes the doubler sprites and pays the mission bonus a second time.
        if(!Valbezo.Shop.Instance.GetShopItem("CoinDoublerItem").IsOwned) {
            _hasSubscribed = true;
            Valbezo.Shop.Instance.GetShopItem("CoinDoublerItem").OwnedCountHasChanged += OnBuyCoinsDoubler;
        }
        // When a ShieldManager exists, it is told the mission is over, with the bunker's shield
        // hit points.
        if (ShieldManager.Instance != null) {
            ShieldManager.Instance.MissionIsOver(Bunker.Instance.shieldPointProperties.hitPoint);
        }
        // A mismatch is only logged and Init carries on. A promotion still picks its popup from
        // this array by levelIndex - 1.
        if (StaticGameData.levels.Length - 1 != _levelUpPopups.Length) {
            Debug.LogError("[ResultScreenEvents] The number of level-up popups is not good : There is " + StaticGameData.levels.Length +
            " levels and there is " + _levelUpPopups.Length + " popups, there should be " + (StaticGameData.levels.Length - 1));
        }


        // Children are matched by exact GameObject name, and a renamed child leaves its field null
        // for the calls that use it later. The counting labels are cleared here so each stays
        // empty until its tally starts.
        UILabel[] labels = GetComponentsInChildren<UILabel>();
        for(int i = 0; i < labels.Length; i ++) {
            if(labels[i].name.Equals("Label_EnemiesCount")) {
                _enemiesCountLabel = labels[i];
                _enemiesCountLabel.text = string.Empty;
            } else if(labels[i].name.Equals("Label_TimeTitleD")) {
                _timeTitleD = labels[i];
            } else if (labels[i].name.Equals("Label_TimeCountD")) {
                _timeCountD = labels[i];
            } else if(labels[i].name.Equals("Label_MoneyWonBonus")) {
                _moneyWonBonusLabel = labels[i];
            } else if(labels[i].name.Equals("Label_ScoreCount")) {
                _scoreCountLabel = labels[i];
                _scoreCountLabel.text = string.Empty;
            } else if(labels[i].name.Equals("Label_HighScoreCount")) {
                _highScoreCountLabel = labels[i];
                // Shows a high score set before Init, or "--" while it is still -1.
                _highScoreCountLabel.text = (_highScoreCount < 0 ? "--" : _highScoreCount.ToString());
            } else if(labels[i].name.Equals("Label_HighScoreTitle")) {
                _highScoreTitleLabel = labels[i];
                if (_isHighScore == true) {
                    _highScoreTitleLabel.KeyLoc = "Menu_NewHighScore";
                }
                else {
                    _highScoreTitleLabel.KeyLoc = "Menu_HighScore";
                }
            } else if(labels[i].name.Equals("Label_MoneyWon")) {
                _moneyWonLabel = labels[i];
                _moneyWonLabel.text = string.Empty;
            } else if(labels[i].name.Equals("Label_Difficulty")) {
                _missionDifficulty = labels[i];
            } else if(labels[i].name.Equals("Label_BunkerStatusTitle")) {
                _bunkerStatusTitleLabel = labels[i];
                _bunkerStatusTitleLabel.text = string.Empty;
            } else if(labels[i].name.Equals("Label_BunkerStatusCount")) {
                _bunkerStatusCountLabel = labels[i];
                _bunkerStatusCountLabel.text = string.Empty;
            } else if(labels[i].name.Equals("Label_BunkerStatusGoal")) {
                _bunkerStatusGoalLabel = labels[i];
            } else if(labels[i].name.Equals("Label_EnemiesGoal")) {
                _enemiesGoalLabel = labels[i];
            } else if(labels[i].name.Equals("Label_ScoreGoal")) {
                _scoreGoalLabel = labels[i];
            } else if(labels[i].name.Equals("Label_MissionTitle")) {
                _missionTitle = labels[i];
            }
        }

        // Uses separate ifs rather than else-if, so each button is tested against every name;
        // since the names differ, each button matches at most one.
        UIButton[] buttons = GetComponentsInChildren<UIButton>();
        for(int i = 0; i < buttons.Length; i ++) {
            if(buttons[i].name.Equals("Button_Action")) {
                _actionButton = buttons[i];
            }
            if(buttons[i].name.Equals("Button_Buy")) {
                _buyButton = buttons[i];
            }
            if(buttons[i].name.Equals("Button_Navigation")) {
                _navigationButton = buttons[i];
            }
            if(buttons[i].name.Equals("Button_ShareScore")) {
                _shareButton = buttons[i];
            }
        }

        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        for(int i = 0; i < sprites.Length; i ++) {
            if(sprites[i].name.Equals("Sprite_BonusGold")) {
                _goldBonus = sprites[i];
            } else if(sprites[i].name.Equals("Sprite_x2")) {
                _x2 = sprites[i];
            } else if(sprites[i].name.Equals("SlicedSprite_ScoreBackground")) {
                _scoreBackGround = sprites[i];
            } else if(sprites[i].name.Equals("Sprite_Check")) {
                _check = sprites[i];
            } else if(sprites[i].name.Equals("SlicedSprite_Dollar")) {
                _dollars = sprites[i];
            } else if(sprites[i].name.Equals("SlicedSprite_ServiceCross")) {
                // Each earned sprite and its not-earned counterpart are shown from flags that
                // SetAlreadyWonMedal may have stored before Init.
                _serviceCross = sprites[i];
                _serviceCross.enabled = _serviceCrossWon;
            } else if(sprites[i].name.Equals("SlicedSprite_ServiceCrossNo")) {
                _serviceCrossNo = sprites[i];
                _serviceCrossNo.enabled = !_serviceCrossWon;
            } else if(sprites[i].name.Equals("SlicedSprite_ServiceStar")) {
                _serviceStar = sprites[i];
                _serviceStar.enabled = _serviceStarWon;
            } else if(sprites[i].name.Equals("SlicedSprite_ServiceStarNo")) {
                _serviceStarNo = sprites[i];
                _serviceStarNo.enabled = !_serviceStarWon;
            } else if(sprites[i].name.Equals("SlicedSprite_SoldierMedal")) {
                _soldierMedal = sprites[i];
                _soldierMedal.enabled = _soldierMedalWon;
            } else if(sprites[i].name.Equals("SlicedSprite_SoldierMedalNo")) {
                _soldierMedalNo = sprites[i];
                _soldierMedalNo.enabled = !_soldierMedalWon;
            } else if(sprites[i].name.Equals("Sprite_MissionTitleBG")) {
                _spriteTitle = sprites[i];
            }
        }

        // Every collider, button, button sprite and button label under the panel starts disabled;
        // FinishedAnimation turns them back on at the end of the sequence.
        EnableButtons(false);

        _justWonServiceStar = false;
        _justWonServiceCross = false;
        _justWonSoldierMedal = false;
        _animationIsFinished = false;
        _alreadyInit = true;

        // The top banner receives the level info from before this mission here; its XP animation
        // is played only later, in AnimateTopBannerXp.
        _topBanner = TopBannerScreenEvents.Instance;
        _topBanner.ManageXp(ScoreManager.Instance.PreviousLevelInfo);

        // Runs last because it uses _check, _goldBonus, _x2 and _moneyWonBonusLabel, which are
        // found above.
        InitCoinsDoubler();
    }

    private void OnDisable() {
        // Removes the handler only when Init added it and the doubler is still not owned.
        if(!Valbezo.Shop.Instance.GetShopItem("CoinDoublerItem").IsOwned && _hasSubscribed) {
            Valbezo.Shop.Instance.GetShopItem("CoinDoublerItem").OwnedCountHasChanged -= OnBuyCoinsDoubler;
        }
    }

    /// <summary>
    /// Can be called before Start, so it runs Init itself. Victory hides the navigation button and
    /// sets the action button to play. Defeat shows the navigation button unless the tutorial
    /// mission is flagged as not losable, sets the action button to retry, and picks the endless or
    /// normal bunker title.
    /// </summary>
    public void setWinState(bool victory) {
        _win = victory;

        if(!_alreadyInit) {
            Init();
        }

        _timeCountD.gameObject.SetActive(true);
        _timeTitleD.gameObject.SetActive(true);

        if(victory) {
            if(AudioManager.Instance != null) {
                AudioManager.Instance.PlaySoundAtPos(_victoryAudioClip, this.transform.position);
            }

            _navigationButton.gameObject.SetActive(false);

            _scoreBackGround.spriteName = "ResultMenu_VictoryBg";
            _spriteTitle.color = _victoryColor;
            _actionButton.GetComponentInChildren<UILabel>().KeyLoc = "Menu_Play";
        } else {
            if(AudioManager.Instance != null) {
                AudioManager.Instance.PlaySoundAtPos(_defeatAudioClip, this.transform.position);
            }
            if (TutoManager.Instance != null  && TutoManager.Instance.MissionIsNotLoosable == true) {
                _navigationButton.gameObject.SetActive(false);
            }
            else {
                _navigationButton.gameObject.SetActive(true);
            }

            _actionButton.GetComponentInChildren<UILabel>().KeyLoc = "Menu_Retry";
            _scoreBackGround.spriteName = "ResultMenu_DefeatBg";
            _spriteTitle.color = _defeatColor;
            _timeCountD.gameObject.SetActive(true);
            _timeTitleD.gameObject.SetActive(true);
            _bunkerStatusTitleLabel.KeyLoc = (IsEndless ? "ResultMenu_Bunker_Endless" : "ResultMenu_Bunker");
        }
    }

    private bool IsEndless {
        get {
            // Case-sensitive: only level names containing "Endless" count here, whereas the
            // soldier medal popups also accept "endless".
            return LoadingSceneManager.CurrentLevelName.Contains("Endless");
        }
    }

    public void ActOnShareButton() {
        // Manage share button
        if (ScoreManager.Instance.IsHighScore && Facebook.Instance.IsSessionValid()) {
            _shareButton.gameObject.SetActive(true);
            _betterScore.transform.localPosition = new Vector3(-69.9f, 0f, 0f);
        } else {
            _shareButton.gameObject.SetActive(false);
            _betterScore.transform.localPosition = new Vector3(23.3f, 0f, 0f);
        }
    }

    public void JustWonMedal(ScoreManager.EMedal medal, bool won) {
        // Records the medals earned by this mission; any other medal value is ignored. These flags
        // decide which tallies end on a new medal popup.
        switch(medal) {
            case ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS:
                _justWonServiceCross = won;
                break;
            case ScoreManager.EMedal.E_MEDAL_SERVICE_STAR:
                _justWonServiceStar = won;
                break;
            case ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL:
                _justWonSoldierMedal = won;
                break;
            default:
                break;
        }
    }

    public void SetAlreadyWonMedal(ScoreManager.EMedal medal, bool won) {
        // Before Init, only the flag is stored and Init later applies it to the sprites. After
        // Init, the earned and not-earned sprites are toggled at once as a pair.
        switch(medal) {
            case ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS:
                _serviceCrossWon = won;
                if (_alreadyInit) {
                    _serviceCross.enabled = won;
                    _serviceCrossNo.enabled = !won;
                }
                break;
            case ScoreManager.EMedal.E_MEDAL_SERVICE_STAR:
                _serviceStarWon = won;
                if (_alreadyInit) {
                    _serviceStar.enabled = won;
                    _serviceStarNo.enabled = !won;
                }
                break;
            case ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL:
                _soldierMedalWon = won;
                if (_alreadyInit) {
                    _soldierMedal.enabled = won;
                    _soldierMedalNo.enabled = !won;
                }
                break;
            default:
                break;
        }
    }

    public void SetWarGoodyEarned(bool won, int collectionIndex, int warGoodyIndex) {
        // Must be called before ShowMissionResult or StartMenuAnimation, which read
        // _justWonWarGoody to decide whether the war goody popup comes before the tallies.
        _justWonWarGoody = won;
        _wonWarGoodyCollectionIndex = collectionIndex;
        _wonWarGoodyIndex = warGoodyIndex;
    }

    /// <summary>
    /// Records the finished mission in ScoreManager, fills the screen with its figures and starts
    /// the tally; called once the mission has really finished and this panel is shown. Goals are
    /// the map's medal amounts.
    /// </summary>
    public void ShowMissionResult(bool victory, int score, int enemiesKilled, int bunkerStatus, float timePlayed, int moneyWon) {
        // setWinState comes before the goal setters because it runs Init, which finds the labels
        // those setters write. The high score, IsHighScore and earned-medal reads all come after
        // EndMission has recorded this mission.
        string levelName = LoadingSceneManager.CurrentLevelName;
        WaveManager.EMission mission = WaveManager.Instance.CurrentMissionType;
        List<ScoreManager.EMedal> newMedals = ScoreManager.Instance.EndMission(levelName, mission, victory, score, enemiesKilled, bunkerStatus, timePlayed, moneyWon);
        setWinState(victory);
        _missionTitle.KeyLoc = levelName + "_Title";
        BunkerStatusGoal = StaticGameData.mapInfoByMapName[levelName].soldierMedalAmount;
        EnemiesGoal = StaticGameData.mapInfoByMapName[levelName].serviceCrossAmount;
        ScoreGoal = StaticGameData.mapInfoByMapName[levelName].serviceStarAmount;
        BunkerStatusCount = bunkerStatus;
        EnemiesCount = enemiesKilled;
        ScoreCount = score;
        HighScoreCount = ScoreManager.GetHighScore(levelName, mission);
        isHighScore = ScoreManager.Instance.IsHighScore;
        MoneyWon = moneyWon;
        // Shows minutes and zero-padded seconds: 125.7 seconds is truncated to 125, giving "2:05".
        TimeCount = ((int)timePlayed / 60) + ":" + ((int)timePlayed % 60).ToString("00");
        // Each medal gets two flags: whether it is held on this map at all, and whether it is in
        // the list EndMission returned for this mission.
        foreach (ScoreManager.EMedal medal in Enum.GetValues(typeof(ScoreManager.EMedal))) {
            SetAlreadyWonMedal(medal, ScoreManager.HasEarnedMedal(levelName, medal));
            JustWonMedal(medal, newMedals.Contains(medal));
        }
        StartMenuAnimation();
    }

    /// <summary>
    /// Starts the sequence. On a win at most one tutorial popup is shown, and the DedeLaBraise
    /// check takes precedence over BernardLaGachette. When the matching power is already owned, the
    /// popup is skipped but its OK handler still runs. So the analytics event is still logged, and
    /// the sequence continues to the war goody popup or straight to the bunker tally.
    /// </summary>
    public void StartMenuAnimation() {
        if (_win && TutoDedeLaBraise.DedeLaBraise) {
            if (!Shop.Instance.GetShopItem("PowerFlamethrower").IsOwned) {
                DisplayDedeLaBraisePopup();
            } else {
                OnDedeLaBraisePopupOkClick();
            }
        } else if (_win && TutoMachineGun.BernardLaGachette) {
            if (!Shop.Instance.GetShopItem("PowerMachineGun").IsOwned) {
                DisplayBernardLaGachettePopup();
            } else {
                OnBernardLaGachettePopupOkClick();
            }
        } else if (_justWonWarGoody) {
            DisplayWarGoodyPopup();
        } else {
            StartCountingBunkerStatus();
        }
    }

    private void DisplayBernardLaGachettePopup() {
        // The seven strings follow the medal popup layout; the last two give this object's name
        // and the name of the handler that resumes the sequence.
        string[] messages = new string[7];
        messages[0] = "MedalBunker_Title";
        messages[1] = "MedalBunker_Description_Survival";
        messages[2] = ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString();
        messages[3] = "false";
        messages[4] = "42";
        messages[5] = base.name;
        messages[6] = "OnBernardLaGachettePopupOkClick";
        NotificationsManager.AskForPopup(_bernardLaGachettePopup, base.transform.parent.transform, messages);
    }

    private void OnBernardLaGachettePopupOkClick() {
        // Reached either from the popup or directly from StartMenuAnimation when the machine gun
        // is already owned; both paths continue the same way.
        Analytics.instance.LogEvent("tutorialMachineGunComplete", new Dictionary<string, string>());
        if (_justWonWarGoody) {
            DisplayWarGoodyPopup();
        } else {
            StartCountingBunkerStatus();
        }
    }

    private void DisplayDedeLaBraisePopup() {
        string[] messages = new string[7];
        messages[0] = "MedalBunker_Title";
        messages[1] = "MedalBunker_Description_Survival";
        messages[2] = ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString();
        messages[3] = "false";
        messages[4] = "42";
        messages[5] = base.name;
        messages[6] = "OnDedeLaBraisePopupOkClick";
        NotificationsManager.AskForPopup(_dedeLaBraisePopup, base.transform.parent.transform, messages);
    }

    /// <summary>
    /// Mirrors OnBernardLaGachettePopupOkClick for the flamethrower tutorial, logging its own
    /// analytics event.
    /// </summary>
    private void OnDedeLaBraisePopupOkClick() {
        Analytics.instance.LogEvent("tutorialFlamethrowerComplete", new Dictionary<string, string>());
        if (_justWonWarGoody) {
            DisplayWarGoodyPopup();
        } else {
            StartCountingBunkerStatus();
        }
    }

    private void DisplayWarGoodyPopup() {
        // _wonWarGoodyCollectionIndex must be a valid index into _warGoodiesPopup. The popup
        // receives both indices as text plus the name of the resume handler.
        string[] messages = new string[4];
        messages[0] = _wonWarGoodyCollectionIndex.ToString();
        messages[1] = _wonWarGoodyIndex.ToString();
        messages[2] = base.gameObject.name;
        messages[3] = "OnWarGoodyPopupOkClick";
        NotificationsManager.AskForPopup(_warGoodiesPopup[_wonWarGoodyCollectionIndex], base.transform.parent.transform, messages);
    }

    private void OnWarGoodyPopupOkClick() {
        // Keeps the panel's buttons and colliders disabled while the tallies continue.
        EnableButtons(false);
        StartCountingBunkerStatus();
    }


    /// <summary>
    /// First tally. If the soldier medal was just won, the counter's goal is the bunker goal and
    /// its end opens the medal popup. Otherwise the goal stays int.MaxValue and its end goes
    /// straight to StartCountingEnemies. Endless levels format the count as a time, others as a
    /// percentage.
    /// </summary>
    private void StartCountingBunkerStatus() {
        TextCounter bunkerStatusTextCounter = _bunkerStatusCountLabel.GetComponent<TextCounter>();

        int goal = int.MaxValue;

        if (_justWonSoldierMedal) {
            bunkerStatusTextCounter.EndTextCounting += DisplaySoldierMedalWonPopup;
            goal = BunkerStatusGoal;
        } else {
            bunkerStatusTextCounter.EndTextCounting += StartCountingEnemies;
        }

        if (IsEndless) {
            bunkerStatusTextCounter.StartCounting(0, _bunkerStatusCount, countingTime, goal, new TextCounter.TimeFormatter());
        } else {
            bunkerStatusTextCounter.StartCounting(0, _bunkerStatusCount, countingTime, goal, new TextCounter.PercentageFormatter());
        }
    }

    private void OnBuyCoinsDoubler(Valbezo.ShopItem item, int count) {
        // Runs once per subscription: the handler removes itself first, then refreshes the doubler
        // sprites. It then gives ScoreManager's NbAllBonus again in the shop's money currency, so
        // the mission bonus is paid a second time.
        Valbezo.Shop.Instance.GetShopItem("CoinDoublerItem").OwnedCountHasChanged -= OnBuyCoinsDoubler;

        InitCoinsDoubler();

        Valbezo.Shop.Instance.GetShopItem(Valbezo.Shop.Instance.MoneyName).Give(ScoreManager.Instance.NbAllBonus, false);
    }

    private void InitCoinsDoubler() {
        // The check, gold bonus and x2 sprites show only when the doubler is owned. The bonus
        // label always starts hidden, and DisplayMoneyWon reveals it.
        bool isOwned = Valbezo.Shop.Instance.GetShopItem("CoinDoublerItem").IsOwned;
        _check.enabled = isOwned;
        _goldBonus.enabled = isOwned;
        _x2.enabled = isOwned;
        _moneyWonBonusLabel.enabled = false;
    }

    private void DisplaySoldierMedalWonPopup() {
        string levelName = LoadingSceneManager.CurrentLevelName;
        // The description depends on the level name containing "Endless" or "endless". The fourth
        // entry is whether the medal is now held, and the fifth is the map's soldier medal amount.
        bool isEndLess = (levelName.Contains("Endless") || levelName.Contains("endless"));
        string[] messages = { "MedalBunker_Title",
                              ((isEndLess) ? "MedalBunker_Description_Survival" : "ArmorMedalBunker_Description"),
            ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString(),
            ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL).ToString(),
            StaticGameData.mapInfoByMapName[levelName].soldierMedalAmount.ToString(), this.name, "OnSoldierMedalPopupOkClick"
                            };
        NotificationsManager.AskForPopup(_newMedalPopup, base.transform.parent.transform, messages);
    }

    private void OnSoldierMedalPopupOkClick() {
        // Resumes the sequence after the soldier medal popup with the enemies tally.
        EnableButtons(false);
        StartCountingEnemies();
    }

    /// <summary>
    /// First removes whichever handler StartCountingBunkerStatus added, using the same
    /// _justWonSoldierMedal test, so the bunker counter is left with nothing attached. It then sets
    /// up the enemies counter the same way, using the service cross flag and EnemiesGoal.
    /// </summary>
    private void StartCountingEnemies() {
        TextCounter bunkerStatusTextCounter = _bunkerStatusCountLabel.GetComponent<TextCounter>();

        if (_justWonSoldierMedal) {
            bunkerStatusTextCounter.EndTextCounting -= DisplaySoldierMedalWonPopup;
        } else {
            bunkerStatusTextCounter.EndTextCounting -= StartCountingEnemies;
        }

        TextCounter enemiesTextCounter = _enemiesCountLabel.GetComponent<TextCounter>();

        int goal = int.MaxValue;

        if (_justWonServiceCross) {
            enemiesTextCounter.EndTextCounting += DisplayServiceCrossWonPopup;
            goal = EnemiesGoal;
        } else {
            enemiesTextCounter.EndTextCounting += StartCountingScore;
        }

        enemiesTextCounter.StartCounting(0, _enemiesCount, countingTime, goal);
    }

    private void DisplayServiceCrossWonPopup() {
        // Same layout as the soldier medal popup, using the service cross amount and the service
        // cross resume handler.
        string levelName = LoadingSceneManager.CurrentLevelName;
        string[] messages = { "MedalEnemies_Title",
                              "MedalEnemies_Description",
            ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS.ToString(),
            ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS).ToString(),
            StaticGameData.mapInfoByMapName[levelName].serviceCrossAmount.ToString(), this.name,
            "OnServiceCrosslPopupOkClick"
                            };
        NotificationsManager.AskForPopup(_newMedalPopup, base.transform.parent.transform, messages);
    }

    private void OnServiceCrosslPopupOkClick() {
        EnableButtons(false);
        StartCountingScore();
    }

    /// <summary>
    /// Third tally, following the same pattern. It drops the enemies handler chosen by
    /// _justWonServiceCross, then counts the score toward ScoreGoal only if the service star was
    /// just won. The tally ends either on the star popup or on DisplayMoneyWon.
    /// </summary>
    private void StartCountingScore() {
        TextCounter enemiesTextCounter = _enemiesCountLabel.GetComponent<TextCounter>();

        if (_justWonServiceCross) {
            enemiesTextCounter.EndTextCounting -= DisplayServiceCrossWonPopup;
        } else {
            enemiesTextCounter.EndTextCounting -= StartCountingScore;
        }

        TextCounter scoreTextCounter = _scoreCountLabel.GetComponent<TextCounter>();

        int goal = int.MaxValue;

        if (_justWonServiceStar) {
            scoreTextCounter.EndTextCounting += DisplayServiceStarWonPopup;
            goal = ScoreGoal;
        } else {
            scoreTextCounter.EndTextCounting += DisplayMoneyWon;
        }

        scoreTextCounter.StartCounting(0, _scoreCount, countingTime, goal);
    }

    /// <summary>
    /// Resumes after the service star popup. When no star was won, DisplayMoneyWon is instead
    /// attached directly to the score counter.
    /// </summary>
    private void OnServiceStarlPopupOkClick() {
        EnableButtons(false);
        DisplayMoneyWon();
    }

    private void DisplayServiceStarWonPopup() {
        String levelName = LoadingSceneManager.CurrentLevelName;

        String[] messages = { "MedalScore_Title",
                              "MedalScore_Description",
            ScoreManager.EMedal.E_MEDAL_SERVICE_STAR.ToString(),
            ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SERVICE_STAR).ToString(),
            StaticGameData.mapInfoByMapName[levelName].serviceStarAmount.ToString(), this.name,
            "OnServiceStarlPopupOkClick"
                            };
        NotificationsManager.AskForPopup(_newMedalPopup, base.transform.parent.transform, messages);
    }

    /// <summary>
    /// Informational popup for a medal collider. It has the same first five entries as the new
    /// medal popup but no object name or resume handler, and it uses _medalPopup, so it does not
    /// advance the sequence.
    /// </summary>
    public void OnServiceCrossClick() {
        string levelName = LoadingSceneManager.CurrentLevelName;
        String[] messages = { "MedalEnemies_Title",
                              "MedalEnemies_Description",
            ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS.ToString(),
            ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS).ToString(),
            StaticGameData.mapInfoByMapName[levelName].serviceCrossAmount.ToString()
                            };
        NotificationsManager.AskForPopup(_medalPopup, base.transform.parent.transform, messages);
    }

    public void OnServiceStarClick() {
        string levelName = LoadingSceneManager.CurrentLevelName;
        String[] messages = { "MedalScore_Title",
                              "MedalScore_Description",
            ScoreManager.EMedal.E_MEDAL_SERVICE_STAR.ToString(),
            ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SERVICE_STAR).ToString(),
            StaticGameData.mapInfoByMapName[levelName].serviceStarAmount.ToString()
                            };
        NotificationsManager.AskForPopup(_medalPopup, base.transform.parent.transform, messages);
    }

    /// <summary>
    /// Uses the same two-casing endless test and description choice as DisplaySoldierMedalWonPopup.
    /// </summary>
    public void OnSoldierMedalClick() {
        string levelName = LoadingSceneManager.CurrentLevelName;
        bool isEndLess = (levelName.Contains("Endless") || levelName.Contains("endless"));
        String[] messages = { "MedalBunker_Title",
                              ((isEndLess) ? "MedalBunker_Description_Survival" : "ArmorMedalBunker_Description"),
            ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString(),
            ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL).ToString(),
            StaticGameData.mapInfoByMapName[levelName].soldierMedalAmount.ToString()
                            };
        NotificationsManager.AskForPopup(_medalPopup, base.transform.parent.transform, messages);
    }

    /// <summary>
    /// Removes the score counter's handler chosen by _justWonServiceStar, then counts the money
    /// label up to NbAllBonus. With the coin doubler owned, the bonus label is shown and counted to
    /// the same amount. Only the main money counter's end leads on to the XP animation.
    /// </summary>
    private void DisplayMoneyWon() {
        TextCounter scoreTextCounter = _scoreCountLabel.GetComponent<TextCounter>();

        if (_justWonServiceStar) {
            scoreTextCounter.EndTextCounting -= DisplayServiceStarWonPopup;
        } else {
            scoreTextCounter.EndTextCounting -= DisplayMoneyWon;
        }


        _moneyWonLabel.text = "+";
        TextCounter moneyWonTextCounter = _moneyWonLabel.GetComponent<TextCounter>();
        moneyWonTextCounter.StartCounting(0, ScoreManager.Instance.NbAllBonus, countingTime);

        bool isOwned = Valbezo.Shop.Instance.GetShopItem("CoinDoublerItem").IsOwned;

        if(isOwned) {
            _moneyWonBonusLabel.enabled = isOwned;
            _moneyWonBonusLabel.text = "+";
            TextCounter moneyWonBonusTextCounter = _moneyWonBonusLabel.GetComponent<TextCounter>();
            moneyWonBonusTextCounter.StartCounting(0, ScoreManager.Instance.NbAllBonus, countingTime);
        }

        moneyWonTextCounter.EndTextCounting += AnimateTopBannerXp;
    }

    /// <summary>
    /// Removes itself from the money counter, starts the top banner XP animation, and waits for
    /// XpAnimationFinished to finish the sequence.
    /// </summary>
    private void AnimateTopBannerXp() {
        TextCounter moneyWonTextCounter = _moneyWonLabel.GetComponent<TextCounter>();
        moneyWonTextCounter.EndTextCounting -= AnimateTopBannerXp;

        _topBanner.DisplayXPAnimation();

        _topBanner.XpAnimationFinished += FinishedTopBannerXpAnimation;
    }

    /// <summary>
    /// Toggles every collider under the panel, every UIButton's state and colour, and the sprites
    /// and first label inside each button, so disabled buttons are hidden as well as unclickable.
    /// Update later sets the three medal colliders from their earned flags.
    /// </summary>
    private void EnableButtons(bool enable) {
        Collider[] colliders = GetComponentsInChildren<Collider>();

        for(int i = 0; i < colliders.Length; i ++) {
            colliders[i].enabled = enable;
        }
        UIButton[] buttons = GetComponentsInChildren<UIButton>();
        for(int i = 0; i < buttons.Length; i ++) {
            buttons[i].isEnabled = enable;
            buttons[i].UpdateColor(enable, true);

            UISprite[] sprites = buttons[i].GetComponentsInChildren<UISprite>();
            for(int j = 0; j < sprites.Length; j++) {
                sprites[j].enabled = enable;
            }
            if(buttons[i].GetComponentInChildren<UILabel>()) {
                buttons[i].GetComponentInChildren<UILabel>().enabled = enable;
            }
        }
    }

    /// <summary>
    /// Final step. It removes its own handler and enables the buttons. If a promotion happened this
    /// mission, it shows the level-up popup at index levelIndex - 1. On non-premium builds, once
    /// the upgrade tutorial is done or tutorials are off, it also shows the level-up promo. The
    /// rater popup may be requested afterwards as well.
    /// </summary>
    private void FinishedTopBannerXpAnimation() {
        _topBanner.XpAnimationFinished -= FinishedTopBannerXpAnimation;

        FinishedAnimation();

        if(ScoreManager.Instance.HasBeenPromotedThisMission == true) {
            string[] messages = {"Promoted", "CongratsPRomotion"};
            NotificationsManager.AskForPopup(_levelUpPopups[ScoreManager.GetCurrentLevelInfo().levelIndex - 1], base.transform.parent.transform, messages);

            bool hasFinishTutoUpgrade = false;
            // True only when the setting exists and is true: the result of GetStoredValue is
            // combined with the value it outputs.
            hasFinishTutoUpgrade = UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL_USER, "hasFinishTutoUpgrade", out hasFinishTutoUpgrade) && hasFinishTutoUpgrade;

            bool isPremium = false;
            // Premium means the build variable equals "premium", ignoring case; without the
            // variable, the build counts as not premium.
            if(BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type")) {
                isPremium = BuildConfigVariables.Instance.GetVariable("valbezo.application.type").ToLower().CompareTo("premium") == 0;
            }

            if(TutoManager.TutoDeactivated || hasFinishTutoUpgrade) {
                if(!isPremium) {
                    // The promo receives this object, the name of the menu handler, a flag and an
                    // empty resume name; OnActionClick passes false and its own name in the last
                    // two slots.
                    object[] popupLevelUpPromoMessage = { gameObject, "ToMenuClick", true, string.Empty };
                    NotificationsManager.AskForPopup(_levelUpPromo, base.transform.parent.transform, popupLevelUpPromoMessage);
                }
            }
        }

        if(RateThisApp.Instance.IsEnable()) {
            // Each check matches only the current level name, and || stops at the first true
            // result, so at most one map key is written per result.
            if (CheckDisplayRater("Map_03b") || CheckDisplayRater("Map_06a") || CheckDisplayRater("Map_10b")) {
                NotificationsManager.AskForPopup(_raterPopup);
            }
        }
    }

    /// <summary>
    /// Returns true at most once per map: only on a win, when no rating has been recorded and this
    /// map has not asked before. It then stores the asked key so later results skip it. Only the
    /// return value of GetStoredValue is tested for both keys, not the value it outputs.
    /// </summary>
    private bool CheckDisplayRater(string map) {
        if(LoadingSceneManager.CurrentLevelName == map) {
            bool storedValue;
            bool hasAskedRaterMap;
            bool hasRated;

            hasAskedRaterMap = UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL_USER, "hasAskedRater" + map, out storedValue);
            hasRated = UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL_USER, "RateDone", out storedValue);


            if(!hasAskedRaterMap && !hasRated && _win) {
                    UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL_USER, "hasAskedRater" + map, true);

                    return true;

            }
        }
        return false;
    }

    /// <summary>
    /// Ends the sequence: the buttons come back, the share button is decided, and Update starts
    /// driving the medal colliders.
    /// </summary>
    private void FinishedAnimation() {
        EnableButtons(true);
        ActOnShareButton();
        _animationIsFinished = true;
    }

    private void Update() {
        // After the sequence, each medal collider is enabled only while its medal is held on this
        // map. This runs every frame, after EnableButtons(true) had turned all colliders on.
        if(_animationIsFinished) {
            serviceCrossButton.enabled = _serviceCrossWon;
            serviceStarButton.enabled = _serviceStarWon;
            soldierMedalButton.enabled = _soldierMedalWon;
        }

        // A successful BrandBoost reward refreshes the banner's money label from the shop; the
        // static flag is then reset so each reward is handled once.
        if(BrandBoostAndroid.rewardSuccessful) {
            Debug.Log("Valbezo.BrandBoostAndroid.rewardSuccessful  = " + BrandBoostAndroid.rewardSuccessful);
            _topBanner._LabelMoney.text = Shop.Instance.CurrentMoney.ToString();
            BrandBoostAndroid.rewardSuccessful = false;
        }
    }

    /// <summary>
    /// The analytics dictionary is sent as a "Posts" event. PlayedMission is the 1-based position
    /// of the current map, or 0 when the map is not found.
    /// </summary>
    private void OnShareScoreClick() {
        String feedCaption = LocManager.GetLocalisation("Facebook_ScoreFeed_Caption");
        String mission = LocManager.GetLocalisation(LoadingSceneManager.CurrentLevelName + "_Title");
        // @Score@ and @MissionName@ are placeholders in the localised caption; they are replaced
        // by the final score and the localised mission title.
        feedCaption = feedCaption.Replace("@Score@", _scoreCount.ToString());
        feedCaption = feedCaption.Replace("@MissionName@", mission);

        Facebook.Instance.ShowPostMessageDialogWithOptions(LocManager.GetLocalisation ("Facebook_ScoreFeed_LinkAddress"), LocManager.GetLocalisation ("Facebook_ScoreFeed_LinkName"),
            LocManager.GetLocalisation ("Facebook_ScoreFeed_ImageAddress"), feedCaption);

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("Category", "HighScore");
        parameters.Add("PlayedMission", (Array.FindIndex(StaticGameData.mapInfos, info => info.mapName == LoadingSceneManager.CurrentLevelName) + 1).ToString());
        parameters.Add("CurrentMission", ScoreManager.CurrentMissionNumber().ToString());
        parameters.Add("XPLevel", ScoreManager.GetCurrentLevel().ToString());
        Analytics.instance.LogEvent("Posts", parameters);
    }

    /// <summary>
    /// On a win, hands over to TutoManager when there is one, otherwise loads the main menu. On a
    /// defeat, the first click shows the retry promo to non-premium players who finished or skipped
    /// the upgrade tutorial, passing OnActionClick as the resume name. The next click, or any click
    /// when the promo does not apply, sets the next mission to the current type and reloads the
    /// current level; _retry then ignores further clicks. User settings are synchronised on every
    /// click.
    /// </summary>
    private void OnActionClick() {
        Valbezo.BrandBoostAndroid.ShowBrandBoostBanner(false);
        if (_win) {
            if (TutoManager.Instance != null) {
                TutoManager.Instance.ResultScreenAction();
            } else {
                LoadingSceneManager.StartLoadingLevel("MainMenu");
            }
        } else if (!_retry) {
            bool hasFinishTutoUpgrade = false;
            hasFinishTutoUpgrade = UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL_USER, "hasFinishTutoUpgrade", out hasFinishTutoUpgrade) && hasFinishTutoUpgrade;
            bool isPremium = false;
            if (BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type")) {
                isPremium = BuildConfigVariables.Instance.GetVariable("valbezo.application.type").ToLower().CompareTo("premium") == 0;
            }

            if (_alreadySeenRetryPopup == false  && isPremium == false && (TutoManager.TutoDeactivated || hasFinishTutoUpgrade)) {
                object[] popupBuyPromoMessage = { gameObject, "ToMenuClick", false, "OnActionClick" };
                NotificationsManager.AskForPopup(_retryPromo, base.transform.parent.transform, popupBuyPromoMessage);

                _alreadySeenRetryPopup = true;
            }
            else {
                MissionVariables.Instance.nextMission = WaveManager.Instance.CurrentMissionType;

                LoadingSceneManager.StartLoadingLevel (LoadingSceneManager.CurrentLevelName);
                _retry = true;

            }
        }

        UserSettings.Instance.Synchronize();
    }

    /// <summary>
    /// Same exit as a win in OnActionClick, but with no win check; the promos receive this method's
    /// name as their menu handler.
    /// </summary>
    private void ToMenuClick() {
        Valbezo.BrandBoostAndroid.ShowBrandBoostBanner(false);
        if (TutoManager.Instance != null) {
            TutoManager.Instance.ResultScreenAction();
        } else {
            LoadingSceneManager.StartLoadingLevel("MainMenu");
        }
        UserSettings.Instance.Synchronize();
    }
}
