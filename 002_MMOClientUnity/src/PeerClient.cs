using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// Photon connection shared by the reception and game clients: sends requests with an id and
    /// calls each request's callback when its answer comes; events and status go to the hooks.
    /// </summary>
    public class PeerClient : IPhotonPeerListener
    {
        protected PhotonPeer m_peer;
        private int m_iRequestId;
        private Dictionary<int, System.Action<OperationResponse>> m_pending = new Dictionary<int, System.Action<OperationResponse>>();

        public ERcConnectState ConnectState { get; private set; }

        public PeerClient()
        {
            m_peer = new PhotonPeer(this, ConnectionProtocol.Udp);
        }

        public bool Connect(string strAddress, string strApplication)
        {
            if (!m_peer.Connect(strAddress, strApplication))
                return false;
            ConnectState = ERcConnectState.WAITING_FOR_CONNECT;
            return true;
        }

        public void Disconnect()
        {
            m_peer.Disconnect();
        }

        public void Service()
        {
            m_peer.Service();
        }

        /// <summary>
        /// Sends request as operation opCode; the callback gets the handler holding the answer.
        /// It never calls back when the peer is not connected.
        /// </summary>
        public void SendRequest<TResponse>(byte opCode, object request, OperationHandler<TResponse> handler, OpCallback callback) where TResponse : class
        {
            int iId = ++m_iRequestId;
            m_pending[iId] = delegate(OperationResponse response)
            {
                handler.Response = response[0] as TResponse;
                if (callback != null)
                {
                    callback(handler, (EOpRet)response.ReturnCode);
                }
            };
            Dictionary<byte, object> parameters = new Dictionary<byte, object>() { { 0, request }, { 1, iId } };
            if (!m_peer.OpCustom(opCode, parameters, true))
                m_pending.Remove(iId);
        }

        /// <summary>
        /// Called for every event the server sends.
        /// </summary>
        protected virtual void OnEvent(EventData eventData)
        {
        }

        /// <summary>
        /// Called after ConnectState follows a status change.
        /// </summary>
        protected virtual void OnStatus(StatusCode statusCode)
        {
        }

        void IPhotonPeerListener.DebugReturn(DebugLevel level, string message)
        {
            Debug.Log(message);
        }

        void IPhotonPeerListener.OnOperationResponse(OperationResponse operationResponse)
        {
            System.Action<OperationResponse> pending;
            int iId = (int)operationResponse[1];
            if (m_pending.TryGetValue(iId, out pending))
            {
                m_pending.Remove(iId);
                pending(operationResponse);
            }
        }

        void IPhotonPeerListener.OnStatusChanged(StatusCode statusCode)
        {
            if (statusCode == StatusCode.Connect)
            {
                ConnectState = ERcConnectState.CONNECT;
            }
            else
            {
                // A lost link drops the requests still waiting for an answer.
                ConnectState = ERcConnectState.DISCONNECT;
                m_pending.Clear();
            }
            OnStatus(statusCode);
        }

        void IPhotonPeerListener.OnEvent(EventData eventData)
        {
            OnEvent(eventData);
        }
    }
}
