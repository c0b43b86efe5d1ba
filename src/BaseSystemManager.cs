/*
 * Sets up a persistent system object and the shared managers at startup. Awake applies the
 * serialized inspector settings, optionally hooks exception logs into a bug-report email, passes
 * four manager singletons' transforms to ResetTransform with this object's transform, and copies
 * the AssetBundle settings into ResourceManager. It then calls the two abstract hooks that
 * subclasses supply. Start runs after that and begins the scene flow through SceneController.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine.SceneManagement;

namespace CommonFramework
{
    /// <summary>
    /// 베이스 시스템 매니저
    /// </summary>
    public abstract class BaseSystemManager : DontDestroyGameObject
    {
        /// <summary>
        /// 로그 출력 여부
        /// </summary>
        [SerializeField]
        public bool m_isActiveLog = true;

        /// <summary>
        /// 버그 리포트용 이메일 주소
        /// </summary>
        [SerializeField]
        private string m_bugReportAddress = string.Empty;

        /// <summary>
        /// 캐싱 디스크 할당 크기
        /// </summary>
        [SerializeField]
        private int m_cachingDiskSpace = 0;

        /// <summary>
        /// AssetBundle 에뮬레이트 모드
        /// </summary>
        [SerializeField]
        private bool m_isAssetBundleMode = false;

        /// <summary>
        /// AssetBundle 확장자
        /// </summary>
        [SerializeField]
        private string m_assetBundleExtension = string.Empty;

        /// <summary>
        /// AssetBundle 다운로드 URL
        /// </summary>
        [SerializeField]
        private string m_assetBundleDownloadUrl = string.Empty;

        /// <summary>
        /// DB AssetBundle 사용 여부.
        /// </summary>
        [SerializeField]
        private bool m_usingDBAssetBundle = false;

        /// <summary>
        /// DB AssetBundle 사용 여부.
        /// </summary>
        public bool UsingDBAssetBundle
        {
            get { return m_usingDBAssetBundle; }
        }

        /// <summary>
        /// 버그 리포트 사용 여부
        /// </summary>
        [SerializeField]
        private bool m_usingBugReport = false;

        /// <summary>
        /// 테스트씬 여부
        /// </summary>
        [SerializeField]
        protected bool m_isTestScene = false;

        /// <summary>
        /// Awake
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Caching.maximumAvailableDiskSpace = m_cachingDiskSpace;
            Debug.logger.logEnabled = m_isActiveLog;          

            // The flag is read only here, so setting it after Awake neither adds nor removes the
            // log hook.
            if (m_usingBugReport)
            {
                Application.logMessageReceived += HandleException;
            }

            FrameworkDefinition.ResetTransform(SceneController.Instance.transform, this.transform);
            FrameworkDefinition.ResetTransform(ResourceManager.Instance.transform, this.transform);
            FrameworkDefinition.ResetTransform(ObjectPoolManager.Instance.transform, this.transform);
            FrameworkDefinition.ResetTransform(DateTimeManager.Instance.transform, this.transform);

            // These are set before InitSceneController and InitSetting run, so subclass setup code
            // already sees the AssetBundle mode, extension and URL.
            ResourceManager.Instance.IsAssetBundleMode = m_isAssetBundleMode;
            ResourceManager.Instance.AssetBundleExtension = m_assetBundleExtension;
            ResourceManager.Instance.AssetBundleDownloadUrl = m_assetBundleDownloadUrl;

            // The subclass hooks run last, after all the shared setup above is done.
            InitSceneController();
            InitSetting();
        }

        /// <summary>
        /// Start
        /// </summary>
        protected virtual void Start()
        {
            // With the test flag set, the currently open scene is started. Otherwise
            // SceneController's normal start path is used.
            if (m_isTestScene)
            {
                SceneController.Instance.StartThisScene();
            }
            else
            {
                SceneController.Instance.StartScene();
            }
        }

        /// <summary>
        /// 씬 컨트롤러 초기화
        /// </summary>
        protected abstract void InitSceneController();

        /// <summary>
        /// 초기 설정 처리
        /// </summary>
        protected abstract void InitSetting();

        /// <summary>
        /// 버그 리포트 처리
        /// </summary>
        private void HandleException(string condition, string stackTrace, LogType type)
        {
            // Only exceptions open a report. Errors, warnings, asserts and plain logs pass through
            // with no action.
            if (LogType.Exception == type)
            {
                string log = string.Concat(
                                           "\nCondition:", condition,
                                           "\nStackTrace:", stackTrace,
                                           "\nCurrentScene:", SceneManager.GetActiveScene().name
                                          );

                // The address is inserted unescaped, while the subject and body are escaped so
                // that newlines and spaces from the stack trace survive in the mailto query.
                string emailUrl = string.Format("mailto:{0}?subject={1}&body={2}", m_bugReportAddress, EscapeURL("Bug Report"), EscapeURL(log));

                Application.OpenURL(emailUrl);
            }
        }

        private string EscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }
    }
}
