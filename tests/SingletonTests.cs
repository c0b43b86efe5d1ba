/*
 * Checks the three singleton bases through empty subclasses: Counter for a scene-bound component,
 * KeptCounter for one kept across scene loads, and Settings for a plain class. Each test builds
 * objects in the engine host and reads Instance to see which object is adopted, created or
 * refused.
 */
using UnityEngine;
using Xunit;

namespace CommonFramework.Tests
{
    public class Counter : GameObjectSingleton<Counter>
    {
    }

    public class KeptCounter : DontDestroyGameObjectSingleton<KeptCounter>
    {
    }

    public class Settings : ClassSingleton<Settings>
    {
    }

    public class SingletonTests : EngineTest
    {
        [Fact]
        public void GameObjectSingletonAdoptsTheSceneInstanceAndGivesAFreshOneAfterOnDestroy()
        {
            var existing = new GameObject("existing").AddComponent<Counter>();
            Assert.Same(existing, Counter.Instance);

            Object.Destroy(existing.gameObject);
            // Destroy takes effect at the end of a frame, so a frame must run before Instance
            // builds a replacement named after the type.
            Host.RunFrame(0.1f);

            Counter fresh = Counter.Instance;
            Assert.NotSame(existing, fresh);
            Assert.Equal("Counter", fresh.name);
            Assert.Same(fresh, Counter.Instance);
        }

        [Fact]
        public void GameObjectSingletonWithTwoInstancesLogsAnErrorAndGivesNull()
        {
            new GameObject("a").AddComponent<Counter>();
            new GameObject("b").AddComponent<Counter>();

            // With two Counters present Instance gives null and logs an error, unlike KeptCounter,
            // which adopts the first one found.
            Assert.True(Counter.Instance == null);
            Assert.Contains("Counter Class is Singleton. Must exist only One.", Errors);
        }

        [Fact]
        public void DontDestroySingletonIsCreatedOnceAndOutlivesASceneLoad()
        {
            Host.AddScene("Next", () => new GameObject("SceneMain"));
            KeptCounter created = KeptCounter.Instance;

            // Loading the first scene leaves the created KeptCounter alive and still returned by
            // Instance.
            Host.LoadFirstScene();

            Assert.True(created != null);
            Assert.Same(created, KeptCounter.Instance);
            Assert.Equal("KeptCounter", created.name);
        }

        [Fact]
        public void DontDestroySingletonAdoptsTheFirstInstanceInTheScene()
        {
            var first = new GameObject("first").AddComponent<KeptCounter>();
            new GameObject("second").AddComponent<KeptCounter>();

            Assert.Same(first, KeptCounter.Instance);
        }

        [Fact]
        public void ClassSingletonGivesOneInstanceUntilOnDestroy()
        {
            Settings first = Settings.Instance;
            Assert.Same(first, Settings.Instance);

            // OnDestroy is called directly; it drops the stored instance, so the next Instance
            // read creates a new Settings.
            first.OnDestroy();

            Assert.NotSame(first, Settings.Instance);
        }
    }
}
