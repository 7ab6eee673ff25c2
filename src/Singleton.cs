/// <summary>
/// SingletonThreadSafe builds its instance in a static constructor, run once per closed type by the
/// runtime; Singleton creates lazily without locking, and destroy lets the next access build a new
/// one.
/// </summary>
public class SingletonThreadSafe<T> where T : class, new() 
{
    public static readonly T instance;

    static SingletonThreadSafe()
    {
        instance = new T();
    }

    public static bool hasInstance()
    {
        return instance != null;
    }
}

public class Singleton<T> where T : class, new()
{
    public static T m_instance;

    public static T instance
    {
        get{
            if (m_instance == null) {
                m_instance = new T();
            }
            return m_instance;
        }
    }

    public static bool hasInstance()
    {
        return m_instance != null;
    }

    public static void destroy()
    {
        m_instance = null;
    }
}
