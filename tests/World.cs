// The tests' harness: a fresh world for each test (engine, the game's singletons, a temporary data
// folder), the example's Player to drive it, and short readers of the model, the scene and the prefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Renvarix.Android;
using Renvarix.Solitaire.Model;
using Renvarix.Solitaire.Plugins.Implementations;
using Renvarix.Solitaire.Views;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
	protected const string UI = "UI Root/Camera/Controller/";
	const BindingFlags ALL = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	static readonly Type[] SINGLETONS = { typeof(CardModelViewManager), typeof(LocalizationController), typeof(BannerMetricsHelper), typeof(GameServices), typeof(SolitairePlugins) };

	protected Player P;
	protected readonly StringWriter Out = new StringWriter();
	readonly TextWriter _console = Console.Out;
	readonly List<string> _dirs = new List<string>();

	protected World()
	{
		Console.SetOut(Out);
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("SOLITAIRE_MINIMUM_VERSION", null);
		Environment.SetEnvironmentVariable("SOLITAIRE_LATEST_VERSION", null);
		Console.SetOut(_console);
		_dirs.Where(Directory.Exists).ToList().ForEach(d => Directory.Delete(d, true));
	}

	/// <summary>
	/// As a new start of the app: no scene, new singletons and listeners; a new data folder unless keep.
	/// </summary>
	protected void Clean(string store = "playstore", SystemLanguage language = SystemLanguage.English, bool keep = false)
	{
		EngineHost.Reset();
		typeof(Game).GetField("instance", ALL).SetValue(null, null);
		foreach (Type t in SINGLETONS)
		{
			typeof(Singleton<>).MakeGenericType(t).GetField("_instance", ALL).SetValue(null, null);
		}
		foreach (Type t in new[] { typeof(SmartAds), typeof(SolitairePlugins), typeof(InviteFriendConfig), typeof(RateAppStandalone) })
		{
			t.GetFields(ALL).First(f => f.IsStatic && f.FieldType == t && !f.IsInitOnly).SetValue(null, null);
		}
		((IDictionary)Field(Renvarix.RenvarixLib.instance.eventDispatcher, "_listeners")).Clear();
		BannerMetricsHelper.onBannerMetricsDelegate = null;
		if (!keep)
		{
			_dirs.Add(EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "solitaire-test-" + Guid.NewGuid().ToString("N")));
		}
		EngineHost.Store = store;
		EngineHost.Language = language;
		P = new Player();
	}

	protected void Boot(string store = "playstore", SystemLanguage language = SystemLanguage.English)
	{
		Clean(store, language);
		P.Start();
	}

	/// <summary>
	/// The app started again on the same data folder.
	/// </summary>
	protected void Relaunch()
	{
		Clean(EngineHost.Store, EngineHost.Language, true);
		P.Start();
	}

	/// <summary>
	/// Starts the app with the model as the saved game the player did not quit: the game resumes it.
	/// </summary>
	protected void Resume(GameModel model, Action<UserPrefs> prefs = null, bool keep = false)
	{
		Clean(keep: keep);
		U.userQuitGame = false;
		prefs?.Invoke(U);
		Game.GetInstance().SaveGame(model);
		P.Start();
		Assert.Equal(Scenes.GAME, EngineHost.CurrentScene);
	}

	protected void Do(params string[] lines)
	{
		foreach (string line in lines)
		{
			string said = P.Do(line);
			Assert.False(said.StartsWith("no ") || said.StartsWith("nothing") || said.StartsWith("unknown") || said.StartsWith("commands"), line + ": " + said);
		}
	}

	protected static object Field(object owner, string name)
	{
		return owner.GetType().GetField(name, ALL).GetValue(owner);
	}

	protected static UserPrefs U => Game.GetInstance().userPrefs;
	protected static GameController GC => GameObject.Find("Controller").GetComponent<GameController>();
	protected static GameModel M => (GameModel)Field(GC, "gameModel");
	protected static GameStatistics One => U.DrawOneStatistics;

	/// <summary>
	/// Whether an object of that name is active in the scene (a menu or popup is open).
	/// </summary>
	protected static bool Open(string name) => GameObject.Find(name) != null;

	protected static Transform Tr(string path)
	{
		int slash = path.IndexOf('/');
		return slash < 0 ? GameObject.Find(path).transform : GameObject.Find(path.Substring(0, slash)).transform.Find(path.Substring(slash + 1));
	}

	protected static string Label(string path) => Tr(path).GetComponent<UILabel>().text;
	protected static UIButton Btn(string name) => GameObject.Find(name).GetComponent<UIButton>();
	protected static AbstractCardContainer Pile(string name) => GameObject.Find(name).GetComponent<AbstractCardContainer>();
	protected static string Sprite(Transform t) => t.GetComponent<SpriteRenderer>().sprite?.name;
	protected static bool Glows(Component c) => c.transform.Find("glow").GetComponent<SpriteRenderer>().enabled;
	protected static bool IsClone(CardView c) => Singleton<CardModelViewManager>.Instance.getModelFromView(c) == null;
	protected static IEnumerable<string> Containers => Enum.GetNames(typeof(CardModelParam.Containers));
	protected static IEnumerable<CardView> AllCards => Containers.SelectMany(n => Pile(n).cards);
	protected static CardView Card(string face) => AllCards.First(c => Sprite(c.transform.Find("front")) == face);

	/// <summary>
	/// The clips played on the AudioController object, oldest first.
	/// </summary>
	protected static List<string> Played => GameObject.FindWithTag("AudioController").GetComponents<AudioSource>().SelectMany(a => a.played).Select(c => c.name).ToList();
	protected static bool Music => GameObject.FindWithTag("AudioController").GetComponents<AudioSource>().Any(a => a.clip?.name == "game_music" && a.isPlaying);

	/// <summary>
	/// A card as "h8" (face up) or "H8" (face down): suit letter c, d, h or s and the value.
	/// </summary>
	protected static Card C(string s, bool? down = null) => new Card((Card.Suits)"cdhs".IndexOf(char.ToLower(s[0])), int.Parse(s.Substring(1)), down ?? char.IsUpper(s[0]));
	protected static string N(Card c) => (c.Flipped ? "CDHS" : "cdhs")[(int)c.Suit] + c.Value.ToString();
	static List<Card> L(string s, bool? down = null) => s.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => C(x, down)).ToList();

	/// <summary>
	/// A position: table piles split by '|' (bottom card first); foundations as "h12" for the hearts from
	/// the ace to 12; the waste and the deck (its top card last).
	/// </summary>
	protected static GameModel Board(string table, string found = "", string waste = "", string deck = "", int score = 0, bool canceled = false)
	{
		List<Card>[] t = table.Split('|').Concat(Enumerable.Repeat("", 7)).Take(7).Select(p => L(p)).ToArray();
		List<Card>[] f = found.Split('|').Concat(Enumerable.Repeat("", 4)).Take(4)
			.Select(p => p == "" ? new List<Card>() : Enumerable.Range(1, int.Parse(p.Substring(1))).Select(v => C(p[0] + v.ToString())).ToList()).ToArray();
		Deck d = new Deck(false, 0);
		d.RemoveRange(0, 52);
		d.AddCardPile(L(deck, true), 0);
		return new GameModel(new Foundation(f[0], f[1], f[2], f[3]), new Table(t[0], t[1], t[2], t[3], t[4], t[5], t[6]), new WastePile(L(waste, false)), d,
			score, default(TimeSpan), 0, true, 0, 0, false, false, canceled);
	}

	/// <summary>
	/// A board won but for the hearts king on the first table pile (auto-complete already declined).
	/// </summary>
	protected static GameModel LastKing(int score = 0) => Board("h13", "h12|c13|d13|s13", score: score, canceled: true);

	protected static GameModel Dealt(int seed)
	{
		GameModel m = new GameModel(seed);
		m.Deal();
		return m;
	}

	/// <summary>
	/// The model's piles in Board's notation, in Containers order: 7 table, 4 foundation, deck, waste.
	/// </summary>
	protected static string Cards(GameModel m) => string.Join("|", Enum.GetValues(typeof(CardModelParam.Containers)).Cast<CardModelParam.Containers>().Select(c => string.Join(" ", m.GetContainer(c).Select(N))));

	/// <summary>
	/// Every pile on screen shows the model's pile: the same cards, face up or with the chosen back.
	/// </summary>
	protected static void Shown()
	{
		foreach (CardModelParam.Containers c in Enum.GetValues(typeof(CardModelParam.Containers)))
		{
			Assert.Equal(string.Join(" ", M.GetContainer(c).Select(k => k.Flipped ? "[cardBkg_0" + U.cardBackground + "]" : k.Suit.ToString().ToLower() + "_" + k.Value)),
				string.Join(" ", Pile(c.ToString()).cards.Select(Player.Shows)));
		}
	}
}
