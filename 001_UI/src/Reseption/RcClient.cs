using UnityEngine;

namespace Reseption
{
    /// <summary>
    /// Holds the reception client across scenes (kept on load) and services it every frame.
    /// </summary>
    public class RcClient : MonoBehaviour
    {
        public static RcClient Instance { get; private set; }

        private MMO.Client.Unity.Reseption.Rc m_rc;

        public MMO.Client.Unity.Reseption.Rc Rc { get { return m_rc; } }

        void Awake()
        {
            Instance = this;
            m_rc = new MMO.Client.Unity.Reseption.Rc();
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Connects to the reception server; Rc.ConnectState and Rc.Login report the outcome.
        /// </summary>
        public void Connect(string strAddress, string strApplication)
        {
            m_rc.Connect(strAddress, strApplication);
        }

        public void Disconnect()
        {
            m_rc.Disconnect();
        }

        void Update()
        {
            m_rc.Service();
        }
    }
}
