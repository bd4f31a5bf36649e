// Stand-in for the game-services plugin (online leaderboards): there is no online service here, so
// the best score reported to each board is kept in memory and printed when the leaderboards open.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvarix.Solitaire.Plugins.Implementations
{
	/// <summary>
	/// Made through Singleton&lt;GameServices&gt;. Every board keeps the highest score reported to it.
	/// </summary>
	public class GameServices
	{
		private readonly Dictionary<string, long> _bestScores = new Dictionary<string, long>();

		/// <summary>
		/// The best score of each board that was reported to, by board id.
		/// </summary>
		public IReadOnlyDictionary<string, long> BestScores
		{
			get { return _bestScores; }
		}

		/// <summary>
		/// Would sign the player in; there is no service to sign in to.
		/// </summary>
		public void Init()
		{
			Debug.Log("[game services] no service to sign in to");
		}

		public void ReportScore(string id, long score)
		{
			long best;
			if (!_bestScores.TryGetValue(id, out best) || score > best)
			{
				_bestScores[id] = score;
			}
		}

		public void ShowLeaderboards()
		{
			List<string> boards = new List<string>();
			foreach (KeyValuePair<string, long> board in _bestScores)
			{
				boards.Add(board.Key + " " + board.Value);
			}
			Console.WriteLine("[service] leaderboards: " + (boards.Count == 0 ? "no scores reported" : string.Join(", ", boards)));
		}
	}
}
