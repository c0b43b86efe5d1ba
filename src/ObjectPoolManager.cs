/*
 * Pools GameObjects loaded from asset bundles or resource paths, keyed by "bundle/resource".
 * Callers queue entries with RegisterObject and then call RegisterStart. Its coroutine loads each
 * entry, stamps the copies with their key through ObjectPoolCtrl and stores them inactive under
 * the manager. GetObject later dequeues a copy, and ReturnObject, reached through
 * ObjectPoolCtrl.ReturnObjectPool, strips it and queues it again. ClearPool destroys everything
 * pooled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace CommonFramework
{
    public interface    IDontDestroyObjectPoolReturn
    {}

    /// <summary>
    /// Marker component that carries the pool key. Because it implements
    /// IDontDestroyObjectPoolReturn, it is kept when its object is returned.
    /// </summary>
    public class ObjectPoolCtrl : MonoBehaviour, IDontDestroyObjectPoolReturn
    {
        private string m_objectName = string.Empty;
        public string ObjectName
        {
            get
            {
                return m_objectName;
            }
        }
        public void Init( string bundleName, string resourceName )
        {
            // The key format must match GetObject's exactly, case included; for example, "ui" and
            // "btn" give "ui/btn".
            m_objectName = string.Format( "{0}/{1}", bundleName, resourceName );
        }

        public void ReturnObjectPool()
        {
            // Goes through the singleton getter, which creates a manager object if none exists in
            // the scene.
            ObjectPoolManager.Instance.ReturnObject( this );
        }
    }

    // ObjectPool은 AssetBundle에서 관리합니다.
    // ResourcePath에 존재하는 프리팹일 경우 Pivot 파일에 적어서 ObjectPoolCtrl을 부착하고 AssetBundle 빌드에 함께 추가합니다.
    // 추가된 리소스를 가지고 ObjectPoolManager에 Register 시켜줍니다.
    public sealed class ObjectPoolManager : GameObjectSingleton< ObjectPoolManager >
    {
        private class ObjectPoolItem
        {
            public string BundleName { get; set; }
            public string ResourceName { get; set; }
            public bool IsInResourcePath { get; set; }
            public int Count { get; set; }
        }

        private Dictionary< string, Queue< Object > >   m_objectPool;
        private Queue< ObjectPoolItem >                 m_registerQueue;

        public ObjectPoolManager()
        {
            m_objectPool    = new Dictionary< string, Queue<Object> >();
            m_registerQueue = new Queue<ObjectPoolItem>();
        }

        /// <summary>
        /// Stamps the key only when obj is a GameObject carrying ObjectPoolCtrl. Any other input is
        /// ignored.
        /// </summary>
        public static void ObjectPoolCtrlInit( Object obj, string bundleName, string resourceName )
        {
            if( obj != null )
            {
                GameObject gameObj = obj as GameObject;
                if( gameObj != null )
                {
                    var objectPoolCtrl = gameObj.GetComponent<ObjectPoolCtrl>();
                    if( objectPoolCtrl != null )
                    {
                        objectPoolCtrl.Init( bundleName, resourceName );
                    }
                }
            }
        }
        /// <summary>
        /// Only queues the request; nothing loads until RegisterStart runs.
        /// </summary>
        public void RegisterObject( string bundleName, string resourceName, bool isInResourcePath = false, int count = 1 )
        {
            m_registerQueue.Enqueue( new ObjectPoolItem() { BundleName = bundleName, ResourceName = resourceName, IsInResourcePath = isInResourcePath, Count = count });
        }

        /// <summary>
        /// With an empty queue, the callback runs at once inside this call. Otherwise it runs after
        /// the coroutine has drained the queue, possibly many frames later.
        /// </summary>
        public void RegisterStart( UnityAction callback )
        {
            if( m_registerQueue.Count != 0 )
            {
                StartCoroutine( RegisterObject( callback ) );
            }
            else if( callback != null )
            {
                callback();
            }
        }

        /// <summary>
        /// Returns null when the key is unknown or its queue is empty. A returned object is
        /// detached but still inactive, so the caller must activate it.
        /// </summary>
        public Object GetObject( string bundleName, string resourceName )
        {
            var objectName = string.Format( "{0}/{1}", bundleName, resourceName );

            Object res = null;
            if( m_objectPool.ContainsKey( objectName ) == true )
            {
                if( m_objectPool[ objectName ].Count != 0 )
                {
                    res = m_objectPool[ objectName ].Dequeue();
                    ( res as GameObject ).transform.parent = null;
                }
            }
        
            return res;
        }

        public void ReturnObject( ObjectPoolCtrl obj )
        {
            if( obj != null )
            {
                Queue< Object > objQueue = null;
                // 이미 풀에 있는 리스트 가져오기
                if( m_objectPool.ContainsKey( obj.ObjectName ) )
                {
                    objQueue = m_objectPool[ obj.ObjectName ];
                }
                // 처음 풀에 넣는 리스트 추가하기.
                else
                {
                    objQueue = new Queue< Object >();
                    m_objectPool.Add( obj.ObjectName, objQueue );
                }

                // Only MonoBehaviour components are listed. Each one that doesn't implement
                // IDontDestroyObjectPoolReturn is destroyed at the end of the frame, so scripts
                // are stripped rather than reset.
                var components = obj.gameObject.GetComponents( typeof( MonoBehaviour ) );
                for( int i = 0; i < components.Length; i ++ )
                {
                    if( components[i] is IDontDestroyObjectPoolReturn ||
                        components[i] is Animator )
                    {
                        continue;
                    }
                    Destroy( components[i] );
                }

                obj.transform.parent        = transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale    = Vector3.one;
                obj.gameObject.SetActive( false );

                // The GameObject is queued, not the ObjectPoolCtrl, and GetObject casts it back as
                // a GameObject.
                objQueue.Enqueue( obj.gameObject );
            }
        }

        public void ClearPool()
        {
            // The queues are copied to a list before each is emptied; then the dictionary itself
            // is cleared.
            var objQueues = m_objectPool.Values.ToList();
            objQueues.ForEach( obj => ClearPool( obj ) );
            m_objectPool.Clear();
        }

        private void ClearPool( Queue< Object > objQueue )
        {
            while( objQueue.Count != 0 )
            {
                var obj = objQueue.Dequeue();
                var go  = obj as GameObject;

                // Objects with a 3D or 2D collider are destroyed at frame end. All others are
                // destroyed immediately.
                if( go.GetComponent<Collider>() || go.GetComponent<Collider2D>() )
                {
                    Destroy( obj );
                }
                else 
                {
                    DestroyImmediate( obj );
                }
            }
        }

        private IEnumerator RegisterObject( UnityAction callback )
        {
            // Waits one frame before the first load.
            yield return null;
            // The loop reads the shared queue until it is empty, so entries registered while it
            // runs are handled in the same pass.
            while( m_registerQueue.Count != 0)
            {
                var objectPoolItem = m_registerQueue.Dequeue();
                ResRequest request = null;
                if( objectPoolItem.IsInResourcePath == true )
                {
                    request = ResourceManager.Instance.GetResourceAsync( objectPoolItem.BundleName, objectPoolItem.ResourceName, false );
                    yield return null;
                }
                else
                {
                    // 다른 AssetBundle에서 ObjectPool을 관리하려는 시도가 있을 수 있습니다.
                    // The pool is skipped, so each copy is new and not one already pooled.
                    request = ResourceManager.Instance.GetResourceAsyncAtAssetBundle( objectPoolItem.BundleName, objectPoolItem.ResourceName, false, false );
                    if( request == null )
                    {
                        // AssetBundle에서 ObjectPool이 없는 경우 ResourcePath에 있는지 확인
                        request = ResourceManager.Instance.GetResourceAsync( objectPoolItem.BundleName, objectPoolItem.ResourceName, false );
                        yield return null;
                    }
                    // Bundle copies are keyed by the lowercased bundle name that the getters look up.
                    else
                    {
                        objectPoolItem.BundleName = objectPoolItem.BundleName.ToLower();
                    }
                }

                // A null request skips the entry without any log.
                if( request != null )
                {
                    while( request.IsDone == false )
                    {
                        yield return null;
                    }

                    // One copy is pooled per frame, so Count 3 takes three frames after loading. A
                    // copy without ObjectPoolCtrl logs an error and abandons that entry's
                    // remaining copies, not the rest of the queue.
                    for( int i = 0; i < objectPoolItem.Count; i ++ )
                    {
                        GameObject obj = request.GetAsset<GameObject>();
                        var objPoolCtrl = obj.GetComponent<ObjectPoolCtrl>();
                        if( objPoolCtrl == null )
                        {
                            Debugger.Error( "ObjectPoolCtrl is null. bundleName : {0}, resourceName : {1}", objectPoolItem.BundleName, objectPoolItem.ResourceName );
                            break;
                        }
                        objPoolCtrl.Init( objectPoolItem.BundleName, objectPoolItem.ResourceName );
                        ReturnObject( objPoolCtrl );
                        yield return null;
                    }
                }
            }

            // Runs once after every queued entry has been processed, whether or not its loads
            // succeeded.
            if( callback != null )
            {
                callback();
            }
        }
    }
}
