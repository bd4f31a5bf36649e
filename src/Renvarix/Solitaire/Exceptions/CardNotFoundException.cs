using System;

namespace Renvarix.Solitaire.Exceptions
{
	/// <summary>
	/// Thrown when a card is asked for that the pile or the model does not hold, e.g. the top card
	/// of an empty pile.
	/// </summary>
	public class CardNotFoundException : Exception
	{
		public CardNotFoundException(String message) : base (message)
		{
		}
	}
}
