using UnityEngine;

namespace Valvalix.Unity
{
    /// <summary>
    /// Menu and path roots end with a slash so a name can be appended directly; CREATE_ASSET_ORDER
    /// sets where items sit in the Create menu.
    /// </summary>
    public static class Defines
    {
        /// <summary>
        /// Menu item context root ( Add Component > Valvalix )
        /// </summary>
        public const string ADD_COMPONENT_ROOT = "Valvalix/";
        /// <summary>
        /// Create asset context root ( Create > Valvalix )
        /// </summary>
        public const string CREATE_ASSET_ROOT = "Valvalix/";
        /// <summary>
        /// Menu item root ( Tools > Valvalix )
        /// </summary>
        public const string MENU_ITEM_ROOT = "Tools/Valvalix/";
        /// <summary>
        /// Create asset menu order
        /// </summary>
        public const int CREATE_ASSET_ORDER = 200;
        /// <summary>
        /// [DEFAULT-SAVE] path for asset content (ScriptableObjects) created via menu items or <see cref="CreateAssetMenuAttribute"/>
        /// </summary>
        public const string PROJECT_ASSETS_ROOT = "Assets/Valvalix/";
        /// <summary>
        /// [DEFAULT-SAVE] path for predefined asset content created via menu items or <see cref="CreateAssetMenuAttribute"/>
        /// </summary>
        public const string SETTINGS_ASSETS_ROOT = "Assets/Valvalix/";
        /// <summary>
        /// Default path for all custom settings pages
        /// </summary>
        public const string PROJECT_SETTINGS_ROOT = "Project/Valvalix/";
    }
    
    /// <summary>
    /// Coordinate space of a rect
    /// </summary> 
    public enum RectSpace
    {
        /// <summary>
        /// Zero is the default, so an unset field means IMGUI space.
        /// </summary>
        IMGUI = 0,
        Canvas,
        /// <summary>
        /// Texture coordinates: y grows upward, as in Canvas space.
        /// </summary>
        UV,
    }

    public enum RenderLayerOverride
    {
        /// <summary>
        /// Zero is the default, so an unset field applies no override.
        /// </summary>
        None = 0,
        Visible,
        Hidden,
    }
}
