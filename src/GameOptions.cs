/// <summary>
/// Fixed values for the game scene's layout and timers.
/// </summary>
public static class GameOptions
{
	/// <summary>
	/// The z step from one card to the card above it: towards the camera.
	/// </summary>
	public const float CARD_Z_OFFSET = -0.01f;

	public const float ADJUSTED_WIDTH_SCALE = 1f;
	public const float ADJUSTED_HEIGHT_SCALE = 1f;

	/// <summary>
	/// Milliseconds between two 2-point charges on the score.
	/// </summary>
	public const int SUBTRACT_SCORE_DELAY = 10000;

	/// <summary>
	/// Milliseconds without a move before the automatic hint shows.
	/// </summary>
	public const int AUTO_HINT_DELAY = 10000;

	/// <summary>
	/// Seconds a hint stays on screen.
	/// </summary>
	public const float TIME_HINT_ANIMATION = 1.5f;
}
