using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Player settings kept on the device in PlayerPrefs: the weapon per slot type, the mech and
    /// its colours, and the reception access token. Loaded on first use; Save writes them back.
    /// </summary>
    public class LocalStorage
    {
        public static readonly Color DEF_PRIMARY = new Color(0.85f, 0.85f, 0.85f, 1.0f);
        public static readonly Color DEF_SECONDARY = new Color(0.25f, 0.25f, 0.25f, 1.0f);
        public const int DEF_VEHICLE = 0;

        private static LocalStorage s_instance;

        /// <summary>
        /// Weapon DB id per slot type, indexed by (int)ESlotType; -1 means the default weapon.
        /// </summary>
        public int[] m_mechSlots;
        public Color m_primaryColor;
        public Color m_secondaryColor;
        public int m_selectedMech;
        /// <summary>
        /// Empty until the reception server has given the account's token.
        /// </summary>
        public string m_accessToken;

        public static LocalStorage Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new LocalStorage();
                    s_instance.Load();
                }
                return s_instance;
            }
        }

        private void Load()
        {
            m_mechSlots = new int[Enum.GetValues(typeof(Weapon.ESlotType)).Length];
            for (int i = 0; i < m_mechSlots.Length; ++i)
            {
                m_mechSlots[i] = PlayerPrefs.GetInt("mech_slot" + i, -1);
            }
            m_primaryColor = LoadColor("primary_color", DEF_PRIMARY);
            m_secondaryColor = LoadColor("secondary_color", DEF_SECONDARY);
            m_selectedMech = PlayerPrefs.GetInt("selected_mech", DEF_VEHICLE);
            m_accessToken = PlayerPrefs.GetString("access_token", string.Empty);
        }

        public void Save()
        {
            for (int i = 0; i < m_mechSlots.Length; ++i)
            {
                PlayerPrefs.SetInt("mech_slot" + i, m_mechSlots[i]);
            }
            SaveColor("primary_color", m_primaryColor);
            SaveColor("secondary_color", m_secondaryColor);
            PlayerPrefs.SetInt("selected_mech", m_selectedMech);
            PlayerPrefs.SetString("access_token", m_accessToken);
            PlayerPrefs.Save();
        }

        static Color LoadColor(string strKey, Color def)
        {
            return new Color(PlayerPrefs.GetFloat(strKey + "_r", def.r), PlayerPrefs.GetFloat(strKey + "_g", def.g),
                PlayerPrefs.GetFloat(strKey + "_b", def.b), PlayerPrefs.GetFloat(strKey + "_a", def.a));
        }

        static void SaveColor(string strKey, Color c)
        {
            PlayerPrefs.SetFloat(strKey + "_r", c.r);
            PlayerPrefs.SetFloat(strKey + "_g", c.g);
            PlayerPrefs.SetFloat(strKey + "_b", c.b);
            PlayerPrefs.SetFloat(strKey + "_a", c.a);
        }
    }
}
