/*
 * Builds each reception operation's request and sends it through Rc.SendRequest, which Rc inherits
 * from PeerClient. There the request gets an id, and the callback runs only if an answer with that
 * id arrives before the link drops. Each Handler subclass fixes the response type, so a callback
 * can cast its handler and read Response, as Rc does for Login. Cl2Rc_GetReward is the one sender
 * that wraps the caller's callback, so it can update Rc's reward list first.
 */
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

// Senders of the reception operations; a Handler class is declared where callers read the answer.

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_Login
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_Login.Response>
        {
        }

        public static void SendRequest(Rc rc, string strToken, OpCallback callback)
        {
            // Rc.SendLogin is the caller; its callback casts the handler to this Handler to read
            // m_account.
            rc.SendRequest((byte)ERcOperationCode.Login, new MMO.Common.Operations.Cl2Rc_Login.Request() { m_token = strToken }, new Handler(), callback);
        }
    }

    /// <summary>
    /// Asks for a game; the answer comes as Rc.OnRequestJoinGame.
    /// </summary>
    public static class GameRequest
    {
        public static void SendRequest(Rc rc, int iVehicleId)
        {
            // No callback and no typed handler are passed: Rc raises the result from its JoinGame
            // event, carrying host and level, so this request's own answer is not read.
            rc.SendRequest((byte)ERcOperationCode.GameRequest, new MMO.Common.Operations.GameRequest.Request() { m_vehicleId = iVehicleId }, new OperationHandler<object>(), null);
        }
    }

    public static class Cl2Rc_GroupAction
    {
        public static void SendRequest(Rc rc, EGroupAction eAction, OpCallback callback)
        {
            rc.SendRequest((byte)ERcOperationCode.GroupAction, new MMO.Common.Operations.Cl2Rc_GroupAction.Request() { m_action = eAction }, new OperationHandler<object>(), callback);
        }
    }

    /// <summary>
    /// Claims a reward; a paid reward leaves Rc.Rewards before the callback runs.
    /// </summary>
    public static class Cl2Rc_GetReward
    {
        public static void SendRequest(Rc rc, string strToken, OpCallback callback)
        {
            rc.SendRequest((byte)ERcOperationCode.GetReward, new MMO.Common.Operations.Cl2Rc_GetReward.Request() { m_token = strToken }, new OperationHandler<object>(),
                delegate(IOperationHandler handler, EOpRet ret)
                {
                    // Only SUCCESS removes the reward; any other return leaves the entry in
                    // Rc.Rewards.
                    if (ret == EOpRet.SUCCESS)
                    {
                        // RemoveAll matches by token, so every entry with that token goes,
                        // duplicates included.
                        rc.RemoveReward(strToken);
                    }
                    // The wrapper is always passed, so the removal happens even when the caller
                    // gave no callback; the caller's callback runs only when it is not null.
                    if (callback != null)
                    {
                        callback(handler, ret);
                    }
                });
        }
    }

    public static class Cl2Rc_TrySaveLoadAcc
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_TrySaveLoadAcc.Response>
        {
        }

        public static void SendRequest(Rc rc, EAccSynchType eType, string strId, OpCallback callback)
        {
            // m_id travels as given; the typed Handler lets the callback read the TrySaveLoadAcc
            // response.
            rc.SendRequest((byte)ERcOperationCode.TrySaveLoadAcc, new MMO.Common.Operations.Cl2Rc_TrySaveLoadAcc.Request() { m_type = eType, m_id = strId }, new Handler(), callback);
        }
    }

    public static class TryBuyVehicle
    {
        public class Handler : OperationHandler<MMO.Common.Operations.TryBuyVehicle.Response>
        {
        }

        public static void SendRequest(Rc rc, int iVehicleId, string strToken, OpCallback callback)
        {
            // Only the vehicle id and token are sent; Rc.TryBuyVehicle routes its calls here.
            rc.SendRequest((byte)ERcOperationCode.TryBuyVehicle, new MMO.Common.Operations.TryBuyVehicle.Request() { m_vehicleId = iVehicleId, m_token = strToken }, new Handler(), callback);
        }
    }

    /// <summary>
    /// Hands a paid store purchase to the server, which credits the account once per receipt.
    /// </summary>
    public static class Cl2Rc_ConfirmPurchase
    {
        public static void SendRequest(Rc rc, string strProductId, string strReceipt, OpCallback callback)
        {
            // The product id and receipt go together in one request; the callback gets no typed
            // response, only the return value.
            rc.SendRequest((byte)ERcOperationCode.ConfirmPurchase, new MMO.Common.Operations.Cl2Rc_ConfirmPurchase.Request() { m_productId = strProductId, m_receipt = strReceipt }, new OperationHandler<object>(), callback);
        }
    }

    public static class Cl2Rc_GetTop5
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_GetTop5.Response>
        {
        }

        public static void SendRequest(Rc rc, OpCallback callback)
        {
            // The request has no fields to fill; Top5Info.TryUpdateData reads the answer through
            // Handler.
            rc.SendRequest((byte)ERcOperationCode.GetTop5, new MMO.Common.Operations.Cl2Rc_GetTop5.Request(), new Handler(), callback);
        }
    }

    public static class Cl2Rc_BanChat
    {
        public static void SendRequest(Rc rc, int iChannelId, string strUserName, string strMessage, int iHours, int iAccId, OpCallback callback)
        {
            // Rc.TryBanChat calls this with a null callback, so the outcome is not reported there.
            rc.SendRequest((byte)ERcOperationCode.BanChat, new MMO.Common.Operations.Cl2Rc_BanChat.Request() { m_channelId = iChannelId, m_userName = strUserName, m_message = strMessage, m_hours = iHours, m_accId = iAccId }, new OperationHandler<object>(), callback);
        }
    }
}
