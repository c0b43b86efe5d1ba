/*
 * PlayerPrefsManager is checked to keep its values through a Host reset once the prefs file path
 * is restored. DateTimeManager is checked to count from a given server time as frames pass.
 */
using System;
using UnityEngine;
using Xunit;

namespace CommonFramework.Tests
{
    public class PlayerPrefsAndClockTests : EngineTest
    {
        [Fact]
        public void PlayerPrefsManagerKeepsValuesAcrossRuns()
        {
            var manager = new PlayerPrefsManager();
            manager.SetValue("nickname", "kim");
            manager.SetValue("nickname", "lee");
            Assert.Equal("lee", manager.GetValue("nickname"));

            string prefsPath = Host.PlayerPrefsPath;
            Host.Reset();
            // A reset followed by the same path acts as a restart that reads the file the first
            // manager wrote.
            Host.PlayerPrefsPath = prefsPath;

            var nextRun = new PlayerPrefsManager();
            Assert.Equal("lee", nextRun.GetValue("nickname"));
            Assert.Null(nextRun.GetValue("unknown"));
        }

        [Fact]
        public void DateTimeManagerCountsFromTheServerTimeOnFrames()
        {
            // Before Init, the clock is expected to follow UTC.
            Assert.True((DateTime.UtcNow - DateTimeManager.Instance.CurrentDateTime).Duration() < TimeSpan.FromSeconds(1));

            DateTimeManager.Instance.Init(1400000000000);
            // A second Init, as after reconnecting, takes over the clock.
            DateTimeManager.Instance.Init(1500000000000);
            DateTime start = FrameworkDefinition.GetDateTime(1500000000000);
            Assert.Equal(start, DateTimeManager.Instance.CurrentDateTime);

            Host.RunFrames(25, 0.1f);
            // 25 frames of 0.1 s make 2.5 s, yet the clock shows 2 s, so it moves in whole
            // seconds; at 3.5 s in total it shows 3.
            Assert.Equal(start.AddSeconds(2), DateTimeManager.Instance.CurrentDateTime);

            Host.RunFrames(10, 0.1f);
            Assert.Equal(start.AddSeconds(3), DateTimeManager.Instance.CurrentDateTime);
        }
    }
}
