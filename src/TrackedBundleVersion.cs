/// <summary>
/// The app's version; current.version is the string shown in the config menu and sent with
/// support links.
/// </summary>
public class TrackedBundleVersion
{
	public readonly BundleVersion current = new BundleVersion("1.0.0");

	public class BundleVersion
	{
		public readonly string version;

		public BundleVersion(string version)
		{
			this.version = version;
		}
	}
}
