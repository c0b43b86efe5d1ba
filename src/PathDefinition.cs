/*
 * Builds a path from the world positions of this object's children, in child order. Start fills
 * PathPointList once, and a later LoadPathPointList call rereads the children, so moved points
 * count only after a reload. In the editor, OnDrawGizmos reads the children directly, so the
 * drawing follows live edits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonFramework
{
	/// <summary>
	/// 경로 정의
	/// </summary>
	public class PathDefinition : MonoBehaviour
	{
		[SerializeField]
		private E_PATH_FOLLOW_TYPE m_pathFollowType;

		[SerializeField]
		private Color m_pathColor = Color.blue;

		[Range(0f, 1f)]
		[SerializeField]
		private float m_pointSize = 0.2f;

		[SerializeField]
		private Color m_pointColor = Color.red;

		[SerializeField]
		private float m_step = 30f;

		public List<Vector3> PathPointList { get; private set; }
		public E_PATH_FOLLOW_TYPE PathFollowType { get { return m_pathFollowType; } }
		public bool IsPathFollowOnce { get { return PathFollowType == E_PATH_FOLLOW_TYPE.ONCE; } }
		
		void Start()
		{
			LoadPathPointList();
		}
		public void LoadPathPointList()
		{
            // Builds a new list each time, so a list taken earlier keeps the old points.
            PathPointList = new List<Vector3>();
            for (int i = 0; i < gameObject.transform.childCount; i++)
                PathPointList.Add(gameObject.transform.GetChild(i).position);
        }

        private void OnDrawGizmos()
        {
            Transform prev = null;
			// ---> 자식된 것을 미리 로딩해서 뿌리기
			for (int i = 0; i < gameObject.transform.childCount; i++)
			{
				Transform t = gameObject.transform.GetChild(i);

				// The first child has no predecessor, so N children draw N-1 lines.
				if (prev != null)
				{
					Gizmos.color = m_pathColor;
					Gizmos.DrawLine(t.position, prev.position);
				}

				prev = t;

				Gizmos.color = m_pointColor;
				Gizmos.DrawSphere(prev.position, m_pointSize);
			}
        }
    }
}
