namespace MMO.Client.Unity.GameStates
{
    /// <summary>
    /// Where the game connection is: not connected, connecting, entering the world, in it.
    /// </summary>
    public enum GameState
    {
        Disconnected,
        Connecting,
        EnteringWorld,
        InWorld
    }
}
