namespace Core
{
    /// <summary>
    /// Where the game server is: its address (host:port) and the Photon application name.
    /// </summary>
    public class GameSettings
    {
        public string ServerAddress { get; set; }
        public string ApplicationName { get; set; }
    }
}
