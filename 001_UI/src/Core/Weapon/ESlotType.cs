namespace Core.Weapon
{
    /// <summary>
    /// Where on the mech a weapon sits; the value is sent to the server and indexes the item's
    /// weapons and LocalStorage.m_mechSlots. The top slots take alt weapons.
    /// </summary>
    public enum ESlotType
    {
        BOTTOM_LEFT = 0,
        BOTTOM_RIGHT = 1,
        TOP_LEFT = 2,
        TOP_RIGHT = 3
    }
}
