/*
 * Exercises BaseSoundManager through an empty SoundManager subclass whose Instance is initialised
 * in the constructor. Playing filters every child AudioSource down to those sounding, and
 * SourceCount counts SoundSource components, so tests can see the pool grow and sources come back.
 * Time advances only through Host frames, so clip lengths decide when a one-shot ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace CommonFramework.Tests
{
    public class SoundManager : BaseSoundManager<SoundManager>
    {
    }

    public class SoundManagerTests : EngineTest
    {
        private readonly SoundManager m_manager;
        /// <summary>
        /// 22050 samples at 44100 Hz make a half-second clip, the length the frame counts below are
        /// measured against.
        /// </summary>
        private readonly AudioClip m_clip = AudioClip.Create("hit", 22050, 1, 44100, false);

        public SoundManagerTests()
        {
            m_manager = SoundManager.Instance;
            // Init adds the AudioListener and the first ten pooled sources that the tests count.
            m_manager.Init();
        }

        private List<AudioSource> Playing
        {
            get { return new List<AudioSource>(m_manager.GetComponentsInChildren<AudioSource>()).FindAll(source => source.isPlaying); }
        }

        private int SourceCount
        {
            get { return m_manager.GetComponentsInChildren<SoundSource>().Length; }
        }

        [Fact]
        public void InitMakesAListenerAndTenIdleSources()
        {
            Assert.NotNull(m_manager.GetComponent<AudioListener>());
            Assert.Equal(10, SourceCount);
            Assert.Equal(10, m_manager.GetComponentsInChildren<AudioSource>().Length);
            Assert.Empty(Playing);
        }

        [Fact]
        public void PlaySoundPlaysOnceAndReturnsTheSourceWhenItEnds()
        {
            m_manager.PlaySound(m_clip);
            AudioSource source = Assert.Single(Playing);
            Assert.Equal("SoundSource", source.name);
            Assert.False(source.loop);

            // Six 0.1 s frames pass 0.6 s, beyond the 0.5 s clip, so the source finishes, loses
            // its clip and rejoins the pool.
            Host.RunFrames(6, 0.1f);
            Assert.Empty(Playing);
            Assert.Null(source.clip);

            // Ten plays use the whole pool without growing it; the eleventh adds one more source.
            for (int i = 0; i < 10; ++i)
            {
                m_manager.PlaySound(m_clip);
            }
            Assert.Equal(10, SourceCount);
            m_manager.PlaySound(m_clip);
            Assert.Equal(11, SourceCount);
            Assert.Equal(11, Playing.Count);
        }

        [Fact]
        public void PlaySoundWithoutAClipOrWithSoundOffPlaysNothing()
        {
            m_manager.PlaySound(null);
            Assert.Contains("Sound Clip is Null. Check out sound ID.", Errors);

            m_manager.SetSoundEnable(false);
            m_manager.PlaySound(m_clip);
            Assert.Empty(Playing);
        }

        [Fact]
        public void PlayBGMLoopsAndASecondOneStopsTheFirst()
        {
            m_manager.PlayBGM(m_clip);
            AudioSource first = Assert.Single(Playing);
            // Two seconds is four times the clip length, so a BGM still sounding shows it loops.
            Host.RunFrames(20, 0.1f);
            Assert.Same(first, Assert.Single(Playing));
            Assert.Equal("BGM", first.name);

            AudioClip theme = AudioClip.Create("theme", 44100, 1, 44100, false);
            m_manager.PlayBGM(theme);
            Assert.Same(theme, Assert.Single(Playing).clip);

            // Turning BGM off stops the current track and makes later PlayBGM calls play nothing.
            m_manager.SetBGMEnable(false);
            Assert.Empty(Playing);
            m_manager.PlayBGM(theme);
            Assert.Empty(Playing);
        }

        [Fact]
        public void StopPauseAndResumeReachEverySoundingSource()
        {
            m_manager.PlayBGM(m_clip);
            m_manager.PlaySound(m_clip);

            m_manager.PauseSound();
            // A second pause changes nothing, and 1 s of paused frames neither ends the clips nor
            // takes back their sources, since Resume brings both back.
            m_manager.PauseSound();
            Host.RunFrames(10, 0.1f);
            Assert.Empty(Playing);

            m_manager.ResumeSound();
            Assert.Equal(2, Playing.Count);
            // The 0.6 s after resuming ends the one-shot; the looping BGM keeps playing.
            Host.RunFrames(6, 0.1f);
            Assert.Equal("BGM", Assert.Single(Playing).name);

            m_manager.PlaySound(m_clip);
            m_manager.StopSound();
            Assert.Empty(Playing);

            // The stopped BGM source comes back as an effect, which a later PlayBGM leaves alone.
            Host.RunFrame(0.1f);
            for (int i = 0; i < 10; ++i)
            {
                m_manager.PlaySound(m_clip);
            }
            m_manager.PlayBGM(m_clip);
            Assert.Equal(11, Playing.Count);
        }

        [Fact]
        public void SwitchingSoundOffStopsAllAndBGMOffOnlyTheBGM()
        {
            m_manager.PlayBGM(m_clip);
            m_manager.PlaySound(m_clip);

            m_manager.SetBGMEnable(false);
            Assert.Equal("SoundSource", Assert.Single(Playing).name);

            m_manager.SetBGMEnable(true);
            m_manager.PlayBGM(m_clip);
            // Switching all sound off also silences the BGM that turning BGM back on had allowed.
            m_manager.SetSoundEnable(false);
            Assert.Empty(Playing);
        }
    }
}
