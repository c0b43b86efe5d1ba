using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// 베이스 UI
    /// </summary>
    public abstract class BaseUI<UI_TYPE> : MonoBehaviour where UI_TYPE : struct
    {
        /// <summary>
        /// UI 그룹
        /// </summary>
        private E_UI_GROUP m_uiGroup;

        /// <summary>
        /// UI 타입
        /// </summary>
        private UI_TYPE m_uiType;

        /// <summary>
        /// UI 그룹 프로퍼티
        /// </summary>
        public E_UI_GROUP UIGroup
        {
            get { return m_uiGroup; }
        }

        /// <summary>
        /// UI 타입 프로퍼티
        /// </summary>
        public UI_TYPE UIType
        {
            get { return m_uiType; }
        }

        /// <summary>
        /// UI 타입 설정 처리
        /// </summary>
        public void SetUIType(E_UI_GROUP uiGroup, UI_TYPE uiType)
        {
            // The group and type must be set before Init, because the manager uses the group to
            // choose a parent.
            m_uiGroup = uiGroup;
            m_uiType = uiType;
        }

        /// <summary>
        /// UI 초기화 처리
        /// </summary>
        public void Init()
        {
            // Every UI starts hidden after its init runs.
            InitProcess();
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// UI 열기 처리
        /// </summary>
        public void Open()
        {
            // Opening an active UI does nothing, so OpenProcess runs once per real open.
            if (false == this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
                OpenProcess();
            }
        }

        /// <summary>
        /// UI 닫기 처리
        /// </summary>
        public void Close()
        {
            if (true == this.gameObject.activeSelf)
            {
                // CloseProcess runs while the object is still active, before it is hidden.
                CloseProcess();
                this.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 뒤로가기 버튼이 눌렸을 때 처리(상속받으면 이 함수를 오버라이드해서 사용할 것)
        /// </summary>
        public virtual void DoActionBackButton()
        {
        }

        /// <summary>
        /// 초기화 처리(상속받으면 이 함수를 오버라이드해서 사용할 것)
        /// </summary>
        protected abstract void InitProcess();

        /// <summary>
        /// 열기 처리(상속받으면 이 함수를 오버라이드해서 사용할 것)
        /// </summary>
        protected abstract void OpenProcess();

        /// <summary>
        /// 닫기 처리(상속받으면 이 함수를 오버라이드해서 사용할 것)
        /// </summary>
        protected abstract void CloseProcess();
    }
}
