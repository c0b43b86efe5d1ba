/*
 * Moves a transform along a cubic Bézier curve built from the first four points in path. Each
 * tween update maps the progress factor onto from..to, clamps it to 0..1, and assigns it to value.
 * The value setter places target at that curve point, in world space when isWorld is set and in
 * local space otherwise. Start falls back to this object's transform when no target was assigned.
 */
using UnityEngine;

namespace uTools
{
    /// <summary>
    /// Bezier.
    /// </summary>
    public class Bezier : Tweener
    {
        public Transform target;
        public Vector3[] path;
        public bool isWorld = false;

        /// <summary>
        /// With from at 0 and to at 1, value equals the clamped factor.
        /// </summary>
        private float from;
        private float mValue;
        private float to = 1f;

        public float value
        {
            get { return mValue; }
            set
            {
                mValue = value;
                if (target != null)
                {
                    if (isWorld)
                    {
                        target.position = GetBezierPoint(mValue);
                    }
                    else
                    {
                        target.localPosition = GetBezierPoint(mValue);
                    }
                }
            }
        }

        protected override void Start()
        {
            if (target == null)
            {
                target = transform;
            }
        }

        protected override void OnUpdate(float factor, bool isFinished)
        {
            float fValue = from + factor * (to - from);
            value = Mathf.Clamp01(fValue);
        }

        /// <summary>
        /// https://answers.unity.com/questions/485855/bezier-curve.html
        /// </summary>
        public void OnDrawGizmos()
        {
            if (path == null)
            {
                return;
            }

            for (int i = 0; i < path.Length; i++)
            {
                Gizmos.DrawWireSphere(path[i], 1f);
            }
        }

        /// <summary>
        /// Path must hold at least four points. Any points beyond the fourth are ignored.
        /// </summary>
        public Vector3 GetBezierPoint(float t)
        {
            return GetBezierPoint(t, path[0], path[1], path[2], path[3]);
        }

        /// <summary>
        /// Uses cubic Bernstein weights: t = 0.5 weights the four points 0.125, 0.375, 0.375 and
        /// 0.125. t = 0 returns p0 and t = 1 returns p3.
        /// </summary>
        public Vector3 GetBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            float oneMinusT = 1f - t;
            float tSquared = t * t;
            float oneMinusTSquared = oneMinusT * oneMinusT;
            float oneMinusTCubed = oneMinusT * oneMinusTSquared;
            float tCubed = t * tSquared;

            Vector3 bezierPoint = oneMinusTCubed * p0;
            bezierPoint += 3f * oneMinusTSquared * t * p1;
            bezierPoint += 3f * oneMinusT * tSquared * p2;
            bezierPoint += tCubed * p3;
            return bezierPoint;
        }
    }
}
