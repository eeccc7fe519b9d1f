/*
 * An asset, created from the Create menu, that holds one fill, stroke and shadow sprite set.
 */
using UnityEngine;

namespace Valvalix.Unity.UI
{
    [CreateAssetMenu(fileName = "new BoxSpriteSet.asset", menuName = "Valvalix/Box Sprite Set", order = Defines.CREATE_ASSET_ORDER)]
    public class BoxSprites : ScriptableObject
    {
        [SerializeField]
        private BoxData<Sprite> m_Sprites;
        public BoxData<Sprite> sprites => m_Sprites;
    }
}
