/*
 * Fills two static bonus lists from weapon records in the shared static database the first time
 * the class is touched. The regular list takes the weapon entries at keys 2, 3, 4, 6, 7, 8, 9, 11
 * and 12. The fixed list holds only key 13. Because the static constructor reads
 * StaticDb.Instance, that database must already be loaded with those weapon entries before
 * anything reads BonusDb.
 */
using System.Collections.Generic;

namespace StaticData.Bonuses
{
    public class BonusDb
    {
        /// <summary>
        /// Public and not readonly, so callers share these lists and can add to, remove from or
        /// replace them after the static constructor fills them.
        /// </summary>
        public static List<Bonus> m_bonuses;
        public static List<Bonus> m_fixedBonuses;


        static BonusDb()
        {
            m_bonuses = new List<Bonus>();
            m_fixedBonuses = new List<Bonus>();

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[2]
            });

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[3]
            });

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[4]
            });

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[6]
            });

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[7]
            });

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[8]
            });

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[9]
            });

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[11]
            });

            m_bonuses.Add(new Bonus()
            {
                m_recordWeapon = StaticDb.Instance.weapon[12]
            });


            // The only fixed entry, and the only one with auto-use on; every regular entry keeps
            // the false default.
            m_fixedBonuses.Add(new Bonus()
            {
                m_bAutoUse = true,
                m_recordWeapon = StaticDb.Instance.weapon[13]
            });
        }
    }
}
