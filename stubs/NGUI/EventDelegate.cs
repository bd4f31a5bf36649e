// Stand-in for the NGUI interface library's EventDelegate: one callback of a widget's event list
// (UIButton.onClick, UIScrollBar.onChange).
using System.Collections.Generic;

/// <summary>
/// An entry of an event list; the list runs its entries in the order they were added.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	public Callback callback;

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	/// <summary>
	/// Runs every entry of the list. It runs a copy, so an entry may add to or take from the list.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate entry in list.ToArray())
		{
			if (entry != null && entry.callback != null)
			{
				entry.callback();
			}
		}
	}

	/// <summary>
	/// Adds the callback to the list, unless the list already holds it.
	/// </summary>
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (!list.Exists(entry => entry.callback == callback))
		{
			list.Add(new EventDelegate(callback));
		}
	}
}
