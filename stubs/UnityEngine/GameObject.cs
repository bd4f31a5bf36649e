// Stand-in for the Unity engine's GameObject (UnityEngine): a named, tagged object in the scene that
// holds components, can be switched on and off, found by name or tag, and sent messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Always holds a Transform as its first component. A new object belongs to the current scene.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		internal bool activeSelfRaw = true;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, false)
		{
		}

		/// <summary>
		/// An asset (a prefab) is never part of the scene: no messages, not found, not raycast.
		/// </summary>
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			components.Add(new Transform(this));
			if (!asset)
			{
				EngineHost.Register(this);
			}
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return activeSelfRaw; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parentRaw;
				return activeSelfRaw && (parent is null || parent.gameObject.activeInHierarchy);
			}
		}

		/// <summary>
		/// Sends OnEnable / OnDisable (and a first Awake) to the behaviours here and below whose
		/// active state changes.
		/// </summary>
		public void SetActive(bool value)
		{
			if (activeSelfRaw != value)
			{
				activeSelfRaw = value;
				EngineHost.RefreshTree(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Adds the required components first; in play a behaviour gets Awake and OnEnable at once
		/// when the object is active.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return transform;
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type type = require.m_Type0;
				if (type != null && !type.IsAbstract && GetComponent(type) == null)
				{
					AddComponent(type);
				}
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			Attach(component);
			if (component is MonoBehaviour behaviour)
			{
				EngineHost.Refresh(behaviour);
			}
			return component;
		}

		internal void Attach(Component component)
		{
			component.owner = this;
			components.Add(component);
			if (inScene && component is MonoBehaviour behaviour)
			{
				EngineHost.behaviours.Add(behaviour);
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T found)
				{
					return found;
				}
			}
			return default(T);
		}

		/// <summary>
		/// The first component of that type or of a type derived from it.
		/// </summary>
		public Component GetComponent(Type type)
		{
			foreach (Component component in components)
			{
				if (type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in components)
			{
				if (component is T item)
				{
					found.Add(item);
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Calls the method of that name (any visibility, 0 or 1 parameter) on every script of this
		/// object that has one. An inactive object gets nothing.
		/// </summary>
		public void SendMessage(string methodName)
		{
			Send(methodName, null, false);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, value, true);
		}

		private void Send(string methodName, object value, bool hasValue)
		{
			if (!inScene || !activeInHierarchy)
			{
				return;
			}
			foreach (Component component in components.ToArray())
			{
				if (component is MonoBehaviour behaviour && !behaviour.destroyed)
				{
					EngineHost.Send(behaviour, methodName, value, hasValue);
				}
			}
		}

		/// <summary>
		/// The first active scene object of that name: root objects first, then the others, each in
		/// creation order. "a/b" is a path from a root object.
		/// </summary>
		public static GameObject Find(string name)
		{
			List<GameObject> scene = EngineHost.scene;
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			if (slash >= 0)
			{
				foreach (GameObject root in scene)
				{
					if (root.transform.parentRaw is null && root.name == path.Substring(0, slash))
					{
						Transform found = root.transform.Find(path.Substring(slash + 1));
						if (found is not null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			GameObject match = scene.Find(go => go.transform.parentRaw is null && go.name == name && go.activeInHierarchy);
			return match ?? scene.Find(go => go.name == name && go.activeInHierarchy);
		}

		/// <summary>
		/// The first active scene object with that tag, in creation order.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			return EngineHost.scene.Find(go => go.tag == tag && go.activeInHierarchy);
		}
	}
}
