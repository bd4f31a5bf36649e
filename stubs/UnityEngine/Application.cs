// Stand-in for the Unity engine's application and device queries (UnityEngine): Application, Time,
// Input, Screen, SleepTimeout, SystemInfo, SystemLanguage and Debug. Settings come from EngineHost.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;

		public static SystemLanguage systemLanguage
		{
			get { return EngineHost.Language; }
		}

		/// <summary>
		/// EngineHost.DataPath, created when missing.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineHost.DataPath);
				return EngineHost.DataPath;
			}
		}

		/// <summary>
		/// The scene is replaced at the end of the current frame (of the next one when called between frames).
		/// </summary>
		public static void LoadLevel(string name)
		{
			EngineHost.pendingLevel = name;
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			Debug.Log("[app] quit requested");
		}
	}

	public static class Time
	{
		/// <summary>
		/// Seconds since the start (or since EngineHost.Reset), advanced by each frame.
		/// </summary>
		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		/// <summary>
		/// The pointer position; the host sets it before it sends a touch.
		/// </summary>
		public static Vector3 mousePosition { get; set; }
	}

	public static class Screen
	{
		public static int width
		{
			get { return 1080; }
		}

		public static int height
		{
			get { return 1920; }
		}

		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	/// <summary>
	/// This machine's values.
	/// </summary>
	public static class SystemInfo
	{
		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static string deviceModel
		{
			get { return RuntimeInformation.OSArchitecture + " computer"; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		/// <summary>
		/// A hash of the machine id (or of the machine name when there is none).
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
			}
		}
	}

	public enum SystemLanguage
	{
		English, French, German, Italian, Spanish, Unknown
	}

	/// <summary>
	/// Writes to EngineHost.Log, or nowhere when it is null.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.Log?.WriteLine(message?.ToString());
		}

		public static void LogError(object message)
		{
			EngineHost.Log?.WriteLine("Error: " + message);
		}

		/// <summary>
		/// Nothing is drawn.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}
	}
}
