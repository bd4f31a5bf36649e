/*
 * Holds the player's saved settings and statistics and builds links to support and store pages.
 * Json.NET saves and loads only the private fields marked JsonProperty, under the names given
 * there, while the public accessors carry JsonIgnore so each value appears once in the saved JSON.
 * The game options are read-only properties changed through the four Change methods, and two
 * GameStatistics objects keep separate records for draw-one and draw-three games. The static
 * helpers read Unity system and screen info at call time to fill the support link's query string.
 */
using System;
using System.Text;
using Renvarix.Solitaire.Model;

namespace Renvarix.Solitaire.Model
{
/// <summary>
/// Stores data that's saved in disk. Uses a Plugin called JSON.NET to serialze and deserialize it.
/// Private properties are defined using _Type pattern. If you want to change the name of a proprerty, keep de Type and change only the name of the property.
/// The rule of renaming a SerializedProperty is:
///
///   JsonIgnore: it's a public property, that shouldn't be saved in disk. Instead, it's treated before setting an accesor function.
///   JsonProperty(PropertyName = "PropertyName"): it's a private property that is saved in disk. If you change its type, you can restore previous data if needed, when you rename the PropertyName and Property type correctly.
///
/// </summary>

public class UserPrefs
	{
		/// <summary>
		/// Static, so Json.NET does not save it with the rest of the object.
		/// </summary>
		public static int victoriesToEnableFullscreenAds;

	#region Analytics
	static string SAC_URL = "http://www.support-portal.example/site/contactus/view";
	static string URL_PARAM_GAME = "SOLITAIRE";
	static string IOS_STORE_URL = "https://itunes.apple.com/";
	static string IOS_APP_ID = "app/idYOUR_APP_ID";
	static string ANDROID_STORE_URL = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME&hl=";

	//Generate sac url link with params
	public static string GenerateFullURL(){
		// Builds the support link as its base address plus game, language, app name, app version,
		// device id, device model, OS version, screen size and application parameters. Only the
		// device model and OS version pass through Uri.EscapeDataString; the other values are
		// appended as they are. appName and application get the same value. The finished link is
		// logged before it is returned.
		StringBuilder urlBuilder = new StringBuilder();
		urlBuilder.Append(SAC_URL).Append("?game=" + URL_PARAM_GAME).Append("&lang=" + GetURLParamLanguage())
				.Append("&appName=" + GetURLParamApplication()).Append("&appVersion="+ new TrackedBundleVersion().current.version)
				.Append("&deviceId=" + GetURLParamDeviceID())
				.Append("&deviceModel=" + System.Uri.EscapeDataString(GetURLParamDeviceModel()))
				.Append("&osVersion=" + System.Uri.EscapeDataString(GetURLParamOSVersion()))
				.Append("&deviceDimensions=" + GetURLParamDeviceDimensions())
				.Append("&application=" + GetURLParamApplication());
		String fullURL = urlBuilder.ToString();
		SolitaireLog.Log(fullURL);
		return fullURL;
	}

		/// <summary>
		/// Appends the country code for the system language from LocaleUtils to the Android store
		/// link, filling its last query parameter.
		/// </summary>
		public static string GetInviteFriendsAppURL(){
			return ANDROID_STORE_URL + LocaleUtils.Instance.GetCountry(UnityEngine.Application.systemLanguage);
		}

	/// <summary>
	/// Always the game name plus a fixed Android phone suffix, whatever platform runs the code.
	/// </summary>
	private static string GetURLParamApplication() {
		return URL_PARAM_GAME + "_ANDROID_PHONE";
	}

	/// <summary>
	/// Locale and country for the same system language, joined by an underscore.
	/// </summary>
	private static string GetURLParamLanguage(){
	  return LocaleUtils.Instance.GetLocale(UnityEngine.Application.systemLanguage) + "_" + LocaleUtils.Instance.GetCountry(UnityEngine.Application.systemLanguage);
	}

  private static string GetURLParamDeviceModel() {
		return UnityEngine.SystemInfo.deviceName + "-" +UnityEngine.SystemInfo.deviceModel;
	}

	private static string GetURLParamOSVersion() {
	  return UnityEngine.SystemInfo.operatingSystem;
	}

	/// <summary>
	/// Width then height in pixels, so a 1080 by 1920 screen gives 1080x1920.
	/// </summary>
	private static string GetURLParamDeviceDimensions() {
	  return UnityEngine.Screen.width.ToString()+ "x" + UnityEngine.Screen.height.ToString();
	}

	private static string GetURLParamDeviceID() {
	   return UnityEngine.SystemInfo.deviceUniqueIdentifier;
	}

	#endregion

	/// <summary>
	/// Both statistics objects are created here, since their public properties have getters only
	/// and this is the only code in the class that assigns them.
	/// </summary>
	public UserPrefs() {
		drawOneStatistics = new GameStatistics();
		drawThreeStatistics = new GameStatistics();
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool userQuitGame
	{
		get
		{
			return _userQuitGame;
		}

		set
		{
			_userQuitGame = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool soundOn
	{
		get
		{
			return _soundOn;
		}

		set
		{
			_soundOn = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool firstTimePlaying
	{
		get
		{
			return _firstTimePlaying;
		}

		set
		{
			_firstTimePlaying = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool firstOpening
	{
		get
		{
			return _firstOpening;
		}

		set
		{
			_firstOpening = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public int gamesWon
	{
		get
		{
			return _gamesWon;
		}

		set
		{
			_gamesWon = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool moveOnClick
	{
		get
		{
			return _moveOnClick;
		}

		set
		{
			_moveOnClick = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public bool vegasCumulative
	{
		get
		{
			return _vegasCumulative;
		}

		set
		{
			_vegasCumulative = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public int vegasCumulativePoints
	{
		get
		{
			return _vegasCumulativePoints;
		}

		set
		{
			_vegasCumulativePoints = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public TimeSpan currentGameTime
	{
		get
		{
			return _currentGameTime;
		}

		set
		{
			_currentGameTime = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public int gameBackground
	{
		get
		{
			return _gameBackground;
		}

		set
		{
			// Only backgrounds 1 to 5 are kept; any other value, such as 0 or 6, is stored as 1.
			// Json.NET loads the private field directly, so a saved out-of-range value is not
			// corrected on load.
			if (value < 1 || value > 5)
			{
				_gameBackground = 1;
				return;
			}

			_gameBackground = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public int cardBackground
	{
		get
		{
			return _cardBackground;
		}

		set
		{
			// Same 1-to-5 rule as gameBackground: a value of 7 is stored as 1.
			if (value < 1 || value > 5)
			{
				_cardBackground = 1;
				return;
			}

			_cardBackground = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public GameStatistics DrawOneStatistics
	{
		get
		{
			return drawOneStatistics;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public GameStatistics DrawThreeStatistics
	{
		get
		{
			return drawThreeStatistics;
		}
	}
		
	/// <summary>
	/// gameMode, scoreMode, drawType and hintType have getters only, so these four methods are the
	/// only way other code changes those choices.
	/// </summary>
	public void ChangeMode(Game.Mode value) {
		_gameMode = value;
	}
	public void ChangeScoreMode(Game.ScoreMode value) {
		_scoreMode = value;
	}
	public void ChangeDrawType(Game.DrawType value) {
		_drawType = value;
	}
	public void ChangeHintType(Game.HintType value) {
		_hintType = value;
	}

	[Newtonsoft.Json.JsonIgnore]
	public Game.Mode gameMode {
		get {
			return _gameMode;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public Game.ScoreMode scoreMode {
		get {
			return _scoreMode;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public Game.DrawType drawType {
		get {
			return _drawType;
		}
	}
	[Newtonsoft.Json.JsonIgnore]
	public Game.HintType hintType {
		get {
			return _hintType;
		}
	}

	/// <summary>
	/// Fields without an initializer start at their type's default, so a fresh UserPrefs has the
	/// first value of each enum for gameMode, scoreMode and drawType, and vegasCumulative off.
	/// </summary>
	[Newtonsoft.Json.JsonProperty(PropertyName = "userQuitGame")]
	private bool _userQuitGame = true;

	[Newtonsoft.Json.JsonProperty(PropertyName = "gameMode")]
	private Game.Mode _gameMode;

	[Newtonsoft.Json.JsonProperty(PropertyName = "scoreMode")]
	private Game.ScoreMode _scoreMode;

	[Newtonsoft.Json.JsonProperty(PropertyName = "drawType")]
	private Game.DrawType _drawType;

	[Newtonsoft.Json.JsonProperty(PropertyName = "hintType")]
	private Game.HintType _hintType = Game.HintType.MANUAL_HINT;

	[Newtonsoft.Json.JsonProperty(PropertyName = "soundOn")]
	private bool _soundOn = true;

	[Newtonsoft.Json.JsonProperty(PropertyName = "firstTimePlaying")]
	private bool _firstTimePlaying = true;

	[Newtonsoft.Json.JsonProperty(PropertyName = "firstOpening")]
	private bool _firstOpening = true;

	/// <summary>
	/// A counter of its own, not tied to GamesWon in either GameStatistics object.
	/// </summary>
	[Newtonsoft.Json.JsonProperty(PropertyName = "gamesWon")]
	private int _gamesWon = 0;

	[Newtonsoft.Json.JsonProperty(PropertyName = "moveOnClick")]
	private bool _moveOnClick = true;

	[Newtonsoft.Json.JsonProperty(PropertyName = "vegasCumulative")]
	private bool _vegasCumulative;

	[Newtonsoft.Json.JsonProperty(PropertyName = "vegasCumulativePoints")]
	private int _vegasCumulativePoints = 0;

	[Newtonsoft.Json.JsonProperty(PropertyName = "currentGameTime")]
	private TimeSpan _currentGameTime = TimeSpan.Zero;

	[Newtonsoft.Json.JsonProperty(PropertyName = "gameBackground")]
	private int _gameBackground = 1;

	[Newtonsoft.Json.JsonProperty(PropertyName = "cardBackground")]
	private int _cardBackground = 1;

	[Newtonsoft.Json.JsonProperty(PropertyName = "drawOneStatistics")]
	private GameStatistics drawOneStatistics;

	[Newtonsoft.Json.JsonProperty(PropertyName = "drawThreeStatistics")]
	private GameStatistics drawThreeStatistics;
	}
}
