// Stand-in for the UnityThreading plug-in: the helper that hands work to the main thread, drained each frame.
using UnityEngine;
using UnityThreading;

/// <summary>
/// Lives on a hidden object of its own, made on first use (on the main thread) and made again once
/// destroyed; its Update runs the work dispatched since the last frame.
/// </summary>
public class UnityThreadHelper : MonoBehaviour
{
    private static readonly object _sync = new object();
    private static UnityThreadHelper _instance;

    private readonly Dispatcher _dispatcher = new Dispatcher();

    private static UnityThreadHelper Instance
    {
        get
        {
            lock (_sync)
            {
                if (_instance == null)
                {
                    _instance = new GameObject("[UnityThreadHelper]").AddComponent<UnityThreadHelper>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }
    }

    public static Dispatcher Dispatcher
    {
        get { return Instance._dispatcher; }
    }

    public static TaskDistributor TaskDistributor { get; } = new TaskDistributor();

    private void Update()
    {
        _dispatcher.ProcessTasks();
    }
}
