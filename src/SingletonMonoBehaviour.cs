using UnityEngine;

/// <summary>
/// One manager of each type. Instance is set in Awake; asked for before that, it is looked up
/// in the scene.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected void Awake()
    {
        _instance = this as T;
        OnAwake();
    }

    /// <summary>
    /// Subclasses do their Awake work here.
    /// </summary>
    protected virtual void OnAwake()
    {
    }
}
