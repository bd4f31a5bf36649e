using System.Collections.Generic;
using Renvarix.Solitaire.Model;
using Renvarix.Solitaire.Views;

/// <summary>
/// Links each pile's scene tag to its Containers value, and that value to the pile's view.
/// </summary>
public class ContainerModelViewManager
{
	private Dictionary<string, CardModelParam.Containers> _models = new Dictionary<string, CardModelParam.Containers>();
	private Dictionary<CardModelParam.Containers, AbstractCardContainer> _views = new Dictionary<CardModelParam.Containers, AbstractCardContainer>();

	public void ResetContainerDictionaries()
	{
		_models.Clear();
		_views.Clear();
	}

	/// <summary>
	/// Table pile i is TablePile(i+1) and foundation i is FoundationPile(i+1), in list order.
	/// </summary>
	public void PopulateAbstractCardContainerDictionary(List<AbstractCardContainer> table, List<AbstractCardContainer> foundation,
		AbstractCardContainer deck, AbstractCardContainer waste)
	{
		for (int i = 0; i < table.Count; i++)
		{
			Add(table[i], CardModelParam.GetTablePileEnum(i));
		}
		for (int i = 0; i < foundation.Count; i++)
		{
			Add(foundation[i], CardModelParam.GetFoundationPileEnum(i));
		}
		Add(deck, CardModelParam.Containers.Deck);
		Add(waste, CardModelParam.Containers.WastePile);
	}

	private void Add(AbstractCardContainer view, CardModelParam.Containers model)
	{
		_models[view.gameObject.tag] = model;
		_views[model] = view;
	}

	public bool ContainsKey(string tag)
	{
		return tag != null && _models.ContainsKey(tag);
	}

	public CardModelParam.Containers getModelFromTag(string tag)
	{
		return _models[tag];
	}

	public AbstractCardContainer getViewFromModel(CardModelParam.Containers model)
	{
		AbstractCardContainer view;
		return _views.TryGetValue(model, out view) ? view : null;
	}
}
