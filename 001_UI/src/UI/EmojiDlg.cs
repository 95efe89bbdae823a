/*
 * Controls a pop-up emoji picker and the button that toggles it, colouring the button for the
 * open, closed or locked state. Lock, called after an emoji is chosen, makes toggles be ignored
 * for 4 seconds, after which UnLock restores the closed colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class EmojiDlg : MonoBehaviour
    {
        public Transform m_content;
        public EmojiItemView m_emojiItemPref;
        public Transform m_dialogView;
        public Image m_btnImage;

        public Color m_openBtnColor;
        public Color m_closeBtnColor;
		public Color m_lockBtnColor;

        bool m_lock;

        public void CloseDlg()
        {
            m_dialogView.gameObject.SetActive(false);
            // Right after SetActive(false), activeInHierarchy is false, so this always picks
            // m_closeBtnColor.
            m_btnImage.color = m_dialogView.gameObject.activeInHierarchy ? m_openBtnColor : m_closeBtnColor;
        }

        public void OnPressOpenDlg()
        {
            if (m_lock)
                return;

            m_dialogView.gameObject.SetActive(!m_dialogView.gameObject.activeInHierarchy);
            m_btnImage.color = m_dialogView.gameObject.activeInHierarchy ? m_openBtnColor:m_closeBtnColor;
        }

        public void Lock()
        {
            m_btnImage.color = m_lockBtnColor;
            m_lock = true;
            // The method is named by string, so renaming UnLock would stop the unlock from ever
            // running.
            Invoke("UnLock", 4f);
        }
        void UnLock()
        {
            m_lock = false;
            m_btnImage.color = m_closeBtnColor;
        }

        void Start()
        {
            // Only items present under the dialog at Start get an Owner, found while it is still
            // active. Items added later would hit a null Owner on click.
            var views = m_dialogView.GetComponentsInChildren<EmojiItemView>();
            foreach (var view in views)
                view.Owner = this;
            m_dialogView.gameObject.SetActive(false);
            m_btnImage.color = m_closeBtnColor;

        }
    }
}
