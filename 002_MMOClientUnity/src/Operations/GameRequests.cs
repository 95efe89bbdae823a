/*
 * Builds each game operation's common request from Unity values and hands it to
 * NetGame.SendRequest, with the operation code cast to a byte. Vectors are converted with
 * NetGame.ToVec3, and colours become Vec4 values in r, g, b, a order. Operations whose answer the
 * caller wants take an OpCallback and a handler of that answer's type. The rest pass null as the
 * callback, with a bare OperationHandler<object>.
 */
using MMO.Common;
using MMO.Common.Mathv;
using MMO.Common.Operations;
using UnityEngine;

// Senders of the game server operations; a Handler class is declared where callers read the
// answer.

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Sv_EnterWorld
    {
        /// <summary>
        /// Gives Response the EnterWorld response type, so a callback can cast its handler to
        /// Handler and read the answer.
        /// </summary>
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Sv_EnterWorld.Response>
        {
        }

        public static void SendRequest(NetGame game, string strName, OpCallback callback)
        {
            game.SendRequest((byte)EGameOperationCode.EnterWorld, new MMO.Common.Operations.Cl2Sv_EnterWorld.Request() { m_name = strName }, new Handler(), callback);
        }
    }

    public static class Cl2Sv_Move
    {
        public static void SendRequest(NetGame game, Vector3 vPosition, Vector3 vVelocity, bool bMove)
        {
            // Movement goes out with a null callback, so this caller gets no answer; bMove travels
            // as m_bMove beside the converted position and velocity.
            game.SendRequest((byte)EGameOperationCode.Move, new MMO.Common.Operations.Cl2Sv_Move.Request() { m_pos = NetGame.ToVec3(vPosition), m_vel = NetGame.ToVec3(vVelocity), m_bMove = bMove }, new OperationHandler<object>(), null);
        }
    }

    public static class Cl2Sv_LookTo
    {
        public static void SendRequest(NetGame game, Vector3 vPoint)
        {
            game.SendRequest((byte)EGameOperationCode.LookTo, new MMO.Common.Operations.Cl2Sv_LookTo.Request() { m_point = NetGame.ToVec3(vPoint) }, new OperationHandler<object>(), null);
        }
    }

    public static class Cl2Sv_ChangeWeaponState
    {
        public static void SendRequest(NetGame game, int iWeaponId, byte slotType, EWeaponState eState)
        {
            // The slot type is sent here as a byte, while Cl2Sv_EquipWeapon sends its slot type as
            // an int.
            game.SendRequest((byte)EGameOperationCode.ChangeWeaponState, new MMO.Common.Operations.Cl2Sv_ChangeWeaponState.Request() { m_weaponId = iWeaponId, m_slotType = slotType, m_state = eState }, new OperationHandler<object>(), null);
        }
    }

    public static class TryAttack
    {
        /// <summary>
        /// Starts with a refused answer, which the callback reads when no answer came (the
        /// connection is lost).
        /// </summary>
        public class Handler : OperationHandler<MMO.Common.Operations.TryAttack.Response>
        {
            /// <summary>
            /// Response is set before the request leaves, so it is not null until something
            /// replaces it with the server's answer.
            /// </summary>
            public Handler()
            {
                Response = new MMO.Common.Operations.TryAttack.Response();
            }
        }

        public static void SendRequest(NetGame game, Item owner, int iWeaponId, int iSlotId, Vector3 vFrom, Vector3 vTo, int iItemTargetId, OpCallback callback)
        {
            // Only the owner's Id is sent, the target goes as an item id, and the shot goes as two
            // world points, each converted with NetGame.ToVec3.
            game.SendRequest((byte)EGameOperationCode.TryAttack, new MMO.Common.Operations.TryAttack.Request() { m_itemId = owner.Id, m_weaponId = iWeaponId, m_slotId = iSlotId, m_from = NetGame.ToVec3(vFrom), m_to = NetGame.ToVec3(vTo), m_targetId = iItemTargetId }, new Handler(), callback);
        }
    }

    public static class Cl2Sv_CreateExplosion
    {
        public static void SendRequest(NetGame game, Vector3 vPos, int iBulletId, int iTargetId, int iWeaponId)
        {
            game.SendRequest((byte)EGameOperationCode.CreateExplosion, new MMO.Common.Operations.Cl2Sv_CreateExplosion.Request() { m_pos = NetGame.ToVec3(vPos), m_bulletId = iBulletId, m_targetId = iTargetId, m_weaponId = iWeaponId }, new OperationHandler<object>(), null);
        }
    }

    public static class Cl2Sv_AiRequest
    {
        public static void SendRequest(NetGame game, int iItemId, MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType eType, Vector3 vFrom, Vector3 vTo)
        {
            // eType picks the kind of AI request from the common enum; from and to are converted
            // like the other world points.
            game.SendRequest((byte)EGameOperationCode.AiRequest, new MMO.Common.Operations.Cl2Sv_AiRequest.Request() { m_itemId = iItemId, m_type = eType, m_from = NetGame.ToVec3(vFrom), m_to = NetGame.ToVec3(vTo) }, new OperationHandler<object>(), null);
        }
    }

    public static class Cl2Sv_TryChangeVehicle
    {
        public static void SendRequest(NetGame game, int iVehicleId, Color primary, Color secondary)
        {
            // Each colour becomes a Vec4 built from its four channels; for example, opaque red
            // (1,0,0,1) goes as Vec4(1,0,0,1).
            game.SendRequest((byte)EGameOperationCode.TryChangeVehicle, new MMO.Common.Operations.Cl2Sv_TryChangeVehicle.Request() { m_vehicleId = iVehicleId, m_c0 = new Vec4(primary.r, primary.g, primary.b, primary.a), m_c1 = new Vec4(secondary.r, secondary.g, secondary.b, secondary.a) }, new OperationHandler<object>(), null);
        }
    }

    public static class Cl2Sv_EquipWeapon
    {
        public static void SendRequest(NetGame game, int iWeaponDbId, int iSlotType)
        {
            game.SendRequest((byte)EGameOperationCode.EquipWeapon, new MMO.Common.Operations.Cl2Sv_EquipWeapon.Request() { m_weaponDbId = iWeaponDbId, m_slotType = iSlotType }, new OperationHandler<object>(), null);
        }
    }

    public static class Cl2Sv_TrySpawn
    {
        public static void SendRequest(NetGame game, OpCallback callback)
        {
            // TrySpawn sends null as its request body but still takes a callback, so the caller
            // learns the outcome only from the callback's EOpRet.
            game.SendRequest((byte)EGameOperationCode.TrySpawn, null, new OperationHandler<object>(), callback);
        }
    }

    public static class Cl2Sv_SendEmojiMessage
    {
        public static void SendRequest(NetGame game, string strEmoji, OpCallback callback)
        {
            // The emoji string is sent as given; the handler has no typed response, so the
            // callback can only check the return value.
            game.SendRequest((byte)EGameOperationCode.SendEmojiMessage, new MMO.Common.Operations.Cl2Sv_SendEmojiMessage.Request() { m_emoji = strEmoji }, new OperationHandler<object>(), callback);
        }
    }
}
