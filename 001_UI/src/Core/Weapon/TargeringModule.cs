using LevelObjects;
using MMO.Common;
using UnityEngine;

namespace Core.Weapon
{
    /// <summary>
    /// Target finder of a local weapon: each frame it picks the nearest live enemy within
    /// m_range, and the weapon fires only while it has one.
    /// </summary>
    public class TargeringModule : MonoBehaviour
    {
        public float m_range = 30.0f;
        public LayerMask m_targetsMask;

        WeaponController m_weapon;
        ItemView m_target;

        public void Init(WeaponController weapon)
        {
            m_weapon = weapon;
        }

        public bool IsCanBeginFire()
        {
            return GetTarget() != null;
        }

        public ItemView GetTarget()
        {
            return m_target;
        }

        public void OnUpdate()
        {
            m_target = null;
            var avatar = Game.Instance.NetGame.Avatar;
            float fBestDist = float.MaxValue;
            var cols = Physics.OverlapSphere(m_weapon.transform.position, m_range, m_targetsMask, QueryTriggerInteraction.Ignore);
            foreach (var col in cols)
            {
                if (col.attachedRigidbody == null)
                {
                    continue;
                }
                var foreign = col.attachedRigidbody.GetComponent<ForeignPlayer>();
                if (foreign == null || foreign.Item == null || foreign.State != EItemStates.Active)
                {
                    continue;
                }
                // Without an enemy team every other player is a target.
                if (Game.Instance.Rules.HaveEnamyTeam && foreign.Item.Team == avatar.Team)
                {
                    continue;
                }
                float fDist = (foreign.transform.position - m_weapon.transform.position).sqrMagnitude;
                if (fDist < fBestDist)
                {
                    fBestDist = fDist;
                    m_target = foreign;
                }
            }
        }
    }
}
