// Stand-in for the Unity engine's player loop and scene manager (UnityEngine). Not a Unity API: the
// calls a console host (or a test) uses to play the engine's part: settings, scene builders, loading a
// scene, stepping frames. Also holds the engine's inner work: the scene's objects, the messages sent
// to scripts, Invoke, coroutines, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>
		/// The store the activity reports (env SOLITAIRE_STORE, default "playstore").
		/// </summary>
		public static string Store = Setting("SOLITAIRE_STORE", "playstore");

		/// <summary>
		/// Application.systemLanguage (env SOLITAIRE_LANGUAGE, a SystemLanguage name; default English).
		/// </summary>
		public static SystemLanguage Language = Enum.TryParse(Setting("SOLITAIRE_LANGUAGE", ""), true, out SystemLanguage language) ? language : SystemLanguage.English;

		/// <summary>
		/// Application.persistentDataPath (env SOLITAIRE_DATA, default ~/.local/share/solitaire).
		/// </summary>
		public static string DataPath = Setting("SOLITAIRE_DATA", Path.Combine(Setting("HOME", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)), ".local", "share", "solitaire"));

		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>
		/// Where Debug.Log writes; null drops it (env SOLITAIRE_LOG=1 gives Console.Error).
		/// </summary>
		public static TextWriter Log = Setting("SOLITAIRE_LOG", "") == "1" ? Console.Error : null;

		public static bool IconsShown;
		public static bool QuitRequested;
		public static float FrameTime = 1f / 30f;

		/// <summary>
		/// Scene objects in creation order, and their scripts in the order they were added.
		/// </summary>
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static string pendingLevel;

		private const double Epsilon = 1e-6;
		private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		private static readonly List<Invocation> _invokes = new List<Invocation>();
		private static readonly List<Routine> _routines = new List<Routine>();
		private static readonly List<(Object target, double due)> _destroys = new List<(Object, double)>();
		private static readonly Dictionary<(Type, string, bool), MethodInfo> _methods = new Dictionary<(Type, string, bool), MethodInfo>();
		private static bool _building;
		private static double _clock;
		private static int _frame;

		private sealed class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public double due;
		}

		private sealed class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public Coroutine handle;
			public Coroutine waitFor;
			public double until;
			public int afterFrame;
		}

		public static string CurrentScene { get; private set; }

		/// <summary>
		/// A copy of the live scene objects, in creation order.
		/// </summary>
		public static List<GameObject> SceneObjects
		{
			get { return new List<GameObject>(scene); }
		}

		/// <summary>
		/// `build` makes the scene's objects; they get Awake / OnEnable after it returns.
		/// </summary>
		public static void RegisterScene(string name, Action build)
		{
			_scenes[name] = build;
		}

		/// <summary>
		/// Replaces the scene at once: the current objects are destroyed (OnDisable, then OnDestroy),
		/// the builder runs, then the active new objects get Awake and OnEnable in creation order.
		/// </summary>
		public static void LoadScene(string name)
		{
			if (!_scenes.TryGetValue(name, out Action build))
			{
				throw new ArgumentException("No scene registered under the name " + name);
			}
			DestroyObjects(new List<GameObject>(scene));
			CurrentScene = name;
			_building = true;
			try
			{
				build();
			}
			finally
			{
				_building = false;
			}
			foreach (GameObject go in scene.ToArray())
			{
				RefreshTree(go, false);
			}
		}

		/// <summary>
		/// One frame: Start for scripts that have not started, Update, due Invoke calls, due coroutines,
		/// due Destroy calls, then a pending Application.LoadLevel.
		/// </summary>
		public static void Step()
		{
			_frame++;
			Time.deltaTime = FrameTime;
			_clock += FrameTime;
			Time.time = (float)_clock;
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour behaviour = behaviours[i];
				if (!behaviour.started && behaviour.enableSent)
				{
					behaviour.started = true;
					Send(behaviour, "Start", null, false);
				}
			}
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				if (behaviour.started && behaviour.enableSent && !behaviour.destroyed)
				{
					Send(behaviour, "Update", null, false);
				}
			}
			foreach (Invocation invocation in _invokes.Where(v => _clock + Epsilon >= v.due).OrderBy(v => v.due).ToList())
			{
				_invokes.Remove(invocation);
				if (Alive(invocation.target))
				{
					Send(invocation.target, invocation.method, null, false, true);
				}
			}
			foreach (Routine routine in _routines.ToArray())
			{
				if (!_routines.Contains(routine))
				{
					continue;
				}
				if (!Alive(routine.owner))
				{
					_routines.Remove(routine);
				}
				else if ((routine.waitFor == null || routine.waitFor.done) && _frame > routine.afterFrame && _clock + Epsilon >= routine.until)
				{
					Advance(routine);
				}
			}
			for (int i = _destroys.FindIndex(d => _clock + Epsilon >= d.due); i >= 0; i = _destroys.FindIndex(d => _clock + Epsilon >= d.due))
			{
				Object target = _destroys[i].target;
				_destroys.RemoveAt(i);
				DestroyNow(target);
			}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
		}

		/// <summary>
		/// Destroys every scene object as Unity does on exit (OnDisable, then OnDestroy).
		/// </summary>
		public static void DestroyScene()
		{
			DestroyObjects(new List<GameObject>(scene));
			CurrentScene = null;
		}

		/// <summary>
		/// Takes the object and its children out of the scene, with no messages: a prefab asset that is
		/// not found, not raycast, and that Instantiate clones into the scene.
		/// </summary>
		public static void MakeAsset(GameObject go)
		{
			Transform transform = go.transform;
			transform.parentRaw?.children.Remove(transform);
			transform.parentRaw = null;
			foreach (GameObject part in Tree(go))
			{
				part.inScene = false;
				scene.Remove(part);
				behaviours.RemoveAll(b => ReferenceEquals(b.owner, part));
			}
		}

		/// <summary>
		/// For tests: drops every object without messages, the pending load, Invoke calls, coroutines and
		/// cached resources, and sets the clock back to 0.
		/// </summary>
		public static void Reset()
		{
			foreach (GameObject go in scene)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			scene.Clear();
			behaviours.Clear();
			_invokes.Clear();
			_routines.Clear();
			_destroys.Clear();
			Resources.ClearCache();
			pendingLevel = null;
			CurrentScene = null;
			_building = false;
			_clock = 0;
			_frame = 0;
			Time.time = 0;
			Time.deltaTime = 0;
			Input.mousePosition = Vector3.zero;
			IconsShown = false;
			QuitRequested = false;
		}

		internal static void Register(GameObject go)
		{
			go.inScene = true;
			scene.Add(go);
		}

		/// <summary>
		/// Brings a script's messages up to date with its state: Awake the first time its object is
		/// active, OnEnable / OnDisable when "enabled and active" changes. Nothing while a scene builds.
		/// </summary>
		internal static void Refresh(MonoBehaviour behaviour)
		{
			GameObject go = behaviour.owner;
			if (_building || go is null || !go.inScene || go.dying || behaviour.dying || behaviour.destroyed)
			{
				return;
			}
			if (!behaviour.awoken && go.activeInHierarchy)
			{
				behaviour.awoken = true;
				Send(behaviour, "Awake", null, false);
			}
			bool live = behaviour.awoken && behaviour.enabledRaw && go.activeInHierarchy && !go.dying && !behaviour.destroyed;
			if (live && !behaviour.enableSent)
			{
				behaviour.enableSent = true;
				Send(behaviour, "OnEnable", null, false);
			}
			else if (!live && behaviour.enableSent)
			{
				behaviour.enableSent = false;
				Send(behaviour, "OnDisable", null, false);
			}
			if (!go.activeInHierarchy)
			{
				_routines.RemoveAll(r => ReferenceEquals(r.owner, behaviour));
			}
		}

		internal static void RefreshTree(GameObject go, bool children = true)
		{
			if (_building || !go.inScene)
			{
				return;
			}
			foreach (Component component in go.components.ToArray())
			{
				if (component is MonoBehaviour behaviour)
				{
					Refresh(behaviour);
				}
			}
			if (children)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					RefreshTree(child.gameObject);
				}
			}
		}

		/// <summary>
		/// Calls a message method by name on the script: the most derived declaration with 0 or 1
		/// parameter, any visibility. Exceptions thrown by the script come through unwrapped.
		/// </summary>
		internal static bool Send(MonoBehaviour target, string name, object value, bool hasValue, bool complain = false)
		{
			MethodInfo method = FindMethod(target.GetType(), name, hasValue);
			if (method == null)
			{
				if (complain)
				{
					Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
				}
				return false;
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = null;
			if (parameters.Length == 1)
			{
				Type type = parameters[0].ParameterType;
				args = new object[] { hasValue ? value : type.IsValueType ? Activator.CreateInstance(type) : null };
			}
			method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			return true;
		}

		private static MethodInfo FindMethod(Type type, string name, bool hasValue)
		{
			if (_methods.TryGetValue((type, name, hasValue), out MethodInfo found))
			{
				return found;
			}
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type level = type; found == null && level != null && level != typeof(MonoBehaviour); level = level.BaseType)
			{
				MethodInfo[] candidates = level.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
				found = candidates.FirstOrDefault(m => m.GetParameters().Length == (hasValue ? 1 : 0)) ?? candidates.FirstOrDefault();
			}
			return _methods[(type, name, hasValue)] = found;
		}

		private static bool Alive(MonoBehaviour behaviour)
		{
			GameObject go = behaviour.owner;
			return !behaviour.destroyed && !behaviour.dying && go is not null && go.inScene && !go.dying && go.activeInHierarchy;
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float delay)
		{
			_invokes.Add(new Invocation { target = target, method = method, due = _clock + delay });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			Routine routine = new Routine { owner = owner, body = body, handle = new Coroutine() };
			if (!Alive(owner))
			{
				Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive.");
				routine.handle.done = true;
				return routine.handle;
			}
			_routines.Add(routine);
			Advance(routine);
			return routine.handle;
		}

		/// <summary>
		/// Runs the routine to its next yield and notes what it waits for: seconds, another coroutine,
		/// or (anything else) the next frame.
		/// </summary>
		private static void Advance(Routine routine)
		{
			if (!routine.body.MoveNext())
			{
				routine.handle.done = true;
				_routines.Remove(routine);
				return;
			}
			object yielded = routine.body.Current;
			routine.afterFrame = _frame;
			routine.until = yielded is WaitForSeconds wait ? _clock + wait.seconds : 0;
			routine.waitFor = yielded as Coroutine ?? (yielded is IEnumerator inner ? StartCoroutine(routine.owner, inner) : null);
		}

		internal static void QueueDestroy(Object target, float delay)
		{
			_destroys.Add((target, _clock + delay));
		}

		private static void DestroyNow(Object target)
		{
			if (target.destroyed)
			{
				return;
			}
			if (target is GameObject go)
			{
				DestroyObjects(Tree(go));
			}
			else if (target is Component component && !(component is Transform))
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				component.dying = true;
				if (behaviour is not null && behaviour.enableSent)
				{
					behaviour.enableSent = false;
					Send(behaviour, "OnDisable", null, false);
				}
				if (behaviour is not null && behaviour.awoken)
				{
					Send(behaviour, "OnDestroy", null, false);
				}
				component.owner?.components.RemoveAll(c => ReferenceEquals(c, component));
				Forget(component);
			}
			else if (!(target is Component))
			{
				target.destroyed = true;
			}
		}

		/// <summary>
		/// OnDisable to every live script of the objects, then OnDestroy to every script that got Awake,
		/// then the objects leave the scene and compare equal to null.
		/// </summary>
		private static void DestroyObjects(List<GameObject> objects)
		{
			objects.RemoveAll(go => go.destroyed || go.dying);
			objects.ForEach(go => go.dying = true);
			List<MonoBehaviour> scripts = objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour behaviour in scripts.Where(b => b.enableSent))
			{
				behaviour.enableSent = false;
				Send(behaviour, "OnDisable", null, false);
			}
			foreach (MonoBehaviour behaviour in scripts.Where(b => b.awoken))
			{
				Send(behaviour, "OnDestroy", null, false);
			}
			foreach (GameObject go in objects)
			{
				Transform transform = go.transform;
				transform.parentRaw?.children.RemoveAll(c => ReferenceEquals(c, transform));
				scene.RemoveAll(o => ReferenceEquals(o, go));
				go.components.ForEach(Forget);
				go.destroyed = true;
			}
		}

		private static void Forget(Component component)
		{
			if (component is MonoBehaviour behaviour)
			{
				behaviours.RemoveAll(b => ReferenceEquals(b, behaviour));
				_routines.RemoveAll(r => ReferenceEquals(r.owner, behaviour));
				_invokes.RemoveAll(v => ReferenceEquals(v.target, behaviour));
			}
			component.destroyed = true;
		}

		/// <summary>
		/// The object and all below it, parents before children.
		/// </summary>
		private static List<GameObject> Tree(GameObject go)
		{
			List<GameObject> all = new List<GameObject> { go };
			for (int i = 0; i < all.Count; i++)
			{
				all.AddRange(all[i].transform.children.Select(t => t.gameObject));
			}
			return all;
		}

		internal static Object Instantiate(Object original)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			if (original is GameObject || original is Component)
			{
				GameObject source = original as GameObject ?? ((Component)original).owner;
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
				List<Component> copies = new List<Component>();
				GameObject root = CloneTree(source, null, map, copies);
				root.transform.localPosition = source.transform.position;
				root.transform.localRotation = source.transform.rotation;
				root.transform.localScale = source.transform.lossyScale;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					if (pair.Key is Component from && !(from is Transform))
					{
						CopyState(from, (Component)pair.Value, map);
					}
				}
				foreach (Component copy in copies)
				{
					if (copy is MonoBehaviour behaviour)
					{
						Refresh(behaviour);
					}
				}
				return map[original];
			}
			Object clone = (Object)_memberwiseClone.Invoke(original, null);
			clone.destroyed = false;
			return clone;
		}

		private static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// New objects with the same names, tags, layers, active flags, local poses and component types;
		/// no messages yet.
		/// </summary>
		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> copies)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.activeSelfRaw = source.activeSelfRaw;
			Transform transform = go.transform;
			transform.parentRaw = parent;
			parent?.children.Add(transform);
			transform.localPosition = source.transform.localPosition;
			transform.localRotation = source.transform.localRotation;
			transform.localScale = source.transform.localScale;
			map[source] = go;
			map[source.transform] = transform;
			foreach (Component component in source.components)
			{
				if (!(component is Transform))
				{
					Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
					go.Attach(copy);
					map[component] = copy;
					copies.Add(copy);
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CloneTree(child.gameObject, transform, map, copies);
			}
			return go;
		}

		/// <summary>
		/// Copies a component's fields as Unity's serialisation would: everything of the engine's own
		/// types, only public storable fields of scripts. References into the cloned tree point at the
		/// clones; lists and arrays are new.
		/// </summary>
		private static void CopyState(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour behaviour)
			{
				((Behaviour)to).enabledRaw = behaviour.enabledRaw;
			}
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type level = from.GetType(); level != typeof(MonoBehaviour) && level != typeof(Behaviour) && level != typeof(Component); level = level.BaseType)
			{
				bool engine = level.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in level.GetFields(flags))
				{
					if (engine || field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false) && Storable(field.FieldType))
					{
						field.SetValue(to, Copy(field.GetValue(from), map, 0));
					}
				}
			}
		}

		private static bool Storable(Type type)
		{
			if (type.IsArray)
			{
				return Storable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Storable(type.GetGenericArguments()[0]);
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type.IsValueType && type.Assembly == typeof(Object).Assembly
				|| type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsGenericType;
		}

		private static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value is null || value is string || value is Delegate || value.GetType().IsValueType)
			{
				return value;
			}
			if (value is Object obj)
			{
				return map.TryGetValue(obj, out Object clone) ? clone : obj;
			}
			Type type = value.GetType();
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), map, depth), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					list.Add(Copy(item, map, depth));
				}
				return list;
			}
			if (depth < 4 && (type.Assembly == typeof(Object).Assembly || type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType))
			{
				object copy = _memberwiseClone.Invoke(value, null);
				for (Type level = type; level != null && level != typeof(object); level = level.BaseType)
				{
					foreach (FieldInfo field in level.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						field.SetValue(copy, Copy(field.GetValue(value), map, depth + 1));
					}
				}
				return copy;
			}
			return value;
		}

		/// <summary>
		/// An environment variable of the host's, or the fallback when it is unset or empty.
		/// </summary>
		public static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
