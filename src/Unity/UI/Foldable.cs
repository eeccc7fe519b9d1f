/*
 * Swaps a UI element between a content object and a thumbnail object: folding deactivates the
 * content and activates the thumbnail, and unfolding does the reverse. The folded state is read
 * only from whether the content's GameObject is inactive, so the thumbnail's state is never
 * checked. A call made in the wrong state, or with either reference unassigned, logs an error and
 * changes nothing. ToggleFolded hands the choice to FoldableExtensions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Valvalix.Unity.UI
{
  [DisallowMultipleComponent]
  [RequireComponent(typeof(RectTransform))]
  public class Foldable : UIBehaviour, IFoldable
  {
    [SerializeField]
    RectTransform m_Content   = null;

    [SerializeField]
    RectTransform m_Thumbnail = null;

    public bool isFolded
    {
      // With no content assigned, the null-conditional yields null, which does not equal false, so
      // the component reports itself unfolded.
      get { return m_Content?.gameObject.activeSelf == false; }
    }

    public void Fold()
    {
      if(isFolded == false)
      {
        if(m_Content == null)
        {
          Debug.LogError($"{nameof(Foldable)} has no content object assigned.", this);
        }
        else if(m_Thumbnail == null)
        {
          Debug.LogError($"{nameof(Foldable)} has no thumbnail object assigned.", this);
        }
        else
        {
          m_Content.gameObject.SetActive(false);
          m_Thumbnail.gameObject.SetActive(true);
        }
      }
      else
      {
        Debug.LogError("Already folded.", this);
      }
    }

    public void Unfold()
    {
      // Because missing content reads as unfolded, calling Unfold without content logs "Already
      // unfolded." instead of the missing-content error.
      if(isFolded == true)
      {
        if(m_Content == null)
        {
          Debug.LogError($"{nameof(Foldable)} has no content object assigned.", this);
        }
        else if(m_Thumbnail == null)
        {
          Debug.LogError($"{nameof(Foldable)} has no thumbnail object assigned.", this);
        }
        else
        {
          m_Content.gameObject.SetActive(true);
          m_Thumbnail.gameObject.SetActive(false);
        }
      }
      else
      {
        Debug.LogError("Already unfolded.", this);
      }
    }

    public void ToggleFolded()
    {
      FoldableExtensions.ToggleFolded(this);
    }
  }
}
