// Stand-in for the Android utility plugin's web view: no browser here, so the page's URL is printed.
using System;

public static class EtceteraAndroid
{
	public static void showCustomWebView(string url, bool disableTitle, bool disableBackButton)
	{
		Console.WriteLine("[service] web view: " + url);
	}
}
