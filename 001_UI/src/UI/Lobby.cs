/*
 * Waits in a matchmaking lobby: on start it asks the server for a game with the chosen vehicle and
 * shows a mm:ss wait timer. When the server answers with a host and level, OnRequestJoinGame
 * stores the level and initializes the game with that host. Game_OnConnectingResult then loads
 * that level on success, or returns to the Start scene, reports the failure and disconnects. Both
 * handlers are subscribed in Start and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Fabric;
using LevelObjects;
using MMO.Client.Unity;
using Reseption;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class Lobby : MonoBehaviour
    {
        public Text m_findGameTimer;
        private DateTime m_startTime;
        private string m_strLevelName;
        /// <summary>
        /// Vehicle id sent with the game request; it must be set before Start runs, since Start
        /// reads it once.
        /// </summary>
        public static int SelectedVehicle { get; set; }

        private void Start()
        {
            m_startTime = DateTime.Now;
            RcClient.Instance.Rc.OnRequestJoinGame += OnRequestJoinGame;
            Core.Game.Instance.OnConnectingResult += Game_OnConnectingResult;
            MMO.Client.Unity.Operations.GameRequest.SendRequest(RcClient.Instance.Rc, SelectedVehicle);
            UnityEngine.Analytics.Analytics.CustomEvent("LobbyStart");
        }
        
        public void OnCancelRequest()
        {
        }

        private void OnDestroy() {
            Core.Game.Instance.OnConnectingResult -= Game_OnConnectingResult;
            RcClient.Instance.Rc.OnRequestJoinGame -= OnRequestJoinGame;
        }

        void Game_OnConnectingResult(bool bIsConnected)
        {
            Debug.Log("Game_OnConnectingResult LOAD_LEVEL:" + m_strLevelName + " - Connected:" + bIsConnected.ToString());
            if (bIsConnected)
            {
                Application.LoadLevel(m_strLevelName);
            }
            else
            {
                Application.LoadLevel("Start");
                
                // Failure details sent to the analytics service: level, reachability, system
                // language and, when a game instance exists, the server address.
                var param = new Dictionary<string, object>();
                param.Add("level", m_strLevelName);
                param.Add("internet", Application.internetReachability.ToString());
                param.Add("lang", Application.systemLanguage.ToString());
                if (Core.Game.Instance != null)
                {
                    param.Add("host", Core.Game.Instance.Settings.ServerAddress);
                }
                Fabric.Answers.Answers.LogCustom("LobbyDisconnect", param);
                if (RcClient.Instance != null)
                {
                    RcClient.Instance.Disconnect();
                }
            }
        }

        private void OnRequestJoinGame(string host, string level)
        {
            Debug.Log("OnRequestJoinGame LEVEL:" + level + "  HOST:" + host);
            m_strLevelName = level;
            // A fresh settings object per request; only the address and application name are set
            // before Init.
            Core.GameSettings settings = new Core.GameSettings();
            settings.ServerAddress = host;
            settings.ApplicationName = "MMO";

            Core.Game.Instance.Init(settings);
        }

        void Update()
        {
            // Minutes and Seconds are the 0–59 components of the elapsed time, each padded to two
            // digits, so 75 seconds shows as 01:15.
            TimeSpan timeSpan = DateTime.Now - m_startTime;

            if (timeSpan.Minutes == 0)
            {
                m_findGameTimer.text = "00";
            }
            else if (timeSpan.Minutes < 10)
            {
                m_findGameTimer.text = "0" + timeSpan.Minutes;
            }
            else
            {
                m_findGameTimer.text = timeSpan.Minutes.ToString();
            }

            if (timeSpan.Seconds < 10)
            {
                m_findGameTimer.text = m_findGameTimer.text + ":" + "0" + timeSpan.Seconds;
            }
            else
            {
                m_findGameTimer.text = m_findGameTimer.text + ":" + timeSpan.Seconds;
            }
        }
    }
}
