// Stand-in for the Unity engine's base Object (UnityEngine): name, Instantiate, Destroy and the
// "a destroyed object equals null" comparison; also UnityException and the RequireComponent attribute.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Base of everything the engine owns. After Destroy has taken effect the object compares equal to null.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		internal bool dying;

		public virtual string name { get; set; }

		/// <summary>
		/// Clones a GameObject (with its children and components) or a component's object; the clone is
		/// a root object at the original's world pose.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)EngineHost.Instantiate(original);
		}

		/// <summary>
		/// Destroys a GameObject (with its children) or a component at the end of the frame, or once
		/// `t` seconds have passed.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			if (obj is not null && !obj.destroyed)
			{
				EngineHost.QueueDestroy(obj, t);
			}
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = x is null || x.destroyed;
			bool yNull = y is null || y.destroyed;
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other is null && destroyed;
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}

	/// <summary>
	/// An error raised by the engine.
	/// </summary>
	public class UnityException : Exception
	{
		public UnityException() : base("A Unity engine error occurred.")
		{
		}

		public UnityException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// AddComponent first adds the listed components that the object lacks.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
