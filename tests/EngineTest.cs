/*
 * Each test gets a cleared Host, a PlayerPrefs file of its own in the temp folder and a record of
 * every log message; Dispose clears the Host again and deletes that file. Tests run one at a time
 * because they all share the static Host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommonFramework.Tests
{
    /// <summary>
    /// Each test starts on a cleared engine with its own PlayerPrefs file, and sees every log.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly List<(string condition, LogType type)> Logs = new List<(string, LogType)>();

        protected EngineTest()
        {
            Host.Reset();
            Host.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
            Application.logMessageReceived += (condition, stackTrace, type) => Logs.Add((condition, type));
        }

        protected List<string> Errors
        {
            // Every type other than LogType.Log counts here, warnings included.
            get { return Logs.FindAll(log => log.type != LogType.Log).ConvertAll(log => log.condition); }
        }

        public virtual void Dispose()
        {
            Host.Reset();
            File.Delete(Host.PlayerPrefsPath);
        }
    }
}
