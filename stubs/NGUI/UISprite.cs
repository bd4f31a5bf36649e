// Stand-in for the NGUI interface library's UISprite: a widget that shows one sprite of an atlas,
// by name.
/// <summary>
/// Changing the sprite name does not redraw it by itself: callers follow it with MarkAsChanged.
/// </summary>
public class UISprite : UIWidget
{
	public string spriteName;
}
