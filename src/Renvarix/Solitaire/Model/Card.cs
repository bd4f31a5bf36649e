using System;
using Newtonsoft.Json;

namespace Renvarix.Solitaire.Model
{
	/// <summary>
	/// One playing card. Two cards are equal when suit and value match, whatever way up they lie, so
	/// the cards of a loaded game still match the ones in the piles, the undo stack and the views.
	/// </summary>
	public class Card
	{
		public enum Suits
		{
			Clubs,
			Diamonds,
			Hearts,
			Spades
		}

		[JsonProperty(PropertyName = "suit")]
		private Suits suit;

		/// <summary>
		/// 1 is the ace, 11 to 13 the jack, queen and king.
		/// </summary>
		[JsonProperty(PropertyName = "value")]
		private int value;

		[JsonProperty(PropertyName = "flipped")]
		private bool flipped;

		public Card(Suits suit, int value, bool flipped)
		{
			this.suit = suit;
			this.value = value;
			this.flipped = flipped;
		}

		/// <summary>
		/// Used only by Json.NET, which fills the fields from the saved JSON.
		/// </summary>
		[JsonConstructor]
		private Card()
		{
		}

		[JsonIgnore]
		public Suits Suit
		{
			get
			{
				return suit;
			}
		}

		[JsonIgnore]
		public int Value
		{
			get
			{
				return value;
			}
		}

		/// <summary>
		/// True while the card is face down.
		/// </summary>
		[JsonIgnore]
		public bool Flipped
		{
			get
			{
				return flipped;
			}
		}

		public void Flip()
		{
			flipped = !flipped;
		}

		public Card Clone()
		{
			return new Card(suit, value, flipped);
		}

		/// <summary>
		/// The plain number, "1" to "13", as the sprite names use it (e.g. "hearts_1").
		/// </summary>
		public string valueToString()
		{
			return value.ToString();
		}

		public override bool Equals(object obj)
		{
			Card card = obj as Card;
			return card != null && card.suit == suit && card.value == value;
		}

		public override int GetHashCode()
		{
			return (int)suit * 13 + value - 1;
		}

		public override string ToString()
		{
			return "[Card: " + suit + " " + value + (flipped ? ", face down" : ", face up") + "]";
		}
	}
}
