using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Plays Unity's part: gives the stand-in the build list, loads the first scene and runs
    /// frames. The game is in Game.cs.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            AddScenes();
            Host.LoadFirstScene();
            Host.RunFrames(90, 1f / 30f);
        }

        /// <summary>
        /// The build list: the title holds the UIManager and SystemManager with their serialized
        /// values (setSystemManager may set more), and each scene a root object named SceneMain.
        /// </summary>
        public static void AddScenes(Action<SystemManager> setSystemManager = null)
        {
            Host.AddScene("Title", () =>
            {
                var uiManagerObject = new GameObject("UIManager");
                uiManagerObject.SetActive(false);
                var uiManager = uiManagerObject.AddComponent<UIManager>();
                Host.SetField(uiManager, "m_uiGroupParents", Array.ConvertAll(new[] { "Normal", "Popup", "System" }, groupName =>
                {
                    var group = new GameObject(groupName, typeof(RectTransform));
                    group.transform.SetParent(uiManagerObject.transform);
                    return group.transform;
                }));
                uiManagerObject.SetActive(true);

                var systemManagerObject = new GameObject("SystemManager");
                systemManagerObject.SetActive(false);
                var systemManager = systemManagerObject.AddComponent<SystemManager>();
                setSystemManager?.Invoke(systemManager);
                systemManagerObject.SetActive(true);
                new GameObject("SceneMain").AddComponent<TitleSceneMain>();
            });
            Host.AddScene("Loading", () => new GameObject("SceneMain").AddComponent<GameSceneMain>());
            Host.AddScene("Game", () => new GameObject("SceneMain").AddComponent<GameSceneMain>());
        }
    }
}
