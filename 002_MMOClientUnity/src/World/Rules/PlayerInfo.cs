namespace MMO.Client.Unity.World.Rules
{
    /// <summary>
    /// One player's result at the end of a game.
    /// </summary>
    public class PlayerInfo
    {
        public int AvatarId { get; set; }
        public string Name { get; set; }
        public int Team { get; set; }
        public int Kills { get; set; }
        public int Deads { get; set; }
        public int Xp { get; set; }
        public int Golds { get; set; }
    }
}
