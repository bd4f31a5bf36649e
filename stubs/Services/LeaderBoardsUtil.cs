// Stand-in for the game-services plugin's leaderboard ids: the boards the game reports to. In the
// plugin's Implementations namespace, the one GameController (their only reader) uses.
namespace Renvarix.Solitaire.Plugins.Implementations
{
	public static class LeaderBoardsUtil
	{
		public const string DRAW_1_BEST_SCORE_ID = "draw_1_best_score";
		public const string DRAW_1_VICTORIES_ID = "draw_1_victories";
		public const string DRAW_3_BEST_SCORE_ID = "draw_3_best_score";
		public const string DRAW_3_VICTORIES_ID = "draw_3_victories";
		public const string VICTORY_STREAK_ID = "victory_streak";
		public const string MAXIMUM_VEGAS_CUMULATIVE = "maximum_vegas_cumulative";
	}
}
