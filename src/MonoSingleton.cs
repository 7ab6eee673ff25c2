using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T m_instance;

    private bool m_isInitialized;

    /// <summary>
    /// Returns the one T of the scene; when there is none, a GameObject named after T is made
    /// to carry it. Init runs once, before the instance is handed out.
    /// </summary>
    public static T instance
    {
        get{
            if (m_instance == null) {
                m_instance = FindObjectOfType(typeof(T)) as T;
                if (m_instance == null) {
                    GameObject gameObject = new GameObject(typeof(T).Name);
                    m_instance = gameObject.AddComponent<T>();
                }
                m_instance.initOnce();
            }
            return m_instance;
        }
    }

    public static bool hasInstance()
    {
        return m_instance != null;
    }

    /// <summary>
    /// Destroys the instance's GameObject; the next read of instance finds or makes a new one.
    /// </summary>
    public static void destroy()
    {
        if (m_instance != null) {
            Destroy(m_instance.gameObject);
        }
        m_instance = null;
    }

    /// <summary>
    /// Called once per instance, from Awake for a component placed in the scene, or on the
    /// first read of instance.
    /// </summary>
    public virtual void Init()
    {
    }

    protected virtual void Awake()
    {
        if (m_instance == null) {
            m_instance = this as T;
        }
        if (m_instance == this) {
            initOnce();
        }
    }

    private void initOnce()
    {
        if (m_isInitialized) {
            return;
        }
        m_isInitialized = true;
        Init();
    }
}
