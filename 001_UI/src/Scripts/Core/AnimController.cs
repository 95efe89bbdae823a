using LevelObjects;
using UnityEngine;

namespace Scripts.Core
{
    /// <summary>
    /// Drives the Animator of a tank's model: "speed" follows the movement and "dead" the death
    /// state. The model is looked up on each call, because the owner may swap it.
    /// </summary>
    public class AnimController
    {
        ItemView m_owner;

        public void Init(ItemView owner)
        {
            m_owner = owner;
        }

        public void UpdateSpeed(float fSpeed)
        {
            var animator = GetAnimator();
            if (animator != null)
            {
                animator.SetFloat("speed", fSpeed);
            }
        }

        public void SetDead(bool bDead)
        {
            var animator = GetAnimator();
            if (animator != null)
            {
                animator.SetBool("dead", bDead);
            }
        }

        Animator GetAnimator()
        {
            if (m_owner == null || m_owner.View == null)
            {
                return null;
            }
            return m_owner.View.GetComponentInChildren<Animator>();
        }
    }
}
