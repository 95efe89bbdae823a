/*
 * Initializes every banner, then shows at most one: the first enabled one in array order, together
 * with the shared background. Closing hides the background and every banner. Pressing a vehicle
 * promo asks the root screen to open the garage with that vehicle selected.
 */
using UnityEngine;

namespace UI
{
    public class PromoBannersManager : MonoBehaviour
    {
        public SelectCharacterScreen m_root;
        public Transform             m_bg;
        public PromoBanner[]         m_banners;

        void Start()
        {
            // All banners are initialized in a separate first pass, so each one counts its delay
            // down, including those after the banner that ends up shown.
            foreach(PromoBanner banner in m_banners)
            {
                banner.Init(this);
            }

            foreach(PromoBanner banner in m_banners)
            {
                if(banner.IsEnable)
                {
                    banner.Show();
                    m_bg.gameObject.SetActive(true);
                    break;
                }
            }
        }

        public void OnPressClose()
        {
            m_bg.gameObject.SetActive(false);
            foreach(PromoBanner banner in m_banners)
            {
                banner.gameObject.SetActive(false);
            }
        }

        public void OnPressShow(PromoBanner banner)
        {
            // Only vehicle promos have an action; any other banner type just closes.
            switch(banner.m_type)
            {
            case EBannerType.eBannerType_VehiclePromo:
                {
                    m_root.OnOpenGarageAndSelectVehicle(banner.m_tankId);

                    break;
                }
            }
        }
    }
}
