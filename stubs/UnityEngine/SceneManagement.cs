// Stands in for Unity's UnityEngine.SceneManagement and AsyncOperation here. Scenes come from the
// build list that the host gives Host.AddScene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Finishes in the first frame after it starts; isDone and progress then read true and 1.
    /// </summary>
    public class AsyncOperation
    {
        private readonly Action m_work;

        internal AsyncOperation(Action work)
        {
            m_work = work;
            Host.s_pendingOperations.Add(this);
        }

        public bool isDone { get; private set; }

        public float progress
        {
            // Progress is only ever 0 or 1 in this stub, unlike Unity, which reports values in
            // between during a load and holds at 0.9 while allowSceneActivation is false.
            get { return isDone ? 1f : 0f; }
        }

        internal void Complete()
        {
            m_work?.Invoke();
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    internal sealed class SceneData
    {
        public string Name;
        public int BuildIndex;
    }

    public struct Scene
    {
        internal SceneData m_data;

        public string name
        {
            get { return m_data?.Name; }
        }

        public int buildIndex
        {
            get { return m_data == null ? -1 : m_data.BuildIndex; }
        }

        /// <summary>
        /// The scene's objects without a parent, in creation order.
        /// </summary>
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            if (m_data == null)
            {
                throw new ArgumentException("The scene is invalid.");
            }
            rootGameObjects.Clear();
            SceneData data = m_data;
            rootGameObjects.AddRange(Host.s_objects.FindAll(go => go.transform.parent == null && go.m_scene == data));
        }
    }

    /// <summary>
    /// A single load destroys every loaded scene's objects but those kept by DontDestroyOnLoad,
    /// then makes the new scene active.
    /// </summary>
    public static class SceneManager
    {
        internal static readonly SceneData s_dontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1 };
        internal static readonly List<SceneData> s_loadedScenes = new List<SceneData>();
        internal static SceneData s_activeScene;
        internal static SceneData s_creationScene;

        static SceneManager()
        {
            Reset();
        }

        internal static void Reset()
        {
            s_loadedScenes.Clear();
            s_activeScene = new SceneData { Name = "Untitled", BuildIndex = -1 };
            s_loadedScenes.Add(s_activeScene);
            s_creationScene = null;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return new AsyncOperation(() => Load(sceneBuildIndex, null, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return new AsyncOperation(() => Load(-1, sceneName, mode));
        }

        internal static void Load(int buildIndex, string sceneName, LoadSceneMode mode)
        {
            if (sceneName != null)
            {
                buildIndex = Host.s_buildScenes.FindIndex(scene => scene.name == sceneName);
            }
            // A name or index that is not in the build list only logs an error here, when the
            // operation completes, and the operation still ends with isDone true, unlike Unity,
            // where LoadSceneAsync logs the error at the call and returns null.
            if (buildIndex < 0 || buildIndex >= Host.s_buildScenes.Count)
            {
                Debug.LogError(string.Format("Scene '{0}' ({1}) couldn't be loaded because it is not in the build list", sceneName, buildIndex));
                return;
            }

            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Host.s_objects.ToArray())
                {
                    if (go.transform.parent == null && go.m_scene != s_dontDestroyScene)
                    {
                        Host.DestroyNow(go);
                    }
                }
                s_loadedScenes.Clear();
            }

            var data = new SceneData { Name = Host.s_buildScenes[buildIndex].name, BuildIndex = buildIndex };
            s_loadedScenes.Add(data);
            if (mode == LoadSceneMode.Single)
            {
                s_activeScene = data;
            }
            s_creationScene = data;
            try
            {
                Host.s_buildScenes[buildIndex].createRootObjects();
            }
            finally
            {
                s_creationScene = null;
            }
        }

        /// <summary>
        /// Destroys the first loaded scene of that name with its objects; the first loaded scene
        /// left becomes active in its place.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData data = s_loadedScenes.Find(scene => scene.Name == sceneName);
            return new AsyncOperation(() =>
            {
                foreach (GameObject go in Host.s_objects.ToArray())
                {
                    if (go.transform.parent == null && go.m_scene == data)
                    {
                        Host.DestroyNow(go);
                    }
                }
                s_loadedScenes.Remove(data);
                if (s_activeScene == data)
                {
                    s_activeScene = s_loadedScenes[0];
                }
            });
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene { m_data = s_loadedScenes.Find(scene => scene.BuildIndex == buildIndex) };
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { m_data = s_loadedScenes.Find(scene => scene.Name == name) };
        }

        public static Scene GetActiveScene()
        {
            return new Scene { m_data = s_activeScene };
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_data == null || !s_loadedScenes.Contains(scene.m_data))
            {
                return false;
            }
            s_activeScene = scene.m_data;
            return true;
        }
    }
}
