// Stand-in for the Unity engine's Android bridge (UnityEngine): AndroidJavaClass / AndroidJavaObject
// for the game's activity, which reports its store and shows or hides the app's icons.
namespace UnityEngine
{
	/// <summary>
	/// A Java object. The activity answers "currentStore" (EngineHost.Store) and "showIcons" /
	/// "hideIcons" (EngineHost.IconsShown); other calls are logged and answer nothing.
	/// </summary>
	public class AndroidJavaObject
	{
		private readonly string _className;

		public AndroidJavaObject(string className)
		{
			_className = className;
		}

		public void Call(string methodName)
		{
			if (methodName == "showIcons" || methodName == "hideIcons")
			{
				EngineHost.IconsShown = methodName == "showIcons";
			}
			Debug.Log("[android] " + _className + "." + methodName + "()");
		}

		public T Call<T>(string methodName)
		{
			Debug.Log("[android] " + _className + "." + methodName + "()");
			if (methodName == "currentStore" && EngineHost.Store is T store)
			{
				return store;
			}
			return default(T);
		}

		/// <summary>
		/// "currentActivity" gives the game's activity.
		/// </summary>
		public T GetStatic<T>(string fieldName)
		{
			if (fieldName == "currentActivity" && new AndroidJavaObject("android.app.Activity") is T activity)
			{
				return activity;
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
