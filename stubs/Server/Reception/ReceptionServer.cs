// Stand-in for the reception server: accounts, groups, matchmaking, purchases, rewards, chat messages and bans, top list and account linking, in-process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using Ops = MMO.Common.Operations;

namespace Server.Reception
{
    /// <summary>
    /// The reception application the host registers at its address. Every answer is computed from
    /// the request and the accounts kept here; with a data file the accounts outlive the process.
    /// </summary>
    public class ReceptionServer : IServerApplication
    {
        /// <summary>Game server named in the matchmaking answer.</summary>
        public string GameHost { get; set; } = "localhost:5056";
        /// <summary>Battle level named in the matchmaking answer.</summary>
        public string Level { get; set; } = "Level1";
        /// <summary>
        /// Store product id to what a paid purchase credits: gold, money, VIP days (the profile's
        /// buy-VIP path opens the buy-gold dialog, so the gold packs carry the VIP time).
        /// </summary>
        private Dictionary<string, int[]> Products { get; } = new Dictionary<string, int[]>()
        {
            { "gold_small", new[] { 100, 0, 7 } },
            { "gold_medium", new[] { 550, 0, 30 } },
            { "gold_large", new[] { 1200, 0, 90 } },
            { "starter_pack", new[] { 100, 5000, 7 } }
        };

        private readonly string m_strDataFile;
        private readonly Data m_data = new Data();
        private readonly List<Session> m_sessions = new List<Session>();
        private readonly List<List<Account>> m_groups = new List<List<Account>>();
        private readonly HashSet<Account> m_ready = new HashSet<Account>();
        private readonly Random m_random = new Random();
        private int m_iLastMessageId;
        private const int NewAccountMoney = 1000;
        private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions() { IncludeFields = true };

        /// <summary>What the data file holds.</summary>
        private class Data
        {
            public List<Account> m_accounts = new List<Account>();
            public List<ChatBan> m_bans = new List<ChatBan>();
            public List<string> m_receipts = new List<string>();
        }

        public ReceptionServer(string strDataFile = null)
        {
            m_strDataFile = strDataFile;
            if (strDataFile != null && File.Exists(strDataFile))
            {
                m_data = JsonSerializer.Deserialize<Data>(File.ReadAllText(strDataFile), s_json);
            }
        }

        public IEnumerable<Account> Accounts { get { return m_data.m_accounts; } }
        public IEnumerable<ChatBan> Bans { get { return m_data.m_bans; } }

        public Account FindAccount(int iId)
        {
            return m_data.m_accounts.Find(a => a.m_id == iId);
        }

        /// <summary>
        /// A new account joins the group of account iAccountId (made with it as leader when it has
        /// none), as a second player joining would; returns the new member's id.
        /// </summary>
        public int AddGroupMember(int iAccountId)
        {
            Account leader = FindAccount(iAccountId);
            List<Account> group = GroupOf(leader);
            if (group == null)
            {
                group = new List<Account>() { leader };
                m_groups.Add(group);
            }
            Account member = NewAccount();
            Save();
            SendGroup(group, EGroupStateCommand.Join, member);
            group.Add(member);
            return member.m_id;
        }

        /// <summary>A group member (one the host added) says it is ready or not.</summary>
        public void SetMemberReady(int iMemberId, bool bReady)
        {
            Account member = FindAccount(iMemberId);
            SetReady(member, bReady);
        }

        /// <summary>Holds a reward for the account until claimed; an online account hears of it at once.</summary>
        public string AddReward(int iAccountId, Reseption.ERcReward eType, int iMoney, int iGold, int iXp)
        {
            Account account = FindAccount(iAccountId);
            Rc2Cl_HaveReward reward = new Rc2Cl_HaveReward() { m_type = (int)eType, m_token = NewToken(), m_money = iMoney, m_gold = iGold, m_xp = iXp };
            account.m_rewards.Add(reward);
            Save();
            Session session = SessionOf(account);
            if (session != null)
            {
                session.Send(ERcEventCode.HaveReward, reward);
            }
            return reward.m_token;
        }

        /// <summary>A game's results, as the game server reports them: a player's becomes his account's reward (and the same again for watching an ad); the bot has no account.</summary>
        public void AddResults(List<Sv2Cl_PlayerResult> arRows)
        {
            foreach (Sv2Cl_PlayerResult row in arRows)
            {
                foreach (Account account in m_data.m_accounts.Where(a => a.m_name == row.m_name))
                {
                    AddReward(account.m_id, Reseption.ERcReward.eRcReward_Default, row.m_golds, 0, row.m_xp);
                    AddReward(account.m_id, Reseption.ERcReward.eRcReward_Ads, row.m_golds, 0, row.m_xp);
                }
            }
        }

        /// <summary>
        /// Another player writes to a chat channel: every other logged-in client gets the message, unless the writer is banned
        /// from that channel.
        /// </summary>
        public void WriteChat(int iChannelId, string strName, string strText)
        {
            if (m_data.m_bans.Any(b => b.m_channelId == iChannelId && b.m_userName == strName && b.m_until > DateTime.UtcNow))
            {
                return;
            }
            Account writer = m_data.m_accounts.Find(a => a.m_name == strName);
            var message = new MMO.Client.Unity.Reseption.SChatMessage()
            {
                m_iAccId = writer != null ? writer.m_id : 0, m_iChannelId = iChannelId, m_strName = strName, m_strMessage = strText,
                m_strTime = DateTime.UtcNow.ToString("HH:mm"), m_iMessageId = ++m_iLastMessageId
            };
            foreach (Session session in m_sessions.Where(s => s.m_account != null && s.m_account != writer))
            {
                session.Send(ERcEventCode.ChatMessage, message);
            }
        }

        public IServerConnection Accept(IServerPeer peer)
        {
            Session session = new Session(this, peer);
            m_sessions.Add(session);
            return session;
        }

        /// <summary>Drops the chat bans that have run out.</summary>
        public void Update()
        {
            m_data.m_bans.RemoveAll(b => b.m_until < DateTime.UtcNow);
        }

        /// <summary>Writes the accounts to the data file (after each request; the host may change an account and save it).</summary>
        public void Save()
        {
            if (m_strDataFile != null)
            {
                File.WriteAllText(m_strDataFile, JsonSerializer.Serialize(m_data, s_json));
            }
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        private Account NewAccount()
        {
            Account account = new Account() { m_id = m_data.m_accounts.Count + 1, m_token = NewToken(), m_money = NewAccountMoney, m_created = DateTime.UtcNow, m_vipEnd = DateTime.UtcNow };
            account.m_name = "Player" + account.m_id;
            account.m_vehicles.AddRange(StaticDb.Instance.vehicle.Values.Where(v => v.price.Value == 0).Select(v => v.id.Value));
            account.m_selectedVehicle = account.m_vehicles[0];
            m_data.m_accounts.Add(account);
            return account;
        }

        /// <summary>Vehicles on sale that the account does not own yet.</summary>
        private List<StaticData.vehicle> NotOwned(Account account)
        {
            return StaticDb.Instance.vehicle.Values.Where(v => v.price.Value > 0 && v.show_in_game.Value == 1 && !account.m_vehicles.Contains(v.id.Value)).ToList();
        }

        private Rc2Cl_AccountInfo Info(Account account)
        {
            DateTime now = DateTime.UtcNow;
            return new Rc2Cl_AccountInfo()
            {
                m_accId = account.m_id, m_token = account.m_token, m_name = account.m_name,
                m_money = account.m_money, m_gold = account.m_gold, m_xp = account.m_xp,
                m_createSeconds = (int)(now - account.m_created).TotalSeconds,
                m_vipSeconds = Math.Max(0, (int)(account.m_vipEnd - now).TotalSeconds),
                m_selectedVehicle = account.m_selectedVehicle,
                m_items = account.m_vehicles.Select((v, i) => new StaticData.item() { id = new Sql2Cs.Variant<int>(i), vehicle_id = new Sql2Cs.Variant<int>(v) }).ToList(),
                m_saleToken = account.m_saleToken, m_saleVehicleId = account.m_saleVehicleId
            };
        }

        private Session SessionOf(Account account)
        {
            return m_sessions.Find(s => s.m_account == account);
        }

        private List<Account> GroupOf(Account account)
        {
            return m_groups.Find(g => g.Contains(account));
        }

        /// <summary>Tells every online member of the group that state applies to account.</summary>
        private void SendGroup(List<Account> group, EGroupStateCommand eState, Account account)
        {
            SendGroup(group, (int)eState, account);
        }

        private void SendGroup(List<Account> group, int iState, Account account)
        {
            foreach (Account member in group)
            {
                Session session = SessionOf(member);
                if (session != null)
                {
                    session.Send(ERcEventCode.ChangeGroupState, new Rc2Cl_ChangeGroupState() { m_state = iState, m_accId = account.m_id, m_name = account.m_name });
                }
            }
        }

        private EOpRet SetReady(Account account, bool bReady)
        {
            List<Account> group = GroupOf(account);
            if (group == null)
            {
                return EOpRet.WRONG_STATE;
            }
            if (bReady)
            {
                m_ready.Add(account);
            }
            else
            {
                m_ready.Remove(account);
            }
            SendGroup(group, bReady ? EGroupStateCommand.Ready : EGroupStateCommand.NoReady, account);
            return EOpRet.SUCCESS;
        }

        /// <summary>The account leaves its group; a group left with one member ends for it.</summary>
        private void LeaveGroup(Account account)
        {
            List<Account> group = GroupOf(account);
            if (group == null)
            {
                return;
            }
            group.Remove(account);
            m_ready.Remove(account);
            SendGroup(group, EGroupStateCommand.Exit, account);
            if (group.Count == 1)
            {
                SendGroup(group, EGroupStateCommand.Exit, group[0]);
                m_ready.Remove(group[0]);
                m_groups.Remove(group);
            }
        }

        private EOpRet Login(Session session, Ops.Cl2Rc_Login.Request request, out object response)
        {
            Account account = m_data.m_accounts.Find(a => !string.IsNullOrEmpty(request.m_token) && a.m_token == request.m_token) ?? NewAccount();
            if (account.m_saleToken == null)
            {
                List<StaticData.vehicle> offers = NotOwned(account);
                if (offers.Count > 0)
                {
                    account.m_saleToken = NewToken();
                    account.m_saleVehicleId = offers[m_random.Next(offers.Count)].id.Value;
                }
            }
            session.m_account = account;
            response = new Ops.Cl2Rc_Login.Response() { m_account = Info(account) };
            // The rewards held follow the login answer.
            session.m_late.AddRange(account.m_rewards);
            return EOpRet.SUCCESS;
        }

        private EOpRet GroupAction(Account account, EGroupAction eAction)
        {
            if (eAction != EGroupAction.START)
            {
                return SetReady(account, eAction == EGroupAction.START_READ);
            }
            List<Account> group = GroupOf(account);
            // Only the leader starts, and only once a member is ready.
            if (group == null || group[0] != account || !group.Any(m_ready.Contains))
            {
                return EOpRet.WRONG_STATE;
            }
            SendGroup(group, (int)MMO.Client.Unity.Reseption.Group.State.LOADING, account);
            return EOpRet.SUCCESS;
        }

        private EOpRet GetReward(Session session, string strToken)
        {
            Rc2Cl_HaveReward reward = session.m_account.m_rewards.Find(r => r.m_token == strToken);
            if (reward == null)
            {
                return EOpRet.NOT_FOUND;
            }
            session.m_account.m_rewards.Remove(reward);
            session.m_account.m_money += reward.m_money;
            session.m_account.m_gold += reward.m_gold;
            session.m_account.m_xp += reward.m_xp;
            session.Send(ERcEventCode.AccountInfo, Info(session.m_account));
            return EOpRet.SUCCESS;
        }

        private EOpRet LinkAccount(Account account, string strGoogleId, out object response)
        {
            account.m_googleId = strGoogleId;
            Hashtable others = new Hashtable();
            foreach (Account other in m_data.m_accounts.Where(a => a != account && a.m_googleId == strGoogleId))
            {
                others[other.m_token] = other.m_name;
            }
            response = new Ops.Cl2Rc_TrySaveLoadAcc.Response() { m_error = 0, m_otherAccounts = others };
            return EOpRet.SUCCESS;
        }

        private EOpRet BuyVehicle(Session session, Ops.TryBuyVehicle.Request request, out object response)
        {
            Account account = session.m_account;
            Ops.TryBuyVehicle.Response answer = new Ops.TryBuyVehicle.Response();
            response = answer;
            List<StaticData.vehicle> offers = NotOwned(account);
            StaticData.vehicle vehicle;
            if (!string.IsNullOrEmpty(request.m_token))
            {
                vehicle = request.m_token == account.m_saleToken ? offers.Find(v => v.id.Value == account.m_saleVehicleId) : null;
            }
            else if (request.m_vehicleId == -1)
            {
                vehicle = offers.Count > 0 ? offers[m_random.Next(offers.Count)] : null;
            }
            else
            {
                vehicle = offers.Find(v => v.id.Value == request.m_vehicleId);
            }
            if (vehicle == null)
            {
                return EOpRet.NOT_FOUND;
            }
            answer.m_vehicleId = vehicle.id.Value;
            if (account.m_money < vehicle.price.Value)
            {
                return EOpRet.NOT_ENOUGH_MONEY;
            }
            account.m_money -= vehicle.price.Value;
            account.m_vehicles.Add(vehicle.id.Value);
            if (account.m_saleVehicleId == vehicle.id.Value)
            {
                account.m_saleToken = null;
            }
            answer.m_bSuccess = true;
            session.Send(ERcEventCode.AccountInfo, Info(account));
            return EOpRet.SUCCESS;
        }

        private EOpRet ConfirmPurchase(Session session, Ops.Cl2Rc_ConfirmPurchase.Request request)
        {
            int[] arCredit;
            if (!Products.TryGetValue(request.m_productId, out arCredit))
            {
                return EOpRet.NOT_FOUND;
            }
            // A receipt is credited once; sending it again only completes it.
            if (m_data.m_receipts.Contains(request.m_receipt))
            {
                return EOpRet.SUCCESS;
            }
            m_data.m_receipts.Add(request.m_receipt);
            Account account = session.m_account;
            account.m_gold += arCredit[0];
            account.m_money += arCredit[1];
            account.m_vipEnd = (account.m_vipEnd > DateTime.UtcNow ? account.m_vipEnd : DateTime.UtcNow).AddDays(arCredit[2]);
            session.Send(ERcEventCode.AccountInfo, Info(account));
            return EOpRet.SUCCESS;
        }

        private EOpRet Top5(Account account, out object response)
        {
            List<Account> ranked = m_data.m_accounts.OrderByDescending(a => a.m_xp).ThenBy(a => a.m_id).ToList();
            Func<int, TopEntry> entry = i => i >= 0 && i < ranked.Count ? new TopEntry() { pos = i + 1, name = ranked[i].m_name, xp = ranked[i].m_xp } : new TopEntry();
            int iMine = ranked.IndexOf(account);
            response = new Ops.Cl2Rc_GetTop5.Response()
            {
                m_top5 = Enumerable.Range(0, 5).Select(i => i < ranked.Count ? entry(i) : null).ToArray(),
                m_myPos = entry(iMine), m_relativeTop = entry(iMine - 1), m_relativeBottom = entry(iMine + 1)
            };
            return EOpRet.SUCCESS;
        }

        /// <summary>Answers one request; events sent while answering go out before the answer.</summary>
        private EOpRet Handle(Session session, ERcOperationCode eCode, object request, out object response)
        {
            response = null;
            if (eCode == ERcOperationCode.Login)
            {
                return Login(session, (Ops.Cl2Rc_Login.Request)request, out response);
            }
            Account account = session.m_account;
            if (account == null)
            {
                return EOpRet.WRONG_STATE;
            }
            switch (eCode)
            {
                case ERcOperationCode.GameRequest:
                    {
                        int iVehicleId = ((Ops.GameRequest.Request)request).m_vehicleId;
                        if (account.m_vehicles.Contains(iVehicleId))
                        {
                            account.m_selectedVehicle = iVehicleId;
                        }
                        session.Send(ERcEventCode.JoinGame, new Rc2Cl_JoinGame() { m_host = GameHost, m_level = Level });
                        return EOpRet.SUCCESS;
                    }
                case ERcOperationCode.GroupAction:
                    return GroupAction(account, ((Ops.Cl2Rc_GroupAction.Request)request).m_action);
                case ERcOperationCode.GetReward:
                    return GetReward(session, ((Ops.Cl2Rc_GetReward.Request)request).m_token);
                case ERcOperationCode.TrySaveLoadAcc:
                    return LinkAccount(account, ((Ops.Cl2Rc_TrySaveLoadAcc.Request)request).m_id, out response);
                case ERcOperationCode.TryBuyVehicle:
                    return BuyVehicle(session, (Ops.TryBuyVehicle.Request)request, out response);
                case ERcOperationCode.ConfirmPurchase:
                    return ConfirmPurchase(session, (Ops.Cl2Rc_ConfirmPurchase.Request)request);
                case ERcOperationCode.GetTop5:
                    return Top5(account, out response);
                case ERcOperationCode.BanChat:
                    {
                        Ops.Cl2Rc_BanChat.Request ban = (Ops.Cl2Rc_BanChat.Request)request;
                        m_data.m_bans.Add(new ChatBan() { m_accId = ban.m_accId, m_userName = ban.m_userName, m_channelId = ban.m_channelId, m_message = ban.m_message, m_until = DateTime.UtcNow.AddHours(ban.m_hours) });
                        return EOpRet.SUCCESS;
                    }
            }
            return EOpRet.FAIL;
        }

        /// <summary>One client connection and the account it logged in to.</summary>
        private class Session : IServerConnection
        {
            private readonly ReceptionServer m_server;
            private readonly IServerPeer m_peer;
            public Account m_account;
            /// <summary>Events that follow the answer being made.</summary>
            public List<Rc2Cl_HaveReward> m_late = new List<Rc2Cl_HaveReward>();

            public Session(ReceptionServer server, IServerPeer peer)
            {
                m_server = server;
                m_peer = peer;
            }

            public void Send(ERcEventCode eCode, object payload)
            {
                m_peer.SendEvent(new EventData() { Code = (byte)eCode, Parameters = new Dictionary<byte, object>() { { 0, payload } } });
            }

            public void OnOperationRequest(OperationRequest request)
            {
                object response;
                EOpRet ret = m_server.Handle(this, (ERcOperationCode)request.OperationCode, request.Parameters[0], out response);
                m_server.Save();
                m_peer.SendOperationResponse(new OperationResponse()
                {
                    OperationCode = request.OperationCode, ReturnCode = (short)ret,
                    Parameters = new Dictionary<byte, object>() { { 0, response }, { 1, request.Parameters[1] } }
                });
                foreach (Rc2Cl_HaveReward reward in m_late)
                {
                    Send(ERcEventCode.HaveReward, reward);
                }
                m_late.Clear();
            }

            public void OnDisconnect()
            {
                m_server.m_sessions.Remove(this);
                if (m_account != null)
                {
                    m_server.LeaveGroup(m_account);
                }
            }
        }
    }
}
