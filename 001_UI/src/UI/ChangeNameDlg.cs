using UnityEngine;

namespace UI
{
    /// <summary>
    /// The change-name dialog. UserProfileDlg and SelectCharacterScreen only show and hide its
    /// object; SelectCharacterScreen.OnChangePlayerName shows the name again afterwards.
    /// </summary>
    public class ChangeNameDlg : MonoBehaviour
    {
    }
}
