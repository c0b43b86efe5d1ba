using UnityEngine;

namespace CommonFramework
{
	/// <summary>
	/// GetAsset of each request : the asset itself when the origin is asked for or the name is a
	/// texture's, else a new instance on every call, so each pooled copy is its own object.
	/// </summary>
	public sealed partial class BundleModeResRequest
	{
		public override T GetAsset<T>()
		{
			var asset = m_assetBundleRequest.asset as T;
			return m_isNeedOrigin ? asset : ResourceManager.InstantiateResource(asset, m_bundleName, m_resourceName);
		}
	}

	public sealed partial class NonBundleModeResRequest
	{
		public override T GetAsset<T>()
		{
			var asset = m_asset as T;
			return m_isNeedOrigin ? asset : ResourceManager.InstantiateResource(asset, m_bundleName, m_resourceName);
		}
	}

	public sealed partial class ObjectPoolResRequest
	{
		public override T GetAsset<T>()
		{
			return m_asset as T;
		}
	}

	public sealed partial class ResourceResRequest
	{
		public override T GetAsset<T>()
		{
			var asset = m_resourceRequest.asset as T;
			return m_isNeedOrigin ? asset : ResourceManager.InstantiateResource(asset, m_bundleName, m_resourceName);
		}
	}
}
