/*
 * Segment hit test that ignores the given objects by moving them and their children to layer 31
 * for one Physics.Raycast, whose mask excludes that layer, and then gives their recorded layers
 * back.
 */
using UnityEngine;

namespace Utils
{
    public class Raycast
    {
        public const int IgnoredLayerId = 31;
        public const int IgnoredMask = ~(1 << IgnoredLayerId);
        
        public static bool Cast(Vector3 vFrom, Vector3 vTo, out RaycastHit hitInfo, Transform ignoreObject)
        {
            return Cast(vFrom, vTo, out hitInfo, new[] {ignoreObject});
        }

        public static bool Cast(Vector3 vFrom, Vector3 vTo, out RaycastHit hitInfo, Transform[] ignoreObjects)
        {
            LayersInfo origLayers = new LayersInfo();
            foreach (var v in ignoreObjects)
            {
                Layers.CollectLayersInfo(v, origLayers);
                Layers.SetLayerReqursive(v, IgnoredLayerId);
            }


            bool bCollide = false;
            
            // The cast is limited to the segment's own length, so nothing beyond vTo is hit: from
            // (0,0,0) to (0,0,5) it casts along (0,0,1) for 5 units.
            Vector3 dir = vTo - vFrom;
            bCollide = Physics.Raycast(vFrom, dir.normalized, out hitInfo, dir.magnitude, IgnoredMask);

            foreach (var v in ignoreObjects)
                Layers.SetLayerReqursive(v, origLayers);

            return bCollide;
        }

    }

}
