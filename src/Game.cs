using System;
using System.IO;
using Newtonsoft.Json;
using Renvarix.Solitaire.Model;

/// <summary>
/// The one app-wide object: the player's preferences and the saved game, both kept as JSON
/// (Json.NET) in Application.persistentDataPath. The model's JsonProperty and JsonIgnore marks
/// decide what is written.
/// </summary>
public class Game
{
	public enum Mode
	{
		SINGLE,
		MULTI
	}

	public enum ScoreMode
	{
		STANDARD,
		VEGAS
	}

	public enum DrawType
	{
		DRAW_SINGLE,
		DRAW_THREE
	}

	public enum HintType
	{
		NO_HINT,
		MANUAL_HINT,
		AUTO_HINT
	}

	private const string SAVE_FILE = "savedGame.json";
	private const string PREFERENCES_FILE = "userPrefs.json";

	/// <summary>
	/// References are kept so the cards in the undo stack are the very cards in the piles after
	/// loading, with the same face, as they were when saved.
	/// </summary>
	private static readonly JsonSerializerSettings gameSettings = new JsonSerializerSettings
	{
		PreserveReferencesHandling = PreserveReferencesHandling.Objects
	};

	private static Game instance;

	public UserPrefs userPrefs;

	/// <summary>
	/// Set once a game is won: the scene then deletes the saved game instead of writing it.
	/// </summary>
	public bool DontSave;

	/// <summary>
	/// Reads the preferences file when there is one; without one the preferences are the defaults.
	/// </summary>
	private Game()
	{
		string json = ReadPreferences();
		userPrefs = json.Length > 0 ? JsonConvert.DeserializeObject<UserPrefs>(json) : new UserPrefs();
	}

	public static Game GetInstance()
	{
		if (instance == null)
		{
			instance = new Game();
		}

		return instance;
	}

	public bool IsVegas()
	{
		return userPrefs.scoreMode == ScoreMode.VEGAS;
	}

	public bool IsDrawThree()
	{
		return userPrefs.drawType == DrawType.DRAW_THREE;
	}

	public bool HasSavedGame()
	{
		return File.Exists(FilePath(SAVE_FILE));
	}

	public GameModel LoadGame()
	{
		return JsonConvert.DeserializeObject<GameModel>(File.ReadAllText(FilePath(SAVE_FILE)), gameSettings);
	}

	public void SaveGame(GameModel gameModel)
	{
		WriteFile(SAVE_FILE, JsonConvert.SerializeObject(gameModel, gameSettings));
	}

	public void DeleteSavedGame()
	{
		if (HasSavedGame())
		{
			File.Delete(FilePath(SAVE_FILE));
		}
	}

	public void SavePreferences()
	{
		WriteFile(PREFERENCES_FILE, JsonConvert.SerializeObject(userPrefs));
	}

	/// <summary>
	/// The saved game's JSON, for the logs; empty when there is none.
	/// </summary>
	public string ReadSaveFile()
	{
		return ReadFile(SAVE_FILE);
	}

	public string ReadPreferences()
	{
		return ReadFile(PREFERENCES_FILE);
	}

	/// <summary>
	/// Resets the draw-one and draw-three statistics and saves the preferences.
	/// </summary>
	public void ClearPlayerStats()
	{
		userPrefs.DrawOneStatistics.Reset();
		userPrefs.DrawThreeStatistics.Reset();
		SavePreferences();
	}

	/// <summary>
	/// The data path is read on each call, so a change to it takes effect at once.
	/// </summary>
	private static string FilePath(string fileName)
	{
		return Path.Combine(UnityEngine.Application.persistentDataPath, fileName);
	}

	private static string ReadFile(string fileName)
	{
		string path = FilePath(fileName);
		return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
	}

	private static void WriteFile(string fileName, string text)
	{
		File.WriteAllText(FilePath(fileName), text);
	}
}
