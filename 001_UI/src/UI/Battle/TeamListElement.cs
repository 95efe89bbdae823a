/*
 * Fills one results row from a player's stats: the localized name, kills and deaths, with the
 * m_selected marker shown only for the local player's row.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle
{
    public class TeamListElement : MonoBehaviour
    {
        public Text m_name;
        public Text m_kills;
        public Text m_death;
        public Text m_golds;
        public Text m_xp;
        public Transform m_selected;

        public void Init (MMO.Client.Unity.World.Rules.PlayerInfo info, bool bSelected)
        {
            m_name.text = Core.Game.Instance.LocalizeString(info.Name);
            m_kills.text = info.Kills.ToString();
            m_death.text = info.Deads.ToString();
            m_selected.gameObject.SetActive (bSelected);
        }
    
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
