using UnityEngine;

/// <summary>
/// Scene-wide single instance per T. The static fields exist once for each closed type T, not once
/// for all singletons.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour
    where T : MonoBehaviour
{
    private static object _lock = new object();

    private static bool _isApplicationQuitting = false;

    // Public static property to access the instance.
    public static T Instance
    {
        get
        {
            if (_isApplicationQuitting)
            {
                Debug.LogWarning($"[Singleton] Instance '{typeof(T)}' already destroyed on application quit. " +
                                 $"Returning null.");
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    // The lookup happens lazily on first access when no Awake has registered an
                    // instance yet.
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With duplicates in the scene, the first one found is returned and no new
                    // object is made.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError(
                            "[Singleton] Something went really wrong - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        // Nothing is in the scene, so a new GameObject is created with the
                        // component attached.
                        var singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = typeof(T).ToString() + " (Singleton)";

                        Debug.Log(
                            $"[Singleton] An instance of {typeof(T)} is needed in the scene, so '{singleton}' was created.");
                    }
                    else
                    {
                        Debug.Log("[Singleton] Using instance already created: " +
                                  _instance.gameObject.name);
                    }
                }

                return _instance;
            }
        }
    }

    // The instance field is in a separate line to avoid issues with the instance not being set in editor.
    private static T _instance;

    // Called when the script instance is being loaded.
    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
            // Only types marked with IPersistentSingleton survive scene loads.
            if (this is IPersistentSingleton)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else if (_instance != this)
        {
            // A second copy destroys its whole GameObject, not just the component.
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        _isApplicationQuitting = false;
    }

    private void OnApplicationQuit()
    {
        _isApplicationQuitting = true;
    }

    private void OnDestroy()
    {
        // Only the registered instance sets the flag, not a duplicate removed in Awake, so
        // Instance returns null until an instance of T is enabled again.
        if (_instance == this)
            _isApplicationQuitting = true;
    }
}
