using System.Collections;
using System.Collections.Generic;
using CommonFramework;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The build list's scenes.
    /// </summary>
    public enum E_SCENE
    {
        TITLE,
        LOADING,
        GAME,
    }

    public enum E_UI
    {
        MAIN,
        LOADING,
        PROTECTOR,
        POPUP,
    }

    /// <summary>
    /// Sits on a root object of the first scene.
    /// </summary>
    public class SystemManager : BaseSystemManager
    {
        /// <summary>
        /// Scenes entered without the loading scene.
        /// </summary>
        [SerializeField]
        private int[] m_dontNeedLoadingScenes = new int[0];

        protected override void InitSceneController()
        {
            SceneController.Instance.InitSceneManager((int)E_SCENE.TITLE, (int)E_SCENE.LOADING, new List<int>(m_dontNeedLoadingScenes), UIManager.Instance.Init, UIManager.Instance.Clear);
        }

        protected override void InitSetting()
        {
        }
    }

    /// <summary>
    /// Makes the main UI after every scene change, and the loading and protector UIs once.
    /// </summary>
    public class UIManager : BaseUIManager<UIManager, E_UI>
    {
        public override IEnumerator Init()
        {
            CreateUI(NewUI("MainUI"), E_UI_GROUP.NORMAL, E_UI.MAIN);
            if (!IsExistLoadingUI)
            {
                CreateLoadingUI(NewUI("LoadingUI"), E_UI_GROUP.SYSTEM, E_UI.LOADING);
                CreateProtectorUI(NewUI("ProtectorUI"), E_UI_GROUP.SYSTEM, E_UI.PROTECTOR);
            }
            yield break;
        }

        public BaseUI<E_UI> Open(E_UI uiType)
        {
            return OpenBaseUI(uiType);
        }

        public BaseUI<E_UI> Close(E_UI uiType)
        {
            return CloseBaseUI(uiType);
        }

        public BaseUI<E_UI> Get(E_UI uiType)
        {
            return GetBaseUI(uiType);
        }

        public BaseUI<E_UI> CreatePopup(GameObject uiObj)
        {
            return CreatePopupUI(uiObj, E_UI_GROUP.POPUP, E_UI.POPUP);
        }

        private static GameObject NewUI(string name)
        {
            return new GameObject(name, typeof(RectTransform), typeof(GameUI));
        }
    }

    /// <summary>
    /// Logs its opening and closing.
    /// </summary>
    public class GameUI : BaseUI<E_UI>
    {
        protected override void InitProcess()
        {
        }

        protected override void OpenProcess()
        {
            Debug.Log("[UI] Open " + name);
        }

        protected override void CloseProcess()
        {
            Debug.Log("[UI] Close " + name);
        }
    }

    /// <summary>
    /// Logs entering and leaving its scene; the loading scene shows the loading UI meanwhile.
    /// </summary>
    public class GameSceneMain : BaseSceneMain
    {
        public override void EnterScene()
        {
            Debug.Log("[Scene] Enter " + gameObject.scene.name);
            if (SceneController.Instance.CurrentSceneIndex == (int)E_SCENE.LOADING)
            {
                UIManager.Instance.OpenLoadingUI();
            }
            else
            {
                UIManager.Instance.Open(E_UI.MAIN);
            }
        }

        public override void ExitScene()
        {
            Debug.Log("[Scene] Exit " + gameObject.scene.name);
            UIManager.Instance.CloseLoadingUI();
        }
    }

    /// <summary>
    /// Starts the game a second after the title is entered.
    /// </summary>
    public class TitleSceneMain : GameSceneMain
    {
        private float m_elapsed = -1f;

        public override void EnterScene()
        {
            base.EnterScene();
            m_elapsed = 0f;
        }

        void Update()
        {
            if (m_elapsed >= 0f && (m_elapsed += Time.deltaTime) >= 1f)
            {
                m_elapsed = -1f;
                SceneController.Instance.ChangeScene(E_SCENE.GAME);
            }
        }
    }
}
