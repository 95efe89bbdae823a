using System.Collections.Generic;
using MMO.Common.Mathv;

// Messages of the game server operations; each operation's namespace holds its Request and
// Response. An operation without a Response answers with its return code only.

namespace MMO.Common.Operations.Cl2Sv_EnterWorld
{
    public class Request
    {
        public string m_name;
    }

    public class Response
    {
        /// <summary>Id of the player's avatar item, whose ItemAdded event follows.</summary>
        public int m_itemId;
        /// <summary>The game rules' properties (spawn delay, scores).</summary>
        public Dictionary<string, object> m_rules;
    }
}

namespace MMO.Common.Operations.Cl2Sv_Move
{
    public class Request
    {
        public Vec3 m_pos;
        /// <summary>Velocity on the ground plane: x is world x, y is world z.</summary>
        public Vec3 m_vel;
        public bool m_bMove;
    }
}

namespace MMO.Common.Operations.Cl2Sv_LookTo
{
    public class Request
    {
        public Vec3 m_point;
    }
}

namespace MMO.Common.Operations.Cl2Sv_ChangeWeaponState
{
    public class Request
    {
        public int m_weaponId;
        public byte m_slotType;
        public EWeaponState m_state;
    }
}

namespace MMO.Common.Operations.TryAttack
{
    public class Request
    {
        public int m_itemId;
        public int m_weaponId;
        public int m_slotId;
        public Vec3 m_from;
        /// <summary>Shot direction; zero for a ray weapon, whose hit comes as an explosion.</summary>
        public Vec3 m_to;
        /// <summary>Item the targeting module picked, or -1.</summary>
        public int m_targetId;
    }

    public class Response
    {
        public bool m_bSuccess;
        public int m_bulletsCount;
    }
}

namespace MMO.Common.Operations.Cl2Sv_CreateExplosion
{
    public class Request
    {
        public Vec3 m_pos;
        /// <summary>Bullet instance that burst, or -1 for a ray hit.</summary>
        public int m_bulletId;
        public int m_targetId;
        public int m_weaponId;
    }
}

namespace MMO.Common.Operations.Cl2Sv_AiRequest
{
    public enum EAiReqType
    {
        ATTACK
    }

    public class Request
    {
        public int m_itemId;
        public EAiReqType m_type;
        public Vec3 m_from;
        /// <summary>Point the bot aims at.</summary>
        public Vec3 m_to;
    }
}

namespace MMO.Common.Operations.Cl2Sv_TryChangeVehicle
{
    public class Request
    {
        public int m_vehicleId;
        public Vec4 m_c0;
        public Vec4 m_c1;
    }
}

namespace MMO.Common.Operations.Cl2Sv_EquipWeapon
{
    public class Request
    {
        public int m_weaponDbId;
        public int m_slotType;
    }
}

namespace MMO.Common.Operations.Cl2Sv_SendEmojiMessage
{
    public class Request
    {
        public string m_emoji;
    }
}
