using UnityEngine;

namespace MMO.Client.Unity.Utils
{
    /// <summary>
    /// A pooled effect instance: it hides itself at m_freeTime, and the pool may then reuse it
    /// for the same prefab.
    /// </summary>
    public class ObjectInPool : MonoBehaviour
    {
        public Transform m_prefab;
        /// <summary>
        /// Time.time when the instance is free again.
        /// </summary>
        public float m_freeTime;

        private void Update()
        {
            if (Time.time >= m_freeTime)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
