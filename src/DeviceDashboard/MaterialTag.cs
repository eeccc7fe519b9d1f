/*
 * Marks a renderer to receive a material from a MaterialSet, chosen by matching its key, either as
 * the renderer's single shared material or into one submesh slot.
 */
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [AddComponentMenu("Valvalix/Material Tag")]
    [RequireComponent(typeof(Renderer))]
    public class MaterialTag : MonoBehaviour
    {
        public MaterialSetKey key;
        public bool submesh;
        public int submeshIndex;

        public void Apply(MaterialSet set)
        {
            foreach (var pair in set.pairs) {
                // Every matching pair is applied in list order, so if a set holds the same key
                // twice, the last entry's material is the one that stays.
                if (pair.key == key) {
                    try {
                        var material = GetComponent<Renderer>();
                        if (submesh) {
                            // The whole array is assigned back so the renderer takes the changed
                            // slot; an index outside the array throws, and the exception is logged
                            // below.
                            var materials = material.sharedMaterials;
                            materials[submeshIndex] = pair.material;
                            material.sharedMaterials = materials;
                        }
                        else
                            material.sharedMaterial = pair.material;
                    }
                    catch (System.Exception e) {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
