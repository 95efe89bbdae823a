// Stand-in for the Photon client library (ExitGames.Client.Photon): an in-process peer that reaches the server stand-in registered for its address.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ExitGames.Client.Photon
{
    public enum StatusCode { Connect = 1024, Disconnect = 1025, ExceptionOnConnect = 1023 }

    public enum ConnectionProtocol { Udp = 0, Tcp = 1 }

    public enum DebugLevel { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    public enum PeerStateValue : byte { Disconnected = 0, Connecting = 1, Connected = 3, Disconnecting = 4 }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public Dictionary<byte, object> Parameters;

        public object this[byte key]
        {
            get { object o; return Parameters != null && Parameters.TryGetValue(key, out o) ? o : null; }
        }
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;

        public object this[byte key]
        {
            get { object o; return Parameters != null && Parameters.TryGetValue(key, out o) ? o : null; }
        }
    }

    public class PhotonPeer
    {
        private readonly IPhotonPeerListener m_listener;
        private readonly Queue<Action> m_queue = new Queue<Action>();
        private IServerApplication m_app;
        private Link m_link;
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private long m_lastSendMs;

        /// <summary>
        /// The protocol argument is ignored in this stub, whereas the real peer uses it to choose
        /// UDP or TCP transport; here every connection is an in-process call to the registered
        /// server application.
        /// </summary>
        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocol)
        {
            m_listener = listener;
        }

        public PeerStateValue PeerState { get; private set; }

        public int RoundTripTime { get; private set; }

        public bool Connect(string serverAddress, string applicationName)
        {
            if (PeerState == PeerStateValue.Connecting || PeerState == PeerStateValue.Connected)
                return false;
            // A new attempt right after Disconnect() drops that disconnect's pending status.
            m_queue.Clear();
            IServerApplication app = PhotonServerRegistry.Find(serverAddress, applicationName);
            PeerState = PeerStateValue.Connecting;
            m_queue.Enqueue(() =>
            {
                if (app == null)
                {
                    PeerState = PeerStateValue.Disconnected;
                    m_listener.OnStatusChanged(StatusCode.ExceptionOnConnect);
                    return;
                }
                m_app = app;
                m_link = new Link(this);
                m_link.m_connection = app.Accept(m_link);
                PeerState = PeerStateValue.Connected;
                m_listener.OnStatusChanged(StatusCode.Connect);
            });
            return true;
        }

        public void Disconnect()
        {
            if (PeerState == PeerStateValue.Disconnected || PeerState == PeerStateValue.Disconnecting)
                return;
            m_queue.Clear();
            Close(true);
            m_queue.Enqueue(() => { PeerState = PeerStateValue.Disconnected; m_listener.OnStatusChanged(StatusCode.Disconnect); });
        }

        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            if (PeerState != PeerStateValue.Connected)
                return false;
            m_lastSendMs = m_clock.ElapsedMilliseconds;
            // The request reaches the server's connection synchronously inside this call, unlike
            // the real peer, which queues it and sends it later from Service.
            m_link.m_connection.OnOperationRequest(new OperationRequest { OperationCode = customOpCode, Parameters = customOpParameters });
            return true;
        }

        public void Service()
        {
            if (PeerState == PeerStateValue.Connected)
                m_app.Update();
            for (int i = m_queue.Count; i > 0 && m_queue.Count > 0; i--)
                m_queue.Dequeue()();
        }

        /// <summary>Drops the link; the server hears of it once.</summary>
        private void Close(bool bNotifyServer)
        {
            Link link = m_link;
            m_link = null;
            m_app = null;
            PeerState = PeerStateValue.Disconnecting;
            if (link == null)
                return;
            link.m_closed = true;
            if (bNotifyServer && link.m_connection != null)
                link.m_connection.OnDisconnect();
        }

        /// <summary>The server's side of one connection.</summary>
        private class Link : IServerPeer
        {
            private readonly PhotonPeer m_peer;
            public IServerConnection m_connection;
            public bool m_closed;

            public Link(PhotonPeer peer)
            {
                m_peer = peer;
            }

            public void SendOperationResponse(OperationResponse response)
            {
                if (m_closed)
                    return;
                m_peer.m_queue.Enqueue(() =>
                {
                    // RoundTripTime here is just the time from the latest OpCustom send to the
                    // dispatch of this response, not the smoothed average the real peer keeps.
                    m_peer.RoundTripTime = (int)(m_peer.m_clock.ElapsedMilliseconds - m_peer.m_lastSendMs);
                    m_peer.m_listener.OnOperationResponse(response);
                });
            }

            public void SendEvent(EventData eventData)
            {
                if (!m_closed)
                    m_peer.m_queue.Enqueue(() => m_peer.m_listener.OnEvent(eventData));
            }

            public void Disconnect()
            {
                if (m_closed)
                    return;
                m_closed = true;
                IServerConnection connection = m_connection;
                m_peer.m_queue.Enqueue(() =>
                {
                    if (m_peer.m_link != this)
                        return;
                    m_peer.Close(false);
                    connection.OnDisconnect();
                    m_peer.PeerState = PeerStateValue.Disconnected;
                    m_peer.m_listener.OnStatusChanged(StatusCode.Disconnect);
                });
            }
        }
    }

    // --- not part of Photon: the in-process server registry the host fills ---

    public interface IServerPeer
    {
        void SendOperationResponse(OperationResponse response);
        void SendEvent(EventData eventData);
        void Disconnect();
    }

    public interface IServerConnection
    {
        void OnOperationRequest(OperationRequest request);
        void OnDisconnect();
    }

    public interface IServerApplication
    {
        IServerConnection Accept(IServerPeer peer);
        void Update();
    }

    public static class PhotonServerRegistry
    {
        private static readonly Dictionary<string, IServerApplication> s_apps = new Dictionary<string, IServerApplication>();

        public static void Register(string address, string application, IServerApplication app)
        {
            s_apps[address + "/" + application] = app;
        }

        public static void Clear()
        {
            s_apps.Clear();
        }

        internal static IServerApplication Find(string address, string application)
        {
            IServerApplication app;
            return s_apps.TryGetValue(address + "/" + application, out app) ? app : null;
        }
    }
}
