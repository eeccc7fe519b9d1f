using System;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;

namespace Valvalix.Tests.Unity
{
    /// <summary>
    /// A test on the engine stand-in: starts with an empty scene and no saved preferences (kept in
    /// a file of the tests' own), and closes the scene at the end.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        static readonly string s_Preferences = Path.Combine(Path.GetTempPath(), "valvalix-tests", "playerprefs.json");

        static SceneTest()
        {
            Environment.SetEnvironmentVariable("VALVALIX_PLAYERPREFS", s_Preferences);
            // The dashboard's device loops busy-wait on pool threads; on two cores the pool would add
            // threads for the port probes queued behind them only after seconds.
            System.Threading.ThreadPool.SetMinThreads(32, 32);
        }

        protected SceneTest()
        {
            Player.Reset();
            Directory.CreateDirectory(Path.GetDirectoryName(s_Preferences));
            File.Delete(s_Preferences);
            PlayerPrefs.Reload();
            Debug.writeToConsole = false;
            lock (Debug.messages) Debug.messages.Clear();
        }

        public void Dispose() => Player.Reset();

        /// <summary>A UI object: a RectTransform of the given size under the parent.</summary>
        protected static RectTransform CreateRect(string name, Transform parent, float width, float height)
        {
            var gameObject = new GameObject(name);
            var rect = gameObject.AddComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        protected static void Frames(int count = 1)
        {
            for (int i = 0; i < count; ++i) Player.Frame();
        }
    }
}
