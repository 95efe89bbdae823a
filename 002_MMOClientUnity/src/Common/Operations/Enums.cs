namespace MMO.Common.Operations
{
    /// <summary>
    /// Weapon state; Normal is READY and Reloading is RELOAD.
    /// </summary>
    public enum EWeaponState
    {
        READY,
        SHOOTING,
        COOLDOWN,
        RELOAD,
        Normal = READY,
        Reloading = RELOAD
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
