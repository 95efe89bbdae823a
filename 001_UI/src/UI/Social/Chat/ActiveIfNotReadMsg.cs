/*
 * Starts hidden, then every 0.2 s shows m_content while the client holds any unread messages and
 * hides it when there are none.
 */
using UnityEngine;
using MMO.Client.Unity.Reseption;

namespace UI.Social.Chat
{
    public class ActiveIfNotReadMsg : MonoBehaviour
    {
        public Transform m_content;

        void Start()
        {
            m_content.gameObject.SetActive(false);
            InvokeRepeating("OnUpdate", 0.2f, 0.2f);
        }

        void OnUpdate()
        {
            m_content.gameObject.SetActive(Reseption.RcClient.Instance.Rc.NotReadedMessages.Count > 0);
        }
    }
}
