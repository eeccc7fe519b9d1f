using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Valvalix.Unity.UI
{
  [ExecuteInEditMode]
  [RequireComponent(typeof(Graphic))]
  public class GraphicBlendMode : UIBehaviour, ISerializationCallbackReceiver
  {
    [SerializeField, HideInInspector]
    Material m_NormalMaterial   = null;

    [SerializeField, HideInInspector]
    Material m_MultiplyMaterial = null;

    [SerializeField, HideInInspector]
    Material m_AddMaterial      = null;

    [SerializeField, HideInInspector]
    Material m_SubtractMaterial = null;

    [SerializeField, HideInInspector]
    Graphic  m_Graphic          = null;

    [SerializeField]
    BlendMode  m_BlendMode      = 0;

    bool       m_IsDirty        = false;

    protected override void Awake()
    {
      m_Graphic = m_Graphic ? m_Graphic : GetComponent<Graphic>();
    }

    public void SetBlendMode(BlendMode blendMode)
    {
      m_BlendMode = blendMode;
      ApplyBlendMode();
    }

    public void ApplyBlendMode()
    {
      switch(m_BlendMode)
      {
        case BlendMode.Normal:
          m_Graphic.material = m_NormalMaterial;
          break;
        case BlendMode.Multiply:
          m_Graphic.material = m_MultiplyMaterial;
          break;
        case BlendMode.Add:
          m_Graphic.material = m_AddMaterial;
          break;
        case BlendMode.Subtract:
          m_Graphic.material = m_SubtractMaterial;
          break;
      }
    }

    #region BEHAVIOUR

    void Update()
    {
      if(m_IsDirty)
      {
        ApplyBlendMode();
        m_IsDirty = false;
      }
    }

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
    }

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
      m_IsDirty = true;
    }

    #endregion
  }
}
