// Stand-in for the Unity engine's Resources (UnityEngine): loads the game's placeholder resource files
// from EngineHost.ResourcesPath by their path without extension. ".prefab" (one component type name a
// line) gives a GameObject asset, ".texture" a Texture, ".sheet" (one sprite name a line) a Texture with
// its Sprites, ".clip" an AudioClip, ".csv" / ".txt" / ".json" a TextAsset. Assets are cached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object[]> _assets = new Dictionary<string, Object[]>();
		private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>
		/// The first asset at that path of that type, or null.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			return Files(path).SelectMany(Assets).FirstOrDefault(systemTypeInstance.IsInstanceOfType);
		}

		/// <summary>
		/// Every asset of that type in the file at that path (a sheet's sprites) or in the folder.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Path.Combine(EngineHost.ResourcesPath, path);
			IEnumerable<string> files = Files(path);
			if (Directory.Exists(folder))
			{
				files = files.Concat(Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
			}
			return files.SelectMany(Assets).OfType<T>().ToArray();
		}

		internal static void ClearCache()
		{
			_assets.Clear();
		}

		private static IEnumerable<string> Files(string path)
		{
			string full = Path.Combine(EngineHost.ResourcesPath, path);
			string folder = Path.GetDirectoryName(full);
			string stem = Path.GetFileName(full);
			if (!Directory.Exists(folder))
			{
				return Enumerable.Empty<string>();
			}
			return Directory.GetFiles(folder).Where(f => Path.GetFileNameWithoutExtension(f) == stem).OrderBy(f => f, StringComparer.Ordinal);
		}

		/// <summary>
		/// The file's main asset first, then its sub-assets.
		/// </summary>
		private static Object[] Assets(string file)
		{
			if (_assets.TryGetValue(file, out Object[] cached))
			{
				return cached;
			}
			string name = Path.GetFileNameWithoutExtension(file);
			List<Object> assets = new List<Object>();
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".prefab":
					GameObject prefab = new GameObject(name, true);
					foreach (string line in Lines(file))
					{
						prefab.AddComponent(ComponentType(line, file));
					}
					assets.Add(prefab);
					break;
				case ".texture":
					assets.Add(new Texture { name = name });
					break;
				case ".sheet":
					assets.Add(new Texture { name = name });
					assets.AddRange(Lines(file).Select(line => new Sprite { name = line }));
					break;
				case ".clip":
					assets.Add(new AudioClip { name = name });
					break;
				case ".csv":
				case ".txt":
				case ".json":
					assets.Add(new TextAsset(File.ReadAllText(file)) { name = name });
					break;
			}
			return _assets[file] = assets.ToArray();
		}

		private static IEnumerable<string> Lines(string file)
		{
			return File.ReadAllLines(file).Select(line => line.Trim()).Where(line => line.Length > 0 && !line.StartsWith("#"));
		}

		/// <summary>
		/// A component type by simple (or full) name, from the loaded assemblies.
		/// </summary>
		private static Type ComponentType(string name, string file)
		{
			if (!_types.TryGetValue(name, out Type found))
			{
				found = SearchLoaded(name);
				while (found == null && LoadReferenced())
				{
					found = SearchLoaded(name);
				}
				if (found == null)
				{
					throw new UnityException("Resources: no component type " + name + " (in " + file + ")");
				}
				_types[name] = found;
			}
			return found;
		}

		private static Type SearchLoaded(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				Type found = types.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Loads the assemblies that the loaded ones reference and that are not loaded yet; false when none.
		/// </summary>
		private static bool LoadReferenced()
		{
			HashSet<string> loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			bool more = false;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
				{
					if (loaded.Add(reference.Name))
					{
						try
						{
							Assembly.Load(reference);
							more = true;
						}
						catch (Exception)
						{
						}
					}
				}
			}
			return more;
		}
	}
}
