/*
 * Paged leaderboard list for the campaign easy, campaign hard and survival boards. updateDatas
 * clears the grid, adds a loading row and requests pages 1 to 10. Each answered page adds one row
 * per ranking found, 100 units apart by rank, and moves the loading row under the last one. Update
 * then asks for one more page each time all requests have answered and the list is scrolled past
 * halfway. Any failed or impossible request stops paging by setting nextPageToLoad to -1.
 */
using UnityEngine;
using Valbezo;

public class LeaderboardsScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject _LeaderboardsMenuPrefab;

    [SerializeField]
    private GameObject _SlidingPanel;

    [SerializeField]
    private UILabel _Title;

    [SerializeField]
    private UIGrid _UIGrid;
    private GameObject _loading;
	
	private ELeaderboardsBFF _difficulty;
    // -1 stops paging; updateDatas starts it once the list and its loading row exist.
    private int nextPageToLoad = -1;
    /// <summary>
    /// Rows per page, used both as the request size and to turn a page and an index into a rank.
    /// </summary>
    private int iSize = 10;
    /// <summary>
    /// Requests sent but not yet answered; Update pages only when this is 0.
    /// </summary>
    private int pendingPages = 0;

    public void setTitle(ELeaderboardsBFF diff)
    {
        _difficulty = diff;
        if (diff == ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY)
        {
            _Title.KeyLoc = "ProfileMenu_EasyLeaderboard";
        }
        else if (diff == ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_HARD)
        {
            _Title.KeyLoc = "ProfileMenu_HardLeaderboard";
        }
        else
        {
            // Any other value, survival included, gets the endless title.
            _Title.KeyLoc = "ProfileMenu_EndlessLeaderboard";
        }
    }

    void updateDatas()
    {
        // Walks backward so removing children does not shift the indices still to visit.
        for (int i = _UIGrid.transform.GetChildCount() - 1; i >= 0; i--) {
            GameObject child = _UIGrid.transform.GetChild(i).gameObject;
            NGUITools.Destroy(child);
        }
		
		_loading = createLeaderboardItem(new Vector3(0, 0), "Loading...", "", "");
		_loading.name = "loadingItem";
        nextPageToLoad = 0;
		// Pages are 1-based, so this asks for pages 1 through 10 at once, unless loadMoreDatas
		// sets -1 because UserGameCenter is not initialized.
		for(int i = 0; i < 10 && nextPageToLoad != -1; ++i)
		{
            nextPageToLoad++;
			loadMoreDatas();
		}
    }
	
	GameObject createLeaderboardItem(Vector3 position, string username, string rank, string rating)
	{
		GameObject go = Instantiate(_LeaderboardsMenuPrefab, _UIGrid.transform.position, Quaternion.identity) as GameObject;
		go.transform.parent = _UIGrid.transform;
		go.transform.localPosition = position;
        go.transform.localScale = Vector3.one;
		go.SetActive(true);
		
		UILabel[] labels = go.GetComponentsInChildren<UILabel>();
		foreach(UILabel label in labels)
		{
			label.KeyLoc = string.Empty;
			// Labels are matched by GameObject name; any other label is logged and left with an
			// empty KeyLoc.
			if(label.transform.name.Equals("Label_Gamer"))
			{
				label.text = username;
			}
			else if(label.transform.name.Equals("Label_Rank"))
			{
				label.text = rank;
			}
			else if(label.transform.name.Equals("Label_Score"))
			{
				label.text = rating;
			}
			else
			{
				Debug.Log("[LeaderboardsScreen]No such label in LeaderboardItem: " + label.transform.name);
			}
		}
		return go;
	}
	
	void showLoading(bool visible)
	{
		_loading.SetActive(visible);
		// Hidden loading rows are pushed far off to the side, presumably out of the grid's bounds;
		// showing puts them back in the rows' column.
		Vector3 position = _loading.transform.localPosition;
		_loading.transform.localPosition = new Vector3(visible ? 0 : -10000, position.y, position.z);
	}
	
	void loadMoreDatas()
	{
		if (!UserGameCenter.Instance.IsInitialized())
		{
			nextPageToLoad = -1;
			return;
		}
		showLoading(true);
		// Each request keeps its own page number, as later requests move nextPageToLoad on.
		int page = nextPageToLoad;
		pendingPages++;
		UserGameCenter.Instance.ReadRankingPage((int)_difficulty, ERankingPopulationFilter.All, iSize, page, delegate(EUserGameCenterResult result) {
			pendingPages--;
			Debug.Log("[LeaderboardsScreen] Tried to load page " + page + ": " + result);
			if(result == EUserGameCenterResult.Success)
			{
				for(int i = 0; i < iSize; ++i)
				{
					// Example: page 2 with i 3 reads rank 14 and places its row at y -1300; a
					// missing rank skips that row.
					RankingRow? r = UserGameCenter.Instance.GetRankingAt((page - 1) * iSize + i + 1);
					if(r != null)
					{
						RankingRow row = (RankingRow)r;
						createLeaderboardItem(new Vector3(0, -((page - 1) * iSize + i) * 100, 0), row.username, row.rank.ToString(), row.rating);
					}
				}
				// The loading row is itself a grid child, so the count minus one is the number of
				// rows above it; after ten rows it sits at -1000.
				_loading.transform.localPosition = new Vector3(0, -(_UIGrid.transform.GetChildCount() - 1) * 100 , 0);
			}
			else
			{
				nextPageToLoad = -1;
			}
			showLoading(false);
		});
	}
	
	void ChangeLeaderboard(ELeaderboardsBFF newDifficulty)
	{
		// Choosing the board already shown does not reload; onSwitchMiddle always does.
		if (_difficulty != newDifficulty)
		{
			setTitle(newDifficulty);
			updateDatas();
		}
	}
	
	void OnOpenLeaderboardCampaign()
	{
		ChangeLeaderboard(ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY);
	}
	
	void OnOpenLeaderboardElite()
	{
		ChangeLeaderboard(ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_HARD);
	}
	
	void OnOpenLeaderboardSurvival()
	{
		ChangeLeaderboard(ELeaderboardsBFF.E_LEADERBOARD_SURVIVAL);
	}
	
    private void onSwitchMiddle()
    {
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
		updateDatas();
    }
    void Start()
    {
    }
	
    void Update () {
		if (nextPageToLoad != -1 && pendingPages == 0)
		{
			UIDraggablePanel draggablePanel = _SlidingPanel.GetComponent<UIDraggablePanel>();
			// Scroll ratio against content height; an empty panel counts as 1, so loading is
			// requested. Past halfway the next page is requested once the pages asked for have
			// answered.
			double scrollRatio = draggablePanel.bounds.size.y != 0 ? (_SlidingPanel.transform.localPosition.y / draggablePanel.bounds.size.y) : 1;
			if(scrollRatio > 0.5)
			{
				Debug.Log("[LeaderboardsScreen]Loading new scores..." + scrollRatio);
				nextPageToLoad++;
				loadMoreDatas();			
			}
		}
    }
}
