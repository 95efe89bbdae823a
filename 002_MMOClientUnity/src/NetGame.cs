/*
 * Drives one game-server connection through Photon and mirrors the world the server reports. The
 * peer's status changes and events go to the current IGameState, which moves NetGame from
 * Connecting to EnteringWorld to InWorld, or back to Disconnected, by calling SetState,
 * EnterWorld, OnEnterWorldResult and OnLeftWorld. While entering or in the world, HandleWorldEvent
 * applies each event. Item adds and removes, scene object and rules changes and the game end are
 * handled there, and per-item changes go through HandleItemEvent. The enter-world response
 * supplies the avatar id and the starting rules, so it must be handled before the avatar's
 * ItemAdded for that item to become a MyItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Client.Unity.GameStates;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.World;
using MMO.Client.Unity.World.Rules;
using MMO.Common;
using MMO.Common.Mathv;
using MMO.Common.NetData;
using MMO.Common.Operations;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// The connection to the game server: enters the world once connected, keeps the world's
    /// items, rules and scene objects as the server reports them and raises their changes.
    /// </summary>
    public class NetGame : PeerClient
    {
        /// <summary>
        /// Set by the constructor, so it points to the NetGame built last.
        /// </summary>
        public static NetGame Instance { get; private set; }

        #region Event
        /// <summary>
        /// True once in the world; false when the connection or the entering failed.
        /// </summary>
        public event Action<bool> OnConnectingResult;
        /// <summary>
        /// Raised by OnLeftWorld once the state is already back to Disconnected.
        /// </summary>
        public event Action OnDisconnected;
        /// <summary>
        /// Every item entering the world, the local avatar (IsMine) included.
        /// </summary>
        public event Action<Item> OnItemAdded;
        /// <summary>
        /// Raised after the item is gone from Items and, for the avatar, after Avatar is null.
        /// </summary>
        public event Action<Item> OnItemRemoved;
        /// <summary>
        /// Winner team, then one row per player built by EndGameResult.
        /// </summary>
        public event Action<int, List<PlayerInfo>> OnGameEndResult;
        /// <summary>
        /// A rules event with its id and parameters, raised when the rules message carries no
        /// property name.
        /// </summary>
        public event Action<int, Hashtable> OnGameRulesEvent;
        /// <summary>
        /// Raised after the new value is stored in Scene.RulesImpl, so handlers can already read it
        /// there.
        /// </summary>
        public event Action<string, object> OnGameRulesPropertyChanged;
        #endregion

        /// <summary>
        /// Items by id; AddItem keeps the first item of an id.
        /// </summary>
        private Dictionary<int, Item> m_items = new Dictionary<int, Item>();
        /// <summary>
        /// Never null once the constructor has run, so State and the forwarding methods need no
        /// check.
        /// </summary>
        private IGameState m_state;
        /// <summary>
        /// Id of the local avatar from the enter-world response; it is -1 until then, so no item
        /// becomes a MyItem before that response.
        /// </summary>
        private int m_iAvatarId = -1;

        public NetGame()
        {
            Instance = this;
            Scene = new Scene();
            GameListener = new GameListener();
            // Scene and GameListener exist before any state runs; the starting DisconnectedState
            // ignores status changes and events.
            SetState(new DisconnectedState(this));
        }

        #region Property
        public Item Avatar { get; private set; }
        /// <summary>
        /// A live view of the dictionary values, not a copy: adding or removing items while it is
        /// enumerated throws InvalidOperationException.
        /// </summary>
        public IEnumerable<Item> Items { get { return m_items.Values; } }
        /// <summary>
        /// Round trip time of the Photon peer, in milliseconds.
        /// </summary>
        public int PingTime { get { return m_peer.RoundTripTime; } }
        public Scene Scene { get; private set; }
        public GameListener GameListener { get; private set; }
        public GameState State { get { return m_state.State; } }
        #endregion

        #region Method
        /// <summary>
        /// Hides PeerClient.Connect rather than overriding it, so a call made through a PeerClient
        /// reference skips the state change.
        /// </summary>
        public new bool Connect(string strAddress, string strApplication)
        {
            // When the base refuses, the state stays as it was; otherwise ConnectingState waits
            // for the peer's status.
            if (!base.Connect(strAddress, strApplication)) return false;
            SetState(new ConnectingState(this));
            return true;
        }

        /// <summary>
        /// Leaves the game: the server drops the avatar when the link closes.
        /// </summary>
        public void EndGame()
        {
            Disconnect();
        }

        /// <summary>
        /// Component-wise copies between Unity's Vector3 and the shared Vec3, so (1, 2, 3) stays
        /// (1, 2, 3) either way.
        /// </summary>
        public static Vec3 ToVec3(Vector3 v)
        {
            return new Vec3(v.x, v.y, v.z);
        }

        public static Vector3 ToVector3(Vec3 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        protected override void OnStatus(StatusCode statusCode)
        {
            // The state's bool result is ignored; each state decides what a status means, e.g.
            // ConnectingState treats Connect as success and any other code as failure.
            m_state.OnStatusChanged(statusCode);
        }

        protected override void OnEvent(EventData eventData)
        {
            // Disconnected and Connecting ignore events, so world events only apply while entering
            // or in the world.
            m_state.OnEventReceive(eventData);
        }

        #region Called by the states
        internal void SetState(IGameState state)
        {
            if (m_state != null) m_state.OnDeactivate();
            // The old state is deactivated first, and m_state is stored before OnActivate, so
            // anything OnActivate triggers, such as EnteringWorldState sending its request,
            // already sees the new state.
            m_state = state;
            m_state.OnActivate();
        }

        internal void EnterWorld()
        {
            // Sends the user name of Rc.Instance, or an empty string when there is no instance.
            string strName = MMO.Client.Unity.Reseption.Rc.Instance != null ? MMO.Client.Unity.Reseption.Rc.Instance.UserName : string.Empty;
            // The answer comes to EnterWorld_Response, not to the current state.
            Cl2Sv_EnterWorld.SendRequest(this, strName, EnterWorld_Response);
        }

        internal void OnEnterWorldResult(bool bInWorld)
        {
            if (bInWorld)
            {
                SetState(new InWorldState(this));
            }
            else
            {
                // The state becomes Disconnected before Disconnect, so any status change that
                // follows reaches DisconnectedState, which ignores it, rather than reporting the
                // failure again.
                SetState(new DisconnectedState(this));
                Disconnect();
            }
            // Raised after the state change, so handlers see State as InWorld or Disconnected.
            if (OnConnectingResult != null) OnConnectingResult(bInWorld);
        }

        internal void OnLeftWorld()
        {
            SetState(new DisconnectedState(this));
            if (OnDisconnected != null) OnDisconnected();
        }

        /// <summary>
        /// Applies one world event; an event about an item not in the world is dropped.
        /// </summary>
        internal bool HandleWorldEvent(EventData eventData)
        {
            // The payload sits under parameter key 0; each case below casts it to the type its
            // code carries.
            object data = eventData[0];
            switch ((EGameEventCode)eventData.Code)
            {
                case EGameEventCode.ItemAdded:
                    AddItem((Sv2Cl_ItemData)data);
                    return true;
                case EGameEventCode.ItemRemoved:
                    RemoveItem((int)data);
                    return true;
                case EGameEventCode.SceneObject:
                    {
                        Sv2Cl_SceneObject so = (Sv2Cl_SceneObject)data;
                        // A message with a property name is a property change; without one it is
                        // an event with an id and parameters.
                        if (so.m_name != null) GameListener.OnPropertyChanged(so.m_objectId, so.m_name, so.m_value);
                        else GameListener.OnEvent(so.m_objectId, so.m_eventId, so.m_param);
                        return true;
                    }
                case EGameEventCode.Rules:
                    {
                        Sv2Cl_Rules rules = (Sv2Cl_Rules)data;
                        if (rules.m_name != null)
                        {
                            Scene.RulesImpl.SetProperty(rules.m_name, rules.m_value);
                            if (OnGameRulesPropertyChanged != null) OnGameRulesPropertyChanged(rules.m_name, rules.m_value);
                        }
                        else if (OnGameRulesEvent != null)
                        {
                            OnGameRulesEvent(rules.m_eventId, rules.m_param);
                        }
                        return true;
                    }
                case EGameEventCode.GameEnd:
                    EndGameResult((Sv2Cl_GameEnd)data);
                    return true;
            }
            // Codes not handled here go to HandleItemEvent, which returns false for an unknown
            // code.
            return HandleItemEvent((EGameEventCode)eventData.Code, data);
        }
        #endregion

        private bool HandleItemEvent(EGameEventCode eCode, object data)
        {
            switch (eCode)
            {
                case EGameEventCode.ItemMoved:
                    {
                        ItemMoved moved = (ItemMoved)data;
                        Item item = Find(moved.m_itemId);
                        if (item != null) item.Move(moved);
                        return true;
                    }
                case EGameEventCode.ItemLookTo:
                    {
                        Sv2Cl_ItemLookTo look = (Sv2Cl_ItemLookTo)data;
                        Item item = Find(look.m_itemId);
                        if (item != null) item.LookTo(ToVector3(look.m_point));
                        return true;
                    }
                case EGameEventCode.ItemState:
                    {
                        Sv2Cl_ItemState state = (Sv2Cl_ItemState)data;
                        Item item = Find(state.m_itemId);
                        // The server's state byte is cast to EItemStates; ChangeState also places
                        // the item at the given position and yaw.
                        if (item != null) item.ChangeState((EItemStates)state.m_state, ToVector3(state.m_pos), state.m_fRot);
                        return true;
                    }
                case EGameEventCode.ItemProperty:
                    {
                        Sv2Cl_ItemProperty property = (Sv2Cl_ItemProperty)data;
                        Item item = Find(property.m_itemId);
                        if (item != null) item.ChangeProperty(property.m_name, property.m_value);
                        return true;
                    }
                case EGameEventCode.ItemVisibility:
                    {
                        Sv2Cl_ItemVisibility visibility = (Sv2Cl_ItemVisibility)data;
                        Item item = Find(visibility.m_itemId);
                        if (item != null) item.ChangeVisibility(visibility.m_bVisible);
                        return true;
                    }
                case EGameEventCode.WeaponState:
                    {
                        Sv2Cl_WeaponState weapon = (Sv2Cl_WeaponState)data;
                        // The as cast skips items that are not AvatarItem; AddItem only builds
                        // MyItem and ForeignItem, and both are AvatarItem.
                        AvatarItem item = Find(weapon.m_itemId) as AvatarItem;
                        if (item != null) item.ChangeWeaponState(weapon.m_slotId, weapon.m_state);
                        return true;
                    }
                case EGameEventCode.BulletCast:
                    {
                        Sv2Cl_BulletCast cast = (Sv2Cl_BulletCast)data;
                        Item item = Find(cast.m_itemId);
                        // The Bullet carries only the slot; a negative slot means no weapon slot
                        // fired.
                        if (item != null) item.CastBullet(new Bullet() { SlotId = cast.m_slotId });
                        return true;
                    }
                case EGameEventCode.Emoji:
                    {
                        Sv2Cl_Emoji emoji = (Sv2Cl_Emoji)data;
                        Item item = Find(emoji.m_itemId);
                        if (item != null) item.ShowEmoji(emoji.m_emoji);
                        return true;
                    }
                case EGameEventCode.Interactor:
                    {
                        Sv2Cl_Interactor interactor = (Sv2Cl_Interactor)data;
                        Item item = Find(interactor.m_itemId);
                        if (item != null) item.ChangeInteractor(interactor);
                        return true;
                    }
            }
            return false;
        }

        private void EnterWorld_Response(IOperationHandler handler, EOpRet ret)
        {
            // Cast with as; the response fields are only read on success.
            MMO.Common.Operations.Cl2Sv_EnterWorld.Response response = handler.GetResponse() as MMO.Common.Operations.Cl2Sv_EnterWorld.Response;
            if (ret == EOpRet.SUCCESS)
            {
                // Recorded before OnEnterWorldResult, so a later ItemAdded carrying this id
                // becomes the MyItem and the Avatar.
                m_iAvatarId = response.m_itemId;
                foreach (KeyValuePair<string, object> pair in response.m_rules)
                {
                    // The starting rules are stored without raising OnGameRulesPropertyChanged,
                    // and before OnConnectingResult, so its handlers can already read them.
                    Scene.RulesImpl.SetProperty(pair.Key, pair.Value);
                }
            }
            OnEnterWorldResult(ret == EOpRet.SUCCESS);
        }

        private Item Find(int iId)
        {
            Item item;
            // TryGetValue leaves item null for an unknown id, which the callers use to drop the
            // event.
            m_items.TryGetValue(iId, out item);
            return item;
        }

        /// <summary>
        /// The item's view is attached by the OnItemAdded handlers, so SetProperty, raised
        /// after them, reaches it.
        /// </summary>
        private void AddItem(Sv2Cl_ItemData data)
        {
            // A repeated ItemAdded for an id already in the world is ignored, keeping the first
            // item and its view.
            if (m_items.ContainsKey(data.m_itemId)) return;
            Item item;
            // The avatar id from the enter-world response decides the class; every other id
            // becomes a ForeignItem.
            if (data.m_itemId == m_iAvatarId)
            {
                item = new MyItem(this, data);
                Avatar = item;
            }
            else
            {
                item = new ForeignItem(this, data);
            }
            m_items.Add(item.Id, item);
            if (OnItemAdded != null) OnItemAdded(item);
            item.ApplyProperties();
        }

        private void RemoveItem(int iId)
        {
            Item item = Find(iId);
            if (item == null) return;
            m_items.Remove(iId);
            if (item == Avatar) Avatar = null;
            if (OnItemRemoved != null) OnItemRemoved(item);
        }

        private void EndGameResult(Sv2Cl_GameEnd end)
        {
            List<PlayerInfo> arInfo = new List<PlayerInfo>();
            foreach (Sv2Cl_PlayerResult row in end.m_players)
            {
                // Each result row is copied field by field, in the order the server sent them.
                arInfo.Add(new PlayerInfo() { AvatarId = row.m_avatarId, Name = row.m_name, Team = row.m_team, Kills = row.m_kills, Deads = row.m_deads, Xp = row.m_xp, Golds = row.m_golds });
            }
            // When no handler is attached, the list is built and then dropped.
            if (OnGameEndResult != null) OnGameEndResult(end.m_winnerTeam, arInfo);
        }
        #endregion
    }
}
