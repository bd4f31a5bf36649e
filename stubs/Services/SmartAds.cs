// Stand-in for the ad and billing plugin (Renvarix.Android): there is no ad network and no store on
// this device, so no ad is ever shown and restoring purchases finds nothing bought.
using System;
using UnityEngine;

namespace Renvarix.Android
{
	/// <summary>
	/// The banner, full-screen ad and billing calls. The banner's hidden flag is kept, so the menus
	/// can hide it and show it again, but no banner ever appears.
	/// </summary>
	public class SmartAds
	{
		private static SmartAds _sharedInstance;
		private bool _bannerHidden;

		/// <summary>
		/// How many times RestorePurchases asked the store.
		/// </summary>
		public int restoreRequests;

		public static SmartAds SharedInstance
		{
			get
			{
				if (_sharedInstance == null)
				{
					_sharedInstance = new SmartAds();
				}
				return _sharedInstance;
			}
		}

		/// <summary>
		/// Allows full-screen ads during the game; none are shown here.
		/// </summary>
		public bool InGameInterstitialEnabled { get; set; }

		public void SetupBannerContainerSize(int width, int height)
		{
			Debug.Log("[ads] banner size " + width + " x " + height);
		}

		public void SetupBannerContainerGravity(int gravity)
		{
			Debug.Log("[ads] banner gravity " + gravity);
		}

		public void EnableBanner()
		{
			Debug.Log("[ads] banner enabled: no ad network, no banner");
		}

		public void SetBannerHidden(bool hidden)
		{
			_bannerHidden = hidden;
		}

		public bool IsBannerHidden()
		{
			return _bannerHidden;
		}

		public void ShowStartMatch()
		{
			NoAd("start of match");
		}

		public void ShowEndMatch()
		{
			NoAd("end of match");
		}

		public void DealEndGame()
		{
			NoAd("end of deal");
		}

		public void RegisterEventAndTryToShow()
		{
			NoAd("game event");
		}

		public void Pause()
		{
			Debug.Log("[ads] paused");
		}

		public void Resume()
		{
			Debug.Log("[ads] resumed");
		}

		/// <summary>
		/// There is no store here, so the player owns nothing to restore.
		/// </summary>
		public void RestorePurchases()
		{
			restoreRequests++;
			Console.WriteLine("[service] restore purchases: nothing was bought");
		}

		private static void NoAd(string moment)
		{
			Debug.Log("[ads] no ad shown at the " + moment);
		}
	}

	/// <summary>
	/// Where the banner sits, as Android's Gravity.
	/// </summary>
	public static class Gravity
	{
		public const int BOTTOM = 80;
	}

	/// <summary>
	/// Sizes of the banner's container, as Android's LayoutParams.
	/// </summary>
	public static class LayoutParams
	{
		public const int MATCH_PARENT = -1;
	}
}
