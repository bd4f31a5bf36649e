using Renvarix.Solitaire.Model;

/// <summary>
/// What the end-game menu shows after a win: this game's score and the best one for the mode.
/// </summary>
public class EndGameSingleStats
{
	public EndGameSingleStats(GameStatistics.Score currentGame, GameStatistics.Score bestGame, bool currentGameIsBest)
	{
		CurrentGame = currentGame;
		BestGame = bestGame;
		CurrentGameIsBest = currentGameIsBest;
	}

	public GameStatistics.Score CurrentGame { get; private set; }

	public GameStatistics.Score BestGame { get; private set; }

	public bool CurrentGameIsBest { get; private set; }
}
