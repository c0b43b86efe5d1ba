using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// Base UI Manager입니다.
    /// </summary>
    public abstract class BaseUIManager<T, UI_TYPE> : DontDestroyGameObjectSingleton<T> where T : UnityEngine.Component where UI_TYPE : struct
    {
        /// <summary>
        /// 로딩 UI 유무
        /// </summary>
        public bool IsExistLoadingUI
        {
            get;
            set;
        }

        /// <summary>
        /// UI 그룹별 부모 Transform 리스트
        /// </summary>
        [SerializeField]
        private Transform[] m_uiGroupParents;

        /// <summary>
        /// UI Repo
        /// </summary>
        private Dictionary<E_UI_GROUP, List<BaseUI<UI_TYPE>>> m_uiGroupUIListRepo;

        /// <summary>
        /// UI Type Repo
        /// </summary>
        private Dictionary<UI_TYPE, BaseUI<UI_TYPE>> m_uiTypeRepo;

        /// <summary>
        /// 로딩 UI
        /// </summary>
        private BaseUI<UI_TYPE> m_loadingUI;

        /// <summary>
        /// 터치 방지 UI
        /// </summary>
        private BaseUI<UI_TYPE> m_protectorUI;

        /// <summary>
        /// Base UI Manager
        /// </summary>
        protected BaseUIManager()
        {
            // The repos are created in the constructor, so they exist before Awake or Init runs.
            m_uiGroupUIListRepo = new Dictionary<E_UI_GROUP, List<BaseUI<UI_TYPE>>>();
            m_uiTypeRepo = new Dictionary<UI_TYPE, BaseUI<UI_TYPE>>();

            IsExistLoadingUI = false;
        }

        /// <summary>
        /// UI들 초기화 처리(상속받아 이 함수 내부에서 CreateUI 를 호출해서 사용할 것)
        /// </summary>
        public abstract IEnumerator Init();

        /// <summary>
        /// 지워야 할 UI 정리
        /// </summary>
        public virtual void Clear()
        {
            // Copies are taken so the lists can be cleared and objects destroyed without changing
            // the collections being iterated.
            List<List<BaseUI<UI_TYPE>>> values = m_uiGroupUIListRepo.Values.ToList();
            List<BaseUI<UI_TYPE>> typeValues = m_uiTypeRepo.Values.ToList();

            // Empties the per-group lists but keeps their keys.
            values.ForEach((List<BaseUI<UI_TYPE>> obj) => obj.Clear());

            for (int i = 0; i < typeValues.Count; ++i)
            {
                typeValues[i].Close();
                // Each UI is closed first, so its CloseProcess runs before destruction. The
                // loading, protector and popup UIs are not in this repo and are not touched.
                Destroy(typeValues[i].gameObject);
            }

            m_uiTypeRepo.Clear();
        }

        /// <summary>
        /// 로딩 UI 열기
        /// </summary>
        public void OpenLoadingUI()
        {
            if (null != m_loadingUI)
            {
                m_loadingUI.Open();
            }
        }

        /// <summary>
        /// 로딩 UI 닫기
        /// </summary>
        public void CloseLoadingUI()
        {
            if (null != m_loadingUI)
            {
                // Closing is delayed by one frame.
                StartCoroutine(CloseLoadingUIFrameSkip());
            }
        }

        /// <summary>
        /// UI 컴포넌트 생성하기
        /// </summary>
        /// <param name="uiObj">UI 오브젝트</param>
        /// <param name="uiGroup">UI 그룹</param>
        /// <param name="uiType">UI 타입</param>
        private BaseUI<UI_TYPE> CreateBaseUI(GameObject uiObj, E_UI_GROUP uiGroup, UI_TYPE uiType)
        {
            // uiObj must already carry a BaseUI<UI_TYPE> component.
            BaseUI<UI_TYPE> ui = uiObj.GetComponent<BaseUI<UI_TYPE>>();
            ui.SetUIType(uiGroup, uiType);
            // The group value is used as an array index, so every group needs a matching parent
            // slot in the inspector array.
            FrameworkDefinition.ResetUITransform(ui.transform, m_uiGroupParents[(int)ui.UIGroup]);
            ui.Init();

            return ui;
        }

        /// <summary>
        /// UI 생성 처리
        /// </summary>
        /// <param name="uiObj">UI 오브젝트</param>
        /// <param name="uiGroup">UI 그룹</param>
        /// <param name="uiType">UI 타입</param>
        protected void CreateUI(GameObject uiObj, E_UI_GROUP uiGroup, UI_TYPE uiType)
        {
            List<BaseUI<UI_TYPE>> uiList = null;

            // Repo에 해당 Type이 존재하지 않고
            if (!m_uiGroupUIListRepo.ContainsKey(uiGroup))
            {
                // Repo에 Key가 없으면 생성 및 등록
                uiList = new List<BaseUI<UI_TYPE>>();
                m_uiGroupUIListRepo.Add(uiGroup, uiList);
            }
            else
            {
                uiList = m_uiGroupUIListRepo[uiGroup];
            }

            // A type is registered once; a second CreateUI call with the same type ignores the
            // object passed in.
            if (!m_uiTypeRepo.ContainsKey(uiType))
            {
                BaseUI<UI_TYPE> ui = CreateBaseUI(uiObj, uiGroup, uiType);
                uiList.Add(ui);
                m_uiTypeRepo.Add(ui.UIType, ui);
            }
        }

        /// <summary>
        /// 로딩 UI 생성
        /// </summary>
        /// <param name="uiObj">UI 오브젝트</param>
        /// <param name="uiGroup">UI 그룹</param>
        /// <param name="uiType">UI 타입</param>
        protected void CreateLoadingUI(GameObject uiObj, E_UI_GROUP uiGroup, UI_TYPE uiType)
        {
            // Only the first loading UI is kept; later calls are ignored.
            if (null == m_loadingUI)
            {
                m_loadingUI = CreateBaseUI(uiObj, uiGroup, uiType);
                IsExistLoadingUI = true;
            }
        }

        /// <summary>
        /// 터치 방지 팝업 생성
        /// </summary>
        /// <param name="uiObj">UI 오브젝트</param>
        /// <param name="uiGroup">UI 그룹</param>
        /// <param name="uiType">UI 타입</param>
        protected void CreateProtectorUI(GameObject uiObj, E_UI_GROUP uiGroup, UI_TYPE uiType)
        {
            // Only the first protector UI is kept, the same way as the loading UI.
            if (null == m_protectorUI)
            {
                m_protectorUI = CreateBaseUI(uiObj, uiGroup, uiType);
            }
        }

        /// <summary>
        /// 팝업 UI 생성
        /// </summary>
        /// <param name="uiObj">UI 오브젝트</param>
        /// <param name="uiGroup">UI 그룹</param>
        /// <param name="uiType">UI 타입</param>
        protected BaseUI<UI_TYPE> CreatePopupUI(GameObject uiObj, E_UI_GROUP uiGroup, UI_TYPE uiType)
        {
            BaseUI<UI_TYPE> ui = null;

            // 존재하는지 파악하여 생성
            if (null != uiObj)
            {
                // 생성 처리(팝업 UI는 Repo에 추가하지 않는다)
                GameObject clonePopupUIObject = GameObject.Instantiate(uiObj);
                ui = CreateBaseUI(clonePopupUIObject, uiGroup, uiType);
            }

            return ui;
        }

        /// <summary>
        /// UIType을 이용하여 UI 열기
        /// </summary>
        /// <param name="uiType">UI 타입</param>
        protected BaseUI<UI_TYPE> OpenBaseUI(UI_TYPE uiType)
        {
            // Returns null when the type was never created, including loading, protector and popup
            // UIs.
            BaseUI<UI_TYPE> ui = null;

            // UIManager 내부 Repo에서 해당 데이터가 존재하는지 파악 후 있으면 Open
            if (m_uiTypeRepo.ContainsKey(uiType))
            {
                ui = m_uiTypeRepo[uiType];
                ui.Open();
            }

            return ui;
        }

        /// <summary>
        /// UIType을 이용하여 UI 닫기
        /// </summary>
        /// <param name="uiType">UI 타입</param>
        protected BaseUI<UI_TYPE> CloseBaseUI(UI_TYPE uiType)
        {
            BaseUI<UI_TYPE> ui = null;

            // UIManager 내부 Repo에서 해당 데이터가 존재하는지 파악 후 있으면 Close
            if (m_uiTypeRepo.ContainsKey(uiType))
            {
                ui = m_uiTypeRepo[uiType];
                ui.Close();
            }

            return ui;
        }

        /// <summary>
        /// Looks the UI up without opening it; returns null for a type that was never registered.
        /// </summary>
        protected BaseUI<UI_TYPE> GetBaseUI(UI_TYPE uiType)
        {
            BaseUI<UI_TYPE> ui = null;

            // UIManager 내부 Repo에서 해당 데이터가 존재하는지 파악 후 있으면 반환
            if (m_uiTypeRepo.ContainsKey(uiType))
            {
                ui = m_uiTypeRepo[uiType];
            }

            return ui;
        }

        /// <summary>
        /// 로딩 UI 닫기(프레임 갭을 위해 프레임 마지막으로 넘김)
        /// </summary>
        private IEnumerator CloseLoadingUIFrameSkip()
        {
            // Waits one frame, so an open and close in the same frame still shows the loading UI
            // for a frame.
            yield return null;
            m_loadingUI.Close();
        }
    }
}
