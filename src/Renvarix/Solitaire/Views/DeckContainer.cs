using UnityEngine;

namespace Renvarix.Solitaire.Views
{
	/// <summary>
	/// The deck pile; its child "glow" lights up when the hint points at recycling the deck.
	/// </summary>
	public class DeckContainer : AbstractCardContainer
	{
		public void ShowContainerGlow()
		{
			SetGlow(true);
		}

		public void HideContainerGlow()
		{
			SetGlow(false);
		}

		private void SetGlow(bool on)
		{
			Transform glow = transform.Find("glow");
			if (glow != null)
			{
				glow.GetComponent<SpriteRenderer>().enabled = on;
			}
		}
	}
}
