using System;
using System.Collections.Generic;
using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// 이벤트 사용 클래스
    /// </summary>
    public class BaseEvent<EVT_TYPE> where EVT_TYPE : struct
    {
        /// <summary>
        /// 이벤트 타입
        /// </summary>
        private EVT_TYPE m_eventType;

        /// <summary>
        /// 이벤트에서 사용할 데이터
        /// </summary>
        private Dictionary<string, object> m_data;

        /// <summary>
        /// The event starts with no data; the dictionary is created on the first SetData call.
        /// </summary>
        public BaseEvent(EVT_TYPE eventType)
        {
            m_eventType = eventType;
        }

        /// <summary>
        /// 이벤트 타입 프로퍼티
        /// </summary>
        public EVT_TYPE EventType
        {
            get { return m_eventType; }
            set { m_eventType = value; }
        }

        /// <summary>
        /// 이벤트에서 사용할 데이터 설정 처리
        /// </summary>
        public void SetData(string dataName, object data)
        {
            // Lazy creation, so events that carry no data never allocate a dictionary.
            if (null == m_data)
            {
                m_data = new Dictionary<string, object>();
            }

            // Setting the same name twice replaces the earlier value, so the last write wins.
            if (m_data.ContainsKey(dataName))
            {
                m_data[dataName] = data;
            }
            else
            {
                m_data.Add(dataName, data);
            }
        }

        /// <summary>
        /// 이벤트에서 사용하는 데이터 값 리턴 처리
        /// </summary>
        public T GetDataToType<T>(string dataName) where T : struct
        {
            object getData = null;
            if (null != m_data && m_data.ContainsKey(dataName))
            {
                getData = m_data[dataName];
            }

            // No data, a missing name or a null value gives default(T). Otherwise the stored
            // object is unboxed straight to T, so it must have been stored as exactly T; a boxed
            // int read as long throws InvalidCastException.
            return null == getData ? default(T) : (T)getData;
        }

        /// <summary>
        /// 이벤트에서 사용하는 데이터 값 리턴 처리(기본값 포함)
        /// </summary>
        public T GetDataToType<T>(string dataName, T defaultValue) where T : struct
        {           
            // Returns the default when there is no data at all, when the name is missing, or when
            // the stored value is null.
            object getData = null;
            if (null != m_data && m_data.ContainsKey(dataName))
            {
                getData = m_data[dataName];
            }

            if (null == getData)
            {
                return defaultValue;
            }

            // The same exact-type unboxing rule applies here; a value of another type throws and
            // does not fall back to the default.
            return (T)getData;
        }

        /// <summary>
        /// 이벤트에서 사용하는 데이터 값 리턴 처리
        /// </summary>
        public T GetData<T>(string dataName) where T : class
        {
            object getData = null;
            if (null != m_data && m_data.ContainsKey(dataName))
            {
                getData = m_data[dataName];
            }

            // Uses "as", so a missing name and a value of the wrong type both come back as null.
            return getData as T;
        }
    }

    /// <summary>
    /// 이벤트 핸들러 Repo
    /// </summary>
    public sealed class EventHandlerRepo<EVT_TYPE> where EVT_TYPE : struct
    {
        /// <summary>
        /// 등록된 이벤트 핸들러
        /// </summary>
        private event Action<BaseEvent<EVT_TYPE>> m_eventHandler;

        /// <summary>
        /// 이벤트 핸들러 추가 처리
        /// </summary>
        public void AddEventHandler(Action<BaseEvent<EVT_TYPE>> eventHandler)
        {
            // && 중복 이벤트 핸들러를 막기 위하여 지웠다가 추가!
            m_eventHandler -= eventHandler;
            // Removing first and then adding keeps at most one copy of the delegate. Adding the
            // same handler twice still means it is called once per dispatch.
            m_eventHandler += eventHandler;
        }

        /// <summary>
        /// 이벤트 핸들러 삭제 처리
        /// </summary>
        public void DelEventHandler(Action<BaseEvent<EVT_TYPE>> eventHandler)
        {
            // Removing a handler that was never added does nothing.
            m_eventHandler -= eventHandler;
        }

        /// <summary>
        /// 이벤트 발생 처리
        /// </summary>
        public void DispatchEvent(BaseEvent<EVT_TYPE> eventBase)
        {
            // The event field is null once every handler has been removed, so this check guards
            // the call.
            if (null != m_eventHandler)
            {
                // Handlers run in the order they were added. An exception in one handler stops the
                // handlers after it.
                m_eventHandler(eventBase);
            }
        }
    }

    /// <summary>
    /// 이벤트 매니저
    /// </summary>
    public abstract class BaseEventManager<T, EVT_TYPE> : ClassSingleton<T> where T : class, new() where EVT_TYPE : struct
    {      
        /// <summary>
        /// 이벤트 핸들러 Repo Repo
        /// </summary>
        private Dictionary<EVT_TYPE, EventHandlerRepo<EVT_TYPE>> m_eventHandlerRepoRepo;

        /// <summary>
        /// 생성자
        /// </summary>
        public BaseEventManager()
        {
            // One handler repo per event type, created on the first listener for that type.
            m_eventHandlerRepoRepo = new Dictionary<EVT_TYPE, EventHandlerRepo<EVT_TYPE>>();
        }

        /// <summary>
        /// 이벤트 리스너 추가
        /// </summary>
        public void AddEventListener(EVT_TYPE eventType, Action<BaseEvent<EVT_TYPE>> eventHandler)
        {
            EventHandlerRepo<EVT_TYPE> eventHandlerRepo = null;

            // Containor(type별로)에 Delegate가 존재하지 않으면
            if (!m_eventHandlerRepoRepo.ContainsKey(eventType))
            {
                // 새로운 Handler Repo 생성
                eventHandlerRepo = new EventHandlerRepo<EVT_TYPE>();

                // Container(type별로)에 Handler를 생성 및 추가
                m_eventHandlerRepoRepo.Add(eventType, eventHandlerRepo);
            }
            else
            {
                // Repos are never removed when their last handler goes, only by DeleteAllEvent.
                eventHandlerRepo = m_eventHandlerRepoRepo[eventType];
            }

            // Handler 추가
            eventHandlerRepo.AddEventHandler(eventHandler);
        }

        /// <summary>
        /// 이벤트 리스너 삭제
        /// </summary>
        public void DelEventListener(EVT_TYPE eventType, Action<BaseEvent<EVT_TYPE>> eventHandler)
        {
            // Containor에 해당 타입이 존재하면
            if (m_eventHandlerRepoRepo.ContainsKey(eventType))
            {
                // type에 맞는 Handler Repo 얻어오기
                EventHandlerRepo<EVT_TYPE> eventHandlerRepo = m_eventHandlerRepoRepo[eventType];

                // Handler 삭제
                eventHandlerRepo.DelEventHandler(eventHandler);
            }
        }

        /// <summary>
        /// 등록된 모든 이벤트 삭제
        /// </summary>
        public void DeleteAllEvent()
        {
            // Drops every repo and every handler at once; listeners must register again
            // afterwards.
            m_eventHandlerRepoRepo.Clear();
        }

        /// <summary>
        /// 해당 type의 Listener 호출
        /// </summary>
        public void DispatchEvent(BaseEvent<EVT_TYPE> eventBase)
        {
            // Containor에 해당 타입이 존재하면
            if (m_eventHandlerRepoRepo.ContainsKey(eventBase.EventType))
            {
                // If no listener was ever added for the type, the event is dropped silently.
                EventHandlerRepo<EVT_TYPE> eventHandlerRepo = m_eventHandlerRepoRepo[eventBase.EventType];
                eventHandlerRepo.DispatchEvent(eventBase);
            }
        }

        /// <summary>
        /// 해당 type의 Listener 호출
        /// </summary>
        public void DispatchEvent(EVT_TYPE eventType)
        {
            // Convenience overload for events that carry no data.
            DispatchEvent(new BaseEvent<EVT_TYPE>(eventType));
        }

        /// <summary>
        /// 이벤트 타입 변경 이벤트 던지기(데이터 설정 전용).
        /// </summary>      
        public void TossEvent(EVT_TYPE eventType, BaseEvent<EVT_TYPE> eventBase)
        {
            // Changes the type on the caller's own event object, so its data travels with it and
            // the caller sees the new type afterwards.
            eventBase.EventType = eventType;

            DispatchEvent(eventBase);
        }
    }
}
