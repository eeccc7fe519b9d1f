using UnityEngine;



namespace Valvalix.Unity.UI
{
    /// <summary>
    /// Allows you to move a window forward and make it seem actively focused within a user-interface
    /// when you are clicking on it. This object could be a panel, window, a picture element, or anything that
    /// lives within a canvas, you are responsible for providing a reference to the higherarchical parent.
    /// </summary>
    public interface IStackable
    {
        /// <summary>
        /// Moves this element forward within its canvas so it appears focused.
        /// </summary>
        void BringToTop();
    }

}
