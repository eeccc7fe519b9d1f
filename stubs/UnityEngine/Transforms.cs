// Stand-in for the Unity engine: the transform hierarchy and RectTransform geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root => m_Parent == null ? this : m_Parent.root;

        public virtual Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 lossyScale => localToWorldMatrix.lossyScale;

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public int childCount => m_Children.Count;

        public Transform GetChild(int index) => m_Children[index];

        /// <summary>
        /// Enumerates a copy of the child list made when the enumeration starts. Children added,
        /// removed or reordered inside a foreach therefore leave that loop unchanged. Unity's
        /// enumerator reads the live children by index instead.
        /// </summary>
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent) return;
            var worldPosition = position;
            var worldRotation = rotation;
            var worldScale = lossyScale;
            var oldParent = m_Parent;
            oldParent?.m_Children.Remove(this);
            if (oldParent == null) Scene.RemoveRoot(gameObject);
            m_Parent = newParent;
            if (newParent != null) newParent.m_Children.Add(this);
            else Scene.AddRoot(gameObject);
            if (worldPositionStays)
            {
                rotation = worldRotation;
                var parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                position = worldPosition;
            }
            foreach (var t in FindInChildren<Transform>(true)) Scene.SendToComponents(t.gameObject, "OnTransformParentChanged");
            if (oldParent != null) Scene.SendToComponents(oldParent.gameObject, "OnTransformChildrenChanged");
            if (newParent != null) Scene.SendToComponents(newParent.gameObject, "OnTransformChildrenChanged");
            gameObject.RefreshActivation();
        }

        static float Divide(float a, float b) => b == 0 ? a : a / b;

        public int GetSiblingIndex() => m_Parent == null ? Scene.RootIndex(gameObject) : m_Parent.m_Children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
            {
                Scene.SetRootIndex(gameObject, index);
                return;
            }
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
            Scene.SendToComponents(m_Parent.gameObject, "OnTransformChildrenChanged");
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.m_Children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        internal IEnumerable<T> FindInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            foreach (var component in gameObject.GetComponents<T>()) yield return component;
            foreach (var child in m_Children.ToArray())
            {
                foreach (var component in child.FindInChildren<T>(includeInactive)) yield return component;
            }
        }

        internal T FindInParents<T>()
        {
            for (var t = this; t != null; t = t.m_Parent)
            {
                var component = t.gameObject.GetComponent<T>();
                if (component != null) return component;
            }
            return default;
        }

        internal RectTransform ReplaceWithRectTransform()
        {
            var rectTransform = new RectTransform { m_GameObject = gameObject, m_Parent = m_Parent };
            rectTransform.m_Children.AddRange(m_Children);
            foreach (var child in m_Children) child.m_Parent = rectTransform;
            rectTransform.localRotation = localRotation;
            rectTransform.localScale = localScale;
            rectTransform.m_Awoken = true;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rectTransform;
            gameObject.m_Components[0] = rectTransform;
            m_Destroyed = true;
            return rectTransform;
        }
    }

    public enum DrivenTransformProperties
    {
        None = 0,
        All = -1,
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        AnchoredPositionZ = 8,
        Rotation = 16,
        ScaleX = 32,
        ScaleY = 64,
        ScaleZ = 128,
        AnchorMinX = 256,
        AnchorMinY = 512,
        AnchorMaxX = 1024,
        AnchorMaxY = 2048,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
        PivotX = 16384,
        PivotY = 32768,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        AnchoredPosition3D = AnchoredPosition | AnchoredPositionZ,
        Scale = ScaleX | ScaleY | ScaleZ,
        AnchorMin = AnchorMinX | AnchorMinY,
        AnchorMax = AnchorMaxX | AnchorMaxY,
        Anchors = AnchorMin | AnchorMax,
        SizeDelta = SizeDeltaX | SizeDeltaY,
        Pivot = PivotX | PivotY,
    }

    /// <summary>Records which properties a component drives; the stand-in only keeps the record.</summary>
    public struct DrivenRectTransformTracker
    {
        List<(Object driver, RectTransform rectTransform, DrivenTransformProperties properties)> m_Driven;

        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
            m_Driven ??= new List<(Object, RectTransform, DrivenTransformProperties)>();
            m_Driven.Add((driver, rectTransform, drivenProperties));
        }

        public void Clear() => m_Driven?.Clear();
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition;
        Vector2 m_SizeDelta = new Vector2(100, 100);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        Rect parentRect => m_Parent is RectTransform parentRectTransform ? parentRectTransform.rect : new Rect(0, 0, 0, 0);

        /// <summary>The rectangle in local space: its size from the parent's and the anchors, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                var parentSize = parentRect.size;
                var size = new Vector2(
                    parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
                    parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Where in the parent the anchors, lerped by the pivot, put the anchored position's origin.</summary>
        Vector2 AnchorReference()
        {
            var parent = parentRect;
            return new Vector2(
                parent.x + parent.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                parent.y + parent.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        }

        public override Vector3 localPosition
        {
            get
            {
                var reference = AnchorReference();
                return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_LocalPosition.z);
            }
            set
            {
                var reference = AnchorReference();
                m_LocalPosition.z = value.z;
                anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
            }
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => Set(ref m_AnchorMin, value, true); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Set(ref m_AnchorMax, value, true); }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => Set(ref m_AnchoredPosition, value, false); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Set(ref m_SizeDelta, value, true); }
        public Vector2 pivot { get => m_Pivot; set => Set(ref m_Pivot, value, false); }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set
            {
                m_LocalPosition.z = value.z;
                anchoredPosition = new Vector2(value.x, value.y);
            }
        }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                sizeDelta = m_SizeDelta - offset;
                anchoredPosition = m_AnchoredPosition + Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta = m_SizeDelta + offset;
                anchoredPosition = m_AnchoredPosition + Vector2.Scale(offset, m_Pivot);
            }
        }

        void Set(ref Vector2 field, Vector2 value, bool changesSize)
        {
            if (field == value) return;
            var size = rect.size;
            field = value;
            if (!changesSize && m_Parent == null) return;
            if (rect.size != size) DimensionsChanged();
        }

        /// <summary>Tells this rect's components and every rect below that their size may have changed.</summary>
        internal void DimensionsChanged()
        {
            if (gameObject == null) return;
            Scene.SendToComponents(gameObject, "OnRectTransformDimensionsChange");
            foreach (var child in m_Children.OfType<RectTransform>().ToArray()) child.DimensionsChanged();
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var delta = m_SizeDelta;
            delta[i] = size - parentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            var matrix = localToWorldMatrix;
            for (int i = 0; i < 4; ++i) corners[i] = matrix.MultiplyPoint3x4(corners[i]);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>The point of the rect's plane under a screen point, seen from the camera (straight on for overlay canvases).</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            var ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -1000), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            if (plane.Raycast(ray, out float distance))
            {
                worldPoint = ray.GetPoint(distance);
                return true;
            }
            worldPoint = Vector3.zero;
            return false;
        }

    }
}
