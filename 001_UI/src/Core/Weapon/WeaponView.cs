/*
 * Animates a weapon model while it fires, either a recoil along local X or a part spun around X,
 * using coroutines. BeginFire starts a looping run and PlayFireAnimation a single one. EndFire
 * stops all runs and returns the object to its local origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Weapon
{
    public class WeaponView : MonoBehaviour
    {
        public Transform m_bulletSpawnPoint;

        public EWeaponAnimationType m_animType;
        public float m_animationPower;
        public float m_animationTime;

        public Transform m_animationElement;

        public void BeginFire()
        {
            StartCoroutine(AnimateFire(true));
        }

        public void EndFire()
        {
            StopAllCoroutines();
            transform.localPosition = Vector3.zero;
        }

        public void PlayFireAnimation()
        {
            StartCoroutine(AnimateFire(false));
        }

        IEnumerator AnimateFire(bool loop)
        {
            // Waits one frame before animating.
            yield return null;
            if (m_animType == EWeaponAnimationType.MOVE_BACK)
            {
                Vector3 offset = new Vector3(m_animationPower, 0, 0);

                float fStartTime = Time.time;

                while (true)
                {
                    // The kick runs out to the full offset and back over m_animationTime each way,
                    // timed from when firing began.
                    transform.localPosition = Vector3.Lerp(Vector3.zero, offset, Mathf.PingPong(Time.time - fStartTime, m_animationTime) / m_animationTime);

                    if (!loop)
                    {
                        // A single run ends after one full out-and-back cycle, e.g. an
                        // m_animationTime of 0.1 ends it after 0.2 s, and then snaps back to the
                        // origin.
                        if ((Time.time - fStartTime) > m_animationTime * 2)
                        {
                            transform.localPosition = Vector3.zero;
                            yield break;
                        }
                    }
                    yield return null;
                }
            }

            if(m_animType == EWeaponAnimationType.ROTATE)
            {
                // ROTATE animates only in looping mode, so a single shot does nothing; here
                // m_animationTime acts as degrees per second of elapsed game time.
                while (loop)
                {
                    m_animationElement.localRotation = Quaternion.Euler(Time.time * m_animationTime, 0, 0);
                    yield return null;
                }
            }
        }
    }
}
