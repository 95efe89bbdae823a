using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// The layers of a set of objects, recorded so they can be put back.
    /// </summary>
    public class LayersInfo
    {
        public Dictionary<GameObject, int> m_layers = new Dictionary<GameObject, int>();
    }

    /// <summary>
    /// Moves whole object trees between layers, for example to hide them from a raycast.
    /// </summary>
    public static class Layers
    {
        /// <summary>
        /// Records the layer of root and every child; an object already recorded keeps its first
        /// layer, so a tree listed twice is still restored to its original layers.
        /// </summary>
        public static void CollectLayersInfo(Transform root, LayersInfo info)
        {
            if (!info.m_layers.ContainsKey(root.gameObject))
            {
                info.m_layers.Add(root.gameObject, root.gameObject.layer);
            }
            for (int i = 0; i < root.childCount; ++i)
            {
                CollectLayersInfo(root.GetChild(i), info);
            }
        }

        public static void SetLayerReqursive(Transform root, int layer)
        {
            root.gameObject.layer = layer;
            for (int i = 0; i < root.childCount; ++i)
            {
                SetLayerReqursive(root.GetChild(i), layer);
            }
        }

        /// <summary>
        /// Puts back the recorded layers; objects not recorded are left as they are.
        /// </summary>
        public static void SetLayerReqursive(Transform root, LayersInfo info)
        {
            int iLayer;
            if (info.m_layers.TryGetValue(root.gameObject, out iLayer))
            {
                root.gameObject.layer = iLayer;
            }
            for (int i = 0; i < root.childCount; ++i)
            {
                SetLayerReqursive(root.GetChild(i), info);
            }
        }
    }
}
