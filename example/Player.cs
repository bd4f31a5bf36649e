// The host's part: runs the frames, turns typed commands into a player's touches and keys, and prints what the
// screen shows. It reads the scene only; the game's rules stay in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using Renvarix.Solitaire.Views;

public class Player
{
	public const string HELP = "commands: tap NAME | drag CARD PILE | scroll NAME VALUE | back | menu | wait SECONDS | pause | show | quit";

	/// <summary>
	/// Frames run after each command, so that the animations it starts have ended.
	/// </summary>
	public static float SETTLE_SECONDS = 1f;

	static readonly string[] PILES = { "Deck", "WastePile", "FoundationPile1", "FoundationPile2", "FoundationPile3", "FoundationPile4",
		"TablePile1", "TablePile2", "TablePile3", "TablePile4", "TablePile5", "TablePile6", "TablePile7" };

	string _scene;
	Dictionary<UILabel, string> _labels = new Dictionary<UILabel, string>();
	HashSet<string> _glows = new HashSet<string>();
	string _background;
	StringBuilder _seen = new StringBuilder();

	public bool Quit { get; private set; }

	/// <summary>
	/// Registers the scenes and opens the start screen, as the phone does when the app starts.
	/// </summary>
	public string Start()
	{
		Scenes.Register();
		EngineHost.LoadScene(Scenes.START);
		Settle(SETTLE_SECONDS);
		return Screen(true);
	}

	public string Do(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return "";
		}
		string error = Act(words);
		if (error != null)
		{
			return error + "\n";
		}
		if (Quit)
		{
			return "bye\n";
		}
		if (words[0] != "wait")
		{
			Settle(SETTLE_SECONDS);
		}
		if (EngineHost.QuitRequested)
		{
			EngineHost.DestroyScene();
			Quit = true;
			return "the app quit\n";
		}
		return Screen(words[0] == "show");
	}

	string Act(string[] words)
	{
		float number;
		switch (words[0])
		{
			case "tap":
				return words.Length == 2 ? Tap(words[1]) : HELP;
			case "drag":
				return words.Length == 3 ? Drag(words[1], words[2]) : HELP;
			case "scroll":
				if (words.Length != 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					return HELP;
				}
				UIScrollBar bar = Find<UIScrollBar>(words[1]);
				if (bar == null)
				{
					return "no scroll bar named " + words[1];
				}
				bar.value = number;
				return null;
			case "back":
				Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("native_back_pressed");
				return null;
			case "menu":
				Renvarix.RenvarixLib.instance.eventDispatcher.dispatch("native_menu_pressed");
				return null;
			case "wait":
				if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					return HELP;
				}
				Wait(number);
				return null;
			case "pause":
				foreach (GameObject go in EngineHost.SceneObjects.ToArray())
				{
					go.SendMessage("OnApplicationPause", true);
				}
				return null;
			case "show":
				return null;
			case "quit":
				EngineHost.DestroyScene();
				Quit = true;
				return null;
		}
		return "unknown command " + words[0] + "; " + HELP;
	}

	/// <summary>
	/// Runs frames for the given time while the real clock runs too: the game's clock is a stopwatch.
	/// </summary>
	public void Wait(float seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (DateTime.UtcNow < end)
		{
			Frame();
			Thread.Sleep(TimeSpan.FromSeconds(EngineHost.FrameTime));
		}
	}

	public void Settle(float seconds)
	{
		for (float end = Time.time + seconds; Time.time < end; )
		{
			Frame();
		}
	}

	/// <summary>
	/// One frame, then what it showed for a moment: a new scene, labels that changed, cards that began to glow, a
	/// new background.
	/// </summary>
	void Frame()
	{
		EngineHost.Step();
		if (_scene != EngineHost.CurrentScene)
		{
			_scene = EngineHost.CurrentScene;
			_labels.Clear();
			_seen.AppendLine("== " + _scene + " ==");
			// The new scene's scripts start on the next frame, before anything of it is shown.
			return;
		}
		HashSet<string> glows = new HashSet<string>();
		foreach (GameObject go in EngineHost.SceneObjects)
		{
			UILabel label = go.GetComponent<UILabel>();
			string text;
			if (label != null && go.activeInHierarchy && label.text != "" && (!_labels.TryGetValue(label, out text) || text != label.text))
			{
				_labels[label] = label.text;
				_seen.AppendLine(Path(go.transform) + " = " + label.text);
			}
			Transform glow = go.transform.Find("glow");
			if (go.activeInHierarchy && glow != null && glow.GetComponent<SpriteRenderer>().enabled)
			{
				CardView card = go.GetComponent<CardView>();
				string what = card != null ? Shows(card) + " in " + card.transform.parent.name : go.name;
				if (glows.Add(what) && !_glows.Contains(what))
				{
					_seen.AppendLine("glow: " + what);
				}
			}
		}
		_glows = glows;
		GameObject background = GameObject.Find("Background");
		Texture texture = background == null ? null : background.GetComponent<Renderer>().material.mainTexture;
		if (texture != null && texture.name != _background)
		{
			_background = texture.name;
			_seen.AppendLine("Background = " + _background);
		}
	}

	/// <summary>
	/// A card by its face sprite, a pile (its top card; an empty pile only where it is a button: the deck), or a button.
	/// </summary>
	string Tap(string name)
	{
		CardView card = FindCard(name) ?? TopCard(name);
		if (card != null)
		{
			Touch(card);
			return null;
		}
		UIButton button = Find<UIButton>(name);
		if (button == null)
		{
			return "nothing to tap named " + name;
		}
		button.gameObject.SendMessage("OnClick");
		return null;
	}

	string Drag(string cardName, string pileName)
	{
		CardView card = FindCard(cardName);
		AbstractCardContainer pile = Find<AbstractCardContainer>(pileName);
		if (card == null || pile == null)
		{
			return card == null ? "no card " + cardName : "no pile " + pileName;
		}
		Touch(card, pile.cards.Count > 0 ? pile.cards[pile.cards.Count - 1].transform.position : pile.transform.position);
		return null;
	}

	/// <summary>
	/// Presses a card, drags it to the point over a few frames when one is given, and lets go.
	/// </summary>
	public void Touch(CardView card, Vector3? to = null)
	{
		Vector3 from = card.transform.position;
		Input.mousePosition = from;
		card.gameObject.SendMessage("OnMouseDown");
		for (int i = 1; to != null && i <= 5; i++)
		{
			Input.mousePosition = Vector3.Lerp(from, to.Value, i / 5f);
			card.gameObject.SendMessage("OnMouseDrag");
			Frame();
		}
		card.gameObject.SendMessage("OnMouseUp");
	}

	static T Find<T>(string name) where T : Component
	{
		foreach (GameObject go in EngineHost.SceneObjects)
		{
			if (go.name == name && go.activeInHierarchy && go.GetComponent<T>() != null)
			{
				return go.GetComponent<T>();
			}
		}
		return null;
	}

	static CardView TopCard(string pileName)
	{
		AbstractCardContainer pile = Find<AbstractCardContainer>(pileName);
		return pile != null && pile.cards.Count > 0 ? pile.cards[pile.cards.Count - 1] : null;
	}

	static CardView FindCard(string face)
	{
		foreach (string name in PILES)
		{
			AbstractCardContainer pile = Find<AbstractCardContainer>(name);
			foreach (CardView card in pile != null ? pile.cards : new List<CardView>())
			{
				if (Sprite(card, "front") == face)
				{
					return card;
				}
			}
		}
		return null;
	}

	static string Sprite(Component owner, string child)
	{
		SpriteRenderer renderer = child == null ? owner.GetComponent<SpriteRenderer>() : owner.transform.Find(child).GetComponent<SpriteRenderer>();
		return renderer.sprite == null ? "-" : renderer.sprite.name;
	}

	/// <summary>
	/// The face sprite, or the back sprite in brackets while the card is turned.
	/// </summary>
	public static string Shows(CardView card)
	{
		bool faceUp = Quaternion.Angle(card.transform.rotation, Quaternion.identity) < 90f;
		return faceUp ? Sprite(card, "front") : "[" + Sprite(card, "back") + "]";
	}

	/// <summary>
	/// What the frames showed since the last screen, each pile's cards, and the open menu or popup; with all, every
	/// label, scroll bar and button too.
	/// </summary>
	public string Screen(bool all)
	{
		StringBuilder sb = new StringBuilder(_seen.ToString());
		_seen.Clear();
		foreach (string name in PILES)
		{
			AbstractCardContainer pile = Find<AbstractCardContainer>(name);
			if (pile != null)
			{
				sb.Append(name + (name == "Deck" ? " (" + Sprite(pile, null) + ")" : "") + ":");
				for (int i = 0, run = 1; i < pile.cards.Count; i += run, run = 1)
				{
					while (i + run < pile.cards.Count && Shows(pile.cards[i + run]) == Shows(pile.cards[i]))
					{
						run++;
					}
					sb.Append(" " + Shows(pile.cards[i]) + (run > 1 ? " x" + run : ""));
				}
				sb.AppendLine();
			}
		}
		List<string> buttons = new List<string>();
		foreach (GameObject go in EngineHost.SceneObjects)
		{
			if (!go.activeInHierarchy)
			{
				continue;
			}
			UILabel label = go.GetComponent<UILabel>();
			UIScrollBar bar = go.GetComponent<UIScrollBar>();
			if (all && (label != null && label.text != "" || bar != null))
			{
				sb.AppendLine(Path(go.transform) + " = " + (bar != null ? bar.value.ToString(CultureInfo.InvariantCulture) : label.text));
			}
			Transform parent = go.transform.parent;
			if (parent != null && (parent.name == "Menus" || parent.name == "Popups") && !go.name.EndsWith("BkgCollider"))
			{
				sb.AppendLine("open: " + go.name);
			}
			UIButton button = go.GetComponent<UIButton>();
			if (all && button != null && go.GetComponent<AbstractCardContainer>() == null)
			{
				UISprite sprite = go.GetComponent<UISprite>();
				string look = sprite != null && !string.IsNullOrEmpty(sprite.spriteName) ? " " + sprite.spriteName : "";
				buttons.Add(go.name + look + (button.isEnabled ? "" : " (disabled)"));
			}
		}
		if (buttons.Count > 0)
		{
			sb.AppendLine("buttons: " + string.Join(", ", buttons));
		}
		return sb.ToString();
	}

	static string Path(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null && p.name != "Controller"; p = p.parent)
		{
			path = p.name + "/" + path;
		}
		return path;
	}
}
