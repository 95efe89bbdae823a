/*
 * Keeps the reception server's view of this player on the client. Login sends the token once the
 * peer is connected. The answer then sets the account and sale offer and clears rewards and group.
 * Later server events replace the account, append chat messages and rewards, feed group changes
 * into Group and raise the public events. OnStatus joins the two: a Connect sends a login that is
 * waiting, and any other status drops the group and fails that login. The VIP countdown is
 * measured from m_fAccountTime, which resets whenever account data arrives.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using UnityEngine;

namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// Reception client: logs in, keeps the account, group, rewards and unread chat messages the
    /// server reports, and raises the matchmaking answer. Reseption.RcClient creates it and
    /// services it each frame.
    /// </summary>
    public class Rc : PeerClient
    {
        /// <summary>
        /// Set by the constructor, so it refers to the Rc constructed last.
        /// </summary>
        public static Rc Instance { get; private set; }

        /// <summary>
        /// Starts as an empty account with a non-null name and item list, so UserName and Items can
        /// be read before any login.
        /// </summary>
        private Rc2Cl_AccountInfo m_account = new Rc2Cl_AccountInfo() { m_name = string.Empty, m_items = new List<StaticData.item>() };
        /// <summary>
        /// Time.time of the last SetAccount; VipEndSecondsTime counts down from it.
        /// </summary>
        private float m_fAccountTime;
        private string m_strLoginToken;
        /// <summary>
        /// Also marks a login in progress: Login sets it, and it is cleared just before that login
        /// is answered or failed.
        /// </summary>
        private Action<bool> m_onLogin;
        private List<Rc2Cl_HaveReward> m_rewards = new List<Rc2Cl_HaveReward>();
        private List<SChatMessage> m_notReadedMessages = new List<SChatMessage>();
        private Top5Info m_top5Info = new Top5Info();

        public event Action<Rc2Cl_ChangeGroupState> OnChangeGroupState;
        public event Action<string, string> OnRequestJoinGame;
        public event Action<Rc2Cl_HaveReward> OnHaveReward;

        public Rc()
        {
            Instance = this;
        }

        public string AccessToken { get { return m_account.m_token; } }
        public int AccountId { get { return m_account.m_accId; } }
        public string UserName { get { return m_account.m_name; } }
        public int Money { get { return m_account.m_money; } }
        public int SelectedVechicleId { get { return m_account.m_selectedVehicle; } }
        public IEnumerable<StaticData.item> Items { get { return m_account.m_items; } }

        /// <summary>
        /// VIP seconds left, counting down from the last account data.
        /// </summary>
        public int VipEndSecondsTime { get { return Math.Max(0, m_account.m_vipSeconds - (int)(Time.time - m_fAccountTime)); } }
        /// <summary>
        /// True while the countdown is above zero. For example, m_vipSeconds of 3600 read 100.7 s
        /// ago gives 3600 - 100 = 3500, so IsVip holds. After 3600 s the value clamps to 0 and
        /// IsVip turns false.
        /// </summary>
        public bool IsVip { get { return VipEndSecondsTime > 0; } }

        /// <summary>
        /// Time.time of the login; the account's age then is AccountCreateSecondsTime.
        /// </summary>
        public float LoginTime { get; private set; }
        public int AccountCreateSecondsTime { get; private set; }

        /// <summary>
        /// The player's group; null while the player is in none.
        /// </summary>
        public Group Group { get; private set; }
        public IEnumerable<Rc2Cl_HaveReward> Rewards { get { return m_rewards; } }
        public Top5Info Top5Info { get { return m_top5Info; } }
        public List<SChatMessage> NotReadedMessages { get { return m_notReadedMessages; } }
        /// <summary>
        /// The sale offer of the login; the sale room takes it and sets null.
        /// </summary>
        public SalesInfo SalesInfo { get; set; }

        /// <summary>
        /// Logs in with the access token (empty: a new account) once connected; onResult gets
        /// false when the connection fails or the server refuses. AccessToken then holds the
        /// account's token.
        /// </summary>
        public void Login(string strAccessToken, Action<bool> onResult)
        {
            // Stored before any send, so a Login made before the peer connects is sent later by
            // OnStatus on Connect.
            m_strLoginToken = strAccessToken;
            m_onLogin = onResult;
            // When not connected, nothing is sent here; the login waits for the Connect status.
            if (ConnectState == ERcConnectState.CONNECT)
            {
                SendLogin();
            }
        }

        public void TryBuyVehicle(int iVehicleId, string strReceipt, string strSignature, string strToken, OpCallback callback)
        {
            MMO.Client.Unity.Operations.TryBuyVehicle.SendRequest(this, iVehicleId, strToken, callback);
        }

        public void TryBanChat(int iChannelId, string strUserName, string strMessage, int iHours, int iAccId)
        {
            Cl2Rc_BanChat.SendRequest(this, iChannelId, strUserName, strMessage, iHours, iAccId, null);
        }

        /// <summary>
        /// Called by the Cl2Rc_GetReward wrapper after a successful claim.
        /// </summary>
        internal void RemoveReward(string strToken)
        {
            m_rewards.RemoveAll(r => r.m_token == strToken);
        }

        private void SendLogin()
        {
            Cl2Rc_Login.SendRequest(this, m_strLoginToken, delegate(IOperationHandler handler, EOpRet ret)
            {
                // m_onLogin is taken and cleared first, so OnStatus cannot fail this login a
                // second time, and a Login called from onResult keeps its own callback.
                Action<bool> onLogin = m_onLogin;
                m_onLogin = null;
                if (ret == EOpRet.SUCCESS)
                {
                    // Only SUCCESS changes state; a refused login keeps the previous account,
                    // group and rewards.
                    SetAccount(((Cl2Rc_Login.Handler)handler).Response.m_account);
                    LoginTime = Time.time;
                    AccountCreateSecondsTime = m_account.m_createSeconds;
                    // A null or empty sale token means no offer and leaves SalesInfo null.
                    SalesInfo = string.IsNullOrEmpty(m_account.m_saleToken) ? null : new SalesInfo() { token = m_account.m_saleToken, vehicleId = m_account.m_saleVehicleId };
                    // Rewards and group from before are dropped, so both start over from this
                    // login.
                    m_rewards.Clear();
                    Group = null;
                }
                if (onLogin != null)
                {
                    onLogin(ret == EOpRet.SUCCESS);
                }
            });
        }

        private void SetAccount(Rc2Cl_AccountInfo account)
        {
            m_account = account;
            // Resetting the clock here keeps the VIP countdown relative to the newest
            // m_vipSeconds.
            m_fAccountTime = Time.time;
        }

        protected override void OnStatus(StatusCode statusCode)
        {
            // PeerClient has already set ConnectState and cleared its pending requests before this
            // runs.
            if (statusCode == StatusCode.Connect)
            {
                // Only a Login waiting for the connection is sent; otherwise connecting does
                // nothing here.
                if (m_onLogin != null)
                {
                    SendLogin();
                }
                return;
            }
            // Any other status counts as a lost link. The group is forgotten, and a login still
            // waiting, sent or not, gets false, because PeerClient dropped its pending answer.
            Group = null;
            Action<bool> onLogin = m_onLogin;
            m_onLogin = null;
            if (onLogin != null)
            {
                Debug.Log("Reception connection failed: " + statusCode);
                onLogin(false);
            }
        }

        protected override void OnEvent(EventData eventData)
        {
            // Each event's data is parameter 0, cast to that event's type; codes not listed here
            // are ignored.
            switch ((ERcEventCode)eventData.Code)
            {
                case ERcEventCode.AccountInfo:
                    // Replaces the whole account and restarts the VIP countdown.
                    SetAccount((Rc2Cl_AccountInfo)eventData[0]);
                    break;
                case ERcEventCode.ChatMessage:
                    // Appended to the unread list; nothing in this class removes entries.
                    m_notReadedMessages.Add((SChatMessage)eventData[0]);
                    break;
                case ERcEventCode.HaveReward:
                    {
                        Rc2Cl_HaveReward reward = (Rc2Cl_HaveReward)eventData[0];
                        // Added before OnHaveReward runs, so handlers already find it in Rewards.
                        m_rewards.Add(reward);
                        if (OnHaveReward != null)
                        {
                            OnHaveReward(reward);
                        }
                        break;
                    }
                case ERcEventCode.JoinGame:
                    {
                        Rc2Cl_JoinGame join = (Rc2Cl_JoinGame)eventData[0];
                        if (OnRequestJoinGame != null)
                        {
                            // Only raised; Rc keeps nothing of the host or level.
                            OnRequestJoinGame(join.m_host, join.m_level);
                        }
                        break;
                    }
                case ERcEventCode.ChangeGroupState:
                    {
                        Rc2Cl_ChangeGroupState data = (Rc2Cl_ChangeGroupState)eventData[0];
                        // The first join of another account makes the group, this account leading
                        // in slot 0; the server ends it with this account's own Exit.
                        if (Group == null && data.m_state == (int)EGroupStateCommand.Join)
                        {
                            Group = new Group(AccountId, UserName);
                        }
                        // An Exit naming this account ends the group without passing it to
                        // ProcessRcEvent. Every other change goes to Group, including the Join
                        // that just created it.
                        if (data.m_state == (int)EGroupStateCommand.Exit && data.m_accId == AccountId)
                        {
                            Group = null;
                        }
                        else if (Group != null)
                        {
                            Group.ProcessRcEvent(data);
                        }
                        // Raised after Group is updated, so handlers see the new Group, or null.
                        if (OnChangeGroupState != null)
                        {
                            OnChangeGroupState(data);
                        }
                        break;
                    }
            }
        }
    }
}
