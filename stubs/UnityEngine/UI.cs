// Stand-in for the Unity engine's UI: UIBehaviour, graphics and their meshes, the controls, the
// layout pass, and the rebuild of what was marked dirty at the end of each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used => m_Used;
        public virtual void Use() => m_Used = true;
        public virtual void Reset() => m_Used = false;
    }

    public class BaseEventData : AbstractEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Camera pressEventCamera { get; set; }
        public Camera enterEventCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }
    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;

    }

    /// <summary>The vertices and triangles a graphic populates; they can be read back.</summary>
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount => m_Vertices.Count;

        public void Clear() { m_Vertices.Clear(); m_Indices.Clear(); }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector3 normal, Vector4 tangent)
            => m_Vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0, uv1 = uv1, normal = normal, tangent = tangent });

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) => AddVert(position, color, uv0, Vector4.zero, Vector3.back, new Vector4(1, 0, 0, -1));

        public void AddVert(UIVertex v) => m_Vertices.Add(v);

        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

        /// <summary>Adds a triangle list; replaces nothing.</summary>
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            // Appends the stream after any vertices already present and indexes it as consecutive
            // triangles. Unity's version replaces the helper's existing vertices and indices with
            // the stream.
            int start = m_Vertices.Count;
            m_Vertices.AddRange(verts);
            for (int i = 0; i < verts.Count; ++i) m_Indices.Add(start + i);
        }

        /// <summary>The triangles as a list of three vertices each.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Indices.Select(i => m_Vertices[i]));
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_Vertices[i];

        /// <summary>
        /// Only positions, colours, the first UV set and the triangles reach the mesh. Normals,
        /// tangents and uv1 are dropped, although Unity's FillMesh also writes them.
        /// </summary>
        public void FillMesh(Mesh mesh)
        {
            mesh.Clear();
            mesh.SetVertices(m_Vertices.Select(v => v.position).ToList());
            mesh.SetColors(m_Vertices.Select(v => (Color)v.color).ToList());
            mesh.SetUVs(0, m_Vertices.Select(v => (Vector2)v.uv0).ToList());
            mesh.SetTriangles(m_Indices.ToList(), 0);
        }

        public void Dispose() => Clear();
    }

    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        protected static Texture2D s_WhiteTexture => Texture2D.whiteTexture;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;

        // The default UI shader declares one texture, _MainTex, white unless a graphic sets its own.
        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material { name = "Default UI Material", mainTexture = Texture2D.whiteTexture };

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set { if (m_Material == value) return; m_Material = value; SetMaterialDirty(); } }
        public virtual Material materialForRendering => material;
        public virtual Texture mainTexture => s_WhiteTexture;
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            CanvasUpdate.MarkGraphic(this);
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            // Material changes queue the same full rebuild as vertex changes. In Unity they only
            // update the material on the canvas renderer.
            CanvasUpdate.MarkGraphic(this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        protected override void OnDisable()
        {
            // The canvas renderer is not cleared here, so its last mesh stays set. Unity's Graphic
            // clears it on disable.
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            // Only the vertices are marked. Unity also marks the layout dirty here when no layout
            // pass is running.
            if (gameObject.activeInHierarchy) SetVerticesDirty();
        }

        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();
            SetAllDirty();
        }

        protected override void OnDidApplyAnimationProperties() => SetAllDirty();

        /// <summary>A quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>Populates the mesh, lets the mesh modifiers change it, and hands it and the material to the canvas renderer.</summary>
        internal void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var modifier in GetComponents<IMeshModifier>())
            {
                if (!(modifier is Behaviour b) || b.isActiveAndEnabled) modifier.ModifyMesh(vh);
            }
            var mesh = new Mesh();
            vh.FillMesh(mesh);
            canvasRenderer.SetMesh(mesh);
            canvasRenderer.SetMaterial(materialForRendering, mainTexture);
            // Each rebuild sets the renderer colour back to the graphic's colour, replacing any
            // tint from CrossFadeColor. Unity's Graphic carries its colour in the vertices and
            // leaves the renderer colour to the cross-fade.
            canvasRenderer.SetColor(color);
        }

        /// <summary>
        /// Returns the rect unchanged. Unity snaps it to whole pixels when the canvas is pixel
        /// perfect.
        /// </summary>
        public Rect GetPixelAdjustedRect() => rectTransform.rect;

        /// <summary>
        /// Sets the target colour at once, alpha included, and ignores the duration, the time-scale
        /// flag and useAlpha. Unity tweens the renderer colour over the duration and keeps the old
        /// alpha when useAlpha is false.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) => canvasRenderer.SetColor(targetColor);

    }

    public abstract class MaskableGraphic : Graphic
    {

        protected override void OnEnable() => base.OnEnable();
        protected override void OnDisable() => base.OnDisable();
    }

    /// <summary>
    /// Has no mesh of its own, so it draws the base quad: the whole texture over the whole rect.
    /// Sprite atlas UVs and preserveAspect therefore change nothing drawn, unlike Unity's Image.
    /// </summary>
    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] bool m_PreserveAspect;
        Sprite m_OverrideSprite;

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public virtual Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set { m_OverrideSprite = value; SetAllDirty(); } }
        public bool preserveAspect { get => m_PreserveAspect; set { m_PreserveAspect = value; SetVerticesDirty(); } }
        public override Texture mainTexture => overrideSprite?.texture ?? (Texture)s_WhiteTexture;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        /// <summary>
        /// Gives the sprite's size in pixels. Unity divides it by the image's pixels per unit.
        /// </summary>
        public virtual float preferredWidth => overrideSprite == null ? 0 : overrideSprite.rect.width;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => overrideSprite == null ? 0 : overrideSprite.rect.height;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0, 0, 1, 1);

        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetVerticesDirty(); SetMaterialDirty(); } }
        public Rect uvRect { get => m_UVRect; set { if (m_UVRect == value) return; m_UVRect = value; SetVerticesDirty(); } }
        public override Texture mainTexture => m_Texture != null ? m_Texture : s_WhiteTexture;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            var r = GetPixelAdjustedRect();
            var uv = m_UVRect;
            Color32 color32 = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector2(uv.xMin, uv.yMin));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector2(uv.xMin, uv.yMax));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector2(uv.xMax, uv.yMax));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector2(uv.xMax, uv.yMin));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    /// <summary>
    /// Text laid out in a fixed-width font: each character is a quad of half the font size by the
    /// font size, in lines from the top of the rect, aligned by the anchor.
    /// </summary>
    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        /// <summary>
        /// Stored, and setting it marks the text dirty, but the quads come out the same for every
        /// style.
        /// </summary>
        [SerializeField] FontStyle m_FontStyle;
        [SerializeField] TextAnchor m_Alignment;

        public virtual string text { get => m_Text; set { if (m_Text == value) return; m_Text = value ?? ""; SetVerticesDirty(); SetLayoutDirty(); } }
        public int fontSize { get => m_FontSize; set { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public FontStyle fontStyle { get => m_FontStyle; set { m_FontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }
        public TextAnchor alignment { get => m_Alignment; set { m_Alignment = value; SetVerticesDirty(); } }

        string[] lines => (m_Text ?? "").Split('\n');
        float characterWidth => m_FontSize * 0.5f;

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        public virtual float preferredWidth => lines.Max(l => l.Length) * characterWidth;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float preferredHeight => lines.Length * m_FontSize;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = GetPixelAdjustedRect();
            Color32 color32 = color;
            int column = (int)m_Alignment % 3, row = (int)m_Alignment / 3;
            var all = lines;
            float top = row == 0 ? r.yMax : row == 1 ? r.center.y + all.Length * m_FontSize / 2f : r.yMin + all.Length * m_FontSize;
            for (int l = 0; l < all.Length; ++l)
            {
                var line = all[l];
                float width = line.Length * characterWidth;
                float left = column == 0 ? r.xMin : column == 1 ? r.center.x - width / 2 : r.xMax - width;
                float y = top - (l + 1) * m_FontSize;
                for (int c = 0; c < line.Length; ++c)
                {
                    float x = left + c * characterWidth;
                    int start = vh.currentVertCount;
                    vh.AddVert(new Vector3(x, y + m_FontSize), color32, new Vector2(0, 1));
                    vh.AddVert(new Vector3(x + characterWidth, y + m_FontSize), color32, new Vector2(1, 1));
                    vh.AddVert(new Vector3(x + characterWidth, y), color32, new Vector2(1, 0));
                    vh.AddVert(new Vector3(x, y), color32, new Vector2(0, 0));
                    vh.AddTriangle(start, start + 1, start + 2);
                    vh.AddTriangle(start + 2, start + 3, start);
                }
            }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        Graphic m_Graphic;
        protected Graphic graphic => m_Graphic ??= GetComponent<Graphic>();

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null) graphic.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            if (graphic != null) graphic.SetVerticesDirty();
            base.OnDidApplyAnimationProperties();
        }

        public virtual void ModifyMesh(Mesh mesh) { }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color selectedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.96f, 0.96f, 0.96f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            colorMultiplier = 1,
            fadeDuration = 0.1f,
        };
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite selectedSprite;
        public Sprite disabledSprite;
    }

    [Serializable]
    public class AnimationTriggers
    {
        public string normalTrigger = "Normal";
        public string highlightedTrigger = "Highlighted";
        public string pressedTrigger = "Pressed";
        public string selectedTrigger = "Selected";
        public string disabledTrigger = "Disabled";
    }

    /// <summary>A control with a visual state; a person's pointer moves it between the states.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        [SerializeField] Transition m_Transition = Transition.ColorTint;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] SpriteState m_SpriteState;
        [SerializeField] AnimationTriggers m_AnimationTriggers = new AnimationTriggers();
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] bool m_Interactable = true;
        bool m_Pointer, m_Pressed;

        public Transition transition { get => m_Transition; set => m_Transition = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }
        public AnimationTriggers animationTriggers { get => m_AnimationTriggers; set => m_AnimationTriggers = value; }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public Animator animator => GetComponent<Animator>();
        public bool interactable { get => m_Interactable; set { m_Interactable = value; OnSetProperty(); } }

        /// <summary>
        /// Selected is never produced, since nothing here tracks selection. Unity enters it when
        /// the event system selects the control.
        /// </summary>
        protected SelectionState currentSelectionState =>
            !IsInteractable() ? SelectionState.Disabled : m_Pressed ? SelectionState.Pressed : m_Pointer ? SelectionState.Highlighted : SelectionState.Normal;

        /// <summary>
        /// Looks only at the first CanvasGroup that GetComponentInParent finds, whether or not that
        /// group is enabled. Unity combines every enabled group up the hierarchy until it reaches
        /// one that ignores parent groups.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable && (GetComponentInParent<CanvasGroup>()?.interactable ?? true);

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            InstantClearState();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties() => OnSetProperty();

        void OnSetProperty() => DoStateTransition(currentSelectionState, false);

        protected virtual void InstantClearState()
        {
            m_Pointer = m_Pressed = false;
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null) m_TargetGraphic.CrossFadeColor(Color.white, 0, true, true);
        }

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            // Sprite-swap and animation transitions do nothing here. Unity swaps the target
            // image's sprite or sets the animator trigger for the state.
            if (!gameObject.activeInHierarchy || m_Transition != Transition.ColorTint || m_TargetGraphic == null) return;
            var tint = state == SelectionState.Disabled ? m_Colors.disabledColor : state == SelectionState.Pressed ? m_Colors.pressedColor
                : state == SelectionState.Highlighted ? m_Colors.highlightedColor : state == SelectionState.Selected ? m_Colors.selectedColor : m_Colors.normalColor;
            m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0 : m_Colors.fadeDuration, true, true);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { m_Pressed = true; OnSetProperty(); }
        public virtual void OnPointerUp(PointerEventData eventData) { m_Pressed = false; OnSetProperty(); }
        public virtual void OnPointerEnter(PointerEventData eventData) { m_Pointer = true; OnSetProperty(); }
        public virtual void OnPointerExit(PointerEventData eventData) { m_Pointer = false; OnSetProperty(); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        public Graphic graphic;

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // Sets the whole renderer colour to white or clear at once. Unity's Toggle cross-fades
            // only the graphic's alpha.
            if (graphic != null) graphic.canvasRenderer.SetColor(value ? Color.white : Color.clear);
            if (notify) m_OnValueChanged.Invoke(value);
        }

        protected override void OnEnable() => base.OnEnable();

        protected override void OnDidApplyAnimationProperties() => base.OnDidApplyAnimationProperties();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public virtual float value { get => m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; set => Set(value, true); }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        /// <summary>
        /// Only stores and reports the value; no fill or handle moves. Unity's Slider updates those
        /// on each change.
        /// </summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            float clamped = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) clamped = (float)Math.Round(clamped);
            if (m_Value == clamped) return;
            m_Value = clamped;
            if (sendCallback) m_OnValueChanged.Invoke(clamped);
        }

        protected override void OnDidApplyAnimationProperties() => base.OnDidApplyAnimationProperties();
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public float value { get => m_Value; set { value = Mathf.Clamp01(value); if (m_Value == value) return; m_Value = value; m_OnValueChanged.Invoke(value); } }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        protected override void OnDidApplyAnimationProperties() => base.OnDidApplyAnimationProperties();
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData() { }
            public OptionData(string text) => m_Text = text;
            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool notify)
        {
            input = Mathf.Clamp(input, 0, Math.Max(0, m_Options.Count - 1));
            if (m_Value == input) { RefreshShownValue(); return; }
            m_Value = input;
            RefreshShownValue();
            if (notify) m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Options.Count > 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }

        public void AddOptions(List<string> options)
        {
            m_Options.AddRange(options.Select(o => new OptionData(o)));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Empty, so no option list opens on click, unlike Unity's Dropdown.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == value) return;
                // The string is stored as given. Unity first applies the character limit and the
                // content and line types.
                m_Text = value ?? "";
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        protected override void DoStateTransition(SelectionState state, bool instant) => base.DoStateTransition(state, instant);
    }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        [SerializeField] int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get => m_IgnoreLayout; set { m_IgnoreLayout = value; SetDirty(); } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get => m_MinWidth; set { m_MinWidth = value; SetDirty(); } }
        public virtual float minHeight { get => m_MinHeight; set { m_MinHeight = value; SetDirty(); } }
        public virtual float preferredWidth { get => m_PreferredWidth; set { m_PreferredWidth = value; SetDirty(); } }
        public virtual float preferredHeight { get => m_PreferredHeight; set { m_PreferredHeight = value; SetDirty(); } }
        public virtual float flexibleWidth { get => m_FlexibleWidth; set { m_FlexibleWidth = value; SetDirty(); } }
        public virtual float flexibleHeight { get => m_FlexibleHeight; set { m_FlexibleHeight = value; SetDirty(); } }
        public virtual int layoutPriority { get => m_LayoutPriority; set { m_LayoutPriority = value; SetDirty(); } }

        protected override void OnEnable() { base.OnEnable(); SetDirty(); }
        protected override void OnDisable() { SetDirty(); base.OnDisable(); }

        void SetDirty()
        {
            if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }

    /// <summary>Lays out its active children that do not ignore layout; subclasses place them.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        protected DrivenRectTransformTracker m_Tracker;
        readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

        public RectOffset padding { get => m_Padding; set => SetProperty(ref m_Padding, value); }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform child in rectTransform)
            {
                if (!(child is RectTransform rect) || !child.gameObject.activeInHierarchy) continue;
                if (child.GetComponents<ILayoutIgnorer>().Any(i => (!(i is Behaviour b) || b.isActiveAndEnabled) && i.ignoreLayout)) continue;
                m_RectChildren.Add(rect);
            }
            m_Tracker.Clear();
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        public virtual float minWidth => GetTotalMinSize(0);
        public virtual float preferredWidth => GetTotalPreferredSize(0);
        public virtual float flexibleWidth => GetTotalFlexibleSize(0);
        public virtual float minHeight => GetTotalMinSize(1);
        public virtual float preferredHeight => GetTotalPreferredSize(1);
        public virtual float flexibleHeight => GetTotalFlexibleSize(1);
        public virtual int layoutPriority => 0;

        protected float GetTotalMinSize(int axis) => m_TotalMinSize[axis];
        protected float GetTotalPreferredSize(int axis) => m_TotalPreferredSize[axis];
        protected float GetTotalFlexibleSize(int axis) => m_TotalFlexibleSize[axis];

        /// <summary>Places a child from the top left, along one axis, keeping its size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos) => SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);

        /// <summary>Places and sizes a child from the top left, along one axis.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors | (axis == 0
                ? DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.SizeDeltaX
                : DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.SizeDeltaY));
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            var sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            var position = rect.anchoredPosition;
            position[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1 - rect.pivot[axis]);
            rect.anchoredPosition = position;
        }

        protected bool isRootLayoutGroup => !(transform.parent != null && transform.parent.GetComponent<ILayoutGroup>() is Behaviour b && b.isActiveAndEnabled);

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties() => SetDirty();

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (isRootLayoutGroup) SetDirty();
        }

        protected virtual void OnTransformChildrenChanged() => SetDirty();

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return;
            currentValue = newValue;
            SetDirty();
        }

        protected void SetDirty()
        {
            // While a layout pass runs, MarkLayout drops this request. Unity's LayoutGroup defers
            // it to the next frame instead.
            if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] float m_ScaleFactor = 1;

        public float scaleFactor
        {
            get => m_ScaleFactor;
            set
            {
                m_ScaleFactor = Mathf.Max(0.01f, value);
                var canvas = GetComponent<Canvas>();
                if (canvas != null) canvas.scaleFactor = m_ScaleFactor;
            }
        }
    }

    /// <summary>
    /// Empty, so nothing hit-tests graphics here. Unity's GraphicRaycaster finds the graphics under
    /// a pointer for the event system.
    /// </summary>
    public class GraphicRaycaster : UIBehaviour { }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) => CanvasUpdate.MarkLayout(rect);

    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        public static float GetFlexibleSize(RectTransform rect, int axis) => axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);

        public static float GetMinWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.minWidth, 0);
        public static float GetPreferredWidth(RectTransform rect) => Mathf.Max(GetLayoutProperty(rect, e => e.minWidth, 0), GetLayoutProperty(rect, e => e.preferredWidth, 0));
        public static float GetFlexibleWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.flexibleWidth, 0);
        public static float GetMinHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.minHeight, 0);
        public static float GetPreferredHeight(RectTransform rect) => Mathf.Max(GetLayoutProperty(rect, e => e.minHeight, 0), GetLayoutProperty(rect, e => e.preferredHeight, 0));
        public static float GetFlexibleHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.flexibleHeight, 0);

        /// <summary>The value of the enabled layout element of highest priority that sets it (not negative); the largest among equals.</summary>
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0;
            float value = defaultValue;
            int priority = int.MinValue;
            foreach (var element in rect.GetComponents<ILayoutElement>())
            {
                if (element is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = property(element);
                if (v < 0) continue;
                if (element.layoutPriority > priority)
                {
                    value = v;
                    priority = element.layoutPriority;
                }
                else if (element.layoutPriority == priority && v > value)
                {
                    value = v;
                }
            }
            return value;
        }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>What was marked dirty during the frame, rebuilt at its end: layouts, then graphics.</summary>
    static class CanvasUpdate
    {
        static readonly List<RectTransform> s_Layouts = new List<RectTransform>();
        static readonly List<Graphic> s_Graphics = new List<Graphic>();
        static bool s_RebuildingLayout;

        static bool IsController(Component c) => c is ILayoutController && (!(c is Behaviour b) || b.isActiveAndEnabled);

        internal static void MarkLayout(RectTransform rect)
        {
            if (rect == null || s_RebuildingLayout) return;
            // The root is the topmost rect above whose parents all hold an enabled layout group.
            var root = rect;
            while (root.parent is RectTransform parent && parent.GetComponents<Component>().Any(c => c is ILayoutGroup && IsController(c)))
            {
                root = parent;
            }
            if (!s_Layouts.Contains(root)) s_Layouts.Add(root);
        }

        internal static void MarkGraphic(Graphic graphic)
        {
            if (!s_Graphics.Contains(graphic)) s_Graphics.Add(graphic);
        }

        internal static void Rebuild()
        {
            var layouts = s_Layouts.ToArray();
            s_Layouts.Clear();
            foreach (var root in layouts.OrderBy(Depth))
            {
                if (root && root.gameObject.activeInHierarchy) RebuildLayout(root);
            }
            var graphics = s_Graphics.ToArray();
            s_Graphics.Clear();
            foreach (var graphic in graphics)
            {
                if (graphic && graphic.IsActive()) graphic.Rebuild();
            }
        }

        static int Depth(Transform t) => t.parent == null ? 0 : 1 + Depth(t.parent);

        /// <summary>
        /// The layout pass: element sizes bottom-up and controllers top-down, horizontally and then
        /// vertically. A rect with no layout component is skipped with all below it.
        /// </summary>
        internal static void RebuildLayout(RectTransform root)
        {
            s_RebuildingLayout = true;
            try
            {
                Calculate(root, e => e.CalculateLayoutInputHorizontal());
                Control(root, c => c.SetLayoutHorizontal());
                Calculate(root, e => e.CalculateLayoutInputVertical());
                Control(root, c => c.SetLayoutVertical());
            }
            finally
            {
                s_RebuildingLayout = false;
            }
        }

        static void Calculate(RectTransform rect, Action<ILayoutElement> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            var elements = rect.GetComponents<Component>().Where(c => c is ILayoutElement && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<ILayoutElement>().ToList();
            if (elements.Count == 0 && rect.GetComponent<ILayoutGroup>() == null) return;
            foreach (Transform child in rect) Calculate(child as RectTransform, action);
            foreach (var element in elements) Invoke(() => action(element), element);
        }

        static void Control(RectTransform rect, Action<ILayoutController> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy) return;
            var controllers = rect.GetComponents<Component>().Where(IsController).Cast<ILayoutController>().ToList();
            if (controllers.Count == 0) return;
            foreach (var controller in controllers.Where(c => c is ILayoutSelfController)) Invoke(() => action(controller), controller);
            foreach (var controller in controllers.Where(c => !(c is ILayoutSelfController))) Invoke(() => action(controller), controller);
            foreach (Transform child in rect) Control(child as RectTransform, action);
        }

        static void Invoke(Action action, object target)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
            }
        }
    }
}

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    }

    public abstract class InputControl<TValue>
    {
        public abstract TValue ReadValue();
    }

    public abstract class InputDevice { }

    public class Pointer : InputDevice
    {
        /// <summary>
        /// Always reads the centre of the screen, whatever the mouse does.
        /// </summary>
        public Controls.Vector2Control position { get; } = new Controls.Vector2Control(() => new Vector2(Screen.width / 2f, Screen.height / 2f));
    }

    public class Mouse : Pointer
    {
        public static Mouse current { get; } = new Mouse();
    }

    /// <summary>The keys typed at the console: a key's name pressed for one frame.</summary>
    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; } = new Keyboard();

        readonly Dictionary<Key, Controls.KeyControl> m_Keys = new Dictionary<Key, Controls.KeyControl>();

        public Controls.KeyControl this[Key key] => m_Keys.TryGetValue(key, out var control) ? control : m_Keys[key] = new Controls.KeyControl(key);

        public Controls.KeyControl hKey => this[Key.H];
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl<float>
    {
        readonly Func<bool> m_Pressed;
        internal ButtonControl(Func<bool> pressed) => m_Pressed = pressed;
        public bool wasPressedThisFrame => m_Pressed();
        public override float ReadValue() => m_Pressed() ? 1 : 0;
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; }

        /// <summary>
        /// Maps the Key to the KeyCode of the same name and checks it with Input.GetKeyDown. It
        /// therefore reads pressed only on the frame the key goes down, even through ReadValue,
        /// which the Input System keeps at 1 while a key is held. Keys named differently in
        /// KeyCode, such as Enter (Return), Digit1 (Alpha1), LeftCtrl (LeftControl) or Numpad0
        /// (Keypad0), never read as pressed.
        /// </summary>
        internal KeyControl(Key key) : base(() => Enum.TryParse(key.ToString(), out KeyCode code) && Input.GetKeyDown(code)) => keyCode = key;
    }

    public class Vector2Control : InputControl<Vector2>
    {
        readonly Func<Vector2> m_Value;
        internal Vector2Control(Func<Vector2> value) => m_Value = value;
        public override Vector2 ReadValue() => m_Value();
    }
}

namespace TMPro
{
    /// <summary>Text drawn like UnityEngine.UI.Text.</summary>
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        [UnityEngine.SerializeField] protected string m_text = "";
        /// <summary>
        /// No glyphs are meshed: the graphic draws the base quad over the whole rect in its colour.
        /// TextMesh Pro builds a quad for each character.
        /// </summary>
        public virtual string text { get => m_text; set { if (m_text == value) return; m_text = value; SetVerticesDirty(); } }
    }

}

namespace Unity.Mathematics
{
    [Serializable]
    public struct double2
    {
        public double x;
        public double y;

        public double2(double x, double y) { this.x = x; this.y = y; }

        public static double2 operator *(double2 a, double b) => new double2(a.x * b, a.y * b);
        public static double2 operator /(double2 a, double b) => new double2(a.x / b, a.y / b);
        public static double2 operator +(double2 a, double2 b) => new double2(a.x + b.x, a.y + b.y);
        public static double2 operator -(double2 a, double2 b) => new double2(a.x - b.x, a.y - b.y);
    }
}
