namespace MMO.Common.Operations
{
    /// <summary>
    /// Weapon state.
    /// </summary>
    public enum EWeaponState
    {
        READY,
        SHOOTING,
        COOLDOWN,
        RELOAD
    }

    /// <summary>
    /// Vehicle part an upgrade raises, one per upgrade column of an item.
    /// </summary>
    public enum EUpgradeType
    {
    }

    public enum EChatMessageType
    {
    }

    /// <summary>
    /// Kind of outside id an account is linked to.
    /// </summary>
    public enum EAccSynchType
    {
        GOOGLE_PLAY_ID
    }
}
