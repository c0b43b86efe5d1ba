using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CommonFramework
{
    /// <summary>
    /// 사운드 플레이 컴포넌트
    /// </summary>
    public class SoundSource : MonoBehaviour
    {
        /// <summary>
        /// 오디오 플레이 컴포넌트
        /// </summary>
        private AudioSource m_audioSource;

        /// <summary>
        /// 사운드 재생 끝나고 실행할 콜백
        /// </summary>
        private Action<SoundSource> m_callbackFinish;

        /// <summary>
        /// 일시정지 여부
        /// </summary>
        private bool m_isPaused;

        /// <summary>
        /// 초기화 처리
        /// </summary>
        public void Init(Action<SoundSource> callbackFinish)
        {
            // The callback receives this source when playback ends, so the owner can pool it
            // again.
            m_callbackFinish = callbackFinish;

            // Each SoundSource owns its own AudioSource, added once here. Init must run before any
            // play call.
            m_audioSource = this.gameObject.AddComponent<AudioSource>();
        }

        /// <summary>
        /// 닫기 처리
        /// </summary>
        public void Close()
        {
            StopAudio();
            // Clearing the clip releases the reference so a pooled source does not keep the audio
            // loaded.
            m_audioSource.clip = null;
        }

        /// <summary>
        /// 사운드 출력
        /// </summary>
        public void PlayAudioClip(AudioClip clip, bool isLoop)
        {
            m_audioSource.clip = clip;
            m_audioSource.loop = isLoop;
            m_audioSource.Play();

            // A new watcher coroutine starts on every play, and the finish callback fires when
            // isPlaying turns false.
            StartCoroutine(CheckFinish());
        }

        /// <summary>
        /// 잠시 멈추기
        /// </summary>
        public void PauseAudio()
        {
            // A source that is already paused stays held until it is resumed or stopped.
            m_isPaused = m_isPaused || m_audioSource.isPlaying;
            m_audioSource.Pause();
        }

        /// <summary>
        /// 다시 재생
        /// </summary>
        public void ResumeAudio()
        {
            m_isPaused = false;
            m_audioSource.UnPause();
        }

        /// <summary>
        /// 사운드 끄기
        /// </summary>
        public void StopAudio()
        {
            m_isPaused = false;
            m_audioSource.Stop();
        }

        /// <summary>
        /// 사운드 출력 마무리 체크
        /// </summary>
        private IEnumerator CheckFinish()
        {
            // isPlaying is also false while paused, so a paused sound waits until it is resumed
            // or stopped.
            while (m_audioSource.isPlaying || m_isPaused)
            {
                yield return null;
            }

            if (null != m_callbackFinish)
            {
                m_callbackFinish(this);
            }
        }
    }

    /// <summary>
    /// Base Sound Manager
    /// </summary>
    public abstract class BaseSoundManager<T> : DontDestroyGameObjectSingleton<T> where T : UnityEngine.Component
    {
        /// <summary>
        /// 기본 사운드 소스 생성 개수
        /// </summary>
        private const int DEFAULT_SOUND_SOURCE_COUNT = 10;

        /// <summary>
        /// 사운드 소스 이름
        /// </summary>
        private const string SOUND_SOURCE_NAME = "SoundSource";

        /// <summary>
        /// BGM 사운드 소스 이름
        /// </summary>
        private const string BGM_SOUND_SOURCE_NAME = "BGM";

        /// <summary>
        /// BGM 사운드 출력용 소스
        /// </summary>
        private SoundSource m_bgmSource;

        /// <summary>
        /// 출력중인 사운드 소스 리스트
        /// </summary>
        private List<SoundSource> m_soundSourceList;

        /// <summary>
        /// 대기중인 사운드 소스 큐
        /// </summary>
        private Queue<SoundSource> m_remainSoundSourceQueue;

        /// <summary>
        /// 사운드 켜짐 여부
        /// </summary>
        private bool m_isSoundEnable = true;

        /// <summary>
        /// BGM 켜짐 여부
        /// </summary>
        private bool m_isBGMEnable = true;

        /// <summary>
        /// 초기화 처리
        /// </summary>
        public virtual void Init()
        {
            // Init must run before any play or stop call, because these collections are created
            // here.
            m_soundSourceList = new List<SoundSource>();
            m_remainSoundSourceQueue = new Queue<SoundSource>();

            // The listener sits on the manager, which persists across scenes, so the scene has
            // exactly one listener.
            this.gameObject.AddComponent<AudioListener>();

            // Warms the pool up front: this creates 10 sources, all counted as active until the
            // release below.
            for (int i = 0; i < DEFAULT_SOUND_SOURCE_COUNT; ++i)
            {
                GetSoundSource();
            }

            // Moves all 10 warmed sources into the idle queue.
            ReleaseAllSoundSource();
        }

        /// <summary>
        /// 효과음 재생
        /// </summary>
        public void PlaySound(AudioClip clip)
        {
            if (false == m_isSoundEnable)
            {
                return;
            }

            if (null == clip)
            {
                Debugger.Error("Sound Clip is Null. Check out sound ID.");
                return;
            }

            // The source comes from the idle queue when one is waiting; a brand-new one is created
            // only when the queue is empty.
            SoundSource soundSource = GetSoundSource();
            soundSource.gameObject.name = SOUND_SOURCE_NAME;
            soundSource.PlayAudioClip(clip, false);
        }

        /// <summary>
        /// BGM 재생(다른 BGM이 재생중이면 정지하고 플레이, isLoop은 true로 되있음)
        /// </summary>
        public void PlayBGM(AudioClip clip)
        {
            if (false == m_isBGMEnable)
            {
                return;
            }

            if (null == clip)
            {
                Debugger.Error("Sound Clip is Null. Check out sound ID.");
                return;
            }

            // Stops the current BGM before taking a source. Its finish callback then returns that
            // source to the pool.
            StopBGM();

            m_bgmSource = GetSoundSource();
            m_bgmSource.gameObject.name = BGM_SOUND_SOURCE_NAME;
            // Loops, so the finish callback fires only after it is stopped.
            m_bgmSource.PlayAudioClip(clip, true);
        }

        /// <summary>
        /// 사운드 정지
        /// </summary>
        public void StopSound()
        {
            // Loops over the active list, which also holds the BGM source, so this stops BGM too
            // and lets go of it.
            for (int i = 0; i < m_soundSourceList.Count; ++i)
            {
                m_soundSourceList[i].StopAudio();
            }
            m_bgmSource = null;
        }

        /// <summary>
        /// 사운드 일시정지
        /// </summary>
        public void PauseSound()
        {
            for (int i = 0; i < m_soundSourceList.Count; ++i)
            {
                m_soundSourceList[i].PauseAudio();
            }
        }

        /// <summary>
        /// 사운드 다시 재생
        /// </summary>
        public void ResumeSound()
        {
            for (int i = 0; i < m_soundSourceList.Count; ++i)
            {
                m_soundSourceList[i].ResumeAudio();
            }
        }

        /// <summary>
        /// BGM 정지
        /// </summary>
        protected void StopBGM()
        {
            if (null != m_bgmSource)
            {
                m_bgmSource.StopAudio();
                m_bgmSource = null;
            }
        }

        /// <summary>
        /// 사운드 소스 재생 완료 콜백 처리
        /// </summary>
        private void CallbackSoundSourceFinish(SoundSource soundSource)
        {
            soundSource.Close();
            // Each finished source moves from the active list to the idle queue.
            m_soundSourceList.Remove(soundSource);
            m_remainSoundSourceQueue.Enqueue(soundSource);
        }

        /// <summary>
        /// 사운드 소스 얻기
        /// </summary>
        private SoundSource GetSoundSource()
        {
            SoundSource soundSource = null;

            if (0 == m_remainSoundSourceQueue.Count)
            {
                // New sources are children of the manager, so they persist across scenes along
                // with it.
                GameObject soundSourceObj = new GameObject();
                FrameworkDefinition.ResetTransform(soundSourceObj.transform, transform);

                soundSource = soundSourceObj.AddComponent<SoundSource>();
                soundSource.Init(CallbackSoundSourceFinish);
            }
            else
            {
                soundSource = m_remainSoundSourceQueue.Dequeue();
            }

            // New and queued sources alike join the active list.
            m_soundSourceList.Add(soundSource);

            return soundSource;
        }

        /// <summary>
        /// 모든 사운드 소스 해제
        /// </summary>
        private void ReleaseAllSoundSource()
        {
            // Closes every source first, then queues them all, then clears the list, so each
            // source ends up queued exactly once.
            m_soundSourceList.ForEach((obj) => obj.Close());
            m_soundSourceList.ForEach((obj) => m_remainSoundSourceQueue.Enqueue(obj));
            m_soundSourceList.Clear();
        }

        /// <summary>
        /// 효과음 설정
        /// </summary>
        public void SetSoundEnable(bool isSoundEnable)
        {
            m_isSoundEnable = isSoundEnable;

            if (!m_isSoundEnable)
            {
                // Turning sound off also stops BGM, because the BGM source is in the same list.
                StopSound();
            }
        }

        /// <summary>
        /// BGM 설정
        /// </summary>
        public void SetBGMEnable(bool isBGMEnable)
        {
            m_isBGMEnable = isBGMEnable;

            if (!m_isBGMEnable)
            {
                // Turning BGM off affects BGM only; sound effects keep playing.
                StopBGM();
            }
        }
    }
}
