namespace MMO.Client.Unity
{
    /// <summary>
    /// Names of item properties that client and server both spell.
    /// </summary>
    public static class ItemPropertiesName
    {
        public const string Name = "name";
        /// <summary>
        /// Prefix of the weapon id of one slot: "weapon." followed by the slot number.
        /// </summary>
        public const string Weapon = "weapon.";
    }
}
