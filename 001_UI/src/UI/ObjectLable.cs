/*
 * Places a tank's HUD label each frame by projecting Anchore through the main camera. It recolours
 * the name and HP bar by role whenever LocalPlayer or IsEnemy is set. The emoji text starts hidden
 * from Awake, is shown by OnShowEmoji, and is turned off again by the HideEmoji coroutine after
 * the delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Name, HP bar and emoji of a tank on the HUD canvas. It follows its anchor on screen and
    /// removes itself once the anchor is gone.
    /// </summary>
    public class ObjectLable : MonoBehaviour
    {
        public Text m_name;
        public Image m_hpBar;
        public Text m_emoji;
        public float m_emojiTime = 3.0f;
        public Color m_friendColor = Color.green;
        public Color m_enemyColor = Color.red;
        public Color m_localColor = Color.white;

        private bool m_bEnemy;
        private bool m_bLocalPlayer;

        public Transform Anchore { get; set; }

        public bool LocalPlayer
        {
            get { return m_bLocalPlayer; }
            set { m_bLocalPlayer = value; UpdateColor(); }
        }

        public bool IsEnemy
        {
            get { return m_bEnemy; }
            set { m_bEnemy = value; UpdateColor(); }
        }

        private void Awake()
        {
            if (m_emoji != null)
            {
                m_emoji.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the emoji for m_emojiTime seconds; a newer one replaces it and restarts the time.
        /// </summary>
        public void OnShowEmoji(string strEmoji)
        {
            m_emoji.text = strEmoji;
            m_emoji.gameObject.SetActive(true);
            // HideEmoji is the only coroutine this class starts, so this stops an older emoji's
            // timer before it can hide the newer emoji early.
            StopAllCoroutines();
            StartCoroutine(HideEmoji());
        }

        IEnumerator HideEmoji()
        {
            yield return new WaitForSeconds(m_emojiTime);
            m_emoji.gameObject.SetActive(false);
        }

        public void SetHpProgress(float fProgress)
        {
            // The Image clamps fillAmount to 0..1, so out-of-range values show as an empty or full
            // bar.
            m_hpBar.fillAmount = fProgress;
        }

        void UpdateColor()
        {
            // The local-player flag wins over the enemy flag: a label with both set takes
            // m_localColor.
            Color c = m_bLocalPlayer ? m_localColor : (m_bEnemy ? m_enemyColor : m_friendColor);
            if (m_hpBar != null)
            {
                m_hpBar.color = c;
            }
            if (m_name != null)
            {
                m_name.color = c;
            }
        }

        private void LateUpdate()
        {
            // Unity's == also reports a destroyed object as null, so this catches a tank destroyed
            // without clearing Anchore.
            if (Anchore == null)
            {
                Destroy(gameObject);
                return;
            }
            var cam = Camera.main;
            if (cam != null)
            {
                transform.position = cam.WorldToScreenPoint(Anchore.position);
            }
        }
    }
}
