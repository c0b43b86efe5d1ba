using System.Collections.Generic;
using UnityEngine;

namespace CommonFramework
{
	/// <summary>
	/// 따라가기 (경로 이동)
	/// </summary>
	public class FollowPath : MonoBehaviour
	{
		public delegate void OnFinishFollowPath();
		public OnFinishFollowPath FinishFollowPathEvents { get; set; }

		public bool isAutoPlay = false;

		public GameObject targetObj = null;

		[SerializeField]
		private float m_moveSpeed = 1f;

		[SerializeField]
		private PathDefinition m_pathDefinition = null;

		// 경로 유형이 순환 이거나 왕복일때, 최대 반복 횟수
		[SerializeField]
		private int m_maxFollowCountWhenLoopOrPingpong = 0;

		// 경로상 모든 포인트 좌표
		private List<Vector3> m_pathPointList = null;

		// 경로 정보상의 좌표 리스트
		private List<Vector3> m_pathPointListFromPath = null;

		// 경로상 모든 포인트를 지나가는데 걸리는 누적 시간
		private float m_elapsedTime = 0f;

		// m_pathPointList 의 Length - 1
		private float m_totalTimeForAllPaths = 0f;

		// 재생 여부
		private bool m_isRunning = false;

		// (경로 유형이 순환 이거나 왕복일때, 사용됨) 경로 왕복(순환) 횟수
		private int m_followCount = 0;

		public PathDefinition PathDefinition { get { return m_pathDefinition; } }

		#region Init & Play

		void Start()
		{
			if (m_pathDefinition != null)
			{
				// Reloads here because this Start may run before the path's own Start has filled
				// its point list.
				m_pathDefinition.LoadPathPointList();
				m_pathPointListFromPath = m_pathDefinition.PathPointList;
			}

			Init();

			if (isAutoPlay)
				Play();
		}

		/// <summary>
		/// 경로 세팅
		/// </summary>
		public void SetPathDefinition(PathDefinition pathDefinition)
		{
			if (pathDefinition == null)
				return;

			m_pathDefinition = pathDefinition;
			// Reloads as Start does, for a path whose own Start has not run yet.
			m_pathDefinition.LoadPathPointList();
			m_pathPointListFromPath = m_pathDefinition.PathPointList;

			// 경로 및 속력 초기화
			Init();
		}

		/// <summary>
		/// 속력 세팅
		/// </summary>
		public void SetMoveSpeed(float inSpeed)
		{
			// Negative speeds are clamped to zero, which freezes progress without stopping the
			// run.
			if (inSpeed <= 0)
				inSpeed = 0;

			m_moveSpeed = inSpeed;
		}

		/// <summary>
		/// 초기화
		/// </summary>
		public void Init()
		{
			if (m_pathPointListFromPath == null)
				return;

			// 타겟오브젝트가 설정되어있지 않을 경우, 스크립트의 오브젝트를 타겟으로 설정
			if (targetObj == null)
				targetObj = gameObject;

			// The working list is rebuilt from the definition's points on every Init, so LOOP and
			// PINGPONG extensions never pile up across calls.
			m_pathPointList = new List<Vector3>(m_pathPointListFromPath);
			switch (m_pathDefinition.PathFollowType)
			{
				case E_PATH_FOLLOW_TYPE.LOOP:
				{
					// 경로 유형이 '순환' 경우 첫 포인트를 끝 포인트에 추가한다
					m_pathPointList.Add(m_pathPointList[0]);
				}
				break;

				case E_PATH_FOLLOW_TYPE.PINGPONG:
				{
					// 경로 유형이 '왕복' 경우 경로를 역 순으로 추가한다
					List<Vector3> reverseRange = m_pathPointListFromPath.GetRange(0, m_pathPointListFromPath.Count - 1);
					reverseRange.Reverse();
					m_pathPointList.AddRange(reverseRange);
				}
				break;
			}

			// One unit of elapsed time per segment, so 5 points give 4 time units and speed 1
			// covers one segment per second.
			m_totalTimeForAllPaths = m_pathPointList.Count - 1;
		}

		/// <summary>
		/// 재생 -> 시작 지점으로 돌아와서 재생
		/// </summary>
        public void Play()
        {
            if(m_pathDefinition == null)
                return;

            // 재생
            m_isRunning = true;

            // 시점 초기화
            m_elapsedTime = 0;

            // 카운트 초기화
            m_followCount = 0;

            // 경로의 첫 번째 포인트로 타겟을 이동
            if (targetObj != null)
            {
                // Play uses the list built by Init, so Init must have run with a path first.
                targetObj.transform.position = m_pathPointList[0];
            }
        }

		/// <summary>
		/// 일시 정지
		/// </summary>
		public void Pause()
		{
			m_isRunning = false;
		}

		/// <summary>
		/// 재개
		/// </summary>
		public void Resume()
		{
			m_isRunning = true;
		}

		#endregion

		#region 진행 상태

		void Update()
		{
			if (!m_isRunning)
				return;

            if (m_pathDefinition == null)
                return;

            // 경로 이동 시간 업데이트
			m_elapsedTime += Time.deltaTime * m_moveSpeed;

			// 현재 경로(로드맵)를 이동하는데 걸리는 시간보다 누적 시간이 큰 경우
			if (m_elapsedTime >= m_totalTimeForAllPaths)
			{
				// 완주 및 반복 횟수 증가
				++m_followCount;

				// The lap ends on the last point, where the target stands when it stops; a lap
				// that goes on moves it on below.
				if (targetObj != null)
				{
					targetObj.transform.position = m_pathPointList[m_pathPointList.Count - 1];
				}
				
				// Raised on every completed lap, including the last one before stopping.
				if(FinishFollowPathEvents != null)
				{
					FinishFollowPathEvents();
				}

				bool bLoopProcess = false;
				if (m_pathDefinition.IsPathFollowOnce == false)
				{
					// elapsedTime : [0 ~ totalTimeForAllPaths] 범위 유지
					m_elapsedTime %= m_totalTimeForAllPaths;

					// 최대 횟수를 설정해논 경우, 횟수 초과하면 반복 처리하지 않는다.
					bLoopProcess = m_maxFollowCountWhenLoopOrPingpong <= 0 || m_followCount < m_maxFollowCountWhenLoopOrPingpong;
				}

				// 경로 유형이 1회 이거나 최대 반복 횟수에 도달한 경우
				if (bLoopProcess == false)
				{
					m_isRunning = false;
					return;
				}
			}

            // 현재 포인트 인덱스와 다음 포인트 인덱스를 계산
            var currentPointIndex = (int)Mathf.Floor(m_elapsedTime);
            var t = m_elapsedTime - currentPointIndex;
            var nextPointIndex = currentPointIndex + 1;

			// 타겟을 현재 포인트와 다음 포인트 사이에서 선형 보간하여 정확한 경로상의 위치를 나타낸다.
			if (targetObj != null)
			{
				targetObj.transform.position = Vector3.Lerp(m_pathPointList[currentPointIndex], m_pathPointList[nextPointIndex], t);
			}
		}
		#endregion
	}
}
