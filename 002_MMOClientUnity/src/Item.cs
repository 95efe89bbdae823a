using System;
using System.Collections.Generic;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.NetData;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// An item of the game world (a player's tank or a bot) as the server reports it; NetGame
    /// applies the server's changes and the item's view follows them through the events.
    /// </summary>
    public class Item
    {
        #region Event
        public event Action<Item, ItemMoved> Moved;
        /// <summary>
        /// New state, then the old one.
        /// </summary>
        public event Action<EItemStates, EItemStates> StateChanged;
        /// <summary>
        /// The item was put at Position and Rotation (its respawn).
        /// </summary>
        public event Action<Item> Teleported;
        public event Action<Item, string, object> PropertyChanged;
        /// <summary>
        /// The item's properties are all in; raised once, after its view is attached.
        /// </summary>
        public event Action<Item> SetProperty;
        public event Action<string> OnShowEmoji;
        public event Action<Item, Vector3> LookingTo;
        public event Action<Item, bool> VisibilityChanged;
        /// <summary>
        /// Interactor id, then instance id.
        /// </summary>
        public event Action<Item, int, int> AddInteractor;
        public event Action<Item, int> RemoveInteractor;
        /// <summary>
        /// The server cast a bullet from one of the item's weapons; the item's view takes it in
        /// OnCastBullet.
        /// </summary>
        public event Action<Bullet> BulletCasted;
        #endregion

        #region Field
        private Dictionary<string, object> m_properties;
        private bool m_bAiUser;
        private bool m_bServerAiUser;
        private bool m_bStaticPos;
        #endregion

        #region Property
        public NetGame Game { get; private set; }
        public int Id { get; private set; }
        public EItemStates State { get; private set; }
        public Vector3 Position { get; private set; }
        /// <summary>
        /// Yaw in degrees.
        /// </summary>
        public float Rotation { get; private set; }
        public Dictionary<string, object> Property { get { return m_properties; } }
        public int Team { get { return GetInt("team", 0); } }
        public bool IsAiUser { get { return m_bAiUser; } }
        /// <summary>
        /// A bot the server alone drives; it shows no name.
        /// </summary>
        public bool IsServerAiUser { get { return m_bServerAiUser; } }
        public bool IsStaticPos { get { return m_bStaticPos; } }
        public virtual bool IsMine { get { return false; } }
        /// <summary>
        /// Thousandths that scale the weapons' cooldown; 1000 is the weapon's own cooldown.
        /// </summary>
        public int AttackSpeed { get { return GetInt("attack_speed", 1000); } }
        #endregion

        #region Method
        public Item(NetGame game, Sv2Cl_ItemData data)
        {
            Game = game;
            Id = data.m_itemId;
            State = (EItemStates)data.m_state;
            Position = NetGame.ToVector3(data.m_pos);
            Rotation = data.m_fRot;
            m_bAiUser = data.m_bAiUser;
            m_bServerAiUser = data.m_bServerAiUser;
            m_bStaticPos = data.m_bStaticPos;
            m_properties = data.m_properties;
        }

        public void RequestMove(Vector3 vPosition, Vector3 vVelocity, bool bMove)
        {
            Cl2Sv_Move.SendRequest(Game, vPosition, vVelocity, bMove);
        }

        public void RequestLookToPoint(Vector3 vPoint)
        {
            Cl2Sv_LookTo.SendRequest(Game, vPoint);
        }

        /// <summary>
        /// Reports a hit of this item's weapon on the item iTargetId at vPos; iBulletId is -1 for
        /// a ray.
        /// </summary>
        public void TryCreateExplosion(Vector3 vPos, int iBulletId, int iTargetId, int iWeaponId)
        {
            Cl2Sv_CreateExplosion.SendRequest(Game, vPos, iBulletId, iTargetId, iWeaponId);
        }

        protected int GetInt(string strName, int iDefault)
        {
            object value;
            if (!m_properties.TryGetValue(strName, out value) || !(value is int))
            {
                return iDefault;
            }
            return (int)value;
        }

        protected virtual void OnPropertyChanged(string strName)
        {
        }

        protected virtual void OnStateChanged()
        {
        }

        /// <summary>
        /// Raises SetProperty. NetGame calls it once the OnItemAdded handlers have run; a view
        /// attached to the item later calls it after attaching.
        /// </summary>
        public void ApplyProperties()
        {
            if (SetProperty != null) SetProperty(this);
        }

        #region Server changes, applied by NetGame
        internal void ChangeProperty(string strName, object value)
        {
            m_properties[strName] = value;
            OnPropertyChanged(strName);
            if (PropertyChanged != null) PropertyChanged(this, strName, value);
        }

        internal void ChangeState(EItemStates eState, Vector3 vPosition, float fRotation)
        {
            EItemStates eOldState = State;
            State = eState;
            Position = vPosition;
            Rotation = fRotation;
            OnStateChanged();
            // The view is moved to the respawn point before it turns active there.
            if (eState == EItemStates.Active && Teleported != null) Teleported(this);
            if (StateChanged != null) StateChanged(eState, eOldState);
        }

        internal void Move(ItemMoved moved)
        {
            Position = NetGame.ToVector3(moved.m_pos);
            if (Moved != null) Moved(this, moved);
        }

        internal void LookTo(Vector3 vPoint)
        {
            if (LookingTo != null) LookingTo(this, vPoint);
        }

        internal void ShowEmoji(string strEmoji)
        {
            if (OnShowEmoji != null) OnShowEmoji(strEmoji);
        }

        internal void ChangeVisibility(bool bVisible)
        {
            if (VisibilityChanged != null) VisibilityChanged(this, bVisible);
        }

        internal void ChangeInteractor(Sv2Cl_Interactor interactor)
        {
            if (interactor.m_bAdded)
            {
                if (AddInteractor != null) AddInteractor(this, interactor.m_interactorId, interactor.m_instanceId);
            }
            else if (RemoveInteractor != null)
            {
                RemoveInteractor(this, interactor.m_instanceId);
            }
        }

        internal void CastBullet(Bullet bullet)
        {
            if (BulletCasted != null) BulletCasted(bullet);
        }
        #endregion
        #endregion
    }
}
