using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvarix.Solitaire.Views
{
	/// <summary>
	/// The waste pile: in draw-three the last three cards fan out to the right, in draw-one only
	/// the last shows; the rest stay stacked under them. While IsAnimatingHint is set, a hint clone
	/// at the end of the pile goes one step past the fanned cards.
	/// </summary>
	public class Show3CardAnimationType : CardAnimationType
	{
		private const float FAN_STEP = 0.3f;

		public bool IsAnimatingHint;

		public Show3CardAnimationType() : base(0.2f)
		{
		}

		public override List<CardAnimationParams> Layout(List<CardView> cards, Transform parent)
		{
			List<CardAnimationParams> result = new List<CardAnimationParams>();
			int count = cards.Count;
			bool hintClone = IsAnimatingHint && count > 0
				&& Singleton<CardModelViewManager>.Instance.getModelFromView(cards[count - 1]) == null;
			if (hintClone)
			{
				count--;
			}

			int shown = Game.GetInstance().IsDrawThree() ? 3 : 1;
			int firstFanned = Math.Max(0, count - shown);
			float step = FAN_STEP * GameOptions.ADJUSTED_WIDTH_SCALE;
			float x = 0;
			for (int i = 0; i < count; i++)
			{
				x = Math.Max(0, i - firstFanned) * step;
				result.Add(Pose(cards[i], parent, i, x, 0));
			}

			if (hintClone)
			{
				result.Add(Pose(cards[count], parent, count, count > 0 ? x + step : 0, 0));
			}
			return result;
		}
	}
}
