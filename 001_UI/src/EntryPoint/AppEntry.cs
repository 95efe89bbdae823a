using Core;
using Reseption;
using UI;
using UnityEngine;

namespace EntryPoint
{
    /// <summary>
    /// The game's start, in the scene "Start": loads the static data and the local settings,
    /// connects to the reception server and logs in with the stored token (a new account when
    /// there is none), then loads the main menu. A failed login leaves the game on "Start".
    /// </summary>
    public class AppEntry : MonoBehaviour
    {
        public string m_rcAddress = "localhost:5055";
        public string m_rcApplication = "Reception";
        public string m_mainMenuScene = "SelectCharacter";

        void Start()
        {
            // First use of each loads it.
            StaticData.Data db = StaticDb.Instance;
            LocalStorage storage = LocalStorage.Instance;
            LocalizedText.SelectLanguage((ELanguage)PlayerPrefs.GetInt("language", (int)ELanguage.EN));
            // The session object lives from the start on.
            Game game = Game.Instance;

            RcClient rcClient = RcClient.Instance;
            if (rcClient == null)
            {
                rcClient = new GameObject("RcClient").AddComponent<RcClient>();
            }
            rcClient.Connect(m_rcAddress, m_rcApplication);
            rcClient.Rc.Login(storage.m_accessToken, OnLogin);
        }

        void OnLogin(bool bSuccess)
        {
            if (!bSuccess)
            {
                Debug.LogError("Reception login failed: " + m_rcAddress + "/" + m_rcApplication);
                return;
            }
            // A new account's token is kept, so the next start logs in to the same account.
            LocalStorage.Instance.m_accessToken = RcClient.Instance.Rc.AccessToken;
            LocalStorage.Instance.Save();
            Application.LoadLevel(m_mainMenuScene);
        }

        /// <summary>
        /// Destroys go after fDelay seconds.
        /// </summary>
        public static void DestroyGameObject(GameObject go, float fDelay)
        {
            Destroy(go, fDelay);
        }
    }
}
