/*
 * Drives one weapon button on the battle HUD for the slot type set in m_type. Pressing it asks the
 * local player to attack, or alt-attack when m_isAlt is set, with that slot. Each frame it finds
 * the player's weapon for the slot and shows its icon, remaining ammo and cooldown or reload
 * progress, hiding or dimming the button as the weapon's state requires.
 */
using System;
using Core;
using Core.Weapon;
using MMO.Common.Operations;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class LocalPlayerWeaponSlot : MonoBehaviour
    {
        public Image m_bulletsCount;
        public Image m_icon;
        public Image m_cooldown;
        public ESlotType m_type;
        public CanvasGroup m_canvasGroup;
        public bool m_isAlt = false;
        private bool m_isEnable = true;

        public void OnActivate()
        {
            if (!m_isAlt) {
                if (Core.Game.Instance.Rules.LocalPlayer != null) {
                    Core.Game.Instance.Rules.LocalPlayer.TryAttack(m_type);
                }
            } else if(Core.Game.Instance.Rules.LocalPlayer != null) {
                Core.Game.Instance.Rules.LocalPlayer.TryAltAttack(m_type);    
            }
        }

        void Update()
        {
           
            if (Core.Game.Instance.Rules.LocalPlayer != null)
            {
                WeaponController weapon = null;
                
                // The first weapon whose slot matches m_type is used; entries without a weapon or
                // slot are skipped.
                for (int i = 0; i < Core.Game.Instance.Rules.LocalPlayer.Weapons.Length; ++i)
                {
                    WeaponController wp = Core.Game.Instance.Rules.LocalPlayer.Weapons[i];
                    if (wp != null && wp.Slot != null)
                    {
                        if (wp.Slot.Type == m_type)
                        {
                            weapon = wp;
                            break;
                        }
                    }
                }
                
                // With no matching weapon the slot is fully hidden and nothing else is updated.
                if (weapon == null)
                {
                  m_canvasGroup.alpha = 0.0f;
                    return;
                }
                else
                {
                    m_canvasGroup.alpha = 1.0f;
                }
                
                if (!weapon.IsCanFire())
                {
                    m_canvasGroup.alpha = 0.5f;
                }
                
                // Ammo fill is current over max, 6 of 12 giving 0.5; at zero bullets the previous
                // fill is kept.
                if (weapon.BaseWeapon.CurrBulletsCount > 0)
                {
                    m_bulletsCount.fillAmount = (float) weapon.BaseWeapon.CurrBulletsCount / weapon.BaseWeapon.MaxBulletsCount;
                }
                m_icon.sprite = weapon.m_icon;
                // Only cooldowns longer than 0.5 show an overlay, which shrinks as
                // CooldownProgress grows.
                if (weapon.BaseWeapon.Cooldown > 0.5f)
                {
                    m_cooldown.fillAmount = 1.0f - weapon.BaseWeapon.CooldownProgress;
                }
                else
                {
                    m_cooldown.fillAmount = 0;
                }
                // Reloading overrides both: ammo shows empty and the overlay shows the remaining
                // reload.
                if (weapon.BaseWeapon.State == EWeaponState.RELOAD)
                {
                    m_bulletsCount.fillAmount = 0;
                    m_cooldown.fillAmount = 1.0f - weapon.BaseWeapon.ReloadProgress;
                }

                // The enabled flag is pushed to the weapon every frame, and a disabled slot is
                // dimmed.
                weapon.IsEnable = m_isEnable;
                if (!m_isEnable)
                {
                    m_canvasGroup.alpha = 0.5f;
                }
            }
        }
    }
}
