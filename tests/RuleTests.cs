// The rules and error paths the jobs rest on, related cases grouped in one test.
using System;
using System.Collections.Generic;
using System.Linq;
using Renvarix.Solitaire.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test that calls Resume or Boot starts from a rebuilt engine, fresh singletons and a fresh
/// data folder.
/// </summary>
public class RuleTests : World
{
	/// <summary>
	/// Passed to Resume as its prefs callback, so Vegas scoring is set before the saved game is
	/// written and the app starts.
	/// </summary>
	static void Vegas(UserPrefs u) => u.ChangeScoreMode(Game.ScoreMode.VEGAS);

	void Hint() => Btn("HintBtn").gameObject.SendMessage("OnClick");

	[Fact]
	public void Stacking_TableByColourAndRankKingsAndRunsFoundationBySuitFromAce()
	{
		// Table piles are listed bottom first, and D5 lies face down under h2, so moving h2 away
		// must turn it up.
		Resume(Board("h8 s7 d6|s9|h9|c2|D5 h2|s12|c13", waste: "h1", deck: "c3 c4"));
		// Rejected and accepted drags alternate. h8 on h9 is the same colour, and d6 on s9 is not
		// one lower, but h8 onto s9 carries s7 and d6 with it. s12 fails on the emptied pile while
		// c13 fits, and c2 fails before the ace and again on hearts.
		Do("drag hearts_8 TablePile3", "drag diamonds_6 TablePile2", "drag hearts_8 TablePile2", "drag spades_12 TablePile1", "drag clubs_13 TablePile1",
			"drag clubs_2 FoundationPile1", "drag hearts_1 FoundationPile1", "drag clubs_2 FoundationPile1", "drag hearts_2 FoundationPile1");
		// In Cards order (seven table piles, four foundations, deck, waste), d5 is the hidden card
		// turned face up.
		Assert.Equal("c13|s9 h8 s7 d6|h9|c2|d5|s12||h1 h2||||C3 C4|", Cards(M));
		Shown();
	}

	[Fact]
	public void DrawThree_FansThreeAndRecyclePenaltyAndVegasLimits()
	{
		// h5 is the deck's top card, so one tap turns up h5, h4 and h3, with h3 on top of the
		// waste.
		Resume(Board("c13", deck: "h1 h2 h3 h4 h5", score: 100), u => u.ChangeDrawType(Game.DrawType.DRAW_THREE));
		Do("tap Deck");
		Assert.Equal("c13|||||||||||H1 H2|h5 h4 h3", Cards(M));
		Assert.Equal(new[] { 0, 0.3, 0.6 }, Pile("WastePile").cards.Select(c => Math.Round(c.transform.localPosition.x, 1)));
		Do("tap Deck");
		Assert.Equal("c13||||||||||||h5 h4 h3 h2 h1", Cards(M));
		// Each pass recycles the waste face down and draws it out again in two taps, three cards
		// then two. The first two recycles keep 100 and the third costs 20.
		for (int turn = 1; turn <= 3; turn++)
		{
			Do("tap Deck");
			Assert.Equal(("c13|||||||||||H1 H2 H3 H4 H5|", turn < 3 ? 100 : 80), (Cards(M), M.Score));
			Do("tap Deck", "tap Deck");
		}
		Resume(Board("c13", deck: "h1 h2"), u => { Vegas(u); u.ChangeDrawType(Game.DrawType.DRAW_THREE); });
		Assert.Equal("game_dealDeck_refresh", Sprite(Pile("Deck").transform));
		// One tap draws both cards, so the taps alternate draw and recycle. After three recycles
		// the seventh tap draws, the eighth does nothing and the deck shows blocked.
		Do("tap Deck", "tap Deck", "tap Deck", "tap Deck", "tap Deck", "tap Deck", "tap Deck", "tap Deck");
		Assert.Equal(("c13||||||||||||h2 h1", 3, "game_dealDeck_blocked"), (Cards(M), M.DeckResetCount, Sprite(Pile("Deck").transform)));
		// Without draw three, Vegas allows no recycle, so the deck is blocked from the start.
		Resume(Board("c13", deck: "h1 h2"), Vegas);
		Assert.Equal("game_dealDeck_blocked", Sprite(Pile("Deck").transform));
		Do("tap Deck", "tap Deck", "tap Deck");
		Assert.Equal(("c13||||||||||||h2 h1", 0), (Cards(M), M.DeckResetCount));
		Shown();
	}

	[Fact]
	public void Scoring_EachKindOfMoveInStandardAndVegas()
	{
		string[] moves = { "drag diamonds_8 TablePile3", "drag clubs_1 FoundationPile2", "drag hearts_4 TablePile5", "drag hearts_8 TablePile2", "tap Deck" };
		// Standard scoring from 100 gives waste to table +5, table to foundation +10, foundation
		// back to table minus 15, a move uncovering C5 +5 and a draw 0. Vegas scoring from 0 gives
		// only the foundation move +5.
		foreach (var (vegas, scores) in new[] { (false, new[] { 105, 115, 100, 105, 105 }), (true, new[] { 0, 5, 5, 5, 5 }) })
		{
			Resume(Board("C5 h8|s9|c9|c1|s5", "h4", "d8", "d2 d3", vegas ? 0 : 100), u => { if (vegas) Vegas(u); });
			Assert.Equal(scores, moves.Select(m => { Do(m); return M.Score; }));
		}
	}

	[Fact]
	public void Undo_RestoresBoardFlippedCardAndScore()
	{
		Resume(Board("C5 h8|s9|c1", waste: "d2 d3", score: 300));
		string start = Cards(M);
		Do("drag hearts_8 TablePile2", "tap UndoBtn");
		// The move and its flip give 305, and the undo takes that back plus two more, giving 298.
		Assert.Equal((start, 298), (Cards(M), M.Score));
		Shown();
		Do("tap Deck");
		// Recycling costs 100, taking 298 to 198, and the deck gets the waste's cards face down in
		// reverse order.
		Assert.Equal(("C5 h8|s9|c1|||||||||D3 D2|", 198), (Cards(M), M.Score));
		Do("tap UndoBtn");
		// Undoing the recycle restores the cards but not the 100, and costs two more, giving 196.
		Assert.Equal((start, 196, true), (Cards(M), M.Score, M.UndoUsed));
		Shown();
		Resume(Board("C5 h8|s9|c1", waste: "d2 d3"), Vegas);
		Do("drag clubs_1 FoundationPile1", "tap UndoBtn");
		// In Vegas the foundation move's 5 is taken back, ending at 0.
		Assert.Equal((start, 0), (Cards(M), M.Score));
		Resume(Board("s2|c9", "h1", deck: "d5 d6"));
		start = Cards(M);
		Do("drag hearts_1 TablePile1", "tap UndoBtn");
		Assert.Equal((start, 0), (Cards(M), M.Score));
	}

	[Fact]
	public void MagicWand_MovesTheBestHiddenCardElseNoMovesPopup()
	{
		Resume(Board("C5 h8|S9 D1 c7", deck: "d2 d3", score: 1000));
		Do("tap MagicWandBtn");
		// The wand moves the hidden D1 from under c7 to the first foundation, turned up, for 250
		// points and 60 seconds.
		Assert.Equal(("C5 h8|S9 c7||||||d1||||D2 D3|", 750, 60.0, true), (Cards(M), M.Score, M.Time.TotalSeconds, M.MagicWandUsed));
		Shown();
		int sounds = Played.Count;
		Do("tap MagicWandBtn");
		// No other hidden card can be placed, so the wand opens the popup, plays the warning clip
		// and charges nothing.
		Assert.Equal((true, 750), (Open("NoMagicWandMovesPopup"), M.Score));
		Assert.Contains("warning", Played.Skip(sounds));
		Do("tap OkButton");
		Assert.False(Open("NoMagicWandMovesPopup"));
		Resume(Board("h13", deck: "d2 d3"));
		// With h13 as the only table card, the wand button starts disabled.
		Assert.False(Btn("MagicWandBtn").isEnabled);
	}

	[Fact]
	public void AutoComplete_ConfirmPlaysDeckAndTableUpToAWin()
	{
		Resume(Board("s13 h12|h13 s12 h11", "h10|c13|d13|s10", deck: "s11"));
		Assert.True(Open("AutoCompletePopup"));
		Do("tap YesButton");
		// Six cards reach the foundations at 10 each, giving 60, and the win is counted in the
		// draw-one statistics.
		Assert.Equal((true, true, 7, 1, 60), (M.IsEndGame(), Open("EndGameSingleMenu"), M.UndoStack.Count, One.GamesWon, M.Score));
		Shown();
	}

	[Fact]
	public void Hints_BestFirstThenNextAndTheRecycleHint()
	{
		Resume(Board("C5 h8|s9|d1", deck: "c2 c3", score: 100));
		Hint();
		// A hint costs 2 and shows the best move first, a clone of d1 on the first foundation.
		Assert.Equal((1, "Hint 1 of 2", 98), (Pile("FoundationPile1").cards.Count(IsClone), Label(UI + "HintMoves"), M.Score));
		P.Settle(0.4f);
		// After 0.4 seconds the clone gives way to the next move, h8 on s9.
		Assert.Equal((0, 1, "Hint 2 of 2"), (Pile("FoundationPile1").cards.Count(IsClone), Pile("TablePile2").cards.Count(IsClone), Label(UI + "HintMoves")));
		P.Settle(1);
		Assert.Equal((false, 0), (Open("HintMoves"), AllCards.Count(IsClone)));
		Shown();
		Resume(Board("h13", waste: "c2 c3", score: 100));
		Hint();
		// With only the waste left, the hint lights the deck's glow, also for 2.
		Assert.Equal((true, "Turn the deck over", 98), (Glows(Pile("Deck")), Label(UI + "HintMoves"), M.Score));
		P.Settle(2);
		Assert.False(Glows(Pile("Deck")));
	}

	[Fact]
	public void TimeBonus_OnAWinFrom25Seconds()
	{
		// At 25 seconds the win adds 28000 to the move's 10, but at 24 seconds only the 10 counts.
		// Winning leaves the clock unchanged.
		foreach (var (seconds, score) in new[] { (25, 28010), (24, 10) })
		{
			Resume(LastKing());
			M.Time = TimeSpan.FromSeconds(seconds);
			Do("drag hearts_13 FoundationPile1");
			Assert.Equal((score, seconds), (M.Score, (int)M.Time.TotalSeconds));
		}
	}

	[Fact]
	public void Statistics_TwoWinsThenALostGame()
	{
		foreach (var (start, seconds, best) in new[] { (100, 10, true), (0, 20, false) })
		{
			// The second win keeps the first win's data folder, so both wins add to one set of
			// statistics and 110 stays the best.
			Resume(LastKing(start), keep: best == false);
			M.Time = TimeSpan.FromSeconds(seconds);
			Do("drag hearts_13 FoundationPile1");
			Assert.Equal((best, "110"), (Open("NewBestScore"), Label(UI + "Menus/EndGameSingleMenu/ScoreDetails/BestGame/GameScore")));
		}
		Assert.Equal((2, 2, 2, 110, 2, 2, 1), (One.GamesWon, One.CurrentWinningStreak, One.LongestWinningStreak, One.BestStandardScore.score, One.WinsWithoutUndo, One.WinsWithoutMagicWand, One.FewestWinningMoves));
		Assert.Equal((10.0, 20.0), (One.ShortestWinningTime.TotalSeconds, One.LongestWinningTime.TotalSeconds));
		Assert.Equal(new[] { 10.0, 20.0 }, One.GameTimeList.Select(t => t.TotalSeconds));
		// Starting a new game after a win adds no loss, but abandoning the next game counts a loss
		// and resets the streak.
		Do("tap NewGameButton");
		Assert.Equal(0, One.GamesLost);
		Do("tap MenuBtn", "tap NewGameButton", "tap YesButton");
		Assert.Equal((1, 0, 2), (One.GamesLost, One.CurrentWinningStreak, One.LongestWinningStreak));
	}

	[Fact]
	public void SavedGame_RoundTripThenUndoAfterLoading()
	{
		Resume(Board("C5 h8|s9|c1", deck: "d2 d3", score: 100));
		string start = Cards(M);
		// pause saves a score of 105 from the move and its flip, with the move and the draw on the
		// undo stack.
		Do("drag hearts_8 TablePile2", "tap Deck", "pause");
		string board = Cards(M);
		Relaunch();
		Assert.Equal((Scenes.GAME, board, 105, 2), (EngineHost.CurrentScene, Cards(M), M.Score, M.UndoStack.Count));
		Shown();
		Do("tap UndoBtn", "tap UndoBtn");
		// After loading, 105 loses 2 for undoing the draw, then 5 and 2 for the move, giving 96.
		Assert.Equal((start, 96), (Cards(M), M.Score));
		Shown();
	}

	[Fact]
	public void Backgrounds_EachOfFivePositionsSelectsItsImage()
	{
		Boot();
		Do("tap SinglePlayerButton", "tap DrawOneButton", "tap MenuBtn", "tap OptionsButton");
		// Each slider position picks one index for both background and card back, and 0 comes
		// last, taking it from 5 back to 1.
		foreach (var (value, id) in new[] { ("0.25", 2), ("0.5", 3), ("0.75", 4), ("1", 5), ("0", 1) })
		{
			Do("scroll BackgroundOption " + value, "scroll CardBackOption " + value);
			Assert.Equal((id, id, "game_bkgTile_0" + id), (U.gameBackground, U.cardBackground, GameObject.Find("Background").GetComponent<Renderer>().material.mainTexture.name));
			Shown();
		}
	}

	[Fact]
	public void Language_SpanishTextsElseEnglish()
	{
		// French has no column, so the texts and the atlas fall back to English.
		foreach (var (language, column, locale, rules) in new[] { (SystemLanguage.Spanish, "Spanish", "es", "Lleva las 52 cartas"), (SystemLanguage.French, "English", "en", "Move all 52 cards") })
		{
			Boot(language: language);
			Do("tap RulesButton");
			Assert.Equal(column, Localization.language);
			Assert.StartsWith(rules, Label(UI + "Popups/RulesPopup/RulesPanel/RulesTable"));
			Assert.Same(((GameObject)Resources.Load("Locale/" + locale + "/solitaire_localization")).GetComponent<UIAtlas>(),
				((GameObject)Resources.Load("Locale/LocalizedReferenceAtlas")).GetComponent<UIAtlas>().replacement);
		}
	}

	[Fact]
	public void Dispatcher_ListenerDroppedOrAddedWhileDispatching()
	{
		Renvarix.EventDispatcher d = new Renvarix.EventDispatcher();
		List<string> log = new List<string>();
		Renvarix.EventListener b = e => log.Add("b"), c = e => log.Add("c");
		d.addListener("x", e => { log.Add("a" + ((Renvarix.Event)e).data); d.dropListener("x", b); d.addListener("x", c); });
		d.addListener("x", b);
		d.dispatch("x", 1);
		d.dispatch("x", 2);
		// b, dropped during the first dispatch, is skipped in it. c, added there, first runs on
		// the next dispatch, and adding c again then doesn't run it twice.
		Assert.Equal(new[] { "a1", "a2", "c" }, log);
	}
}
