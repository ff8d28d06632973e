// Stand-in for the Unity engine: scenes as builders that the host registers by build index.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    // The scripts load scenes only additively.
    public enum LoadSceneMode
    {
        /// <summary>
        /// Only Additive is declared; Unity's enum also has Single with value 0, which a default
        /// LoadSceneMode here still holds without a name.
        /// </summary>
        Additive = 1
    }

    public struct Scene
    {
        private readonly int _buildIndex;

        internal Scene(int buildIndex)
        {
            _buildIndex = buildIndex;
        }

        public bool isLoaded { get { return SceneManager.IsLoaded(_buildIndex); } }
    }

    // Scene 0 is the main scene the host builds directly; the others load through their builders.
    public static class SceneManager
    {
        internal const int NoScene = -2;
        internal const int DontDestroyScene = -1;

        private static readonly Dictionary<int, Action> _builders = new Dictionary<int, Action>();
        private static readonly HashSet<int> _loaded = new HashSet<int>();
        private static readonly List<KeyValuePair<AsyncOperation, Action>> _pending = new List<KeyValuePair<AsyncOperation, Action>>();

        // The scene whose builder is running: new root objects belong to it.
        internal static int BuildingScene { get; private set; }

        public static void RegisterScene(int buildIndex, Action build)
        {
            _builders[buildIndex] = build;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(buildIndex);
        }

        internal static bool IsLoaded(int buildIndex)
        {
            // Scene 0 counts as loaded even after Unload runs on it, since it never enters the
            // set.
            return buildIndex == 0 || _loaded.Contains(buildIndex);
        }

        // Loads during the next frame, before its Start calls.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!_builders.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been registered.");
                return null;
            }
            // The mode argument is not used, so every load here is additive.
            return Queue(() => Load(sceneBuildIndex));
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            if (!IsLoaded(sceneBuildIndex))
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            return Queue(() => Unload(sceneBuildIndex));
        }

        // At once (Unity's old synchronous call).
        public static bool UnloadScene(int sceneBuildIndex)
        {
            if (!IsLoaded(sceneBuildIndex))
            {
                return false;
            }
            Unload(sceneBuildIndex);
            return true;
        }

        private static AsyncOperation Queue(Action action)
        {
            AsyncOperation op = new AsyncOperation();
            _pending.Add(new KeyValuePair<AsyncOperation, Action>(op, action));
            return op;
        }

        private static void Load(int buildIndex)
        {
            int previous = BuildingScene;
            BuildingScene = buildIndex;
            try
            {
                _builders[buildIndex]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                BuildingScene = previous;
            }
            _loaded.Add(buildIndex);
        }

        private static void Unload(int buildIndex)
        {
            foreach (GameObject go in EngineHost.RootObjects(buildIndex))
            {
                EngineHost.DestroyNow(go);
            }
            _loaded.Remove(buildIndex);
        }

        internal static void RunPending()
        {
            List<KeyValuePair<AsyncOperation, Action>> due = new List<KeyValuePair<AsyncOperation, Action>>(_pending);
            _pending.Clear();
            foreach (KeyValuePair<AsyncOperation, Action> op in due)
            {
                op.Value();
                op.Key.Finish();
            }
        }

        internal static void Reset()
        {
            _builders.Clear();
            _loaded.Clear();
            _pending.Clear();
            BuildingScene = 0;
        }
    }
}
