using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace CommonFramework
{
    /// <summary>
    /// 해당 프로젝트에서 사용하는 리소스 관리
    /// </summary>
    public sealed partial class ResourceManager : GameObjectSingleton<ResourceManager>
    {
        private Dictionary<string, AssetBundle> m_assetBundleRepo = null;

        public ResourceManager()
        {
            m_assetBundleRepo = new Dictionary<string, AssetBundle>();
            IsAssetLoadComplete = false;

            // AssetBundle 관련 초기값 세팅
            AssetBundleExtension = null;
            AssetBundleDownloadUrl = null;
        }

        #region AssetBundle 관련 속성
        /// <summary>
        /// AssetBundle 모드인지 체크
        /// </summary>
        public bool IsAssetBundleMode { get; set; }

        /// <summary>
        /// AssetBundle 확장자
        /// </summary>
        public string AssetBundleExtension { get; set; }

        /// <summary>
        /// 번들 다운로드 경로
        /// </summary>
        public string AssetBundleDownloadUrl { get; set; }

        /// <summary>
        /// 리소스 로드 상태
        /// </summary>
        public bool IsAssetLoadComplete { get; set; }
        #endregion

        #region AssesBundle 에서 프리팹 생성

        /// <summary>
        /// AssetBundle 에서 프리팹 생성
        /// </summary>
        private T InstantiateFromAsset<T>(string bundleName, string resourceName, bool needOrigin = false) where T : UnityEngine.Object
        {
            T tempValue = null;

            if (IsAssetBundleMode && m_assetBundleRepo.ContainsKey(bundleName))
            {
                var tempAsset = m_assetBundleRepo[bundleName].LoadAsset<T>(resourceName);

                // 원본 요청이면 프리팹 자체
                if (needOrigin)
                {
                    tempValue = tempAsset;
                }
                // 텍스처는 리소스 매니저를 통해 오브젝트 생성 불가능 하므로
                else if (tempAsset != null && FrameworkDefinition.CheckTextureResourceName(resourceName) == false)
                {
                    // Spawns at a fixed framework position; textures are skipped and this returns
                    // null for them.
                    tempValue = UnityEngine.Object.Instantiate(tempAsset, FrameworkDefinition.INSTANTIATE_POS, Quaternion.identity);

                    // Shaders are restored on the instance after it is spawned from the bundle.
                    FrameworkDefinition.RestoreShader(tempValue as GameObject);
                }
            }

            return tempValue;
        }

		/// <summary>
		/// AssetBundle(로컬)에서 원하는 자원(리소스) 가져오기
		/// </summary>
		public UnityEngine.Object GetResourceAtAssetBundle(string bundleName, string resourceName)
		{
			return GetResourceAtAssetBundle<UnityEngine.Object>(bundleName, resourceName);
		}

        /// <summary>
        /// AssetBundle(로컬)에서 원하는 자원(리소스) 가져오기 : a pooled object first, else a new
        /// instance of the bundle's asset (a texture's name gives the asset itself).
        /// </summary>
        public T GetResourceAtAssetBundle<T>(string bundleName, string resourceName) where T : UnityEngine.Object
        {
            bundleName = bundleName.ToLower();

            var objectFromObjectPool = ObjectPoolManager.Instance.GetObject(bundleName, resourceName);
            if (objectFromObjectPool != null)
            {
                return objectFromObjectPool as T;
            }

            if (IsAssetBundleMode && m_assetBundleRepo.ContainsKey(bundleName))
            {
                return InstantiateResource(m_assetBundleRepo[bundleName].LoadAsset<T>(resourceName), bundleName, resourceName);
            }

            return null;
        }

        /// <summary>
        /// A new instance of the asset at INSTANTIATE_POS, its shaders restored and its pool key
        /// set; a texture's name gives the asset itself.
        /// </summary>
        internal static T InstantiateResource<T>(T asset, string bundleName, string resourceName) where T : UnityEngine.Object
        {
            if (asset == null || FrameworkDefinition.CheckTextureResourceName(resourceName))
            {
                return asset;
            }

            T tempValue = UnityEngine.Object.Instantiate(asset, FrameworkDefinition.INSTANTIATE_POS, Quaternion.identity);
            FrameworkDefinition.RestoreShader(tempValue as GameObject);
            ObjectPoolManager.ObjectPoolCtrlInit(tempValue, bundleName, resourceName);

            return tempValue;
        }

        /// <summary>
        /// AssetBundle(로컬)에서 원하는 자원(리소스) 가져오기 (비동기로)
        /// </summary>
        public ResRequest GetResourceAsyncAtAssetBundle(string bundleName, string resourceName, bool needOrigin = false, bool isCheckObjectPool = true)
        {
            // Bundle names are lowercased to match the keys stored from the manifest.
            bundleName = bundleName.ToLower();

            // ObjectPool 에서 가져오기를 원할 경우, 오브젝트 풀에 사용할 오브젝트 가 별도로 있더라도 반드시 프리팹 각체를 가져와야 한다.
            if (isCheckObjectPool)
            {
                // A pooled object is returned first, so no bundle load starts when the pool
                // already holds one.
                var objectFromObjectPool = ObjectPoolManager.Instance.GetObject(bundleName, resourceName);
                if (objectFromObjectPool != null)
                {
                    return new ObjectPoolResRequest(objectFromObjectPool, resourceName);
                }
            }

            // AssetBundle 모드 일 때
            if (IsAssetBundleMode && m_assetBundleRepo.ContainsKey(bundleName))
            {
                // AssetBundle 에서 로딩
                var tempRequest = m_assetBundleRepo[bundleName].LoadAssetAsync(resourceName);

                // Loading is only started here; the caller polls IsDone before using the asset.
                return new BundleModeResRequest(tempRequest, bundleName, resourceName, needOrigin);
			}

            // 사용하고자 하는 리소스가 없을 경우 null return.
            // 게임중에 리소스를 가져올 수 없을 경우, 로직상 에러이므로 엔진의 Assert 발생을 의도적으로 하고 거기서 Break 를 걸어 확인 해야 하기 때문에 이 시점에 예외처리는 하지 않는다.
            return null; 
        }

        /// <summary>
        /// 원본 프리팹 가져오기
        /// </summary>
        public UnityEngine.Object GetOriginResourceAtAssetBundle(string bundleName, string resourceName)
        {
            bundleName = bundleName.ToLower();

			// ObjectPool 에서 가져오기를 원할 경우, 오브젝트 풀에 사용할 오브젝트 가 별도로 있더라도 반드시 프리팹 각체를 가져와야 한다.
			var objectFromObjectPool = ObjectPoolManager.Instance.GetObject(bundleName, resourceName);
			if (objectFromObjectPool != null)
			{
				return objectFromObjectPool;
			}

			// The pool is checked first; otherwise the prefab itself is given.
			UnityEngine.Object tempObj = InstantiateFromAsset<UnityEngine.Object>(bundleName, resourceName, true);

            // ObjectPool 에서 사용하기 위해 초기화
            ObjectPoolManager.ObjectPoolCtrlInit(tempObj, bundleName, resourceName);

            return tempObj;
        }

		/// <summary>
		/// 원본 프리팹 가져오기 (비동기로)
		/// </summary>
		public ResRequest GetOriginResourceAsyncAtAssetBundle(string bundleName, string resourceName)
		{
            // Skips the pool so the original prefab is always loaded from the bundle.
            return GetResourceAsyncAtAssetBundle(bundleName, resourceName, needOrigin : true, isCheckObjectPool : false);
		}

		#endregion

		#region Resource.Load 통해 프리팹 생성

		/// <summary>
		/// 리소스 폴더(Resources)에서 원하는 자원(리소스) 가져오기
		/// </summary>
		public UnityEngine.Object GetResource(string path, string resourceName)
		{
			return GetResource<UnityEngine.Object>(path, resourceName);
		}

		/// <summary>
		/// 리소스 폴더(Resources)에서 원하는 자원(리소스) 가져오기 : a pooled object first, else a new
		/// instance of the asset at path/resourceName (a texture's name gives the asset itself).
		/// </summary>
		public T GetResource<T>(string path, string resourceName) where T : UnityEngine.Object
		{
			var objectFromObjectPool = ObjectPoolManager.Instance.GetObject(path, resourceName);
			if (objectFromObjectPool != null)
			{
				return objectFromObjectPool as T;
			}

			return InstantiateResource(Resources.Load<T>(Path.Combine(path, resourceName)), path, resourceName);
		}

		/// <summary>
		/// 리소스 폴더(Resources)에서 원하는 자원(리소스) 가져오기 (비동기로)
		/// </summary>
		public ResRequest GetResourceAsync(string path, string resourceName, bool isCheckObjectPool = true)
		{
            // ObjectPool 에서 가져오기를 원할 경우, 오브젝트 풀에 사용할 오브젝트 가 별도로 있더라도 반드시 프리팹 각체를 가져와야 한다.
            if (isCheckObjectPool)
            {
                var objectFromObjectPool = ObjectPoolManager.Instance.GetObject(path, resourceName);
                if (objectFromObjectPool != null)
                {
                    return new ObjectPoolResRequest(objectFromObjectPool, resourceName);
                }
            }

			// Path.Combine joins path and name into the Resources-relative path used by
			// Resources.LoadAsync.
			ResourceRequest request = Resources.LoadAsync(Path.Combine(path, resourceName));
			return new ResourceResRequest(request, path, resourceName);
		}

        /// <summary>
        /// 원본 프리팹 가져오기
        /// </summary>
        public ResRequest GetOriginResourceAsync(string path, string resourceName)
        {
            ResourceRequest request = Resources.LoadAsync(Path.Combine(path, resourceName));

            return new ResourceResRequest(request, path, resourceName, isNeedOrigin : true);
        }

        #endregion

        #region AssetBundle 로딩 및 관리

        // AssetBundle 로딩 실행하는 함수
        public void StartLoadAssetBundle(Action callbackLoadComplete)
        {
            if (IsAssetBundleMode)
            {
                // The callback then runs only after every bundle has been downloaded.
                StartCoroutine(LoadAssetBundle(callbackLoadComplete));
            }
            else
            {
                // Without bundle mode the callback runs at once, in the same call.
                if (callbackLoadComplete != null)
                    callbackLoadComplete();
            }
        }

        // AssetBundle 로딩 코루틴
        private System.Collections.IEnumerator LoadAssetBundle(Action callbackLoadComplete)
        {
            string platformName = Application.platform.ToString();

            if (string.IsNullOrEmpty(AssetBundleDownloadUrl) == false)
            {
                UnityWebRequest webRequest = null;
                AssetBundle assetBundle = null;

                // Main AssetBundle file Url
                string mainAssetBundleFileUrl = string.Format("{0}/{1}/{2}.{3}",
                    AssetBundleDownloadUrl,
                    platformName,
                    platformName,
                    AssetBundleExtension);

                webRequest = UnityWebRequest.GetAssetBundle(mainAssetBundleFileUrl);
                yield return webRequest.Send();

                assetBundle = DownloadHandlerAssetBundle.GetContent(webRequest);
                webRequest.Dispose();
                // A failed download gives no manifest, so no bundle is loaded.
                AssetBundleManifest mainAssetBundleManifest = assetBundle == null ? null : assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                
                // All AppBundle names
                string[] bundleNames = mainAssetBundleManifest == null ? new string[0] : mainAssetBundleManifest.GetAllAssetBundles();

                for (int i = 0; i < bundleNames.Length; i++)
                {
                    string assetBundleFileUrl = string.Format("{0}/{1}/{2}.{3}",
                        AssetBundleDownloadUrl,
                        platformName,
                        bundleNames[i],
                        AssetBundleExtension);

                    // Passing the manifest hash lets UnityWebRequest use a cached copy when the
                    // hash is unchanged.
                    webRequest = UnityWebRequest.GetAssetBundle(assetBundleFileUrl, mainAssetBundleManifest.GetAssetBundleHash(bundleNames[i]), 0);
                    yield return webRequest.Send();

                    assetBundle = DownloadHandlerAssetBundle.GetContent(webRequest);
                    webRequest.Dispose();

                    // Add AssetBundle : a bundle that failed to download is left out
                    if (assetBundle != null)
                        m_assetBundleRepo.Add(bundleNames[i], assetBundle);
                } // end for
            }
            else
            {
                Debugger.Error("Wrong AssetBundle download url");
            }

            // The callback runs even when the URL is missing or a download fails, so callers
            // cannot tell success from failure this way.
            if (callbackLoadComplete != null)
                callbackLoadComplete();
        }
        #endregion
    }
}
