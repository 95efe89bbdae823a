using Core;
using Core.Weapon;
using LevelObjects;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MechSetup
{
    /// <summary>
    /// Hangar slot button for one slot type of the mech (the tank's mount point is
    /// Core.Weapon.WeaponSlot). It keeps the weapon chosen for the slot in
    /// LocalStorage.m_mechSlots, shows its icon and mounts its view on the previewed mech. The
    /// button is wired to SetupWeapons.OnPressChangeSlot with this slot.
    /// </summary>
    public class WeaponSlot : MonoBehaviour
    {
        public ESlotType m_slotType;
        public bool m_isAlt;
        public Image m_icon;

        SetupWeapons m_owner;
        WeaponView m_view;

        public int WeaponDbId { get; private set; }

        /// <summary>
        /// Called by SetupWeapons after each new preview mech. An unset or stale stored weapon, or
        /// one of the other alt kind, is replaced by the first factory weapon that fits the slot.
        /// </summary>
        public void Init(SetupWeapons owner)
        {
            m_owner = owner;
            int iWeaponDbId = LocalStorage.Instance.m_mechSlots[(int)m_slotType];
            if (iWeaponDbId < 0 || !StaticDb.Instance.weapon.ContainsKey(iWeaponDbId) || StaticDb.Instance.weapon[iWeaponDbId].is_alt.Value != m_isAlt)
            {
                for (iWeaponDbId = 0; iWeaponDbId < Factory.Instance.m_weapons.Length; iWeaponDbId++)
                {
                    if (Factory.Instance.m_weapons[iWeaponDbId] != null && StaticDb.Instance.weapon[iWeaponDbId].is_alt.Value == m_isAlt)
                    {
                        break;
                    }
                }
            }
            SetWeapon(iWeaponDbId);
        }

        /// <summary>
        /// Makes the weapon the slot's choice and replaces the view on the mech's mount point of
        /// this slot type, painted with the hangar's colour material.
        /// </summary>
        public void SetWeapon(int iWeaponDbId)
        {
            WeaponDbId = iWeaponDbId;
            LocalStorage.Instance.m_mechSlots[(int)m_slotType] = iWeaponDbId;
            LocalStorage.Instance.Save();
            WeaponController weapon = Factory.Instance.m_weapons[iWeaponDbId];
            m_icon.sprite = weapon.m_icon;

            if (m_view != null)
            {
                Destroy(m_view.gameObject);
            }
            Core.Weapon.WeaponSlot mount = m_owner.Mech.GetWeaponSlot((int)m_slotType);
            if (mount != null)
            {
                m_view = Instantiate(weapon.m_viewPref, mount.transform);
                m_view.transform.localPosition = Vector3.zero;
                m_view.transform.localRotation = Quaternion.identity;
                foreach (Renderer r in m_view.GetComponentsInChildren<MeshRenderer>())
                {
                    r.material = m_owner.MechMaterial;
                }
            }
        }
    }
}
