/*
 * ResourceManager is checked loading from a Resources folder and from asset bundles, and
 * ObjectPoolManager is checked pooling what it loads. The constructor writes a temporary folder of
 * text asset files with one line per asset, giving its kind, its name and its component type
 * names; the main bundle file lists the other bundles instead. Host.ResourcesPath points at the
 * Resources folder, and bundle tests point the download URL at Bundles as a file URI. Dispose runs
 * the base cleanup before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CommonFramework.Tests
{
    /// <summary>
    /// Counts its Active and Deactive processes. The Bullet prefab pairs it with ObjectPoolCtrl,
    /// while the loose test uses it alone.
    /// </summary>
    public class Bullet : EntityObjectPoolCtrl, IDontDestroyObjectPoolReturn
    {
        public int activeCount;
        public int deactiveCount;

        protected override void ActiveProcess()
        {
            ++activeCount;
        }

        protected override void DeactiveProcess()
        {
            ++deactiveCount;
        }
    }

    /// <summary>
    /// Only the Resources Hero carries this, so a test can tell which Hero it got.
    /// </summary>
    public class Trail : MonoBehaviour
    {
    }

    /// <summary>
    /// The Resources folder and the bundles are written in the stand-in's plain asset form.
    /// </summary>
    public class ResourceAndPoolTests : EngineTest
    {
        /// <summary>
        /// One folder for each test object, removed in Dispose.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "assets-" + Guid.NewGuid().ToString("N"));

        public ResourceAndPoolTests()
        {
            Write("Resources/Prefabs/Hero.prefab", "prefab Hero CommonFramework.ObjectPoolCtrl CommonFramework.Tests.Trail");
            Write("Resources/Prefabs/Bullet.prefab", "prefab Bullet CommonFramework.ObjectPoolCtrl CommonFramework.Tests.Bullet UnityEngine.Collider");
            Write("Resources/Prefabs/Rock.prefab", "prefab Rock UnityEngine.Collider");
            Write("Resources/Textures/hero_tex.png", "texture hero_tex");
            // The main bundle is named after the platform folder, LinuxPlayer, and lists the
            // characters and effects bundles.
            Write("Bundles/LinuxPlayer/LinuxPlayer.unity3d", "manifest characters 0a1b\nmanifest effects 2c3d");
            Write("Bundles/LinuxPlayer/characters.unity3d", "prefab Hero CommonFramework.ObjectPoolCtrl\ntexture hero_bg");
            Write("Bundles/LinuxPlayer/effects.unity3d", "prefab Spark CommonFramework.ObjectPoolCtrl");
            // Only the Resources folder is set here; the bundle tests set the URL themselves.
            Host.ResourcesPath = Path.Combine(m_folder, "Resources");
        }

        private void Write(string path, string text)
        {
            string file = Path.Combine(m_folder, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
        }

        public override void Dispose()
        {
            base.Dispose();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Five frames are expected to be enough for the manifest and both bundles to load;
        /// otherwise the assert fails the test.
        /// </summary>
        private ResourceManager LoadBundles()
        {
            ResourceManager resourceManager = ResourceManager.Instance;
            resourceManager.IsAssetBundleMode = true;
            resourceManager.AssetBundleExtension = "unity3d";
            resourceManager.AssetBundleDownloadUrl = new Uri(Path.Combine(m_folder, "Bundles")).AbsoluteUri;
            bool loaded = false;
            resourceManager.StartLoadAssetBundle(() => loaded = true);
            Host.RunFrames(5, 0.1f);
            Assert.True(loaded);
            return resourceManager;
        }

        /// <summary>
        /// Gives the request up to three frames, then reads the asset whether or not the request
        /// has finished.
        /// </summary>
        private static T Await<T>(ResRequest request) where T : UnityEngine.Object
        {
            for (int i = 0; i < 3 && !request.IsDone; ++i)
            {
                Host.RunFrame(0.1f);
            }
            return request.GetAsset<T>();
        }

        [Fact]
        public void ResourcesGiveNewInstancesTheOriginOrATexture()
        {
            ResourceManager resourceManager = ResourceManager.Instance;
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Hero");

            var hero = (GameObject)resourceManager.GetResource("Prefabs", "Hero");
            var asyncHero = Await<GameObject>(resourceManager.GetResourceAsync("Prefabs", "Hero"));

            // Instances are clones placed at INSTANTIATE_POS and tagged with "folder/name", and
            // each call makes a new one; the origin calls give back the prefab itself.
            Assert.Equal("Hero(Clone)", hero.name);
            Assert.True(hero.transform.position == FrameworkDefinition.INSTANTIATE_POS);
            Assert.Equal("Prefabs/Hero", hero.GetComponent<ObjectPoolCtrl>().ObjectName);
            Assert.NotSame(hero, asyncHero);
            Assert.NotSame(prefab, asyncHero);
            Assert.Same(prefab, Await<GameObject>(resourceManager.GetOriginResourceAsync("Prefabs", "Hero")));
            // A texture is handed back as the loaded asset, not cloned.
            Assert.IsType<Texture2D>(resourceManager.GetResource("Textures", "hero_tex"));
            Assert.Same(Resources.Load("Textures/hero_tex"), resourceManager.GetResource("Textures", "hero_tex"));
        }

        [Fact]
        public void ResourcesGiveAPooledObjectFirst()
        {
            var hero = (GameObject)ResourceManager.Instance.GetResource("Prefabs", "Hero");
            hero.GetComponent<ObjectPoolCtrl>().ReturnObjectPool();

            // The returned Hero is reused once; after that the pool is empty, so a new instance is
            // made.
            Assert.Same(hero, ResourceManager.Instance.GetResource("Prefabs", "Hero"));
            Assert.NotSame(hero, ResourceManager.Instance.GetResource("Prefabs", "Hero"));
        }

        [Fact]
        public void AssetBundlesAreDownloadedFromTheManifestAndGiveInstancesOrTheirPrefab()
        {
            ResourceManager resourceManager = LoadBundles();

            var hero = (GameObject)resourceManager.GetResourceAtAssetBundle("Characters", "Hero");
            var asyncHero = Await<GameObject>(resourceManager.GetResourceAsyncAtAssetBundle("characters", "Hero"));
            var prefab = (GameObject)resourceManager.GetOriginResourceAtAssetBundle("characters", "Hero");

            Assert.Equal("Hero(Clone)", hero.name);
            // The capitalised bundle name found the lowercase bundle, and the tag uses the
            // lowercase name.
            Assert.Equal("characters/Hero", hero.GetComponent<ObjectPoolCtrl>().ObjectName);
            Assert.Equal("Hero(Clone)", asyncHero.name);
            Assert.NotSame(hero, asyncHero);
            Assert.Equal("Hero", prefab.name);
            Assert.Same(prefab, Await<GameObject>(resourceManager.GetOriginResourceAsyncAtAssetBundle("characters", "Hero")));
            Assert.Equal("Spark(Clone)", resourceManager.GetResourceAtAssetBundle("effects", "Spark").name);
            Assert.IsType<Texture2D>(resourceManager.GetResourceAtAssetBundle("characters", "hero_bg"));
            // An unknown bundle gives null both for the synchronous load and in place of the
            // request.
            Assert.Null(resourceManager.GetResourceAtAssetBundle("missing", "Hero"));
            Assert.Null(resourceManager.GetResourceAsyncAtAssetBundle("missing", "Hero"));
        }

        [Fact]
        public void AssetBundleLoadCallsBackWithoutAURLOutOfBundleModeOrAfterAFailedDownload()
        {
            ResourceManager resourceManager = ResourceManager.Instance;
            int calls = 0;
            resourceManager.StartLoadAssetBundle(() => ++calls);
            // Outside bundle mode, the callback runs at once.
            Assert.Equal(1, calls);

            resourceManager.IsAssetBundleMode = true;
            resourceManager.StartLoadAssetBundle(() => ++calls);

            // In bundle mode with no URL, it logs the error and still calls back.
            Assert.Equal(2, calls);
            Assert.Contains("Wrong AssetBundle download url", Errors);

            // No main bundle at the URL, then a manifest naming a bundle that is not there.
            resourceManager.AssetBundleExtension = "unity3d";
            resourceManager.AssetBundleDownloadUrl = new Uri(Path.Combine(m_folder, "Missing")).AbsoluteUri;
            resourceManager.StartLoadAssetBundle(() => ++calls);
            Host.RunFrames(3, 0.1f);
            // An absent main bundle, and later a listed bundle that is absent, both still end in
            // the callback, so a caller waiting on it goes on; the lost bundle gives nothing.
            Assert.Equal(3, calls);

            Write("Broken/LinuxPlayer/LinuxPlayer.unity3d", "manifest lost 0a1b");
            resourceManager.AssetBundleDownloadUrl = new Uri(Path.Combine(m_folder, "Broken")).AbsoluteUri;
            resourceManager.StartLoadAssetBundle(() => ++calls);
            Host.RunFrames(4, 0.1f);
            Assert.Equal(4, calls);
            Assert.Null(resourceManager.GetResourceAtAssetBundle("lost", "Hero"));
        }

        [Fact]
        public void RegisteredObjectsArePooledInactiveUnderTheManager()
        {
            LoadBundles();
            ObjectPoolManager pool = ObjectPoolManager.Instance;
            // Hero from Prefabs is registered twice, the characters Hero once and Rock once. Rock
            // has no ObjectPoolCtrl, so it is logged and not pooled, which leaves three children.
            pool.RegisterObject("Prefabs", "Hero", true, 2);
            pool.RegisterObject("characters", "Hero", false, 1);
            pool.RegisterObject("Prefabs", "Rock", false, 1);
            bool registered = false;
            pool.RegisterStart(() => registered = true);

            Host.RunFrames(12, 0.1f);

            Assert.True(registered);
            Assert.Contains("ObjectPoolCtrl is null. bundleName : Prefabs, resourceName : Rock", Errors);
            Assert.Equal(3, pool.transform.childCount);
            // A pooled object comes out inactive and detached from the manager.
            var first = (GameObject)pool.GetObject("Prefabs", "Hero");
            Assert.False(first.activeSelf);
            Assert.Null(first.transform.parent);
            Assert.Null(first.GetComponent<Trail>());
            Assert.NotSame(first, pool.GetObject("Prefabs", "Hero"));
            // Two Prefabs Heroes were pooled, so a third request gives null rather than a new
            // instance.
            Assert.Null(pool.GetObject("Prefabs", "Hero"));
            Assert.NotNull(pool.GetObject("characters", "Hero"));
            Assert.Null(pool.GetObject("Prefabs", "Rock"));
        }

        [Fact]
        public void RegisteringABundleItemPoolsNewCopiesUnderTheLowercasedBundleName()
        {
            ResourceManager resourceManager = LoadBundles();
            ObjectPoolManager pool = ObjectPoolManager.Instance;
            var spark = (GameObject)resourceManager.GetResourceAtAssetBundle("effects", "Spark");
            // This Spark is already in the pool before two more are registered.
            spark.GetComponent<ObjectPoolCtrl>().ReturnObjectPool();
            pool.RegisterObject("effects", "Spark", false, 2);
            pool.RegisterObject("Characters", "Hero", false, 1);
            pool.RegisterStart(null);
            Host.RunFrames(12, 0.1f);

            // A pooled copy comes back by the capitalised name too, not a new active instance.
            Assert.False(((GameObject)resourceManager.GetResourceAtAssetBundle("Characters", "Hero")).activeSelf);
            // The copy already pooled is joined by two new ones, not put back twice.
            var sparks = new[] { pool.GetObject("effects", "Spark"), pool.GetObject("effects", "Spark"), pool.GetObject("effects", "Spark") };
            Assert.Equal(3, sparks.Distinct().Count(copy => copy != null));
        }

        [Fact]
        public void RegisterStartWithNothingRegisteredCallsBackAtOnce()
        {
            bool registered = false;
            ObjectPoolManager.Instance.RegisterStart(() => registered = true);
            // With nothing registered, RegisterStart calls back before it returns.
            Assert.True(registered);
        }

        [Fact]
        public void ClearPoolDestroysEveryPooledObject()
        {
            var hero = (GameObject)ResourceManager.Instance.GetResource("Prefabs", "Hero");
            var bullet = (GameObject)ResourceManager.Instance.GetResource("Prefabs", "Bullet");
            hero.GetComponent<ObjectPoolCtrl>().ReturnObjectPool();
            bullet.GetComponent<ObjectPoolCtrl>().ReturnObjectPool();

            // The Hero is destroyed at once and the Bullet only after the next frame; after that
            // the pool has no Bullet.
            ObjectPoolManager.Instance.ClearPool();

            Assert.True(hero == null);
            Assert.False(bullet == null);
            Host.RunFrame(0.1f);
            Assert.True(bullet == null);
            Assert.Null(ObjectPoolManager.Instance.GetObject("Prefabs", "Bullet"));
        }

        [Fact]
        public void EntityDeactiveReturnsThroughItsPoolCtrlOrOnlyHides()
        {
            var pooled = ((GameObject)ResourceManager.Instance.GetResource("Prefabs", "Bullet")).GetComponent<Bullet>();
            pooled.Active();
            // Deactive runs DeactiveProcess and returns the Bullet through its ObjectPoolCtrl: it
            // is hidden, placed under the pool manager and handed out next.
            pooled.Deactive();

            Assert.Equal((1, 1), (pooled.activeCount, pooled.deactiveCount));
            Assert.False(pooled.gameObject.activeSelf);
            Assert.Same(ObjectPoolManager.Instance.transform, pooled.transform.parent);
            Assert.Same(pooled.gameObject, ObjectPoolManager.Instance.GetObject("Prefabs", "Bullet"));

            var loose = new GameObject("Loose").AddComponent<Bullet>();
            loose.gameObject.SetActive(false);
            loose.Active();
            Assert.True(loose.gameObject.activeSelf);
            // Without an ObjectPoolCtrl, Deactive only hides the object and leaves its parent
            // alone.
            loose.Deactive();

            Assert.Equal((1, 1), (loose.activeCount, loose.deactiveCount));
            Assert.False(loose.gameObject.activeSelf);
            Assert.Null(loose.transform.parent);
        }

        [Fact]
        public void RestoreShaderRebindsEveryMaterialToTheKnownShader()
        {
            // Registers a shader named "Standard" with the Host; materials whose shader has that
            // name are expected to be pointed at it.
            Shader known = Host.AddShader("Standard");
            var root = new GameObject("Effect");
            var child = new GameObject("Glow");
            child.transform.SetParent(root.transform);
            // The child is inactive, and RestoreShader is expected to reach it anyway.
            child.SetActive(false);
            var bundled = new Material(new Shader("Standard"));
            var unknown = new Material(new Shader("Custom/Glow"));
            // The null slot in sharedMaterials is expected to be passed over without error.
            child.AddComponent<Renderer>().sharedMaterials = new[] { bundled, unknown, null };

            FrameworkDefinition.RestoreShader(root);

            Assert.Same(known, bundled.shader);
            // A shader name the Host does not know keeps its own shader.
            Assert.Equal("Custom/Glow", unknown.shader.name);
        }
    }
}
