/*
 * End-of-game reward panel backed by the reward list held by the client connection. It shows the
 * default reward and, when a rewarded video is ready and an ads reward exists, a bonus frame with
 * the sums of both. The player either claims the default reward directly or watches the video. A
 * finished video claims the ads reward token, which is kept in PlayerPrefs until the server
 * confirms it, so a later start can resend it. Default rewards that arrive while the panel is
 * hidden trigger another attempt to show it.
 */
using TrueApi;
using Security;
using SharedEntities;
using StaticData;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace UI
{
    public class RewardEndGameDlg : MonoBehaviour
    {
        public Text           m_rewardMoney;
        public Text           m_rewardSilver;
        public Text           m_rewardXp;
        public Text           m_bonusMoney;
        public Text           m_bonusSilver;
        public Text           m_bonusXp;
        public Transform      m_bonusFrame;
        public Transform      m_view;
        public Button         m_rewardBtn;
        public Button         m_rewardAdsBtn;

        /// <summary>
        /// Token of the ads reward picked in OnPressHowRewardedAds. HandleShowResult claims it and
        /// stores it in PlayerPrefs.
        /// </summary>
        private string        m_adsToken;

        public void OnPressHowRewardedAds()
        {
            m_rewardBtn.gameObject.SetActive(false);
            // If no video is ready, nothing else happens here and the ads button stays visible.
            if(Advertisement.IsReady("rewardedVideo"))
            {
                foreach(MMO.Common.NetData.Rc2Cl_HaveReward reward in Reseption.RcClient.Instance.Rc.Rewards)
                {
                    if(reward.m_type == (int)Reseption.ERcReward.eRcReward_Ads)
                    {
                        // The first ads reward in the list is taken.
                        m_adsToken = reward.m_token;
                        break;
                    }
                }

                // Without an ads reward, the bonus frame is hidden and no video plays.
                if(string.IsNullOrEmpty(m_adsToken))
                {
                    m_bonusFrame.gameObject.SetActive(false);
                    return;
                }
                var options = new ShowOptions {resultCallback = HandleShowResult};
                Advertisement.Show("rewardedVideo", options);
                m_rewardAdsBtn.gameObject.SetActive(false);
            }
        }

        public void OnPressGetReward()
        {
            m_rewardAdsBtn.gameObject.SetActive(false);
            m_rewardBtn.gameObject.SetActive(false);

            // Sends one claim, without a callback, for each default reward in the list, and hides
            // the panel on the first. With none, only the two buttons are hidden.
            foreach(MMO.Common.NetData.Rc2Cl_HaveReward reward in Reseption.RcClient.Instance.Rc.Rewards)
            {
                if(reward.m_type == (int)Reseption.ERcReward.eRcReward_Default)
                {
                    MMO.Client.Unity.Operations.Cl2Rc_GetReward.SendRequest(Reseption.RcClient.Instance.Rc, reward.m_token, null);
                    m_view.gameObject.SetActive(false);
                    m_bonusFrame.gameObject.SetActive(false);
                }
            }
        }

        private void HandleShowResult(ShowResult result)
        {
            switch(result)
            {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // The token is saved before the claim is sent, so if the app ends before the
                // answer arrives, TryShowView resends it on the next start.
                PlayerPrefs.SetString("reward", m_adsToken);
                PlayerPrefs.Save();
                MMO.Client.Unity.Operations.Cl2Rc_GetReward.SendRequest(Reseption.RcClient.Instance.Rc, m_adsToken,
                    delegate(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet ret)
                {
                    // Only a successful answer clears the saved token here; otherwise it stays for
                    // TryShowView to resend.
                    if(ret == MMO.Common.EOpRet.SUCCESS)
                    {
                        m_view.gameObject.SetActive(false);
                        m_bonusFrame.gameObject.SetActive(false);
                        PlayerPrefs.SetString("reward", string.Empty);
                        PlayerPrefs.Save();
                    }
                });
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                // The plain reward button is shown again, so the player can still take the default
                // reward.
                m_rewardBtn.gameObject.SetActive(true);
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                m_rewardBtn.gameObject.SetActive(true);
                break;
            }
        }

        // Use this for initialization
        void Start()
        {
            m_view.gameObject.SetActive(false);
            m_bonusFrame.gameObject.SetActive(false);
            TryShowView();
            // The listener is added after the first TryShowView and removed in OnDestroy.
            Reseption.RcClient.Instance.Rc.OnHaveReward += OnHaveReward;
        }

        void OnDestroy()
        {
            Reseption.RcClient.Instance.Rc.OnHaveReward -= OnHaveReward;
        }

        void OnHaveReward(MMO.Common.NetData.Rc2Cl_HaveReward reward)
        {
            if(reward.m_type == (int)Reseption.ERcReward.eRcReward_Default)
            {
                // Skipped while the panel is already shown, so an arriving reward does not replace
                // the values on screen.
                if(!m_view.gameObject.activeInHierarchy)
                {
                    TryShowView();
                }
            }
        }

        void TryShowView()
        {
            // A token left in prefs means an earlier ad claim was saved but not confirmed, so it
            // is resent first and the panel is not shown this time. It is cleared once the server
            // answers; a resend that gets no answer keeps it for the next start.
            string prefToken = PlayerPrefs.GetString("reward", string.Empty);
            if(!string.IsNullOrEmpty(prefToken))
            {
                MMO.Client.Unity.Operations.Cl2Rc_GetReward.SendRequest(Reseption.RcClient.Instance.Rc, prefToken,
                    delegate(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet ret)
                {
                    PlayerPrefs.SetString("reward", string.Empty);
                    PlayerPrefs.Save();
                });
                return;
            }

            // Only the first default reward is displayed. The bonus adds the first ads reward to
            // it: for example, 100 money by default and 50 from ads shows 150.
            foreach(MMO.Common.NetData.Rc2Cl_HaveReward reward in Reseption.RcClient.Instance.Rc.Rewards)
            {
                if(reward.m_type == (int)Reseption.ERcReward.eRcReward_Default)
                {
                    m_rewardMoney.text = reward.m_money.ToString();
                    // The m_gold amount goes into the silver text.
                    m_rewardSilver.text = reward.m_gold.ToString();
                    m_rewardXp.text = reward.m_xp.ToString();
                    m_view.gameObject.SetActive(true);

                    // The bonus frame appears only if a video is ready at this moment; otherwise
                    // it stays hidden as Start left it.
                    if(Advertisement.IsReady("rewardedVideo"))
                    {
                        foreach(MMO.Common.NetData.Rc2Cl_HaveReward adsReward in Reseption.RcClient.Instance.Rc.Rewards)
                        {
                            if(adsReward.m_type == (int)Reseption.ERcReward.eRcReward_Ads)
                            {
                                m_bonusMoney.text = (reward.m_money + adsReward.m_money).ToString();
                                m_bonusSilver.text = (reward.m_gold + adsReward.m_gold).ToString();
                                m_bonusXp.text = (reward.m_xp + adsReward.m_xp).ToString();
                                m_bonusFrame.gameObject.SetActive(true);
                                break;
                            }
                        }
                    }
                    break;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
