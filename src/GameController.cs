/*
 * Runs one Solitaire game scene in Unity. It builds a GameModel, either fresh from a shuffle seed
 * or loaded from the save, creates a CardView for every card, and links each model to its view
 * through the CardModelViewManager singleton. Player input arrives as card-view callbacks and
 * raycasts, and menu actions arrive as named events on the Renvarix event dispatcher; both lead to
 * model calls such as TryAndMove, MoveCard and AddUndoActionToStack. CardMovementAnimation, handed
 * to the model as its MovementAnimation delegate, moves and animates the views. Update drives the
 * clock, the timed score loss, auto hints, button states and a single end-of-game pass that books
 * statistics and leaderboards, while shared flags such as _gameLocked, canShowAutoHint and the
 * animation flags hold back input during hints, undo, magic wand and auto complete.
 */
using System;
using Renvarix.Solitaire.Exceptions;
using System.Diagnostics;
using System.Collections;
using Renvarix.Solitaire.Model;
using System.Collections.Generic;
using Renvarix.Solitaire.Views;
using Renvarix.Android;
using Renvarix.Solitaire.Plugins.Implementations;
using UnityEngine;

/// <summary>
/// The public fields are assigned in the Unity inspector; everything else is rebuilt by createGame
/// for each deal.
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Thrown by GetContainerFromTag when a hit or clicked container carries a tag that the
	/// container manager has no entry for.
	/// </summary>
	public class InvalidContainerTagException : Exception
	{
		public InvalidContainerTagException(string tag) : base("Tag " + tag + " doesn't correspond to a valid container.")
		{
		}
	}

	public GameObject cardPrefab;
	public GameObject magicWandButton;
	public GameObject undoButton;
	
	public AbstractCardContainer deckCardContainer;
	public AbstractCardContainer wastePileCardContainer;

	/// <summary>
	/// Pile i of the model is paired with element i of these lists, so their order must match the
	/// model's table and foundation pile indices.
	/// </summary>
	public List<AbstractCardContainer> tableCardContainers = new List<AbstractCardContainer>();
	public List<AbstractCardContainer> foundationCardContainers = new List<AbstractCardContainer>();

	public UpdateGameMenuPosition _gameMenu;
	public UpdateBannerOutlineSize _bannerOutline;
	public UpdateButtonContainerPosition _buttonContainer;

	/// <summary>
	/// Card artwork, looked up by sprite name for card fronts, card backs and the deck's refresh or
	/// blocked sprite. It is loaded in Awake, so it exists before any card view is created.
	/// </summary>
	private SpriteSheet _gameSprites;
	/// <summary>
	/// Replaced on each new, restarted or resumed game. All score, time, undo and pile state lives
	/// here, not in the views.
	/// </summary>
	private GameModel gameModel;
	/// <summary>
	/// Maps container tags and model container values to view containers. It is created in Start
	/// before createGame resets and fills it.
	/// </summary>
	private ContainerModelViewManager containerReferenceManager;

	/// <summary>
	/// Game clock. It starts on the first interaction (see firstMovement) and resetGame resets it
	/// rather than just stopping it.
	/// </summary>
	private Stopwatch stopWatch = new Stopwatch();
	/// <summary>
	/// These prev fields hold the stopwatch milliseconds at which the clock tick, the timed score
	/// loss and the auto-hint timer last fired; Update compares the elapsed time against them.
	/// </summary>
	private float prevCounterTime;
	private float prevScoreSubtractionTime;

	/// <summary>
	/// True while an auto hint may be shown. It is set from the hint preference and cleared while a
	/// hint is on screen, while a GUI element is open and after a win.
	/// </summary>
	private bool canShowAutoHint;
	private float prevAutoHintTime;
	/// <summary>
	/// Card views glowing as the current auto hint; ClearAutoHint turns them off and empties the
	/// list.
	/// </summary>
	private List<CardView> autoHintCards = new List<CardView>();

	/// <summary>
	/// Set by any player action. Update uses it to start the stopwatch, so the clock and the timed
	/// penalties wait for the first move.
	/// </summary>
	private bool firstMovement;
	/// <summary>
	/// When true, OnValidateCardInteraction and RestartDeck return early. It is set during hints,
	/// auto complete, open GUI elements and after a win.
	/// </summary>
	private bool _gameLocked;

	// The draw and score types the current game is played under. The options change the types
	// before they restart the deal, so the interrupted game is booked under these.
	private bool _drawThree;
	private bool _vegas;

	// Animation Control vars
	private bool _isAutoCompleteAnimating;
	/// <summary>
	/// Set before a magic wand or undo move so that CardMovementAnimation attaches the matching end
	/// callback, which clears the flag and unlocks the menu.
	/// </summary>
	private bool _isMagicWandAnimating;
	private bool _isUndoAnimating;
	/// <summary>
	/// Counts the foundation animations still running after AutoComplete; the callback that brings
	/// it to zero clears _isAutoCompleteAnimating.
	/// </summary>
	private int _autoCompleteAnimations;
	/// <summary>
	/// Number of moves in the current manual hint sequence. While it is non-zero, waste pile
	/// animations are marked as hint animations; HintDeck and CleanHintCards set it back to zero.
	/// </summary>
	private int _totalHintAnimations;

	// fields
	private bool showAutoComplete = true;
	/// <summary>
	/// Both flags make their Update blocks fire once per deal. They are re-armed when a game is
	/// created, and showAutoComplete also when an undo makes auto complete impossible again.
	/// </summary>
	private bool showEndGameMenu = true;
	/// <summary>
	/// Cards lying over the one being dragged; they are moved by the same delta on each drag update
	/// and cleared when the drag stops.
	/// </summary>
	private List<CardView> groupedDragCards = new List<CardView>();
	/// <summary>
	/// Currently selected card, or null. Deselect through SelectCards so the cards over it lose
	/// their highlight too.
	/// </summary>
	private Card selectedCard;

	/// <summary>
	/// Runs before Start, so the background and the sprite sheet are ready before any card view is
	/// built.
	/// </summary>
	void Awake()
	{
		UpdateGameBackground();
		_gameSprites = SpriteSheet.load("solitaire_cards");

		canShowAutoHint = Game.GetInstance().userPrefs.hintType.Equals (Game.HintType.AUTO_HINT);
	}

	// Use this for initialization
	void Start()
	{
		// set userQuitGame false, it indicates that the Game scene wasn't opened by the MenuScene "Continue" function
		Game.GetInstance().userPrefs.userQuitGame = false;

		// The banner is anchored at the bottom and AdjustCurrentScene is subscribed for later
		// banner metric changes, then run once for the current metrics; OnDestroy unsubscribes it.
		SmartAds.SharedInstance.SetupBannerContainerGravity(Gravity.BOTTOM);
		BannerMetricsHelper.onBannerMetricsDelegate += AdjustCurrentScene;
		
		AdjustCurrentScene();

		addListeners();

		// Hooks the clock label to GetGameTimeText by walking a fixed child path; every object on
		// that path must exist, or the chain reaches a null reference.
		GameObject.Find("UI Root").transform.FindChild("Camera").FindChild("Controller").FindChild("Time").GetComponent<ChangeLabelValueScript>().ValueChanged = GetGameTimeText;

		// Must exist before createGame, which resets and fills it.
		containerReferenceManager = new ContainerModelViewManager();
		createGame();
	}

	/// <summary>
	/// Moves the game menu and the button container clear of the banner rectangle, and shows the
	/// banner outline only when the helper reports real banner metrics. Any target left unassigned
	/// is skipped.
	/// </summary>
	void AdjustCurrentScene()
	{
		Rect bannerData = Singleton<BannerMetricsHelper>.Instance.BannerRectangle;
		
		if (_gameMenu != null)
		{
			_gameMenu.UpdatePosition(bannerData);
		}
		
		if (_buttonContainer != null)
		{
			_buttonContainer.UpdatePosition(bannerData);
		}
		
		if (Singleton<BannerMetricsHelper>.Instance.hasBannerRectMetrics)
		{
			if (_bannerOutline != null)
			{
				_bannerOutline.gameObject.SetActive(true);
				_bannerOutline.UpdateSize(bannerData);
			}
		}
		else if (_bannerOutline != null)
		{
			_bannerOutline.gameObject.SetActive(false);
		}
	}

	// actions
	private void createGame(int shuffleSeed = 0)
	{
		// Clears the won-game flag so the new game will be saved, and captures the draw and score
		// types under which it is booked later. Both reference dictionaries are reset and the
		// container map is refilled before the save is resumed or a fresh deal is made. Callers
		// that want a fresh deal must delete the save first, as resetGame does.
		Game.GetInstance().DontSave = false;
		_drawThree = Game.GetInstance().IsDrawThree();
		_vegas = Game.GetInstance().IsVegas();

		AnalyticsLog();

		// Interstitials are turned on once the win count reaches the threshold; nothing in this
		// class turns them off again.
		if (Game.GetInstance().userPrefs.gamesWon >= UserPrefs.victoriesToEnableFullscreenAds) {
			SmartAds.SharedInstance.InGameInterstitialEnabled = true;
		}

		// Old card references must be cleared before createCardReferences adds the new ones. The
		// containers are registered again because their dictionary was just cleared.
		Singleton<CardModelViewManager>.Instance.ResetCardDictionaries();
		containerReferenceManager.ResetContainerDictionaries();
		containerReferenceManager.PopulateAbstractCardContainerDictionary(tableCardContainers, foundationCardContainers,
            deckCardContainer, wastePileCardContainer);

		if (Game.GetInstance().userPrefs.firstTimePlaying) {
			Game.GetInstance().userPrefs.firstTimePlaying = false;
		}

		// resume the saved game if there is one, else start a new game
		if (Game.GetInstance().HasSavedGame())
		{
			createGameFromSaveFile();
		}
		else
		{
			createNewGame(shuffleSeed);
		}

		// create animations
		gameModel.MovementAnimation = CardMovementAnimation;
	}

	/// <summary>
	/// The loaded model already holds every pile, so a view is created for each card and placed
	/// straight into its container at index 0, in pile order, without animating yet.
	/// </summary>
	private void createGameFromSaveFile()
	{
		gameModel = Game.GetInstance().LoadGame();
		createCardReferences();

		InsertCardsInViewContainer(gameModel.WastePile.GetPile(), wastePileCardContainer, 0);
		InsertCardsInViewContainer(gameModel.Deck.GetPile(), deckCardContainer, 0);

		List<Card> list = null;
		for (int i = 0; i < gameModel.Table.Length; i++) {
			list = gameModel.Table.GetPile(i);
			InsertCardsInViewContainer(list, tableCardContainers[i], 0);
		}

		for (int i = 0; i < gameModel.Foundation.Length; i++) {
			list = gameModel.Foundation.GetPile(i);
			InsertCardsInViewContainer(list, foundationCardContainers[i], 0);
		}
		
		// The animation is deferred by 0.05 s to distributeCardsFromSavedGame; Invoke finds that
		// method by its exact name, so a rename must also change this string.
		Invoke("distributeCardsFromSavedGame", 0.05f);
	}

	/// <summary>
	/// Re-arms the same per-deal flags that createNewGame sets, then animates every container into
	/// place.
	/// </summary>
	private void distributeCardsFromSavedGame()
	{
		Array containerTypes = Enum.GetValues(typeof(CardModelParam.Containers));
		
		canShowAutoHint = Game.GetInstance().userPrefs.hintType.Equals (Game.HintType.AUTO_HINT);
		showAutoComplete = true;
		showEndGameMenu = true;
		
		// Walks every integer from 0 up to the last declared enum value and casts each one to a
		// container, so the enum's values must run without gaps from zero.
		for (int i = 0; i <= (int)containerTypes.GetValue(containerTypes.Length-1); i++) {
			AnimateContainers((CardModelParam.Containers)i);
		}
	}

	/// <summary>
	/// The score starts at 0 in standard play and at -52 in Vegas. With cumulative Vegas scoring
	/// the carried points are added, so 30 carried points start the game at -22.
	/// </summary>
	private void createNewGame(int shuffleSeed)
	{
		gameModel = new GameModel(shuffleSeed);
		createCardReferences();

		SolitaireLog.Log ("IS VEGAS: " + Game.GetInstance().IsVegas() + " " + gameModel.Score);
		if (Game.GetInstance().IsVegas()) {
			// vegas mode
			if (Game.GetInstance().userPrefs.vegasCumulative) {
				gameModel.Score = Game.GetInstance().userPrefs.vegasCumulativePoints - 52;
			} else {
				gameModel.Score = -52;
			}
        }
        else {
			gameModel.Score = 0;
		}
		
		canShowAutoHint = Game.GetInstance().userPrefs.hintType.Equals (Game.HintType.AUTO_HINT);
		showAutoComplete = true;
		showEndGameMenu = true;
		
		gameModel.Deal();

		// The model deals first; the views follow 0.05 s later in deal, which reads the dealt
		// piles.
		Invoke("deal", 0.05f);
	}

	/// <summary>
	/// Creates one view per card in every pile and registers each model and view pair. The views
	/// are parented to the object tagged Table, which must exist.
	/// </summary>
	private void createCardReferences()
	{
		GameObject table = GameObject.FindWithTag("Table");
		
		foreach (Card card in gameModel.Deck.GetPile()) {
			Singleton<CardModelViewManager>.Instance.createCardReferences(card, CreateCardViewFromModel(table, card));
		}
		foreach (Card card in gameModel.WastePile.GetPile()) {
			Singleton<CardModelViewManager>.Instance.createCardReferences(card, CreateCardViewFromModel(table, card));
		}
		for (int i = 0; i < gameModel.Table.Length; i++) {
			foreach (Card card in gameModel.Table.GetPile(i)) {
				Singleton<CardModelViewManager>.Instance.createCardReferences(card, CreateCardViewFromModel(table, card));
			}
		}
		for (int i = 0; i < gameModel.Foundation.Length; i++) {
			foreach (Card card in gameModel.Foundation.GetPile(i)) {
				Singleton<CardModelViewManager>.Instance.createCardReferences(card, CreateCardViewFromModel(table, card));
			}
		}
	}

	/// <summary>
	/// Every view gets the card-back sprite from the current preference and a front sprite named
	/// after the card: the suit in lower case, an underscore, then valueToString.
	/// </summary>
	private CardView CreateCardViewFromModel(GameObject table, Card cardModel)
	{
		// Start position (0, -10, -3) before any container animation places the card.
		float depth = -3.0f;

		GameObject go = (GameObject) Instantiate(cardPrefab);
		CardView card = go.GetComponent<CardView>();
		// Parented to the table, so localScale and localPosition below are relative to it.
		card.transform.parent = table.transform;

		// Size
		Vector3 s = Vector3.one;
		s.x = GameOptions.ADJUSTED_WIDTH_SCALE;
		s.y = GameOptions.ADJUSTED_HEIGHT_SCALE;
		card.transform.localScale = s;

		// CardBack
		Sprite spriteBack = _gameSprites.getSpriteByName("cardBkg_0" + Game.GetInstance().userPrefs.cardBackground.ToString());
		card.UpdateCardBackFace(spriteBack);
		
		// CardFront (set sprite)
		Sprite spriteFront = _gameSprites.getSpriteByName(cardModel.Suit.ToString().ToLower() + "_" + cardModel.valueToString());
		card.UpdateCardFrontFace(spriteFront);

		// CardManipulation events
		card.CardManipulationValidate = new CardView.CardManipulationEvent(OnValidateCardInteraction);
		// All five callbacks lead back to this controller; OnValidateCardInteraction decides
		// whether a press is accepted by calling MouseDownValidated.
		card.CardClick = new CardView.CardManipulationEvent(OnCardClick);
		card.CardManipulationStart = new CardView.CardManipulationEvent(OnCardDragStart);
		card.CardManipulationDelta = new CardView.CardManipulationEvent(OnCardDragUpdate);
		card.CardManipulationEnd = new CardView.CardManipulationEvent(OnCardDragStop);

		// Position
		card.transform.localPosition = new Vector3(0, -10, depth);
		card.transform.Rotate(new Vector3(0, 180, 0));

		return card;
	}

	/// <summary>
	/// Inserts the table cards row by row: each pass visits every pile and adds that pile's card at
	/// the current row index if it has one. With piles of 1, 2 and 3 cards, row 0 adds a card to
	/// each pile, row 1 skips pile 0, and row 2 adds only to pile 2.
	/// </summary>
	private void deal()
	{
		int currentPossibleTableCardIndex = 0;
		int currentTablePile = 0;

		List<Card> tablePile = null;
		// The row index is capped by the pile count, so this covers piles holding up to as many
		// cards as there are piles.
		while (currentPossibleTableCardIndex < gameModel.Table.Length) {
			tablePile = gameModel.Table.GetPile(currentTablePile);
			if (currentPossibleTableCardIndex < tablePile.Count) {
				tableCardContainers[currentTablePile].insert(Singleton<CardModelViewManager>.Instance.getViewFromModel(tablePile[currentPossibleTableCardIndex]));
			}
			// After the last pile the walk wraps back to pile 0 and moves on to the next row.
			if (currentTablePile == gameModel.Table.Length-1) {
				currentTablePile = 0;
				currentPossibleTableCardIndex++;
			} else {
				currentTablePile++;
			}
		}
		
		float animationDelayTime = 0.05f;
		// StartCoroutine runs the first pile's animation at once and then yields, so the deck
		// cards below are inserted before the coroutine reaches deckCardContainer.animate.
		StartCoroutine(AnimateWithDelay(animationDelayTime));

		for (int i = 0; i < gameModel.Deck.GetPile().Count; i++) {
			deckCardContainer.insert(Singleton<CardModelViewManager>.Instance.getViewFromModel(gameModel.Deck.GetPile()[i]));
		}
	}

	/// <summary>
	/// Animates each table pile in turn, waiting waitTime and playing a deck-to-pile sound after
	/// each one; with a waitTime of 0 there is no wait and no sound. The deck animates last.
	/// </summary>
	private IEnumerator AnimateWithDelay(float waitTime)
	{
		// table animation
		for (int i = 0; i < gameModel.Table.Length; i++) {
			AbstractCardContainer tableContainer = tableCardContainers[i];
			List<CardAnimationParams> animParams = tableCardContainers[i].getAnimationParams(new VerticalCardAnimationType());
			tableContainer.invokeAnimations(animParams);
			if (waitTime > 0) {
				yield return new WaitForSeconds(waitTime);
				PlayCardSound(CardModelParam.Containers.Deck, CardModelParam.GetTablePileEnum(i));
			}
		}		
		
		// deck animation
		deckCardContainer.animate(new DeckCardAnimationType());
	}
	
	// Update is called once per frame
	void Update()
	{
		// The stopwatch starts on the first frame after firstMovement is set, and all three timers
		// are measured from that moment. Until then the stopwatch doesn't run, so the timed checks
		// below don't advance.
		if (firstMovement && !stopWatch.IsRunning) {
			stopWatch.Start();
			prevScoreSubtractionTime = stopWatch.ElapsedMilliseconds;
			prevAutoHintTime = stopWatch.ElapsedMilliseconds;
			prevCounterTime = stopWatch.ElapsedMilliseconds;
		}

		// Timed penalty: SubtractScoreOverTime removes 2 points each time SUBTRACT_SCORE_DELAY
		// milliseconds have passed since the last penalty.
		if (stopWatch.ElapsedMilliseconds >= prevScoreSubtractionTime + GameOptions.SUBTRACT_SCORE_DELAY) {
			SubtractScoreOverTime();
			prevScoreSubtractionTime = stopWatch.ElapsedMilliseconds;
		}

		// Adds one whole second per tick. The next tick is measured from this frame's reading, so
		// time beyond 1000 ms is not carried over: a tick at 1016 ms makes the next one due at
		// 2016 ms.
		if (stopWatch.ElapsedMilliseconds >= prevCounterTime + 1000) {
			gameModel.Time += TimeSpan.FromSeconds(1);
			prevCounterTime = stopWatch.ElapsedMilliseconds;
		}

		// ShowAutoHint moves the timer base itself, so this fires again only after another full
		// delay.
		if (stopWatch.ElapsedMilliseconds >= prevAutoHintTime + GameOptions.AUTO_HINT_DELAY && canShowAutoHint) {
			ShowAutoHint();
		}

		// restart deck sprite
		if (!gameModel.CanRestartDeck()) {
			// The deck sprite shows whether the model allows another deck restart.
			this.deckCardContainer.gameObject.GetComponent<SpriteRenderer>().sprite = _gameSprites.getSpriteByName("game_dealDeck_blocked");
		} else {
			this.deckCardContainer.gameObject.GetComponent<SpriteRenderer>().sprite = _gameSprites.getSpriteByName("game_dealDeck_refresh");
		}
		
		// menu buttons
		if (gameModel.Table.GetFlippedCards().Count > 0) {
			// The magic wand is enabled while Table.GetFlippedCards() returns any card, and undo
			// while the undo stack is non-empty.
			this.magicWandButton.GetComponent<UIButton>().isEnabled = true;
		} else {
			this.magicWandButton.GetComponent<UIButton>().isEnabled = false;
		}
		
		if (gameModel.UndoStack.Count > 0) {
			this.undoButton.GetComponent<UIButton>().isEnabled = true;
		} else {
			this.undoButton.GetComponent<UIButton>().isEnabled = false;
		}

		// show end game dialog
		if (gameModel.IsEndGame() && showEndGameMenu && !_isAutoCompleteAnimating) {
			// Handled once per deal and only after any auto complete animation has finished. This
			// block stops input, hints and the clock, marks the game so it is not saved, adds the
			// time bonus, books the win and dispatches the end-game menu.
			SmartAds.SharedInstance.DealEndGame();
			Game.GetInstance().DontSave = true;
			showEndGameMenu = false;
			showAutoComplete = false;
			ClearAutoHint();
			canShowAutoHint = false;
			firstMovement = false;
			_gameLocked = true;
			stopWatch.Stop();
			
			// The bonus is added before the statistics and the cumulative points are taken, so
			// both include it.
			AddTimeBonusScore();
			if (Game.GetInstance().IsVegas() && Game.GetInstance().userPrefs.vegasCumulative) {
				Game.GetInstance().userPrefs.vegasCumulativePoints = gameModel.Score;
			}

			// Ad events pause for 2.5 s when the rate-app popup will show; the popup itself opens
			// after 0.5 s.
			if (Singleton<SolitairePlugins>.Instance.WillShowRateApp()) {
				SmartAds.SharedInstance.Pause();
				Invoke("ResumeSmartAdEvents", 2.5f);
			}
            Invoke("ShowReviewPopup", 0.5f);
            
			// gamesWon counts wins of both draw types; the per-type counts are updated in
			// UpdateUserPrefs.
			Game.GetInstance().userPrefs.gamesWon++;
			EndGameSingleStats endGameStats = UpdateUserPrefs();
			UpdateLeaderboards();
			
			Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("show_endgame_menu", endGameStats);
			Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("unlock_menu_ingame");

			// save preferences
			Game.GetInstance().SavePreferences();
		}
		
		// show auto complete button/dialog
		if (gameModel.CanAutoComplete() && showAutoComplete) {
			// Offered once per arming. The full dialog appears normally; only the button appears
			// if the player has already cancelled auto complete in this game.
			showAutoComplete = false;
			
			if (gameModel.PlayerCanceledAutoComplete) {
				Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("show_auto_complete_button");
			} else {
				Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("show_auto_complete");
			}
		}
	}

    private void ShowReviewPopup()
    {
        Singleton<SolitairePlugins>.Instance.ShowRateAppPopup();
    }

	/// <summary>
	/// Invoked by name from the end-game block to reverse the earlier Pause.
	/// </summary>
	private void ResumeSmartAdEvents()
	{
		SmartAds.SharedInstance.Resume();
	}

	/// <summary>
	/// Stores the cumulative Vegas points and detaches the banner and dispatcher handlers so they
	/// no longer call into this object. It then clears the model and view links and the model's
	/// animation events, and saves the game or, after a win, deletes the save.
	/// </summary>
	void OnDestroy()
	{
		if (Game.GetInstance().IsVegas() && Game.GetInstance().userPrefs.vegasCumulative) {
			Game.GetInstance().userPrefs.vegasCumulativePoints = gameModel.Score;
		}

		BannerMetricsHelper.onBannerMetricsDelegate -= AdjustCurrentScene;
		removeListeners();

		// reset card view<->model references
		Singleton<CardModelViewManager>.Instance.ResetCardDictionaries();
		// reset animation events
		gameModel.ClearAnimationEvents();

		// save preferences and save file - dont save if game has already been won
		if (!Game.GetInstance().DontSave) {
			Game.GetInstance().SaveGame(gameModel);
		} else {
			Game.GetInstance().DeleteSavedGame();
		}

		// set current game time, when continuing a game, this time will be applied to the stopwatch
		Game.GetInstance().userPrefs.currentGameTime = gameModel.Time;
		Game.GetInstance ().SavePreferences ();
		
		SolitaireLog.Log (Game.GetInstance().ReadSaveFile());
		SolitaireLog.Log (Game.GetInstance().ReadPreferences());
	}
	
	/// <summary>
	/// Runs the same save step as OnDestroy whether the app is pausing or resuming, since
	/// pauseStatus is not checked.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		// save preferences and save file - dont save if game has already been won
		if (!Game.GetInstance().DontSave) {
			Game.GetInstance().SaveGame(gameModel);
		} else {
			Game.GetInstance().DeleteSavedGame();
		}

		// set current game time, when continuing a game, this time will be applied to the stopwatch
		Game.GetInstance().userPrefs.currentGameTime = gameModel.Time;
		Game.GetInstance ().SavePreferences ();
		
		SolitaireLog.Log (Game.GetInstance().ReadSaveFile());
		SolitaireLog.Log (Game.GetInstance().ReadPreferences());
	}

	/// <summary>
	/// Handles start_new_game. The event data is a bool that tells whether the unfinished game
	/// counts as lost.
	/// </summary>
	private void startNewGame(Renvarix.IEvent evnt) 
	{
		if (Game.GetInstance().IsVegas() && Game.GetInstance().userPrefs.vegasCumulative) {
			Game.GetInstance().userPrefs.vegasCumulativePoints = gameModel.Score;
		}

		bool currentGameLost = (bool)((Renvarix.Event)evnt).data;
		// resetGame deletes the save before createGame runs, so createGame deals fresh instead of
		// resuming; the shuffle seed defaults to 0.
		resetGame(currentGameLost);
		createGame();
	}

	private void restartGame(Renvarix.IEvent evnt) 
	{
		if (_vegas && Game.GetInstance().userPrefs.vegasCumulative) {
			Game.GetInstance().userPrefs.vegasCumulativePoints = gameModel.Score;
		}

		bool currentGameLost = (bool)((Renvarix.Event)evnt).data;
		resetGame(currentGameLost);
		// Passes the current model's ShuffleSeed so the same deal is replayed; gameModel is still
		// the old model when the seed is read.
		createGame(gameModel.ShuffleSeed);
	}

	/// <summary>
	/// Books a loss under the draw type the game was played with and ends that type's winning
	/// streak. It then deletes the save, clears hint, drag and clock state, drops both reference
	/// dictionaries and destroys every card view.
	/// </summary>
	private void resetGame(bool currentGameLost)
	{
		if (currentGameLost) {
			if (_drawThree) {
				Game.GetInstance().userPrefs.DrawThreeStatistics.GamesLost++;
				Game.GetInstance().userPrefs.DrawThreeStatistics.CurrentWinningStreak = 0;
				SolitaireLog.Log ("resetGame - RESET WINNING STREAK");
			} else {
				Game.GetInstance().userPrefs.DrawOneStatistics.GamesLost++;
				Game.GetInstance().userPrefs.DrawOneStatistics.CurrentWinningStreak = 0;
				SolitaireLog.Log ("resetGame - RESET WINNING STREAK");
			}
		}

		// remove saved game
		Game.GetInstance().DeleteSavedGame();

		groupedDragCards.Clear();
		autoHintCards.Clear();

		firstMovement = false;
		_gameLocked = false;

		// Reset sets the elapsed time back to zero, so the next game's timers start from 0.
		stopWatch.Reset();

		containerReferenceManager.ResetContainerDictionaries();
		// remove delegates from old cards, reset dictionaries 
		Singleton<CardModelViewManager>.Instance.ResetCardDictionaries();

		// remove instances of cards from previous match
		Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("hide_auto_complete_button");
		// Every card view is taken out of each view container and destroyed after a short delay.
		foreach (AbstractCardContainer container in this.tableCardContainers) {
			removeAllCardsFromContainer(container);
		}
		foreach (AbstractCardContainer container in this.foundationCardContainers){
			removeAllCardsFromContainer(container);
		}
		removeAllCardsFromContainer(deckCardContainer);
		removeAllCardsFromContainer(wastePileCardContainer);
	}

	private void removeAllCardsFromContainer(AbstractCardContainer container)
	{
		// The count is read once because removeLast shrinks cards on each pass.
		int cardsCountInContainer = container.cards.Count;
		CardView card;
		for (int i = 0; i < cardsCountInContainer; i++) {
			card = container.removeLast();
			// Destruction waits 0.15 s; the view has already been taken out of its container.
			Destroy(card.gameObject, 0.15f);
		}
	}

	/// <summary>
	/// Deck tap. It drops any selection, asks the model for the restart move and stops on null.
	/// Otherwise it applies the standard-score reset penalty, records an undo entry with score 0,
	/// so undoing never refunds the penalty, and moves the cards.
	/// </summary>
	public void RestartDeck()
	{
		if (_gameLocked) return;

		if (selectedCard != null) {
			SelectCards(selectedCard, false);
		}

		CardModelParam cardModelParam = gameModel.RestartDeck();

		if (cardModelParam == null) {
			return;
		}

		SmartAds.SharedInstance.RegisterEventAndTryToShow();
		
		// card Model param here is with IsFlipped set
		SolitaireLog.Log (cardModelParam);

		SolitaireLog.Log (new CardModelParam(cardModelParam, true));

		GetComponent<AudioController>().PlayCardDragSound();

		if (!Game.GetInstance().IsVegas()) {
			if (Game.GetInstance().IsDrawThree()) {
				// Draw 3 costs 20 per reset when DeckResetCount, as the model reports it after
				// RestartDeck, is 3 or more.
				if (gameModel.DeckResetCount >= 3)
				{
					gameModel.Score -= 20;
					gameModel.AddUndoActionToStack(cardModelParam, 0);
				}
				else
				{
					gameModel.AddUndoActionToStack(cardModelParam, 0);
				}
		    }
		    else
            {
                // draw 1
				gameModel.Score -= 100;
				// Draw 1 costs 100 per reset. Vegas games pay no reset penalty here.
				gameModel.AddUndoActionToStack(cardModelParam, 0);
			}
		} else {
			gameModel.AddUndoActionToStack(cardModelParam, 0);
		}
		
		gameModel.MoveCard(cardModelParam);
	}
	
	// Menu Action
	private void Hint(Renvarix.IEvent evnt)
	{
		// Plays every relevant move in sequence as glowing clones; each hint costs 2 points and
		// locks input until the sequence ends. With no moves, it glows the deck instead, provided
		// the waste pile has cards and the deck can restart.
		List<CardModelParam> moveList = gameModel.FindAllRelevantMoves();
		if (moveList != null && moveList.Count > 0) {
			_gameLocked = true;

			ClearAutoHint(null);
			Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("lock_menu_ingame");

			canShowAutoHint = false;
			firstMovement = true;
			gameModel.Score -= 2;

			// check animation
			_totalHintAnimations = moveList.Count;
			// _totalHintAnimations is set before HintAnimation, so the first update_hint_moves
			// event reports the full count.
			HintAnimation(moveList);
		} 
		else {
			// works with deck
			List<Card> wasteCards = gameModel.GetContainer(CardModelParam.Containers.WastePile);
			if (wasteCards != null && wasteCards.Count > 0 && gameModel.CanRestartDeck()) {
				_gameLocked = true;

				ClearAutoHint(null);
				Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("lock_menu_ingame");

				canShowAutoHint = false;
				firstMovement = true;
				gameModel.Score -= 2;

				((DeckContainer)deckCardContainer).ShowContainerGlow();
				Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("update_hint_moves");

				// HintDeck ends the deck hint after TIME_HINT_ANIMATION seconds.
				StartCoroutine(HintDeck());
			}
		}
	}

	/// <summary>
	/// Ends a deck hint the same way CleanHintCards ends a move hint: it unlocks input and the
	/// menu, sets the hint count to zero and restarts the auto-hint timer.
	/// </summary>
	private IEnumerator HintDeck()
	{
		yield return new WaitForSeconds(GameOptions.TIME_HINT_ANIMATION);
		
		((DeckContainer)deckCardContainer).HideContainerGlow();
		
		_gameLocked = false;
		_totalHintAnimations = 0;
		prevAutoHintTime = stopWatch.ElapsedMilliseconds;
		canShowAutoHint = Game.GetInstance().userPrefs.hintType.Equals (Game.HintType.AUTO_HINT);
		Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("unlock_menu_ingame");
	}

	// Menu Action
	private void Undo(Renvarix.IEvent evnt)
	{
		// Takes the most recent entry off the end of the undo list and reverses its move through
		// MoveCard with the second argument set to true.
		if (gameModel.UndoStack.Count == 0) return;  
		
		foreach (GameModel.UndoObject obj in gameModel.UndoStack) 
		{
			SolitaireLog.Log(obj.CardModelParam);
		}
		
		ClearAutoHint(null);
		_isUndoAnimating = true;
		firstMovement = true;
		
		GameModel.UndoObject undo = gameModel.UndoStack[gameModel.UndoStack.Count-1];
		gameModel.UndoStack.Remove(undo);
		
		// card being affected stays on top of other cards
		// move card
		gameModel.Score += undo.Score;

		// Undo entries store the negated score of the move, so adding undo.Score reverses it. A
		// foundation move worth +10 was stored as -10, so undoing it takes 10 away, and standard
		// scoring then takes 2 more.
		List<Card> movingCards = undo.CardModelParam.CardPile;
		BringCardsToFront(movingCards);
		// The cards are pulled 3 z-units forward so they draw above the others while they animate
		// back.
		gameModel.MoveCard(undo.CardModelParam, true);
		
		gameModel.UndoUsed = true;
		
		// reduce score on undo move
		if (!Game.GetInstance().IsVegas()) {
			gameModel.Score -= 2;
		}
		// If the undo made auto complete impossible, the button is hidden and the Update prompt is
		// re-armed for later.
		if (!gameModel.CanAutoComplete() && GameObject.Find("AutoCompleteBtn") != null) {
			GameObject.Find("AutoCompleteBtn").SetActive(false);
			showAutoComplete = true;
		}
	}
	
	// Menu Action
	private void MagicWand(Renvarix.IEvent evnt)
	{
		// Each magic wand move costs 250 points and one minute of game time. Its undo entry has
		// score 0, so undoing it keeps both penalties. A null move shows the no-moves popup
		// instead.
		try {
			CardModelParam magicWandMove = gameModel.MagicWand();

			// null means there are no moves left
			if (magicWandMove != null)
			{
				ClearAutoHint(null);
				Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("lock_menu_ingame");
				_isMagicWandAnimating = true;
				firstMovement = true;
				gameModel.Score -= 250;
				gameModel.Time += TimeSpan.FromMinutes(1);
				
				List<Card> movingCards = magicWandMove.CardPile;
				BringCardsToFront(movingCards);
				gameModel.MoveCard(magicWandMove);
				gameModel.AddUndoActionToStack(magicWandMove, 0);
			} else {
				Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("show_no_magic_wand_moves_popup");
			}
		}
		catch (CardNotFoundException err)
		{
			// A CardNotFoundException from the model is logged here and not rethrown.
			SolitaireLog.Log ("MAGIC WAND ERROR: " + err.Message);
		}
	}
	
	// Menu Action
	private void AutoComplete(Renvarix.IEvent evnt)
	{
		_gameLocked = true;
		Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("lock_menu_ingame");
		
		// While this flag is set, CardMovementAnimation updates the view containers but skips
		// animating them, and AnimateContainers uses the 0.3 pile animation for foundations.
		_isAutoCompleteAnimating = true;
		
		ClearAutoHint(null);
		canShowAutoHint = false;
		firstMovement = true;
		
		// for each move returned, score it as a played card and add it to the Undo Stack
		List<CardModelParam> autoCompleteList = gameModel.AutoComplete();
		// Each returned move gets its score from UpdateScore, and the negated amount is stored as
		// its undo value.
		foreach (CardModelParam autoCompleteCard in autoCompleteList) {
			gameModel.AddUndoActionToStack(autoCompleteCard, -1 * UpdateScore(autoCompleteCard));
		}
		
		// One count per foundation pile. AutoCompleteAnimationEnded counts down and clears
		// _isAutoCompleteAnimating at zero, which lets Update show the end game.
		_autoCompleteAnimations = 4;
		AnimateContainers(CardModelParam.Containers.FoundationPile1, AutoCompleteAnimationEnded);
		AnimateContainers(CardModelParam.Containers.FoundationPile2, AutoCompleteAnimationEnded);
		AnimateContainers(CardModelParam.Containers.FoundationPile3, AutoCompleteAnimationEnded);
		AnimateContainers(CardModelParam.Containers.FoundationPile4, AutoCompleteAnimationEnded);
	}

	/**
	 *  CardViewManipulation Events - Game Events
	 */ 

	private void OnValidateCardInteraction(CardView cardView, Vector3 pos)
	{
		// Accepts a press on a table card whose Flipped flag is false, on any deck or foundation
		// card, or on the top waste card; anything else is ignored. Any press while the game is
		// unlocked starts the clock and clears the auto hint.
		if (_gameLocked) return;
		bool canInteract = false;
		Card cardModel = Singleton<CardModelViewManager>.Instance.getModelFromView(cardView);
		CardModelParam.Containers container = gameModel.GetContainer(cardModel);
		
		firstMovement = true;
		ClearAutoHint(null);
		
		// validate cards
		if (CardModelParam.IsTable(container) && !cardModel.Flipped) {
			canInteract = true;
		} 
		else if (container.Equals(CardModelParam.Containers.Deck)) {
			canInteract = true;
		} 
		else if (CardModelParam.IsFoundation(container)) {
			canInteract = true;
		} 
		else if (container.Equals(CardModelParam.Containers.WastePile) && gameModel.WastePile.Count > 0 && gameModel.WastePile.GetTopCard() == cardModel) {
			canInteract = true;
		}
		
		if (canInteract) {
			cardView.MouseDownValidated();
		}
	}
	
	/// <summary>
	/// Container tap with a card selected; it is ignored when the tap also hits a card. A move is
	/// attempted only onto an empty container, and the selection is dropped afterwards either way.
	/// </summary>
	private void OnContainerClick(AbstractCardContainer container, Vector3 pos)
    {
		if (RaycastHitsCard(pos) || selectedCard == null) return;

		SmartAds.SharedInstance.RegisterEventAndTryToShow();

		CardModelParam.Containers containerModel = GetContainerFromTag(container.tag);
		if (gameModel.GetContainer(containerModel).Count == 0)
        {
			CardModelParam movedCard = gameModel.TryAndMove(selectedCard, gameModel.GetContainer(selectedCard), containerModel);
			if (movedCard != null)
            {
				gameModel.MoveCard(movedCard);
				gameModel.AddUndoActionToStack(movedCard, -1 * UpdateScore(movedCard));
			}
		}

		SelectCards(selectedCard, false);
	}

	/// <summary>
	/// With move-on-click on, a tap moves the card to the place the model suggests; with it off,
	/// only deck taps do. If a non-deck card has no move, it and the cards over it play the
	/// invalid-move effect.
	/// </summary>
	private void OnCardClick(CardView cardView, Vector3 pos)
	{
		Card cardModel = Singleton<CardModelViewManager>.Instance.getModelFromView(cardView);
		CardModelParam.Containers container = gameModel.GetContainer(cardModel);
		
		if (Game.GetInstance().userPrefs.moveOnClick || 
			(!Game.GetInstance().userPrefs.moveOnClick && container.Equals(CardModelParam.Containers.Deck))) {
			SmartAds.SharedInstance.RegisterEventAndTryToShow();
		
			CardModelParam cardModelParam = gameModel.FindPossibleMove(cardModel, container);
			
			// no foundation or any other place to go
			if (cardModelParam == null && !container.Equals(CardModelParam.Containers.Deck)) {
				// animate cards over
				CardView card = null;
				foreach (Card cardOver in gameModel.GetCardsOver(cardModel, container)) {
					card = Singleton<CardModelViewManager>.Instance.getViewFromModel(cardOver);
					card.InvalidMove();
				}
				return;
			} else if (cardModelParam == null) {
				return;
			}
			
			// card being affected stays on top of other cards
			// move card
			List<Card> movingCards = cardModelParam.CardPile;
			BringCardsToFront(movingCards);
			gameModel.MoveCard(cardModelParam);
			// Score must be computed after move
			gameModel.AddUndoActionToStack(cardModelParam, -1 * UpdateScore(cardModelParam));
		}
	}

	/**
	 *  Mouse and Raycasting Game Events
	 */ 

	private bool RaycastHitsCard(Vector3 pos)
	{
		// Casts 10 units along +z from the given point, and the mask selects physics layer 9 only.
		Ray ray = new Ray(pos, Vector3.forward);
		RaycastHit hit;
		var mask = 1 << 9;
		return Physics.Raycast(ray, out hit, 10, mask);
	}

	private bool RaycastHitsContainer(Vector3 pos)
	{
		Ray ray = new Ray(pos, Vector3.forward);
		RaycastHit hit;
		var mask = 1 << 8;
		// Draws the test ray in the editor for 100 seconds; it has no effect on the result.
		UnityEngine.Debug.DrawRay (pos, Vector3.forward, Color.green, 100);
		return Physics.Raycast(ray, out hit, 10, mask);
	}

	/// <summary>
	/// Returns the tag of the first layer-8 collider hit, or null when nothing is hit.
	/// </summary>
	private string GetContainerTag(Vector3 pos)
	{
		Ray ray = new Ray(pos, Vector3.forward);
		RaycastHit hit;
		var mask = 1 << 8;
		if (Physics.Raycast(ray, out hit, 10, mask)) {
			return hit.transform.tag;
		}
		return null;
	}

	/// <summary>
	/// A click that hits neither layer 8 nor layer 9 clears the selection. The ray starts at z -3,
	/// whatever the camera depth.
	/// </summary>
	private void OnClick()
	{
		Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector3 pos = new Vector3(point.x, point.y, -3f);
		if (!RaycastHitsCard(pos) && !RaycastHitsContainer(pos) && selectedCard != null) {
			SelectCards(selectedCard, false);
		}
	}

	/// <summary>
	/// Sets or clears the selection highlight on a card and on every card lying over it, and
	/// records or clears selectedCard to match.
	/// </summary>
	private void SelectCards(Card cardModel, bool selected)
	{
		CardView card = Singleton<CardModelViewManager>.Instance.getViewFromModel(cardModel);
		CardModelParam.Containers container = gameModel.GetContainer(cardModel);
		card.IsSelected = selected;

		CardView cardOver = null;
		foreach (Card cardOverModel in gameModel.GetCardsOver(cardModel, container)) {
			cardOver = Singleton<CardModelViewManager>.Instance.getViewFromModel(cardOverModel);
			if (cardOver != card) {
				cardOver.IsSelected = selected;
			}
		}

		if (selected) {
			selectedCard = cardModel;
		} else {
			selectedCard = null;
		}
	}

	/// <summary>
	/// Starting a drag drops any selection, and deck cards don't drag. The dragged card and every
	/// card over it move 3 z-units forward; all but the dragged card are collected for
	/// OnCardDragUpdate.
	/// </summary>
	private void OnCardDragStart(CardView cardView, Vector3 pos)
	{
		if (selectedCard != null) {
			SelectCards(selectedCard, false);
		}
		
		Card cardModel = Singleton<CardModelViewManager>.Instance.getModelFromView(cardView);
		CardModelParam.Containers container = gameModel.GetContainer(cardModel);
		
		if (container.Equals(CardModelParam.Containers.Deck)) {
			return;
		}
		
		cardView.IsDragging = true;
		
		CardView cardOver = null;
		foreach (Card cardOverModel in gameModel.GetCardsOver(cardModel, container)) {
			cardOver = Singleton<CardModelViewManager>.Instance.getViewFromModel(cardOverModel);

			if (cardOver != cardView) {
				groupedDragCards.Add(cardOver);
			}

			cardOver.transform.localPosition = new Vector3(cardOver.transform.localPosition.x, cardOver.transform.localPosition.y, cardOver.transform.localPosition.z - 3.0f);
		}
	}
	
	/// <summary>
	/// Moves only the collected cards by this frame's delta; the dragged view itself is not in the
	/// list.
	/// </summary>
	private void OnCardDragUpdate(CardView cardView, Vector3 deltaPos)
	{
		for (int i = 0; i < groupedDragCards.Count; i++) {
			groupedDragCards[i].transform.position = groupedDragCards[i].transform.position + deltaPos;
		}
	}
	
	/// <summary>
	/// The card's current container is looked up before any move. A ray from the drop point against
	/// layer 8 picks the target, whose tag must map to a container or GetContainerFromTag throws.
	/// An illegal move or a miss re-animates the source pile so the cards go back.
	/// </summary>
	private void OnCardDragStop(CardView cardView, Vector3 pos)
	{
		GetComponent<AudioController>().StopCardDragSound();
		groupedDragCards.Clear();
		
		Ray ray = new Ray(pos, Vector3.forward);
		RaycastHit hit;
		var mask = 1 << 8;
		
		Card cardModel = Singleton<CardModelViewManager>.Instance.getModelFromView(cardView);
		CardModelParam.Containers origContainer = gameModel.GetContainer(cardModel);

		if (Physics.Raycast(ray, out hit, 10, mask)) {
			CardModelParam.Containers containerModel = GetContainerFromTag(hit.collider.tag);
			
			CardModelParam cardModelParam = gameModel.TryAndMove(cardModel, origContainer, containerModel);
			if (cardModelParam == null) {
				// animate cards
				AnimateContainers(origContainer);
   
				// Each outcome registers one ad event; the failed-move path returns right after
				// registering its own.
				SmartAds.SharedInstance.RegisterEventAndTryToShow();
				return;
			}
			
			// move card
			gameModel.MoveCard(cardModelParam);
			// Score must be computed after move
			gameModel.AddUndoActionToStack(cardModelParam, -1 * UpdateScore(cardModelParam));
		} else {
			AnimateContainers(origContainer);
		}
		
		SmartAds.SharedInstance.RegisterEventAndTryToShow();
	}

	/// <summary>
	/// Every listener added here has a matching dropListener in removeListeners, and the two lists
	/// must stay in step.
	/// </summary>
	private void addListeners()
	{
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("gui_element_opened", DisableGameInteraction);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("gui_element_closed", EnableGameInteraction);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener ("start_new_game", startNewGame);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener ("restart_game", restartGame);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("show_hint", Hint);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("undo_action", Undo);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("magic_wand", MagicWand);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("do_auto_complete", AutoComplete);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("clear_auto_hint", ClearAutoHint);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("auto_complete_cancelled", AutoCompleteCancelled);
	}

	private void removeListeners()
	{
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("gui_element_opened", DisableGameInteraction);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("gui_element_closed", EnableGameInteraction);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener ("start_new_game", startNewGame);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener ("restart_game", restartGame);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("show_hint", Hint);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("undo_action", Undo);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("magic_wand", MagicWand);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("do_auto_complete", AutoComplete);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("clear_auto_hint", ClearAutoHint);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("auto_complete_cancelled", AutoCompleteCancelled);
	}

	/// <summary>
	/// Handles one model move. It moves the card views out of the source and into the destination
	/// at the model's index, and picks an end callback for magic wand or undo moves. It then plays
	/// a sound and animates both piles, or the single pile when source and destination match;
	/// during auto complete only the containers are updated.
	/// </summary>
	private void CardMovementAnimation(CardModelParam cardModelParam)
	{
		AbstractCardContainer source = containerReferenceManager.getViewFromModel(cardModelParam.Source);
		AbstractCardContainer destination = containerReferenceManager.getViewFromModel(cardModelParam.Destination);
		
		UpdateViewContainers(cardModelParam.CardPile, source, destination, cardModelParam.DestinationCardIndex);
		
		AbstractCardContainer.CardGroupAnimationCompleteEvent animationEndEvent = null;
		if (_isMagicWandAnimating) {
			animationEndEvent = MagicWandAnimationEnded;
		} else if (_isUndoAnimating) {
			animationEndEvent = UndoAnimationEnded;
		}
		
		// Set Sound (in AnimationController)
		PlayCardSound(cardModelParam.Source, cardModelParam.Destination);

		// animate cards
		if (!_isAutoCompleteAnimating) {
			if (cardModelParam.Source.Equals (cardModelParam.Destination)) {
				AnimateContainers(cardModelParam.Destination, animationEndEvent, cardModelParam);
			} else {		
				AnimateContainers(cardModelParam.Source, null);
				AnimateContainers(cardModelParam.Destination, animationEndEvent, cardModelParam);
			}
		}
	}

	/// <summary>
	/// Shows one hint move as clones and chains the rest. The first move is taken off the list, the
	/// remaining and total counts are dispatched, and the clones glow in the destination.
	/// CleanHintCards then runs at the end of the animation with the shortened list.
	/// </summary>
	private void HintAnimation(List<CardModelParam> moveList)
	{
		CardModelParam hintMove = moveList[0];
		moveList.Remove(hintMove);
		// Sent as {remaining, total}; with 3 moves, the first call sends {2, 3}.
		int[] updateMoves = {moveList.Count, _totalHintAnimations};
		Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("update_hint_moves", updateMoves);
		
		AbstractCardContainer destination = containerReferenceManager.getViewFromModel(hintMove.Destination);
		List<Card> movingCardModels = hintMove.CardPile;

		// A hint from the deck shows a single card: cards are removed from the end until one is
		// left. This edits the move's own CardPile.
		if (hintMove.Source == CardModelParam.Containers.Deck && movingCardModels.Count > 1) {
			int size = movingCardModels.Count-1;
			for (int i = size; i > 0; i--) {
				movingCardModels.RemoveAt(i);
				if (movingCardModels.Count == 1) break;
			}
		}
		
		// add card to destination container at given cardIndex temporarily - will be removed at CleanHintCards()
		List<CardView> cardClones = CloneCardsToViewContainer(movingCardModels, destination, hintMove.DestinationCardIndex);
		// The clones sit 3 z-units in front of the real cards.
		foreach (CardView cardView in cardClones) {
			Vector3 newPos = cardView.transform.localPosition;
			newPos.z -= 3.0f;
			cardView.transform.localPosition = newPos;
		}
		
		object[] paramsAndClones = {moveList, cardClones};
		AnimateContainers(hintMove.Destination, CleanHintCards, paramsAndClones);
	}
	
	// convert card models to card views, insert them in the origin and destination containers
	private void UpdateViewContainers(List<Card> cardPile, AbstractCardContainer source, AbstractCardContainer destination, int destinationCardIndex)
	{
		// The same view objects are moved between containers; none are created or destroyed.
		RemoveCardsFromViewContainer(cardPile, source);
		InsertCardsInViewContainer(cardPile, destination, destinationCardIndex);
	}
	
	// for the view containers, this will only reposition the cards of AbstractCardContainer given the animation
	private void AnimateContainers(CardModelParam.Containers container, AbstractCardContainer.CardGroupAnimationCompleteEvent func = null, object data = null)
	{
		// Table piles use the vertical layout and foundations the pile layout, with the 0.3
		// parameter during auto complete; the deck and waste pile use their own animate methods.
		// Any other container value does nothing.
		if (CardModelParam.IsTable(container)) {
			int index = CardModelParam.GetTablePileIndex(container);
			List<CardAnimationParams> animParams = tableCardContainers[index].getAnimationParams(new VerticalCardAnimationType());
			tableCardContainers[index].invokeAnimations(animParams, func, data);
		} else if (CardModelParam.IsFoundation(container)) {
			int index = CardModelParam.GetFoundationPileIndex(container);
			List<CardAnimationParams> animParams;
			if (_isAutoCompleteAnimating) {
				animParams = foundationCardContainers[index].getAnimationParams(new PileCardAnimationType(0.3f));
			} else {
				animParams = foundationCardContainers[index].getAnimationParams(new PileCardAnimationType());
			}
			
			foundationCardContainers[index].invokeAnimations(animParams, func, data);
		} else if (container.Equals (CardModelParam.Containers.Deck)) {
			deckCardContainer.animate(new DeckCardAnimationType(), func, data);
		} else if (container.Equals (CardModelParam.Containers.WastePile)) {
			Show3CardAnimationType anim = new Show3CardAnimationType();
			// Marks the waste layout as a hint animation while a manual hint sequence is running.
			if (_totalHintAnimations > 0) {
				anim.IsAnimatingHint = true;
			}
			wastePileCardContainer.animate(anim, func, data);
		}
	}

	/**
	 * UI Text info
	 */
	public string GetScoreText()
	{
		return gameModel.Score.ToString();
	}

	public string GetNumberOfMovementsText()
	{
		return gameModel.NumberOfMovements.ToString();
	}

	public string GetGameTimeText()
	{
		// Minutes are the floored total and can exceed 59: 75 minutes and 5 seconds gives "75:05".
		return Convert.ToInt32(Math.Floor(gameModel.Time.TotalMinutes)).ToString("00") + ":" + gameModel.Time.Seconds.ToString("00");
	}

	// called when game ends
	private EndGameSingleStats UpdateUserPrefs()
	{
		// Books a win for the draw type currently set in Game, updates the time and move records,
		// checks for a new best score and extends the winning streak. It returns the score, the
		// best score and the new-best flag for the end-game menu.
		GameStatistics.Score gameScore, bestScore;
		bool isNewBest = false;
		GameStatistics stats;

		if (Game.GetInstance().IsDrawThree()) {
			stats = Game.GetInstance().userPrefs.DrawThreeStatistics;
		} else {
			stats = Game.GetInstance().userPrefs.DrawOneStatistics;
		}
		stats.GamesWon++;

		if (!gameModel.MagicWandUsed) {
			stats.WinsWithoutMagicWand++;
		}

		if (!gameModel.UndoUsed) {
			stats.WinsWithoutUndo++;
		}

		// Records change only on a strictly shorter or longer time, and on strictly fewer or more
		// moves.
		if (stats.ShortestWinningTime.Ticks > gameModel.Time.Ticks) {
			stats.ShortestWinningTime = gameModel.Time;
		}
		
		if (stats.LongestWinningTime.Ticks < gameModel.Time.Ticks) {
			stats.LongestWinningTime = gameModel.Time;
		}

		// Every winning time is also appended to this list.
		stats.GameTimeList.Add(gameModel.Time);
		
		if (stats.FewestWinningMoves > gameModel.NumberOfMovements) {
			stats.FewestWinningMoves = gameModel.NumberOfMovements;
		}

		if (stats.MostWinningMoves < gameModel.NumberOfMovements) {
			stats.MostWinningMoves = gameModel.NumberOfMovements;
		}

		gameScore = new GameStatistics.Score(gameModel.Score, gameModel.NumberOfMovements, gameModel.Time);
		if (Game.GetInstance().IsVegas()) {
			// It is a vegas game
			bestScore = stats.BestVegasScore;
			// A new best needs a strictly higher score; a tie keeps the old record and leaves
			// isNewBest false.
			if (bestScore.score < gameScore.score)
			{
				// NEW BEST
				isNewBest = true;
				bestScore = gameScore;
				stats.SetBestVegasScore(gameModel.Score, gameModel.NumberOfMovements, gameModel.Time);
			}
			if (Game.GetInstance().userPrefs.vegasCumulative) {
				Game.GetInstance().userPrefs.vegasCumulativePoints = gameModel.Score;
			}
		} else {
			// It is a standard game
			bestScore = stats.BestStandardScore;
			if (bestScore.score < gameScore.score)
			{
				// NEW BEST
				isNewBest = true;
				bestScore = gameScore;
				stats.SetBestStandardScore(gameModel.Score, gameModel.NumberOfMovements, gameModel.Time);
			}
		}

		// SAVE WINNING STREAKS
		stats.CurrentWinningStreak++;
		// The longest streak follows the current one whenever the current streak passes it.
		if (stats.CurrentWinningStreak > stats.LongestWinningStreak) {
			stats.LongestWinningStreak = stats.CurrentWinningStreak;
		}

		return new EndGameSingleStats(gameScore, bestScore, isNewBest);
	}

	/// <summary>
	/// Reports the standard best scores and win counts for each draw type, both longest streaks to
	/// the same streak board, and the cumulative Vegas points. Vegas best scores are not reported
	/// here.
	/// </summary>
	private void UpdateLeaderboards()
	{
		GameStatistics drawThree = Game.GetInstance().userPrefs.DrawThreeStatistics;
		GameStatistics drawOne = Game.GetInstance().userPrefs.DrawOneStatistics;

		// Highest Score
		Singleton<GameServices>.Instance.ReportScore(LeaderBoardsUtil.DRAW_1_BEST_SCORE_ID, drawOne.BestStandardScore.score);
		Singleton<GameServices>.Instance.ReportScore(LeaderBoardsUtil.DRAW_1_VICTORIES_ID, drawOne.GamesWon);
		Singleton<GameServices>.Instance.ReportScore(LeaderBoardsUtil.DRAW_3_BEST_SCORE_ID, drawThree.BestStandardScore.score);
		Singleton<GameServices>.Instance.ReportScore(LeaderBoardsUtil.DRAW_3_VICTORIES_ID, drawThree.GamesWon);

		// Longest Streak
		Singleton<GameServices>.Instance.ReportScore(LeaderBoardsUtil.VICTORY_STREAK_ID, drawOne.LongestWinningStreak);
		Singleton<GameServices>.Instance.ReportScore(LeaderBoardsUtil.VICTORY_STREAK_ID, drawThree.LongestWinningStreak);
		
		Singleton<GameServices>.Instance.ReportScore(LeaderBoardsUtil.MAXIMUM_VEGAS_CUMULATIVE, Game.GetInstance().userPrefs.vegasCumulativePoints);
	}

	// called when game ends
	private void AddTimeBonusScore()
	{
		// Games under 25 seconds get no bonus. Otherwise the bonus is 700000 divided by the total
		// seconds, rounded to an int: 100 s gives 7000 and 300 s gives 2333.
		if (gameModel.Time.TotalSeconds < 25) { // seconds
			return;
		}
		
		gameModel.Score += Convert.ToInt32((700000 / gameModel.Time.TotalSeconds));
	}

	private void SubtractScoreOverTime()
	{
		gameModel.Score -= 2;
	}

	/// <summary>
	/// Adds the score for a move that has already happened and returns the amount the score really
	/// changed by, so an undo refunds no more of a penalty than the zero floor let through. Standard
	/// scoring: to a foundation +10, waste pile to table +5, foundation to table -15, plus 5 if the
	/// move turned over the card beneath. Vegas scoring: +5 only for a move to a foundation.
	/// </summary>
	private int UpdateScore(CardModelParam cardModelParam)
	{
		// Worked case in standard scoring: a move from a foundation to the table that turns over a
		// card gives -15 + 5 = -10.
		int addedScore = 0;
		
		if (Game.GetInstance().IsVegas()) {
			if (CardModelParam.IsFoundation(cardModelParam.Destination)) {
				addedScore = 5;
			}
		}
		else {
			if (CardModelParam.IsFoundation(cardModelParam.Destination)) {
				// positive, adding card to foundation stack
				addedScore = 10;
			} else if (cardModelParam.Source.Equals(CardModelParam.Containers.WastePile) && CardModelParam.IsTable(cardModelParam.Destination)) {
				// positive, moving card from WastePile to a Table stack
				addedScore = 5;
			} else if (CardModelParam.IsFoundation(cardModelParam.Source) && CardModelParam.IsTable(cardModelParam.Destination)) {
				// negative, removing card from foundation and adding to table stack
				addedScore = -15;
			}
			
			// The turned-card bonus applies to any source and destination, but in standard scoring
			// only.
			if (cardModelParam.CardUnderFlipped) {
				addedScore += 5;
			}
		}

		// The return value is the model's score after minus the score before, not addedScore, so
		// it reflects whatever the Score setter kept.
		int previousScore = gameModel.Score;
		gameModel.Score += addedScore;
		return gameModel.Score - previousScore;
	}

	/// <summary>
	/// Handles gui_element_closed: it unlocks input and restarts the auto-hint timer from now.
	/// </summary>
	private void EnableGameInteraction(Renvarix.IEvent evnt)
	{
		_gameLocked = false;
		prevAutoHintTime = stopWatch.ElapsedMilliseconds;
		canShowAutoHint = Game.GetInstance().userPrefs.hintType.Equals (Game.HintType.AUTO_HINT);
	}
	
	private void DisableGameInteraction(Renvarix.IEvent evnt)
	{
		_gameLocked = true;
		canShowAutoHint = false;
	}

	/// <summary>
	/// Fires from the destination animation's end callback; the magic wand flag stays set until
	/// then.
	/// </summary>
	private void MagicWandAnimationEnded(AbstractCardContainer target, object data)
	{
		_isMagicWandAnimating = false;
		Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("unlock_menu_ingame");
	}

	private void UndoAnimationEnded(AbstractCardContainer target, object data)
	{
		_isUndoAnimating = false;
		Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("unlock_menu_ingame");
	}
	
	/// <summary>
	/// Called once per foundation animation started by AutoComplete.
	/// </summary>
	private void AutoCompleteAnimationEnded(AbstractCardContainer target, object data)
	{
		_autoCompleteAnimations--;
		if (_autoCompleteAnimations == 0) {
			_isAutoCompleteAnimating = false;
		}
	}

	/// <summary>
	/// The foundation sound plays only for a move from the table or the waste pile to a foundation;
	/// every other move, including one between foundations, plays the drag sound.
	/// </summary>
	private void PlayCardSound(CardModelParam.Containers source, CardModelParam.Containers destination)
	{
		if ((CardModelParam.IsTable(source) || source.Equals(CardModelParam.Containers.WastePile)) && CardModelParam.IsFoundation(destination)) {
			GetComponent<AudioController>().PlayCardToFoundationSound();
		} else {
			GetComponent<AudioController>().PlayCardDragSound();
		}
	}

	/// <summary>
	/// Loads the tile texture for the chosen background index from Resources and tiles it 5 by 8 on
	/// the object named Background.
	/// </summary>
	public void UpdateGameBackground()
	{
		int gameBackgroundIndex = Game.GetInstance().userPrefs.gameBackground;
		Texture gameBackground = Resources.Load("solitaire_bkg/game_bkgTile_0" + gameBackgroundIndex) as Texture;
		GameObject background = GameObject.Find("Background");
		background.GetComponent<Renderer>().material.mainTextureScale = new Vector2 (5.0f, 8.0f);
		background.GetComponent<Renderer>().material.mainTexture = gameBackground;
	}

	/// <summary>
	/// Re-skins the back of every card in every pile with the sprite for the current preference.
	/// </summary>
	public void UpdateCardsBackFace()
	{
		int cardBackgroundIndex = Game.GetInstance().userPrefs.cardBackground;
		
		Sprite newFace = _gameSprites.getSpriteByName("cardBkg_0" + cardBackgroundIndex);
		foreach (Card card in gameModel.Deck.GetPile()) {
			UpdateCardBackFace(Singleton<CardModelViewManager>.Instance.getViewFromModel(card), newFace);
		}
		foreach (Card card in gameModel.WastePile.GetPile()) {
			UpdateCardBackFace(Singleton<CardModelViewManager>.Instance.getViewFromModel(card), newFace);
		}
		for (int i = 0; i < gameModel.Table.Length; i++) {
			foreach (Card card in gameModel.Table.GetPile(i)) {
				UpdateCardBackFace(Singleton<CardModelViewManager>.Instance.getViewFromModel(card), newFace);
			}
		}
		for (int i = 0; i < gameModel.Foundation.Length; i++) {
			foreach (Card card in gameModel.Foundation.GetPile(i)) {
				UpdateCardBackFace(Singleton<CardModelViewManager>.Instance.getViewFromModel(card), newFace);
			}
		}
	}
	
	private void UpdateCardBackFace(CardView card, Sprite cardFace)
	{
		card.UpdateCardBackFace(cardFace);
	}
	
	/// <summary>
	/// Stored on the model, so the cancel lasts for this game; Update then offers only the button.
	/// </summary>
	private void AutoCompleteCancelled(Renvarix.IEvent evnt)
	{
		gameModel.PlayerCanceledAutoComplete = true;
	}

	// Aux functions
	private List<CardView> CloneCardsToViewContainer(List<Card> cardPile, AbstractCardContainer container, int containerCardIndex)
	{
		// The clones keep the originals' parent and world position but get unit local scale. They
		// are inserted at containerCardIndex and returned so CleanHintCards can remove them later.
		List<CardView> cloneList = new List<CardView>();
		CardView card = null;
		foreach (Card cardModel in cardPile) {
			CardView original = Singleton<CardModelViewManager>.Instance.getViewFromModel(cardModel);
			
			GameObject clone = Instantiate(original.gameObject) as GameObject;
			clone.transform.parent = original.transform.parent;
			clone.transform.localScale = Vector3.one;
			clone.transform.position = original.transform.position;
			
			card = clone.GetComponent<CardView>();

			// glow must wait for all moves to be registered
			card.IsGlowing = true;

			cloneList.Add(card);
		}
		
		container.insertRange(containerCardIndex, cloneList);
		return cloneList;
	}
	
	/// <summary>
	/// Runs at the end of a hint animation. It removes and destroys this step's clones, logging any
	/// error instead of throwing it, then plays the next hint or, when none remain, unlocks input
	/// and the menu and re-enables auto hints.
	/// </summary>
	private void CleanHintCards(AbstractCardContainer target, object data)
	{
		object[] paramsAndClones = data as object[];
		List<CardModelParam> moveList = paramsAndClones[0] as List<CardModelParam>;
		List<CardView> clones = paramsAndClones[1] as List<CardView>;

		try {
			for (int i = 0; i < clones.Count; i++) {
				CardView clone = clones[i];
				target.remove(clone);
				Destroy(clone.gameObject, 0.15f);
			}
		}
		catch (Exception err) {
			SolitaireLog.Log("Clean Hint Destroy: " + err.Message);
		}
		
		if (moveList.Count > 0) {
			HintAnimation(moveList);
		} else if (moveList.Count == 0) {
			_gameLocked = false;
			_totalHintAnimations = 0;
			prevAutoHintTime = stopWatch.ElapsedMilliseconds;
			
			canShowAutoHint = Game.GetInstance().userPrefs.hintType.Equals(Game.HintType.AUTO_HINT);
			Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("unlock_menu_ingame");
		}
	}
	
	/// <summary>
	/// Restarts the hint timer, then glows the cards of the first relevant move and blocks further
	/// auto hints until ClearAutoHint re-enables them.
	/// </summary>
	private void ShowAutoHint()
	{
		prevAutoHintTime = stopWatch.ElapsedMilliseconds;
		List<CardModelParam> moveList = gameModel.FindAllRelevantMoves();

		if (moveList.Count > 0) {
			canShowAutoHint = false;

			CardModelParam hintMove = moveList[0];
			for (int i = 0; i < hintMove.CardPile.Count; i++) {
				CardView cardView = Singleton<CardModelViewManager>.Instance.getViewFromModel(hintMove.CardPile[i]); 
				cardView.IsGlowing = true;
				autoHintCards.Add(cardView);
			}
		}
	}
	
	/// <summary>
	/// Restarts the hint timer, re-enables auto hints as the preference allows and unglows the
	/// cards. The event parameter defaults to null so the method works both as a direct call and as
	/// a dispatcher listener.
	/// </summary>
	private void ClearAutoHint(Renvarix.IEvent evnt = null)
	{
		prevAutoHintTime = stopWatch.ElapsedMilliseconds;
		
		canShowAutoHint = Game.GetInstance().userPrefs.hintType.Equals(Game.HintType.AUTO_HINT);
		// The count is fixed first and index 0 is removed on each pass, so the list ends empty.
		for (int size = autoHintCards.Count, i = 0; i < size; i++) {
			autoHintCards[0].ResetCardGlow();
			autoHintCards.RemoveAt(0);
		}
	}

	/// <summary>
	/// Inserts the existing views of the given cards at containerCardIndex, keeping their pile
	/// order.
	/// </summary>
	private void InsertCardsInViewContainer(List<Card> cardPile, AbstractCardContainer container, int containerCardIndex)
	{
		List<CardView> cloneList = new List<CardView>();

		foreach (Card cardModel in cardPile) {
			cloneList.Add(Singleton<CardModelViewManager>.Instance.getViewFromModel(cardModel));
		}
		
		container.insertRange(containerCardIndex, cloneList);
	}
	
	private void RemoveCardsFromViewContainer(List<Card> cardPile, AbstractCardContainer container)
	{
		foreach (Card cardModel in cardPile) {
			container.remove(Singleton<CardModelViewManager>.Instance.getViewFromModel(cardModel));
		}
	}

	/// <summary>
	/// Throws InvalidContainerTagException for a tag the container manager does not know.
	/// </summary>
	private CardModelParam.Containers GetContainerFromTag(string tag)
	{
		if (!containerReferenceManager.ContainsKey(tag)) {
			throw new InvalidContainerTagException(tag);
		}
		return containerReferenceManager.getModelFromTag(tag);
	}

	/// <summary>
	/// Moves each card's view 3 z-units forward from where it is now, so repeated calls add up.
	/// </summary>
	private void BringCardsToFront(List<Card> modelCards)
	{
		CardView cardView = null;
		
		for(int i = 0; i < modelCards.Count; i++)
		{
			cardView = Singleton<CardModelViewManager>.Instance.getViewFromModel(modelCards[i]);
			
			Vector3 pos = cardView.transform.localPosition;
			pos.z -= 3.0f;
			cardView.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Logs a screen view that names the draw and score mode of the game being created.
	/// </summary>
	private void AnalyticsLog()
	{
		string drawMode;
		
		if (Game.GetInstance().IsDrawThree()) {
			drawMode = "Draw 3";
		} else {
			drawMode = "Draw 1";
		}
		
		string scoreMode;
		if (Game.GetInstance().IsVegas()) {
			scoreMode = "Score Vegas";
		} else {
			scoreMode = "Score Standard";
		}
		
		AnalyticsController.googleAnalytics.LogScreen("Solitaire Single Player Game Started, " + drawMode + ", " + scoreMode);
	}
}
