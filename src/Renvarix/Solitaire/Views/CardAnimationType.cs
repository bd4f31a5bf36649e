using System.Collections.Generic;
using Renvarix.Solitaire.Model;
using UnityEngine;

namespace Renvarix.Solitaire.Views
{
	/// <summary>
	/// A way of laying out a pile. Card i sits i * CARD_Z_OFFSET towards the camera, so a later
	/// card covers an earlier one, and faces down when its model is flipped. Hint clones have no
	/// model and face up.
	/// </summary>
	public abstract class CardAnimationType
	{
		protected float duration;

		protected CardAnimationType(float duration)
		{
			this.duration = duration;
		}

		public abstract List<CardAnimationParams> Layout(List<CardView> cards, Transform parent);

		protected static bool IsFaceDown(CardView card)
		{
			Card model = Singleton<CardModelViewManager>.Instance.getModelFromView(card);
			return model != null && model.Flipped;
		}

		protected CardAnimationParams Pose(CardView card, Transform parent, int index, float x, float y)
		{
			CardAnimationParams p = new CardAnimationParams();
			p.Parent = parent;
			p.toPos = new Vector3(x, y, index * GameOptions.CARD_Z_OFFSET);
			p.toRot = IsFaceDown(card) ? Quaternion.Euler(0, 180, 0) : Quaternion.identity;
			p.duration = duration;
			return p;
		}
	}
}
