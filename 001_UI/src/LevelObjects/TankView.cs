using Core.Weapon;
using UnityEngine;

namespace LevelObjects
{
    /// <summary>
    /// A tank model: the turret, the weapon mounts, the body renderer and the death effects.
    /// </summary>
    public class TankView : MonoBehaviour
    {
        public Transform m_cannon;
        public WeaponSlot[] m_weaponSlots;
        public Renderer m_bodyRenderer;
        public Transform m_deathEffect;
        public Transform m_deathBerningEffect;
        /// <summary>
        /// The model's own particles (exhaust, dust), switched by EnableParticles.
        /// </summary>
        public ParticleSystem[] m_particles;

        /// <summary>
        /// True while the model is active and in front of the main camera, within its view.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                var cam = Camera.main;
                if (cam == null || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Vector3 vView = cam.WorldToViewportPoint(transform.position);
                return vView.z > 0 && vView.x > -0.1f && vView.x < 1.1f && vView.y > -0.1f && vView.y < 1.1f;
            }
        }

        /// <summary>
        /// The mount of the given slot type; null when the model has none.
        /// </summary>
        public WeaponSlot GetWeaponSlot(int iSlotType)
        {
            foreach (var slot in m_weaponSlots)
            {
                if ((int)slot.Type == iSlotType)
                {
                    return slot;
                }
            }
            return null;
        }

        public void EnableParticles(bool bEnable)
        {
            foreach (var ps in m_particles)
            {
                ps.gameObject.SetActive(bEnable);
            }
        }
    }
}
