// Stand-in for the rate-this-app plugin: keeps the game name the prompt is set up with.
using UnityEngine;

public class RateAppStandalone
{
	private static RateAppStandalone _instance;

	public static RateAppStandalone Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new RateAppStandalone();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The name the prompt shows; null until init.
	/// </summary>
	public string gameName { get; private set; }

	public void init(string name, int daysUntilPrompt, int usesUntilPrompt, int hoursUntilReminder, int eventsUntilPrompt)
	{
		gameName = name;
		Debug.Log("[rate app] " + name + ": days " + daysUntilPrompt + ", uses " + usesUntilPrompt + ", remind after " + hoursUntilReminder + " h, events " + eventsUntilPrompt);
	}
}
