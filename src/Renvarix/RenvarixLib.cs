using System.Collections.Generic;

namespace Renvarix
{
	/// <summary>
	/// A handler for one event type.
	/// </summary>
	public delegate void EventListener(IEvent evnt);

	public interface IEvent
	{
		string type { get; }
	}

	/// <summary>
	/// An event as handlers receive it: its type and whatever the sender attached (may be null).
	/// </summary>
	public class Event : IEvent
	{
		private string _type;
		private object _data;

		public Event(string type, object data = null)
		{
			_type = type;
			_data = data;
		}

		public string type
		{
			get { return _type; }
		}

		public object data
		{
			get { return _data; }
		}
	}

	/// <summary>
	/// Calls the handlers added for an event type, in the order they were added. A handler may add
	/// or drop handlers, or load a scene, while a dispatch runs: the dispatch goes over a copy of
	/// the list and skips any handler dropped in the meantime.
	/// </summary>
	public class EventDispatcher
	{
		private Dictionary<string, List<EventListener>> _listeners = new Dictionary<string, List<EventListener>>();

		/// <summary>
		/// Adding the same handler twice for a type keeps one entry.
		/// </summary>
		public void addListener(string type, EventListener handler)
		{
			List<EventListener> list;
			if (!_listeners.TryGetValue(type, out list))
			{
				list = new List<EventListener>();
				_listeners[type] = list;
			}
			if (!list.Contains(handler))
			{
				list.Add(handler);
			}
		}

		public void dropListener(string type, EventListener handler)
		{
			List<EventListener> list;
			if (_listeners.TryGetValue(type, out list))
			{
				list.Remove(handler);
			}
		}

		public void dispatch(string type, object data = null)
		{
			List<EventListener> list;
			if (!_listeners.TryGetValue(type, out list) || list.Count == 0)
			{
				return;
			}

			Event evnt = new Event(type, data);
			foreach (EventListener handler in list.ToArray())
			{
				if (list.Contains(handler))
				{
					handler(evnt);
				}
			}
		}
	}

	/// <summary>
	/// Shared services of the game; for now the one event dispatcher every controller talks
	/// through.
	/// </summary>
	public class RenvarixLib
	{
		public static readonly RenvarixLib instance = new RenvarixLib();

		public readonly EventDispatcher eventDispatcher = new EventDispatcher();
	}
}
