using System.Collections;
using MMO.Common.NetData;

// Messages of the reception operations; each operation's namespace holds its Request and Response.

namespace MMO.Common.Operations.Cl2Rc_Login
{
    public class Request
    {
        /// <summary>Empty or unknown: the server makes a new account.</summary>
        public string m_token;
    }

    public class Response
    {
        public Rc2Cl_AccountInfo m_account;
    }
}

namespace MMO.Common.Operations.GameRequest
{
    public class Request
    {
        public int m_vehicleId;
    }
}

namespace MMO.Common.Operations.Cl2Rc_GroupAction
{
    public class Request
    {
        public EGroupAction m_action;
    }
}

namespace MMO.Common.Operations.Cl2Rc_GetReward
{
    public class Request
    {
        public string m_token;
    }
}

namespace MMO.Common.Operations.Cl2Rc_TrySaveLoadAcc
{
    public class Request
    {
        public EAccSynchType m_type;
        public string m_id;
    }

    public class Response
    {
        public int m_error;
        /// <summary>Other accounts linked to the same id: access token to name.</summary>
        public Hashtable m_otherAccounts;
    }
}

namespace MMO.Common.Operations.TryBuyVehicle
{
    public class Request
    {
        /// <summary>-1 draws a vehicle the account does not own.</summary>
        public int m_vehicleId;
        /// <summary>A sale offer's token buys that offer's vehicle.</summary>
        public string m_token;
    }

    public class Response
    {
        public bool m_bSuccess;
        public int m_vehicleId;
    }
}

namespace MMO.Common.Operations.Cl2Rc_ConfirmPurchase
{
    public class Request
    {
        public string m_productId;
        public string m_receipt;
    }
}

namespace MMO.Common.Operations.Cl2Rc_GetTop5
{
    public class Request
    {
    }

    public class Response
    {
        public TopEntry[] m_top5;
        public TopEntry m_myPos;
        public TopEntry m_relativeTop;
        public TopEntry m_relativeBottom;
    }
}

namespace MMO.Common.Operations.Cl2Rc_BanChat
{
    public class Request
    {
        public int m_channelId;
        public string m_userName;
        public string m_message;
        public int m_hours;
        public int m_accId;
    }
}
