/*
 * Holds the scene references, channel id and last message id for one chat channel entry; it has no
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Social.Chat
{
    public class ChannelItemView : MonoBehaviour
    {
        public Transform m_active;
        public Transform m_noactive;
        public int m_chatChannelId;
        public Button m_activationBtn;
        public Text m_channelName;


        public int LastMessageId { get; set; }
    }
}
