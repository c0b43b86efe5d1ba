/*
 * Starts the example game for tests. It registers the program's scenes plus "Shop" and "Bag", each
 * building a GameSceneMain, loads the first scene and runs ten frames. SceneLogs and UILogs pick
 * recorded messages by their "[Scene]" and "[UI]" prefixes.
 */
using System;
using System.Collections.Generic;
using Example;
using UnityEngine;

namespace CommonFramework.Tests
{
    /// <summary>
    /// Starts the example's game as its program does; the title scene is entered on return.
    /// </summary>
    public abstract class GameTest : EngineTest
    {
        protected void StartGame(Action<SystemManager> setSystemManager = null)
        {
            Program.AddScenes(setSystemManager);
            Host.AddScene("Shop", () => new GameObject("SceneMain").AddComponent<GameSceneMain>());
            Host.AddScene("Bag", () => new GameObject("SceneMain").AddComponent<GameSceneMain>());
            Host.LoadFirstScene();
            RunFrames();
        }

        protected static void RunFrames()
        {
            // Ten frames of 0.01 s each, a tenth of a second of engine time.
            Host.RunFrames(10, 0.01f);
        }

        protected List<string> SceneLogs
        {
            get { return Logs.FindAll(log => log.condition.StartsWith("[Scene]")).ConvertAll(log => log.condition); }
        }

        protected List<string> UILogs
        {
            get { return Logs.FindAll(log => log.condition.StartsWith("[UI]")).ConvertAll(log => log.condition); }
        }
    }
}
