/*
 * Pairs one weapon table record with an automatic-use flag that stays false unless set.
 */
namespace StaticData.Bonuses
{
    public class Bonus
    {
        public bool m_bAutoUse = false;
        public weapon m_recordWeapon;
    }
}
