/*
 * Fills the end-of-game results screen. BattleUi calls Init once with the winning team and every
 * player's stats. Init creates one TeamListElement per player, ordered by kills from most to
 * fewest, places each in the own-team or enemy list and marks the local avatar. The victory or
 * defeat banner and the enemy column appear only when the rules have an enemy team. Exit passes
 * the stats to the recording, shows an ad, ends the game and loads the MechAngar scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace UI.Battle
{
    public class GameFinalDlg : MonoBehaviour
    {
        public Transform m_myTeamList;
        public Transform m_enamyTeamList;
        public TeamListElement m_teamListElementPref;
        public Button m_exit;
        public Transform m_enamyTeam;
        public Transform m_victory;
        public Transform m_defeat;

        List<MMO.Client.Unity.World.Rules.PlayerInfo> m_arInfo;

        public void Init(int iWinnerTeam, List<MMO.Client.Unity.World.Rules.PlayerInfo> info)
        {
            m_arInfo = info;
            int iPlayerAvatarId = Game.Instance.NetGame.Avatar.Id;
            // Ascending by 1000000 minus kills means descending by kills. For example, 5 kills
            // (key 999995) comes before 2 kills (key 999998).
            foreach (var item in info.OrderBy(k=> 1000000 - k.Kills))
            {
                var listItem = Instantiate (m_teamListElementPref);
                // When the rules have no enemy team, every player goes into the own-team list.
                if (Game.Instance.NetGame.Avatar.Team == item.Team || !Game.Instance.Rules.HaveEnamyTeam)
                {
                    listItem.transform.SetParent(m_myTeamList, false);
                }
                else
                {
                    listItem.transform.SetParent(m_enamyTeamList, false);
                }
                listItem.Init(item, iPlayerAvatarId == item.AvatarId);
            }

            // This listener is removed again in OnDestroy.
            m_exit.onClick.AddListener(OnExit);

            m_victory.gameObject.SetActive (false);
            m_defeat.gameObject.SetActive (false);

            if (Game.Instance.Rules.HaveEnamyTeam) {
                // If the mode has no enemy team, neither banner is shown.
                if (Game.Instance.NetGame.Avatar.Team == iWinnerTeam) {
                    m_victory.gameObject.SetActive (true);
                } else {
                    m_defeat.gameObject.SetActive (true);
                }
            } 

            m_enamyTeam.gameObject.SetActive(Game.Instance.Rules.HaveEnamyTeam);
        }

        void Start()
        {

        }

        void OnDestroy()
        {
            m_exit.onClick.RemoveAllListeners();
        }

        void OnExit()
        {
            BattleUi.DumpEveryplay(m_arInfo);
            Utils.AdsManager.Instance.Show();
            Game.Instance.EndGame();
            Application.LoadLevel("MechAngar");
        }
    }
}
