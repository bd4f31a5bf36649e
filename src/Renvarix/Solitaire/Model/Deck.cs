using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Renvarix.Solitaire.Exceptions;

namespace Renvarix.Solitaire.Model
{
	/// <summary>
	/// The face-down stock the player draws from; its top card is the last item in the list.
	/// </summary>
	public class Deck : SinglePileCardContainerModel
	{
		[JsonProperty(PropertyName = "deckCardPile")]
		private List<Card> deck;

		/// <summary>
		/// Used only by Json.NET: an empty pile for the saved cards to fill.
		/// </summary>
		[JsonConstructor]
		private Deck()
		{
			this.deck = new List<Card>();
		}

		/// <summary>
		/// All 52 cards face down, by suit and value, or shuffled from the seed with Fisher-Yates;
		/// the same seed always gives the same order, which is what restarting a deal relies on.
		/// </summary>
		public Deck(bool shuffle, int seed)
		{
			List<Card> cards = new List<Card>();
			foreach (Card.Suits suit in Enum.GetValues(typeof(Card.Suits)))
			{
				for (int value = 1; value <= 13; value++)
				{
					cards.Add(new Card(suit, value, true));
				}
			}

			if (shuffle)
			{
				System.Random random = new System.Random(seed);
				for (int i = cards.Count - 1; i > 0; i--)
				{
					int j = random.Next(i + 1);
					Card card = cards[i];
					cards[i] = cards[j];
					cards[j] = card;
				}
			}

			this.deck = CheckCardPile(cards);
		}

		[JsonIgnore]
		public int Count
		{
			get
			{
				return deck.Count;
			}
		}

		public override void AddCardPile(List<Card> cardPile, int destinationIndex)
		{
			deck.InsertRange(destinationIndex, cardPile);
		}

		public override Card GetCard(int cardIndex)
		{
			return deck[cardIndex];
		}

		/// <summary>
		/// Throws when empty, so callers must check Count first or catch it.
		/// </summary>
		public Card GetTopCard()
		{
			if (deck.Count == 0)
				throw new CardNotFoundException("Deck has no cards.");

			return deck[deck.Count - 1];
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public override List<Card> GetPile()
		{
			return deck;
		}

		public override void RemoveRange(int cardIndex, int count)
		{
			deck.RemoveRange(cardIndex, count);
		}

		public override void RemoveCardAt(int cardIndex)
		{
			deck.RemoveAt(cardIndex);
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("[Deck: ");
			foreach (Card card in deck)
			{
				sb.Append("\n" + card.ToString());
			}
			sb.Append("]\n\n");

			return sb.ToString();
		}

		/// <summary>
		/// All deck cards must be face down and appear only once; an empty pile is allowed, a null
		/// pile throws.
		/// </summary>
		protected override List<Card> CheckCardPile(List<Card> cardPile)
		{
			if (cardPile == null)
			{
				throw new InvalidCardPileException("Card pile was null.");
			}

			List<Card> checkedPile = new List<Card>();

			foreach (Card card in cardPile)
			{
				if (checkedPile.Contains(card))
				{
					throw new InvalidCardPileException("Card pile has repeated card, " + card + ".");
				}
				else if (!card.Flipped)
				{
					throw new InvalidCardPileException("Card " + card + " in card pile was facing up.");
				}

				checkedPile.Add(card);
			}

			return cardPile;
		}
	}
}
