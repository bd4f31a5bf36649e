/*
 * Holds the win and loss record for one kind of game, including streaks, time and move records, a
 * list of game times and the best standard and Vegas scores. Every property is a plain read and
 * write with no checks, so callers decide when a record changes and how it is compared. The time
 * and move records start at sentinel values so the first real win can replace them, and Reset puts
 * every field back to those same starting values. UserPrefs keeps one instance for draw-one and
 * one for draw-three games.
 */
using System;
using System.Collections.Generic;

namespace Renvarix.Solitaire.Model
{
	public class GameStatistics
	{
		private int gamesWon;
		private int gamesLost;
		private int mostWinningMoves;
		private int winsWithoutUndo;
		private int winsWithoutMagicWand;
		private int currentWinningStreak;
		private int longestWinningStreak;
		/// <summary>
		/// Start at the extremes of TimeSpan so any real winning time is shorter than the first and
		/// longer than the second; until a win is recorded they still hold these extremes.
		/// </summary>
		private TimeSpan shortestWinningTime = TimeSpan.MaxValue;
		private TimeSpan longestWinningTime = TimeSpan.MinValue;
		private List<TimeSpan> gameTimeList = new List<TimeSpan>();
		/// <summary>
		/// Starts at MAX_MOVES (10000) for the same reason, so a first win of, say, 120 moves is
		/// lower and can replace it.
		/// </summary>
		private int fewestWinningMoves = MAX_MOVES;
		private Score bestStandardScore = new Score(0, 0, default(TimeSpan));
		private Score bestVegasScore = new Score(0, 0, default(TimeSpan));

		public GameStatistics()
		{
		}

		/// <summary>
		/// MAX_TIME and MIN_TIME equal the starting values of the two time records, so comparing
		/// against them tells whether a record is still unset.
		/// </summary>
		public static int MAX_MOVES = 10000;
		public static TimeSpan MAX_TIME = TimeSpan.MaxValue;
		public static TimeSpan MIN_TIME = TimeSpan.MinValue;

		public int GamesWon
		{
			get
			{
				return gamesWon;
			}

			set
			{
				gamesWon = value;
			}
		}

		public int GamesLost
		{
			get
			{
				return gamesLost;
			}

			set
			{
				gamesLost = value;
			}
		}

		public TimeSpan ShortestWinningTime
		{
			get
			{
				return shortestWinningTime;
			}

			set
			{
				shortestWinningTime = value;
			}
		}

		public TimeSpan LongestWinningTime
		{
			get
			{
				return longestWinningTime;
			}

			set
			{
				longestWinningTime = value;
			}
		}

		public List<TimeSpan> GameTimeList
		{
			get
			{
				return gameTimeList;
			}

			set
			{
				gameTimeList = value;
			}
		}

		public int FewestWinningMoves
		{
			get
			{
				return fewestWinningMoves;
			}

			set
			{
				fewestWinningMoves = value;
			}
		}

		public int MostWinningMoves
		{
			get
			{
				return mostWinningMoves;
			}

			set
			{
				mostWinningMoves = value;
			}
		}

		public int WinsWithoutUndo
		{
			get
			{
				return winsWithoutUndo;
			}

			set
			{
				winsWithoutUndo = value;
			}
		}

		public int WinsWithoutMagicWand
		{
			get
			{
				return winsWithoutMagicWand;
			}

			set
			{
				winsWithoutMagicWand = value;
			}
		}

		/// <summary>
		/// Score is a struct, so this getter returns a copy; changing that copy's fields leaves the
		/// stored best alone, and the setter or SetBestStandardScore must be used instead.
		/// </summary>
		public Score BestStandardScore
		{
			get
			{
				return bestStandardScore;
			}

			set
			{
				bestStandardScore = value;
			}
		}

		public void SetBestStandardScore(int score, int movements, TimeSpan time)
		{
			bestStandardScore = new Score(score, movements, time);
		}

		public Score BestVegasScore
		{
			get
			{
				return bestVegasScore;
			}

			set
			{
				bestVegasScore = value;
			}
		}

		public void SetBestVegasScore(int score, int movements, TimeSpan time)
		{
			bestVegasScore = new Score(score, movements, time);
		}

		public int CurrentWinningStreak
		{
			get
			{
				return currentWinningStreak;
			}

			set
			{
				currentWinningStreak = value;
			}
		}

		public int LongestWinningStreak
		{
			get
			{
				return longestWinningStreak;
			}

			set
			{
				longestWinningStreak = value;
			}
		}

		/// <summary>
		/// Replaces gameTimeList with a new list rather than clearing it, so a list obtained
		/// earlier through GameTimeList keeps its old entries.
		/// </summary>
		public void Reset()
		{
			gamesWon = 0;
			gamesLost = 0;
			shortestWinningTime = TimeSpan.MaxValue;
			longestWinningTime = TimeSpan.MinValue;
			gameTimeList = new List<TimeSpan>();
			fewestWinningMoves = MAX_MOVES;
			mostWinningMoves = 0;
			winsWithoutUndo = 0;
			winsWithoutMagicWand = 0;
			bestStandardScore = new Score(0, 0, default(TimeSpan));
			bestVegasScore = new Score(0, 0, default(TimeSpan));
			currentWinningStreak = 0;
			longestWinningStreak = 0;
		}

		public struct Score
		{
			public int score;
			public int movements;
			public TimeSpan time;

			public Score(int score, int movements, TimeSpan time)
			{
				this.score = score;
				this.movements = movements;
				this.time = time;
			}
		}
	}
}
