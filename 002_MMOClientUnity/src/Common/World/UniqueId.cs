using UnityEngine;

namespace MMO.Common.World
{
    /// <summary>
    /// The id of a scene object, set in the level; client and server name the object by it.
    /// </summary>
    public class UniqueId : MonoBehaviour
    {
        /// <summary>
        /// Highest id seen so far, so a rebuilt id is new.
        /// </summary>
        private static int s_iLastId;

        public int id = -1;

        private void Awake()
        {
            if (id > s_iLastId) s_iLastId = id;
        }

        /// <summary>
        /// Gives this object a new id, above every id seen so far.
        /// </summary>
        public void RebuildId()
        {
            id = ++s_iLastId;
        }
    }
}
