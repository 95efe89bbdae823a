using System.Collections.Generic;
using MMO.Common.NetData;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// Another player's item or a bot. Replication holds the replicated values: "state" is the
    /// EItemStates as a byte.
    /// </summary>
    public class ForeignItem : AvatarItem
    {
        private Dictionary<string, object> m_replication = new Dictionary<string, object>();

        public ForeignItem(NetGame game, Sv2Cl_ItemData data) : base(game, data)
        {
            m_replication["state"] = data.m_state;
        }

        public Dictionary<string, object> Replication { get { return m_replication; } }

        protected override void OnStateChanged()
        {
            m_replication["state"] = (byte)State;
            base.OnStateChanged();
        }
    }
}
