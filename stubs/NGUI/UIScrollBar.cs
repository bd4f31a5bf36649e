// Stand-in for the NGUI interface library's UIScrollBar: a bar whose thumb sits at a value from 0 to
// 1, used by the options menu as a switch of two, three or five positions.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// With numberOfSteps above one the value only takes that many evenly spaced positions, 0 and 1
/// included. onChange runs whenever the value changes, also when a script sets it.
/// </summary>
public class UIScrollBar : MonoBehaviour
{
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private float _value;

	public float value
	{
		get { return Snap(_value); }
		set
		{
			float snapped = Snap(Mathf.Clamp01(value));
			if (snapped != this.value)
			{
				_value = snapped;
				EventDelegate.Execute(onChange);
			}
		}
	}

	private float Snap(float v)
	{
		if (numberOfSteps > 1)
		{
			return Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
		}
		return v;
	}
}
