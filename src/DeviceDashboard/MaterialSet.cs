/*
 * Asset holding a list of key-to-material mappings, which MaterialTag components search by key
 * when a MaterialMapper applies the set.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [CreateAssetMenu(fileName = "new MaterialSet.asset",
        menuName = "Valvalix/Material Set")]
    public class MaterialSet : ScriptableObject
    {
        public List<MaterialMapping> pairs = new List<MaterialMapping>();
    }
}
