namespace Core.Weapon
{
    /// <summary>
    /// How WeaponView animates firing: a recoil kick back, or spinning barrels.
    /// </summary>
    public enum EWeaponAnimationType
    {
        MOVE_BACK = 0,
        ROTATE = 1
    }
}
