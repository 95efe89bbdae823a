using System.Collections;
using System.Collections.Generic;
using MMO.Common.Mathv;
using MMO.Common.Operations;

// Payloads of the game server's events (EGameEventCode).

namespace MMO.Common.NetData
{
    /// <summary>
    /// A move of an item: its position and its velocity on the ground plane (x is world x, y is
    /// world z).
    /// </summary>
    public class ItemMoved
    {
        public int m_itemId;
        public Vec3 m_pos;
        public bool m_bMove;
        public float m_fSvVelX;
        public float m_fSvVelY;
    }

    /// <summary>
    /// An item entering the world with all its properties; m_state is an EItemStates.
    /// </summary>
    public class Sv2Cl_ItemData
    {
        public int m_itemId;
        public byte m_state;
        public Vec3 m_pos;
        public float m_fRot;
        public bool m_bAiUser;
        public bool m_bServerAiUser;
        public bool m_bStaticPos;
        public Dictionary<string, object> m_properties;
    }

    public class Sv2Cl_ItemLookTo
    {
        public int m_itemId;
        public Vec3 m_point;
    }

    /// <summary>
    /// New state of an item with its position, which is where it respawns when the state is
    /// Active.
    /// </summary>
    public class Sv2Cl_ItemState
    {
        public int m_itemId;
        public byte m_state;
        public Vec3 m_pos;
        public float m_fRot;
    }

    public class Sv2Cl_ItemProperty
    {
        public int m_itemId;
        public string m_name;
        public object m_value;
    }

    public class Sv2Cl_ItemVisibility
    {
        public int m_itemId;
        public bool m_bVisible;
    }

    public class Sv2Cl_WeaponState
    {
        public int m_itemId;
        public int m_slotId;
        public EWeaponState m_state;
    }

    public class Sv2Cl_BulletCast
    {
        public int m_itemId;
        public int m_slotId;
        public int m_weaponId;
        public int m_bulletId;
        public Vec3 m_from;
        public Vec3 m_dir;
    }

    public class Sv2Cl_Emoji
    {
        public int m_itemId;
        public string m_emoji;
    }

    /// <summary>
    /// An interactor (a StaticData interactor id) put on an item, or taken off it by instance id.
    /// </summary>
    public class Sv2Cl_Interactor
    {
        public int m_itemId;
        public bool m_bAdded;
        public int m_interactorId;
        public int m_instanceId;
    }

    /// <summary>
    /// A property change (m_name set) or an event (m_name null) of a level's scene object.
    /// </summary>
    public class Sv2Cl_SceneObject
    {
        public int m_objectId;
        public string m_name;
        public object m_value;
        public int m_eventId;
        public Hashtable m_param;
    }

    /// <summary>
    /// A property change (m_name set) or an event (m_name null) of the game rules.
    /// </summary>
    public class Sv2Cl_Rules
    {
        public string m_name;
        public object m_value;
        public int m_eventId;
        public Hashtable m_param;
    }

    public class Sv2Cl_PlayerResult
    {
        public int m_avatarId;
        public string m_name;
        public int m_team;
        public int m_kills;
        public int m_deads;
        public int m_xp;
        public int m_golds;
    }

    public class Sv2Cl_GameEnd
    {
        /// <summary>0 when no team won.</summary>
        public int m_winnerTeam;
        public List<Sv2Cl_PlayerResult> m_players;
    }
}
