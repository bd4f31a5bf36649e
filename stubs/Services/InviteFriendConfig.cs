// Stand-in for the invite plugin's settings: the link that an invitation sends.
public class InviteFriendConfig
{
	private static InviteFriendConfig _instance;

	public static InviteFriendConfig Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new InviteFriendConfig();
			}
			return _instance;
		}
	}

	public string URL = string.Empty;
}
