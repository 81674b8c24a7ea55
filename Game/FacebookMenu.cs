/*
 * Tracks the Facebook login state, asks which of three fixed pages the user likes, and pays
 * GivenBonusDollar once per liked page. Start runs Init, which either handles an already valid
 * session at once or waits for the login event, and it always listens for logout. Likes are
 * requested on enable and after login when not on iOS, and on resume when on iOS with the
 * user_likes permission. _isAskingLike keeps a second request from starting until
 * LikesConfirmation clears it. LikesConfirmation records the liked pages, grants any unpaid bonus
 * and refreshes the UI.
 */
using UnityEngine;

public class FacebookMenu : MonoBehaviour {

    public AbstractValbezoPopup popupConfirm;

    [SerializeField]
    private UIButton _connectButton;

    [SerializeField]
    private UILabel _likeDescription;

    [SerializeField]
    private UISprite _HOGLike;

    [SerializeField]
    private UISprite _GARTAROLike;

    [SerializeField]
    private UISprite _ValbezoLike;

    [SerializeField]
    private UILabel _HOGLikeAmount;

    [SerializeField]
    private UILabel _GARTAROLikeAmount;

    [SerializeField]
    private UILabel _ValbezoLikeAmount;

    [SerializeField]
    private UISprite _HOGLikeAmountCoins;

    [SerializeField]
    private UISprite _GARTAROLikeAmountCoins;

    [SerializeField]
    private UISprite _ValbezoLikeAmountCoins;

    /// <summary>
    /// Liked flags change only in LikesConfirmation and only when the request succeeds; they decide
    /// both the liked sprite and the reward labels.
    /// </summary>
    private bool _isValbezoPageLiked = false;
    private bool _isGARTAROPageLiked = false;
    private bool _isHOGPageLiked = false;
    private bool _isLoginSucceeded = false;
    private bool _isloggedOut = false;
    /// <summary>
    /// Set before each RequestLikes and cleared at the end of LikesConfirmation; if the callback
    /// never comes, no further request starts.
    /// </summary>
    private bool _isAskingLike = false;
    /// <summary>
    /// Every branch on this flag chooses between the iOS path (likes only on resume, reward and
    /// like markers hidden) and the other platforms.
    /// </summary>
    private bool _isIOS = false;

	private const string ValbezoID = "YOUR_STUDIO_PAGE_ID";
	private const string AMAID = "YOUR_GARTARO_PAGE_ID";
	private const string HOGID = "YOUR_HOG_PAGE_ID";

	/// <summary>
	/// Reward per liked page; it is also the number shown next to each page's coin icon.
	/// </summary>
	public int GivenBonusDollar = 500;

	void Awake()
	{

	}

	// Use this for initialization
	void Start ()
    {
		Init();
	}

	public void InitializeFacebook()
	{
        if (Facebook.Instance != null)
        {
            Facebook fbInstance = Facebook.Instance;
            
            // With a valid session the login handler runs now instead of subscribing, so it does
            // not wait for an event that has already happened.
            if (fbInstance.IsSessionValid())
            {
                OnFacebookLogin();
            }
            else
            {
                FacebookManager.loginSucceededEvent += OnFacebookLogin;
            }
            
            // Logout is subscribed in either case; OnDestroy removes both handlers.
            FacebookManager.loggedOutEvent += OnFacebookLogout;
        }
    }

    private void onSwitchMiddle()
    {
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);

        if (_likeDescription != null)
        {
            if (_isIOS)
            {
                _likeDescription.KeyLoc = "FacebookMenu_Description_IOS";
            }
            else
            {
                _likeDescription.KeyLoc = "FacebookMenu_Description";
            }
        }

        updateUI();
    }

    /// <summary>
    /// Both handlers leave the static events, whether or not they have fired.
    /// </summary>
    void OnDestroy()
    {
        FacebookManager.loginSucceededEvent -= OnFacebookLogin;
        FacebookManager.loggedOutEvent -= OnFacebookLogout;
    }

    void OnEnable()
    {
        // Only a live session can request likes; the bottom banner is hidden either way.
        if (Facebook.Instance.IsSessionValid())
        {
            if (!_isIOS && !_isAskingLike)
            {
                _isAskingLike = true;

                Debug.Log("OnEnable RequestLikes");
                Facebook.Instance.RequestLikes(LikesConfirmation, HOGID, AMAID, ValbezoID);
            }
        }

        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
    }

    void OnApplicationPause(bool bPause)
    {
        // Runs only when the app resumes, not when it pauses.
        if (!bPause)
        {
            if (Facebook.Instance.IsSessionValid())
            {
                if (Facebook.Instance.IsPermissionAvailable("user_likes"))
                {
                    if (_isIOS && !_isAskingLike)
                    {
                        Debug.Log("OnApplicationPause RequestLikes");
                        _isAskingLike = true;
                        Facebook.Instance.RequestLikes(LikesConfirmation, HOGID, AMAID, ValbezoID);    
                    }
                }
            }
        }
    }
    
    void Init()
    {
        InitializeFacebook();
        updateUI();
    }
    
    void GiveBonusMoneyOnce(string page)
    {
        Debug.Log(page + " was liked !");
        
        int given;
        // The flag is stored per page under the page id plus "Given"; a stored 1 means that page
        // has already paid out. Example: the first confirmation of a liked page gives 500 and
        // stores 1, and the next returns here.
        if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.USER, page + "Given", out given))
        {
            if (given == 1)
            {
                return;
            }
        }
        
        // With no shop instance nothing is paid and the flag stays unset, so a later confirmation
        // can still grant the reward.
        if (Valbezo.Shop.Instance != null)
        {
            Debug.Log("Player gains money !");
            Valbezo.Shop.Instance.GetShopItem(Valbezo.Shop.Instance.MoneyName).Give(GivenBonusDollar, false);
            given = 1;
            Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.USER, page + "Given", given);
        }
        return;
    }

    void OnConnectClick()
    {
        if (Facebook.Instance != null)
        {
            Facebook fbInstance = Facebook.Instance;
            
            if (fbInstance.IsSessionValid())
            {
                // Only with a valid session: the popup gets title and description keys, this
                // GameObject's name and "YesConfirm", the name of the logout method below; without
                // a session Login starts instead.
                string[] datas = { "FacebookMenu_DisconnectConfirmTitle", "FacebookMenu_DisconnectConfirmDesc", name, "YesConfirm" };
                NotificationsManager.AskForPopup(popupConfirm, transform.parent.transform, datas);
            }
            else
            {
               fbInstance.Login();
            }
        }
    }
    
    void YesConfirm()
    {
        if (Facebook.Instance != null)
        {
            Facebook.Instance.Logout();
            updateUI();
        }
    }
    
    void OnHOGLikeClick()
    {
		Application.OpenURL("https://www.facebook.com/" + HOGID);
    }
    
    void OnGARTAROLikeClick()
    {
		Application.OpenURL("https://www.facebook.com/" + AMAID);
    }
    
    void OnValbezoLikeClick()
    {
		Application.OpenURL("https://www.facebook.com/" + ValbezoID);
    }
    
    /// <summary>
    /// Liked pages show the liked sprite and hide their reward amount and coins, unliked pages do
    /// the opposite, and on iOS all of them are hidden.
    /// </summary>
    void updateUI()
    {
        _HOGLikeAmount.text = GivenBonusDollar.ToString();
        _GARTAROLikeAmount.text = GivenBonusDollar.ToString();
        _ValbezoLikeAmount.text = GivenBonusDollar.ToString();
        
        _HOGLike.enabled = !_isIOS && _isHOGPageLiked;
        _GARTAROLike.enabled = !_isIOS && _isGARTAROPageLiked;
        _ValbezoLike.enabled = !_isIOS && _isValbezoPageLiked;

        _HOGLikeAmount.enabled = !_isHOGPageLiked && !_isIOS;
        _HOGLikeAmountCoins.enabled = !_isHOGPageLiked && !_isIOS;

        _GARTAROLikeAmount.enabled = !_isGARTAROPageLiked && !_isIOS;
        _GARTAROLikeAmountCoins.enabled = !_isGARTAROPageLiked && !_isIOS;

        _ValbezoLikeAmount.enabled = !_isValbezoPageLiked && !_isIOS;
        _ValbezoLikeAmountCoins.enabled = !_isValbezoPageLiked && !_isIOS;

        // The button label key follows the session state on each refresh.
        if (Facebook.Instance.IsSessionValid())
        {
            _connectButton.GetComponentInChildren<UILabel>().KeyLoc = "FacebookMenu_Connected";
        }
        else
        {
            _connectButton.GetComponentInChildren<UILabel>().KeyLoc = "FacebookMenu_Connect";
        }
    }

    void LikesConfirmation(bool success)
    {
        Facebook fbInstance = Facebook.Instance;

        Debug.Log("[Facebook][Menu] Likes Confirmation : " + success);
        
        // On failure the flags keep their previous values, but the UI is still refreshed and the
        // guard cleared.
        if (success)
        {
            _isHOGPageLiked = fbInstance.IsLiked(HOGID);
            _isGARTAROPageLiked = fbInstance.IsLiked(AMAID);
            _isValbezoPageLiked = fbInstance.IsLiked(ValbezoID);
            
            if (_isHOGPageLiked)
            {
                GiveBonusMoneyOnce(HOGID);
            }
            
            
            if (_isGARTAROPageLiked)
            {
                GiveBonusMoneyOnce(AMAID);
            }
            
            
            if (_isValbezoPageLiked)
            {
                GiveBonusMoneyOnce(ValbezoID);
            }
        }

        updateUI();
        _isAskingLike = false;
    }

    /// <summary>
    /// Only the non-iOS path requests likes here; on iOS they wait for the next resume.
    /// </summary>
    void OnFacebookLogin()
    {
        _isLoginSucceeded = true;
        
        if (!_isIOS && !_isAskingLike)
        {
            _isAskingLike = true;
            
            Debug.Log("OnFacebookLogin RequestLikes");
            Facebook.Instance.RequestLikes(LikesConfirmation, HOGID, AMAID, ValbezoID);
        }
        
        updateUI();
    }

    void OnFacebookLogout()
    {
        _isloggedOut = true;
        updateUI();
        TopBannerScreenEvents.ResetFacebookName();
    }
}
