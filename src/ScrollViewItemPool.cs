using UnityEngine;
using UnityEngine.UI;

namespace CommonFramework
{
    /// <summary>
    /// ScrollView 예제 ItemPool
    /// </summary>
	public sealed class ScrollViewItemPool : GridItemPool
	{
		public delegate void OnCurrentVisibleInView(int startIndex, int totalCountInView);

		public OnCurrentVisibleInView CurrentVisibleInViewCallbacks { get; set; }

		[SerializeField] ScrollRect m_scrollRect = null;

		// 뷰포트에서만 로딩을 하면서 볼 것인지 체크 
		[SerializeField] bool m_usingCurrentVisible = false;

		// View상에서만 아이템을 생성 및 삭제시킴. N 페이지 만큼 앞 뒤 페이지를 preload 시키는 옵션 정의
		[SerializeField]
		int m_defaultPreloadPageWhenCurrentVisible = 3;

		// Reposition 대상 체크
		Vector2 m_defaultOffset;

		// ScrollView 크기 캐시
		Vector2 m_scrollViewSize;

		// 만들어놓은 Slot Size 캐시
		Vector2 m_slotSize;

		// 뷰포트 내에 있는 SlotIndex 또는 아이템 총 갯수
		int m_totalCountInView = 0;

		void Init()
		{
		}

		public override T GetItem<T>()
		{
			return base.GetItem<T>();
		}

		public override void Reposition()
		{
		}

		public T GetFirstUsingItem<T>() where T : BaseGridItem, new()
		{
			// Returns the first item in use, or null when none are in use.
			if (m_usingItem.Count > 0)
				return m_usingItem[0].GetComponent<T>();

			return null;
		}
	}
}
