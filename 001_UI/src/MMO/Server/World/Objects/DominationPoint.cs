using System;
using MMO.Client.Unity.World.Objects;
using MMO.Common.World.SceneObjectTypes;

namespace MMO.Server.World.Objects
{
    /// <summary>
    /// A capture point of the domination level. The server owns its state and sends it as
    /// property changes, which are passed on to the point's view.
    /// </summary>
    public class DominationPoint : SceneObjectWrapper
    {
        /// <summary>
        /// Owning team; 0 while neutral.
        /// </summary>
        [SynchPropertyAttribute]
        public int teamId;
        /// <summary>
        /// Team now capturing the point.
        /// </summary>
        [SynchPropertyAttribute]
        public int captureTeam;
        /// <summary>
        /// 0..1 of the capture.
        /// </summary>
        [SynchPropertyAttribute]
        public float captureProgress;

        public string m_name;
        /// <summary>
        /// The point's HUD marker, handed this point once the local avatar is known.
        /// </summary>
        public UI.Battle.DominationPointView m_view;

        public event Action<float> onChangeCaptureProgress;
        public event Action<int> onChangeTeam;

        public override void OnStart()
        {
            Core.Game.Instance.WaitPlayerConnected(avatar => m_view.DominationPoint = this);
        }

        protected override void OnPropertyChangedWhithValue(string strName, object val)
        {
            if (strName == "captureProgress" && onChangeCaptureProgress != null)
            {
                onChangeCaptureProgress(captureProgress);
            }
            else if (strName == "teamId" && onChangeTeam != null)
            {
                onChangeTeam(teamId);
            }
        }
    }
}
