/*
 * Stores a git revision hash and name as serialized strings and exposes them read-only, for
 * example to the build metadata injector.
 */
using UnityEngine;

namespace Valvalix.Unity
{
    [CreateAssetMenu (fileName = "new BuildMetadata.asset", menuName = "Valvalix/Build Metadata", order = Defines.CREATE_ASSET_ORDER)]
    public class BuildMetadataAsset : ScriptableObject
    {
        [SerializeField]
        string m_GitRevSha;
        
        [SerializeField]
        string m_GitRevName;

        public string gitRevSha => m_GitRevSha;
        public string gitRevName => m_GitRevName;
    }
}
