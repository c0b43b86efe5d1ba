using System;

namespace CommonFramework
{
    /// <summary>
    /// DateTimeManager.
    /// <para>[CS/DateTimeManager.cs]</para>
    /// </summary>
    /// <code>
    /// void Update() {
    ///     Debug.Log("DateTime : " + CurrentDateTime.ToShortDateString());
    /// }
    /// </code>
    public class DateTimeManager : GameObjectSingleton<DateTimeManager>
    {
        /// <summary>
        /// 현재 시간(UTC) : Init 이후에는 서버 시간부터 카운팅
        /// </summary>
        public DateTime CurrentDateTime
        {
            get
            {
                // -1 means Init has not run, so the real UTC clock is used until then.
                if (m_serverTime != -1)
                {
                    return m_currentDateTime;
                }
                else
                {
                    return DateTime.UtcNow;
                }
            }
        }

        private DateTime m_currentDateTime = DateTime.UtcNow;
        private long m_serverTime = -1;

        /// <summary>
        /// 초기화 함수.
        /// </summary>
        /// <param name="serverTime">long serverTime</param>
        /// <code>
        /// DateTimeManager.Instance.Init(serverTime);
        /// </code>
        public void Init(long serverTime)
        {
            m_serverTime = serverTime;
            m_currentDateTime = FrameworkDefinition.GetDateTime(serverTime);

            // The clock moves in whole one-second steps on Unity's scaled time, so it can lag by
            // up to a second. UpdateTime is found by name, so renaming it stops the clock. A
            // second Init replaces the earlier repeating call.
            CancelInvoke("UpdateTime");
            InvokeRepeating("UpdateTime", 1f, 1f);
        }

        void UpdateTime()
        {
            m_currentDateTime = m_currentDateTime.AddSeconds(1);
        }
    }
}
