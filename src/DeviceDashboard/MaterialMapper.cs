/*
 * Applies a MaterialSet to every MaterialTag on this object and below it, so one call restyles a
 * whole hierarchy of renderers.
 */
using UnityEngine;

namespace Valvalix.DeviceDashboard
{
    [AddComponentMenu("Valvalix/Material Mapper")]
    public class MaterialMapper : MonoBehaviour
    {
        public void Apply(MaterialSet set)
        {
            if (!set)
                Debug.LogError("Cannot apply a null set.");

            var subjects = GetComponentsInChildren<MaterialTag>();
            // Each tag runs in its own try block, so an exception from one is logged and the
            // remaining tags still receive the set.
            foreach (var subject in subjects) {
                try {
                    subject.Apply(set);
                }
                catch (System.Exception e) {
                    Debug.LogException(e);
                }
            }
        }
    }
}
