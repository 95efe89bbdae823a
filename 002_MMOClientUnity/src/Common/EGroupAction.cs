namespace MMO.Common
{
    /// <summary>
    /// Group commands a member sends; START needs the leader and at least one ready member.
    /// </summary>
    public enum EGroupAction
    {
        START_NOT_READ,
        START_READ,
        START
    }
}
