using System.Collections.Generic;

namespace MMO.Common.NetData
{
    /// <summary>
    /// Group change sent to every member: m_state is an EGroupStateCommand about the member
    /// m_accId, or Group.State.LOADING when the group starts.
    /// </summary>
    public class Rc2Cl_ChangeGroupState
    {
        public int m_state;
        public int m_accId;
        public string m_name;
    }

    public enum EGroupStateCommand
    {
        Join,
        Exit,
        Ready,
        NoReady
    }

    /// <summary>
    /// A reward the server holds for the account until it is claimed with m_token; m_type is a
    /// Reseption.ERcReward.
    /// </summary>
    public class Rc2Cl_HaveReward
    {
        public int m_type;
        public string m_token;
        public int m_money;
        public int m_gold;
        public int m_xp;
    }

    /// <summary>
    /// The account as the server keeps it; sent at login and after every change. Times are in
    /// seconds: the account's age and the VIP time left (0 when not VIP).
    /// </summary>
    public class Rc2Cl_AccountInfo
    {
        public int m_accId;
        public string m_token;
        public string m_name;
        public int m_money;
        public int m_gold;
        public int m_xp;
        public int m_createSeconds;
        public int m_vipSeconds;
        public int m_selectedVehicle;
        public List<StaticData.item> m_items;
        public string m_saleToken;
        public int m_saleVehicleId;
    }

    /// <summary>
    /// Matchmaking answer: the game server to connect to and the level to load.
    /// </summary>
    public class Rc2Cl_JoinGame
    {
        public string m_host;
        public string m_level;
    }

    /// <summary>
    /// One row of the top list; xp 0 means an empty row.
    /// </summary>
    public class TopEntry
    {
        public int pos;
        public string name;
        public int xp;
    }
}
