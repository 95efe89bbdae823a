/*
 * One selectable emoji in the picker. A click closes the owning dialog, sends this emoji's name to
 * the server through the emoji-message operation, locks the dialog for a few seconds and logs the
 * use to Fabric Answers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class EmojiItemView : MonoBehaviour
    {
        public string m_name;
        public Image m_emoji;

        public EmojiDlg Owner { get; set; }
        public string Emoji
        {
            get
            {
                return m_name;
            }
        }

    

        void Start()
        {
            var btn = GetComponent<Button>();
            btn.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
			// Owner must have been set by EmojiDlg.Start before the click.
			Owner.CloseDlg();
            MMO.Client.Unity.Operations.Cl2Sv_SendEmojiMessage.SendRequest(Core.Game.Instance.NetGame, Emoji, null);
            // Locking after CloseDlg leaves the button in the lock colour rather than the closed
            // colour.
            Owner.Lock();
            Fabric.Answers.Answers.LogCustom("UseEmoji", new Dictionary<string, object>() { { "name", Emoji } });
        }


    }
}
