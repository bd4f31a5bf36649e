/// <summary>
/// Creates a single shared T with new on the first Instance read, then returns that same object on
/// later reads.
/// </summary>
public class Singleton<T> where T : new() {
    private static T _instance;

    public static T Instance {
        get {
            if (_instance == null) {
                _instance = new T ();
            }
            return _instance;
        }
    }
}
