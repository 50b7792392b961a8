/// <summary>
/// Lazily created single instance of T, reachable as T.Instance or Yodo1Singleton&lt;T&gt;.Instance.
/// </summary>
public class Yodo1Singleton<T> where T : class, new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
