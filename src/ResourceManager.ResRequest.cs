using UnityEngine;

namespace CommonFramework
{
	/// <summary>
	/// ResourceManager >> 가져오기 요청 파라메터 (로딩시점에 넘겨주는 동기/비동기 파라메터용)
	/// </summary>
	public abstract class ResRequest
	{
		protected string m_bundleName = string.Empty;
		protected string m_resourceName = string.Empty;

		/// <summary>
		/// AssetBundle / LOCAL Resource 공통 Asset 가져오는 것임.
		/// </summary>
		/// <returns>The asset.</returns>
		public abstract T GetAsset<T>() where T : Object;

		// 비동기로 받아온 경우 Load 가 완료 됬는지 체크 할 때 사용.
		public abstract bool IsDone { get; }

		protected ResRequest(string bundleName, string resourceName)
		{
			m_bundleName = bundleName;
			m_resourceName = resourceName;
		}
	}

	/// <summary>
	/// BundleModeResRequest : asset bundle mode 에서 한번도 캐싱이 안 되었을 때 동적 로딩 할 Request
	/// </summary>
	public sealed partial class BundleModeResRequest : ResRequest
	{
		private AssetBundleRequest m_assetBundleRequest;
        private bool m_isNeedOrigin = false;

		public BundleModeResRequest(AssetBundleRequest assetBundleRequest, string bundleName, string resourceName, bool isNeedOrigin = false) : base(bundleName, resourceName)
		{
			m_assetBundleRequest = assetBundleRequest;
            m_isNeedOrigin = isNeedOrigin;
		}

        public override bool IsDone
        {
            get
            {
                // Done means the asset is available, not only that loading has finished; a failed
                // load never reports done.
                if (m_assetBundleRequest != null && m_assetBundleRequest.asset != null)
                    return true;

                return false;
            }
        }
	}

	public sealed partial class NonBundleModeResRequest : ResRequest
	{
		private Object m_asset;
        private bool m_isNeedOrigin = false;

		public NonBundleModeResRequest(Object asset, string bundleName, string resourceName, bool isNeedOrigin = false) : base(bundleName, resourceName)
		{
            m_asset = asset;
            m_isNeedOrigin = isNeedOrigin;
		}

        public override bool IsDone
        {
            get
            {
                if (m_asset != null)
                    return true;

                return false;
            }
        }
    }

    /// <summary>
    /// ObjectPoolResRequest : Object Pool 에 캐싱된 프리팹이 있을 경우, 이 Request
    /// </summary>
	public sealed partial class ObjectPoolResRequest : ResRequest
	{
		private Object m_asset;

		/// <summary>
		/// Pooled objects have no bundle name, so the base gets an empty string.
		/// </summary>
		public ObjectPoolResRequest(Object asset, string resourceName) : base(string.Empty, resourceName)
		{
            m_asset = asset;
		}

        public override bool IsDone
        {
            get
            {
                if (m_asset != null)
                    return true;

                return false;
            }
        }
    }

    /// <summary>
    /// ResourceResRequest : assetBundle 모드가 아닌 Resources Folder 생성 방식
    /// </summary>
    public sealed partial class ResourceResRequest : ResRequest
	{
		private ResourceRequest m_resourceRequest;
        private bool m_isNeedOrigin = false;

        public ResourceResRequest(ResourceRequest resourceRequest, string bundleName, string resourceName, bool isNeedOrigin = false) : base(bundleName, resourceName)
		{
			m_resourceRequest = resourceRequest;
            m_isNeedOrigin = isNeedOrigin;
        }

        public override bool IsDone
        {
            get
            {
                // Reports done only once a non-null asset exists, so a missing resource path stays
                // not done.
                if (m_resourceRequest != null && m_resourceRequest.asset != null)
                    return true;

                return false;
            }
        }
    }
}
