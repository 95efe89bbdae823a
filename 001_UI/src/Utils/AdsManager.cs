/*
 * Lazily creates one AdsManager on first Instance access and, through Unity Ads, plays the "video"
 * placement only if it is ready; otherwise Show does nothing. The outcome is only logged.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace Utils
{
    /// <summary>
    /// Shows an interstitial video ad when one is ready; nothing is granted for it.
    /// </summary>
    public class AdsManager
    {
        private const string PLACEMENT = "video";

        private static AdsManager s_instance;

        public static AdsManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new AdsManager();
                }
                return s_instance;
            }
        }

        public void Show()
        {
            if (Advertisement.IsReady(PLACEMENT))
            {
                Advertisement.Show(PLACEMENT, new ShowOptions { resultCallback = OnShowResult });
            }
        }

        void OnShowResult(ShowResult result)
        {
            // Finished, Skipped and Failed results are all handled alike here: just written to the
            // log.
            Debug.Log("Ad " + PLACEMENT + ": " + result);
        }
    }
}
