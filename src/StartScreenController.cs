/*
 * Runs the game's home screen on Android. Start asks the native activity which store the build is
 * for, shows the matching button set, and sets up localization, rating, game services, the ad
 * banner and version checking. It then either loads a saved game at once or stays and listens for
 * the native back and menu keys. At most one popup and one menu are tracked in _popup and _menu,
 * and most button handlers do nothing while either is set. Popups and menus live under this
 * object's "Popups" and "Menus" children, and each child has a background collider that is on only
 * while something is open.
 */
using UnityEngine;

public class StartScreenController : MonoBehaviour
{
	public const string REQUEST_STATISTICS_LIST = "request_statistics_list";

	/// <summary>
	/// Popup currently shown, or null. ClosePopup is the only place that clears it.
	/// </summary>
	GameObject _popup;
	/// <summary>
	/// Menu currently shown (a config menu or StatsMenu), or null. CloseMenu clears it.
	/// </summary>
	GameObject _menu;
	public VersionControl versionControl;
	
	/// <summary>
	/// Decides whether the back key dismisses the open popup. The saved-game popup leaves it false,
	/// so back is ignored while that popup is up.
	/// </summary>
	bool _backCanClosePopup = false;
	
	public GameObject _solitaireLogo, moreGamesButton, buttonContainer, buttonContainerWithoutInviteFriends, buttonContainerWithoutInviteFriendsAndLeaderboards;
	/// <summary>
	/// Cleared only for the playphone store, which stops Start from resuming a saved game on its
	/// own.
	/// </summary>
	private bool goToGame = true;
	
	void Start ()
	{
		// The version checker lives on a separate scene object. Its two update popups are taken
		// from this screen's Popups child so that checkVersion can return one of them.
		versionControl = GameObject.Find("VersionControlGameObject").GetComponent<VersionControl>();	
		
		if(versionControl != null)
		{
			versionControl.mustUpdatePopup = FindPopup().Find("MustUpdatePopup").gameObject;
			versionControl.shouldUpdatePopup = FindPopup().Find("ShouldUpdatePopup").gameObject;
		}
		
		// showIcons and currentStore are calls on the Android activity; the returned store name
		// picks the button layout.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("showIcons");
        string currentStore = currentActivity.Call<string>("currentStore");

        // Playphone builds use the container without invite friends, turn version checking off and
        // never auto-resume.
        if (currentStore.Equals("playphone"))
        {
            moreGamesButton.SetActive(false);
            buttonContainer.SetActive(false);
            buttonContainerWithoutInviteFriends.SetActive(true);
            buttonContainerWithoutInviteFriendsAndLeaderboards.SetActive(false);
            versionControl.active = false;
            goToGame = false;
        }
        else if (currentStore.Equals("playstore"))
        {
            // Play Store builds show More Games and the full button set, and keep version checking
            // on.
            moreGamesButton.SetActive(true);
            buttonContainer.SetActive(true);
            buttonContainerWithoutInviteFriends.SetActive(false);
            buttonContainerWithoutInviteFriendsAndLeaderboards.SetActive(false);
            versionControl.active = true;
        }
        else
        {
            // Any other store gets the most reduced container and no version checks.
            moreGamesButton.SetActive(false);
            buttonContainer.SetActive(false);
            buttonContainerWithoutInviteFriends.SetActive(false);
            buttonContainerWithoutInviteFriendsAndLeaderboards.SetActive(true);
            versionControl.active = false;
        }

        Application.targetFrameRate = 60;

		// Localization is initialized before Localization.Get reads the game name on the next
		// lines.
		Singleton<LocalizationController>.Instance.init();

        string gameName = Localization.Get("solitaire_game_name");

        SolitaireLog.Log("START SCREEN CONTROLLER - GAME NAME: " + gameName);

        // The rating helper is initialized again only when its stored game name differs from the
        // localized one, so reloading this scene with the same name keeps its state.
        if (RateAppStandalone.Instance.gameName != gameName)
        {
            RateAppStandalone.Instance.init(gameName, 0, 0, 24, 2);
        }

        Singleton<Renvarix.Solitaire.Plugins.Implementations.GameServices>.Instance.Init();

        EasyLocalization.loadDicsAsync();

        Renvarix.Android.SmartAds sharedInstance = Renvarix.Android.SmartAds.SharedInstance;

        // Configure banner size
        sharedInstance.SetupBannerContainerSize(Renvarix.Android.LayoutParams.MATCH_PARENT, Renvarix.Android.LayoutParams.MATCH_PARENT);

        sharedInstance.RestorePurchases();

        sharedInstance.EnableBanner();

        sharedInstance.SetBannerHidden(false);

        // Configure banner position
        sharedInstance.SetupBannerContainerGravity(Renvarix.Android.Gravity.BOTTOM);
        
        // The metrics helper is a singleton that outlives this scene, so it is initialized only once.
        // Each home screen subscribes, and OnDestroy unsubscribes AdjustCurrentScene, so handlers
        // do not pile up when the home screen is loaded again.
        BannerMetricsHelper.onBannerMetricsDelegate += AdjustCurrentScene;
        if (!Singleton<BannerMetricsHelper>.Instance.Initialized)
        {
            Singleton<BannerMetricsHelper>.Instance.Init();
        }

        // Screen.sleepTimeout is global, so the screen stays awake in later scenes too.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// The first-opening flag is cleared and saved only once.
		if(Game.GetInstance().userPrefs.firstOpening == true)
		{
			Game.GetInstance().userPrefs.firstOpening = false;
			
			Game.GetInstance().SavePreferences();
		}

		// Auto-resume needs a saved game, a game the user did not quit, and a store other than
		// playphone. In that case the listener setup below is skipped.
		if(Game.GetInstance().HasSavedGame() && Game.GetInstance().userPrefs.userQuitGame == false && goToGame)
		{
			Application.LoadLevel("NewGameScene");
		}
		else
		{
			AnalyticsController.googleAnalytics.LogScreen("Solitaire Home Screen");

            // Back and menu keys, and the invite popup's close, are only subscribed when the home
            // screen stays. When a saved game jumps straight to NewGameScene, none of these
            // listeners is added. OnDestroy drops them either way.
            Renvarix.RenvarixLib.instance.eventDispatcher.addListener("native_back_pressed", BackButtonPressed);
            Renvarix.RenvarixLib.instance.eventDispatcher.addListener("native_menu_pressed", MenuButtonPressed);
            Renvarix.RenvarixLib.instance.eventDispatcher.addListener(InviteFriendPopupViewModel.CLOSED_INVITE, ClosedInvitePopup);

            // The invite URL is filled from user prefs only while empty, so a value already on the
            // singleton is kept.
            if (InviteFriendConfig.Instance.URL == string.Empty)
            {
                InviteFriendConfig.Instance.URL =
                    Renvarix.Solitaire.Model.UserPrefs.GetInviteFriendsAppURL();
            }
		}	
	}

    /// <summary>
    /// Callback from BannerMetricsHelper. It moves the logo's top anchor to -92 when banner metrics
    /// are known and to -160 otherwise.
    /// </summary>
    void AdjustCurrentScene()
    {
        SolitaireLog.Log("**** ADJUST CURRENT SCENE: " + Singleton<BannerMetricsHelper>.Instance.hasBannerRectMetrics + " ****");

        if (Singleton<BannerMetricsHelper>.Instance.hasBannerRectMetrics)
        {
            _solitaireLogo.GetComponent<UISprite>().topAnchor.absolute = -92;
        }
        else
        {
            _solitaireLogo.GetComponent<UISprite>().topAnchor.absolute = -160;
        }
    }

	/// <summary>
	/// Preferences are saved on every exit from this scene, including the automatic jump to
	/// NewGameScene.
	/// </summary>
	void OnDestroy()
	{
		Game.GetInstance().SavePreferences();
        BannerMetricsHelper.onBannerMetricsDelegate -= AdjustCurrentScene;

        Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("native_back_pressed", BackButtonPressed);
        Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("native_menu_pressed", MenuButtonPressed);
        Renvarix.RenvarixLib.instance.eventDispatcher.dropListener(InviteFriendPopupViewModel.CLOSED_INVITE, ClosedInvitePopup);
	}
	
	/// <summary>
	/// Like most handlers here, it does nothing while a popup or menu is open, so overlays cannot
	/// stack.
	/// </summary>
	public void OnMoreGamesButtonPressed()
	{
        if (_popup != null || _menu != null)
        {
            return;
        }

        Singleton<Renvarix.Solitaire.Plugins.Implementations.SolitairePlugins>.Instance.ShowMoreGamesMenu();
	}
	
	/// <summary>
	/// checkVersion returns an update popup when one has to be shown and null otherwise. Only the
	/// null case goes on to single player. The returned popup gets back-key closing and a warning
	/// sound.
	/// </summary>
	public void OnSinglePlayerButtonPressed()
	{
        if (_popup != null || _menu != null)
        {
            return;
        }

        GameObject popup = versionControl.checkVersion();

		if(popup != null)
		{
            _backCanClosePopup = true;
			OpenPopup();

			_popup = popup;
			
			_popup.SetActive(true);
			GetComponent<AudioController>().PlayWarningSound();
		} 
		else
		{
			PlaySinglePlayerGame();
		}		
	}
	
	/// <summary>
	/// The mode is set to SINGLE first. With a saved game the player decides in the saved-game
	/// popup whether to continue; without one, the draw-type choice follows directly.
	/// </summary>
	public void PlaySinglePlayerGame()
	{
		Game.GetInstance().userPrefs.ChangeMode(Game.Mode.SINGLE);

        if (Game.GetInstance().HasSavedGame())
        {
            OpenSavedGamePopup();
        }
        else
        {
            StartNewGameSingle();
        }
	}
	
	public void GoToMarket()
	{
        Singleton<Renvarix.Solitaire.Plugins.Implementations.SolitairePlugins>.Instance.GoToAppMarketPage();
	}
	
	/// <summary>
	/// Unlike single player, this path does no version check.
	/// </summary>
	public void OnMultiPlayerButtonPressed()
	{
        if (_popup != null || _menu != null)
        {
            return;
        }

        Game.GetInstance().userPrefs.ChangeMode(Game.Mode.MULTI);

        // As in single player, a saved game is continued or given up before a draw type is chosen;
        // the game scene would otherwise resume it under the newly chosen draw type.
        if (Game.GetInstance().HasSavedGame())
        {
            OpenSavedGamePopup();
        }
        else
        {
            Application.LoadLevel("ChooseDrawTypeScene");
        }
	}
	 
	/// <summary>
	/// Hides the native icons and the ad banner while the menu is open; CloseMenu restores both.
	/// The store name chooses between the two config menu objects.
	/// </summary>
	public void OnConfigButtonPressed()
	{
        if (_popup != null || _menu != null)
        {
            return;
        }

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        string currentStore = currentActivity.Call<string>("currentStore");
        currentActivity.Call("hideIcons");

        // Only the Play Store build gets "ConfigMenu"; every other store gets
        // "ConfigMenuWithoutLikeItButton".
        if (currentStore.Equals("playstore"))
        {
            _menu = OpenMenu().Find("ConfigMenu").gameObject;

        }
        else
        {
            _menu = OpenMenu().Find("ConfigMenuWithoutLikeItButton").gameObject;
        }
        

		_menu.SetActive(true);

        Renvarix.Android.SmartAds.SharedInstance.SetBannerHidden(true);

	}

    public void OnGameCenterButtonPressed()
    {
        if (_popup != null || _menu != null)
        {
            return;
        }

        Singleton<Renvarix.Solitaire.Plugins.Implementations.GameServices>.Instance.ShowLeaderboards();
    }
	
	 /// <summary>
	 /// Follows the config menu's pattern: icons and banner are hidden, and the stats menu is
	 /// recorded in _menu.
	 /// </summary>
	 public void OnStatsButtonPressed()
    {
        if (_popup != null || _menu != null)
        {
            return;
        }

        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("hideIcons");

        _menu = OpenMenu().Find("StatsMenu").gameObject;

		_menu.SetActive(true);

        Renvarix.Android.SmartAds.SharedInstance.SetBannerHidden(true);
	}
    	
	/// <summary>
	/// Checks only _popup, not _menu. The invite popup is recorded so that the back key or the
	/// CLOSED_INVITE event can close it, but the plugin call is what shows it, and no background
	/// collider is switched on here.
	/// </summary>
	public void OnInviteFriendsButtonPressed()
	{
        if (_popup != null)
        {
            return;
        }

		_backCanClosePopup = true;
		
		_popup = GameObject.Find("UI Root").transform.FindChild("Camera").FindChild("Controller").FindChild("Panel").FindChild("popup_invite").gameObject;
		
		Singleton<Renvarix.Solitaire.Plugins.Implementations.SolitairePlugins>.Instance.ShowInviteFriendsPopup();

	}

	
	/// <summary>
	/// Checks only _popup, so this popup can appear while a menu is open.
	/// </summary>
	public void OpenCleanStatsPopup()
	{
        if (_popup == null)
        {
            _backCanClosePopup = true;
            _popup = OpenPopup().Find("CleanStatsPopup").gameObject;
            _popup.SetActive(true);

            GetComponent<AudioController>().PlayWarningSound();
        }
	}

	/// <summary>
	/// Reached from the back key when nothing else is open. Setting the flag lets a second back
	/// press close the popup instead of quitting.
	/// </summary>
	void OpenQuitAppPopup()
	{
		ClosePopup();

        _backCanClosePopup = true;
		_popup = OpenPopup().Find("QuitAppPopup").gameObject;
		_popup.SetActive(true);
		
		GetComponent<AudioController>().PlayWarningSound();
	}

	public void QuitAppConfirm()
	{
		Application.Quit();
	}

    /// <summary>
    /// After the stats are cleared, "refresh_statistics_table" is dispatched so that listeners can
    /// redraw from the emptied data before the popup closes.
    /// </summary>
    public void CleanPlayerStats()
    {
        SolitaireLog.Log("CleanPlayerStats");
        Game.GetInstance().ClearPlayerStats();
        Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("refresh_statistics_table");
        ClosePopup();
    }
	
	/// <summary>
	/// Any popup already open is closed first. The back flag is left unset, so back cannot dismiss
	/// this one.
	/// </summary>
	void OpenSavedGamePopup()
	{
		ClosePopup();
		
		_popup = OpenPopup().Find("SavedGamePopup").gameObject;

		_popup.SetActive(true);
		
		GetComponent<AudioController>().PlayWarningSound();
	}
	
	/// <summary>
	/// The ad SDK's start-match call runs before NewGameScene loads and the saved game resumes.
	/// </summary>
	public void ContinuGame()
	{
		ClosePopup();

        Renvarix.Android.SmartAds.SharedInstance.ShowStartMatch();

		Application.LoadLevel("NewGameScene");
	}

	
	public void OpenRulesPopup()
	{
		ClosePopup();

        _backCanClosePopup = true;
		_popup = OpenPopup().Find("RulesPopup").gameObject;
		
		PopulateRulesPopup(_popup.transform);
		
		_popup.SetActive(true);
	}
	
	/// <summary>
	/// Joins five localized sections into one label, with a blank line between each pair.
	/// </summary>
	void PopulateRulesPopup(Transform rules)
	{
		UILabel label = rules.Find("RulesPanel").Find("RulesTable").GetComponent<UILabel>();

        SolitaireLog.Log("Got Label");

        label.text = Localization.Get("solitaire_rules") + "\n\n" +
                            Localization.Get("solitaire_standard_score_rules") + "\n\n" +
                            Localization.Get("solitaire_vegas_score_rules") + "\n\n" +
                            Localization.Get("solitaire_vegas_cumulative_rules") + "\n\n" +
                            Localization.Get("solitaire_help_rules");
	}
		
	/// <summary>
	/// Giving up a saved game counts as a loss for the draw type stored in prefs. For example, a
	/// DRAW_SINGLE save with a streak of 3 adds 1 to DrawOneStatistics.GamesLost, sets its streak
	/// to 0 and resets the game timer. The save is then deleted and ChooseDrawTypeScene loads.
	/// </summary>
	public void StartNewGameSingle()
	{
		ClosePopup();

        if(Game.GetInstance().HasSavedGame())
        {
            // Any draw type other than DRAW_SINGLE is charged to the draw-three statistics.
            if (Game.GetInstance().userPrefs.drawType.Equals(Game.DrawType.DRAW_SINGLE))
            {
                Game.GetInstance().userPrefs.DrawOneStatistics.GamesLost++;
                Game.GetInstance().userPrefs.DrawOneStatistics.CurrentWinningStreak = 0;

                SolitaireLog.Log("StartNewGameSingle - RESET WINNING STREAK");

                Game.GetInstance().userPrefs.currentGameTime = new System.TimeSpan();
            }
            else
            {
                Game.GetInstance().userPrefs.DrawThreeStatistics.GamesLost++;
                Game.GetInstance().userPrefs.DrawThreeStatistics.CurrentWinningStreak = 0;

                SolitaireLog.Log("StartNewGameSingle - RESET WINNING STREAK");

                Game.GetInstance().userPrefs.currentGameTime = new System.TimeSpan();                
            }
    
            Game.GetInstance().DeleteSavedGame();

        }

		Application.LoadLevel("ChooseDrawTypeScene");
	}

    void ClosedInvitePopup(Renvarix.IEvent evnt)
    {
        ClosePopup();
    }

    /// <summary>
    /// Checks run in this order: a back-closable popup closes; any other popup swallows the key; an
    /// open menu closes; with nothing open, the quit confirmation appears.
    /// </summary>
    void BackButtonPressed(Renvarix.IEvent evnt)
    {
        if (_backCanClosePopup)
        {
            Debug.Log("back can close popup and will");
            ClosePopup();
            return;
        }

        if (_popup != null)
        {
            Debug.Log("back cant close popup");
            return;
        }

        if (_menu != null)
        {
            Debug.Log("will close menu");
            CloseMenu();
            return;
        }

        Debug.Log("quit app");
        OpenQuitAppPopup();
    }

    /// <summary>
    /// Behaves exactly like tapping the config button, including its guard.
    /// </summary>
    void MenuButtonPressed(Renvarix.IEvent evnt)
    {
        OnConfigButtonPressed();
    }

	/// <summary>
	/// Turns on the menu background collider and returns the Menus container, where the caller
	/// looks up the specific menu.
	/// </summary>
	Transform OpenMenu()
	{
		Transform ctrl = transform.Find("Menus");
		
		ctrl.FindChild("MenuBkgCollider").gameObject.SetActive(true);
		
		return ctrl;
	}
	
	/// <summary>
	/// Same as OpenMenu but for the Popups container and its collider.
	/// </summary>
	Transform OpenPopup()
	{
		Transform ctrl = FindPopup();
				
		ctrl.FindChild("PopupBkgCollider").gameObject.SetActive(true);
		
		return ctrl;
	}
	
	Transform FindPopup()
	{
		return transform.Find("Popups");
	}

	/// <summary>
	/// Does nothing when no popup is tracked. Otherwise it resets the back flag, hides the popup if
	/// it is still active, forgets it and turns the popup collider off.
	/// </summary>
	public void ClosePopup()
	{
		if(_popup != null)
		{
            _backCanClosePopup = false;
            if (_popup.activeSelf)
            {
                _popup.SetActive(false);
            }
			
			_popup = null;

			transform.Find("Popups").FindChild("PopupBkgCollider").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Undoes what the config and stats handlers did: the menu and its collider go off, the native
	/// icons come back, and the banner is unhidden if hidden.
	/// </summary>
	public void CloseMenu()
	{
		if(_menu != null)
		{
			_menu.SetActive(false);
			
			_menu = null;
			
			transform.Find("Menus").FindChild("MenuBkgCollider").gameObject.SetActive(false);

            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("showIcons");

            Renvarix.Android.SmartAds sharedInstance = Renvarix.Android.SmartAds.SharedInstance;

            if(sharedInstance.IsBannerHidden())
                sharedInstance.SetBannerHidden(false);
		}
	}
	
	
	/// <summary>
	/// Closes the menu first, then the popup. Each step does nothing if its overlay is not open.
	/// </summary>
	public void CloseMenuAndPopup()
	{
        CloseMenu();
        ClosePopup();
	}
}
