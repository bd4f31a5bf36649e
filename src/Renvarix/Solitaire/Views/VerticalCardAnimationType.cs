/*
 * Stacks a table pile's cards downward from the parent, each card's y set by whether the cards
 * before it lie face down.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Renvarix.Solitaire.Views
{
	/// <summary>
	/// Table piles: fanned downwards, face-down cards closer together than face-up ones.
	/// </summary>
	public class VerticalCardAnimationType : CardAnimationType
	{
		private const float FACE_DOWN_STEP = 0.15f;
		private const float FACE_UP_STEP = 0.35f;

		public VerticalCardAnimationType() : base(0.25f)
		{
		}

		public override List<CardAnimationParams> Layout(List<CardView> cards, Transform parent)
		{
			List<CardAnimationParams> result = new List<CardAnimationParams>();
			float y = 0;
			for (int i = 0; i < cards.Count; i++)
			{
				result.Add(Pose(cards[i], parent, i, 0, y));
				// The step is taken after placing, so the first card sits at 0: with scale 1,
				// down, down, up gives y 0, -0.15, -0.30.
				y -= (IsFaceDown(cards[i]) ? FACE_DOWN_STEP : FACE_UP_STEP) * GameOptions.ADJUSTED_HEIGHT_SCALE;
			}
			return result;
		}
	}
}
