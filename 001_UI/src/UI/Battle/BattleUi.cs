/*
 * Drives the in-battle HUD. Start subscribes to game events and OnDestroy unsubscribes from them.
 * A local player's death shows a respawn countdown and then reopens the weapon setup dialog, while
 * game end creates the results dialog and sends an analytics event. A half-second coroutine
 * refreshes the ping/fps label and keeps the ping sum and maximum, which the end event reports.
 * Buttons and keys toggle the battle menu, tactics camera and team list, and a record button
 * starts and stops an Everyplay capture whose metadata the static DumpEveryplay fills from the
 * local player's stats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity;
using Core;
using UI.MechSetup;

namespace UI.Battle
{
    public class BattleUi : MonoBehaviour
    {
        public GameFinalDlg m_finalDlgPref;
        public Button m_videorecordBtn;
        public RespTimeDlg m_respTimeCounter;
        public BattleMenuDlg m_battleMenu;
        public TeamListDlg m_teamListDlg;
        /// <summary>
        /// Two indicators that swap. Index 0 is shown while the team list is open and index 1 while
        /// it is closed.
        /// </summary>
        public Transform[] m_teamListStates;
        /// <summary>
        /// Index 0 is shown when the camera switcher's m_gameMode is true after switching, and
        /// index 1 when it is false.
        /// </summary>
        public Transform[] m_tacticsCamStates;
        public Text m_textPing;
        public SetupWeapons m_setupDlg;


        int m_iGoldsForEveryplay = 0;

        float m_fStartBattleTime;
        /// <summary>
        /// Running sum of ping readings: the first reading, then one more every half second from
        /// UpdatePingTime.
        /// </summary>
        int m_iAccumPing;
        /// <summary>
        /// Highest ping seen this battle, reported as "maxping" in the BattleEnd analytics event.
        /// </summary>
        int m_iMaxPing = 0;
        int m_iAccumFps;
        int m_iMinFps = 0;

        public void OnPressBrifingExit()
        {
           
        }
        public void OnShowBattleMenu()
        {
            // The back reference is set before activation, so anything the menu runs on being
            // enabled can already use it.
            m_battleMenu.BattleUi = this;
            m_battleMenu.gameObject.SetActive(true);
        }

        public void OnShowTacticsMode()
        {
            var cam = Camera.main;
            var tacticsCamSwitcher = cam.GetComponent<LevelObjects.TacticsCameraSwitcher>();
            // The main camera must carry a TacticsCameraSwitcher. The state icons are read after
            // SwitchMode, so they reflect the mode just entered.
            tacticsCamSwitcher.SwitchMode();
            m_tacticsCamStates[0].gameObject.SetActive(tacticsCamSwitcher.m_gameMode);
            m_tacticsCamStates[1].gameObject.SetActive(!tacticsCamSwitcher.m_gameMode);
		}

        public void OnShowCommandsInfoDlg()
        {
            // activeInHierarchy picks the direction, so one handler both opens a hidden list and
            // closes a visible one.
            if (!m_teamListDlg.gameObject.activeInHierarchy)
            {
                m_teamListStates[0].gameObject.SetActive(true);
                m_teamListStates[1].gameObject.SetActive(false);
                m_teamListDlg.Show(true);

            }
            else
            {
                m_teamListStates[0].gameObject.SetActive(false);
                m_teamListStates[1].gameObject.SetActive(true);
                m_teamListDlg.Show(false);
            }
        }


        /// <summary>
        /// Time.time when the current recording began, used to enforce the minimum length before
        /// the button may stop it.
        /// </summary>
        float m_recordStartTime = 0;

        public void OnPressVideorecordBtn()
        {
            // On platforms where Everyplay or its recording is unsupported, the button does
            // nothing.
            if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported())
            {
                if (!Everyplay.IsRecording())
                {
                    m_recordStartTime = Time.time;
                    Everyplay.StartRecording();
                    StartCoroutine(AnimateRecBtn());
                }
                else
                {
                    // A second press only stops recordings older than 20 seconds. For example,
                    // with a start at 100 s, a press at 115 s is ignored and a press at 121 s
                    // stops and opens sharing. Passing null leaves all metadata at 0.
                    if (Everyplay.IsRecording() && Time.time - m_recordStartTime > 20)
                        DumpEveryplay(null);
                }
            }
        }

        /// <summary>
        /// Blinks the record button red every half second. The recording check comes after the
        /// colour is restored, so the loop exits on the original colour, and the final line
        /// restores it once more.
        /// </summary>
        IEnumerator AnimateRecBtn()
        {
            var spColor = m_videorecordBtn.image.color;
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                m_videorecordBtn.image.color = Color.red;
                yield return new WaitForSeconds(0.5f);
                m_videorecordBtn.image.color = spColor;
                if (!Everyplay.IsRecording()) break;
            }
            m_videorecordBtn.image.color = spColor;
        }

        void Start()
        {
            m_fStartBattleTime = Time.time;

            Application.targetFrameRate = 50;
            m_respTimeCounter.gameObject.SetActive(false);

            // Every handler added here is removed in OnDestroy. Game.Instance must already exist
            // when this component starts.
            Game.Instance.OnGameEndResult += OnGameEndResult;
            Game.Instance.OnLocalPlayerDeath += OnLocalPlayerDeath;
            Game.Instance.OnConnectPlayer += OnConnectPlayer;
            Game.Instance.OnGameRulesEvent += OnGameRulesEvent;

            StartCoroutine(UpdatePingTime());

			Camera.main.depthTextureMode = DepthTextureMode.None;

            UnityEngine.Analytics.Analytics.CustomEvent("BattleStart", new Dictionary<string, object>() {
                {"ping", Game.Instance.NetGame.PingTime},
            });

            // The setup dialog opens at battle start, and again after each respawn delay in
            // ShowSetupDlgAfterTimer.
            m_setupDlg.gameObject.SetActive(true);
        }

        void Update()
		{
			// U deactivates this whole HUD object. That also halts this component's Update and its
			// running coroutines (ping label, record blink), so the key cannot bring the HUD back.
			if( Input.GetKeyDown(KeyCode.U))
			{
				gameObject.SetActive(false);
			}
            if (Input.GetKeyDown(KeyCode.Escape))
                OnShowBattleMenu();

            if (Input.GetKeyDown(KeyCode.JoystickButton1))
                OnShowTacticsMode();

             if (Input.GetKeyDown(KeyCode.JoystickButton2))
                OnShowCommandsInfoDlg();
        }

        void OnLocalPlayerDeath() 
        {
            m_respTimeCounter.gameObject.SetActive(true);
            // The counter and the delayed dialog both read the same spawn delay. The counter gets
            // it cast to int, while the wait uses it unrounded.
            m_respTimeCounter.ShowTimer((int) NetGame.Instance.Scene.RulesImpl.GetSpawnDelay());
            StartCoroutine(ShowSetupDlgAfterTimer());
        }

        IEnumerator ShowSetupDlgAfterTimer()
        {
            yield return new WaitForSeconds(NetGame.Instance.Scene.RulesImpl.GetSpawnDelay());
            m_setupDlg.gameObject.SetActive(true);
        }

        /// <summary>
        /// Mirrors the four subscriptions from Start, then stops any recording still running and
        /// opens sharing with zeroed metadata.
        /// </summary>
        void OnDestroy()
        {
            Game.Instance.OnConnectPlayer -= OnConnectPlayer;
            Game.Instance.OnLocalPlayerDeath -= OnLocalPlayerDeath;
            Game.Instance.OnGameEndResult -= OnGameEndResult;
            Game.Instance.OnGameRulesEvent -= OnGameRulesEvent;
            DumpEveryplay(null);
        }

        void OnConnectPlayer(Item item)
        {
           m_teamListDlg.OnConnectPlayer(item);
        }

        IEnumerator UpdateFrameTime()
        {
            m_iAccumFps = (int)(1f / Time.deltaTime);
            m_iMinFps = m_iAccumFps;
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                int iFps = (int)(1f / Time.deltaTime);
                m_iAccumFps += iFps;
                if (iFps < m_iMinFps)
                    m_iMinFps = iFps;
                
            }
        }

        IEnumerator UpdatePingTime()
        {
            // The maximum and the sum are both seeded with the first reading before the
            // half-second loop begins.
            m_iMaxPing = Game.Instance.NetGame.PingTime;
            m_iAccumPing = Game.Instance.NetGame.PingTime;
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                // fps comes from the current frame alone. For example, a deltaTime of 0.02 shows
                // "fps:50".
                m_textPing.text = "Ping: " + Game.Instance.NetGame.PingTime.ToString() + "ms | fps:" + ((int)(1f / Time.deltaTime)).ToString();
                m_iAccumPing += Game.Instance.NetGame.PingTime;
                if (Game.Instance.NetGame.PingTime > m_iMaxPing)
                    m_iMaxPing = Game.Instance.NetGame.PingTime;
            }
        }

        public void DumpStats()
        {
            var time = Time.time - m_fStartBattleTime;

            float middlePing = m_iAccumPing * 2f / time;

            float middleFps = m_iAccumFps * 2f / time;
        }

        /// <summary>
        /// Static so GameFinalDlg's exit can pass the final stats. The four metadata values start
        /// at 0 and are overwritten only if the list holds an entry whose AvatarId matches the
        /// local avatar. Stopping and the sharing modal happen only while a recording is running.
        /// </summary>
        public static void DumpEveryplay(List<MMO.Client.Unity.World.Rules.PlayerInfo> arInfo)
        {
            if (Everyplay.IsRecording())
            {
                Everyplay.SetMetadata("score", 0);
                Everyplay.SetMetadata("golds", 0);
                Everyplay.SetMetadata("kills", 0);
                Everyplay.SetMetadata("death", 0);

                if (arInfo != null)
                {

                    int iPlayerAvatarId = Game.Instance.NetGame.Avatar.Id;
                    foreach (var info in arInfo)
                    {
                        if (info.AvatarId == iPlayerAvatarId)
                        {
                            Everyplay.SetMetadata("score", info.Xp);
                            Everyplay.SetMetadata("golds", info.Golds);
                            Everyplay.SetMetadata("kills", info.Kills);
                            Everyplay.SetMetadata("death", info.Deads);
                            break;
                        }
                    }
                }
                Everyplay.StopRecording();
                Everyplay.ShowSharingModal();
            }
        }
        void OnGameRulesEvent(int iEvent, Hashtable param)
        {


            if (iEvent == 1)
            {
                double? timer = param["timer"] as double?;
                if (timer.HasValue)
                {
                }
            }
        }

        /// <summary>
        /// Formats seconds as h:mm:ss from one hour up, otherwise m:ss. For example, 3725 gives
        /// "1:02:05", 65 gives "1:05" and 7 gives "0:07".
        /// </summary>
        public static string Time2Str(int iTime)
        {
            int iSeconds = 0;
            int iMin = 0;
            int iHour = 0;
            int iTotalTime = iTime;

            if (iTotalTime >= 3600)
            {
                iHour = iTotalTime / 3600;
                iTotalTime = iTotalTime % 3600;
            }

            if (iTotalTime >= 60)
            {
                iMin = iTotalTime / 60;
                iTotalTime = iTotalTime % 60;
            }

            iSeconds = iTotalTime;

            string str = string.Empty;
            if (iHour > 0)
                str = iHour.ToString() + ":";
            // Minutes get a leading zero only after an hour part. Without hours the minute count
            // is printed as is.
            if (iMin < 10 && iHour > 0)
                str = str + "0" + iMin.ToString() + ":";
            else
                str = str + iMin.ToString() + ":";
            if (iSeconds < 10)
            {
                if (iMin > 0 || iHour > 0)
                {
                    str = str + "0" + iSeconds.ToString();
                }
                else
                {
                    str = str + "0" + iSeconds.ToString();
                }
            }
            else
                str = str + iSeconds.ToString();
            return str;

        }

        /// <summary>
        /// Builds the results dialog under this HUD, then sends BattleEnd only when the local
        /// avatar appears in arInfo.
        /// </summary>
        void OnGameEndResult(int iWinnerTeam, List<MMO.Client.Unity.World.Rules.PlayerInfo> arInfo)
        {
            DumpStats();

            var dlg = Instantiate(m_finalDlgPref);
            // Passing false keeps the prefab's local UI layout instead of preserving its world
            // position.
            dlg.transform.SetParent(transform, false);

            dlg.Init(iWinnerTeam, arInfo);

            int iPlayerAvatarId = Game.Instance.NetGame.Avatar.Id;
            foreach (var info in arInfo)
            {
                if (info.AvatarId == iPlayerAvatarId)
                {
                    UnityEngine.Analytics.Analytics.CustomEvent("BattleEnd", new Dictionary<string, object>() {
                        {"maxping", m_iMaxPing},
                        {"score", info.Xp},
                        {"golds", info.Golds},
                        {"kills", info.Kills},
                        {"death", info.Deads},
                    });
                    break;
                }
            }
        }
    }
}
