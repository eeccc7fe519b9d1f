/*
 * Swaps a panel's look in one call: SetSprites copies the fill, stroke and shadow sprites from a
 * sprite set onto the matching Image held in m_Images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Valvalix.Unity.UI
{
    [AddComponentMenu("Valvalix/UI/Panel")]
    public class Box : MonoBehaviour
    {
        [SerializeField]
        private BoxData<Image> m_Images;
        public BoxData<Image> images => m_Images;

        public void SetSprites(BoxData<Sprite> sprites)
        {
            m_Images.fill.sprite = sprites.fill;
            m_Images.stroke.sprite = sprites.stroke;
            m_Images.shadow.sprite = sprites.shadow;
        }
    }
}
