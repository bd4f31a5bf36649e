using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renvarix.Solitaire.Model
{
	/// <summary>
	/// One move: which cards go from which container and index to which, and whether they are turned
	/// over, whether the card left under them was face down, and whether their order is reversed.
	/// The undo stack keeps these, so they are saved with the game.
	/// </summary>
	public class CardModelParam
	{
		/// <summary>
		/// Numbered from 0 with no gaps; GameController walks them by number.
		/// </summary>
		public enum Containers
		{
			TablePile1,
			TablePile2,
			TablePile3,
			TablePile4,
			TablePile5,
			TablePile6,
			TablePile7,
			FoundationPile1,
			FoundationPile2,
			FoundationPile3,
			FoundationPile4,
			Deck,
			WastePile
		}

		[JsonProperty(PropertyName = "cardPile")]
		private List<Card> cardPile;

		[JsonProperty(PropertyName = "source")]
		private Containers source;

		[JsonProperty(PropertyName = "sourceCardIndex")]
		private int sourceCardIndex;

		[JsonProperty(PropertyName = "destination")]
		private Containers destination;

		[JsonProperty(PropertyName = "destinationCardIndex")]
		private int destinationCardIndex;

		[JsonProperty(PropertyName = "cardFlipped")]
		private bool cardFlipped;

		[JsonProperty(PropertyName = "cardUnderFlipped")]
		private bool cardUnderFlipped;

		[JsonProperty(PropertyName = "cardOrderReversed")]
		private bool cardOrderReversed;

		/// <summary>
		/// Keeps the cardPile list itself, not a copy: MoveCard reverses and flips it in place.
		/// </summary>
		public CardModelParam(List<Card> cardPile, Containers source, int sourceCardIndex, Containers destination,
			int destinationCardIndex, bool cardFlipped, bool cardUnderFlipped, bool cardOrderReversed)
		{
			this.cardPile = cardPile;
			this.source = source;
			this.sourceCardIndex = sourceCardIndex;
			this.destination = destination;
			this.destinationCardIndex = destinationCardIndex;
			this.cardFlipped = cardFlipped;
			this.cardUnderFlipped = cardUnderFlipped;
			this.cardOrderReversed = cardOrderReversed;
		}

		/// <summary>
		/// With opposite set, the move that undoes cardModelParam: source and destination swap with
		/// their indexes, and the same list and flags make MoveCard turn and reverse the cards back.
		/// Otherwise a copy of the move.
		/// </summary>
		public CardModelParam(CardModelParam cardModelParam, bool opposite)
			: this(cardModelParam.cardPile,
				opposite ? cardModelParam.destination : cardModelParam.source,
				opposite ? cardModelParam.destinationCardIndex : cardModelParam.sourceCardIndex,
				opposite ? cardModelParam.source : cardModelParam.destination,
				opposite ? cardModelParam.sourceCardIndex : cardModelParam.destinationCardIndex,
				cardModelParam.cardFlipped, cardModelParam.cardUnderFlipped, cardModelParam.cardOrderReversed)
		{
		}

		/// <summary>
		/// Used only by Json.NET, which fills the fields from the saved JSON.
		/// </summary>
		[JsonConstructor]
		private CardModelParam()
		{
		}

		[JsonIgnore]
		public List<Card> CardPile
		{
			get
			{
				return cardPile;
			}
		}

		[JsonIgnore]
		public int CardPileCount
		{
			get
			{
				return cardPile.Count;
			}
		}

		[JsonIgnore]
		public Containers Source
		{
			get
			{
				return source;
			}
		}

		[JsonIgnore]
		public int SourceCardIndex
		{
			get
			{
				return sourceCardIndex;
			}
		}

		[JsonIgnore]
		public Containers Destination
		{
			get
			{
				return destination;
			}
		}

		[JsonIgnore]
		public int DestinationCardIndex
		{
			get
			{
				return destinationCardIndex;
			}
		}

		/// <summary>
		/// The moving cards are turned over on the way.
		/// </summary>
		[JsonIgnore]
		public bool CardFlipped
		{
			get
			{
				return cardFlipped;
			}
		}

		/// <summary>
		/// The card left under the moving cards in a table pile was face down and is turned up.
		/// </summary>
		[JsonIgnore]
		public bool CardUnderFlipped
		{
			get
			{
				return cardUnderFlipped;
			}
		}

		[JsonIgnore]
		public bool CardOrderReversed
		{
			get
			{
				return cardOrderReversed;
			}
		}

		public static bool IsTable(Containers container)
		{
			return container >= Containers.TablePile1 && container <= Containers.TablePile7;
		}

		public static bool IsFoundation(Containers container)
		{
			return container >= Containers.FoundationPile1 && container <= Containers.FoundationPile4;
		}

		/// <summary>
		/// 0 for TablePile1 to 6 for TablePile7.
		/// </summary>
		public static int GetTablePileIndex(Containers container)
		{
			return container - Containers.TablePile1;
		}

		public static int GetFoundationPileIndex(Containers container)
		{
			return container - Containers.FoundationPile1;
		}

		public static Containers GetTablePileEnum(int pileIndex)
		{
			return Containers.TablePile1 + pileIndex;
		}

		public static Containers GetFoundationPileEnum(int pileIndex)
		{
			return Containers.FoundationPile1 + pileIndex;
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("[CardModelParam: " + source + " " + sourceCardIndex + " -> " + destination + " " + destinationCardIndex);
			sb.Append(", flipped " + cardFlipped + ", under flipped " + cardUnderFlipped + ", reversed " + cardOrderReversed);
			foreach (Card card in cardPile)
			{
				sb.Append("\n" + card.ToString());
			}
			sb.Append("]");

			return sb.ToString();
		}
	}
}
