// Stand-in for the Unity engine's drawing and sound parts (UnityEngine): Renderer, SpriteRenderer,
// Material, Texture, Sprite, Camera, AudioSource, AudioClip and TextAsset. Nothing is drawn or heard:
// they keep what they were given, and an AudioSource logs what it plays through Debug.Log.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	/// <summary>
	/// The text of a resource file.
	/// </summary>
	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}

	public class Material : Object
	{
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureScale { get; set; }
	}

	/// <summary>
	/// Draws its object; `material` is made on first use.
	/// </summary>
	public class Renderer : Component
	{
		private Material _material;

		public bool enabled { get; set; } = true;

		public Material material
		{
			get { return _material ??= new Material { name = name }; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	/// <summary>
	/// Screen units are world units here: ScreenToWorldPoint gives the point back.
	/// </summary>
	public class Camera : Behaviour
	{
		/// <summary>
		/// The first active scene object tagged "MainCamera" that has a Camera, or null.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineHost.scene)
				{
					Camera camera = go.tag == "MainCamera" && go.activeInHierarchy ? go.GetComponent<Camera>() : null;
					if (camera is not null)
					{
						return camera;
					}
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}
	}

	/// <summary>
	/// With no sound device: remembers the clips it played (`played`, not a Unity member) and logs
	/// them. A played clip counts as playing until Stop.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public readonly List<AudioClip> played = new List<AudioClip>();

		public void Play()
		{
			if (clip is not null)
			{
				isPlaying = true;
				played.Add(clip);
				Debug.Log("[audio] " + name + " plays " + clip.name + (loop ? " (loop)" : ""));
			}
		}

		public void Stop()
		{
			if (isPlaying)
			{
				isPlaying = false;
				Debug.Log("[audio] " + name + " stops " + clip?.name);
			}
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip is not null)
			{
				played.Add(clip);
				Debug.Log("[audio] " + name + " plays once " + clip.name);
			}
		}
	}
}
