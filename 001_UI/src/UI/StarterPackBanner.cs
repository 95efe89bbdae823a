/*
 * Shows a starter-pack offer with its store price and a countdown to non-VIP accounts younger than
 * s_promoTime seconds. Visibility is driven through the CanvasGroup: OnEnable hides the banner,
 * then reveals it while the account is inside the window. AnimateTimer refreshes the countdown
 * once a second and hides the banner when the window ends. Update deactivates the whole banner as
 * soon as the player becomes VIP.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Core;
using MMO.Client.Unity.Reseption;

namespace UI
{
    public class StarterPackBanner : MonoBehaviour
    {
        /// <summary>
        /// Length of the offer window in seconds, compared with account age:
        /// AccountCreateSecondsTime plus the Time.time elapsed since LoginTime.
        /// </summary>
        static int s_promoTime = 86400;

        public SelectCharacterScreen m_root;
        public Text m_price;
        public Text m_time;
        public CanvasGroup m_canvasGroup;



        Utils.IAP m_inapp;
       

        public void OnPressBuy()
        {
            m_inapp.TryBuy(Utils.IAP.Instance.STARTER_PACK);
        }


        void Update()
        {
            if (Reseption.RcClient.Instance.Rc.IsVip)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            m_canvasGroup.alpha = 0;
            m_canvasGroup.blocksRaycasts = false;
            m_canvasGroup.interactable = false;
            // VIP accounts stay hidden, and no timer coroutine is started for them.
            if (Reseption.RcClient.Instance.Rc.IsVip) return;

            m_inapp = Utils.IAP.Instance;

            if (m_inapp.Inited)
            {
                m_price.text = m_inapp.GetPrice(Utils.IAP.Instance.STARTER_PACK);
            }
            else
            {
                // If the store is not ready yet, the price is filled in when initialisation
                // succeeds; one handler at most, removed on destroy.
                m_inapp.onInitComplite -= OnInitComplite;
                m_inapp.onInitComplite += OnInitComplite;
            }

            // Example: an account aged 80000 at login plus 1000 seconds played gives 81000, which
            // is below 86400, so the banner shows and the timer reads 5400 seconds remaining.
            int timeDiff = (int)(Time.time - Reseption.RcClient.Instance.Rc.LoginTime);
            if (s_promoTime > Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff)
            {
                m_canvasGroup.alpha = 1;
                m_canvasGroup.blocksRaycasts = true;
                m_canvasGroup.interactable = true;
            }

            StartCoroutine(AnimateTimer());
        }

        /// <summary>
        /// Fills the price only when store initialisation succeeded; on failure the price text
        /// keeps its previous value.
        /// </summary>
        void OnInitComplite(bool sucess)
        {
            if (sucess)
            {
                m_price.text = m_inapp.GetPrice(Utils.IAP.Instance.STARTER_PACK);
            }
        }

        void OnDestroy()
        {
            if (m_inapp != null)
            {
                m_inapp.onInitComplite -= OnInitComplite;
            }
        }

        IEnumerator AnimateTimer()
        {
            while (true)
            {
                int timeDiff = (int)(Time.time - Reseption.RcClient.Instance.Rc.LoginTime);
                if (s_promoTime < Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff)
                {
                    m_canvasGroup.alpha = 0;
                    m_canvasGroup.blocksRaycasts = false;
                    m_canvasGroup.interactable = false;
                    break;
                }
                m_time.text = UI.Battle.BattleUi.Time2Str(s_promoTime - (Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff));
                yield return new WaitForSeconds(1);
            }
        }
    }
}
