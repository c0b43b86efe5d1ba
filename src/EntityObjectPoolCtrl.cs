using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// EntityObjectPoolCtrl.
    /// <para>[CS/EntityObjectPoolCtrl.cs] </para>
    /// </summary>
    public abstract class EntityObjectPoolCtrl : MonoBehaviour
    {
        ObjectPoolCtrl m_objectPoolCtrl = null;

        /// <summary>
        /// 활성화 함수, 
        /// <para>~PoolCtrl을 상속 후 사용 : 파생클래스에서 오버라이딩</para>
        /// </summary>
        protected abstract void ActiveProcess();

        /// <summary>
        /// 비활성화 함수, 
        /// <para>~PoolCtrl을 상속 후 사용 : 파생클래스에서 오버라이딩</para>
        /// </summary>
        protected abstract void DeactiveProcess();

        /// <summary>
        /// 오브젝트 풀로부터 불러내기 위해 ActiveSelf true 호출
        /// <para>~PoolCtrl을 상속 후 사용</para>
        /// </summary>
        public void Active()
        {
            // ObjectPoolCtrl 클래스 보유 체크
            if (m_objectPoolCtrl == null)
            {
                // The pool controller is looked up on the first Active only. A Deactive before any
                // Active therefore just hides the object.
                m_objectPoolCtrl = gameObject.GetComponent<ObjectPoolCtrl>();
            }

            // On
            gameObject.SetActive(true);

            // 내부 프로세스
            ActiveProcess();
        }

        /// <summary>
        /// 오브젝트 풀에 비활성화 요청 : PoolController를 통해 반납
        /// <para>~PoolCtrl을 상속 후 사용</para>
        /// </summary>
        public void Deactive()
        {
            // 내부 프로세스
            DeactiveProcess();

            // DeactiveProcess has already run while the object is still active. The return goes
            // through the controller when one exists, otherwise the object only hides itself.
            if (m_objectPoolCtrl != null)
            {
                m_objectPoolCtrl.ReturnObjectPool();
            }
            // PoolControll 없을 경우 자신 끄기
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
