/*
 * Once a second while enabled, shows m_object for VIP players and hides it otherwise, or the
 * reverse when m_reverce is set; deactivating the GameObject stops the coroutine and OnEnable
 * restarts it.
 */
using UnityEngine;
using System.Collections;

namespace UI
{
    public class ShowIfVip : MonoBehaviour
    {

        public Transform m_object;
        public bool m_reverce;

        void OnEnable()
        {
            StartCoroutine(UpdateVipView());
        }

        IEnumerator UpdateVipView()
        {
            while (true)
            {
                if (MMO.Client.Unity.Reseption.Rc.Instance.IsVip)
                {
                    m_object.gameObject.SetActive(!m_reverce);
                }
                else
                {
                    m_object.gameObject.SetActive(m_reverce);
            }
                yield return new WaitForSeconds(1);
            }
        }
    }
}
