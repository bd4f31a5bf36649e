using System;
using System.Collections.Generic;
using Renvarix.Solitaire.Model;
using UnityEngine;

namespace Renvarix.Solitaire.View
{
	/// <summary>
	/// A statistics table: one row a statistic under this object, each row a child named after its
	/// key with the UILabels "Name" and "Value". Subclasses pick the statistics shown and build or
	/// update the rows when enabled; "refresh_statistics_table" runs RefreshStats.
	/// </summary>
	public abstract class GameStatisticsTableScript : MonoBehaviour
	{
		public const string REFRESH_STATISTICS_TABLE = "refresh_statistics_table";
		private const float ROW_HEIGHT = 40f;

		public bool created;
		public string statsTableName;

		/// <summary>
		/// The row names, in the order GetStatsValues gives the values.
		/// </summary>
		public List<string> localizationKeyList = new List<string>
		{
			"stats_games_won",
			"stats_games_lost",
			"stats_current_streak",
			"stats_longest_streak",
			"stats_best_standard_score",
			"stats_best_vegas_score",
			"stats_fewest_moves",
			"stats_most_moves",
			"stats_shortest_time",
			"stats_longest_time",
			"stats_average_time",
			"stats_wins_without_undo",
			"stats_wins_without_magic_wand",
		};

		protected void Awake()
		{
			RenvarixLib.instance.eventDispatcher.addListener(REFRESH_STATISTICS_TABLE, RefreshStats);
		}

		protected void OnDestroy()
		{
			RenvarixLib.instance.eventDispatcher.dropListener(REFRESH_STATISTICS_TABLE, RefreshStats);
		}

		public abstract void RefreshStats(IEvent evnt);

		/// <summary>
		/// The values shown for localizationKeyList. Moves and times read "-" until a game is won.
		/// </summary>
		protected List<string> GetStatsValues(GameStatistics stats)
		{
			bool won = stats.GamesWon > 0;
			return new List<string>
			{
				stats.GamesWon.ToString(),
				stats.GamesLost.ToString(),
				stats.CurrentWinningStreak.ToString(),
				stats.LongestWinningStreak.ToString(),
				stats.BestStandardScore.score.ToString(),
				stats.BestVegasScore.score.ToString(),
				won ? stats.FewestWinningMoves.ToString() : "-",
				won ? stats.MostWinningMoves.ToString() : "-",
				won ? FormatTime(stats.ShortestWinningTime) : "-",
				won ? FormatTime(stats.LongestWinningTime) : "-",
				won && stats.GameTimeList.Count > 0 ? FormatTime(AverageTime(stats.GameTimeList)) : "-",
				stats.WinsWithoutUndo.ToString(),
				stats.WinsWithoutMagicWand.ToString(),
			};
		}

		/// <summary>
		/// Pairs each key with its value; extra keys or values are left out.
		/// </summary>
		protected List<KeyValuePair<string, string>> GenerateStatsItemList(List<string> keys, List<string> values)
		{
			List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < keys.Count && i < values.Count; i++)
			{
				items.Add(new KeyValuePair<string, string>(keys[i], values[i]));
			}
			return items;
		}

		/// <summary>
		/// Builds the rows, one under the other.
		/// </summary>
		protected void PopulateStats(List<KeyValuePair<string, string>> items)
		{
			for (int i = 0; i < items.Count; i++)
			{
				GameObject row = new GameObject(items[i].Key);
				row.layer = gameObject.layer;
				row.transform.parent = transform;
				row.transform.localPosition = new Vector3(0, -(i + 1) * ROW_HEIGHT, 0);

				AddLabel(row.transform, "Name", -150f).text = Localization.Get(items[i].Key);
				AddLabel(row.transform, "Value", 150f).text = items[i].Value;
			}
			created = true;
		}

		/// <summary>
		/// Writes the values into the rows already built.
		/// </summary>
		protected void UpdateStats(List<KeyValuePair<string, string>> items)
		{
			foreach (KeyValuePair<string, string> item in items)
			{
				Transform row = transform.Find(item.Key);
				if (row != null)
				{
					row.Find("Value").GetComponent<UILabel>().text = item.Value;
				}
			}
		}

		private UILabel AddLabel(Transform row, string name, float x)
		{
			GameObject label = new GameObject(name);
			label.layer = row.gameObject.layer;
			label.transform.parent = row;
			label.transform.localPosition = new Vector3(x, 0, 0);
			return label.AddComponent<UILabel>();
		}

		private static TimeSpan AverageTime(List<TimeSpan> times)
		{
			long ticks = 0;
			foreach (TimeSpan time in times)
			{
				ticks += time.Ticks;
			}
			return TimeSpan.FromTicks(ticks / times.Count);
		}

		/// <summary>
		/// Minutes and seconds, as the game clock shows them: 75 min 5 s is "75:05".
		/// </summary>
		private static string FormatTime(TimeSpan time)
		{
			return Convert.ToInt32(Math.Floor(time.TotalMinutes)).ToString("00") + ":" + time.Seconds.ToString("00");
		}
	}
}
