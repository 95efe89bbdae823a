using System;
using System.Collections;
using System.Collections.Generic;
using MMO.Client.Unity;
using MMO.Client.Unity.World.Rules;
using UI;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The game session kept across scenes: it owns the game server connection (NetGame), serves
    /// it each frame, re-raises its events for the UI and hands the items it reports to the
    /// battle level's rules object.
    /// </summary>
    public class Game : MonoBehaviour
    {
        private static Game s_instance;

        private NetGame m_netGame;
        private List<Action<Item>> m_arWaitPlayer = new List<Action<Item>>();

        public event Action<bool> OnConnectingResult;
        public event Action<int, List<PlayerInfo>> OnGameEndResult;
        public event Action OnLocalPlayerDeath;
        public event Action<Item> OnConnectPlayer;
        public event Action<int, Hashtable> OnGameRulesEvent;
        public event Action<string, object> onGameRulesPropertyChanged;

        /// <summary>
        /// Created on first use when no scene holds one.
        /// </summary>
        public static Game Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GameObject("Game").AddComponent<Game>();
                }
                return s_instance;
            }
        }

        public NetGame NetGame { get { return m_netGame; } }

        public GameSettings Settings { get; private set; }

        /// <summary>
        /// The battle level's rules; set by the rules object when its level starts.
        /// </summary>
        public GameRules Rules { get; private set; }

        /// <summary>
        /// The items now in the world.
        /// </summary>
        public IEnumerable<Item> Items { get { return m_netGame.Items; } }

        private void Awake()
        {
            // A second instance destroys itself so only one session exists.
            if (s_instance != null && s_instance != this)
            {
                Destroy(gameObject);
                return;
            }
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (object.ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }

        private void Update()
        {
            if (m_netGame != null)
            {
                m_netGame.Service();
            }
        }

        /// <summary>
        /// Connects a new game connection to the server in settings; OnConnectingResult tells the
        /// outcome. A previous connection stops reporting to this object.
        /// </summary>
        public void Init(GameSettings settings)
        {
            Settings = settings;
            if (m_netGame != null)
            {
                Subscribe(m_netGame, false);
            }
            m_netGame = new NetGame();
            Subscribe(m_netGame, true);
            m_netGame.Connect(settings.ServerAddress, settings.ApplicationName);
        }

        private void Subscribe(NetGame netGame, bool bAdd)
        {
            if (bAdd)
            {
                netGame.OnConnectingResult += NetGame_OnConnectingResult;
                netGame.OnItemAdded += NetGame_OnItemAdded;
                netGame.OnItemRemoved += NetGame_OnItemRemoved;
                netGame.OnGameEndResult += NetGame_OnGameEndResult;
                netGame.OnGameRulesEvent += NetGame_OnGameRulesEvent;
                netGame.OnGameRulesPropertyChanged += NetGame_OnGameRulesPropertyChanged;
            }
            else
            {
                netGame.OnConnectingResult -= NetGame_OnConnectingResult;
                netGame.OnItemAdded -= NetGame_OnItemAdded;
                netGame.OnItemRemoved -= NetGame_OnItemRemoved;
                netGame.OnGameEndResult -= NetGame_OnGameEndResult;
                netGame.OnGameRulesEvent -= NetGame_OnGameRulesEvent;
                netGame.OnGameRulesPropertyChanged -= NetGame_OnGameRulesPropertyChanged;
            }
        }

        /// <summary>
        /// Leaves the game and disconnects; the connection keeps being served until Init replaces
        /// it, so its disconnect is delivered.
        /// </summary>
        public void EndGame()
        {
            m_netGame.EndGame();
            m_arWaitPlayer.Clear();
        }

        /// <summary>
        /// Called by the rules object of a level once its fields are set; it then builds the
        /// views of the items already in the world, which take the properties they missed.
        /// </summary>
        public void SetRules(GameRules rules)
        {
            Rules = rules;
            foreach (var item in Items)
            {
                rules.OnItemAdded(item);
                item.ApplyProperties();
            }
        }

        /// <summary>
        /// Calls cb with the local avatar once it is in the world, at once when it already is.
        /// </summary>
        public void WaitPlayerConnected(Action<Item> cb)
        {
            if (m_netGame != null && m_netGame.Avatar != null)
            {
                cb(m_netGame.Avatar);
            }
            else
            {
                m_arWaitPlayer.Add(cb);
            }
        }

        /// <summary>
        /// The text of key in the selected language; a string that is not a key (a player's name)
        /// is returned as it is.
        /// </summary>
        public string LocalizeString(string key)
        {
            string strText;
            if (string.IsNullOrEmpty(key) || !LocalizedText.TryGetText(key, out strText))
            {
                return key;
            }
            return strText;
        }

        public void OnDeathLocalPlayer()
        {
            if (OnLocalPlayerDeath != null)
            {
                OnLocalPlayerDeath();
            }
        }

        void NetGame_OnConnectingResult(bool bConnected)
        {
            if (OnConnectingResult != null)
            {
                OnConnectingResult(bConnected);
            }
        }

        void NetGame_OnItemAdded(Item item)
        {
            if (Rules != null)
            {
                Rules.OnItemAdded(item);
            }
            if (item.IsMine)
            {
                // Handlers run on a copy, so one may wait again without being called twice.
                var arWait = m_arWaitPlayer.ToArray();
                m_arWaitPlayer.Clear();
                foreach (var cb in arWait)
                {
                    cb(item);
                }
            }
            if (OnConnectPlayer != null)
            {
                OnConnectPlayer(item);
            }
        }

        void NetGame_OnItemRemoved(Item item)
        {
            if (Rules != null)
            {
                Rules.OnItemRemoved(item);
            }
        }

        void NetGame_OnGameEndResult(int iWinnerTeam, List<PlayerInfo> arInfo)
        {
            if (OnGameEndResult != null)
            {
                OnGameEndResult(iWinnerTeam, arInfo);
            }
        }

        void NetGame_OnGameRulesEvent(int iEvent, Hashtable data)
        {
            if (OnGameRulesEvent != null)
            {
                OnGameRulesEvent(iEvent, data);
            }
        }

        void NetGame_OnGameRulesPropertyChanged(string strName, object value)
        {
            if (onGameRulesPropertyChanged != null)
            {
                onGameRulesPropertyChanged(strName, value);
            }
        }
    }
}
