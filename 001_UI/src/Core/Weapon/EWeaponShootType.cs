namespace Core.Weapon
{
    /// <summary>
    /// BULLET weapons send TryAttack and the server casts the bullets; RAY weapons trace their
    /// beam locally and report the item hit.
    /// </summary>
    public enum EWeaponShootType
    {
        BULLET = 0,
        RAY = 1
    }
}
