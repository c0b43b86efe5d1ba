/*
 * Recycles UI item GameObjects for a grid. GetItem takes an idle object from a queue or
 * instantiates the prefab, parents it under the content and tracks it as in use. Returning an item
 * closes its BaseGridItem, reparents it under the pool and deactivates it for reuse. Awake must
 * run before any call, since it creates both collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CommonFramework
{
    public abstract class BaseGridItem : MonoBehaviour
    {
        public abstract void    Close();
    }

    public class GridItemPool : MonoBehaviour
    {
        [SerializeField]
        protected GameObject    m_content;
        [SerializeField]
        private GameObject      m_itemPrefab;
        [SerializeField]
        private Vector3         m_rescale = Vector3.one;

        protected List<GameObject>      m_usingItem;
        private Queue< GameObject >     m_remainItem;

        public virtual T    GetItem<T>() where T : BaseGridItem, new()
        {
            GameObject go = null;
            // 여분의 Pool이 있는 경우
            if( m_remainItem.Count != 0 )
            {
                go = m_remainItem.Dequeue();
            }
            // 여분의 ItemPool이 없는 경우
            else
            {
                // Reuse is first-in first-out, and a new copy is made only when the queue is
                // empty, so the pool grows to the peak number of items in use at once.
                go = Instantiate( m_itemPrefab );
            }
            FrameworkDefinition.ResetUITransform( go.transform, m_content.transform );
            // Overrides the unit scale that ResetUITransform just set.
            go.transform.localScale = m_rescale;
            go.SetActive( true );

            m_usingItem.Add( go );
            // The object is tracked even if it lacks T, in which case the caller gets null.
            return go.GetComponent<T>();
        }

        public List<T>                      GetUsingItemList<T>() where T : BaseGridItem, new()
        {
            return m_usingItem.ConvertAll<T>( obj => obj.GetComponent<T>() );
        }

        public T                            GetItemAtIndex<T>( int index ) where T : MonoBehaviour
        {
            // Only indices at or past Count return null here. An entry without T also yields null.
            if( index >= m_usingItem.Count )
                return null;
            return m_usingItem[ index ].GetComponent<T>();
        }

        public   void                       ReturnPoolItem( GameObject item )
        {
            // The item is queued for reuse even if it was not in the in-use list.
            m_usingItem.Remove( item );
            ReturnPool( item );
        }
        public virtual void                 ReturnPoolAllItem()
        {
            // ReturnPool leaves m_usingItem untouched, so the list isn't changed while it is
            // iterated. It is cleared once afterwards.
            m_usingItem.ForEach( obj => 
            {
                ReturnPool( obj );
            });
            m_usingItem.Clear();
        }

        public virtual void                 Reposition()
        {}

        private     void                    Awake()
        {
            m_remainItem    = new Queue< GameObject >();
            m_usingItem     = new List< GameObject >();
        }

        private void    ReturnPool( GameObject item )
        {
            var gridItem = item.GetComponent<BaseGridItem>();
            if( gridItem != null )
            {
                gridItem.Close();
            }
            
            FrameworkDefinition.ResetUITransform( item.transform, transform );
            item.SetActive( false );

            m_remainItem.Enqueue( item );
        }
    }
}
