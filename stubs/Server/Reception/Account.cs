// Stand-in for the reception server: the account record it keeps (saved to its data file as JSON).
using System;
using System.Collections.Generic;
using MMO.Common.NetData;

namespace Server.Reception
{
    public class Account
    {
        public int m_id;
        public string m_token;
        public string m_name;
        public int m_money;
        public int m_gold;
        public int m_xp;
        public DateTime m_created;
        public DateTime m_vipEnd;
        public List<int> m_vehicles = new List<int>();
        public int m_selectedVehicle;
        public string m_saleToken;
        public int m_saleVehicleId;
        public string m_googleId;
        public List<Rc2Cl_HaveReward> m_rewards = new List<Rc2Cl_HaveReward>();
    }

    /// <summary>A chat ban a moderator sent.</summary>
    public class ChatBan
    {
        public int m_accId;
        public string m_userName;
        public int m_channelId;
        public string m_message;
        public DateTime m_until;
    }
}
