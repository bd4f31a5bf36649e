// The host's part: what the three Unity scenes hold (objects, names, tags, layers, components, inspector values)
// and the wiring that a scene holds (buttons' onClick, scroll bars' onChange). No game rule lives here.
using System;
using System.Collections.Generic;
using UnityEngine;
using Renvarix.Solitaire.Views;
using Renvarix.Solitaire.View;

/// <summary>
/// Each builder below starts with Begin and builds one scene from scratch. The scene's buttons and
/// scroll bars are wired here to the controllers' methods. Player finds objects by the names given
/// here, so renaming a path changes the names its commands accept.
/// </summary>
public static class Scenes
{
	public const string START = "StartScreenScene";
	public const string CHOOSE = "ChooseDrawTypeScene";
	public const string GAME = "NewGameScene";

	public static void Register()
	{
		EngineHost.RegisterScene(START, BuildStartScreen);
		EngineHost.RegisterScene(CHOOSE, BuildChooseDrawType);
		EngineHost.RegisterScene(GAME, BuildGame);
	}

	/// <summary>
	/// Maps each full path made since the last Begin to its object, so a later Make of the same
	/// path adds components to that object instead of making a twin.
	/// </summary>
	static Dictionary<string, GameObject> _made = new Dictionary<string, GameObject>();

	/// <summary>
	/// The scene's AudioController: every button plays its sound through it first.
	/// </summary>
	static AudioController _audio;

	/// <summary>
	/// Makes the object at a path ("UI Root/Camera/Controller"), and its missing parents, with the given components.
	/// </summary>
	static GameObject Make(string path, params Type[] components)
	{
		GameObject go;
		// A second Make with the same path returns the object already made. Types it already has
		// are not added again.
		if (!_made.TryGetValue(path, out go))
		{
			// For "UI Root/Camera/Controller", slash is 14, so the object is named "Controller"
			// and Make recurses on "UI Root/Camera". That recursion in turn makes "UI Root", which
			// has no slash (-1) and so becomes a root object.
			int slash = path.LastIndexOf('/');
			go = new GameObject(path.Substring(slash + 1));
			if (slash > 0)
			{
				// Passing false to SetParent keeps the child's local position, so a new object
				// sits at its parent's origin.
				go.transform.SetParent(Make(path.Substring(0, slash)).transform, false);
			}
			_made[path] = go;
		}
		foreach (Type type in components)
		{
			if (go.GetComponent(type) == null)
			{
				go.AddComponent(type);
			}
		}
		return go;
	}

	static T Add<T>(string path) where T : Component
	{
		return Make(path, typeof(T)).GetComponent<T>();
	}

	static GameObject Off(GameObject go)
	{
		// Menus and popups are built inactive. Player's Find only matches active objects, so their
		// buttons cannot be tapped until a controller opens them.
		go.SetActive(false);
		return go;
	}

	static GameObject Button(string path, params EventDelegate.Callback[] onClick)
	{
		GameObject go = Make(path, typeof(UISprite), typeof(UIButton));
		// The sound callback is added before the given callbacks, so it sits ahead of them in
		// onClick. This reads _audio, so each builder must set _audio before its first Button
		// call. With no callbacks given, the button only plays its sound.
		EventDelegate.Add(go.GetComponent<UIButton>().onClick, _audio.PlayButtonSound);
		foreach (EventDelegate.Callback callback in onClick)
		{
			EventDelegate.Add(go.GetComponent<UIButton>().onClick, callback);
		}
		return go;
	}

	static UILabel Label(string path, string text = "")
	{
		UILabel label = Add<UILabel>(path);
		// Labels default to empty text, and Player skips empty labels, so they show up only once a
		// script writes to them.
		label.text = text;
		return label;
	}

	static void Begin()
	{
		// Must run first in every builder; otherwise paths from the previous scene would return
		// that scene's objects.
		_made.Clear();
	}

	static void BuildStartScreen()
	{
		Begin();
		VersionControl version = Add<VersionControl>("VersionControlGameObject");
		// The versions the store publishes; by default the game's own, so no update is asked for.
		string own = new TrackedBundleVersion().current.version;
		version.minimumVersion = EngineHost.Setting("SOLITAIRE_MINIMUM_VERSION", own);
		version.latestVersion = EngineHost.Setting("SOLITAIRE_LATEST_VERSION", own);
		Make("AudioController", typeof(MusicPlayer)).tag = "AudioController";

		const string C = "UI Root/Camera/Controller";
		Make("UI Root/Camera", typeof(Camera));
		StartScreenController start = Add<StartScreenController>(C);
		_audio = Add<AudioController>(C);
		start._solitaireLogo = Make(C + "/Logo", typeof(UISprite));
		start.moreGamesButton = Button(C + "/MoreGamesButton", start.OnMoreGamesButtonPressed);

		string[] containers = { "/ButtonContainer", "/ButtonContainerWithoutInviteFriends", "/ButtonContainerWithoutInviteFriendsAndLeaderboards" };
		// Container 0 gets all seven buttons, container 1 drops InviteFriends (i < 1 fails), and
		// container 2 also drops Leaderboards (i < 2 fails). The same button names repeat across
		// containers, so a tap by name reaches the first active match Player finds.
		for (int i = 0; i < containers.Length; i++)
		{
			string b = C + containers[i];
			Button(b + "/SinglePlayerButton", start.OnSinglePlayerButtonPressed);
			Button(b + "/MultiPlayerButton", start.OnMultiPlayerButtonPressed);
			Button(b + "/StatsButton", start.OnStatsButtonPressed);
			Button(b + "/ConfigButton", start.OnConfigButtonPressed);
			Button(b + "/RulesButton", start.OpenRulesPopup);
			if (i < 2)
			{
				Button(b + "/LeaderboardsButton", start.OnGameCenterButtonPressed);
			}
			if (i < 1)
			{
				Button(b + "/InviteFriendsButton", start.OnInviteFriendsButtonPressed);
			}
		}
		// These paths were made in the loop above, so Make returns the existing containers.
		start.buttonContainer = Make(C + containers[0]);
		start.buttonContainerWithoutInviteFriends = Make(C + containers[1]);
		start.buttonContainerWithoutInviteFriendsAndLeaderboards = Make(C + containers[2]);

		// Names ending in BkgCollider are left out of Player's "open:" list, so only real menus
		// and popups show there.
		Off(Make(C + "/Menus/MenuBkgCollider", typeof(BoxCollider)));
		ConfigMenu(C + "/Menus/ConfigMenu", true, start);
		ConfigMenu(C + "/Menus/ConfigMenuWithoutLikeItButton", false, start);
		Off(Make(C + "/Menus/StatsMenu"));
		Add<DrawOneStatsTableScript>(C + "/Menus/StatsMenu/DrawOneStats").statsTableName = "stats_draw_one";
		Label(C + "/Menus/StatsMenu/DrawOneStats/Label");
		Add<DrawThreeStatsTableScript>(C + "/Menus/StatsMenu/DrawThreeStats").statsTableName = "stats_draw_three";
		Label(C + "/Menus/StatsMenu/DrawThreeStats/Label");
		Button(C + "/Menus/StatsMenu/CleanStatsButton", start.OpenCleanStatsPopup);
		Button(C + "/Menus/StatsMenu/CloseButton", start.CloseMenu);

		const string P = C + "/Popups";
		Off(Make(P + "/PopupBkgCollider", typeof(BoxCollider)));
		Off(Make(P + "/MustUpdatePopup"));
		Button(P + "/MustUpdatePopup/UpdateButton", start.GoToMarket);
		Off(Make(P + "/ShouldUpdatePopup"));
		Button(P + "/ShouldUpdatePopup/UpdateButton", start.GoToMarket);
		Button(P + "/ShouldUpdatePopup/LaterButton", start.PlaySinglePlayerGame);
		Off(Make(P + "/SavedGamePopup"));
		Button(P + "/SavedGamePopup/ContinueButton", start.ContinuGame);
		Button(P + "/SavedGamePopup/NewGameButton", start.StartNewGameSingle);
		Popup(P + "/CleanStatsPopup", start.CleanPlayerStats, start.ClosePopup);
		Popup(P + "/QuitAppPopup", start.QuitAppConfirm, start.ClosePopup);
		Off(Make(P + "/RulesPopup"));
		Label(P + "/RulesPopup/RulesPanel/RulesTable");
		Button(P + "/RulesPopup/CloseButton", start.ClosePopup);
		Off(Make(C + "/Panel/popup_invite"));
	}

	static void ConfigMenu(string path, bool likeIt, StartScreenController start)
	{
		ConfigMenuController config = Add<ConfigMenuController>(path);
		Off(config.gameObject);
		string table = path + "/ConfigMenuPanel/ConfigTable";
		Make(path + "/ConfigMenuPanel", typeof(UIScrollView));
		Make(table, typeof(UISprite), typeof(BoxCollider), typeof(AdjustConfigTableColliderSize));
		// The toggle and the button share one object. Button's Make only adds UISprite and
		// UIButton to the object made here.
		ChangeSoundOption toggle = Add<ChangeSoundOption>(table + "/SoundItem/SoundToggle");
		GameObject sound = Button(table + "/SoundItem/SoundToggle", toggle.Toggle);
		config.soundSpriteBkg = sound.GetComponent<UISprite>();
		config.soundButtonBkg = sound.GetComponent<UIButton>();
		config._appVersion = Label(table + "/VersionItem/Version");
		// Without the like-it item, both its button and its widget below are skipped, leaving five
		// items of 80 instead of six.
		if (likeIt)
		{
			Button(table + "/LikeItItem/GamePageButton", config.OpenGamePage);
		}
		Button(table + "/HelpItem/HelpButton", config.OpenSACPage);
		Button(table + "/RestoreItem/RestorePurchasesButton", config.RestoreBillingPurchase);
		Button(table + "/ScrollItem/ScrollOnButton", config.EnableScroll);
		Button(table + "/ScrollItem/ScrollOffButton", config.DisableScroll);
		foreach (string item in new string[] { "SoundItem", "VersionItem", "LikeItItem", "HelpItem", "RestoreItem", "ScrollItem" })
		{
			if (likeIt || item != "LikeItItem")
			{
				Add<UIWidget>(table + "/" + item).height = 80;
			}
		}
		Button(path + "/CloseButton", start.CloseMenu);
	}

	static void BuildChooseDrawType()
	{
		Begin();
		const string C = "UI Root/Camera/Controller";
		Make("UI Root/Camera", typeof(Camera));
		Make("AudioController", typeof(MusicPlayer)).tag = "AudioController";
		ChooseDrawTypeController choose = Add<ChooseDrawTypeController>(C);
		_audio = Add<AudioController>(C);
		choose._solitaireLogo = Make(C + "/Logo", typeof(UISprite));
		choose.moreGamesButton = Button(C + "/MoreGamesButton", choose.OnMoreGamesButtonPressed);
		Button(C + "/GameOptionsGrid/DrawOneButton", choose.OnDrawOneButtonPressed);
		Button(C + "/GameOptionsGrid/DrawThreeButton", choose.OnDrawThreeButtonPressed);
		foreach (string button in new string[] { "/DrawOneButton", "/DrawThreeButton" })
		{
			Label(C + "/GameOptionsGrid" + button + "/LabelSingle");
			Label(C + "/GameOptionsGrid" + button + "/LabelMulti");
		}
		Button(C + "/BackButton", choose.OnBackButtonPressed);
	}

	static void BuildGame()
	{
		Begin();
		Make("Main Camera", typeof(Camera)).tag = "MainCamera";
		Make("Background", typeof(Renderer));
		Make("AudioController", typeof(MusicPlayer)).tag = "AudioController";
		Make("Table").tag = "Table";

		GameController game = Add<GameController>("Controller");
		Add<AudioController>("Controller");
		game.cardPrefab = CardPrefab();
		for (int i = 0; i < 7; i++)
		{
			// Table piles stand at x = -3.6, -2.4, … 3.6 (x = -3.6 + 1.2 * i for i = 0 to 6), with
			// tall colliders for their fanned cards.
			game.tableCardContainers.Add(Pile<CardContainer>("TablePile" + (i + 1), -3.6f + 1.2f * i, 1f, 6.4f));
		}
		for (int i = 0; i < 4; i++)
		{
			// Foundations stand at x = 0, 1.2, 2.4 and 3.6, above table piles 4 to 7. The deck (x
			// = -3.6) and waste pile (x = -2.4) sit above piles 1 and 2.
			game.foundationCardContainers.Add(Pile<CardContainer>("FoundationPile" + (i + 1), 0f + 1.2f * i, 3f, 1.5f));
		}
		game.deckCardContainer = Pile<DeckContainer>("Deck", -3.6f, 3f, 1.5f);
		// Player reads this SpriteRenderer for the "Deck (…)" line and taps the UIButton when the
		// deck is empty. Player leaves the deck out of its button list because the object also
		// holds a pile. The glow starts disabled, so no glow is reported until a script enables
		// it.
		Make("Table/Deck", typeof(SpriteRenderer));
		Make("Table/Deck/glow", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;
		EventDelegate.Add(Make("Table/Deck", typeof(UIButton)).GetComponent<UIButton>().onClick, game.RestartDeck);
		game.wastePileCardContainer = Pile<CardContainer>("WastePile", -2.4f, 3f, 1.5f);

		const string C = "UI Root/Camera/Controller";
		Make("UI Root/Camera", typeof(Camera));
		GameMenuController menu = Add<GameMenuController>(C);
		_audio = Add<AudioController>(C);
		// HintMoves and its Shadow child start hidden.
		Off(Label(C + "/HintMoves").gameObject);
		Label(C + "/HintMoves/Shadow");
		Label(C + "/VegasMode", "Vegas");
		Add<GameScoreViewModel>(C + "/Score").localizationKey = "game_score";
		Add<GameMovesViewModel>(C + "/Moves").localizationKey = "game_moves";
		Add<ChangeLabelValueScript>(C + "/Time");
		Off(Make(C + "/BannerOutline", typeof(UIWidget)));
		// The outline was made inactive one line above; Add puts this script on that same object.
		game._bannerOutline = Add<UpdateBannerOutlineSize>(C + "/BannerOutline");
		game._buttonContainer = Add<UpdateButtonContainerPosition>(C + "/ButtonContainer");
		Button(C + "/ButtonContainer/HintBtn", menu.ShowGameHint);
		game.undoButton = Button(C + "/ButtonContainer/UndoBtn", menu.UndoGameAction);
		game.magicWandButton = Button(C + "/ButtonContainer/MagicWandBtn", menu.UseMagicWand);
		// The auto-complete button starts inactive.
		Off(Button(C + "/ButtonContainer/AutoCompleteBtn", menu.DoAutoComplete));
		Button(C + "/ButtonContainer/MenuBtn", menu.OpenGameMenu);

		const string M = C + "/Menus";
		Off(Make(M + "/MenuBkgCollider", typeof(BoxCollider)));
		Off(Make(M + "/GameMenu"));
		game._gameMenu = Add<UpdateGameMenuPosition>(M + "/GameMenu");
		Button(M + "/GameMenu/NewGameButton", menu.OpenNewGamePopup);
		Button(M + "/GameMenu/RestartButton", menu.OpenRestartGamePopup);
		Button(M + "/GameMenu/RulesButton", menu.OpenRulesMenu);
		Button(M + "/GameMenu/HelpButton", menu.OpenHelpMenu);
		Button(M + "/GameMenu/OptionsButton", menu.OpenOptionsMenu);
		Button(M + "/GameMenu/QuitButton", menu.OpenQuitGamePopup);
		Button(M + "/GameMenu/CloseButton", menu.CloseMenu);
		// This loop builds, for example, "Menus/RulesMenu/RulesPanel/RulesTable" and the matching
		// Help paths.
		foreach (string page in new string[] { "Rules", "Help" })
		{
			Off(Make(M + "/" + page + "Menu"));
			Label(M + "/" + page + "Menu/PopUpTop/Label");
			Label(M + "/" + page + "Menu/" + page + "Panel/" + page + "Table");
			Button(M + "/" + page + "Menu/CloseButton", menu.CloseMenu);
		}
		// Three end-game menu variants: the full one, one without share, and one without
		// leaderboards and share.
		EndGameMenu(M + "/EndGameSingleMenu", menu, true, true);
		EndGameMenu(M + "/EndGameSingleMenuWithoutShare", menu, true, false);
		EndGameMenu(M + "/EndGameSingleMenuWithoutLeaderboardsAndShare", menu, false, false);

		OptionsMenuController options = Add<OptionsMenuController>(M + "/OptionsMenu");
		// The controller is added while the object is still active, then the menu is hidden.
		Off(options.gameObject);
		options.vegasMode = Make(C + "/VegasMode");
		// Each step count is the number of choices its bar holds. With 2 steps, ChangeSoundOption
		// treats a value of 1 as sound on. The hint bar's 3 steps match the three HintType values.
		options.MoveOnTouchOptionScroll = Scroll(M + "/OptionsMenu/MoveOnTouchOption", 2, options.MoveOnTouch);
		options.VegasCumulativeOptionScroll = Scroll(M + "/OptionsMenu/VegasCumulativeOption", 2, options.VegasCumulative);
		options.ChangeDrawTypeOptionScroll = Scroll(M + "/OptionsMenu/DrawTypeOption", 2, options.TryAndOpenDrawTypePopup);
		options.ChangeScoreTypeOptionScroll = Scroll(M + "/OptionsMenu/ScoreTypeOption", 2, options.TryAndOpenScoreTypePopup);
		options.ChangeBackgroundOptionScroll = Scroll(M + "/OptionsMenu/BackgroundOption", 5, options.ChangeBackground);
		options.ChangeCardBackgroundOptionScroll = Scroll(M + "/OptionsMenu/CardBackOption", 5, options.ChangeCardBackground);
		options.ChangeHintPermissionOptionScroll = Scroll(M + "/OptionsMenu/HintOption", 3, options.ChangeHintPermission);
		// Scroll only makes Type1 and Type2 labels, so the hint bar's third choice gets its label
		// here.
		Label(M + "/OptionsMenu/HintOption/Foreground/Type3");
		// FollowScroll reads the UIScrollBar on its own object, so ChangeSoundOption must sit on
		// the bar's object, as Add does here.
		options.ChangeSoundOptionScroll = Scroll(M + "/OptionsMenu/SoundOption", 2, Add<ChangeSoundOption>(M + "/OptionsMenu/SoundOption").FollowScroll);
		Button(M + "/OptionsMenu/CloseButton", menu.CloseMenu);

		const string P = C + "/Popups";
		Off(Make(P + "/PopupBkgCollider", typeof(BoxCollider)));
		Popup(P + "/NewGamePopup", menu.StopAndStartNewGame, menu.ClosePopup);
		Popup(P + "/RestartGamePopup", menu.StopAndReplayCurrentDeal, menu.ClosePopup);
		Popup(P + "/QuitGamePopup", menu.BackToStart, menu.ClosePopup);
		Popup(P + "/AutoCompletePopup", menu.ConfirmAutoComplete, menu.CancelAutoComplete);
		Off(Make(P + "/NoMagicWandMovesPopup"));
		Button(P + "/NoMagicWandMovesPopup/OkButton", menu.ClosePopup);
		// Two "no" callbacks: this popup closes and also resets the draw-type bar.
		Popup(P + "/ChangeDrawTypePopup", options.ChangeDrawType, menu.ClosePopup, options.ResetDrawTypeScroll);
		// Adds a script to the popup made just above, which stays inactive.
		Make(P + "/ChangeDrawTypePopup", typeof(ChangeTextType));
		Popup(P + "/ChangeScoreTypePopup", options.ChangeScoreType, menu.ClosePopup, options.ResetScoreTypeScroll);
		Make(P + "/ChangeScoreTypePopup", typeof(ChangeScoreTextType));
		Off(Make(C + "/Panel/popup_invite"));
	}

	static T Pile<T>(string name, float x, float y, float height) where T : AbstractCardContainer
	{
		GameObject go = Make("Table/" + name, typeof(T), typeof(BoxCollider));
		// The tag must equal the pile name: ContainerModelViewManager maps piles to Containers
		// values by their tag.
		go.tag = name;
		go.layer = 8;
		go.transform.position = new Vector3(x, y, 0f);
		BoxCollider box = go.GetComponent<BoxCollider>();
		box.size = new Vector3(1.1f, height, 0.2f);
		// The collider's top edge stays 0.75 above the pile, and it grows downward. For a height
		// of 1.5 the center is 0, spanning -0.75 to 0.75. For 6.4 the center is -2.45, spanning
		// 0.75 down to -5.65.
		box.center = new Vector3(0f, 0.75f - height / 2f, 0f);
		return go.GetComponent<T>();
	}

	static GameObject CardPrefab()
	{
		GameObject card = Make("Card", typeof(BoxCollider), typeof(CardView));
		card.layer = 9;
		card.GetComponent<BoxCollider>().size = new Vector3(1f, 1.4f, 0.1f);
		// Player finds the "front" and "back" children by name to read a card's face, and the
		// "glow" child to report glows.
		Make("Card/front", typeof(SpriteRenderer));
		Make("Card/back", typeof(SpriteRenderer));
		Make("Card/glow", typeof(SpriteRenderer));
		EngineHost.MakeAsset(card);
		return card;
	}

	static GameObject Scroll(string path, int steps, EventDelegate.Callback onChange)
	{
		UIScrollBar bar = Add<UIScrollBar>(path);
		bar.numberOfSteps = steps;
		Label(path + "/Foreground/Type1");
		Label(path + "/Foreground/Type2");
		EventDelegate.Add(bar.onChange, onChange);
		return bar.gameObject;
	}

	/// <summary>
	/// Yes takes one callback and No takes any number; both also get the button sound.
	/// </summary>
	static void Popup(string path, EventDelegate.Callback yes, params EventDelegate.Callback[] no)
	{
		Off(Make(path));
		Label(path + "/PopUpText");
		Button(path + "/YesButton", yes);
		Button(path + "/NoButton", no);
	}

	static void EndGameMenu(string path, GameMenuController menu, bool leaderboards, bool share)
	{
		Off(Make(path));
		Label(path + "/EndGameText/EndGameDrawType");
		Make(path + "/NewBestScore");
		foreach (string game in new string[] { "/ScoreDetails/CurrentGame", "/ScoreDetails/BestGame" })
		{
			Label(path + game + "/GameScore");
			Label(path + game + "/GameMoves");
			Label(path + game + "/GameTime");
		}
		Make(path + "/ScoreDetails/BestGame/NewBestScoreStar");
		Button(path + "/NewGameButton", menu.StartNewGame);
		Button(path + "/ReplayButton", menu.ReplayCurrentDeal);
		Button(path + "/QuitButton", menu.BackToStart);
		// The flags decide which of the three end-game variants gets a leaderboards or share
		// button.
		if (leaderboards)
		{
			Button(path + "/LeaderboardsButton", menu.OpenGameCenter);
		}
		if (share)
		{
			Button(path + "/ShareButton", menu.ShareWithFriends);
		}
	}
}
