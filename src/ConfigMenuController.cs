/*
 * Drives the settings menu. It shows the app version and keeps the sound toggle's sprites in step
 * with the saved preference. It also answers sound on and off events from the shared event
 * dispatcher by updating the toggle, saving preferences and dispatching a music start or stop
 * event. Other public methods switch the panel's scroll view, restore purchases, open the market
 * page and open a web view.
 */
using UnityEngine;
using Renvarix;
using Renvarix.Solitaire.Plugins;
using Renvarix.Solitaire.Plugins.Implementations;
using Renvarix.Solitaire.Model;

public class ConfigMenuController : MonoBehaviour{

	public const string TURN_ON_SOUND_OPTION_EVENT  = "turn_on_sound_option_event";
	public const string TURN_OFF_SOUND_OPTION_EVENT = "turn_off_sound_option_event";

	public UISprite soundSpriteBkg;
	public UIButton soundButtonBkg;
	public UILabel _appVersion;
	
	private void Awake()
	{
		_appVersion.text = new TrackedBundleVersion().current.version;
	}

	private void OnEnable() {
		// The toggle opens on the saved setting.
		string sprite = Game.GetInstance().userPrefs.soundOn ? "config_item_toggle_bkg_on" : "config_item_toggle_bkg_off";
		soundSpriteBkg.spriteName = sprite;
		soundButtonBkg.normalSprite = sprite;
		// MarkAsChanged makes the sprite redraw with the new name.
		soundSpriteBkg.MarkAsChanged();
	}

	private void Start(){
		// The listeners are added here and dropped in OnDestroy using the same event names and
		// method groups.
		RenvarixLib.instance.eventDispatcher.addListener(TURN_ON_SOUND_OPTION_EVENT, TurnOnSound);
		RenvarixLib.instance.eventDispatcher.addListener(TURN_OFF_SOUND_OPTION_EVENT, TurnOffSound);
	}

	private void OnDestroy() {
		RenvarixLib.instance.eventDispatcher.dropListener(TURN_ON_SOUND_OPTION_EVENT, TurnOnSound);
		RenvarixLib.instance.eventDispatcher.dropListener(TURN_OFF_SOUND_OPTION_EVENT, TurnOffSound);
	}

	public void EnableScroll() {
		transform.FindChild("ConfigMenuPanel").GetComponent<UIScrollView>().enabled = true;
	}

	public void DisableScroll() {
		transform.FindChild("ConfigMenuPanel").GetComponent<UIScrollView>().enabled = false;
	}

	/// <summary>
	/// Handles TURN_ON_SOUND_OPTION_EVENT; the event argument is not read.
	/// </summary>
	public void TurnOnSound(IEvent evnt) {

		soundSpriteBkg.spriteName = "config_item_toggle_bkg_on";
		soundButtonBkg.normalSprite = "config_item_toggle_bkg_on";

		soundSpriteBkg.MarkAsChanged();

		// The flag is saved before play_game_music_event is dispatched, so handlers of that event
		// see soundOn already true.
		Game.GetInstance().userPrefs.soundOn = true;
		Game.GetInstance().SavePreferences();
		RenvarixLib.instance.eventDispatcher.dispatch("play_game_music_event");
	}
	
	/// <summary>
	/// Mirror of TurnOnSound: it shows the off sprite, saves soundOn as false, then dispatches
	/// stop_game_music_event.
	/// </summary>
	public void TurnOffSound(IEvent evnt) {

		soundSpriteBkg.spriteName = "config_item_toggle_bkg_off";
		soundButtonBkg.normalSprite = "config_item_toggle_bkg_off";
		
		soundSpriteBkg.MarkAsChanged();

		Game.GetInstance().userPrefs.soundOn = false;
		Game.GetInstance().SavePreferences();
		RenvarixLib.instance.eventDispatcher.dispatch("stop_game_music_event");
	}

    public void RestoreBillingPurchase() {
		Renvarix.Android.SmartAds.SharedInstance.RestorePurchases();
    }

    public void OpenGamePage() {
		SolitairePlugins.Instance.GoToAppMarketPage();
    }

	public void OpenSACPage(){
		Debug.Log(UserPrefs.GenerateFullURL ());
		EtceteraAndroid.showCustomWebView(UserPrefs.GenerateFullURL(), true, false);
	}
}
