/*
 * Stacks every card of a pile on the parent's origin, each one CARD_Z_OFFSET nearer the camera, so
 * the last card covers the rest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvarix.Solitaire.Views
{
	/// <summary>
	/// Foundations: every card stacked on the pile's place.
	/// </summary>
	public class PileCardAnimationType : CardAnimationType
	{
		public PileCardAnimationType() : base(0.25f)
		{
		}

		/// <summary>
		/// DeckCardAnimationType passes 0.2 seconds here; the default constructor uses 0.25.
		/// </summary>
		public PileCardAnimationType(float duration) : base(duration)
		{
		}

		public override List<CardAnimationParams> Layout(List<CardView> cards, Transform parent)
		{
			List<CardAnimationParams> result = new List<CardAnimationParams>();
			for (int i = 0; i < cards.Count; i++)
			{
				result.Add(Pose(cards[i], parent, i, 0, 0));
			}
			return result;
		}
	}
}
