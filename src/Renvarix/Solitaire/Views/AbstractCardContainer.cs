using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvarix.Solitaire.Views
{
	/// <summary>
	/// A pile on the table as the player sees it: the card views it holds, bottom card first, and
	/// the moves that lay them out under its transform.
	/// </summary>
	public abstract class AbstractCardContainer : MonoBehaviour
	{
		/// <summary>
		/// Called once when every card of an animated group has reached its place.
		/// </summary>
		public delegate void CardGroupAnimationCompleteEvent(AbstractCardContainer target, object data);

		public List<CardView> cards = new List<CardView>();

		public void insert(CardView card)
		{
			cards.Add(card);
		}

		/// <summary>
		/// An index past the end appends.
		/// </summary>
		public void insertRange(int index, List<CardView> range)
		{
			cards.InsertRange(Math.Max(0, Math.Min(index, cards.Count)), range);
		}

		public void remove(CardView card)
		{
			cards.Remove(card);
		}

		/// <summary>
		/// Takes the top card off and returns it; null when the pile is empty.
		/// </summary>
		public CardView removeLast()
		{
			if (cards.Count == 0)
			{
				return null;
			}
			CardView card = cards[cards.Count - 1];
			cards.RemoveAt(cards.Count - 1);
			return card;
		}

		/// <summary>
		/// The pose of each card, in the order of cards, as the layout places them in this pile.
		/// </summary>
		public List<CardAnimationParams> getAnimationParams(CardAnimationType layout)
		{
			return layout.Layout(cards, transform);
		}

		/// <summary>
		/// Starts each card's move to its pose. func runs once, when the last card arrives (a move
		/// of no duration arrives at once), or straight away when there are no cards.
		/// </summary>
		public void invokeAnimations(List<CardAnimationParams> animParams, CardGroupAnimationCompleteEvent func = null, object data = null)
		{
			List<CardView> group = new List<CardView>(cards);
			int count = Math.Min(group.Count, animParams.Count);
			if (count == 0)
			{
				if (func != null)
				{
					func(this, data);
				}
				return;
			}

			int pending = count;
			CardView.CardAnimationEvent arrived = delegate (CardAnimationParams to_params)
			{
				pending--;
				if (pending == 0 && func != null)
				{
					func(this, data);
				}
			};

			for (int i = 0; i < count; i++)
			{
				group[i].Animate(animParams[i], arrived);
			}
		}

		public void animate(CardAnimationType layout, CardGroupAnimationCompleteEvent func = null, object data = null)
		{
			invokeAnimations(getAnimationParams(layout), func, data);
		}
	}
}
