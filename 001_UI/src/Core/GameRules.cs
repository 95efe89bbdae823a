using System.Collections.Generic;
using LevelObjects;
using MMO.Client.Unity;
using ForeignItem = MMO.Client.Unity.Items.ForeignItem;
using UnityEngine;
using Utils;

namespace Core
{
    /// <summary>
    /// The battle level's rules object: it creates a view for each item the game connection
    /// reports (Player for the local avatar, ForeignPlayer for the others), attaches it, and
    /// destroys it when the item leaves.
    /// </summary>
    public class GameRules : MonoBehaviour
    {
        /// <summary>
        /// Parent of the name labels.
        /// </summary>
        public RectTransform m_canvas;
        public Player m_playerPrefab;
        public ForeignPlayer m_foreignPlayerPrefab;
        /// <summary>
        /// Camera poses of the two teams' start; handed to the local player, which uses one.
        /// </summary>
        public Transform m_cameraPivotTeam1;
        public Transform m_cameraPivotTeam2;
        /// <summary>
        /// False for a level where every player plays for himself.
        /// </summary>
        public bool m_haveEnamyTeam = true;

        private Dictionary<Item, ItemView> m_views = new Dictionary<Item, ItemView>();

        public Player LocalPlayer { get; private set; }

        public bool HaveEnamyTeam { get { return m_haveEnamyTeam; } }

        /// <summary>
        /// Registers in Start, when the scene's fields are set, so the views of items that came
        /// before are made then.
        /// </summary>
        private void Start()
        {
            // The item views run through the update queue.
            UpdateQueue.Require();
            Game.Instance.SetRules(this);
        }

        private void OnDestroy()
        {
            UpdateQueue.Release();
        }

        public void OnItemAdded(Item item)
        {
            if (m_views.ContainsKey(item))
            {
                return;
            }
            ItemView view;
            if (item.IsMine)
            {
                Player player = Instantiate(m_playerPrefab, item.Position, Quaternion.Euler(0, item.Rotation, 0));
                player.m_cameraPivotTeam1 = m_cameraPivotTeam1;
                player.m_cameraPivotTeam2 = m_cameraPivotTeam2;
                view = player;
            }
            else if (item is ForeignItem)
            {
                view = Instantiate(m_foreignPlayerPrefab, item.Position, Quaternion.Euler(0, item.Rotation, 0));
            }
            else
            {
                return;
            }
            m_views.Add(item, view);
            view.AttachTo(item);
        }

        /// <summary>
        /// The view goes after its own delay, so it can finish what it shows.
        /// </summary>
        public void OnItemRemoved(Item item)
        {
            ItemView view;
            if (m_views.TryGetValue(item, out view))
            {
                m_views.Remove(item);
                if (view == LocalPlayer)
                {
                    LocalPlayer = null;
                }
                Destroy(view.gameObject, view.DestroyDelay);
            }
        }

        public void OnCreatePlayer(Player player)
        {
            LocalPlayer = player;
        }

        /// <summary>
        /// Marks every other player's label as enemy or friend for the local player's new team.
        /// </summary>
        public void OnCangePlayerTeam(Player player, int iTeam)
        {
            foreach (var view in m_views.Values)
            {
                ForeignPlayer foreign = view as ForeignPlayer;
                if (foreign != null && foreign.Lable != null)
                {
                    foreign.Lable.IsEnemy = m_haveEnamyTeam && foreign.Item.Team != iTeam;
                }
            }
        }
    }
}
