namespace MMO.Common
{
    /// <summary>
    /// State of a world item, replicated as a byte.
    /// </summary>
    public enum EItemStates : byte
    {
        Active,
        Deactivated,
        Dead
    }
}
