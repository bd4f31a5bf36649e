/*
 * Drives the in-game menu layer of a solitaire screen: buttons and the native back and menu keys
 * open at most one menu and one popup at a time, tracked in _menu and _popup. Gameplay actions are
 * forwarded as dispatcher events only while neither is open and the in-game menu is not locked.
 * Start caches the hint labels and adds listeners on the shared event dispatcher, and OnDestroy
 * removes them. OpenMenu and OpenPopup announce GUI_ELEMENT_OPENED and show a background collider;
 * CloseMenu and ClosePopup hide it, clear the field, and announce GUI_ELEMENT_CLOSED once both
 * fields are empty. End-of-game statistics arrive with SHOW_ENDGAME_MENU and are kept so the
 * end-game menu can be rebuilt.
 */
using UnityEngine;
using Renvarix;
using Renvarix.Android;
using System;
using Renvarix.Solitaire.Plugins.Implementations;
using Renvarix.Solitaire.Plugins;
using Renvarix.Solitaire.Model;

public class GameMenuController : MonoBehaviour
{
    public const string START_NEW_GAME = "start_new_game";
    public const string RESTART_GAME = "restart_game";
    public const string SHOW_HINT = "show_hint";
    public const string UPDATE_HINT_MOVES = "update_hint_moves";
    public const string CLEAR_AUTO_HINT = "clear_auto_hint";
    public const string UNDO_ACTION = "undo_action";
    public const string MAGIC_WAND = "magic_wand";
    public const string DO_AUTO_COMPLETE = "do_auto_complete";
    public const string AUTO_COMPLETE_CANCELLED = "auto_complete_cancelled";
    public const string SHOW_AUTO_COMPLETE_POPUP = "show_auto_complete";
    public const string SHOW_AUTO_COMPLETE_BUTTON = "show_auto_complete_button";
    public const string HIDE_AUTO_COMPLETE_BUTTON = "hide_auto_complete_button";
    public const string SHOW_ENDGAME_MENU = "show_endgame_menu";
    public const string GUI_ELEMENT_OPENED = "gui_element_opened";
    public const string GUI_ELEMENT_CLOSED = "gui_element_closed";
    public const string LOCK_MENU_INGAME = "lock_menu_ingame";
    public const string UNLOCK_MENU_INGAME = "unlock_menu_ingame";
    public const string SHOW_NO_MAGIC_WAND_MOVES_POPUP = "show_no_magic_wand_moves_popup";

    /// <summary>
    /// Holds the menu currently shown, and _popup the popup; null means none is open, and the open
    /// methods refuse to run while the relevant one is set.
    /// </summary>
    private GameObject _menu;
    private GameObject _popup;
    /// <summary>
    /// Set by LOCK_MENU_INGAME and cleared by UNLOCK_MENU_INGAME; while true, the game action
    /// buttons and the game menu button do nothing.
    /// </summary>
    private bool _inGameMenuLocked;
    /// <summary>
    /// True only while the invite popup is tracked in _popup, so the Back key closes it instead of
    /// being ignored; ClosePopup resets it.
    /// </summary>
    private bool _backCanClosePopup;

    private GameObject _hintMoves;
    private UILabel _hintText;
    private UILabel _hintShadow;
    private GameObject _vegasMode;
    /// <summary>
    /// True while the end-game menu is shown, so BackButtonPressed opens the quit popup instead of
    /// closing that menu; CloseMenu clears it.
    /// </summary>
    private bool _endGameMenu;

    private bool _isShowingMediumRect;

    /// <summary>
    /// Payload of the last SHOW_ENDGAME_MENU event, read as EndGameSingleStats whenever the
    /// end-game menu is filled.
    /// </summary>
    private object _endGameStats;

    private void Start()
    {
        // Calls hideIcons on the current Android activity through the Java bridge, so this only
        // runs as intended in an Android player.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("hideIcons");

        // The hint labels must be cached before any UPDATE_HINT_MOVES event arrives, because
        // UpdateHintMovesDisplay uses them unchecked. Passing true keeps UpdateHintStatus from
        // dispatching CLEAR_AUTO_HINT at start-up.
        CacheHintMovesDisplay();
        UpdateHintStatus(true);

        // Both branches fetch the VegasMode child, which the autocomplete button handlers
        // re-anchor later; it is only made visible under Vegas scoring.
        if (Game.GetInstance().IsVegas())
        {
            _vegasMode = transform.Find("VegasMode").gameObject;
            _vegasMode.SetActive(true);
        }
        else
        {
            _vegasMode = transform.Find("VegasMode").gameObject;
            _vegasMode.SetActive(false);
        }

        // Each listener added here has a matching dropListener in OnDestroy; the two lists have to
        // be kept in step when events are added or removed.
        RenvarixLib.instance.eventDispatcher.addListener("native_back_pressed", BackButtonPressed);
        RenvarixLib.instance.eventDispatcher.addListener(InviteFriendPopupViewModel.CLOSED_INVITE, ClosedInvitePopup);
        RenvarixLib.instance.eventDispatcher.addListener("native_menu_pressed", MenuButtonPressed);
        RenvarixLib.instance.eventDispatcher.addListener(UPDATE_HINT_MOVES, UpdateHintMovesDisplay);
        // Lock and unlock share one handler, which tells them apart by the event type.
        RenvarixLib.instance.eventDispatcher.addListener(LOCK_MENU_INGAME, BlockInGameBtnInteraction);
        RenvarixLib.instance.eventDispatcher.addListener(UNLOCK_MENU_INGAME, BlockInGameBtnInteraction);
        RenvarixLib.instance.eventDispatcher.addListener(SHOW_AUTO_COMPLETE_POPUP, OpenAutoCompletePopup);
        RenvarixLib.instance.eventDispatcher.addListener(SHOW_AUTO_COMPLETE_BUTTON, ShowAutoCompleteButton);
        RenvarixLib.instance.eventDispatcher.addListener(HIDE_AUTO_COMPLETE_BUTTON, HideAutoCompleteButton);
        RenvarixLib.instance.eventDispatcher.addListener(SHOW_ENDGAME_MENU, OpenEndGameMenu);
        RenvarixLib.instance.eventDispatcher.addListener(SHOW_NO_MAGIC_WAND_MOVES_POPUP, OpenNoMagicWandMovesPopup);
    }

    void OnDestroy()
    {
        RenvarixLib.instance.eventDispatcher.dropListener("native_back_pressed", BackButtonPressed);
        RenvarixLib.instance.eventDispatcher.dropListener(InviteFriendPopupViewModel.CLOSED_INVITE, ClosedInvitePopup);
        RenvarixLib.instance.eventDispatcher.dropListener("native_menu_pressed", MenuButtonPressed);
        RenvarixLib.instance.eventDispatcher.dropListener(UPDATE_HINT_MOVES, UpdateHintMovesDisplay);
        RenvarixLib.instance.eventDispatcher.dropListener(LOCK_MENU_INGAME, BlockInGameBtnInteraction);
        RenvarixLib.instance.eventDispatcher.dropListener(UNLOCK_MENU_INGAME, BlockInGameBtnInteraction);
        RenvarixLib.instance.eventDispatcher.dropListener(SHOW_AUTO_COMPLETE_POPUP, OpenAutoCompletePopup);
        RenvarixLib.instance.eventDispatcher.dropListener(SHOW_AUTO_COMPLETE_BUTTON, ShowAutoCompleteButton);
        RenvarixLib.instance.eventDispatcher.dropListener(HIDE_AUTO_COMPLETE_BUTTON, HideAutoCompleteButton);
        RenvarixLib.instance.eventDispatcher.dropListener(SHOW_ENDGAME_MENU, OpenEndGameMenu);
		RenvarixLib.instance.eventDispatcher.dropListener(SHOW_NO_MAGIC_WAND_MOVES_POPUP, OpenNoMagicWandMovesPopup);
    }

    /// <summary>
    /// The four game-action buttons share one guard: nothing happens while a menu or popup is open
    /// or the in-game menu is locked, and DispatchGameActionEvent repeats the menu and popup check.
    /// </summary>
    public void ShowGameHint()
    {
        if (_popup != null || _menu != null || _inGameMenuLocked) return;

        DispatchGameActionEvent(SHOW_HINT);
    }

    public void UndoGameAction()
    {
        if (_popup != null || _menu != null || _inGameMenuLocked) return;

        DispatchGameActionEvent(UNDO_ACTION);
    }

    public void UseMagicWand()
    {
        if (_popup != null || _menu != null || _inGameMenuLocked) return;

        DispatchGameActionEvent(MAGIC_WAND);
    }

    public void DoAutoComplete()
    {
        if (_popup != null || _menu != null || _inGameMenuLocked) return;

        DispatchGameActionEvent(DO_AUTO_COMPLETE);
    }

    public void OpenGameMenu()
    {
        if (_popup != null || _menu != null || _inGameMenuLocked) return;

        // OpenMenu returns the Menus container after showing its background collider, and the
        // named child becomes the tracked open menu.
        _menu = OpenMenu().Find("GameMenu").gameObject;
        _menu.SetActive(true);
    }

    public void OpenNewGamePopup()
    {
        // Popups open on top of a menu: only an existing popup blocks them, and _menu stays set
        // underneath.
        if (_popup != null) return;

        _popup = OpenPopup().Find("NewGamePopup").gameObject;
        _popup.SetActive(true);

        GetComponent<AudioController>().PlayWarningSound();
    }

    public void OpenRestartGamePopup()
    {
        if (_popup != null) return;

        _popup = OpenPopup().Find("RestartGamePopup").gameObject;
        _popup.SetActive(true);

        GetComponent<AudioController>().PlayWarningSound();
    }

    public void OpenRulesMenu()
    {
        if (_popup != null) return;
        // Replaces any open menu, such as the game menu it is reached from, instead of stacking on
        // it. CloseMenu shows the banner again, so it is hidden afresh below.
        CloseMenu();

        _menu = OpenMenu().Find("RulesMenu").gameObject;
        PopulateRulesPopup(_menu.transform);
        _menu.SetActive(true);

        SmartAds.SharedInstance.SetBannerHidden(true);
    }

    public void OpenHelpMenu()
    {
        if (_popup != null) return;
        CloseMenu();

        _menu = OpenMenu().Find("HelpMenu").gameObject;
        PopulateHelpPopup(_menu.transform);
        _menu.SetActive(true);

        SmartAds.SharedInstance.SetBannerHidden(true);
    }

    private void PopulateRulesPopup(Transform rules)
    {
        // The rules text is built from localization keys: the general rules, a blank line, then
        // either the standard or the Vegas scoring rules, plus the cumulative Vegas rules when
        // that preference is on.
        UILabel titleText = rules.Find("PopUpTop").Find("Label").GetComponent<UILabel>();
        UILabel contentText = rules.Find("RulesPanel").Find("RulesTable").GetComponent<UILabel>();

        titleText.text = Localization.Get("config_rules");

        contentText.text = Localization.Get("solitaire_rules") + "\n\n";
        if (Game.GetInstance().IsVegas())
        {
            contentText.text += Localization.Get("solitaire_vegas_score_rules");
            if (Game.GetInstance().userPrefs.vegasCumulative)
            {
                contentText.text += "\n\n" + Localization.Get("solitaire_vegas_cumulative_rules");
            }
        }
        else
        {
            contentText.text += Localization.Get("solitaire_standard_score_rules");
        }
    }

    private void PopulateHelpPopup(Transform help)
    {
        UILabel titleText = help.Find("PopUpTop").Find("Label").GetComponent<UILabel>();
        UILabel contentText = help.Find("HelpPanel").Find("HelpTable").GetComponent<UILabel>();

        titleText.text = Localization.Get("config_help");

        contentText.text = Localization.Get("solitaire_help_rules");
    }

    public void OpenOptionsMenu()
    {
        if (_popup != null) return;
        CloseMenu();

        _menu = OpenMenu().Find("OptionsMenu").gameObject;
        _menu.SetActive(true);

        SmartAds.SharedInstance.SetBannerHidden(true);
    }

    public void OpenQuitGamePopup()
    {
        if (_popup != null) return;

        _popup = OpenPopup().Find("QuitGamePopup").gameObject;
        _popup.SetActive(true);

        GetComponent<AudioController>().PlayWarningSound();
    }

    public void OpenNoMagicWandMovesPopup(IEvent evnt)
    {
        if (_popup != null) return;

        _popup = OpenPopup().Find("NoMagicWandMovesPopup").gameObject;
        _popup.SetActive(true);

        GetComponent<AudioController>().PlayWarningSound();
    }

    public void OpenEndGameMenu(IEvent evnt)
    {
        // Any open menu or popup is closed first, so the end-game menu replaces whatever the
        // player had open when the game ended.
        ClosePopup();
        CloseMenu();

        _isShowingMediumRect = false;

        // The payload is kept so that OpenCompleteEndGameMenu can show the same statistics later.
        _endGameStats = ((Renvarix.Event)evnt).data;

        _endGameMenu = true;
        if (!_isShowingMediumRect)
        {
            // The default layout is picked first and then replaced according to the store name the
            // Android activity reports. A name matching neither accepted value selects the layout
            // without leaderboards and share; the second accepted value selects the layout without
            // share.
            _menu = OpenMenu().Find("EndGameSingleMenu").gameObject;
            
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            string store = currentActivity.Call<string>("currentStore");
            if (!store.Equals("playstore") && !store.Equals("playphone"))
            {
                _menu = OpenMenu().Find("EndGameSingleMenuWithoutLeaderboardsAndShare").gameObject;
            }
            else if (store.Equals("playphone"))
            {
                _menu = OpenMenu().Find("EndGameSingleMenuWithoutShare").gameObject;
            }

            // Statistics are written after the final layout is chosen, because UpdateEndGameStats
            // fills whatever _menu holds at that moment.
            UpdateEndGameStats(_endGameStats);
        }

        _menu.SetActive(true);

        GetComponent<AudioController>().PlayWinningSound();

        // Full-screen ads and a hidden banner come only once the won-games count is strictly
        // greater than the UserPrefs threshold; being equal to it is not enough.
        if (Game.GetInstance().userPrefs.gamesWon > UserPrefs.victoriesToEnableFullscreenAds)
        {
            SmartAds.SharedInstance.ShowEndMatch();
            SmartAds.SharedInstance.SetBannerHidden(true);
        }
    }

    private void AdjustMediumRectOutline()
    {
    }

    private void UpdateSimplifiedStats(object data)
    {
        EndGameSingleStats stats = data as EndGameSingleStats;
        _menu.transform.FindChild("NewBestScore").gameObject.SetActive(stats.CurrentGameIsBest);

        Transform currentGameStats = _menu.transform.FindChild("ScoreDetails").Find("CurrentGame");
        Transform bestGameStats = _menu.transform.FindChild("ScoreDetails").Find("BestGame");

        UILabel gameScore = currentGameStats.FindChild("GameScore").GetComponent<UILabel>();
        gameScore.text = stats.CurrentGame.score.ToString();

        gameScore = bestGameStats.FindChild("GameScore").GetComponent<UILabel>();
        gameScore.text = stats.BestGame.score.ToString();

        bestGameStats.FindChild("NewBestScoreStar").gameObject.SetActive(stats.CurrentGameIsBest);
    }

    private void UpdateEndGameStats(object data)
    {
        EndGameSingleStats stats = data as EndGameSingleStats;

        // The menu must contain EndGameText/EndGameDrawType, NewBestScore, and ScoreDetails with
        // CurrentGame and BestGame children, each holding the labels that UpdateScoreStats fills.
        UILabel drawType = _menu.transform.Find("EndGameText").FindChild("EndGameDrawType").GetComponent<UILabel>();
        if (Game.GetInstance().userPrefs.drawType == Game.DrawType.DRAW_SINGLE)
        {
            drawType.text = Localization.Get("end_game_win_draw_one");
        }
        else
        {
            drawType.text = Localization.Get("end_game_win_draw_three");
        }
        // The new-best banner and the star beside the best score both follow CurrentGameIsBest.
        _menu.transform.FindChild("NewBestScore").gameObject.SetActive(stats.CurrentGameIsBest);

        Transform currentGameStats = _menu.transform.FindChild("ScoreDetails").Find("CurrentGame");
        Transform bestGameStats = _menu.transform.FindChild("ScoreDetails").Find("BestGame");
        UpdateScoreStats(currentGameStats, stats.CurrentGame);
        UpdateScoreStats(bestGameStats, stats.BestGame);

        bestGameStats.FindChild("NewBestScoreStar").gameObject.SetActive(stats.CurrentGameIsBest);
    }

    private void UpdateScoreStats(Transform gameStats, GameStatistics.Score gameScore)
    {
        UILabel score = gameStats.FindChild("GameScore").GetComponent<UILabel>();
        score.text = gameScore.score.ToString();

        UILabel moves = gameStats.Find("GameMoves").GetComponent<UILabel>();
        moves.text = gameScore.movements.ToString();

        UILabel time = gameStats.Find("GameTime").GetComponent<UILabel>();
        // Time is shown as whole minutes and seconds, each padded to two digits, and the minutes
        // come from TotalMinutes so they keep counting past an hour. Example: 1 h 5 min 7 s gives
        // TotalMinutes 65.11, floored to 65, so the label shows 65:07.
        time.text = Convert.ToInt32(Math.Floor(gameScore.time.TotalMinutes)).ToString("00") + ":" + gameScore.time.Seconds.ToString("00");
    }

    public void ShareWithFriends()
    {
        if (_popup != null) return;

        // The invite popup sits outside this object's hierarchy, so it is found by path under UI
        // Root. Tracking it as _popup blocks other popups and lets Back or CLOSED_INVITE close it,
        // while the plugin call shows it.
        _backCanClosePopup = true;
        _popup = GameObject.Find("UI Root").transform.FindChild("Camera").FindChild("Controller").FindChild("Panel").FindChild("popup_invite").gameObject;

        Singleton<SolitairePlugins>.Instance.ShowInviteFriendsPopup();
    }

    public void OpenGameCenter()
    {
        Singleton<GameServices>.Instance.ShowLeaderboards();
    }

    public void OpenCompleteEndGameMenu()
    {
        ClosePopup();
        CloseMenu();

        if (_isShowingMediumRect)
        {
            _isShowingMediumRect = false;
        }

        // CloseMenu cleared the flag; the end-game menu is shown again, so Back asks to quit.
        _endGameMenu = true;
        // Always uses the default end-game layout, unlike OpenEndGameMenu, which picks a layout by
        // store.
        _menu = OpenMenu().Find("EndGameSingleMenu").gameObject;

        // Reuses the statistics saved from the last SHOW_ENDGAME_MENU event.
        UpdateEndGameStats(_endGameStats);

        _menu.SetActive(true);
    }

    public void StartNewGame()
    {
        if (_isShowingMediumRect)
        {
            _isShowingMediumRect = false;

        }

        // Sending false tells START_NEW_GAME listeners the current game was not lost; the Stop
        // variants below send true when a game in progress is abandoned.
        bool currentGameLost = false;
        RenvarixLib.instance.eventDispatcher.dispatch(START_NEW_GAME, currentGameLost);
        CloseMenu();
    }

    public void ReplayCurrentDeal()
    {
        if (_isShowingMediumRect)
        {
            _isShowingMediumRect = false;
        }

        bool currentGameLost = false;
        RenvarixLib.instance.eventDispatcher.dispatch(RESTART_GAME, currentGameLost);
        CloseMenu();
    }

    public void StopAndStartNewGame()
    {
        bool currentGameLost = true;
        RenvarixLib.instance.eventDispatcher.dispatch(START_NEW_GAME, currentGameLost);
        // These are reached from confirmation popups opened over a menu, so both the popup and the
        // menu are closed.
        ClosePopup();
        CloseMenu();
    }

    public void StopAndReplayCurrentDeal()
    {
        bool currentGameLost = true;
        RenvarixLib.instance.eventDispatcher.dispatch(RESTART_GAME, currentGameLost);
        ClosePopup();
        CloseMenu();
    }

    public void BackToStart()
    {
        SmartAds.SharedInstance.ShowEndMatch();

        if (_isShowingMediumRect)
        {
            _isShowingMediumRect = false;
        }

        // Records that the player quit before loading the start scene; the scene load destroys
        // this object, and OnDestroy then drops its listeners.
        Game.GetInstance().userPrefs.userQuitGame = true;
        Application.LoadLevel("StartScreenScene");
    }

    public void CancelAutoComplete()
    {
        // The popup and menu are closed first because DispatchGameActionEvent sends nothing while
        // either is set.
        ClosePopup();
        CloseMenu();
        DispatchGameActionEvent(AUTO_COMPLETE_CANCELLED);

        // Showing the button again lets the player start autocomplete later through
        // DoAutoComplete.
        ShowAutoCompleteButton();
    }

    public void ConfirmAutoComplete()
    {
        ClosePopup();
        CloseMenu();
        DispatchGameActionEvent(DO_AUTO_COMPLETE);
    }

    public void OpenChangeDrawTypePopup()
    {
        _popup = OpenPopup().Find("ChangeDrawTypePopup").gameObject;
        string newDrawType;
        // The message names the draw mode the player would switch to: draw one when currently
        // drawing three, otherwise draw three.
        if (Game.GetInstance().IsDrawThree())
        {
            newDrawType = Localization.Get("solitaire_draw_one");
        }
        else
        {
            newDrawType = Localization.Get("solitaire_draw_three");
        }

        AddPopupMessage(newDrawType);
        _popup.SetActive(true);

        GetComponent<AudioController>().PlayWarningSound();
    }

    public void OpenChangeScoreTypePopup()
    {
        _popup = OpenPopup().Find("ChangeScoreTypePopup").gameObject;
        string newScoreType;
        // The message names the scoring mode the player would switch to, which is the opposite of
        // the current one.
        if (Game.GetInstance().IsVegas())
        {
            newScoreType = Localization.Get("options_normal_score");
        }
        else
        {
            newScoreType = Localization.Get("options_vegas_score");
        }

        AddPopupMessage(newScoreType);
        _popup.SetActive(true);

        GetComponent<AudioController>().PlayWarningSound();
    }

    private void AddPopupMessage(string messageType)
    {
        UILabel text = _popup.transform.Find("PopUpText").GetComponent<UILabel>();
        // The template's {0} placeholder receives the name of the target mode.
        text.text = Localization.Get("popup_change_game_type_message").Replace("{0}", messageType);
    }

    private void CacheHintMovesDisplay()
    {
        Transform hintTransform = transform.Find("HintMoves");
        _hintMoves = hintTransform.gameObject;
        _hintText = hintTransform.GetComponent<UILabel>();

        hintTransform = hintTransform.FindChild("Shadow");
        _hintShadow = hintTransform.GetComponent<UILabel>();
    }

    private void UpdateHintMovesDisplay(IEvent evnt)
    {
        _hintMoves.SetActive(true);
        // A null payload means no move is left except recycling the deck, which has its own
        // message. Otherwise the payload is an int array, and the text shows element 1 minus
        // element 0 as {0} and element 1 as {1}; for [2, 5], {0} becomes 3 and {1} becomes 5.
        if (((Renvarix.Event)evnt).data == null)
        {
            _hintText.text = Localization.Get("hint_recycle_deck");
        }
        else
        {
            int[] hintArray = ((Renvarix.Event)evnt).data as int[];
            int hintsLeft = hintArray[1] - hintArray[0];
            string moves = Localization.Get("hint_available_moves").Replace("{0}", hintsLeft.ToString());
            _hintText.text = moves.Replace("{1}", hintArray[1].ToString());
        }
        // The shadow label copies the final text so both layers match.
        _hintShadow.text = _hintText.text;
    }

    private void OpenAutoCompletePopup(IEvent evnt)
    {
        ClosePopup();
        CloseMenu();
        _popup = OpenPopup().Find("AutoCompletePopup").gameObject;
        _popup.SetActive(true);

        GetComponent<AudioController>().PlayWarningSound();
    }

    private void ShowAutoCompleteButton(IEvent evnt = null)
    {
        // VegasMode is anchored to the right edge of the rightmost visible button with an absolute
        // offset of 1: the autocomplete button while it is shown, the magic wand button otherwise.
        // ResetAnchors and UpdateAnchors make the new target take effect.
        GameObject autoCompleteBtn = transform.Find("ButtonContainer").Find("AutoCompleteBtn").gameObject;
        autoCompleteBtn.SetActive(true);
        _vegasMode.GetComponent<UIWidget>().leftAnchor.target = autoCompleteBtn.transform;
        _vegasMode.GetComponent<UIWidget>().leftAnchor.relative = 1.0f;
        _vegasMode.GetComponent<UIWidget>().leftAnchor.absolute = 1;
        _vegasMode.GetComponent<UIWidget>().ResetAnchors();
        _vegasMode.GetComponent<UIWidget>().UpdateAnchors();
    }

    private void HideAutoCompleteButton(IEvent evnt)
    {
        GameObject magicWandBtn = transform.Find("ButtonContainer").Find("MagicWandBtn").gameObject;
        GameObject autoCompleteBtn = transform.Find("ButtonContainer").Find("AutoCompleteBtn").gameObject;
        autoCompleteBtn.SetActive(false);

        _vegasMode.GetComponent<UIWidget>().leftAnchor.target = magicWandBtn.transform;
        _vegasMode.GetComponent<UIWidget>().leftAnchor.relative = 1.0f;
        _vegasMode.GetComponent<UIWidget>().leftAnchor.absolute = 1;
        _vegasMode.GetComponent<UIWidget>().ResetAnchors();
        _vegasMode.GetComponent<UIWidget>().UpdateAnchors();
    }

    public void UpdateHintStatus(bool isStart = false)
    {
        // Only NO_HINT disables the hint button; manual and any other hint type enable it.
        Game.HintType hint = Game.GetInstance().userPrefs.hintType;

        if (hint.Equals(Game.HintType.NO_HINT))
        {
            HideHintButton();
        }
        else if (hint.Equals(Game.HintType.MANUAL_HINT))
        {
            ShowHintButton();
        }
        else
        {
            ShowHintButton();
        }

        // Outside start-up, a change to the hint setting also dispatches CLEAR_AUTO_HINT.
        if (!isStart)
        {
            RenvarixLib.instance.eventDispatcher.dispatch(CLEAR_AUTO_HINT);
        }
    }

    private void ShowHintButton()
    {
        GameObject hintBtn = transform.Find("ButtonContainer").Find("HintBtn").gameObject;
        UIButton button = hintBtn.GetComponent<UIButton>();
        // The button is disabled rather than deactivated, so it keeps its place in the layout.
        button.isEnabled = true;
    }

    private void HideHintButton()
    {
        GameObject hintBtn = transform.Find("ButtonContainer").Find("HintBtn").gameObject;
        UIButton button = hintBtn.GetComponent<UIButton>();
        button.isEnabled = false;
    }

    private void ClosedInvitePopup(IEvent evnt)
    {
        ClosePopup();
    }

    private void BackButtonPressed(IEvent evnt)
    {
        // Back is handled in this order: a closable invite popup is closed, any other popup
        // swallows the key, and a regular menu is closed. Otherwise, with no menu or with the
        // end-game menu shown, the quit popup opens.
        if (_backCanClosePopup)
        {
            ClosePopup();
            return;
        }

        if (_popup != null) return;
        if (_menu != null && _endGameMenu == false)
        {
			CloseMenu();
            return;
        }
		OpenQuitGamePopup();
    }

    private void MenuButtonPressed(IEvent evnt)
    {
        // The native menu key opens the game menu only from bare gameplay, and OpenGameMenu also
        // respects the lock.
        if (_popup != null || _menu != null) return;

        OpenGameMenu();
    }

    public void ShowStartMatchInterstitial()
    {
        SmartAds.SharedInstance.ShowStartMatch();
    }

    private void BlockInGameBtnInteraction(IEvent evnt)
    {
        if (evnt.type == LOCK_MENU_INGAME)
        {
            _inGameMenuLocked = true;
        }
        else if (evnt.type == UNLOCK_MENU_INGAME)
        {
            _inGameMenuLocked = false;
            // Unlocking also hides the hint moves label that UpdateHintMovesDisplay shows.
            _hintMoves.SetActive(false);
        }
    }

    private Transform OpenMenu()
    {
        // Each call announces GUI_ELEMENT_OPENED before the caller picks a child; the background
        // collider stays on until CloseMenu.
        RenvarixLib.instance.eventDispatcher.dispatch(GUI_ELEMENT_OPENED);
        Transform menus = transform.Find("Menus");
        menus.FindChild("MenuBkgCollider").gameObject.SetActive(true);
        return menus;
    }

    private Transform OpenPopup()
    {
        RenvarixLib.instance.eventDispatcher.dispatch(GUI_ELEMENT_OPENED);
        Transform popups = transform.Find("Popups");
        popups.FindChild("PopupBkgCollider").gameObject.SetActive(true);
        return popups;
    }

    public void CloseMenu()
    {
        if (_menu != null)
        {
            // Closing any menu clears the end-game flag, so reopening the end-game menu must set
            // it again.
            if (_endGameMenu)
            {
                _endGameMenu = false;
            }
            _menu.SetActive(false);
            _menu = null;
            transform.Find("Menus").FindChild("MenuBkgCollider").gameObject.SetActive(false);

            // A hidden banner is shown again whenever a menu closes, including one hidden by the
            // end-game ad path.
            if (SmartAds.SharedInstance.IsBannerHidden())
            {
                SmartAds.SharedInstance.SetBannerHidden(false);
            }
        }
        // Runs even when nothing was open, so GUI_ELEMENT_CLOSED can be dispatched again.
        EnableGameInteraction();
    }

    public void ClosePopup()
    {
        if (_popup != null)
        {
            // Clearing the flag here means any path that closes the invite popup also restores
            // normal Back handling.
            _backCanClosePopup = false;
            _popup.SetActive(false);
            _popup = null;

            transform.Find("Popups").FindChild("PopupBkgCollider").gameObject.SetActive(false);
        }
        EnableGameInteraction();
    }

    private void EnableGameInteraction()
    {
        // GUI_ELEMENT_CLOSED is sent only once neither a menu nor a popup remains; closing a popup
        // that sits over a menu sends nothing.
        if (_menu == null && _popup == null)
        {
            RenvarixLib.instance.eventDispatcher.dispatch(GUI_ELEMENT_CLOSED);
        }
    }

    private void DispatchGameActionEvent(string actionType)
    {
        // Actions are dropped, not queued, while a menu or popup is open.
        if (_menu == null && _popup == null)
        {
            RenvarixLib.instance.eventDispatcher.dispatch(actionType);
        }
    }
}
