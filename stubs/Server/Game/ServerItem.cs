// Stand-in for the game server: one item of its world (a player's avatar or the bot) with its weapon slots.
using System.Collections.Generic;
using MMO.Client.Unity;
using MMO.Common;
using UnityEngine;

namespace Server.Game
{
    /// <summary>
    /// The server's ammo, cooldown and reload of one weapon slot.
    /// </summary>
    public class ServerSlot
    {
        public int m_weaponId = -1;
        public int m_bullets;
        public float m_fLastAttack = -1000.0f;
        public bool m_bReloading;
        public float m_fReloadEnd;
        /// <summary>Ray shots granted whose hit the client has not reported yet.</summary>
        public int m_iRayShots;
    }

    public class ServerItem
    {
        public int m_id;
        public bool m_bAi;
        public EItemStates m_state = EItemStates.Deactivated;
        public Vector3 m_pos;
        public float m_fRot;
        /// <summary>The vehicle last asked for, known or not.</summary>
        public int m_vehicleId;
        public Dictionary<string, object> m_props = new Dictionary<string, object>();
        public ServerSlot[] m_slots = { new ServerSlot(), new ServerSlot(), new ServerSlot(), new ServerSlot() };
        public float m_fDeathTime = -1000.0f;
        public int m_iShieldId = -1;
        public float m_fShieldEnd;
        public Vector3 m_vHome;
        public Vector3 m_vWaypoint;
        public float m_fNextBotSend;
        public int m_kills;
        public int m_deads;
        public int m_xp;
        public int m_golds;

        public int Team { get { return (int)m_props["team"]; } }
        public int Hp { get { return (int)m_props["hp"]; } }
        public string Name { get { return (string)m_props[ItemPropertiesName.Name]; } }
        public int AttackSpeed { get { return (int)m_props["attack_speed"]; } }
        public int DamageMult { get { return (int)m_props["damage_mult"]; } }
        public int MoveSpeed { get { return (int)m_props["move_speed"]; } }
    }
}
