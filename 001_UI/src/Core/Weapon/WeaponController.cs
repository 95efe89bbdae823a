/*
 * Drives one weapon's firing on the client by following the state of a BaseWeapon, playing its
 * effects and, when Owner.IsMine, sending state changes and attack requests. Init must run first:
 * it subscribes to the weapon's state event, takes the trace range from the bullet table, spawns
 * the view under the slot and, for an owned weapon, a targeting module. Firing starts through
 * Attack, BeginFire or a READY-to-SHOOTING state change and sets m_inFire. Update then waits out
 * the shoot delay while showing a charge effect, and afterwards raycasts each frame for RAY
 * weapons or tries a bullet attack otherwise. EndFire clears the flag, tears down effects and, for
 * an owned weapon, reports READY.
 */
using System;
using Core.Weapon;
using ItemStatesController;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Weapon;
using MMO.Common;
using MMO.Common.Operations;
using UnityEngine;
using Utils;

namespace Core.Weapon
{
    public class WeaponController : MonoBehaviour
    {
        public bool IsInFire
        {
            get
            {
                return m_inFire;
            }
        }

        public WeaponSlot Slot { get; private set; }

        public int Id
        {
            get
            {
                return m_baseWeapon.Id;
            }
        }

        public bool IsAlt
        {
            get
            {
                // Looked up in the static weapon table on every call; Attack returns early when it
                // is true and AltAttack returns early when it is false, so only one of them fires
                // this weapon.
                return StaticDb.Instance.weapon[m_baseWeapon.Id].is_alt.Value;
            }
        }
        
        /// <summary>
        /// Init sets this to true, and Attack, AltAttack, BeginFire and EndFire return early while
        /// it is false; Update does not check it.
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// Prefab only; m_fireEffects holds the live instance made from it under the bullet spawn
        /// point.
        /// </summary>
        public WeaponViewEffect m_fireEffect;
        public WeaponViewEffect m_endFireEffect;
        public ParticleSystem m_shootDelayEffectPref;

        /// <summary>
        /// Used by both the beam-length raycast and the hit trace.
        /// </summary>
        public LayerMask m_mask;

        /// <summary>
        /// RAY gives one looping beam traced every frame; any other value fires bullets and uses
        /// per-shot flashes from OnCastBullet.
        /// </summary>
        public EWeaponShootType m_shootType;

        public WeaponView m_viewPref;
        public Sprite m_icon;
        public TargeringModule m_targetingPref;

        BaseWeapon m_baseWeapon;
        /// <summary>
        /// Bullet speed times bullet lifetime, e.g. speed 50 and lifetime 0.4 give a 20 unit range.
        /// </summary>
        float m_traceDist;
        bool m_inFire = false;
        Transform m_bulletSpawnPoint;
        WeaponView m_weaponView;
        /// <summary>
        /// For RAY, the single beam created when firing starts and destroyed in EndFire; for other
        /// types, the latest per-shot flash.
        /// </summary>
        WeaponViewEffect m_fireEffects;
        TargeringModule m_targeting;

        /// <summary>
        /// Time of the last per-shot flash, so OnCastBullet spawns at most one flash per 0.1 s.
        /// </summary>
        float m_shootEffectSpawnTime;

        /// <summary>
        /// Charge effect created once during the delay window in Update and faded out in EndFire.
        /// </summary>
        ParticleSystem m_shootDelayEffect;

        public BaseWeapon BaseWeapon
        {
            get
            {
                return m_baseWeapon;
            }
        }

        /// <summary>
        /// Time.time when BeginFire accepted the request; Update measures the shoot delay from it
        /// and EndFire uses it for the minimum hold.
        /// </summary>
        public float BeginFireTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Slot must be assigned before InitVisual, because the view is parented to Slot.transform
        /// and the bullet spawn point comes from that view.
        /// </summary>
        public void Init(BaseWeapon baseWeapon, WeaponSlot slot)
        {
            IsEnable = true;
            m_baseWeapon = baseWeapon;

            // Removed again in OnDestroy.
            m_baseWeapon.onChangeState += BaseWeapon_OnChangeState;
            m_traceDist = StaticDb.Instance.bullet[baseWeapon.BulletId].speed.Value * StaticDb.Instance.bullet[baseWeapon.BulletId].life_time.Value;
            Slot = slot;
            InitVisual();
            // Only the local owner gets a targeting module; for others m_targeting stays null and
            // IsCanFire returns true.
            if (baseWeapon.Owner.IsMine)
            {
                if (m_targetingPref != null)
                {
                    m_targeting = Instantiate(m_targetingPref, transform, false);
                }
                if (m_targeting != null)
                {
                    m_targeting.Init(this);
                }
            }
        }

        /// <summary>
        /// Returns true when there is no targeting module; otherwise the module decides.
        /// </summary>
        public bool IsCanFire()
        {
            if (m_targeting == null)
            {
                return true;
            }
            return m_targeting.IsCanBeginFire();
        }

        public void Attack()
        {
            if (!IsEnable)
            {
                return;
            }

            if (IsAlt)
            {
                return;
            }

            if (IsCanFire())
            {
                BeginFire();
            }
        }

        public void AltAttack()
        {
            if (!IsEnable)
            {
                return;
            }

            if (!IsAlt)
            {
                return;
            }

            if (IsCanFire())
            {
                // An alt weapon fires one bullet attack right away instead of entering the firing
                // state that Update repeats.
                UpdateBulletWeapon();
            }
        }

        public void OnDeath()
        {
            if (IsInFire)
            {
                EndFire();
            }
        }

        public void BeginFire()
        {
            if (!IsEnable)
            {
                return;
            }

            // Ignored while already firing or while the weapon is in COOLDOWN, so repeated calls
            // never restart BeginFireTime.
            if (m_inFire)
            {
                return;
            }
            if (BaseWeapon.State == EWeaponState.COOLDOWN)
            {
                return;
            }

            m_inFire = true;
            BeginFireTime = Time.time;

            float fShootDelay = StaticDb.Instance.weapon[BaseWeapon.Id].shoot_delay.Value;

            // With no delay the RAY beam appears at once; otherwise Update creates it after the
            // delay has passed. CreateFireEffects does nothing for other shoot types.
            if (fShootDelay <= 0)
            {
                CreateFireEffects();
            }

            // Only the owner sends SHOOTING through Cl2Sv_ChangeWeaponState; remote copies enter
            // this method through BaseWeapon_OnChangeState.
            if (m_baseWeapon.Owner.IsMine)
            {
                Cl2Sv_ChangeWeaponState.SendRequest(Game.Instance.NetGame, m_baseWeapon.Id, (byte)Slot.Type, EWeaponState.SHOOTING);
            }
        }

        /// <summary>
        /// bFromSv is true when called from the state handler, which skips the minimum-hold check
        /// below.
        /// </summary>
        public void EndFire(bool bFromSv = false)
        {
            if (!IsEnable)
            {
                return;
            }

            if (!m_inFire)
            {
                return;
            }

            float fShootDelay = StaticDb.Instance.weapon[BaseWeapon.Id].shoot_delay.Value;

            if (!bFromSv)
            {
                // A local stop is ignored until firing has lasted the shoot delay plus 0.5 s; e.g.
                // delay 1, started at 10, stop at 11.3 gives 0.3, so m_inFire stays true and
                // nothing is reported.
                if (Time.time - BeginFireTime - fShootDelay < 0.5f)
                {
                    return;
                }
            }

            m_inFire = false;

            if (m_shootDelayEffect != null)
            {
                // Zero emission stops new particles, and the 2 s delayed destroy lets those
                // already emitted fade out.
                m_shootDelayEffect.emissionRate = 0;
                Destroy(m_shootDelayEffect.gameObject, 2f);
                m_shootDelayEffect = null;
            }

            if (m_shootType == EWeaponShootType.RAY)
            {
                if (m_fireEffects == null)
                {
                    // If firing ended during the delay the beam was never made, so it is created
                    // here and ended right away below.
                    CreateFireEffects();
                }

                if (m_fireEffects != null)
                {
                    float fDestroyDelay = 0;
                    if (m_fireEffects.InFire)
                    {
                        // The destroy delay is whatever WeaponViewEffect.EndFire returns, so the
                        // line shrink can play; a beam that is not firing is destroyed at once.
                        fDestroyDelay = m_fireEffects.EndFire();
                    }
                    Destroy(m_fireEffects.gameObject, fDestroyDelay);
                }

                if (m_weaponView != null)
                {
                    m_weaponView.EndFire();
                }
            }

            if (m_baseWeapon.Owner.IsMine)
            {
                Cl2Sv_ChangeWeaponState.SendRequest(Game.Instance.NetGame, m_baseWeapon.Id, (byte)Slot.Type, EWeaponState.READY);
            }
        }

        /// <summary>
        /// For non-RAY weapons, spawns a muzzle flash at most every 0.1 s, removes it after 4.5 s
        /// and plays one recoil cycle on the view.
        /// </summary>
        public void OnCastBullet()
        {
            if (m_shootType != EWeaponShootType.RAY)
            {
                if (Time.time - m_shootEffectSpawnTime < 0.1f)
                {
                    return;
                }

                m_shootEffectSpawnTime = Time.time;

                m_fireEffects = Instantiate(m_fireEffect, m_bulletSpawnPoint);
                m_fireEffects.transform.localPosition = Vector3.zero;
                m_fireEffects.transform.localRotation = Quaternion.identity;
                Destroy(m_fireEffects.gameObject, 4.5f);
                m_weaponView.PlayFireAnimation();
            }
        }

        void OnDestroy()
        {
            if (m_baseWeapon != null)
            {
                m_baseWeapon.onChangeState -= BaseWeapon_OnChangeState;
            }

            if (m_weaponView != null)
            {
                // The view is parented under the slot, not this object, so it has to be destroyed
                // here explicitly.
                Destroy(m_weaponView.gameObject);
            }
        }

        void Update()
        {
            if (m_targeting != null)
            {
                // Targeting updates every frame, even when not firing.
                m_targeting.OnUpdate();
            }
            if (!m_inFire)
            {
                return;
            }
            if (BaseWeapon.State == EWeaponState.COOLDOWN)
            {
                return;
            }

            float fShootDelay = StaticDb.Instance.weapon[BaseWeapon.Id].shoot_delay.Value;

            if (!m_baseWeapon.Owner.IsMine)
            {
                // Remote copies wait 0.1 s less, e.g. a 0.5 s delay becomes 0.4 s.
                fShootDelay = fShootDelay - 0.1f;
            }

            // Inside the delay window only the charge effect shows; with a delay of zero or less
            // this branch never runs.
            if (fShootDelay > 0 && Time.time - BeginFireTime < fShootDelay)
            {
                if(m_shootDelayEffect == null && m_shootDelayEffectPref != null)
                {
                    m_shootDelayEffect = Instantiate(m_shootDelayEffectPref, m_bulletSpawnPoint);
                    m_shootDelayEffect.transform.localPosition = Vector3.zero;
                    m_shootDelayEffect.transform.localRotation = Quaternion.identity;
                }

                return;
            }

            if (m_fireEffects == null)
            {
                CreateFireEffects();
            }

            if (m_shootType == EWeaponShootType.RAY)
            {
                UpdateRayWeapon();
            }
            else
            {
                UpdateBulletWeapon();
            }
        }

        void CreateFireEffects()
        {
            if (m_shootType == EWeaponShootType.RAY)
            {
                m_fireEffects = Instantiate(m_fireEffect, m_bulletSpawnPoint);
                m_fireEffects.transform.localPosition = Vector3.zero;
                m_fireEffects.transform.localRotation = Quaternion.identity;

                m_fireEffects.BeginFire();
                m_weaponView.BeginFire();
            }
        }

        void UpdateBulletWeapon()
        {
            if (m_baseWeapon.Owner.IsMine)
            {
                Vector3 vLookDir = m_bulletSpawnPoint.forward;
                // A negative z scale mirrors the spawn point, so forward is flipped to the
                // direction the mirrored barrel faces.
                if (m_bulletSpawnPoint.lossyScale.z < 0)
                {
                    vLookDir = -vLookDir;
                }

                // Without targeting the attack is sent with target id -1; with targeting it is
                // sent only while a target exists, otherwise nothing happens this frame.
                if (m_targeting == null)
                {
                    m_baseWeapon.TryAttack(m_bulletSpawnPoint.position, vLookDir, (int)Slot.m_type, true, -1);
                }
                else if(m_targeting.GetTarget() != null)
                {
                    m_baseWeapon.TryAttack(m_bulletSpawnPoint.position, vLookDir, (int)Slot.m_type, true, m_targeting.GetTarget().Item.Id);
                }
            }
        }
        void UpdateRayWeapon()
        {
            RaycastHit hitInfo;
            Ray ray = new Ray(m_bulletSpawnPoint.position, m_bulletSpawnPoint.forward);
            // The beam length is clipped to the first hit within m_traceDist, or else set to the
            // full bullet range, which is the same product as m_traceDist.
            if (Physics.Raycast(ray, out hitInfo, m_traceDist, m_mask.value))
            {
                m_fireEffects.MaxDist = hitInfo.distance;
            }
            else
            {
                m_fireEffects.MaxDist = StaticDb.Instance.bullet[m_baseWeapon.BulletId].life_time.Value * StaticDb.Instance.bullet[m_baseWeapon.BulletId].speed.Value;
            }

            if (!m_baseWeapon.Owner.IsMine)
            {
                return;
            }

            // The hit trace runs only when TryAttack returns true; remote copies returned above
            // and only draw the beam.
            if (m_baseWeapon.TryAttack(Vector3.zero, Vector3.zero, (int)Slot.m_type, true, -1))
            {
                TraiceBullet(m_bulletSpawnPoint);
            }
        }

        void TraiceBullet(Transform from)
        {
            RaycastHit hitInfo;
            Ray ray = new Ray(from.position, from.forward);
            if (Physics.Raycast(ray, out hitInfo, m_traceDist, m_mask.value))
            {
                OnHit(hitInfo.collider, hitInfo.point);
            }
        }
        protected void OnHit(Collider col, Vector3 vPos)
        {
            if (!m_baseWeapon.Owner.IsMine)
            {
                return;
            }

            // A hit is expected on a child of the object carrying ItemView; colliders without a
            // parent are ignored.
            if (col.transform.parent == null)
            {
                return;
            }

            ItemView itemView = col.transform.parent.GetComponent<ItemView>();
            if (itemView)
            {
                // Requests an explosion at the hit point for the hit item and this weapon id.
                Game.Instance.NetGame.Avatar.TryCreateExplosion(vPos, -1, itemView.Item.Id, m_baseWeapon.Id);
            }
        }

        protected void InitVisual()
        {
            WeaponView view = Instantiate(m_viewPref, Slot.transform);
            view.transform.localPosition = Vector3.zero;
            view.transform.localRotation = Quaternion.identity;
            m_bulletSpawnPoint = view.m_bulletSpawnPoint;
            m_weaponView = view;
        }

        /// <summary>
        /// READY to SHOOTING starts firing, SHOOTING to READY stops it, and entering COOLDOWN from
        /// any state stops it; both stops pass true to skip the minimum hold.
        /// </summary>
        protected void BaseWeapon_OnChangeState(EWeaponState oldState)
        {
            if (oldState == EWeaponState.READY && m_baseWeapon.State == EWeaponState.SHOOTING)
            {
                BeginFire();
            }
            if (oldState == EWeaponState.SHOOTING && m_baseWeapon.State == EWeaponState.READY)
            {
                EndFire(true);
            }
            if (m_baseWeapon.State == EWeaponState.COOLDOWN)
            {
                EndFire(true);
            }
        }
    }
}
