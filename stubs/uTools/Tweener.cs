// Stands in for the Tweener of the outside uTools package, which no registry serves: the least
// that Bezier needs, a factor that moves from 0 to 1 over a duration of engine time.
using UnityEngine;

namespace uTools
{
    public abstract class Tweener : MonoBehaviour
    {
        /// <summary>
        /// Seconds of engine time from factor 0 to factor 1.
        /// </summary>
        public float duration = 1f;

        private float m_elapsed;

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Calls OnUpdate each frame, isFinished on the last call, then stops.
        /// </summary>
        private void Update()
        {
            m_elapsed += Time.deltaTime;
            float factor = duration > 0f ? Mathf.Clamp01(m_elapsed / duration) : 1f;
            bool isFinished = factor >= 1f;
            OnUpdate(factor, isFinished);
            if (isFinished)
            {
                enabled = false;
            }
        }

        protected abstract void OnUpdate(float factor, bool isFinished);
    }
}
