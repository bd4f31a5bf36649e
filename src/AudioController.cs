/*
 * Forwards game sound requests to a MusicPlayer component on the object tagged AudioController.
 * Start subscribes two handlers to the Renvarix event dispatcher's music events, looks up that
 * object and starts game music if the user's sound preference is on. OnDestroy removes the same
 * two handlers. Start must have run before any other method here, since they all use the object it
 * finds.
 */
using UnityEngine;
using Renvarix;

public class AudioController : MonoBehaviour {

	public const string PLAY_GAME_MUSIC_EVENT = "play_game_music_event";
	public const string STOP_GAME_MUSIC_EVENT = "stop_game_music_event";

	private GameObject _audioController;

	void Start () {

		// The same method references are passed to dropListener in OnDestroy, so the subscription
		// ends with this component.
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener (PLAY_GAME_MUSIC_EVENT, StartGameMusic);
		Renvarix.RenvarixLib.instance.eventDispatcher.addListener (STOP_GAME_MUSIC_EVENT, StopGameMusic);

		_audioController = GameObject.FindWithTag ("AudioController");

		if (Game.GetInstance ().userPrefs.soundOn) {
			_audioController.GetComponent<MusicPlayer> ().PlayGameMusic ();
		}
	}

	void Update () {
	
	}

	void OnDestroy(){
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener (PLAY_GAME_MUSIC_EVENT, StartGameMusic);
		Renvarix.RenvarixLib.instance.eventDispatcher.dropListener (STOP_GAME_MUSIC_EVENT, StopGameMusic);
	}

	/// <summary>
	/// Each effect method reads userPrefs.soundOn at call time, so a change to the preference takes
	/// effect on the next sound.
	/// </summary>
	public void PlayButtonSound() {
		if (Game.GetInstance ().userPrefs.soundOn) {
			_audioController.GetComponent<MusicPlayer> ().PlayButtonSound ();
		}
	}

	public void PlayCardDragSound () {
		if (Game.GetInstance ().userPrefs.soundOn) {
			_audioController.GetComponent<MusicPlayer> ().PlayCardDragSound ();
		}
	}

	public void PlayCardDragSoundInLoop() {
		if (Game.GetInstance ().userPrefs.soundOn) {
			_audioController.GetComponent<MusicPlayer> ().PlayCardDragSoundInLoop ();
		}
	}

	/// <summary>
	/// Not gated by soundOn, so a looping drag sound can still be stopped after sound is turned
	/// off.
	/// </summary>
	public void StopCardDragSound () {
		_audioController.GetComponent<MusicPlayer> ().StopCardDragSound ();
	}

	public void PlayCardToFoundationSound () {
		if (Game.GetInstance ().userPrefs.soundOn) {
			_audioController.GetComponent<MusicPlayer> ().PlayCardToFoundationSound();
		}
	}

	public void PlayWarningSound () {
		if (Game.GetInstance ().userPrefs.soundOn) {
			_audioController.GetComponent<MusicPlayer> ().PlayWarningSound ();
		}
	}

	public void PlayWinningSound () {
		if (Game.GetInstance ().userPrefs.soundOn) {
			_audioController.GetComponent<MusicPlayer> ().PlayWinningSound ();
		}
	}
		
	/// <summary>
	/// Both event handlers ignore the event argument and the soundOn preference.
	/// </summary>
	public void StopGameMusic(IEvent evnt) {
		_audioController.GetComponent<MusicPlayer> ().StopGameMusic ();
	}

	public void StartGameMusic(IEvent evnt) {
		_audioController.GetComponent<MusicPlayer> ().PlayGameMusic ();
	}

}
