/*
 * One promo banner whose visibility depends on a remote config flag and on show counters kept in
 * PlayerPrefs. Init, called by the manager, loads the counters under keys suffixed with a
 * config-supplied token and counts the delay down by one per call. IsEnable then checks the flag,
 * the count, the delay and, for vehicle promos, whether the player already owns the vehicle. Show
 * stores the incremented count and restarts the delay. Pressing the banner asks the manager to act
 * on it, and both the banner and its close child then close everything through the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TrueApi;
using Reseption;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class PromoBanner : MonoBehaviour
    {
        public string          m_enableKey;
        public EBannerType     m_type = EBannerType.eBannerType_VehiclePromo;
        public int             m_tankId;
        public int             m_maxShowCount;
        public int             m_maxShowDelay;

        private Button         m_buttonClose;
        private int            m_showCount;
        private int            m_showDelay;
        /// <summary>
        /// Appended to every PlayerPrefs key, so a new token in config starts both counters from
        /// zero.
        /// </summary>
        private string         m_initialToken = string.Empty;
        private PromoBannersManager m_manager;
        public bool IsEnable
        {
            get
            {
                if (TrueApi.Core.Instance.GetCfgInt(m_enableKey, 0) == 0)
                {
                    return false;
                }

                // Uses >, so with m_maxShowCount 2 the banner can show at counts 0, 1 and 2, three
                // times in all.
                if (m_showCount > m_maxShowCount)
                {
                    return false;
                }

                // Example: after Show stores m_maxShowDelay 3, the following Init calls read 3→2,
                // 2→1 and 1→0, so the banner becomes eligible again on the third.
                if (m_showDelay > 0)
                {
                    return false;
                }

                if (m_type == EBannerType.eBannerType_VehiclePromo)
                {
                    // Any owned item whose vehicle id equals m_tankId means the promoted vehicle
                    // is already owned, so its promo is not shown.
                    foreach(StaticData.item item in Reseption.RcClient.Instance.Rc.Items)
                    {
                        if(item.vehicle_id.Value == m_tankId)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);

            PlayerPrefs.SetInt(m_enableKey + ".showCount" + m_initialToken, m_showCount + 1);
            PlayerPrefs.SetInt(m_enableKey + ".showDelay" + m_initialToken, m_maxShowDelay);
            PlayerPrefs.Save();
        }

        public void Init(PromoBannersManager manager)
        {
            m_manager = manager;
            // Counters are loaded only when the flag is exactly 1. Any other non-zero value passes
            // IsEnable's flag check with both counters left at 0.
            if (TrueApi.Core.Instance.GetCfgInt(m_enableKey, 0) == 1)
            {
                m_initialToken = TrueApi.Core.Instance.GetCfgStr(m_enableKey + ".token", string.Empty);
                m_showCount = PlayerPrefs.GetInt(m_enableKey + ".showCount" + m_initialToken, 0);
                m_showDelay = PlayerPrefs.GetInt(m_enableKey + ".showDelay" + m_initialToken, 0);
                // The decrement is saved on every Init call, whether or not the banner is shown
                // later, and the value can go below zero.
                m_showDelay--;
                PlayerPrefs.SetInt(m_enableKey + ".showDelay" + m_initialToken, m_showDelay);
                PlayerPrefs.Save();
            }
        }

        void Start()
        {
            // The "Close" child and its Button are optional; without them only the banner's own
            // press is wired.
            Transform trfmClose = transform.Find("Close");
            if(trfmClose != null)
            {
                m_buttonClose = trfmClose.GetComponent<Button>();
                if(m_buttonClose != null)
                {
                    m_buttonClose.onClick.AddListener(OnPressClose);
                }
            }

            Button btn = GetComponent<Button>();
            btn.onClick.AddListener(OnPress);
        }

        void OnDestroy()
        {
            if(m_buttonClose != null)
            {
                m_buttonClose.onClick.RemoveAllListeners();
            }
        }

        void OnPressClose()
        {
            gameObject.SetActive(false);
            m_manager.OnPressClose();
        }

        void OnPress()
        {
            m_manager.OnPressShow(this);
            // The manager acts on the banner before closing, so it still reads this banner's type
            // and vehicle id.
            OnPressClose();
        }
    }
}
