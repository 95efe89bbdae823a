/*
 * Base view binding a Unity object to a client item. AttachTo unhooks the old item's interactor
 * and bullet events and runs the detach hooks. It then stores the new item, runs the attach hooks
 * and hooks the events. Unity's Start, Update, collision and destroy callbacks are routed to
 * overridable On* methods, and destroy also detaches. It also holds the tank view, a move speed
 * and a cannon-scale setter.
 */
using MMO.Client.Unity;
using UnityEngine;
using EntryPoint;

namespace LevelObjects
{
    public class ItemView : MMO.Client.Unity.Items.ItemView
    {
        protected TankView m_view;

        public System.Action onAttachItem;
        public System.Action onDetachItem;

        public virtual float DestroyDelay { get { return 0.0f; } }

        /// <summary>
        /// Write-only, and nothing is stored. It scales the cannon uniformly, capped at 1.5, so 2.0
        /// becomes 1.5 and 1.2 stays 1.2. There is no lower bound, and nothing changes before a
        /// view exists.
        /// </summary>
        public float DamageMult
        {
            set
            {
                float fValue = value;
                if (value >= 1.5f)
                {
                    fValue = 1.5f;
                }
                if (m_view != null)
                {
                    m_view.m_cannon.localScale = new Vector3(fValue, fValue, fValue);
                }
            }
        }

        public float MoveSpeed { protected set; get; }

        public TankView View { get { return m_view; } }

        // Use this for initialization
		private void Start ()
        {
            OnStart();
        }

        private void Update()
        {
            OnUpdate();
        }

        private void OnDestroy()
        {
            OnEnd();
            AttachTo(null);
        }

        private void OnCollisionEnter(Collision col)
        {
            OnCollision(col);
        }

        /// <summary>
        /// Detach hooks run while Item still refers to the old item. On attach, the hooks run
        /// before the events are subscribed. Passing null only detaches.
        /// </summary>
        public void AttachTo(Item item)
        {

            if (Item != null)
            {
                Item.AddInteractor -= OnAddInteractor;
                Item.RemoveInteractor -= OnRemoveInteractor;
                Item.BulletCasted -= OnCastBullet;
                OnDetachItem();
                if (onDetachItem != null)
                {
                    onDetachItem();
                }
            }

            if (item != null)
            {
                Item = item;
                OnAttachItem();
                if (onAttachItem != null)
                {
                    onAttachItem();
                }
                Item.AddInteractor += OnAddInteractor;
                Item.RemoveInteractor += OnRemoveInteractor;
                Item.BulletCasted += OnCastBullet;
            }
            else
            {
                Item = null;
            }
        }

        public virtual void HideFromRadar(bool bHide)
        {
        }

        public virtual void OnCastBullet(MMO.Client.Unity.Items.Bullet bullet)
        {
        }

        protected virtual void OnAddInteractor(Item item, int interactorId, int iInstanceId)
        {
            Factory.Instance.InstanceInteractor(interactorId, iInstanceId, transform);
        }

        /// <summary>
        /// Scans direct children only, and destroys every child whose InstanceId matches.
        /// </summary>
        protected virtual void OnRemoveInteractor(Item item, int iInstanceId)
        {
            int iCnt = transform.childCount;
            for (int i = 0; i < iCnt; ++i)
            {
                InteractorView iv = transform.GetChild(i).GetComponent<InteractorView>();
                if (iv != null && iv.InstanceId == iInstanceId)
                {
                    AppEntry.DestroyGameObject(iv.gameObject, 0.0f);
                }
            }
        }

        protected virtual void OnAttachItem()
        {
        }

        protected virtual void OnDetachItem()
        {
        }

        protected virtual void OnCollision(Collision col)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnEnd()
        {
        }
    }
}
