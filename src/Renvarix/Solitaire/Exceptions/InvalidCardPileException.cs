/*
 * Exception thrown by Table and WastePile when a card pile fails validation.
 */
using System;

namespace Renvarix.Solitaire.Exceptions
{
	public class InvalidCardPileException : Exception
	{
		public InvalidCardPileException ()
		{
		}

		public InvalidCardPileException(String message) : base (message)
		{
		}
	}
}
