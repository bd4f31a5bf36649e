/*
 * Base for models that hold several card piles, addressed by pile index and card index. Every
 * member is virtual and here does nothing or returns null or false; Table overrides them with real
 * behavior.
 */
using System.Collections.Generic;

namespace Renvarix.Solitaire.Model
{
	public class MultiPileCardContainerModel
	{
		
		public MultiPileCardContainerModel ()
		{
			
		}

		public virtual void AddCardPile(List<Card> cardPile, CardModelParam.Containers container, int destinationIndex)
		{

		}

		protected virtual List<Card> CheckCardPile(List<Card> cardPile)
		{
			return null;
		}

		public virtual Card GetCard(int pileIndex, int cardIndex)
		{
			return null;
		}

		public virtual void RemoveCardAt(int pileIndex, int cardIndex)
		{

		}

		public virtual bool IsTopCardFromPileValid(List<Card> cardPile, List<Card> targetPile)
		{
			return false;
		}
	}
}
