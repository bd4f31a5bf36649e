// Stand-in for the analytics plugin: there is no analytics service here, so each screen the game
// logs is printed.
using System;

public static class AnalyticsController
{
	public static readonly Tracker googleAnalytics = new Tracker();

	public class Tracker
	{
		public void LogScreen(string name)
		{
			Console.WriteLine("[service] analytics screen: " + name);
		}
	}
}
