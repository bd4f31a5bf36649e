// Stand-in for the ad plugin's banner metrics helper: the native side reports the banner's rectangle
// once a banner shows. No banner shows here, so no metrics ever arrive.
using UnityEngine;

/// <summary>
/// Made through Singleton&lt;BannerMetricsHelper&gt;. onBannerMetricsDelegate would run when metrics
/// arrive.
/// </summary>
public class BannerMetricsHelper
{
	public delegate void OnBannerMetrics();
	public static OnBannerMetrics onBannerMetricsDelegate;

	public bool Initialized { get; private set; }
	public bool hasBannerRectMetrics { get; private set; }
	public Rect BannerRectangle { get; private set; }

	/// <summary>
	/// Starts listening for the banner's metrics.
	/// </summary>
	public void Init()
	{
		Initialized = true;
		Debug.Log("[ads] banner metrics: no banner, none will arrive");
	}
}
