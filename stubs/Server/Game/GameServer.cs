// Stand-in for the game server: one game world in-process (enter world, vehicles and weapons, spawn, moves, looks, weapon states, attacks with ammo, explosions, death and respawn, emoji, one bot, scene-object properties, domination, game end).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MMO.Client.Unity;
using MMO.Common;
using MMO.Common.Mathv;
using MMO.Common.NetData;
using MMO.Common.Operations;
using UnityEngine;
using Ops = MMO.Common.Operations;

namespace Server.Game
{
    /// <summary>
    /// A capture point of a domination level: the id of its scene object and where it is.
    /// </summary>
    public class DominationPointSettings
    {
        public int m_id;
        public Vector3 m_pos;
        public float m_radius = 5.0f;
    }

    /// <summary>
    /// The game application the host registers at the game host address. Every answer is
    /// computed from the request and the world kept here; time is UnityEngine.Time of the same
    /// process. A game starts when the first player enters and ends by the kill limit, the time
    /// or the domination score; once every player has left, the next one starts a new game.
    /// </summary>
    public partial class GameServer : IServerApplication
    {
        #region Settings
        public float SpawnDelay { get; set; } = 5.0f;
        public float GameTime { get; set; } = 300.0f;
        /// <summary>Enemies farther than this from a player are hidden from him; 0 hides none.</summary>
        public float ViewRange { get; set; } = 0.0f;
        private List<Vector3> SpawnPointsTeam1 { get; } = new List<Vector3>() { new Vector3(-20, 0.25f, -5), new Vector3(-20, 0.25f, 5) };
        private List<Vector3> SpawnPointsTeam2 { get; } = new List<Vector3>() { new Vector3(20, 0.25f, -5), new Vector3(20, 0.25f, 5) };
        /// <summary>Capture points; with any, the game plays by the domination rules.</summary>
        public List<DominationPointSettings> DominationPoints { get; } = new List<DominationPointSettings>();
        /// <summary>Seconds one team alone on a point needs to take it.</summary>
        public float CaptureTime { get; set; } = 5.0f;
        /// <summary>Property values the level's scene objects (by id) take when a game starts.</summary>
        public Dictionary<int, Dictionary<string, object>> SceneObjects { get; } = new Dictionary<int, Dictionary<string, object>>();
        #endregion

        private const float HitRadius = 1.5f;
        private const float BotRange = 10.0f;
        /// <summary>Seconds an item stays Dead before it is Deactivated.</summary>
        private const float DeadTime = 2.0f;
        /// <summary>Kills of one team that end the game.</summary>
        private const int KillLimit = 20;
        private const int DefaultVehicle = 0;
        /// <summary>Weapon of slot 0 before the player equips one; also the bot's weapon.</summary>
        private const int DefaultWeapon = 1;
        private const int MaxScore = 100;

        private List<Connection> m_connections = new List<Connection>();
        private Dictionary<int, ServerItem> m_items = new Dictionary<int, ServerItem>();
        private Dictionary<int, Dictionary<string, object>> m_sceneProps = new Dictionary<int, Dictionary<string, object>>();
        private Dictionary<string, object> m_rules = new Dictionary<string, object>();
        private System.Random m_random = new System.Random(1);
        private int m_iLastId;
        private int m_iSpawnIndex;
        private float m_fStartTime;
        private float m_fLastUpdate;
        private bool m_bStarted;
        private bool m_bEnded;

        public IEnumerable<ServerItem> Items { get { return m_items.Values; } }

        public static GameServer Register(string strAddress = "localhost:5056", string strApplication = "MMO")
        {
            GameServer server = new GameServer();
            PhotonServerRegistry.Register(strAddress, strApplication, server);
            return server;
        }

        public IServerConnection Accept(IServerPeer peer)
        {
            Connection connection = new Connection() { m_server = this, m_peer = peer };
            m_connections.Add(connection);
            return connection;
        }

        private class Connection : IServerConnection
        {
            public GameServer m_server;
            public IServerPeer m_peer;
            public ServerItem m_avatar;
            /// <summary>Items this player is told he cannot see.</summary>
            public HashSet<int> m_hidden = new HashSet<int>();

            public void OnOperationRequest(OperationRequest request)
            {
                m_server.Handle(this, request);
            }

            public void OnDisconnect()
            {
                m_server.Leave(this);
            }
        }

        #region Operations
        private void Handle(Connection c, OperationRequest request)
        {
            object data = request.Parameters[0];
            EGameOperationCode eCode = (EGameOperationCode)request.OperationCode;
            ServerItem me = c.m_avatar;
            if (eCode == EGameOperationCode.EnterWorld)
            {
                EnterWorld(c, request, (Ops.Cl2Sv_EnterWorld.Request)data);
                return;
            }
            if (me == null)
            {
                Answer(c, request, EOpRet.WRONG_STATE, null);
                return;
            }
            switch (eCode)
            {
                case EGameOperationCode.Move:
                    Answer(c, request, Move(c, (Ops.Cl2Sv_Move.Request)data), null);
                    break;
                case EGameOperationCode.LookTo:
                    SendAll(EGameEventCode.ItemLookTo, new Sv2Cl_ItemLookTo() { m_itemId = me.m_id, m_point = ((Ops.Cl2Sv_LookTo.Request)data).m_point }, c);
                    Answer(c, request, EOpRet.SUCCESS, null);
                    break;
                case EGameOperationCode.ChangeWeaponState:
                    Answer(c, request, ChangeWeaponState(c, (Ops.Cl2Sv_ChangeWeaponState.Request)data), null);
                    break;
                case EGameOperationCode.TryAttack:
                    {
                        Ops.TryAttack.Request attack = (Ops.TryAttack.Request)data;
                        Ops.TryAttack.Response response = new Ops.TryAttack.Response();
                        response.m_bSuccess = attack.m_itemId == me.m_id && Attack(me, attack.m_slotId, attack.m_weaponId, NetGame.ToVector3(attack.m_from), NetGame.ToVector3(attack.m_to), attack.m_targetId, response);
                        Answer(c, request, EOpRet.SUCCESS, response);
                        break;
                    }
                case EGameOperationCode.CreateExplosion:
                    Answer(c, request, CreateExplosion(me, (Ops.Cl2Sv_CreateExplosion.Request)data), null);
                    break;
                case EGameOperationCode.AiRequest:
                    Answer(c, request, AiRequest((Ops.Cl2Sv_AiRequest.Request)data), null);
                    break;
                case EGameOperationCode.TryChangeVehicle:
                    Answer(c, request, ChangeVehicle(me, (Ops.Cl2Sv_TryChangeVehicle.Request)data), null);
                    break;
                case EGameOperationCode.EquipWeapon:
                    Answer(c, request, EquipWeapon(me, (Ops.Cl2Sv_EquipWeapon.Request)data), null);
                    break;
                case EGameOperationCode.TrySpawn:
                    Answer(c, request, TrySpawn(me), null);
                    break;
                case EGameOperationCode.SendEmojiMessage:
                    SendAll(EGameEventCode.Emoji, new Sv2Cl_Emoji() { m_itemId = me.m_id, m_emoji = ((Ops.Cl2Sv_SendEmojiMessage.Request)data).m_emoji }, null);
                    Answer(c, request, EOpRet.SUCCESS, null);
                    break;
                default:
                    Answer(c, request, EOpRet.FAIL, null);
                    break;
            }
        }

        /// <summary>
        /// The answer goes first, then the world as it is, then the new avatar to the others.
        /// </summary>
        private void EnterWorld(Connection c, OperationRequest request, Ops.Cl2Sv_EnterWorld.Request data)
        {
            if (c.m_avatar != null || (m_bEnded && m_connections.Any(x => x.m_avatar != null)))
            {
                Answer(c, request, EOpRet.WRONG_STATE, null);
                return;
            }
            if (!m_connections.Any(x => x.m_avatar != null)) StartGame();
            int iTeam1 = m_items.Values.Count(x => x.Team == 1);
            ServerItem me = NewItem(iTeam1 <= m_items.Count - iTeam1 ? 1 : 2, string.IsNullOrEmpty(data.m_name) ? "Player " + (m_iLastId + 1) : data.m_name);
            c.m_avatar = me;
            Answer(c, request, EOpRet.SUCCESS, new Ops.Cl2Sv_EnterWorld.Response() { m_itemId = me.m_id, m_rules = new Dictionary<string, object>(m_rules) });
            foreach (ServerItem item in m_items.Values)
            {
                Send(c, EGameEventCode.ItemAdded, ItemData(item));
            }
            foreach (KeyValuePair<int, Dictionary<string, object>> obj in m_sceneProps)
            {
                foreach (KeyValuePair<string, object> prop in obj.Value)
                {
                    Send(c, EGameEventCode.SceneObject, new Sv2Cl_SceneObject() { m_objectId = obj.Key, m_name = prop.Key, m_value = prop.Value });
                }
            }
            Send(c, EGameEventCode.Rules, new Sv2Cl_Rules() { m_eventId = 1, m_param = new Hashtable() { { "timer", (double)(GameTime - (Time.time - m_fStartTime)) } } });
            SendAll(EGameEventCode.ItemAdded, ItemData(me), c);
        }

        private EOpRet Move(Connection c, Ops.Cl2Sv_Move.Request data)
        {
            ServerItem me = c.m_avatar;
            if (me.m_state != EItemStates.Active) return EOpRet.WRONG_STATE;
            me.m_pos = NetGame.ToVector3(data.m_pos);
            SendAll(EGameEventCode.ItemMoved, new ItemMoved() { m_itemId = me.m_id, m_pos = data.m_pos, m_bMove = data.m_bMove, m_fSvVelX = data.m_vel.x, m_fSvVelY = data.m_vel.y }, c);
            return EOpRet.SUCCESS;
        }

        /// <summary>
        /// The owner's SHOOTING and READY go to the others, whose copies of the weapon follow them.
        /// </summary>
        private EOpRet ChangeWeaponState(Connection c, Ops.Cl2Sv_ChangeWeaponState.Request data)
        {
            if (data.m_slotType >= c.m_avatar.m_slots.Length || c.m_avatar.m_slots[data.m_slotType].m_weaponId != data.m_weaponId) return EOpRet.NOT_FOUND;
            SendAll(EGameEventCode.WeaponState, new Sv2Cl_WeaponState() { m_itemId = c.m_avatar.m_id, m_slotId = data.m_slotType, m_state = data.m_state }, c);
            return EOpRet.SUCCESS;
        }

        /// <summary>
        /// A ray weapon's hit, found by the shooter's client after a granted shot.
        /// </summary>
        private EOpRet CreateExplosion(ServerItem me, Ops.Cl2Sv_CreateExplosion.Request data)
        {
            ServerSlot slot = me.m_slots.FirstOrDefault(x => x.m_weaponId == data.m_weaponId && x.m_iRayShots > 0);
            if (slot == null) return EOpRet.FAIL;
            slot.m_iRayShots--;
            ServerItem target;
            if (!m_items.TryGetValue(data.m_targetId, out target) || !IsEnemy(me, target)) return EOpRet.NOT_FOUND;
            Explode(me, StaticDb.Instance.bullet[StaticDb.Instance.weapon[data.m_weaponId].bullet_id.Value], NetGame.ToVector3(data.m_pos), target);
            return EOpRet.SUCCESS;
        }

        /// <summary>
        /// A client's AiControll asks the bot to shoot at a point with its first weapon.
        /// </summary>
        private EOpRet AiRequest(Ops.Cl2Sv_AiRequest.Request data)
        {
            ServerItem bot;
            if (!m_items.TryGetValue(data.m_itemId, out bot) || !bot.m_bAi) return EOpRet.NOT_FOUND;
            int iSlot = System.Array.FindIndex(bot.m_slots, x => x.m_weaponId >= 0);
            if (iSlot < 0) return EOpRet.FAIL;
            Vector3 vFrom = NetGame.ToVector3(data.m_from);
            bool bShot = Attack(bot, iSlot, bot.m_slots[iSlot].m_weaponId, vFrom, (NetGame.ToVector3(data.m_to) - vFrom).normalized, -1, new Ops.TryAttack.Response());
            return bShot ? EOpRet.SUCCESS : EOpRet.FAIL;
        }

        private EOpRet ChangeVehicle(ServerItem me, Ops.Cl2Sv_TryChangeVehicle.Request data)
        {
            if (me.m_state == EItemStates.Active) return EOpRet.WRONG_STATE;
            me.m_vehicleId = data.m_vehicleId;
            if (!StaticDb.Instance.vehicle.ContainsKey(data.m_vehicleId)) return EOpRet.NOT_FOUND;
            SetVehicle(me, data.m_vehicleId, data.m_c0, data.m_c1, true);
            return EOpRet.SUCCESS;
        }

        private EOpRet EquipWeapon(ServerItem me, Ops.Cl2Sv_EquipWeapon.Request data)
        {
            if (me.m_state == EItemStates.Active) return EOpRet.WRONG_STATE;
            if (data.m_slotType < 0 || data.m_slotType >= me.m_slots.Length) return EOpRet.FAIL;
            if (!StaticDb.Instance.weapon.ContainsKey(data.m_weaponDbId)) return EOpRet.NOT_FOUND;
            me.m_slots[data.m_slotType].m_weaponId = data.m_weaponDbId;
            SetProp(me, ItemPropertiesName.Weapon + data.m_slotType, data.m_weaponDbId, true);
            return EOpRet.SUCCESS;
        }

        /// <summary>
        /// Refused while alive, before the spawn delay after a death, after the game's end and
        /// for an unknown vehicle.
        /// </summary>
        private EOpRet TrySpawn(ServerItem me)
        {
            if (m_bEnded || me.m_state == EItemStates.Active || Time.time < me.m_fDeathTime + SpawnDelay) return EOpRet.WRONG_STATE;
            if (!StaticDb.Instance.vehicle.ContainsKey(me.m_vehicleId)) return EOpRet.NOT_FOUND;
            Spawn(me);
            return EOpRet.SUCCESS;
        }

        private void Leave(Connection c)
        {
            m_connections.Remove(c);
            if (c.m_avatar == null) return;
            m_items.Remove(c.m_avatar.m_id);
            SendAll(EGameEventCode.ItemRemoved, c.m_avatar.m_id, null);
        }
        #endregion

        #region Sending
        private void Answer(Connection c, OperationRequest request, EOpRet eRet, object response)
        {
            c.m_peer.SendOperationResponse(new OperationResponse() { OperationCode = request.OperationCode, ReturnCode = (short)eRet, Parameters = new Dictionary<byte, object>() { { 0, response }, { 1, request.Parameters[1] } } });
        }

        private void Send(Connection c, EGameEventCode eCode, object data)
        {
            c.m_peer.SendEvent(new EventData() { Code = (byte)eCode, Parameters = new Dictionary<byte, object>() { { 0, data } } });
        }

        /// <summary>
        /// To every player in the world but except.
        /// </summary>
        private void SendAll(EGameEventCode eCode, object data, Connection except)
        {
            foreach (Connection c in m_connections.ToArray())
            {
                if (c != except && c.m_avatar != null) Send(c, eCode, data);
            }
        }

        /// <summary>
        /// To the player whose avatar item is; the bot has none.
        /// </summary>
        private void SendOwner(ServerItem item, EGameEventCode eCode, object data)
        {
            Connection owner = m_connections.FirstOrDefault(x => x.m_avatar == item);
            if (owner != null) Send(owner, eCode, data);
        }

        private Sv2Cl_ItemData ItemData(ServerItem item)
        {
            return new Sv2Cl_ItemData() { m_itemId = item.m_id, m_state = (byte)item.m_state, m_pos = NetGame.ToVec3(item.m_pos), m_fRot = item.m_fRot, m_bAiUser = item.m_bAi, m_properties = new Dictionary<string, object>(item.m_props) };
        }

        private void SetProp(ServerItem item, string strName, object value, bool bSend)
        {
            item.m_props[strName] = value;
            if (bSend) SendAll(EGameEventCode.ItemProperty, new Sv2Cl_ItemProperty() { m_itemId = item.m_id, m_name = strName, m_value = value }, null);
        }

        private void SetState(ServerItem item, EItemStates eState)
        {
            item.m_state = eState;
            SendAll(EGameEventCode.ItemState, new Sv2Cl_ItemState() { m_itemId = item.m_id, m_state = (byte)eState, m_pos = NetGame.ToVec3(item.m_pos), m_fRot = item.m_fRot }, null);
        }

        private void SetSceneProp(int iId, string strName, object value)
        {
            m_sceneProps[iId][strName] = value;
            SendAll(EGameEventCode.SceneObject, new Sv2Cl_SceneObject() { m_objectId = iId, m_name = strName, m_value = value }, null);
        }

        private void SetRule(string strName, object value)
        {
            m_rules[strName] = value;
            SendAll(EGameEventCode.Rules, new Sv2Cl_Rules() { m_name = strName, m_value = value }, null);
        }
        #endregion
    }
}
