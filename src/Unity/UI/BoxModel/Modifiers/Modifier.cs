/*
 * Base for components that edit an Element's ElementData. On Awake each modifier finds the Element
 * on its object and makes it rescan its modifiers. It marks the element dirty on enable, on
 * disable and when properties change. Modify runs DoModify only while the modifier is alive and
 * active, and subclasses may pass the call on to a parent modifier instead of using their own
 * values.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Valvalix.Unity.UI.BoxModel.Modifiers
{
  [RequireComponent(typeof(Element))]
  [ExecuteInEditMode]
  public abstract class Modifier : UIBehaviour, IModifier
  {
    [SerializeField]
    [Tooltip("Setting a parent will cause this Modifier modifier to inherit its corner values.")]
    protected Modifier m_Parent;

    [SerializeField]
    [HideInInspector]
    protected Element m_Element;

    public Modifier parent
    {
      get => m_Parent;
      set
      {
        m_Parent = value;
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    public Element element => m_Element;

    protected override void OnDestroy()
    {
      base.OnDestroy();

      // If the element has already been destroyed, there is nothing left to rescan.
      if (m_Element.IsDestroyed())
      {
        return;
      }

      m_Element.CheckForModifiers();
    }

    protected override void Awake()
    {
      base.Awake();

      // The element this modifier changes, which then lists it among its modifiers.
      m_Element = GetComponent<Element>();
      m_Element.CheckForModifiers();
    }

    protected override void OnEnable()
    {
      base.OnEnable();

      if (m_Element != null)
      {
        m_Element.SetVerticesDirty();
        m_Element.SetLayoutDirty();
      }
    }

    protected override void OnDisable()
    {
      base.OnDisable();

      m_Element.SetVerticesDirty();
      m_Element.SetLayoutDirty();
    }

    public abstract void DoModify(ref ElementData elementData);

    /// <summary>
    /// The entry point for the element and for child modifiers. DoModify is skipped when this
    /// modifier is destroyed, disabled, or on an inactive object.
    /// </summary>
    public void Modify(ref ElementData elementData)
    {
      if (this.IsDestroyed())
      {
        return;
      }

      if (IsActive())
      {
        DoModify(ref elementData);
      }
    }
  }
}
