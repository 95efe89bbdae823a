/*
 * Ban dialog for one chat message. The caller fills the properties before enabling it, and
 * OnEnable shows the name and hides the duration buttons. Ban sends the chosen hours with the
 * channel, name, message and account id, then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.Reseption;

namespace UI.Social.Chat
{
    public class ChatBanHammerDlg : MonoBehaviour
    {
        public Text m_userName;
        public Transform m_buttons;

        public int ChannelId { get; set; }
        public int AcclId { get; set; }
        public string UserName { get; set; }
        public string Message { get; set; }

        void OnEnable()
        {
            m_userName.text = UserName;
            m_buttons.gameObject.SetActive(false);
        }


        public void OnActivateBanHammer()
        {
            m_buttons.gameObject.SetActive(true);
        }

        public void Ban(int iHours)
        {
            Reseption.RcClient.Instance.Rc.TryBanChat(ChannelId, UserName, Message, iHours, AcclId);
            Exit();
        }

        public void Exit()
        {
            gameObject.SetActive(false);
        }
    }
}
