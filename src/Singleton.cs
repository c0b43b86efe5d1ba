/*
 * Three lazy singleton bases. Two are for components: they look up an existing instance in the
 * scene or create a GameObject named after T. The third builds plain classes with new T(). The
 * component versions differ in whether they survive scene loads and in how they handle duplicates
 * and destruction.
 */
using UnityEngine;

namespace CommonFramework
{
    // MonoBehaviour 객체
    public abstract class DontDestroyGameObjectSingleton< T > : MonoBehaviour where T : Component
    {
        private static T    _instance;

        public static T Instance
        {
            get
            {
                // Unity's overloaded == treats a destroyed instance as null, so the getter
                // searches again after destruction even though nothing clears this field.
                if( _instance == null )
                {
                    // FindObjectsOfType skips inactive objects, so an inactive instance isn't
                    // found and a second one may be created.
                    var objects = FindObjectsOfType<T>();
                    if( objects.Length == 0 )
                    {
                        Debugger.Log( "[{0}] Instance Creating", typeof( T ).Name );
                        var go      = new GameObject();
                        go.name             = typeof( T ).Name;
                        FrameworkDefinition.ResetTransform( go.transform );
                        _instance           = go.AddComponent<T>();
                    }
                    else
                    {
                        // With several candidates, the first one returned is kept without any
                        // warning.
                        _instance = objects[0];
                    }
                }

                return _instance;
            }
        }

        protected DontDestroyGameObjectSingleton()
        {
        }

        protected virtual void   Awake()
        {
            // Marks the component's GameObject to survive scene loads.
            DontDestroyOnLoad( this );
        }
    }

    // MonoBehaviour 객체
    public abstract class GameObjectSingleton< T > : MonoBehaviour where T : Component
    {
        private static T    _instance;

        public static T Instance
        {
            get
            {
                if( _instance == null )
                {
                    var objects = FindObjectsOfType<T>();
                    if( objects.Length == 0 )
                    {
                        var go = new GameObject();
                        go.name             = typeof( T ).Name;
                        FrameworkDefinition.ResetTransform( go.transform );
                        _instance           = go.AddComponent<T>();
                    }
                    else if( objects.Length == 1 )
                    {
                        _instance = objects[0];
                    }
                    else
                    {
                        // With duplicates, the error is logged and null is returned. The search
                        // repeats on every access until only one remains.
                        Debug.LogError( string.Format( "{0} Class is Singleton. Must exist only One.", typeof( T ).Name ) );
                    }
                }

                return _instance;
            }
        }

        protected GameObjectSingleton()
        {
        }

        protected virtual void   OnDestroy()
        {
            // Clearing the field lets the next Instance access find or create a replacement.
            _instance = null;
        }
    }

    // NonMonoBehaviour 객체
    public abstract class ClassSingleton<T> where T : class, new()
    {
        private static T _instance;
        public static T Instance
        {
            get
            {
                if( _instance == null )
                {
                    // Created on first access. OnDestroy only drops the reference, so the next
                    // access builds a fresh T.
                    _instance = new T();
                }
                return _instance;
            }
        }

        protected ClassSingleton()
        {
        }

        public virtual void    OnDestroy()
        {
            _instance = null;
        }
    }
}
