/*
 * Lets a ForeignPlayer under AI control look for targets around it and send an ATTACK request
 * through Cl2Sv_AiRequest for the first one in clear line of sight. OnUpdate calls CheckAttack,
 * which scans at most every 0.4 s and only while the local player exists and is Active. It
 * collects ItemViews on rigidbodies within 30 units, other than the owner, and fires from the
 * first weapon slot.
 */
using System.Collections.Generic;
using Core;
using MMO.Client.Unity.Operations;
using UnityEngine;

namespace LevelObjects
{
    public class AiControll
    {
        ForeignPlayer m_owner;

        float m_fOldAttackTime;

        public AiControll(
            ForeignPlayer owner
        ) {
            m_owner = owner;
        }

        public void Attack(Vector3 vTo)
        {
            Cl2Sv_AiRequest.SendRequest(
                Game.Instance.NetGame,
                m_owner.Item.Id,
                MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType.ATTACK,
                m_owner.View.m_weaponSlots[0].transform.position,
                vTo
            );
        }

        public void OnUpdate(float fDt)
        {
            CheckAttack();
        }

        private void CheckAttack()
        {
            // The timestamp is updated even when no attack is sent, so scans happen at most every
            // 0.4 s.
            if (Time.time - m_fOldAttackTime < 0.4f)
                return;

            m_fOldAttackTime = Time.time;

            if (Game.Instance.Rules.LocalPlayer == null)
                return;

            if (Game.Instance.Rules.LocalPlayer.State == MMO.Common.EItemStates.Active)
            {
                List<ItemView> liItems = new List<ItemView>();
                Collider[] colliders = Physics.OverlapSphere(m_owner.transform.position, 30f);
                foreach (Collider coll in colliders)
                {
                    if (coll.attachedRigidbody == null)
                        continue;
                    
					ItemView player = coll.attachedRigidbody.GetComponent<ItemView>();
                    // An item with several colliders on the same rigidbody is added once per
                    // collider.
                    if(player != null && player.Item != m_owner.Item)
                        liItems.Add(player);
				}
                
                foreach (ItemView item in liItems)
                {
                    Vector3 start = m_owner.View.m_weaponSlots[0].transform.position;
                    // The ray runs level from the weapon toward the target, at the weapon's height.
                    Vector3 dir = item.transform.position - start;
                    dir.y = 0;

                    Debug.DrawLine(start, dir);

                    // The ray length is the horizontal distance, and only the MapCell layer counts
                    // as blocking.
                    if(!Physics.Raycast(start, dir.normalized, dir.magnitude, 1<<LayerMask.NameToLayer("MapCell")))
                    {
                        Attack(item.transform.position);
                        // At most one request is sent per scan.
                        return;
                    }
                }
            }
        }
    }
}
