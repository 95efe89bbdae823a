/*
 * Fills a weapon details panel from the static weapon database. UpdateData takes a weapon database
 * id, which also indexes the factory's weapon prefabs, and sets the icon, name and description. It
 * then computes six stats, each shown in the ParamInfo row of matching type. A stat row is hidden
 * when its value is zero, so only stats that apply to the weapon appear.
 */
using System;
using Core.Weapon;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MechSetup
{
    /// <summary>
    /// Links one stat type to the row object that is shown or hidden and the text that shows its
    /// value; filled in the inspector.
    /// </summary>
    [Serializable]
    public class ParamInfo
    {
        public enum EParamType
        {
            DAMAGE,
            RANGE,
            RELOAD_TIME,
            BULLETS_COUNT,
            ATTACK_SPEED,
            AOE
        }

        public EParamType m_type;
        public Transform m_obj;
        public Text m_value;
    }
    
    
    public class WeaponInfo : MonoBehaviour
    {
        public Text m_name;
        public Text m_infoText;
        public Image m_icon;

        /// <summary>
        /// Needs an entry for each EParamType, since every Update method writes into the entry
        /// GetParamInfo returns.
        /// </summary>
        public ParamInfo[] m_params;

        public void UpdateData(int weaponDbId)
        {
            var wpController = LevelObjects.Factory.Instance.m_weapons[weaponDbId];
            StaticData.weapon dbRecored = StaticDb.Instance.weapon[weaponDbId];
            m_icon.sprite = wpController.m_icon;
            m_name.text = dbRecored.name.Value;
            m_infoText.text = dbRecored.description.Value;
            
           UpdateDamage(wpController, dbRecored, GetParamInfo(ParamInfo.EParamType.DAMAGE) );
           UpdateAttackSpeed(wpController, dbRecored, GetParamInfo(ParamInfo.EParamType.ATTACK_SPEED) );
           UpdateRange(wpController, dbRecored, GetParamInfo(ParamInfo.EParamType.RANGE) );
           UpdateBulletsCount(wpController, dbRecored, GetParamInfo(ParamInfo.EParamType.BULLETS_COUNT) );
           UpdateReloadTime(wpController, dbRecored, GetParamInfo(ParamInfo.EParamType.RELOAD_TIME) );
           UpdateAOE(wpController, dbRecored, GetParamInfo(ParamInfo.EParamType.AOE) );
        }

        private ParamInfo GetParamInfo(ParamInfo.EParamType tp)
        {
            // The first entry of the requested type wins; null when none matches.
            foreach (var param in m_params)
            {
                if (param.m_type == tp)
                {
                    return param;
                }
            }
            return null;
        }

        private void UpdateDamage(WeaponController wpController, StaticData.weapon dbRecored, ParamInfo info)
        {
            float power = 0.0f;
            float power2 = 0.0f;
            float maxTime = 0.0f;
            
            // Damage comes from the weapon's bullet: the first interactor counts only when it
            // deals damage, and the optional second interactor adds damage over its max_time.
            StaticData.bullet dbBullet = StaticDb.Instance.bullet[dbRecored.bullet_id.Value];
            if (StaticDb.Instance.interactor[dbBullet.interactor_id.Value].is_damage.Value == 1)
            {
                power += dbBullet.power.Value;
            }

            if (!dbBullet.interactor2_id.IsNull && StaticDb.Instance.interactor[dbBullet.interactor2_id.Value].is_damage.Value == 1)
            {
                maxTime = StaticDb.Instance.interactor[dbBullet.interactor2_id.Value].max_time.Value;
                power2 += dbBullet.power2.Value;
            }

            // With power 10, 3 bullets per attack, power2 5 and max_time 2, the text reads 30
            // followed by a red 5(2s).
            power *= dbRecored.bullets_per_attack.Value;

            // The row is hidden when primary damage is zero, even if power2 is positive.
            info.m_obj.gameObject.SetActive(power != 0.0f);
            if (power2 > 0)
            {
                info.m_value.text = power + "+<color=#ff0000>" + power2 + "(" + maxTime + "s)</color>";
            }
            else
            {
                info.m_value.text = "" + power;
            }

        }

        private void UpdateAttackSpeed(WeaponController wpController, StaticData.weapon dbRecored, ParamInfo info)
        {
            int attackSpeed = 0;
                StaticData.bullet dbBullet = StaticDb.Instance.bullet[dbRecored.bullet_id.Value];
            if (dbRecored.cooldown.Value > 0.0f)
            {
                // 60 divided by cooldown, truncated: a cooldown of 0.4 gives 150; zero cooldown
                // leaves 0 and hides the row.
                attackSpeed = (int)(60.0f / (dbRecored.cooldown.Value));
            }
            
            info.m_obj.gameObject.SetActive(attackSpeed != 0);
            info.m_value.text = "" + attackSpeed;
        }
        private void UpdateRange(WeaponController wpController, StaticData.weapon dbRecored, ParamInfo info)
        {
            int range = 0;
            StaticData.bullet dbBullet = StaticDb.Instance.bullet[dbRecored.bullet_id.Value];
            // Range is how far a bullet flies in its lifetime: life time 2 and speed 25 give 50.
            range = (int) (dbBullet.life_time.Value * dbBullet.speed.Value);

            info.m_obj.gameObject.SetActive(range != 0);
            info.m_value.text = "" + range;
        }
        private void UpdateBulletsCount(WeaponController wpController, StaticData.weapon dbRecored, ParamInfo info)
        {
            int bulletsCount = 0;
            StaticData.bullet dbBullet = StaticDb.Instance.bullet[dbRecored.bullet_id.Value];

            // Integer division counts attacks per magazine: 30 bullets at 3 per attack give 10,
            // and 10 at 3 give 3.
            bulletsCount = dbRecored.bullets_count.Value / dbRecored.bullets_per_attack.Value;

            info.m_obj.gameObject.SetActive(bulletsCount != 0);
            info.m_value.text = "" + bulletsCount;
        }
        private void UpdateReloadTime(WeaponController wpController, StaticData.weapon dbRecored, ParamInfo info)
        {
            float reloadTime = 0;
            StaticData.bullet dbBullet = StaticDb.Instance.bullet[dbRecored.bullet_id.Value];
            reloadTime = dbRecored.reload_time.Value;

            // Shown with an s suffix, and only when positive.
            info.m_obj.gameObject.SetActive(reloadTime > 0.0f);
            info.m_value.text = "" + reloadTime + "s";
        }
        private void UpdateAOE(WeaponController wpController, StaticData.weapon dbRecored, ParamInfo info)
        {
            int aoe = 0;
            StaticData.bullet dbBullet = StaticDb.Instance.bullet[dbRecored.bullet_id.Value];
            // Explosion radius truncated to an integer, so a radius below 1 hides the row.
            aoe = (int)dbBullet.explosion_radius.Value;
                
            info.m_obj.gameObject.SetActive(aoe > 0);
            info.m_value.text = "" + aoe;
        }
    }
}
