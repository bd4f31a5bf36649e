/*
 * Models the seven tableau piles as a fixed array of card lists, each ordered from bottom card to
 * top card, where a card with Flipped set faces down. Every pile given to a constructor goes
 * through CheckCardPile, which rejects null piles, repeated cards, a face-down top card and
 * face-up runs that do not descend by one in alternating colors. A move is split in two:
 * IsTopCardFromPileValid checks a run against a target pile, then AddCardPile inserts it
 * unchecked. Removal from the source pile is a separate call to RemoveRange or RemoveCardAt.
 */
using System;
using System.Collections.Generic;
using Renvarix.Solitaire.Exceptions;

namespace Renvarix.Solitaire.Model
{

	/// The Table class is not intuitive. The array itself is fixed. Each table pile is stored as a List<Card> in the table array.

	public class Table : MultiPileCardContainerModel
	{
		/// <summary>
		/// Shorter constructors fill the missing piles with new empty lists and chain to the
		/// seven-pile constructor, so every slot is non-null and passes through CheckCardPile.
		/// </summary>
		public Table() : this(new List<Card>(), new List<Card>(), new List<Card>(), new List<Card>(), 
			new List<Card>(), new List<Card>(), new List<Card>()) {}
		public Table(List<Card> firstPile) : this(firstPile, new List<Card>(), new List<Card>(), new List<Card>(), 
			new List<Card>(), new List<Card>(), new List<Card>()) {}
		public Table(List<Card> firstPile, List<Card> secondPile) : this(firstPile, secondPile, new List<Card>(), new List<Card>(), 
			new List<Card>(), new List<Card>(), new List<Card>()) {}
		public Table(List<Card> firstPile, List<Card> secondPile, List<Card> thirdPile) : this(firstPile, secondPile, thirdPile, new List<Card>(), 
			new List<Card>(), new List<Card>(), new List<Card>()) {}
		public Table(List<Card> firstPile, List<Card> secondPile, List<Card> thirdPile, List<Card> fourthPile) : this(firstPile, secondPile, thirdPile, fourthPile, 
			new List<Card>(), new List<Card>(), new List<Card>()) {}
		public Table(List<Card> firstPile, List<Card> secondPile, List<Card> thirdPile, List<Card> fourthPile, List<Card> fifthPile) : this(firstPile, secondPile, thirdPile, fourthPile, fifthPile, 
			new List<Card>(), new List<Card>()) {}
		public Table(List<Card> firstPile, List<Card> secondPile, List<Card> thirdPile, List<Card> fourthPile, List<Card> fifthPile, List<Card> sixthPile) : this(firstPile, secondPile, thirdPile, fourthPile, fifthPile, sixthPile, 
			new List<Card>()) {}

		/// <summary>
		/// Serialized under the name tablePiles; the array always has seven slots, so Length is 7
		/// and pile indexes run from 0 to 6.
		/// </summary>
		[Newtonsoft.Json.JsonProperty(PropertyName = "tablePiles")]
		private List<Card>[] table = new List<Card>[7];

		public Table(List<Card> firstPile, List<Card> secondPile, List<Card> thirdPile, List<Card> fourthPile,
			List<Card> fifthPile, List<Card> sixthPile, List<Card> seventhPile)
		{
			table[0] = CheckCardPile(firstPile);
			table[1] = CheckCardPile(secondPile);
			table[2] = CheckCardPile(thirdPile);
			table[3] = CheckCardPile(fourthPile);
			table[4] = CheckCardPile(fifthPile);
			table[5] = CheckCardPile(sixthPile);
			table[6] = CheckCardPile(seventhPile);
		}

		public int Length
		{
			get
			{
				return table.Length;
			}
		}

		/// <summary>
		/// Total cards over all seven piles, recomputed on each read; piles of 1 to 7 cards give
		/// 28.
		/// </summary>
		public int Count
		{
			get
			{
				int count = 0;

				foreach (List<Card> cardPile in table)
				{
					count += cardPile.Count;
				}

				return count;
			}
		}

		/// <summary>
		/// Recursively checks a run to be moved, cardPile[0] being its lowest card: that card must
		/// fit on the target's top card, or be a King (value 13) on an empty pile, then the rest is
		/// checked against a copy of the target with that card added. Neither pile passed in is
		/// changed. cardPile must hold at least one card or cardPile[0] throws. Example: moving 7
		/// of Hearts and 6 of Spades onto an 8 of Clubs passes red 7 on black 8, then checks 6 of
		/// Spades against the simulated top 7 of Hearts.
		/// </summary>
		public override bool IsTopCardFromPileValid(List<Card> cardPile, List<Card> targetPile)
		{
			// Check if the first card can be added to target pile
			if (targetPile.Count > 0)
			{
				Card topCardTargetPile = targetPile[targetPile.Count - 1];

				if (!IsUnderCardValid(cardPile[0], topCardTargetPile))
					return false;

			}
			// If the target pile is empty, it's valid only if it's a King
			else if (cardPile[0].Value != 13)
				return false;

			// Check the following cards
			if (cardPile.Count > 1)
			{
				// Add card to target pile simulation
				List<Card> targetPileSimulation = new List<Card>();

				// Cards are cloned into new lists so the recursion can extend and shrink them
				// without touching the caller's piles.
				foreach (Card c in targetPile)
				{
					targetPileSimulation.Add(c.Clone());
				}

				targetPileSimulation.Add(cardPile[0]);

				// Remove card at index 0
				List<Card> cardPileSimulation = new List<Card>();

				foreach (Card c in cardPile)
				{
					cardPileSimulation.Add(c.Clone());
				}

				// What remains of the run becomes the next call's cardPile, so the recursion stops
				// at a call holding a single card.
				cardPileSimulation.Remove(cardPileSimulation[0]);

				// Recursion check
				if (!IsTopCardFromPileValid(cardPileSimulation, targetPileSimulation))
					return false;
			}
			return true;
		}
			
		/// <summary>
		/// Puts the cards in at destinationIndex without checking them, so call
		/// IsTopCardFromPileValid first.
		/// </summary>
		public override void AddCardPile(List<Card> cardPile, CardModelParam.Containers container, int destinationIndex)
		{
			// GetTablePileIndex maps the container to an array slot; destinationIndex must lie
			// between 0 and the pile's Count or InsertRange throws, and inserting at Count puts
			// the run on top.
			List<Card> targetPile = table[CardModelParam.GetTablePileIndex(container)];
			targetPile.InsertRange(destinationIndex, cardPile);
		}

		/// <summary>
		/// Returns the stored list itself, so changes made through it change the table.
		/// </summary>
		public List<Card> GetPile(int pileIndex)
		{
			return table[pileIndex];
		}

		/// <summary>
		/// Collects every face-down card with the container of its pile, pile by pile and bottom to
		/// top; GetFaceUpCards is its complement, so together they list all Count cards.
		/// </summary>
		public List<KeyValuePair<Card, CardModelParam.Containers>> GetFlippedCards()
		{
			List<KeyValuePair<Card, CardModelParam.Containers>> list = new List<KeyValuePair<Card, CardModelParam.Containers>>();

			for (int i = 0; i < table.Length; i++)
			{
				for (int j = 0; j < table[i].Count; j++)
				{
					if (table[i][j].Flipped)
					{
						list.Add(new KeyValuePair<Card, CardModelParam.Containers>(table[i][j], CardModelParam.GetTablePileEnum(i)));
					}
				}
			}

			return list;
		}

		public List<KeyValuePair<Card, CardModelParam.Containers>> GetFaceUpCards()
		{
			List<KeyValuePair<Card, CardModelParam.Containers>> list = new List<KeyValuePair<Card, CardModelParam.Containers>>();

			for (int i = 0; i < table.Length; i++)
			{
				for (int j = 0; j < table[i].Count; j++)
				{
					if (!table[i][j].Flipped)
					{
						list.Add(new KeyValuePair<Card, CardModelParam.Containers>(table[i][j], CardModelParam.GetTablePileEnum(i)));
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Stops at the first face-down card; an empty table gives false.
		/// </summary>
		public bool HasFlippedCards()
		{
			for (int i = 0; i < table.Length; i++)
			{
				for (int j = 0; j < table[i].Count; j++)
				{
					if (table[i][j].Flipped)
						return true;
				}
			}

			return false;
		}

		public override Card GetCard(int pileIndex, int cardIndex)
		{
			return table[pileIndex][cardIndex];
		}

		public void RemoveRange(int pileIndex, int cardIndex, int count)
		{
			List<Card> removingPile = table[pileIndex];
			removingPile.RemoveRange(cardIndex, count);
		}

		public override void RemoveCardAt(int pileIndex, int cardIndex)
		{
			table[pileIndex].RemoveAt(cardIndex);
		}

		public void FlipCardAt(int pileIndex, int cardIndex)
		{
			table[pileIndex][cardIndex].Flip();
		}
			
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append("[Table: ");

			for (int i = 0; i < table.Length; i++)
			{
				sb.Append("\n[Pile" + i + ": ");
				foreach (Card card in table[i])
				{
					sb.Append("\n" + card.ToString());
				}
				sb.Append("]");
			}
			sb.Append("]\n\n");

			return sb.ToString();
		}

		/// <summary>
		/// Returns the very list it was given, not checkedPile, so the table keeps the caller's
		/// list; an empty list passes at once and null throws.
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

			Card currentCard = null;
			Card previousCard = null;
			for (int i = 0; i < cardPile.Count; i++)
			{
				previousCard = currentCard;
				currentCard = cardPile[i];

				// The top card must face up, so a single-card pile fails only if that card faces
				// down.
				if (i == cardPile.Count - 1 && currentCard.Flipped)
				{
					throw new InvalidCardPileException("Final card " + currentCard + " in pile was flipped.");
				}
				else if (checkedPile.Contains(currentCard))
				{
					throw new InvalidCardPileException("Card pile has repeated card, " + currentCard + ".");
				}

				checkedPile.Add(currentCard);

				// Once a face-up card is reached, each card above it must also face up and be one
				// lower in the opposite color; face-down cards may sit on face-down cards freely,
				// but a face-down card above a face-up one throws. Example: 9 of Spades then 8 of
				// Hearts passes, 9 of Spades then 8 of Clubs throws.
				if (previousCard != null && !previousCard.Flipped)
				{
					if (!IsUnderCardValid(currentCard, previousCard) || currentCard.Flipped)
					{
						throw new InvalidCardPileException("Card " + currentCard + " in card pile is invalid.");
					}
				}
			}

			return cardPile;
		}

		/// <summary>
		/// True when card can lie on underCard: its suit must be of the other color (Clubs and
		/// Spades against Diamonds and Hearts) and its value exactly one less, so a 5 of Diamonds
		/// fits on a 6 of Spades. A same-color pair or a gap other than one gives false.
		/// </summary>
		private bool IsUnderCardValid(Card card, Card underCard)
		{
			Card.Suits allowedSuit1;
			Card.Suits allowedSuit2;

			// Gets the oposite color of the under card's suit
			if (underCard.Suit.Equals(Card.Suits.Clubs) || underCard.Suit.Equals(Card.Suits.Spades))
			{
				allowedSuit1 = Card.Suits.Diamonds;
				allowedSuit2 = Card.Suits.Hearts;
			}
			else
			{
				allowedSuit1 = Card.Suits.Clubs;
				allowedSuit2 = Card.Suits.Spades;
			}

			// Checks if the top card's value is exactly one minor than the under card 
			if (!(card.Suit.Equals(allowedSuit1) || card.Suit.Equals(allowedSuit2)) ||
				(card.Value + 1) != underCard.Value)
			{
				return false;
			}

			return true;
		}
	}
}
