/*
 * Recursive helpers that read and set the layer of a transform and all its descendants.
 * CollectLayersInfo snapshots each node's layer into a LayersInfo map. The int overload forces one
 * layer on the whole tree, and the LayersInfo overload restores the snapshot.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    public class LayersInfo : Dictionary<Transform, int>
    { }

    public class Layers
    {
        public static void CollectLayersInfo(Transform obj, LayersInfo layersInfo)
        {
            layersInfo[obj] = obj.gameObject.layer;
            foreach (Transform child in obj)
            {
                CollectLayersInfo(child, layersInfo);
            }
        }

        public static void SetLayerReqursive(Transform obj, int iLayerId)
        {
            obj.gameObject.layer = iLayerId;
            foreach (Transform child in obj)
            {
                SetLayerReqursive(child, iLayerId);
            }
        }

        public static void SetLayerReqursive(Transform obj, LayersInfo layersInfo)
        {
            // Every node in the tree must be in the map, or the indexer throws
            // KeyNotFoundException. Collect from the same root first.
            obj.gameObject.layer = layersInfo[obj];
            foreach (Transform child in obj)
            {
                SetLayerReqursive(child, layersInfo);
            }
        }
    }
}
