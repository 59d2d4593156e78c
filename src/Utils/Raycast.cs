/*
 * Casts a ray between two points while skipping the given objects. It saves the layers of every
 * ignored object's whole hierarchy and moves them all to layer 31. It then casts with a mask that
 * excludes that layer and restores the saved layers.
 */
using UnityEngine;

namespace Utils
{
    public class Raycast
    {
        public const int IgnoredLayerId = 31;
        /// <summary>
        /// Every bit is set except bit 31, so the cast can hit every layer but the ignored one.
        /// </summary>
        public const int IgnoredMask = ~(1 << IgnoredLayerId);

        public static bool Cast(Vector3 vFrom, Vector3 vTo, out RaycastHit hitInfo, Transform ignoreObject)
        {
            return Cast(vFrom, vTo, out hitInfo, new Transform[] { ignoreObject });
        }

        public static bool Cast(Vector3 vFrom, Vector3 vTo, out RaycastHit hitInfo, Transform[] ignoreObjects)
        {
            LayersInfo ignoredObjectPrevLayers = new LayersInfo();
            foreach (Transform ignoredObject in ignoreObjects)
            {
                Layers.CollectLayersInfo(ignoredObject, ignoredObjectPrevLayers);
            }
            foreach (Transform ignoredObject in ignoreObjects)
            {
                Layers.SetLayerReqursive(ignoredObject, IgnoredLayerId);
            }
            Vector3 vDir = vTo - vFrom;
            
            // Distance is limited to the segment length, so hits beyond vTo are not reported.
            bool bRetVal = Physics.Raycast(vFrom, vDir.normalized, out hitInfo, vDir.magnitude, IgnoredMask);

            foreach (Transform ignoredObject in ignoreObjects)
            {
                Layers.SetLayerReqursive(ignoredObject, ignoredObjectPrevLayers);
            }

            return bRetVal;
        }
    }
}
