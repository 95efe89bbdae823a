/*
 * Profile dialog that shows VIP time and links the account to Google Play. Sync connects to the
 * game service if needed, then UM_OnPlayerConnected sends the Google Play player id to the server.
 * The reply lists other accounts tied to that id as buttons. Picking one stores its access token,
 * disconnects and reloads the Start scene, so the next login uses that account.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using MMO.Client.Unity.Reseption;
using MMO.Client.Unity.Operations;
using MMO.Common;

namespace UI
{
    public class UserProfileDlg : MonoBehaviour
    {
        public ChangeNameDlg m_changeNameDlg;
        public Transform m_selectAccountDlg;
        public Transform m_accountsList;
        public Button m_accountListPref;
        public Transform m_googleOk;

        public SelectCharacterScreen m_root;

        public Text m_vipTime;
      
        /// <summary>
        /// Refreshed every frame: "No" for non-VIP players, otherwise the VIP seconds value
        /// formatted by Time2Str.
        /// </summary>
        void Update()
        {
            if (!Reseption.RcClient.Instance.Rc.IsVip)
            {
                m_vipTime.text = "No";
            }
            else
            {
                m_vipTime.text = UI.Battle.BattleUi.Time2Str(Reseption.RcClient.Instance.Rc.VipEndSecondsTime);
            }
        }

        /// <summary>
        /// Hides this dialog before the root screen opens the coin-purchase dialog.
        /// </summary>
        public void OnPressBuyVip()
        {
            gameObject.SetActive(false);
            m_root.OnPressShowBuyGoldsDlg();
        }

        public void OnPressChangeName()
        {
            m_changeNameDlg.gameObject.SetActive(true);
        }

        public void OnPressCloseSelectAcc()
        {
            m_selectAccountDlg.gameObject.SetActive(false);
        }

        public void OnPressSynchGooglePlay()
        {
            if (!SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.IsConnected)
            {
                // Removed first, so repeated presses while signing in leave one handler.
                UM_GameServiceManager.OnPlayerConnected -= UM_OnPlayerConnected;
                UM_GameServiceManager.OnPlayerConnected += UM_OnPlayerConnected;
                SA.Common.Pattern.Singleton<UM_GameServiceManager>.Instance.Connect();
            }
            else
                UM_OnPlayerConnected();
        }

        void OnDestroy()
        {
            UM_GameServiceManager.OnPlayerConnected -= UM_OnPlayerConnected;
        }

        void UM_OnPlayerConnected()
        {
            // The handler removes itself, so a later reconnect does not resend the request.
            UM_GameServiceManager.OnPlayerConnected -= UM_OnPlayerConnected;
            string playerId = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.playerId;

            Cl2Rc_TrySaveLoadAcc.SendRequest(Reseption.RcClient.Instance.Rc,
            MMO.Common.Operations.EAccSynchType.GOOGLE_PLAY_ID,
            playerId, 
            Responce_Cl2Rc_TrySaveLoadAcc
            );
        }

        void Responce_Cl2Rc_TrySaveLoadAcc(IOperationHandler handler, EOpRet ret)
        {
            if (ret != EOpRet.SUCCESS) return;
            
            // Destroy is deferred to the end of the frame, so indexing by childCount still visits
            // every old button while the list is cleared.
            for(int i=0; i<m_accountsList.childCount; i++)
            {
                Destroy(m_accountsList.GetChild(i).gameObject);
            }
            m_googleOk.gameObject.SetActive(true);
            Cl2Rc_TrySaveLoadAcc.Handler opt = handler as Cl2Rc_TrySaveLoadAcc.Handler;
            // The account list appears only when the server reports no error and at least one
            // other account; each key is an access token and its value is the button label.
            if (opt.Response.m_error == 0 && opt.Response.m_otherAccounts.Count > 0)
            {
                m_selectAccountDlg.gameObject.SetActive(true);
                foreach (var token in opt.Response.m_otherAccounts.Keys)
                {
                    Button btn = Instantiate(m_accountListPref);
                    btn.transform.SetParent(m_accountsList, false);
                    btn.GetComponentInChildren<Text>().text = opt.Response.m_otherAccounts[token] as string;
                    // Copied into a per-iteration local, so each button's closure keeps its own
                    // token.
                    string accessToken = token as string;
                    btn.onClick.AddListener(() =>
                    {
                        LocalStorage.Instance.m_accessToken = accessToken;
                        LocalStorage.Instance.Save();
                        Reseption.RcClient.Instance.Disconnect();
                        Application.LoadLevel("Start");
                    });
                }
            }
        }
    }
}
