using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace Valvalix.Tests.Unity
{
    /// <summary>
    /// A test on the engine stand-in: starts with an empty scene and closes it at the end.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected SceneTest()
        {
            Player.Reset();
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
