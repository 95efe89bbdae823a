using UnityEngine;
using Core;
using MMO.Client.Unity;
using MMO.Client.Unity.World.Rules;

namespace UI.Battle
{
    /// <summary>
    /// Team list toggled from the battle HUD: one TeamListElement row under m_list for every player
    /// in the game, the local player's row marked.
    /// </summary>
    public class TeamListDlg : MonoBehaviour
    {
        public Transform m_list;
        public TeamListElement m_teamListElementPref;

        /// <summary>
        /// Each opening rebuilds the rows from the players in the world, so those that entered
        /// before the HUD started are listed and those that left are not.
        /// </summary>
        public void Show(bool bShow)
        {
            gameObject.SetActive(bShow);
            if (!bShow)
            {
                return;
            }
            for (int i = 0; i < m_list.childCount; i++)
            {
                Destroy(m_list.GetChild(i).gameObject);
            }
            foreach (Item item in Game.Instance.Items)
            {
                AddRow(item);
            }
        }

        /// <summary>
        /// BattleUi forwards Core.Game's OnConnectPlayer here; a player entering while the list is
        /// open gets a row at once.
        /// </summary>
        public void OnConnectPlayer(Item item)
        {
            if (gameObject.activeInHierarchy)
            {
                AddRow(item);
            }
        }

        void AddRow(Item item)
        {
            var row = Instantiate(m_teamListElementPref);
            row.transform.SetParent(m_list, false);
            row.Init(new PlayerInfo() { AvatarId = item.Id, Team = item.Team, Name = item.Property[ItemPropertiesName.Name] as string }, item.IsMine);
        }
    }
}
