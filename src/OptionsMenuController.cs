/*
 * Keeps an options menu's scroll-bar toggles in step with the shared user preferences held by
 * Game.GetInstance().userPrefs, and applies changes through delegates bound to the game and menu
 * controllers. OnEnable copies each preference onto its bar and relabels it, and the public
 * handlers read the bars back into the preferences. A draw-type or score-mode change is not
 * applied directly: the TryAndOpen methods open a popup, and the matching Change method flips the
 * setting and restarts the deal. Sound is driven through dispatcher events, which are registered
 * in Awake and Start and dropped in OnDestroy.
 */
using System;
using UnityEngine;
using Renvarix.Solitaire.Model;

public class OptionsMenuController : MonoBehaviour {
	/// <summary>
	/// Event name that other code can dispatch to make this menu relabel its sound toggle; Awake
	/// registers the listener for it.
	/// </summary>
	public const string UPDATE_SOUND_TEXT_COLOR = "update_sound_text_color";

	/// <summary>
	/// Shown when the score mode becomes Vegas and hidden when it becomes standard, by
	/// ChangeScoreType.
	/// </summary>
	public GameObject vegasMode;

	/// <summary>
	/// Each bar acts as a toggle whose "Foreground" child holds labels "Type1", "Type2" and, for
	/// hints, "Type3". The selected label is white and the others gray.
	/// </summary>
	public GameObject MoveOnTouchOptionScroll;
	public GameObject VegasCumulativeOptionScroll;
	public GameObject ChangeDrawTypeOptionScroll;
	public GameObject ChangeScoreTypeOptionScroll;
	public GameObject ChangeBackgroundOptionScroll;
	public GameObject ChangeCardBackgroundOptionScroll;
	public GameObject ChangeHintPermissionOptionScroll;
	public GameObject ChangeSoundOptionScroll;

	/// <summary>
	/// The score popup reuses the parameterless draw-type delegate type because both popups share
	/// the same signature.
	/// </summary>
	public OpenChangeDrawTypePopup openChangeScoreTypePopup;
	public OpenChangeDrawTypePopup openChangeDrawTypePopup;
	public UpdateBackground updateGameBackground;
	public UpdateBackground updateCardBackground;
	public RestartGame restartGame;
	public UpdateHintPermission _updateHintPermission;

	/// <summary>
	/// Guards the TryAndOpen methods. It is false while OnEnable writes preference values onto the
	/// bars and true afterwards, so bar values set by code there cannot open a popup.
	/// </summary>
	public bool startOver;

	public delegate void OpenChangeDrawTypePopup();
	public delegate void UpdateBackground();
	public delegate void RestartGame();
	/// <summary>
	/// ChangeHintPermission invokes this with no argument, so isStart is false there.
	/// </summary>
	public delegate void UpdateHintPermission(bool isStart = false);

	void Awake () {
		// Uses lookups by name, so objects named "UI Root" (with Camera/Controller beneath it) and
		// "Controller" must exist when Awake runs, or the chained calls fail.
		GameMenuController gameMenuController = GameObject.Find("UI Root").transform.FindChild("Camera").FindChild("Controller").GetComponent<GameMenuController>();
		GameController gameController = GameObject.Find("Controller").GetComponent<GameController>();
		openChangeDrawTypePopup = new OpenChangeDrawTypePopup(gameMenuController.OpenChangeDrawTypePopup);
		openChangeScoreTypePopup = new OpenChangeDrawTypePopup(gameMenuController.OpenChangeScoreTypePopup);
		updateGameBackground = new UpdateBackground(gameController.UpdateGameBackground);
		updateCardBackground = new UpdateBackground(gameController.UpdateCardsBackFace);
		restartGame = new RestartGame(gameMenuController.StopAndReplayCurrentDeal);
		_updateHintPermission = new UpdateHintPermission(gameMenuController.UpdateHintStatus);
        // Registered here, while the two sound-switch listeners are added in Start; OnDestroy
        // removes all three.
        Renvarix.RenvarixLib.instance.eventDispatcher.addListener(UPDATE_SOUND_TEXT_COLOR, UpdateSoundTextColor);
	}

	void OnEnable () {
		// Cleared first so that code-driven value changes below cannot reach the popups.
		startOver = false;
		UserPrefs prefs = Game.GetInstance ().userPrefs;
		if (prefs.moveOnClick) {
			MoveOnTouchOptionScroll.GetComponent<UIScrollBar> ().value = 1;
		} else {
			MoveOnTouchOptionScroll.GetComponent<UIScrollBar> ().value = 0;
		}

		// Maps a 1-based image id onto a five-position bar: id 1 gives 0, id 3 gives 0.5, id 5
		// gives 1.0. ChangeBackground maps the position back with ConvertValueToBkgId.
		ChangeBackgroundOptionScroll.GetComponent<UIScrollBar>().value = (prefs.gameBackground-1)*0.25f;
		ChangeCardBackgroundOptionScroll.GetComponent<UIScrollBar>().value = (prefs.cardBackground-1)*0.25f;

		UIScrollBar hintPermissionScroll = ChangeHintPermissionOptionScroll.GetComponent<UIScrollBar>();
		// Three-position bar: no hints at 0, manual at 0.5, automatic at 1.
		if(prefs.hintType.Equals(Game.HintType.NO_HINT)) {
			hintPermissionScroll.value = 0f;
		} else if(prefs.hintType.Equals(Game.HintType.MANUAL_HINT)) {
			hintPermissionScroll.value = 0.5f;
		} else {
			hintPermissionScroll.value = 1;
		}

		if (prefs.vegasCumulative) {
			VegasCumulativeOptionScroll.GetComponent<UIScrollBar> ().value = 1;
		} else {
			VegasCumulativeOptionScroll.GetComponent<UIScrollBar> ().value = 0;
		}

		// These also recolor their labels. The move, background and Vegas bars are not relabeled
		// here and rely on their own handlers.
		ResetDrawTypeScroll ();
		ResetScoreTypeScroll ();
		ChangeSoundOptionScroll.GetComponent<UIScrollBar> ().value = prefs.soundOn ? 1 : 0;
		UpdateSoundTextColor ();
		// Set only after every bar holds the stored value, so later user moves can open the
		// popups.
		startOver = true;
	}

	void Start(){
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener("turn_on_sound_option_event", TurnOnSound);
        Renvarix.RenvarixLib.instance.eventDispatcher.addListener("turn_off_sound_option_event", TurnOffSound);
	}

	void OnDestroy () {
        Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("turn_on_sound_option_event", TurnOnSound);
        Renvarix.RenvarixLib.instance.eventDispatcher.dropListener("turn_off_sound_option_event", TurnOffSound);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener(UPDATE_SOUND_TEXT_COLOR, UpdateSoundTextColor);
	}

	#region UIButtons

	public void MoveOnTouch(){
		// Only a bar value of exactly 1 or more counts as on; any value below 1 counts as off.
		bool value = !(MoveOnTouchOptionScroll.GetComponent<UIScrollBar>().value < 1);
		if (!value) {
			MoveOnTouchOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.white;
			MoveOnTouchOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.gray;
		} else {
			MoveOnTouchOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.white;
			MoveOnTouchOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.gray;
		}
		// Skips the write when the preference already matches, but the labels above are recolored
		// either way.
		if (Game.GetInstance().userPrefs.moveOnClick == value) return;
		Game.GetInstance().userPrefs.moveOnClick = value;
	}

	public void VegasCumulative(){
		// Unlike MoveOnTouch, this writes the preference every time, even when it is unchanged.
		if (VegasCumulativeOptionScroll.GetComponent<UIScrollBar>().value < 1) {
			Game.GetInstance().userPrefs.vegasCumulative = false;
			VegasCumulativeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.white;
			VegasCumulativeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.gray;
		} else {
			Game.GetInstance().userPrefs.vegasCumulative = true;
			VegasCumulativeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.white;
			VegasCumulativeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.gray;
		}
	}

	public void TryAndOpenDrawTypePopup(){
		SolitaireLog.Log (startOver);
		if (!startOver)
			return;

		// Opens the confirmation popup only when the bar disagrees with the stored draw type (1
		// means draw three, 0 means single). If the popup is not opened, ResetDrawTypeScroll is
		// what puts the bar back.
		if((ChangeDrawTypeOptionScroll.GetComponent<UIScrollBar>().value == 1 && Game.GetInstance().userPrefs.drawType.Equals(Game.DrawType.DRAW_SINGLE)) || 
			(ChangeDrawTypeOptionScroll.GetComponent<UIScrollBar>().value == 0 && Game.GetInstance().userPrefs.drawType.Equals(Game.DrawType.DRAW_THREE)))
			openChangeDrawTypePopup();

		UpdateDrawTypeTextColor ();
	}

	/// <summary>
	/// Flips the current draw type rather than reading the bar, then restarts the deal so the new
	/// draw rule applies from the first card. The restart books the interrupted game as lost under
	/// the type it was played with, not the new one.
	/// </summary>
	public void ChangeDrawType(){
		SolitaireLog.Log ("CHANGE DRAW TYPE");
		if(Game.GetInstance().IsDrawThree() == true) {
			Game.GetInstance().userPrefs.ChangeDrawType(Game.DrawType.DRAW_SINGLE);
		} else {
			Game.GetInstance().userPrefs.ChangeDrawType(Game.DrawType.DRAW_THREE);
		}

		restartGame();
	}

	/// <summary>
	/// Type2 is lit at bar value 1, which is draw three, and Type1 at every other value.
	/// </summary>
	public void UpdateDrawTypeTextColor(){
		if (ChangeDrawTypeOptionScroll.GetComponent<UIScrollBar>().value == 1) {
			ChangeDrawTypeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.white;
			ChangeDrawTypeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.gray;
		} else {
			ChangeDrawTypeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.white;
			ChangeDrawTypeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.gray;
		}
	}

	/// <summary>
	/// Puts the bar back to the stored draw type, for example after the popup is declined.
	/// </summary>
	public void ResetDrawTypeScroll(){
		if (Game.GetInstance ().IsDrawThree ()) {
			ChangeDrawTypeOptionScroll.GetComponent<UIScrollBar> ().value = 1;
		} else {
			ChangeDrawTypeOptionScroll.GetComponent<UIScrollBar> ().value = 0;
		}
		UpdateDrawTypeTextColor ();
	}

	public void TryAndOpenScoreTypePopup(){
		if (!startOver)
			return;

		// On the score bar, position 0 means Vegas and position 1 means standard, the reverse of
		// ResetDrawTypeScroll's layout. The popup opens only when the bar points at the mode that
		// is not active.
		if((ChangeScoreTypeOptionScroll.GetComponent<UIScrollBar>().value == 0 && Game.GetInstance().userPrefs.scoreMode.Equals(Game.ScoreMode.STANDARD)) || 
			(ChangeScoreTypeOptionScroll.GetComponent<UIScrollBar>().value == 1 && Game.GetInstance().userPrefs.scoreMode.Equals(Game.ScoreMode.VEGAS)))
			openChangeScoreTypePopup();
		
		UpdateScoreTextColor();
	}


	/// <summary>
	/// Flips the scoring mode, shows or hides the Vegas display to match, and restarts the deal so
	/// the score starts fresh under the new rules. Only an interrupted Vegas game carries its score
	/// into the Vegas total.
	/// </summary>
	public void ChangeScoreType(){
		if(Game.GetInstance().IsVegas() == true) {
			Game.GetInstance().userPrefs.ChangeScoreMode(Game.ScoreMode.STANDARD);
			vegasMode.SetActive(false);
		} else {
			Game.GetInstance().userPrefs.ChangeScoreMode(Game.ScoreMode.VEGAS);
			vegasMode.SetActive (true);
		}

		restartGame ();
	}

	public void UpdateScoreTextColor(){
		if (ChangeScoreTypeOptionScroll.GetComponent<UIScrollBar>().value == 1) {
			ChangeScoreTypeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.white;
			ChangeScoreTypeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.gray;
		} else {
			ChangeScoreTypeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.white;
			ChangeScoreTypeOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.gray;
		}
	}

	public void ResetScoreTypeScroll(){
		// Vegas goes to 0 and standard to 1, matching the check in TryAndOpenScoreTypePopup.
		if(Game.GetInstance().IsVegas())
			ChangeScoreTypeOptionScroll.GetComponent<UIScrollBar> ().value = 0;
		else
			ChangeScoreTypeOptionScroll.GetComponent<UIScrollBar> ().value = 1;
		UpdateScoreTextColor ();
	}

	public void ChangeBackground(){
		UIScrollBar scroll = ChangeBackgroundOptionScroll.GetComponent<UIScrollBar>();
		// Passes the step count minus one, so a five-step bar at 0.5 gives interval 0.25, 0.5 /
		// 0.25 = 2, id 3, which undoes OnEnable's mapping.
		int id = ConvertValueToBkgId(scroll.value, (scroll.numberOfSteps-1));
		// This comparison uses the id before range checking, so an out-of-range id is compared as
		// computed.
		if(Game.GetInstance().userPrefs.gameBackground == id) return;
		// Any id outside 1 to numberOfSteps falls back to the first image.
		if (id > scroll.numberOfSteps || id < 1) {
			id = 1;
		}
		Game.GetInstance().userPrefs.gameBackground = id;
		updateGameBackground();
	}

	public void ChangeCardBackground(){
		UIScrollBar scroll = ChangeCardBackgroundOptionScroll.GetComponent<UIScrollBar>();
		int id = ConvertValueToBkgId(scroll.value, (scroll.numberOfSteps-1));
		if(Game.GetInstance().userPrefs.cardBackground == id) return;
		if (id > scroll.numberOfSteps || id < 1) {
			id = 1;
		}
		Game.GetInstance().userPrefs.cardBackground = id;
		updateCardBackground ();
	}

	/// <summary>
	/// Maps a scroll position to a 1-based image id; the second argument is the step count minus
	/// one. The value is rounded to one decimal before dividing by the interval. With three steps
	/// the argument is 2 and the interval is 0.5, so a value of 1 gives 1 / 0.5 = 2, returned as
	/// id 3.
	/// </summary>
	private int ConvertValueToBkgId(float value, int numberOfSteps){
		// A numberOfSteps of zero (a bar with one step) makes the interval infinite, and every
		// value then maps to id 1.
		float interval = 1.0f / numberOfSteps;
		double userValue = Math.Round (Convert.ToDouble (value), 1);
		double intervalValue = Convert.ToDouble (interval);
		double dBkgId = userValue / intervalValue;
		
		// Convert.ToInt32 rounds to the nearest integer, with halves going to the even one, rather
		// than truncating.
		return Convert.ToInt32 (dBkgId) + 1;
	}

	public void ChangeHintPermission(){
		SolitaireLog.Log(ChangeHintPermissionOptionScroll.GetComponent<UIScrollBar>().value);
		// Exact float comparisons: only bar values of exactly 0, 0.5 or 1 change the hint type.
		// Any other value leaves the preference unchanged, but the update delegate below still
		// runs.
		if(ChangeHintPermissionOptionScroll.GetComponent<UIScrollBar>().value == 0 && !Game.GetInstance().userPrefs.hintType.Equals(Game.HintType.NO_HINT)) {
			Game.GetInstance().userPrefs.ChangeHintType(Game.HintType.NO_HINT);
		}
		if(ChangeHintPermissionOptionScroll.GetComponent<UIScrollBar>().value == 0.5 && !Game.GetInstance().userPrefs.hintType.Equals(Game.HintType.MANUAL_HINT)) {
			Game.GetInstance().userPrefs.ChangeHintType(Game.HintType.MANUAL_HINT);
		}
		if(ChangeHintPermissionOptionScroll.GetComponent<UIScrollBar>().value == 1 && !Game.GetInstance().userPrefs.hintType.Equals(Game.HintType.AUTO_HINT)) {
			Game.GetInstance().userPrefs.ChangeHintType(Game.HintType.AUTO_HINT);
		}
		// Calls the menu controller's hint-status update with isStart left false, after any
		// preference change above.
		_updateHintPermission();

		UpdateHintTextColor ();
	}

	/// <summary>
	/// Same exact-value rule as ChangeHintPermission. A bar value other than 0, 0.5 or 1 leaves all
	/// three labels as they were.
	/// </summary>
	public void UpdateHintTextColor() {
		if (ChangeHintPermissionOptionScroll.GetComponent<UIScrollBar>().value == 0) {
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.white;
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.gray;
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type3").GetComponent<UILabel> ().color = Color.gray;
		}
		if (ChangeHintPermissionOptionScroll.GetComponent<UIScrollBar>().value == 0.5) {
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.gray;
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.white;
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type3").GetComponent<UILabel> ().color = Color.gray;
		}
		if (ChangeHintPermissionOptionScroll.GetComponent<UIScrollBar>().value == 1) {
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.gray;
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.gray;
			ChangeHintPermissionOptionScroll.transform.FindChild ("Foreground").FindChild ("Type3").GetComponent<UILabel> ().color = Color.white;
		}
	}

    /// <summary>
    /// Dispatcher callback for "turn_on_sound_option_event". It stores the flag, saves the
    /// preferences, asks for music to start, and then relabels the sound bar. The bar value itself
    /// is not changed here.
    /// </summary>
    public void TurnOnSound(Renvarix.IEvent evnt)
    {
        Game.GetInstance().userPrefs.soundOn = true;
        Game.GetInstance().SavePreferences();
        Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("play_game_music_event");
        UpdateSoundTextColor();
    }

    /// <summary>
    /// Mirror of TurnOnSound: clears the flag, saves, and dispatches the stop-music event.
    /// </summary>
    public void TurnOffSound(Renvarix.IEvent evnt)
    {
        Game.GetInstance().userPrefs.soundOn = false;
        Game.GetInstance().SavePreferences();
        Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("stop_game_music_event");
        UpdateSoundTextColor();
    }

	/// <summary>
	/// Overload with the dispatcher's callback signature, so the UPDATE_SOUND_TEXT_COLOR event can
	/// reach the parameterless version.
	/// </summary>
	public void UpdateSoundTextColor(Renvarix.IEvent evnt) {
		UpdateSoundTextColor ();
	}

	public void UpdateSoundTextColor() {
		// Reads the bar rather than the preference, so the labels follow whatever value the bar
		// holds at that moment: Type2 lit at 1, Type1 otherwise.
		if (ChangeSoundOptionScroll.GetComponent<UIScrollBar> ().value == 1) {
			ChangeSoundOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.white;
			ChangeSoundOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.gray;
		} else {
			ChangeSoundOptionScroll.transform.FindChild ("Foreground").FindChild ("Type1").GetComponent<UILabel> ().color = Color.white;
			ChangeSoundOptionScroll.transform.FindChild ("Foreground").FindChild ("Type2").GetComponent<UILabel> ().color = Color.gray;
		}
	}
	#endregion
}
