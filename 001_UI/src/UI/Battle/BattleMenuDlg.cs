using UnityEngine;
using Core;

namespace UI.Battle
{
    /// <summary>
    /// In-battle menu opened by BattleUi (Escape or its button): resume closes it, exit leaves the
    /// battle for the hangar scene the way the final scoreboard does.
    /// </summary>
    public class BattleMenuDlg : MonoBehaviour
    {
        public BattleUi BattleUi { get; set; }

        public void OnPressResume()
        {
            gameObject.SetActive(false);
        }

        public void OnPressExit()
        {
            BattleUi.DumpStats();
            BattleUi.DumpEveryplay(null);
            Game.Instance.EndGame();
            Application.LoadLevel("MechAngar");
        }
    }
}
