namespace MMO.Common
{
    /// <summary>
    /// State of a world item, replicated as a byte; Alive and LIVE are Active, Disconnected is
    /// Deactivated.
    /// </summary>
    public enum EItemStates : byte
    {
        Active,
        Alive = Active,
        LIVE = Active,
        Deactivated,
        Disconnected = Deactivated,
        Dead
    }
}
