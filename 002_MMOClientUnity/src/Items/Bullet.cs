namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// A bullet the server cast from one weapon slot of an item.
    /// </summary>
    public class Bullet
    {
        /// <summary>
        /// Slot of the weapon that fired; negative when no slot did.
        /// </summary>
        public int SlotId { get; set; }
    }
}
