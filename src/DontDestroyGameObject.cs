/*
 * Keeps this object alive across scene loads. An overriding Awake must call base.Awake to keep
 * that.
 */
using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// <para>[F/DontDestroyGameObject.cs]</para>
    /// </summary>
    public class DontDestroyGameObject : MonoBehaviour
    {
        protected virtual void Awake()
        {
            DontDestroyOnLoad(this);
        }
    }
}
