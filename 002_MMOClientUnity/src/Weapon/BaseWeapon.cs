/*
 * Wraps one static weapon record looked up by id and tracks ammo, cooldown and reload timing
 * against Unity's Time.time. TryAttack gates each shot on the reload and cooldown timers. With the
 * server path it sends a request, and TryAttack_Response then sets the ammo count and restarts the
 * cooldown. ChangeState is driven from outside. It starts the reload timer, refills ammo on the
 * RELOAD to READY change and reports the previous state to listeners. Ammo is never checked or
 * decremented locally.
 */
using MMO.Client.Unity.Completion.NetToClient;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.World;
using MMO.Client.Unity.World.Objects;
using MMO.Common;
using MMO.Common.Externals.DB.Impl;
using MMO.Common.Mathv;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.Common.Operations.Games;
using MMO.Common.Statements;
using UnityEngine;

namespace MMO.Client.Unity.Weapon
{
    public class BaseWeapon
    {
        #region Event
        public System.Action onAttackSuccess;
        public System.Action<EWeaponState> onChangeState;
        #endregion

        #region Field
        private StaticData.weapon m_record = null;
        private float m_fOldAttackTime;
        private float m_fStartReloadTime;
        private int m_iCurrBulletsCount;
        #endregion

        #region Property
        public int MaxBulletsCount { get { return m_record.bullets_count.Value; } }
        public int CurrBulletsCount { get { return m_iCurrBulletsCount; } }
        /// <summary>
        /// The record value is scaled by the owner's AttackSpeed per mille. For example, a cooldown
        /// of 2.0 with AttackSpeed 500 gives 2.0 * 0.5 = 1.0.
        /// </summary>
        public float Cooldown { get { return m_record.cooldown.Value * (Owner.AttackSpeed / 1000.0f); } }
        public float ReloadTime { get { return m_record.reload_time.Value; } }
        public int Id { get { return m_record.id.Value; } }
        public int BulletId { get { return m_record.bullet_id.Value; } }
        /// <summary>
        /// Not clamped: the value goes past 1 once the cooldown has elapsed. Before the first
        /// successful attack it measures from time zero.
        /// </summary>
        public float CooldownProgress { get { return (Time.time - m_fOldAttackTime) / Cooldown; } }
        public float ReloadProgress { get { return (Time.time - m_fStartReloadTime) / ReloadTime; } }
        public EWeaponState State { get; private set; }
        public MMO.Client.Unity.Item Owner { get; private set; }
        #endregion

        #region Method
        public BaseWeapon(int iId, MMO.Client.Unity.Item owner)
        {
            // The id must exist in the static weapon table. The owner is read later by Cooldown,
            // so it must not be null.
            m_record = StaticDb.Instance.weapon[iId];
            Owner = owner;
            m_iCurrBulletsCount = MaxBulletsCount;
            m_fStartReloadTime = 0.0f;
        }
        public virtual bool TryAttack(Vector3 vFrom, Vector3 vTo, int slotId, bool sendAttackToServer = true, int itemTargetId = -1)
        {
            // While in RELOAD, attacks are refused until ReloadTime has passed. After that they go
            // through even if ChangeState has not yet switched to READY.
            if (State == EWeaponState.RELOAD)
            {
                if ((Time.time - m_fStartReloadTime) < ReloadTime) return false;
            }
            if ((Time.time - m_fOldAttackTime) < Cooldown) return false;

            // A missing bullet record refuses the attack before any request is sent.
            StaticData.bullet bullet = StaticDb.Instance.bullet[m_record.bullet_id.Value];
            if (bullet == null) return false;

            if (sendAttackToServer)
            {
                // Nothing is updated here. True only means the request went out, and the cooldown
                // keeps its old start until the response arrives.
                MMO.Client.Unity.Operations.TryAttack.SendRequest(Owner.Game, Owner, Id, slotId, vFrom, vTo, itemTargetId, TryAttack_Response);
            }
            else
            {
                // The local-only path restarts the cooldown at once and leaves the ammo count
                // unchanged.
                m_fOldAttackTime = Time.time;
            }
            return true;
        }
        public void ChangeState(EWeaponState state)
        {
            EWeaponState oldState = State;
            State = state;
            // The reload timer restarts on every switch into RELOAD, including RELOAD to
            // RELOAD.
            if (State == EWeaponState.RELOAD) m_fStartReloadTime = Time.time;
            if (oldState == EWeaponState.RELOAD && state == EWeaponState.READY)
            {
                // Ammo is refilled only on the RELOAD to READY change.
                m_iCurrBulletsCount = MaxBulletsCount;
            }
            // Listeners receive the previous state and read the new one from State.
            if (onChangeState != null) onChangeState(oldState);
        }
        #region Private
        private void TryAttack_Response(IOperationHandler handler, EOpRet ret)
        {
            // ret is not examined. A response without success leaves ammo and cooldown as they
            // were.
            MMO.Common.Operations.TryAttack.Response response = handler.GetResponse() as MMO.Common.Operations.TryAttack.Response;
            if (response.m_bSuccess)
            {
                m_iCurrBulletsCount = response.m_bulletsCount;
                m_fOldAttackTime = Time.time;
                if (onAttackSuccess != null) onAttackSuccess();
            }
        }
        #endregion
        #endregion
    }
}
