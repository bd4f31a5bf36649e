// Stand-in for the invite plugin's popup: the event it dispatches when the player closes it.
public static class InviteFriendPopupViewModel
{
	public const string CLOSED_INVITE = "closed_invite";
}
