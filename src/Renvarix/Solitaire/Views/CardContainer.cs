namespace Renvarix.Solitaire.Views
{
	/// <summary>
	/// The table, foundation and waste piles.
	/// </summary>
	public class CardContainer : AbstractCardContainer
	{
	}
}
