using UnityEngine;

namespace UI.Social
{
    /// <summary>
    /// The social panel of the main menu. SelectCharacterScreen toggles its object; the chat views
    /// under UI.Social.Chat live inside it.
    /// </summary>
    public class SocialDlg : MonoBehaviour
    {
    }
}
