/*
 * Holds a three-value connection state and a chat message record with sender, channel, text, time,
 * type and VIP data.
 */
using System.Net.Sockets;
using System.Timers;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Reseption
{
	public enum ERcConnectState
	{
		DISCONNECT,
		WAITING_FOR_CONNECT,
		CONNECT
	};

    public struct SChatMessage
    {
        /// <summary>
        /// The fields are public and mutable, and because this is a struct, each assignment copies
        /// the whole message.
        /// </summary>
        public int m_iAccId;
        public int m_iChannelId;
        public string m_strName;
        public string m_strMessage;
        public string m_strTime;
        public int  m_iMessageId;
        public int  m_iAccountType;
        public EChatMessageType m_eType;
        public bool m_isVip;
    }

}
