// Stands in for Unity's UnityEngine assets here: Resources, AssetBundle, AssetBundleManifest,
// UnityEngine.Networking, shaders, materials and the component types the framework looks for.
// Real bundles and prefabs need Unity, so assets are read from a plain text form of this stand-in,
// one asset a line:
//   prefab <name> <component type>...    a GameObject carrying those components
//   texture <name>                        a Texture2D
//   manifest <bundle name> <hash>         an entry of the bundle's AssetBundleManifest
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    internal static class AssetText
    {
        public static List<Object> Parse(string text)
        {
            var assets = new List<Object>();
            AssetBundleManifest manifest = null;
            foreach (string line in text.Split('\n'))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2)
                {
                    continue;
                }
                if (words[0] == "prefab")
                {
                    var prefab = new GameObject(words[1]);
                    prefab.m_isAsset = true;
                    Host.s_objects.Remove(prefab);
                    for (int i = 2; i < words.Length; ++i)
                    {
                        prefab.AddComponent(FindType(words[i]));
                    }
                    assets.Add(prefab);
                }
                else if (words[0] == "texture")
                {
                    assets.Add(new Texture2D { name = words[1] });
                }
                else if (words[0] == "manifest")
                {
                    if (manifest == null)
                    {
                        manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
                        assets.Add(manifest);
                    }
                    manifest.m_bundles.Add((words[1], words.Length > 2 ? words[2] : string.Empty));
                }
            }
            return assets;
        }

        private static Type FindType(string typeName)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type type in assembly.GetTypes())
                {
                    if (type.FullName == typeName || type.Name == typeName)
                    {
                        return type;
                    }
                }
            }
            throw new ArgumentException("Unknown component type " + typeName);
        }
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
    }

    /// <summary>
    /// Shader.Find knows the shaders that the host gave Host.AddShader.
    /// </summary>
    public sealed class Shader : Object
    {
        internal static readonly List<Shader> s_shaders = new List<Shader>();

        public Shader(string name)
        {
            this.name = name;
        }

        public static Shader Find(string name)
        {
            return s_shaders.Find(shader => shader.name == name);
        }
    }

    public sealed class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
    }

    public class Renderer : Component
    {
        [field: SerializeField]
        public Material[] sharedMaterials { get; set; }
    }

    public class Collider : Component
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public class Animator : Behaviour
    {
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        private readonly string m_path;

        internal ResourceRequest(string path) : base(null)
        {
            m_path = path;
        }

        public Object asset
        {
            get { return isDone ? Resources.Load(m_path) : null; }
        }
    }

    /// <summary>
    /// Reads assets from files under Host.ResourcesPath: "Prefabs/Hero" is the first asset of the
    /// file Prefabs/Hero.* there. Each path is read once and the same asset given after that.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            path = path.Replace('\\', '/');
            if (!s_loaded.TryGetValue(path, out Object asset))
            {
                string folder = Path.Combine(Host.ResourcesPath, Path.GetDirectoryName(path) ?? string.Empty);
                string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*") : new string[0];
                asset = files.Length == 0 ? null : AssetText.Parse(File.ReadAllText(files[0])).Find(a => true);
                s_loaded[path] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest(path);
        }
    }

    public struct Hash128
    {
        private string m_text;

        public static Hash128 Parse(string hashString)
        {
            return new Hash128 { m_text = hashString };
        }

        public override string ToString()
        {
            return m_text;
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        internal readonly List<(string name, string hash)> m_bundles = new List<(string, string)>();

        public string[] GetAllAssetBundles()
        {
            return m_bundles.ConvertAll(bundle => bundle.name).ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return Hash128.Parse(m_bundles.Find(bundle => bundle.name == assetBundleName).hash);
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        private readonly Object m_asset;

        internal AssetBundleRequest(Object asset) : base(null)
        {
            m_asset = asset;
        }

        public Object asset
        {
            get { return isDone ? m_asset : null; }
        }
    }

    /// <summary>
    /// Asset names are matched without regard to case.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        internal readonly List<Object> m_assets;

        internal AssetBundle(List<Object> assets)
        {
            m_assets = assets;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return m_assets.Find(asset => asset is T && string.Equals(asset.name, name, StringComparison.OrdinalIgnoreCase)) as T;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest(LoadAsset<Object>(name));
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Downloads file:// URLs and http:// URLs on this machine when its Send operation completes.
    /// </summary>
    public sealed class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient();
        private readonly string m_url;
        internal string m_text;

        private UnityWebRequest(string url)
        {
            m_url = url;
        }

        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri);
        }

        /// <summary>
        /// There is no bundle cache here: the hash and crc are not checked.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            return new UnityWebRequest(uri);
        }

        public AsyncOperation Send()
        {
            return new AsyncOperation(Download);
        }

        /// <summary>
        /// Lets go of the downloaded data.
        /// </summary>
        public void Dispose()
        {
            m_text = null;
        }

        private void Download()
        {
            try
            {
                var uri = new Uri(m_url);
                m_text = uri.IsFile ? File.ReadAllText(uri.LocalPath) : s_client.GetStringAsync(uri).GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is IOException || e is HttpRequestException || e is UnauthorizedAccessException || e is UriFormatException)
            {
                Debug.LogError(string.Format("UnityWebRequest {0}: {1}", m_url, e.Message));
            }
        }
    }

    public sealed class DownloadHandlerAssetBundle
    {
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return www.m_text == null ? null : new AssetBundle(AssetText.Parse(www.m_text));
        }
    }
}
