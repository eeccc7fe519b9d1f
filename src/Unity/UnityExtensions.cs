using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Valvalix.Unity
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// Changes the pivot and moves the anchored position with it, so the rect stays in place.
        /// </summary>
        public static void SetPivotWithCurrentPosition(this RectTransform rectTransform, Vector2 pivot)
        {
            var size = rectTransform.rect.size;
            var shift = pivot - rectTransform.pivot;
            rectTransform.pivot = pivot;
            rectTransform.anchoredPosition += new Vector2(shift.x * size.x * rectTransform.localScale.x, shift.y * size.y * rectTransform.localScale.y);
        }
    }

    public static class ColorExtensions
    {
        /// <summary>
        /// The colour with another alpha.
        /// </summary>
        public static Color SetA(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
    }

    public static class GameObjectExtensions
    {
        /// <summary>
        /// Puts the object and everything below it on the layer.
        /// </summary>
        public static void SetLayerRecursively(this GameObject gameObject, int layer)
        {
            gameObject.layer = layer;
            foreach (Transform child in gameObject.transform)
            {
                child.gameObject.SetLayerRecursively(layer);
            }
        }
    }

    public static class ListExtensions
    {
        /// <summary>
        /// Makes room for at least <paramref name="capacity"/> items without adding any.
        /// </summary>
        public static void Allocate<T>(this List<T> list, int capacity)
        {
            if (list.Capacity < capacity)
            {
                list.Capacity = capacity;
            }
        }
    }

    public static class UnityEventExtensions
    {
        /// <summary>
        /// Invokes the event unless an invocation guarded by the same flag is under way, so
        /// listeners that set the value back do not loop.
        /// </summary>
        public static void InvokeProtected<T>(this UnityEvent<T> unityEvent, T arg, ref bool isInvoking)
        {
            if (isInvoking)
            {
                return;
            }
            isInvoking = true;
            try
            {
                unityEvent.Invoke(arg);
            }
            finally
            {
                isInvoking = false;
            }
        }

        public static void InvokeProtected<T0, T1>(this UnityEvent<T0, T1> unityEvent, T0 arg0, T1 arg1, ref bool isInvoking)
        {
            if (isInvoking)
            {
                return;
            }
            isInvoking = true;
            try
            {
                unityEvent.Invoke(arg0, arg1);
            }
            finally
            {
                isInvoking = false;
            }
        }

        /// <summary>
        /// Makes sure the listener is on the event once.
        /// </summary>
        public static void RequirePersistentListener(this UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.RemoveListener(call);
            unityEvent.AddListener(call);
        }
    }

    public static class GraphicExtensions
    {
        /// <summary>
        /// Sets the text of a Text or a TMP_Text; any other graphic throws, as TextComponent does.
        /// </summary>
        public static void SetText(this Graphic graphic, string text)
        {
            if (graphic is Text uiText)
            {
                uiText.text = text;
            }
            else if (graphic is TMPro.TMP_Text tmpText)
            {
                tmpText.text = text;
            }
            else
            {
                throw new System.NullReferenceException();
            }
        }
    }

    public static class ScreenUtility
    {
        /// <summary>
        /// The size in pixels of the display the main window is on.
        /// </summary>
        public static Vector2 GetRealScreenSize()
        {
            var display = Screen.mainWindowDisplayInfo;
            return new Vector2(display.width, display.height);
        }
    }
}
