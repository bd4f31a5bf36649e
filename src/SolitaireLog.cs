/// <summary>
/// The game's log; everything goes to the engine's Debug.Log.
/// </summary>
public static class SolitaireLog
{
	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}
}
