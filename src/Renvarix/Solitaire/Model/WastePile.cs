/*
 * Models the waste pile as one list of face-up cards, with the last element as the top card,
 * serialized as wasteCardPile. A supplied list is validated once in the constructor: no null, no
 * repeated card, no face-down card. Later changes through AddCardPile and the remove methods are
 * not checked, and IsCardValid is the separate check for cards about to be added.
 */
using System;
using System.Collections.Generic;
using Renvarix.Solitaire.Exceptions;

namespace Renvarix.Solitaire.Model
{
	public class WastePile : SinglePileCardContainerModel
	{
		
		[Newtonsoft.Json.JsonProperty(PropertyName = "wasteCardPile")]
		private List<Card> wastePile;

		public WastePile()
		{
			this.wastePile = new List<Card>();
		}

		public WastePile (List<Card> wastePile)
		{
			this.wastePile = CheckCardPile(wastePile);
		}

		public int Count
		{
			get
			{
				return wastePile.Count;
			}
		}

		/// <summary>
		/// Rejects a batch of more than three cards, or any card already in the pile by
		/// List.Contains; an empty batch returns true. Face direction is not checked here.
		/// </summary>
		public override bool IsCardValid(List<Card> cardPile)
		{
			if (cardPile.Count > 3)
			{
				return false;
			}

			foreach (Card c in cardPile)
			{
				if (wastePile.Contains(c))
				{
					return false;
				}
			}

			return true;
		}
			
		public override void AddCardPile(List<Card> cardPile, int destinationIndex)
		{
			wastePile.InsertRange(destinationIndex, cardPile);
		}

		public override Card GetCard(int cardIndex)
		{
			return wastePile[cardIndex];
		}

		/// <summary>
		/// Throws CardNotFoundException on an empty pile instead of letting the list index fail.
		/// </summary>
		public Card GetTopCard()
		{
			if (wastePile.Count == 0)
				throw new CardNotFoundException("WastePile has no cards.");

			return wastePile[wastePile.Count - 1];
		}

		/// <summary>
		/// Returns the stored list itself, so changes made through it change the pile.
		/// </summary>
		public override List<Card> GetPile()
		{
			return wastePile;
		}

		public void RemoveRange(int cardIndex, int count)
		{
			wastePile.RemoveRange(cardIndex, count);
		}

		public override void RemoveCardAt(int cardIndex)
		{
			wastePile.RemoveAt(cardIndex);
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("[WastePile: ");
			foreach (Card card in wastePile)
			{
				sb.Append("\n" + card.ToString());
			}
			sb.Append("]\n\n");

			return sb.ToString();
		}

		/// <summary>
		/// Returns the caller's own list once every card is unique and face up; an empty list
		/// passes and null throws.
		/// </summary>
		protected override List<Card> CheckCardPile(List<Card> cardPile)
		{
			if (cardPile == null)
			{
				throw new InvalidCardPileException("Card pile was null.");
			}
			else if (cardPile.Count == 0)
			{
				return cardPile;
			}

			List<Card> checkedPile = new List<Card>();

			foreach (Card card in cardPile)
			{
				if (checkedPile.Contains(card))
				{
					throw new InvalidCardPileException("Card pile has repeated card, " + card + ".");
				}
				else if (card.Flipped)
				{
					throw new InvalidCardPileException("Card " + card + " in card pile was facing down.");
				}

				checkedPile.Add(card);
			}

			return cardPile;
		}
	}
}
