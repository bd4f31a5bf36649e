using UnityEngine;

/// <summary>
/// Turns the sound on or off from a control: the config menu's toggle flips the saved setting, the
/// options menu's bar follows its value. ConfigMenuController and OptionsMenuController act on the
/// events sent here.
/// </summary>
public class ChangeSoundOption : MonoBehaviour {

	public void Toggle() {
		Dispatch(!Game.GetInstance().userPrefs.soundOn);
	}

	/// <summary>
	/// The bar at 1 means on. A value that already matches the setting (the menu placing the bar
	/// as it opens) only recolours the labels; the on and off handlers recolour them themselves.
	/// </summary>
	public void FollowScroll() {
		bool on = GetComponent<UIScrollBar>().value == 1;
		if (on != Game.GetInstance().userPrefs.soundOn) {
			Dispatch(on);
		} else {
			Renvarix.RenvarixLib.instance.eventDispatcher.dispatch(OptionsMenuController.UPDATE_SOUND_TEXT_COLOR);
		}
	}

	private void Dispatch(bool on) {
		Renvarix.RenvarixLib.instance.eventDispatcher.dispatch(on ? ConfigMenuController.TURN_ON_SOUND_OPTION_EVENT : ConfigMenuController.TURN_OFF_SOUND_OPTION_EVENT);
	}
}
