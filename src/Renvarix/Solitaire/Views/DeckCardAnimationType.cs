namespace Renvarix.Solitaire.Views
{
	/// <summary>
	/// The deck: stacked, face down as its cards' models are.
	/// </summary>
	public class DeckCardAnimationType : PileCardAnimationType
	{
		public DeckCardAnimationType() : base(0.2f)
		{
		}
	}
}
