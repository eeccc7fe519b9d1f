/*
 * Empty asset whose only role is identity: tags and set entries match when they refer to the same
 * key asset.
 */
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [CreateAssetMenu(fileName = "new MaterialSetKey.asset",
        menuName = "Valvalix/Material Set Key")]
    public class MaterialSetKey : ScriptableObject { }
}
