using UnityEngine;

/// <summary>
/// One live instance of T. Instance finds it in the scene, or creates it from the Resources
/// prefab named after T (a plain object when there is none) and keeps what it creates across
/// scenes. A second instance destroys itself on Awake.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T _instance;

    public static bool Initialized => _instance != null;

    public static T Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<T>();
            if (_instance == null)
            {
                var prefab = Resources.Load<GameObject>(typeof(T).Name);
                var created = prefab != null ? Instantiate(prefab) : new GameObject(typeof(T).Name);
                created.name = typeof(T).Name;
                DontDestroyOnLoad(created);
                if (_instance == null)
                    _instance = created.GetComponent<T>() ?? created.AddComponent<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this as T;
    }
}
