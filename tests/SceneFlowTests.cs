/*
 * Drives a whole game start through StartGame, optionally presetting SystemManager fields by name
 * first. It then checks how SceneController moves between scenes by enum, index, bundle name,
 * additive load and tool mode, and how UIManager and the bug report react. Each test reads the
 * SceneLogs, UILogs, Logs and Errors lists that GameTest collects, so each expected list is an
 * exact order of Enter, Exit, Open and Close entries. Frames only pass when a test calls RunFrames
 * or Host.RunFrame, so scene loads finish at those calls.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CommonFramework.Tests
{
    public class SceneFlowTests : GameTest
    {
        [Fact]
        public void StartUpKeepsTheSystemManagerWithItsManagersAndEntersTheFirstScene()
        {
            StartGame(systemManager =>
            {
                // The configurator runs before the managers read these fields, which is why
                // ResourceManager reports the same values below.
                Host.SetField(systemManager, "m_isAssetBundleMode", true);
                Host.SetField(systemManager, "m_assetBundleExtension", "unity3d");
                Host.SetField(systemManager, "m_assetBundleDownloadUrl", "file:///bundles");
            });

            // Index 0 is taken as the one SystemManager; the DontDestroyOnLoad scene name shows it
            // outlived start-up, and each manager below is parented under it.
            SystemManager systemManager = Object.FindObjectsOfType<SystemManager>()[0];
            Assert.Equal("DontDestroyOnLoad", systemManager.gameObject.scene.name);
            Assert.Same(systemManager.transform, SceneController.Instance.transform.parent);
            Assert.Same(systemManager.transform, ResourceManager.Instance.transform.parent);
            Assert.Same(systemManager.transform, ObjectPoolManager.Instance.transform.parent);
            Assert.Same(systemManager.transform, DateTimeManager.Instance.transform.parent);
            Assert.True(ResourceManager.Instance.IsAssetBundleMode);
            Assert.Equal("unity3d", ResourceManager.Instance.AssetBundleExtension);
            Assert.Equal("file:///bundles", ResourceManager.Instance.AssetBundleDownloadUrl);
            // Start-up enters Title once with no Exit, and Logs holds (message, LogType) pairs.
            Assert.Equal(new[] { "[Scene] Enter Title" }, SceneLogs);
            Assert.Contains(("[SceneController] AfterLoadScene:CurrentScene=Title", LogType.Log), Logs);
        }

        [Fact]
        public void TestSceneStartsTheSceneAlreadyOpen()
        {
            // In test-scene mode the open scene is used as it is, so SceneController logs nothing,
            // yet Title's Enter and MainUI's Open still happen.
            StartGame(systemManager => Host.SetField(systemManager, "m_isTestScene", true));

            Assert.Equal(new[] { "[Scene] Enter Title" }, SceneLogs);
            Assert.DoesNotContain(Logs, log => log.condition.StartsWith("[SceneController]"));
            Assert.Equal(new[] { "[UI] Open MainUI" }, UILogs);
        }

        [Fact]
        public void ChangeSceneByEnumGoesThroughTheLoadingScene()
        {
            StartGame();

            // No ChangeScene call is made here; 120 frames of 0.01 s give Title time to lead on
            // through Loading into Game, in the order asserted below.
            Host.RunFrames(120, 0.01f);

            Assert.Equal(new[] { "[Scene] Enter Title", "[Scene] Exit Title", "[Scene] Enter Loading", "[Scene] Exit Loading", "[Scene] Enter Game" }, SceneLogs);
            Assert.Equal((int)E_SCENE.GAME, SceneController.Instance.CurrentSceneIndex);
            // Progress ends at exactly 1 once the load completes.
            Assert.Equal(1f, SceneController.Instance.SceneLoadProgress);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            // MainUI opens for Game before LoadingUI closes, so the loading screen covers the
            // switch.
            Assert.Equal(new[] { "[UI] Open MainUI", "[UI] Close MainUI", "[UI] Open LoadingUI", "[UI] Open MainUI", "[UI] Close LoadingUI" }, UILogs);
        }

        [Fact]
        public void ChangeSceneByIndexInTheNoLoadingListSkipsTheLoadingScene()
        {
            // Listing GAME among the no-loading scenes makes the index overload go straight from
            // Title to Game, with no Loading entries.
            StartGame(systemManager => Host.SetField(systemManager, "m_dontNeedLoadingScenes", new[] { (int)E_SCENE.GAME }));

            SceneController.Instance.ChangeScene((int)E_SCENE.GAME);
            RunFrames();

            Assert.Equal(new[] { "[Scene] Enter Title", "[Scene] Exit Title", "[Scene] Enter Game" }, SceneLogs);
            Assert.Equal((int)E_SCENE.GAME, SceneController.Instance.CurrentSceneIndex);
        }

        [Fact]
        public void ChangeSceneByNameLoadsInAndOutOfAssetBundleMode()
        {
            StartGame();
            // The same bundle-and-name call is made first with asset-bundle mode on and then off,
            // and both reach the target scene.
            ResourceManager.Instance.IsAssetBundleMode = true;

            SceneController.Instance.ChangeScene(E_SCENE.GAME, "scenes", "Game");
            RunFrames();

            Assert.Equal(new[] { "[Scene] Enter Title", "[Scene] Exit Title", "[Scene] Enter Loading", "[Scene] Exit Loading", "[Scene] Enter Game" }, SceneLogs);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);

            ResourceManager.Instance.IsAssetBundleMode = false;
            SceneController.Instance.ChangeScene(E_SCENE.TITLE, "scenes", "Title");
            RunFrames();

            Assert.Equal("Title", SceneManager.GetActiveScene().name);
            Assert.Equal("[Scene] Enter Title", SceneLogs[SceneLogs.Count - 1]);
            Assert.Equal((int)E_SCENE.TITLE, SceneController.Instance.CurrentSceneIndex);
        }

        [Fact]
        public void ChangeSceneByNameToANoLoadingSceneEntersIt()
        {
            StartGame(systemManager => Host.SetField(systemManager, "m_dontNeedLoadingScenes", new[] { (int)E_SCENE.GAME }));
            ResourceManager.Instance.IsAssetBundleMode = true;

            SceneController.Instance.ChangeScene(E_SCENE.GAME, "scenes", "Game");
            RunFrames();

            // The empty Errors check covers the bundle path to a no-loading scene, which must
            // enter Game without any error log.
            Assert.Empty(Errors);
            Assert.Equal(new[] { "[Scene] Enter Title", "[Scene] Exit Title", "[Scene] Enter Game" }, SceneLogs);
        }

        [Fact]
        public void AddSceneEntersTheNewSceneAndExitsAndUnloadsThePreviousAdditiveOne()
        {
            StartGame();
            ResourceManager.Instance.IsAssetBundleMode = true;

            // Index 3 resolves to the Shop scene; the second AddScene, by bundle and name,
            // replaces it with Bag.
            SceneController.Instance.AddScene(3);
            RunFrames();
            Assert.Equal("Shop", SceneController.Instance.AdditiveSceneName);

            SceneController.Instance.AddScene("bundle", "Bag");
            RunFrames();

            // Title is never exited, since adding a scene only exits and unloads the previous
            // additive one.
            Assert.Equal(new[] { "[Scene] Enter Title", "[Scene] Enter Shop", "[Scene] Exit Shop", "[Scene] Enter Bag" }, SceneLogs);
            Assert.Equal("Bag", SceneController.Instance.AdditiveSceneName);
            // A null name from GetSceneByName means Shop is no longer loaded.
            Assert.Null(SceneManager.GetSceneByName("Shop").name);
            // Expects two GameSceneMain components left once Shop is unloaded.
            Assert.Equal(2, Object.FindObjectsOfType<GameSceneMain>().Length);
        }

        [Fact]
        public void ChangeSceneForToolEntersTheSceneWithoutCleaningUp()
        {
            StartGame();

            SceneController.Instance.ChangeSceneForTool(E_SCENE.GAME, "tools", "Game");
            RunFrames();

            // Tool mode skips Exit Title and the loading scene, and the still-registered MainUI
            // shows the UIs were not cleared.
            Assert.Equal(new[] { "[Scene] Enter Title", "[Scene] Enter Game" }, SceneLogs);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.NotNull(UIManager.Instance.Get(E_UI.MAIN));
        }

        [Fact]
        public void AnExceptionInAnyScriptOpensABugReportMail()
        {
            StartGame(systemManager =>
            {
                // With the bug report on and an address set, an unhandled exception makes the game
                // open a mail link.
                Host.SetField(systemManager, "m_usingBugReport", true);
                Host.SetField(systemManager, "m_bugReportAddress", "dev@example.com");
            });

            new GameObject("Faulty").AddComponent<FaultyBehaviour>();
            // One frame runs FaultyBehaviour.Update once, which throws.
            Host.RunFrame(0.01f);

            // The link carries the subject, then a body of a newline, Condition:, the exception
            // text, StackTrace: and, at the very end, CurrentScene:Title, each part
            // percent-encoded.
            Assert.StartsWith("mailto:dev@example.com?subject=Bug%20Report&body=%0ACondition%3AInvalidOperationException%3A%20broken%20script%0AStackTrace%3A", Host.LastOpenedURL);
            Assert.EndsWith("%0ACurrentScene%3ATitle", Host.LastOpenedURL);
            // Spaces must appear as %20; no plus sign is allowed anywhere in the link.
            Assert.DoesNotContain("+", Host.LastOpenedURL);
        }
    }

    /// <summary>
    /// Throws on every Update, giving the bug-report test an exception raised from inside a script.
    /// </summary>
    public class FaultyBehaviour : MonoBehaviour
    {
        void Update()
        {
            throw new System.InvalidOperationException("broken script");
        }
    }
}
