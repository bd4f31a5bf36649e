// One test for each job of GAPS.md, driven through the example's scenes and Player commands.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Renvarix.Android;
using Renvarix.Solitaire.Model;
using Renvarix.Solitaire.Plugins.Implementations;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a fresh boot or resume, then drives the app through Do commands, then checks
/// the current scene, which objects are open, label text and saved text. Many checks compare
/// tuples, so a failure shows every compared value at once.
/// </summary>
public class JobTests : World
{
	/// <summary>
	/// Reaches a game by the single-player path: the choose screen first, then the draw-one button.
	/// </summary>
	void NewGame() => Do("tap SinglePlayerButton", "tap DrawOneButton");

	[Fact]
	public void Job01_OpenApp_LayoutPerStoreAndResume()
	{
		string[] layouts = { "ButtonContainer", "ButtonContainerWithoutInviteFriends", "ButtonContainerWithoutInviteFriendsAndLeaderboards" };
		foreach (var (store, layout, resumes) in new[] { ("playstore", 0, true), ("playphone", 1, false), ("amazon", 2, true) })
		{
			Boot(store);
			Assert.Equal(new[] { layouts[layout] }, layouts.Where(Open));
			Assert.Equal(store == "playstore", Open("MoreGamesButton"));
			// The quit flag is cleared and saved with the preferences, and a seed-7 game is saved.
			// This leaves the store as the only thing that decides whether relaunch resumes the
			// game.
			U.userQuitGame = false;
			Game.GetInstance().SavePreferences();
			Game.GetInstance().SaveGame(Dealt(7));
			Relaunch();
			// For the store with resumes false, relaunch lands on START even though a saved game
			// exists.
			Assert.Equal(resumes ? Scenes.GAME : Scenes.START, EngineHost.CurrentScene);
		}
	}

	[Fact]
	public void Job02_SinglePlayer_UpdatePopupThenSavedGamePopup()
	{
		// The minimum-version variable is set before Boot so each boot sees it. For the first
		// store tested, the tap reaches CHOOSE with no popup. For the second, MustUpdatePopup
		// opens and the scene stays START.
		Environment.SetEnvironmentVariable("SOLITAIRE_MINIMUM_VERSION", "2.0");
		foreach (string store in new[] { "playphone", "playstore" })
		{
			Boot(store);
			Do("tap SinglePlayerButton");
			Assert.Equal((store == "playstore", store == "playstore" ? Scenes.START : Scenes.CHOOSE), (Open("MustUpdatePopup"), EngineHost.CurrentScene));
		}
		// The minimum version is cleared so the next Boot sees only the latest-version setting,
		// which should raise the optional popup instead.
		Environment.SetEnvironmentVariable("SOLITAIRE_MINIMUM_VERSION", null);
		Environment.SetEnvironmentVariable("SOLITAIRE_LATEST_VERSION", "1.1");
		Boot();
		One.CurrentWinningStreak = 3;
		Game.GetInstance().SaveGame(Dealt(7));
		Do("tap SinglePlayerButton");
		Assert.True(Open("ShouldUpdatePopup"));
		// Later closes the update popup, and only then does the saved-game popup open.
		Do("tap LaterButton");
		Assert.True(Open("SavedGamePopup") && !Open("ShouldUpdatePopup"));
		Do("tap NewGameButton");
		Assert.Equal((Scenes.CHOOSE, 1, 0, false), (EngineHost.CurrentScene, One.GamesLost, One.CurrentWinningStreak, Game.GetInstance().HasSavedGame()));
		Do("tap BackButton");
		// A new seed-7 save is made after going back, so Continue resumes into GAME with shuffle
		// seed 7.
		Game.GetInstance().SaveGame(Dealt(7));
		Do("tap SinglePlayerButton", "tap LaterButton", "tap ContinueButton");
		Assert.Equal((Scenes.GAME, 7), (EngineHost.CurrentScene, M.ShuffleSeed));
	}

	[Fact]
	public void Job03_Multiplayer_ModeMultiThenChooseDrawType()
	{
		Boot();
		Do("tap MultiPlayerButton");
		Assert.Equal((Game.Mode.MULTI, Scenes.CHOOSE), (U.gameMode, EngineHost.CurrentScene));
		Game.GetInstance().SaveGame(Dealt(7));
		// Back and a second multiplayer tap must show the saved-game popup on the multiplayer path
		// as well.
		Do("tap BackButton", "tap MultiPlayerButton");
		Assert.True(Open("SavedGamePopup"));
		Do("tap NewGameButton");
		// New Game from that popup keeps multiplayer mode, goes to CHOOSE and counts the saved
		// game as one loss.
		Assert.Equal((Game.Mode.MULTI, Scenes.CHOOSE, 1), (U.gameMode, EngineHost.CurrentScene, One.GamesLost));
	}

	[Fact]
	public void Job04_ConfigMenu_SoundVersionPagesRestoreScroll()
	{
		Boot();
		U.soundOn = false;
		int restores = SmartAds.SharedInstance.restoreRequests;
		Do("tap ConfigButton");
		string table = UI + "Menus/ConfigMenu/ConfigMenuPanel/ConfigTable/";
		UISprite toggle = Tr(table + "SoundItem/SoundToggle").GetComponent<UISprite>();
		// Sound starts off, so the toggle shows its off sprite. Each tap flips both the flag and
		// the sprite, and the first flip is written to the preferences text.
		Assert.Equal((true, "config_item_toggle_bkg_off"), (Open("ConfigMenu"), toggle.spriteName));
		Assert.Equal("1.0.0", Label(table + "VersionItem/Version"));
		Do("tap SoundToggle");
		Assert.Equal((true, "config_item_toggle_bkg_on"), (U.soundOn, toggle.spriteName));
		Assert.Contains("\"soundOn\":true", Game.GetInstance().ReadPreferences());
		Do("tap SoundToggle");
		Assert.Equal((false, "config_item_toggle_bkg_off"), (U.soundOn, toggle.spriteName));
		// Several taps run in one Do. Their effects are checked through the service lines in Out
		// and the restore counter.
		Do("tap GamePageButton", "tap HelpButton", "tap RestorePurchasesButton", "tap ScrollOffButton");
		Assert.Contains("[service] app market", Out.ToString());
		Assert.Contains("[service] web view: http://www.support-portal.example/site/contactus/view?game=SOLITAIRE&lang=en_US", Out.ToString());
		Assert.Equal(restores + 1, SmartAds.SharedInstance.restoreRequests);
		// ScrollOff disables the menu panel's scroll view, and ScrollOn re-enables it.
		UIScrollView scroll = Tr(UI + "Menus/ConfigMenu/ConfigMenuPanel").GetComponent<UIScrollView>();
		Assert.False(scroll.enabled);
		Do("tap ScrollOnButton");
		Assert.True(scroll.enabled);
		// The third store gets the config menu variant without the like-it button instead of the
		// usual one.
		Boot("amazon");
		Do("tap ConfigButton");
		Assert.True(Open("ConfigMenuWithoutLikeItButton") && !Open("ConfigMenu"));
	}

	[Fact]
	public void Job05_StatsMenu_TablesAndCleanStats()
	{
		Boot();
		// The losses are saved before the stats menu opens, so its tables show draw one lost 2 and
		// draw three lost 3.
		One.GamesLost = 2;
		U.DrawThreeStatistics.GamesLost = 3;
		Game.GetInstance().SavePreferences();
		Do("tap StatsButton");
		string one = UI + "Menus/StatsMenu/DrawOneStats/", three = UI + "Menus/StatsMenu/DrawThreeStats/";
		Assert.Equal(("Draw three", "2", "3"), (Label(three + "Label"), Label(one + "stats_games_lost/Value"), Label(three + "stats_games_lost/Value")));
		Do("tap CleanStatsButton");
		Assert.True(Open("CleanStatsPopup"));
		// Yes on the clean-stats popup closes it and zeroes both tables. The old draw-three count
		// also disappears from the saved preferences.
		Do("tap YesButton");
		Assert.Equal((false, "0", "0", 0), (Open("CleanStatsPopup"), Label(one + "stats_games_lost/Value"), Label(three + "stats_games_lost/Value"), U.DrawThreeStatistics.GamesLost));
		Assert.DoesNotContain("\"GamesLost\":3", Game.GetInstance().ReadPreferences());
	}

	[Fact]
	public void Job06_StartScreenServices_RulesLeaderboardsInviteMoreGamesMarket()
	{
		Boot();
		Do("tap MoreGamesButton", "tap LeaderboardsButton", "tap RulesButton");
		Assert.StartsWith("Move all 52 cards", Label(UI + "Popups/RulesPopup/RulesPanel/RulesTable"));
		Do("tap CloseButton", "tap InviteFriendsButton", "tap StatsButton");
		Assert.True(Open("StatsMenu"));
		Environment.SetEnvironmentVariable("SOLITAIRE_LATEST_VERSION", "1.1");
		Boot();
		// Reaching UpdateButton needs the latest-version variable, so the single-player tap opens
		// the optional update popup.
		Do("tap SinglePlayerButton", "tap UpdateButton");
		foreach (string s in new[] { "more games menu", "leaderboards: ", "invite friends: https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME&hl=US", "app market" })
		{
			Assert.Contains("[service] " + s, Out.ToString());
		}
	}

	[Fact]
	public void Job07_BackKey_PopupThenMenuThenQuit()
	{
		Boot();
		// Back closes the open popup first.
		Do("tap RulesButton", "back");
		Assert.False(Open("RulesPopup"));
		// One back closes only the stats menu. Checking that QuitAppPopup stays closed shows it
		// did not also fall through to quitting.
		Do("tap StatsButton", "back");
		Assert.False(Open("StatsMenu") || Open("QuitAppPopup"));
		// Back on the bare start screen opens the quit popup. No closes it without requesting a
		// quit.
		Do("back", "tap NoButton");
		Assert.False(Open("QuitAppPopup") || EngineHost.QuitRequested);
		Do("back");
		Assert.True(Open("QuitAppPopup"));
		Do("tap YesButton");
		Assert.True(EngineHost.QuitRequested && P.Quit);
	}

	[Fact]
	public void Job08_ChooseDrawType_StyledPerModeAndStartsThatDraw()
	{
		Boot();
		U.ChangeDrawType(Game.DrawType.DRAW_THREE);
		Do("tap SinglePlayerButton");
		// In single-player mode the buttons use the yellow sprites and only the single label is
		// shown.
		Assert.Equal(("lobby_btnYellow_9slice", "lobby_btnYellow_9slice_down", true, false),
			(GameObject.Find("DrawOneButton").GetComponent<UISprite>().spriteName, Btn("DrawThreeButton").pressedSprite, Open("LabelSingle"), Open("LabelMulti")));
		Do("tap DrawOneButton");
		Assert.Equal((Scenes.GAME, Game.DrawType.DRAW_SINGLE), (EngineHost.CurrentScene, U.drawType));
		Boot();
		Do("tap MultiPlayerButton");
		// In multiplayer mode the buttons use orange sprites and only the multi label is shown.
		// Back returns to START.
		Assert.Equal(("lobby_btnOrange_9slice", false, true), (Btn("DrawThreeButton").normalSprite, Open("LabelSingle"), Open("LabelMulti")));
		Do("back");
		Assert.Equal(Scenes.START, EngineHost.CurrentScene);
		Do("tap MultiPlayerButton", "tap DrawThreeButton");
		Assert.Equal((Scenes.GAME, Game.DrawType.DRAW_THREE), (EngineHost.CurrentScene, U.drawType));
	}

	[Fact]
	public void Job09_NewDeal_SeededDealtAndScored()
	{
		Boot();
		NewGame();
		// The deal must equal a fresh deal with the same shuffle seed, so dealing depends only on
		// the seed.
		Assert.Equal(Cards(Dealt(M.ShuffleSeed)), Cards(M));
		for (int i = 0; i < 7; i++)
		{
			// Pile i holds exactly i cards with Flipped set, and its last card has it clear. The
			// seven piles take 1+2+…+7 = 28 cards, which leaves 52 − 28 = 24 in the deck.
			Assert.Equal(i, M.Table.GetPile(i).Count(c => c.Flipped));
			Assert.False(M.Table.GetPile(i).Last().Flipped);
		}
		Assert.Equal((24, 0, "Score: 0"), (M.Deck.Count, M.Score, Label(UI + "Score")));
		Shown();
		// With 100 points carried over, a non-cumulative Vegas game starts at −52. A cumulative
		// one starts at 100 − 52 = 48.
		foreach (var (cumulative, expected) in new[] { (false, -52), (true, 48) })
		{
			Boot();
			U.ChangeScoreMode(Game.ScoreMode.VEGAS);
			U.vegasCumulative = cumulative;
			U.vegasCumulativePoints = 100;
			NewGame();
			Assert.Equal(expected, M.Score);
		}
	}

	[Fact]
	public void Job10_DrawAndRecycle_DrawOneThenTurnTheWasteOver()
	{
		Resume(Board("h13", deck: "c2 c3 c4", score: 500));
		// A draw-one tap moves exactly one card, c4, out of the deck.
		Do("tap Deck");
		Assert.Equal("h13|||||||||||C2 C3|c4", Cards(M));
		// Two more taps draw c3 and c2, and the fourth turns the waste back over. Only that
		// recycle changes the score: 500 − 400 = 100. Afterwards the deck shows its refresh
		// sprite.
		Do("tap Deck", "tap Deck", "tap Deck");
		Assert.Equal(("h13|||||||||||C2 C3 C4|", 400), (Cards(M), M.Score));
		Assert.Equal("game_dealDeck_refresh", Sprite(Pile("Deck").transform));
		Shown();
	}

	[Fact]
	public void Job11_Moves_DragLegalIllegalOffPileAndTap()
	{
		Resume(Board("C5 h8|s9|d9|s1|c6", deck: "d2 d3"));
		CardView h8 = Card("hearts_8");
		Vector3 home = h8.transform.position;
		// The drag to TablePile3 and the touch at an offset both leave the board unchanged, and
		// the card settles back at its starting position.
		Do("drag hearts_8 TablePile3");
		P.Touch(h8, new Vector3(10f, -8f, 0f));
		P.Settle(1);
		Assert.Equal(("C5 h8|s9|d9|s1|c6|||||||D2 D3|", home), (Cards(M), h8.transform.position));
		// The legal drag onto s9 and the tap on the ace together give score 15 and 2 moves.
		Do("drag hearts_8 TablePile2", "tap spades_1");
		Assert.Equal(("c5|s9 h8|d9||c6|||s1||||D2 D3|", 15, 2), (Cards(M), M.Score, M.NumberOfMovements));
		CardView c6 = Card("clubs_6");
		float x = c6.transform.position.x;
		// Tapping a card with no move animates it away for one step. After settling it returns to
		// the same x and the board is unchanged.
		P.Touch(c6);
		EngineHost.Step();
		Assert.NotEqual(x, c6.transform.position.x);
		P.Settle(1);
		Assert.Equal(("c5|s9 h8|d9||c6|||s1||||D2 D3|", x), (Cards(M), c6.transform.position.x));
		Shown();
	}

	[Fact]
	public void Job12_ScoreAndClock_LabelsAndTwoPointsEveryTenSeconds()
	{
		Resume(Board("h13", deck: "c2 c3", score: 100));
		Do("tap Deck");
		// One deck tap sets the moves label to 1, and the clock still reads 00:00.
		Assert.Equal(("Score: 100", "Moves: 1", "00:00"), (Label(UI + "Score"), Label(UI + "Moves"), Label(UI + "Time")));
		Do("wait 11");
		// The range allows for frame timing. One ten-second tick takes 2 points: 100 → 98.
		Assert.InRange(M.Time.TotalSeconds, 9, 12);
		Assert.Equal(("Score: 98", "00:" + M.Time.Seconds.ToString("00")), (Label(UI + "Score"), Label(UI + "Time")));
	}

	[Fact]
	public void Job13_UndoWandHint_AndTheAutomaticHint()
	{
		// Auto-hint is set through the resume callback so it is active from the first frame.
		Resume(Board("C5 h8|s9|S9 D1 c7", deck: "c2 c3", score: 1000), u => u.ChangeHintType(Game.HintType.AUTO_HINT));
		string start = Cards(M);
		Do("tap Deck", "tap UndoBtn");
		// Undo restores the starting board but not the score: 1000 → 998. It also disables the
		// Undo button.
		Assert.Equal((start, 998, false), (Cards(M), M.Score, Btn("UndoBtn").isEnabled));
		Do("tap MagicWandBtn");
		// The wand leaves two flipped cards and costs 998 − 748 = 250 points.
		Assert.Equal((2, 748), (M.Table.GetFlippedCards().Count, M.Score));
		Do("tap HintBtn");
		// The backreference requires both numbers in the hint label to be equal.
		Assert.Matches(new Regex(@"^Hint (\d+) of \1$"), Label(UI + "HintMoves"));
		Assert.DoesNotContain(AllCards, Glows);
		// No card glows right after the manual hint. After 11 seconds of waiting, the automatic
		// hint makes at least one card glow.
		Do("wait 11");
		Assert.Contains(AllCards, Glows);
	}

	[Fact]
	public void Job14_AutoComplete_PopupCancelThenButton()
	{
		Resume(Board("h13|c13|d13|s13", "h12|c12|d12|s12"));
		// Resuming this board opens the auto-complete offer at once.
		Assert.True(Open("AutoCompletePopup"));
		Do("tap NoButton");
		// Declining closes the popup, shows the button instead and records that the player
		// cancelled.
		Assert.True(Open("AutoCompleteBtn") && !Open("AutoCompletePopup") && M.PlayerCanceledAutoComplete);
		Do("tap AutoCompleteBtn");
		Assert.True(M.IsEndGame() && Open("EndGameSingleMenu"));
		Shown();
	}

	[Fact]
	public void Job15_Win_EndMenuStatsLeaderboardsSaveAndVegasTotal()
	{
		// The resume callback turns on cumulative Vegas scoring, so the win below also updates the
		// carried total and the Vegas leaderboard.
		Resume(LastKing(10), u => { u.ChangeScoreMode(Game.ScoreMode.VEGAS); u.vegasCumulative = true; });
		Do("drag hearts_13 FoundationPile1");
		string menu = UI + "Menus/EndGameSingleMenu/";
		Assert.True(Open("EndGameSingleMenu"));
		Assert.Equal(("You won a draw one game!", "15", "1", "00:00", "15"), (Label(menu + "EndGameText/EndGameDrawType"),
			Label(menu + "ScoreDetails/CurrentGame/GameScore"), Label(menu + "ScoreDetails/CurrentGame/GameMoves"), Label(menu + "ScoreDetails/CurrentGame/GameTime"), Label(menu + "ScoreDetails/BestGame/GameScore")));
		// The win is counted overall and in the draw-one stats. Both the best Vegas score and the
		// carried total become 15.
		Assert.Equal((1, 1, 15, 15), (U.gamesWon, One.GamesWon, One.BestVegasScore.score, U.vegasCumulativePoints));
		var boards = Singleton<GameServices>.Instance.BestScores;
		Assert.Equal((1L, 15L), (boards[LeaderBoardsUtil.DRAW_1_VICTORIES_ID], boards[LeaderBoardsUtil.MAXIMUM_VEGAS_CUMULATIVE]));
		Assert.Contains("winning", Played);
		// Each share tap writes one invite line, so two taps must give exactly two.
		Do("tap ShareButton", "tap ShareButton");
		Assert.Equal(2, Regex.Matches(Out.ToString(), "invite friends: ").Count);
		Do("pause");
		// Pausing after a win leaves no saved game, but the preferences with the win are still
		// written.
		Assert.False(Game.GetInstance().HasSavedGame());
		Assert.Contains("\"gamesWon\":1", Game.GetInstance().ReadPreferences());
		Do("tap NewGameButton");
		// A cumulative Vegas game starts from the carried 15: 15 − 52 = −37.
		Assert.Equal(15 - 52, M.Score);
	}

	[Fact]
	public void Job16_GameMenu_RestartNewGamePagesAndQuit()
	{
		Boot();
		NewGame();
		string deal = Cards(M);
		Do("menu");
		Assert.True(Open("GameMenu"));
		Do("back", "tap MenuBtn", "tap RulesButton");
		Assert.Equal(("Rules", false), (Label(UI + "Menus/RulesMenu/PopUpTop/Label"), Open("GameMenu")));
		Assert.StartsWith("Move all 52 cards", Label(UI + "Menus/RulesMenu/RulesPanel/RulesTable"));
		Do("tap CloseButton", "tap MenuBtn", "tap HelpButton");
		Assert.Equal("Help", Label(UI + "Menus/HelpMenu/PopUpTop/Label"));
		Do("back", "tap MenuBtn", "tap OptionsButton");
		Assert.True(Open("OptionsMenu"));
		// The deck tap changes the board before restarting. Getting the deal back therefore shows
		// that Restart redeals the same seed, and the restart counts one loss.
		Do("back", "tap Deck", "tap MenuBtn", "tap RestartButton");
		Assert.True(Open("RestartGamePopup"));
		Do("tap YesButton");
		Assert.Equal((deal, 1, false), (Cards(M), One.GamesLost, Open("GameMenu")));
		// New Game counts a second loss and must give a different deal.
		Do("tap MenuBtn", "tap NewGameButton", "tap YesButton");
		Assert.Equal((2, false), (One.GamesLost, Open("NewGamePopup")));
		Assert.NotEqual(deal, Cards(M));
		// Quitting through the menu returns to START and sets the user-quit flag.
		Do("tap MenuBtn", "tap QuitButton", "tap YesButton");
		Assert.Equal((Scenes.START, true), (EngineHost.CurrentScene, U.userQuitGame));
	}

	[Fact]
	public void Job17_Options_TouchVegasDrawScoreHintsSound()
	{
		Boot();
		NewGame();
		string deal = Cards(M);
		// Each "scroll" command sets an option bar. Moving HintOption to 0 gives NO_HINT and
		// disables the hint button. Turning sound off also stops the music.
		Do("tap MenuBtn", "tap OptionsButton", "scroll MoveOnTouchOption 0", "scroll VegasCumulativeOption 1", "scroll HintOption 0", "scroll SoundOption 0");
		Assert.Equal((false, true, Game.HintType.NO_HINT, false, false, false), (U.moveOnClick, U.vegasCumulative, U.hintType, Btn("HintBtn").isEnabled, U.soundOn, Music));
		Do("scroll HintOption 1");
		Assert.Equal((Game.HintType.AUTO_HINT, true), (U.hintType, Btn("HintBtn").isEnabled));
		Do("scroll DrawTypeOption 1");
		Assert.Contains("draw three?", Label(UI + "Popups/ChangeDrawTypePopup/PopUpText"));
		// Declining the draw-type change snaps the bar back to 0 and keeps draw single.
		Do("tap NoButton");
		Assert.Equal((0f, Game.DrawType.DRAW_SINGLE), (GameObject.Find("DrawTypeOption").GetComponent<UIScrollBar>().value, U.drawType));
		// Equal streaks in both tables show that accepting the change affects only the draw-one
		// stats.
		One.CurrentWinningStreak = U.DrawThreeStatistics.CurrentWinningStreak = 2;
		Do("scroll DrawTypeOption 1", "tap YesButton");
		Assert.Equal((Game.DrawType.DRAW_THREE, deal, false), (U.drawType, Cards(M), Open("OptionsMenu")));
		// Accepting counts the abandoned draw-one game as a loss and resets that streak to 0.
		// Draw-three stats keep their streak of 2 and have 0 losses, and the same deal is kept.
		Assert.Equal((1, 0, 0, 2), (One.GamesLost, One.CurrentWinningStreak, U.DrawThreeStatistics.GamesLost, U.DrawThreeStatistics.CurrentWinningStreak));
		M.Score = 10;
		// Switching to Vegas throws away the score of 10 and starts at −52 on the same deal.
		Do("tap MenuBtn", "tap OptionsButton", "scroll ScoreTypeOption 0", "tap YesButton");
		Assert.Equal((Game.ScoreMode.VEGAS, -52, true, deal), (U.scoreMode, M.Score, Open("VegasMode"), Cards(M)));
	}

	[Fact]
	public void Job18_SaveAndResume_PauseAndLeavingSaveTheGame()
	{
		Boot();
		NewGame();
		Do("tap Deck", "pause");
		// Pause writes a save that contains the game's shuffle seed.
		Assert.Contains("\"shuffleSeed\":" + M.ShuffleSeed, Game.GetInstance().ReadSaveFile());
		string board = Cards(M);
		Relaunch();
		// Relaunching after a pause resumes straight into GAME with the same board.
		Assert.Equal((Scenes.GAME, board), (EngineHost.CurrentScene, Cards(M)));
		Shown();
		Do("tap Deck");
		board = Cards(M);
		// A menu quit sets the quit flag, so the next relaunch stops at START. Continue still
		// restores the saved board.
		Do("tap MenuBtn", "tap QuitButton", "tap YesButton");
		Relaunch();
		Assert.Equal(Scenes.START, EngineHost.CurrentScene);
		Do("tap SinglePlayerButton", "tap ContinueButton");
		Assert.Equal(board, Cards(M));
	}

	[Fact]
	public void Job19_Sound_MusicEffectsAndToggles()
	{
		Boot();
		// Music plays from boot, and each config toggle turns it off or on.
		Assert.True(Music);
		Do("tap ConfigButton", "tap SoundToggle");
		Assert.False(Music);
		Do("tap SoundToggle");
		Assert.True(Music);
		Resume(Board("C5 h8|s9|d13|s1", deck: "c2 c3"), u => u.soundOn = false);
		Do("tap MenuBtn", "tap OptionsButton");
		Transform bar = GameObject.Find("SoundOption").transform;
		// With sound off, the bar sits at 0, the first label is white, the second is gray and no
		// music plays.
		Assert.Equal((0f, Color.white, Color.gray, false), (bar.GetComponent<UIScrollBar>().value, Tr("SoundOption/Foreground/Type1").GetComponent<UILabel>().color, Tr("SoundOption/Foreground/Type2").GetComponent<UILabel>().color, Music));
		Do("scroll SoundOption 1", "tap CloseButton");
		Assert.True(U.soundOn && Music);
		Do("drag hearts_8 TablePile2", "tap spades_1", "tap MenuBtn", "tap NewGameButton", "tap NoButton");
		// Music is filtered out. The effect clips must be exactly these four, in order of first
		// play.
		Assert.Equal(new[] { "button", "card_drag", "card_to_foundation", "warning" }, Played.Where(c => c != "game_music").Distinct());
		Do("tap OptionsButton", "scroll SoundOption 0", "tap CloseButton");
		int count = Played.Count;
		Do("tap Deck", "tap MenuBtn", "tap NewGameButton");
		// Once sound is off, no clip is recorded at all for these actions and the music stays off.
		Assert.Equal((false, count), (Music, Played.Count));
	}
}
