using UnityEngine;

/// <summary>
/// Plays the game's music and sound effects on the object tagged "AudioController", through three
/// AudioSources it adds to that object: the looping music, one-shot effects and the looping card
/// drag. Clips load from Resources/Sounds. AudioController decides whether sound is on.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
	private AudioSource _music;
	private AudioSource _effects;
	private AudioSource _drag;

	private AudioClip _buttonClip;
	private AudioClip _cardDragClip;
	private AudioClip _cardToFoundationClip;
	private AudioClip _warningClip;
	private AudioClip _winningClip;

	void Awake()
	{
		_music = gameObject.AddComponent<AudioSource>();
		_music.clip = Load("game_music");
		_music.loop = true;

		_effects = gameObject.AddComponent<AudioSource>();

		_drag = gameObject.AddComponent<AudioSource>();
		_drag.loop = true;

		_buttonClip = Load("button");
		_cardDragClip = Load("card_drag");
		_cardToFoundationClip = Load("card_to_foundation");
		_warningClip = Load("warning");
		_winningClip = Load("winning");
		_drag.clip = _cardDragClip;
	}

	private static AudioClip Load(string name)
	{
		return Resources.Load("Sounds/" + name) as AudioClip;
	}

	/// <summary>
	/// Music already playing goes on from where it is.
	/// </summary>
	public void PlayGameMusic()
	{
		if (!_music.isPlaying)
		{
			_music.Play();
		}
	}

	public void StopGameMusic()
	{
		_music.Stop();
	}

	public void PlayButtonSound()
	{
		PlayEffect(_buttonClip);
	}

	public void PlayCardDragSound()
	{
		PlayEffect(_cardDragClip);
	}

	public void PlayCardDragSoundInLoop()
	{
		if (!_drag.isPlaying)
		{
			_drag.Play();
		}
	}

	public void StopCardDragSound()
	{
		_drag.Stop();
	}

	public void PlayCardToFoundationSound()
	{
		PlayEffect(_cardToFoundationClip);
	}

	public void PlayWarningSound()
	{
		PlayEffect(_warningClip);
	}

	public void PlayWinningSound()
	{
		PlayEffect(_winningClip);
	}

	private void PlayEffect(AudioClip clip)
	{
		_effects.PlayOneShot(clip);
	}
}
