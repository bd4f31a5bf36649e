using System.Collections.Generic;
using Renvarix.Solitaire.Model;

/// <summary>
/// Links each card model to the card view that shows it, both ways. Cards match by suit and
/// value, so a model loaded from a saved game finds the view of an equal card.
/// </summary>
public class CardModelViewManager
{
	private Dictionary<Card, CardView> _views = new Dictionary<Card, CardView>();
	private Dictionary<CardView, Card> _models = new Dictionary<CardView, Card>(ReferenceEqualityComparer.Instance);

	public void ResetCardDictionaries()
	{
		_views.Clear();
		_models.Clear();
	}

	public void createCardReferences(Card card, CardView view)
	{
		_views[card] = view;
		_models[view] = card;
	}

	/// <summary>
	/// Null for a card that has no view.
	/// </summary>
	public CardView getViewFromModel(Card card)
	{
		CardView view;
		return card != null && _views.TryGetValue(card, out view) ? view : null;
	}

	/// <summary>
	/// Null for a view that shows no model, such as a hint clone.
	/// </summary>
	public Card getModelFromView(CardView view)
	{
		Card card;
		return (object)view != null && _models.TryGetValue(view, out card) ? card : null;
	}
}
