/*
 * Fills a progress image with the local player's health fraction every frame, starting full and
 * keeping its last value while no local player exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class LocalPlayerHpBar : MonoBehaviour
    {
        public Image m_progress;

        void Start()
        {
            m_progress.fillAmount = 1.0f;
        }
        
        void Update ()
        {
            if (Core.Game.Instance.Rules.LocalPlayer != null) {
                m_progress.fillAmount = Core.Game.Instance.Rules.LocalPlayer.HpProgress;
            }
        }
    }
}
