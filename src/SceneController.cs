using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CommonFramework
{
    /// <summary>
    /// A game's BaseUIManager.Init, run after each scene change.
    /// </summary>
    public delegate IEnumerator FuncUIManagerInit();

    /// <summary>
    /// A game's BaseUIManager.Clear, run before each scene change.
    /// </summary>
    public delegate void FuncUIManagerClear();

    /// <summary>
    /// SceneMain
    /// </summary>
    public abstract class BaseSceneMain : MonoBehaviour
    {
        /// <summary>
        /// 씬 진입
        /// </summary>
        public abstract void EnterScene();

        /// <summary>
        /// 씬 퇴장
        /// </summary>
        public abstract void ExitScene();

        /// <summary>
        /// 씬 진입 전 Preload
        /// </summary>
        public virtual IEnumerator PreloadScene()
        {
            yield return null;
        }
    }

    /// <summary>
    /// 씬을 전환(제어)
    /// </summary>
    public sealed class SceneController : GameObjectSingleton<SceneController>
    {
        delegate void DoBeforeLoadScene();
        delegate IEnumerator DoAfterLoadScene(int sceneIndex, string sceneName);

        // 현재 씬 인덱스
        private int m_currentSceneIndex = 0;
        public int CurrentSceneIndex { get { return m_currentSceneIndex; } }

        // 로딩 씬 인덱스
        private int m_loadingSceneIndex = -1;

        // 씬 진행 상황
        private float m_sceneLoadProgress;
        public float SceneLoadProgress { get { return m_sceneLoadProgress; } }

        // 현재 씬 Main
        private BaseSceneMain m_currentSceneMain;

        // 현재 로딩 씬 Main
        private BaseSceneMain m_currentLoadingSceneMain;

        // 추가 씬 Main
        private BaseSceneMain m_additiveSceneMain;

        // 추가 씬 이름
        private string m_additiveSceneName;
        public string AdditiveSceneName { get { return m_additiveSceneName; } }

        // 로딩 씬을 사용하지 않는 씬 리스트
        private List<int> m_dontNeedLoadingSceneList = null;

        // 씬 전환 이후, 해상도에 맞는 UIRoot를 로딩하기 위해 UIManager init과 clear 함수 호출
        private FuncUIManagerInit m_funcUIManagerInit;
        private FuncUIManagerClear m_funcUIManagerClear;

        public SceneController()
        {
            m_dontNeedLoadingSceneList = new List<int>();
        }

        /// <summary>
        /// 씬 컨트롤러 Init
        /// </summary>
        public void InitSceneManager(int firstSceneIndex, int loadingSceneIndex, List<int> dontNeedLoadingSceneList, FuncUIManagerInit funcUIManagerInit, FuncUIManagerClear funcUIManagerClear)
        {
            // 초기 시작 씬 인덱스 대입
            m_currentSceneIndex = firstSceneIndex;
            // 로딩 씬 인덱스 대입
            m_loadingSceneIndex = loadingSceneIndex;
            // 씬 전환 이전/이후에 처리할 UIManager Init,Clear 함수 할당
            m_funcUIManagerInit = funcUIManagerInit;
            m_funcUIManagerClear = funcUIManagerClear;
            // 로딩 씬을 사용하지 않는 씬 목록 보유
            m_dontNeedLoadingSceneList.AddRange(dontNeedLoadingSceneList);
        }

        /// <summary>
        /// 첫 씬 시작
        /// </summary>
        public void StartScene()
        {
            StartCoroutine(AfterLoadScene(m_currentSceneIndex));
        }

        /// <summary>
        /// 씬 전환 - 씬 인덱스로
        /// </summary>
		public void ChangeScene<T>(T sceneIndex) where T : struct
		{
            // The boxing cast succeeds when T is int or an int-based enum; any other struct
            // throws InvalidCastException.
            var index = (int)(object)sceneIndex;

			if (index != -1)
			{
				// Single-scene change: clear UI and pool, exit the current scene, show the loading
				// scene if needed, then enter the new one.
				StartCoroutine(LoadScene(index, BeforeLoadScene, AfterLoadScene));
			}
			else
			{
				Debugger.Error(string.Format("Not Exist SceneIndex : {0}", sceneIndex));
			}
		}

		/// <summary>
		/// 씬 전환 - 씬 이름으로
		/// </summary>
		public void ChangeScene<T>(T sceneIndex, string bundleName, string sceneName) where T : struct
		{
            if (string.IsNullOrEmpty(bundleName) == false && string.IsNullOrEmpty(sceneName) == false)
			{
				var index = (int)(object)sceneIndex;

                if(index != -1)
                {
                    StartCoroutine(LoadSceneAsync(index, bundleName, sceneName, BeforeLoadScene, AfterLoadScene));
                    return;
                }
			}

			Debugger.Error(string.Format("Not Exist SceneName : {0}/{1}", bundleName, sceneName));
		}

        /// <summary>
        /// 씬 추가 - 씬 인덱스로
        /// </summary>
        public void AddScene<T>(T sceneIndex) where T : struct
        {
            var index = (int)(object)sceneIndex;

            if (index != -1)
            {
                // Additive loads skip the loading scene and replace only the current additive
                // scene.
                StartCoroutine(LoadScene(index, BeforeAddScene, AfterAddScene, isSingleScene: false));
            }
            else
            {
                Debugger.Error(string.Format("Not Exist SceneIndex : {0}", sceneIndex));
            }
        }

		/// <summary>
		/// 씬 추가 - 씬 이름으로
		/// </summary>
		public void AddScene(string bundleName, string additiveSceneName)
		{
			if (string.IsNullOrEmpty(additiveSceneName) == false)
			{
                // Passes -1 as the index; additive loads never check the no-loading-scene list.
                StartCoroutine(LoadSceneAsync(-1, bundleName, additiveSceneName, BeforeAddScene, AfterAddScene, isSingleScene: false));
            }
            else
            {
				Debugger.Error("Additive Scene Name is Empty");
			}
        }

        /// <summary>
        /// 씬 로딩
        /// </summary>
        private IEnumerator LoadScene(int sceneIndex, DoBeforeLoadScene beforeLoadScene, DoAfterLoadScene afterLoadScene, bool isSingleScene = true)
        {
	        // 씬 로딩 직전
	        beforeLoadScene();
	        // Waits one frame after cleanup before loading starts.
	        yield return null;

            // 단독 씬(전환)일 경우, 로딩씬 강제 설정 (일정량 보여준 후와 해당 씬 진입)
            if(isSingleScene && m_dontNeedLoadingSceneList.Contains(sceneIndex) == false)
            {
                // The loading scene is loaded Single, so the previous scene is unloaded here
                // before the target loads.
                yield return LoadingSceneProcess();
            }

            AsyncOperation asyncOperation = null;

            // 단독 씬(전환)일 경우, SingleScene 으로 다음 씬 오픈
            if (isSingleScene)
            {
                // 다음 씬 로딩 시작
                asyncOperation = SceneManager.LoadSceneAsync(sceneIndex, LoadSceneMode.Single);
            }
            else
            {
                asyncOperation = SceneManager.LoadSceneAsync(sceneIndex, LoadSceneMode.Additive);
            }
            yield return null;

	        // 씬 로딩 실행
	        if (asyncOperation != null)
	        {
		        // 씬 로딩 시작
		        m_sceneLoadProgress = 0f;

		        while (asyncOperation.isDone == false)
		        {
			        // 씬 로딩 업데이트
			        m_sceneLoadProgress = asyncOperation.progress;
			        yield return null;
		        }

		        // 씬 로딩 완료
		        m_sceneLoadProgress = asyncOperation.progress;
                //씬 로딩 이후
                Scene loadScene = SceneManager.GetSceneByBuildIndex(sceneIndex);
                // The new scene is made active so objects created later belong to it.
                SceneManager.SetActiveScene(loadScene);
                yield return afterLoadScene(sceneIndex, loadScene.name);
	        }
        }

        private IEnumerator LoadSceneAsync(int sceneIndex, string bundleName, string sceneName, DoBeforeLoadScene beforeLoadScene, DoAfterLoadScene afterLoadScene, bool isSingleScene = true)
        {
			// 씬 로딩 직전
			beforeLoadScene();
			yield return null;

			// 단독 씬(전환)일 경우, 로딩씬 강제 설정 (일정량 보여준 후와 해당 씬 진입)
			if (isSingleScene && m_dontNeedLoadingSceneList.Contains(sceneIndex) == false)
			{
				yield return LoadingSceneProcess();
			}

			AsyncOperation asyncOperation = null;
			if (ResourceManager.Instance.IsAssetBundleMode)
			{
                // 단독 씬(전환)일 경우, SingleScene 으로 다음 씬 오픈
                if (isSingleScene)
                {
                    // 다음 씬 로딩 시작
			        asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
                }
                else
                {
                    asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                }
			}
			else
			{
				// Outside bundle mode the scene comes from the build list, by the same name.
				asyncOperation = SceneManager.LoadSceneAsync(sceneName, isSingleScene ? LoadSceneMode.Single : LoadSceneMode.Additive);
			}
            yield return null;

			// 씬 로딩 실행
			if (asyncOperation != null)
			{
                // 씬 로딩 시작
                m_sceneLoadProgress = 0f;

                while (asyncOperation.isDone == false)
                {
                    // 씬 로딩 업데이트
                    m_sceneLoadProgress = asyncOperation.progress;
                    yield return null;
                }

                // 씬 로딩 완료
                m_sceneLoadProgress = asyncOperation.progress;

                // 로딩 씬을 거친 경우, 씬 완료 후 로딩 씬 정리
				if (isSingleScene && m_dontNeedLoadingSceneList.Contains(sceneIndex) == false)
				{
					// The loading scene that came first is torn down here before the target scene
					// starts.
					beforeLoadScene();
					yield return null;
				}

				// 씬 로딩 이후
				Scene loadScene = SceneManager.GetSceneByName(sceneName);
                SceneManager.SetActiveScene(loadScene);
                yield return afterLoadScene(sceneIndex, sceneName);
			}
        }

		/// <summary>
		/// 로딩씬 처리
		/// </summary>
		private IEnumerator LoadingSceneProcess()
		{
            // 로딩 씬 진입
			AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(m_loadingSceneIndex, LoadSceneMode.Single);
			yield return null;

			// 로딩씬 로딩의 경우 딜레이없이 진행
			if (asyncOperation != null)
			{
                // 로딩 씬 로딩이 완료될 때까지 대기
				while (asyncOperation.isDone == false)
				{
					yield return null;
				}

                // 씬 로딩 이후
				yield return AfterLoadScene(m_loadingSceneIndex);
			}

            yield return null;
        }

        /// <summary>
        /// BeforeLoadScene requires a current SceneMain; calling it with none set throws.
        /// </summary>
        private void BeforeLoadScene()
        {
            // 씬 전환 이전 UIManager Clear
            m_funcUIManagerClear();

            // ObjectPool 씬 전환 초기화
            ObjectPoolManager.Instance.ClearPool();

            // 현재 씬 정리 (PreScene)
            m_currentSceneMain.ExitScene();

            // 현재 씬 정보 초기화
            m_currentSceneIndex = -1;
            m_currentSceneMain = null;
        }

        /// <summary>
        /// 진행할 씬 로딩 및 초기화 진행
        /// </summary>
        /// <param name="sceneIndex">씬 인덱스</param>
        /// <param name="sceneName">씬 이름(additive 씬일경우 별도로 넘겨줘야하는 인자) </param>
        private IEnumerator AfterLoadScene(int sceneIndex, string sceneName = null)
        {
	        // 불필요한 메모리 정리
	        GC.Collect();

	        // 로딩 씬 체크 - 최초 or 로딩씬 이후 인지
	        bool hasLoadingScene = (m_currentSceneIndex == m_loadingSceneIndex);

            Scene loadScene;
            if (string.IsNullOrEmpty(sceneName))   loadScene = SceneManager.GetSceneByBuildIndex(sceneIndex);
            else                                loadScene = SceneManager.GetSceneByName(sceneName);
            Debugger.Log("[SceneController] AfterLoadScene:CurrentScene={0}", loadScene.name);

	        // rootGameObject 가져와서 SceneMain 찾기
	        List<GameObject> rootObjects = new List<GameObject>();
	        loadScene.GetRootGameObjects(rootObjects);

	        // Every scene needs a root object named SceneMain with a BaseSceneMain; if either is
	        // missing, this throws.
	        BaseSceneMain currentSceneMain = rootObjects.Find(obj => { return obj.name.Equals(FrameworkDefinition.SCENE_MAIN_GAME_OBJECT_NAME); })
		        .GetComponent<BaseSceneMain>();

	        // 씬 로딩 전 체크사항 Preload
	        yield return currentSceneMain.PreloadScene();

	        // 이펙트 셰이더 복원
	        rootObjects.ForEach(e =>
	        {
		        FrameworkDefinition.RestoreShader(e);
	        });

	        // 로딩 씬이면 미리 초기화 되어 있지 않기 때문에 초기화
	        if (hasLoadingScene)
	        {
		        // Exits the loading scene that was current until now.
		        BeforeLoadScene();
	        }

	        // 현재 씬 정보 대입
	        m_currentSceneIndex = sceneIndex;
	        m_currentSceneMain = currentSceneMain;

	        // 씬 전환 이후 UIManager Init
	        yield return m_funcUIManagerInit();

	        // 현재 씬 진입 (NextScene)
	        m_currentSceneMain.EnterScene();
            yield return null;
        }

        private void BeforeAddScene()
        {
           // 추가 씬 삭제
                    if (m_additiveSceneMain != null)
                    {
                        // 추가 씬 Exit
                        m_additiveSceneMain.ExitScene();

                        // 추가 씬 언로드
                        SceneManager.UnloadSceneAsync(m_additiveSceneName);

                        // 씬 이름 초기화
                        m_additiveSceneName = string.Empty;

                        // 현재 씬 정보 초기화
                        m_additiveSceneMain = null;
                    }
        }

        private IEnumerator AfterAddScene(int sceneIndex, string additiveSceneName)
        {
            // 추가 씬 이름 할당
            m_additiveSceneName = additiveSceneName;
            // Looked up by name; a scene added by index arrives with its loaded scene's name.
            Scene loadScene = SceneManager.GetSceneByName(m_additiveSceneName);

            // rootGameObject(Canvas, Light, Camera 등) 가져와서 SceneMain 가지고 있는지 확인
            List<GameObject> rootObjects = new List<GameObject>();
            loadScene.GetRootGameObjects(rootObjects);

            m_additiveSceneMain = rootObjects.Find(obj => { return obj.name.Equals(FrameworkDefinition.SCENE_MAIN_GAME_OBJECT_NAME); })
                .GetComponent<BaseSceneMain>();

            // 이펙트 셰이더 복원
            rootObjects.ForEach(obj =>
            {
                FrameworkDefinition.RestoreShader(obj);
            });

            // 씬 로딩 이후, 씬 전환 이후 BaseSceneMain EnterScene
            m_additiveSceneMain.EnterScene();

            yield break;
        }

        /// <summary>
        /// 현재 씬에서만 작동
        /// </summary>
        public void StartThisScene()
        {
            StartCoroutine(LoadThisScene());
        }

        private IEnumerator LoadThisScene()
        {
            // 현재씬 불러오기
            Scene loadScene = SceneManager.GetActiveScene();

	        List<GameObject> rootObjects = new List<GameObject>();
	        loadScene.GetRootGameObjects(rootObjects);

			// UI is set up before the SceneMain lookup and entry, matching the order used after a
			// scene change.
			yield return m_funcUIManagerInit();

			m_currentSceneMain = rootObjects.Find(obj => { return obj.name.Equals(FrameworkDefinition.SCENE_MAIN_GAME_OBJECT_NAME); })
			.GetComponent<BaseSceneMain>();
            m_currentSceneMain.EnterScene();
        }

		/// <summary>
		/// 씬 전환 - 씬 이름으로
		/// </summary>
		public void ChangeSceneForTool<T>(T sceneIndex, string bundleName, string sceneName) where T : struct
		{
			if (string.IsNullOrEmpty(bundleName) == false && string.IsNullOrEmpty(sceneName) == false)
			{
				var index = (int)(object)sceneIndex;

				if (index != -1)
				{
					StartCoroutine(LoadSceneForTool(index, bundleName, sceneName));
					return;
				}
			}

			Debugger.Error(string.Format("Not Exist SceneName : {0}/{1}", bundleName, sceneName));
		}

		private IEnumerator LoadSceneForTool(int sceneIndex, string bundleName, string sceneName)
		{
			AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
			yield return null;

			// 씬 로딩 실행
			if (asyncOperation != null)
			{
				// 씬 로딩 시작
				m_sceneLoadProgress = 0f;

				while (asyncOperation.isDone == false)
				{
					// 씬 로딩 업데이트
					m_sceneLoadProgress = asyncOperation.progress;
					yield return null;
				}

				// 씬 로딩 완료
				m_sceneLoadProgress = asyncOperation.progress;

				// 씬 로딩 이후
				yield return null;

				Scene loadScene = SceneManager.GetSceneByName(sceneName);
				SceneManager.SetActiveScene(loadScene);
				// rootGameObject(Canvas, Light, Camera 등) 가져와서 SceneMain 가지고 있는지 확인
				List<GameObject> rootObjects = new List<GameObject>();
				loadScene.GetRootGameObjects(rootObjects);

				m_currentSceneMain = rootObjects.Find(obj => { return obj.name.Equals(FrameworkDefinition.SCENE_MAIN_GAME_OBJECT_NAME); })
					.GetComponent<BaseSceneMain>();

				// 현재 씬 진입 (NextScene)
				m_currentSceneMain.EnterScene();
			}
		}
    }
}
