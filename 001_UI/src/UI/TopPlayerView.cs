/*
 * Displays the leaderboard: five top rows and a three-row block around the local player, fed by
 * the client's Top5Info cache. OnEnable requests data when none exists or when the cache is older
 * than 180 seconds, and redraws at once from any cached data. New data arrives through the
 * onUpdateData event, subscribed in Start. That event calls UpdateStats, which rewrites every row
 * and fades the panel in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MMO.Client.Unity.Reseption;

namespace UI
{
    public class TopPlayerView : MonoBehaviour
    {
        public CanvasGroup m_content;
        public TopPlayerViewItem[] m_itemsTop5;
        public TopPlayerViewItem[] m_itemsMyPos;
        
        private void Start()
        {
            m_content.alpha = 0;
            Reseption.RcClient.Instance.Rc.Top5Info.onUpdateData += UpdateStats;
        }

        private void OnDestroy()
        {
            Reseption.RcClient.Instance.Rc.Top5Info.onUpdateData -= UpdateStats; 
        }

        private void OnEnable()
        {
            if (!Reseption.RcClient.Instance.Rc.Top5Info.Inited)
            {
                Reseption.RcClient.Instance.Rc.Top5Info.TryUpdateData(Reseption.RcClient.Instance.Rc);
            }
            else
            {
                // DataTime is compared with Time.time, so the age is in seconds. For example, data
                // fetched at 100 and viewed at 300 is 200 s old: a refresh is requested while the
                // old rows are still drawn.
                float timeDiff = Time.time - Reseption.RcClient.Instance.Rc.Top5Info.DataTime;
                if (timeDiff > 180)
                {
                    Reseption.RcClient.Instance.Rc.Top5Info.TryUpdateData(Reseption.RcClient.Instance.Rc);
                }
                UpdateStats();
            }
        }

        /// <summary>
        /// Every row is first reset to "-", so entries missing from the new data don't keep stale
        /// text.
        /// </summary>
        void UpdateStats()
        {
            if (!Reseption.RcClient.Instance.Rc.Top5Info.Inited)
            {
                return;
            }

            foreach(var item in m_itemsMyPos)
            {
                item.m_name.text = "-";
                item.m_position.text = "-";
                item.m_xp.text = "-";
            }

            foreach (var item in m_itemsTop5)
            {
                item.m_name.text = "-";
                item.m_position.text = "-";
                item.m_xp.text = "-";
            }

            // A positive xp on the player's own entry marks the relative block as filled; the
            // neighbours above and below are shown where they exist.
            if (Reseption.RcClient.Instance.Rc.Top5Info.MyPos.xp > 0)
            {
                // Row 0 holds the player just above, row 1 the local player and row 2 the player
                // just below.
                if (Reseption.RcClient.Instance.Rc.Top5Info.RelativeTop.xp > 0)
                {
                    m_itemsMyPos[0].m_position.text = Reseption.RcClient.Instance.Rc.Top5Info.RelativeTop.pos.ToString();
                    m_itemsMyPos[0].m_name.text = Core.Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.Top5Info.RelativeTop.name);
                    m_itemsMyPos[0].m_xp.text = Reseption.RcClient.Instance.Rc.Top5Info.RelativeTop.xp.ToString();
                }
                m_itemsMyPos[1].m_position.text = Reseption.RcClient.Instance.Rc.Top5Info.MyPos.pos.ToString();
                m_itemsMyPos[1].m_name.text = Core.Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.Top5Info.MyPos.name);
                m_itemsMyPos[1].m_xp.text = Reseption.RcClient.Instance.Rc.Top5Info.MyPos.xp.ToString();

                if (Reseption.RcClient.Instance.Rc.Top5Info.RelativeBottom.xp > 0)
                {
                    m_itemsMyPos[2].m_position.text = Reseption.RcClient.Instance.Rc.Top5Info.RelativeBottom.pos.ToString();
                    m_itemsMyPos[2].m_name.text = Core.Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.Top5Info.RelativeBottom.name);
                    m_itemsMyPos[2].m_xp.text = Reseption.RcClient.Instance.Rc.Top5Info.RelativeBottom.xp.ToString();
                }
            }

            // Rows follow Top5 indices, so m_itemsTop5 needs at least as many entries as Top5;
            // null or zero-xp entries keep "-".
            for (int i = 0; i < Reseption.RcClient.Instance.Rc.Top5Info.Top5.Length; ++i)
            {
                if (Reseption.RcClient.Instance.Rc.Top5Info.Top5[i] != null && Reseption.RcClient.Instance.Rc.Top5Info.Top5[i].xp > 0)
                {
                    m_itemsTop5[i].m_name.text = Core.Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.Top5Info.Top5[i].name);
                    m_itemsTop5[i].m_position.text = Reseption.RcClient.Instance.Rc.Top5Info.Top5[i].pos.ToString();
                    m_itemsTop5[i].m_xp.text = Reseption.RcClient.Instance.Rc.Top5Info.Top5[i].xp.ToString();
                }
            }
            // Coroutines cannot start on an inactive object, so the panel is made fully visible
            // directly instead of fading.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(AnimateShow());
            }
            else
            {
                m_content.alpha = 1;
            }
        }

        /// <summary>
        /// Adds 0.02 alpha every 0.02 s, starting from the current value, and stops once past 1;
        /// starting from 0 that takes about 50 steps, roughly one second.
        /// </summary>
        IEnumerator AnimateShow()
        {
            float alpha = m_content.alpha;
            while (true)
            {
                yield return new WaitForSeconds(0.02f);
                alpha += 0.02f;
                m_content.alpha = alpha;
                if (alpha > 1) break;
            }
        }
    }
}
