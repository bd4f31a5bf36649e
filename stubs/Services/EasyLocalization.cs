// Stand-in for the plugins' localization loader: the plugins show no windows of their own here, so
// there are no dictionaries to load.
using UnityEngine;

public static class EasyLocalization
{
	public static void loadDicsAsync()
	{
		Debug.Log("[localization] no plugin dictionaries to load");
	}
}
