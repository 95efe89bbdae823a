/*
 * Contract for a client game state: an identifier, activate and deactivate hooks, a per-frame
 * update, and handlers for Photon events, responses and status changes.
 */
using MMO.Common.Operations;
using ExitGames.Client.Photon;

namespace MMO.Client.Unity.GameStates
{
    public interface IGameState
    {
        GameState State { get; }

        void OnActivate();
        void OnDeactivate();
        bool OnEventReceive(EventData eventData);
        bool OnOperationResponse(OperationResponse operationResponse);
		bool OnStatusChanged(StatusCode statusCode);
        void OnUpdate();
    }
}
