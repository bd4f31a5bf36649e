/*
 * Base for models that hold one card pile, addressed by card index. Each member is virtual and
 * here does nothing or returns null or false, so a subclass such as WastePile supplies the
 * behavior.
 */
using System.Collections.Generic;

namespace Renvarix.Solitaire.Model
{
	public class SinglePileCardContainerModel
	{
		public SinglePileCardContainerModel ()
		{
			
		}

		public virtual void AddCardPile(List<Card> cardPile, int destinationIndex)
		{

		}
			
		protected virtual List<Card> CheckCardPile(List<Card> cardPile)
		{
			return null;
		}

		public virtual Card GetCard(int cardIndex)
		{
			return null;
		}

		public virtual List<Card> GetPile()
		{
			return null;
		}

		public virtual bool IsCardValid(List<Card> cardPile)
		{
			return false;
		}

		public virtual void RemoveCardAt(int cardIndex)
		{

		}

		public virtual void RemoveRange(int cardIndex, int count)
		{

		}
	}
}
