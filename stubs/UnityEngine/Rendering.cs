// Stand-in for the Unity engine: meshes, materials, textures, curves and the rendering
// components. Nothing is drawn: these hold their data for the scripts and tests to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds rendering data and draws nothing: meshes keep vertex lists and sum face cross products
    /// into normals, materials keep properties by name, and curves and gradients interpolate
    /// between keys sorted by time.
    /// </summary>
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum LineAlignment { View, TransformZ }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class Mesh : Object
    {
        readonly List<Vector3> m_Vertices = new List<Vector3>();
        readonly List<Color> m_Colors = new List<Color>();
        readonly List<int> m_Triangles = new List<int>();
        readonly List<Vector3> m_Normals = new List<Vector3>();
        readonly List<Vector2> m_UV = new List<Vector2>();

        public Vector3[] vertices => m_Vertices.ToArray();
        public Vector2[] uv => m_UV.ToArray();
        public Color[] colors => m_Colors.ToArray();
        public int[] triangles => m_Triangles.ToArray();
        public Vector3[] normals => m_Normals.ToArray();

        public void SetVertices(List<Vector3> vertices) { m_Vertices.Clear(); m_Vertices.AddRange(vertices); }
        public void SetColors(List<Color> colors) { m_Colors.Clear(); m_Colors.AddRange(colors); }
        /// <summary>
        /// Keeps channel 0 only, whereas Unity stores UVs for up to eight channels.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) { m_UV.Clear(); m_UV.AddRange(uvs); } }
        /// <summary>
        /// Ignores the submesh index, whereas Unity sets the triangles of that submesh.
        /// </summary>
        public void SetTriangles(List<int> triangles, int submesh) { m_Triangles.Clear(); m_Triangles.AddRange(triangles); }
        public void Clear() { m_Vertices.Clear(); m_Colors.Clear(); m_Triangles.Clear(); m_Normals.Clear(); m_UV.Clear(); }

        public void RecalculateNormals()
        {
            m_Normals.Clear();
            m_Normals.AddRange(Enumerable.Repeat(Vector3.zero, m_Vertices.Count));
            for (int i = 0; i + 2 < m_Triangles.Count; i += 3)
            {
                var a = m_Vertices[m_Triangles[i]];
                var n = Vector3.Cross(m_Vertices[m_Triangles[i + 1]] - a, m_Vertices[m_Triangles[i + 2]] - a);
                for (int k = 0; k < 3; ++k) m_Normals[m_Triangles[i + k]] += n;
            }
            for (int i = 0; i < m_Normals.Count; ++i) m_Normals[i] = m_Normals[i].normalized;
        }

        /// <summary>
        /// These do nothing here; Unity computes the bounds and the tangents.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateTangents() { }
        public void MarkModified() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material() { }
        public Material(Material source) { foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value; }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => m_Properties.TryGetValue("_MainTex", out var t) ? (Texture)t : null; set => m_Properties["_MainTex"] = value; }

        /// <summary>
        /// True only once a color was set under that name; Unity asks whether the shader declares
        /// it.
        /// </summary>
        public bool HasColor(string name) => m_Properties.TryGetValue(name, out var v) && v is Color;
        public Color GetColor(string name) => m_Properties.TryGetValue(name, out var v) && v is Color c ? c : Color.clear;
        public void SetColor(string name, Color value) => m_Properties[name] = value;
        public float GetFloat(string name) => m_Properties.TryGetValue(name, out var v) && v is float f ? f : 0;
        public void SetFloat(string name, float value) => m_Properties[name] = value;
        /// <summary>
        /// Gives hash codes of the names of set textures, not the ids Unity's Shader.PropertyToID
        /// gives.
        /// </summary>
        public int[] GetTexturePropertyNameIDs() => m_Properties.Where(p => p.Value is Texture).Select(p => p.Key.GetHashCode()).ToArray();
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public Vector4 texelSize => new Vector4(width == 0 ? 0 : 1f / width, height == 0 ? 0 : 1f / height, width, height);
    }

    public sealed class Texture2D : Texture
    {
        readonly Color[] m_Pixels;
        static Texture2D s_White;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }

        public static Texture2D whiteTexture => s_White ??= new Texture2D(4, 4) { name = "UnityWhite" };

        public void SetPixel(int x, int y, Color color) => m_Pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => m_Pixels[y * width + x];
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, eased between them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        [SerializeField] bool m_Ease;

        public AnimationCurve(params Keyframe[] keys) => m_Keys = keys.OrderBy(k => k.time).ToArray();

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd)) { m_Ease = true };

        public float Evaluate(float time)
        {
            if (m_Keys == null || m_Keys.Length == 0) return 0;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; ++i)
            {
                if (time <= m_Keys[i].time)
                {
                    var a = m_Keys[i - 1];
                    var b = m_Keys[i];
                    float t = (time - a.time) / (b.time - a.time);
                    // Without m_Ease each segment is straight, whereas Unity follows key tangents,
                    // so keys made with Keyframe(time, value), whose tangents are zero, are eased
                    // in Unity but not here.
                    if (m_Ease) t = t * t * (3 - 2 * t);
                    return a.value + (b.value - a.value) * t;
                }
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

        public GradientColorKey[] colorKeys { get => m_ColorKeys; set => m_ColorKeys = value.OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => m_AlphaKeys; set => m_AlphaKeys = value.OrderBy(k => k.time).ToArray(); }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        static float Interpolate<T>(T[] keys, Func<T, float> time, Func<T, float> value, float t)
        {
            if (keys.Length == 0) return 1;
            if (t <= time(keys[0])) return value(keys[0]);
            for (int i = 1; i < keys.Length; ++i)
            {
                if (t <= time(keys[i]))
                {
                    float f = (t - time(keys[i - 1])) / Math.Max(1e-6f, time(keys[i]) - time(keys[i - 1]));
                    return value(keys[i - 1]) + (value(keys[i]) - value(keys[i - 1])) * f;
                }
            }
            return value(keys[keys.Length - 1]);
        }

        public Color Evaluate(float time) => new Color(
            Interpolate(m_ColorKeys, k => k.time, k => k.color.r, time),
            Interpolate(m_ColorKeys, k => k.time, k => k.color.g, time),
            Interpolate(m_ColorKeys, k => k.time, k => k.color.b, time),
            Interpolate(m_AlphaKeys, k => k.time, k => k.alpha, time));
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Keeps the triggers set; there are no animations to play.</summary>
    public class Animator : Behaviour
    {
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void SetTrigger(string name) => m_Triggers.Add(name);
        public void ResetTrigger(string name) => m_Triggers.Remove(name);
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first Camera found whatever its tag; Unity requires an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();

        /// <summary>A ray into the scene from a screen point, the camera looking down its forward axis.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            // No projection is used: the origin moves 0.001 units per pixel from the screen centre
            // and every ray runs along forward, unlike Unity, which follows the camera's
            // projection.
            var origin = transform.position + transform.rotation * new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0) * 0.001f;
            return new Ray(origin, transform.forward);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    /// <summary>Holds the mesh and material a Graphic gives it.</summary>
    public sealed class CanvasRenderer : Component
    {
        Mesh m_Mesh;
        public Material material { get; private set; }
        public Texture texture { get; private set; }
        public Color color { get; set; } = Color.white;

        public void SetMesh(Mesh mesh) => m_Mesh = mesh;
        public Mesh GetMesh() => m_Mesh;
        public void SetMaterial(Material material, Texture texture)
        {
            this.material = material;
            this.texture = texture;
        }
        public void SetColor(Color color) => this.color = color;
        public Color GetColor() => color;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material m_Material;
        bool m_Instanced;

        /// <summary>The renderer's own copy of its material, made the first time it is read.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null) m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                m_Instanced = true;
                return m_Material;
            }
            set => sharedMaterial = value;
        }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; m_Instanced = false; } }
        /// <summary>
        /// Keeps one material, the array's first, whereas Unity keeps one per submesh.
        /// </summary>
        public Material[] sharedMaterials { get => m_Material == null ? new Material[0] : new[] { m_Material }; set => sharedMaterial = value.FirstOrDefault(); }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself; Unity's getter gives the filter its own copy.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public Gradient colorGradient { get; set; } = new Gradient();
        public LineAlignment alignment { get; set; }
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPositions(Vector3[] positions) { positionCount = positions.Length; Array.Copy(positions, m_Positions, positions.Length); }
        public Vector3[] GetPositions() => (Vector3[])m_Positions.Clone();
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
