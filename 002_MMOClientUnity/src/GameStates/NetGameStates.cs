using ExitGames.Client.Photon;

namespace MMO.Client.Unity.GameStates
{
    /// <summary>
    /// A state of the game connection; NetGame hands it the peer's status changes and events.
    /// Responses go to each request's callback, so no state takes them.
    /// </summary>
    public abstract class NetGameState : IGameState
    {
        protected NetGame m_game;

        protected NetGameState(NetGame game)
        {
            m_game = game;
        }

        public abstract GameState State { get; }

        public virtual void OnActivate()
        {
        }

        public virtual void OnDeactivate()
        {
        }

        public virtual bool OnEventReceive(EventData eventData)
        {
            return false;
        }

        public bool OnOperationResponse(OperationResponse operationResponse)
        {
            return false;
        }

        public virtual bool OnStatusChanged(StatusCode statusCode)
        {
            return false;
        }

        public void OnUpdate()
        {
        }
    }

    public class DisconnectedState : NetGameState
    {
        public DisconnectedState(NetGame game) : base(game)
        {
        }

        public override GameState State { get { return GameState.Disconnected; } }
    }

    /// <summary>
    /// Waits for the link; once it is up the player asks to enter the world.
    /// </summary>
    public class ConnectingState : NetGameState
    {
        public ConnectingState(NetGame game) : base(game)
        {
        }

        public override GameState State { get { return GameState.Connecting; } }

        public override bool OnStatusChanged(StatusCode statusCode)
        {
            if (statusCode == StatusCode.Connect)
            {
                m_game.SetState(new EnteringWorldState(m_game));
            }
            else
            {
                m_game.OnEnterWorldResult(false);
            }
            return true;
        }
    }

    /// <summary>
    /// Sends the enter-world request and waits for its answer; the world's events may follow it
    /// in the same service call.
    /// </summary>
    public class EnteringWorldState : NetGameState
    {
        public EnteringWorldState(NetGame game) : base(game)
        {
        }

        public override GameState State { get { return GameState.EnteringWorld; } }

        public override void OnActivate()
        {
            m_game.EnterWorld();
        }

        public override bool OnEventReceive(EventData eventData)
        {
            return m_game.HandleWorldEvent(eventData);
        }

        public override bool OnStatusChanged(StatusCode statusCode)
        {
            m_game.OnEnterWorldResult(false);
            return true;
        }
    }

    public class InWorldState : NetGameState
    {
        public InWorldState(NetGame game) : base(game)
        {
        }

        public override GameState State { get { return GameState.InWorld; } }

        public override bool OnEventReceive(EventData eventData)
        {
            return m_game.HandleWorldEvent(eventData);
        }

        public override bool OnStatusChanged(StatusCode statusCode)
        {
            m_game.OnLeftWorld();
            return true;
        }
    }
}
