using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Valvalix.Examples.DeviceDashboard
{
    /// <summary>
    /// Makes the objects a scene file would hold: game objects under a parent, UI objects with a
    /// RectTransform, components with their serialized fields set.
    /// </summary>
    static class SceneBuilder
    {
        public static GameObject Object(string name, Transform parent = null, bool active = true)
        {
            var gameObject = new GameObject(name);
            if (parent != null) gameObject.transform.SetParent(parent, false);
            gameObject.SetActive(active);
            return gameObject;
        }

        public static RectTransform Rect(string name, Transform parent, bool active = true)
        {
            var gameObject = Object(name, parent, active);
            var rect = gameObject.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return rect;
        }

        public static Text Text(string name, Transform parent, string text, bool active = true)
        {
            var label = Rect(name, parent, active).gameObject.AddComponent<Text>();
            label.text = text;
            return label;
        }

        /// <summary>A button with an image and a label below it.</summary>
        public static Button Button(string name, Transform parent, string label, bool active = true)
        {
            var rect = Rect(name, parent, active);
            rect.gameObject.AddComponent<Image>();
            var button = rect.gameObject.AddComponent<Button>();
            Text("Label", rect, label);
            return button;
        }

        public static T Set<T>(T target, string field, object value) where T : class => Inspector.Set(target, field, value);
    }
}
