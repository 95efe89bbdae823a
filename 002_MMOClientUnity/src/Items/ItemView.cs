using UnityEngine;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// Base of the components that show a world item.
    /// </summary>
    public class ItemView : MonoBehaviour
    {
        public MMO.Client.Unity.Item Item { get; protected set; }
    }
}
