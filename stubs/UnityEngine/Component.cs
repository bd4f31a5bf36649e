// Stand-in for the Unity engine's components (UnityEngine): Component, Behaviour, MonoBehaviour with
// Invoke by method name and coroutines, and the yield instructions WaitForSeconds and Coroutine.
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// A part of a GameObject; its name and tag are the object's.
	/// </summary>
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner?.transform; }
		}

		public string tag
		{
			get { return owner.tag; }
		}

		public override string name
		{
			get { return owner?.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}
	}

	/// <summary>
	/// A component that can be switched off; a script gets OnEnable / OnDisable when it is.
	/// </summary>
	public class Behaviour : Component
	{
		internal bool enabledRaw = true;

		public bool enabled
		{
			get { return enabledRaw; }
			set
			{
				if (enabledRaw != value)
				{
					enabledRaw = value;
					if (this is MonoBehaviour behaviour)
					{
						EngineHost.Refresh(behaviour);
					}
				}
			}
		}
	}

	/// <summary>
	/// Base of the scripts. The engine calls their message methods (Awake, OnEnable, Start, Update,
	/// OnDisable, OnDestroy...) by name, whatever their visibility.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool enableSent;
		internal bool started;

		/// <summary>
		/// Calls the method of that name (private too) after `time` seconds, if this script's object is
		/// still there and active.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			EngineHost.AddInvoke(this, methodName, time);
		}

		/// <summary>
		/// Runs the routine at once up to its first yield, then resumes it in later frames.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}
	}

	/// <summary>
	/// Resumes the coroutine at the first frame when this many seconds have passed.
	/// </summary>
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A running coroutine; yielding it waits until it ends.
	/// </summary>
	public sealed class Coroutine
	{
		internal bool done;
	}
}
