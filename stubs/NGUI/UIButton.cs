// Stand-in for the NGUI interface library's UIButton: a tap target that runs its onClick list. A tap
// is the "OnClick" message sent to the button's object.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprite names are the ones the button shows when idle, hovered and pressed.
/// </summary>
public class UIButton : MonoBehaviour
{
	/// <summary>
	/// A disabled button ignores taps.
	/// </summary>
	public bool isEnabled = true;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// The tap: runs onClick while the button is enabled.
	/// </summary>
	public void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}
