/*
 * Built by NetGame for the added item whose id the enter-world response named; IsMine reports
 * true.
 */
using MMO.Common.NetData;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// The local player's avatar.
    /// </summary>
    public class MyItem : AvatarItem
    {
        public MyItem(NetGame game, Sv2Cl_ItemData data) : base(game, data)
        {
        }

        public override bool IsMine { get { return true; } }
    }
}
