// Stand-in for the game's platform plugins (more games, store page, rating prompt, invitations):
// nothing can open on this device, so each call prints what it would open. The invitation has no
// screen to keep open, so it reports its popup closed at once.
using System;

namespace Renvarix.Solitaire.Plugins.Implementations
{
	/// <summary>
	/// Reached both as Singleton&lt;SolitairePlugins&gt;.Instance and as SolitairePlugins.Instance; it
	/// keeps no state, so the two instances act alike.
	/// </summary>
	public class SolitairePlugins
	{
		private static SolitairePlugins _instance;

		public static SolitairePlugins Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SolitairePlugins();
				}
				return _instance;
			}
		}

		public void ShowMoreGamesMenu()
		{
			Console.WriteLine("[service] more games menu");
		}

		public void GoToAppMarketPage()
		{
			Console.WriteLine("[service] app market: this game's page");
		}

		/// <summary>
		/// Whether the rating prompt is due: it is not.
		/// </summary>
		public bool WillShowRateApp()
		{
			return false;
		}

		public void ShowRateAppPopup()
		{
			Console.WriteLine("[service] rate app popup: " + RateAppStandalone.Instance.gameName);
		}

		public void ShowInviteFriendsPopup()
		{
			Console.WriteLine("[service] invite friends: " + InviteFriendConfig.Instance.URL);
			Renvarix.RenvarixLib.instance.eventDispatcher.dispatch(InviteFriendPopupViewModel.CLOSED_INVITE);
		}
	}
}
