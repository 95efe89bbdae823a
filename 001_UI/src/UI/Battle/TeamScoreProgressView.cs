/*
 * Shows one team's domination score as a fill bar and a number. m_isFriend decides whether the
 * view tracks the local avatar's team or the other team. Score changes arrive through
 * onGameRulesPropertyChanged. On connect, both team scores are read from the rules and fed through
 * the same handler, so the bar starts at the current value.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Server.World.Objects;
using MMO.Client.Unity;
using MMO.Common.World.Rules;
using TMPro;
using Core;

namespace UI.Battle
{
    public class TeamScoreProgressView : MonoBehaviour
    {
        public bool m_isFriend;
        public Image m_progress;
        public TextMeshProUGUI m_cout;
        /// <summary>
        /// Read from the rules on the first handled score update and then reused. It is boxed and
        /// unboxed as int? when used.
        /// </summary>
        object m_maxScore;

        public void UpdateProgress(int score, int maxScore)
        {
            // For example, a score of 30 with a maximum of 100 fills 0.3.
            m_progress.fillAmount = (float) score / maxScore;
            m_cout.text = score.ToString();

        }

        void Start()
        {
            Game.Instance.OnConnectPlayer += OnConnectPlayer;
            Game.Instance.onGameRulesPropertyChanged += OnGameRulesPropertyChanged;
            // The avatar may have connected before this view existed.
            Game.Instance.WaitPlayerConnected(OnConnectPlayer);
        }

        void OnDestroy()
        {
            Game.Instance.OnConnectPlayer -= OnConnectPlayer;
            Game.Instance.onGameRulesPropertyChanged -= OnGameRulesPropertyChanged;
        }

        void OnConnectPlayer(MMO.Client.Unity.Item obj)
        {
            OnGameRulesPropertyChanged(Domination.ScoreTeam1, Game.Instance.NetGame.Scene.RulesImpl.GetProperty(Domination.ScoreTeam1));
            OnGameRulesPropertyChanged(Domination.ScoreTeam2, Game.Instance.NetGame.Scene.RulesImpl.GetProperty(Domination.ScoreTeam2));
        }

        void OnGameRulesPropertyChanged (string name, object value)

        {
            // Maps the property name to team 1 or 2. Other properties leave 0 and are ignored, as
            // are updates that arrive before the avatar exists.
            int iTeam = 0;
            if (name == Domination.ScoreTeam1)
                iTeam = 1;
            if (name == Domination.ScoreTeam2)
                iTeam = 2;

            if (iTeam != 0 && NetGame.Instance.Avatar != null)
            {
                if (m_maxScore == null)
                    m_maxScore = NetGame.Instance.Scene.RulesImpl.GetProperty(Domination.MaxScore);

                // A friend view takes its own team's score and an enemy view the other team's. For
                // example, with the avatar on team 2, a ScoreTeam1 change updates only enemy
                // views.
                if (NetGame.Instance.Avatar.Team == iTeam && m_isFriend)
                {
                    UpdateProgress(((int?)value).Value, ((int?)m_maxScore).Value);
                }

                if (NetGame.Instance.Avatar.Team != iTeam && !m_isFriend)
                {
                    UpdateProgress(((int?)value).Value, ((int?)m_maxScore).Value);
                }
            }
        }
    }
}
