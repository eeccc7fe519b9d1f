namespace Valvalix.Unity.Graphing.UI
{
    public abstract partial class GraphMarkup
    {
        /// <summary>
        /// Every redraw may bring a new line pattern, so it marks the texture to be checked in
        /// Update; a markup whose area comes from another redraws with it.
        /// </summary>
        private void RegisterOnSetDirtyCallbacks()
        {
            onSetDirty -= SetTextureDirty;
            onSetDirty += SetTextureDirty;
            if (m_AreaSource.value is IMarkup source && !ReferenceEquals(source, this))
            {
                source.onSetDirty -= SetVerticesDirty;
                source.onSetDirty += SetVerticesDirty;
            }
        }

        private void SetTextureDirty() => m_TextureIsDirty = true;
    }
}
