using System;
using UnityEngine;

/// <summary>
/// Tells whether this build is behind the versions the scene names: behind the minimum it must
/// update, behind the latest it should.
/// </summary>
public class VersionControl : MonoBehaviour
{
	public GameObject mustUpdatePopup;
	public GameObject shouldUpdatePopup;
	public bool active;
	public string minimumVersion;
	public string latestVersion;

	/// <summary>
	/// The popup to show, or null when the build is up to date, the check is off, or a version
	/// does not parse.
	/// </summary>
	public GameObject checkVersion()
	{
		if (!active)
		{
			return null;
		}

		Version current = Parse(new TrackedBundleVersion().current.version);
		if (current == null)
		{
			return null;
		}
		if (IsBehind(current, minimumVersion))
		{
			return mustUpdatePopup;
		}
		if (IsBehind(current, latestVersion))
		{
			return shouldUpdatePopup;
		}
		return null;
	}

	private static bool IsBehind(Version current, string version)
	{
		Version other = Parse(version);
		return other != null && current < other;
	}

	private static Version Parse(string version)
	{
		// Missing parts count as 0, so "1.2" and "1.2.0" are the same version.
		Version parsed;
		if (!Version.TryParse(version, out parsed))
		{
			return null;
		}
		return new Version(parsed.Major, parsed.Minor, Math.Max(0, parsed.Build), Math.Max(0, parsed.Revision));
	}
}
