using System;
using System.Collections.Generic;
using System.IO;
using CatCafe.Managers;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// The running game, started by the start's own code: a new guest has logged in on the backend stand-in,
    /// accepted the privacy terms and is in the café. A test class takes it as a class fixture.
    /// </summary>
    public sealed class Cafe : IDisposable
    {
        public readonly List<string> Errors = new List<string>();
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        public Cafe()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Application.logMessageReceived += OnLog;
            Host.Program.Start();
            Run("frames 60",
                "tap Canvas/LoginUI/GDPRPrivacyPanel/Toggle",
                "tap Canvas/LoginUI/GDPRPrivacyPanel/Submit",
                "frames 150");
            Assert.True(Get<StartableManager>().IsGameStarted());
        }

        void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                Errors.Add(condition + "\n" + stackTrace);
            }
        }

        /// <summary>What the main scene's container holds (managers, controllers, panels).</summary>
        public T Get<T>()
        {
            return UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();
        }

        /// <summary>Runs the start's commands (frames, seconds, tap, key, dump); returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            StringWriter output = new StringWriter();
            foreach (string command in commands)
            {
                Host.Program.Run(command, output);
            }
            return output.ToString();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Host.Program.Stop();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
            if (Directory.Exists(DataDir))
            {
                Directory.Delete(DataDir, true);
            }
        }
    }
}
