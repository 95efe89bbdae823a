/*
 * Fetches the leaderboard from the reception server on request and keeps the last successful
 * answer.
 */
using System;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.NetData;
using UnityEngine;

namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// The top five players by xp and this player's row with its neighbours, as the server last
    /// sent them; DataTime is the Time.time they arrived.
    /// </summary>
    public class Top5Info
    {
        public event Action onUpdateData;

        public bool Inited { get; private set; }
        public float DataTime { get; private set; }
        public TopEntry[] Top5 { get; private set; }
        public TopEntry MyPos { get; private set; }
        public TopEntry RelativeTop { get; private set; }
        public TopEntry RelativeBottom { get; private set; }

        public void TryUpdateData(Rc rc)
        {
            Cl2Rc_GetTop5.SendRequest(rc, delegate(IOperationHandler handler, EOpRet ret)
            {
                // A failed request leaves the previous data, Inited and DataTime unchanged and
                // raises nothing.
                if (ret != EOpRet.SUCCESS)
                {
                    return;
                }
                MMO.Common.Operations.Cl2Rc_GetTop5.Response response = ((Cl2Rc_GetTop5.Handler)handler).Response;
                Top5 = response.m_top5;
                MyPos = response.m_myPos;
                RelativeTop = response.m_relativeTop;
                RelativeBottom = response.m_relativeBottom;
                // All four entries are replaced before Inited, DataTime and the event change, so a
                // handler sees one whole answer.
                Inited = true;
                DataTime = Time.time;
                if (onUpdateData != null)
                {
                    onUpdateData();
                }
            });
        }
    }
}
