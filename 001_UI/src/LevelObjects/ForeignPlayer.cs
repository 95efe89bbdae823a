/*
 * Shows a networked tank whose movement comes from server messages rather than local input.
 * OnAttachItem subscribes to the item's events and joins the update queue. Item_SetProperty then
 * builds the tank view, name label, colours and weapons, and sets m_bInited, which gates the move,
 * look and hp handlers. Item_Moved stores server velocity, target position and position error.
 * Each DoUpdate reads these to move the transform, turn the cannon and hull, scroll the body
 * texture and switch radar markers. Item_StateChanged drives visibility, colliders, death effects
 * and weapon teardown.
 */
using UnityEngine;
using System.Collections;
using System;
using MMO.Client.Unity.Items;
using MMO.Client.Unity;
using Core.Weapon;
using UI;
using Scripts.Core;
using Core.CameraController;
using MMO.Common;
using Utils;
using Weapons.Funnels;
using EntryPoint;

namespace LevelObjects
{
    public class ForeignPlayer : ItemView, IUpdatable
    {
        /// <summary>
        /// Explicit IUpdatable links; nothing in this class reads or writes them.
        /// </summary>
        IUpdatable IUpdatable.next { get; set; }
        IUpdatable IUpdatable.prev { get; set; }
        private AnimController m_animController = new AnimController();
        /// <summary>
        /// Server velocity from the last move message, with m_fSvVelY mapped to world z. It drives
        /// extrapolation, hull facing and texture scroll, and counts as moving above 0.1 in
        /// magnitude.
        /// </summary>
        private Vector3 m_vSvVel;

        public Transform m_explosionEffect;

        public Transform m_radarTeam1;

        public Transform m_radarTeam2;

        public ObjectLable m_uiViewPrefab;

        public Transform m_uiLableAnchore;

        /// <summary>
        /// The view's local position when it was created, raised by 0.1 in y; Item_Moved reapplies
        /// it on every move message.
        /// </summary>
        private Vector3 m_viewOffset;

        /// <summary>
        /// Cannon target rotation set by Item_LookingTo; each visible update closes 20% of the
        /// remaining angle.
        /// </summary>
        private Quaternion m_vTargetLook;
        /// <summary>
        /// Set once Item_SetProperty has built the view and label; until then, move, look and hp
        /// updates return early.
        /// </summary>
        private bool m_bInited;
        /// <summary>
        /// Last server position. StopMoveInterpolation walks toward it once the tank is more than 2
        /// units away.
        /// </summary>
        private Vector3 m_vTargetPos;

        public CharacterController m_charController;

        private ObjectLable m_uiView;

        /// <summary>
        /// While set, DoUpdate leaves the radar markers and the label's enemy flag untouched.
        /// </summary>
        private bool m_bHideFromRadar = false;

        /// <summary>
        /// One controller per weapon slot, indexed both by weapon index and by bullet SlotId.
        /// </summary>
        private Core.Weapon.WeaponController[] m_weaponControllers = new Core.Weapon.WeaponController[8];

        private Vector3 m_vNewTargetRotation;
        /// <summary>
        /// Cannon rest position captured when the view is built; the recoil coroutine returns the
        /// cannon to it.
        /// </summary>
        private Vector3 m_vCannonStartLocalPos;

        /// <summary>
        /// Time of the previous DoUpdate; fDt is capped at one frame when the gap is longer.
        /// </summary>
        private float m_fOldUpdateTime;

        public MMO.Common.EItemStates State
        {
            get { return m_eState; }
        }

        /// <summary>
        /// Last m_bMove flag from the server; each update it picks extrapolation (true) or settling
        /// (false).
        /// </summary>
        private bool m_bNetMoved = false;
        /// <summary>
        /// Server position minus local position at the last move message. It is added per second of
        /// fDt, so a 1-unit error moves the tank 0.02 units in a 0.02 s frame.
        /// </summary>
        private Vector3 m_vPosMistake;
        /// <summary>
        /// Created only for AI users, and ticked only while the state is Active.
        /// </summary>
        private AiControll m_aiControll;

        private MMO.Common.EItemStates m_eState;
        /// <summary>
        /// After each weapon change, every MeshRenderer under this object is given this material.
        /// Its two colours come from the c0 and c1 properties.
        /// </summary>
        private Material m_colorizeMaterial;

        /// <summary>
        /// Null until Item_SetProperty instantiates the label.
        /// </summary>
        public UI.ObjectLable Lable
        {
            get { return m_uiView; }
        }

        /// <summary>
        /// The flag is always stored, but the radar markers are switched here only for enemies of
        /// the local player. After an unhide, the next DoUpdate turns the second marker back off
        /// for enemies.
        /// </summary>
        public override void HideFromRadar(bool bHide)
        {
            m_bHideFromRadar = bHide;

            if (Core.Game.Instance.Rules.LocalPlayer != null)
            {
                if (Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
                {
                    m_radarTeam1.gameObject.SetActive(!bHide);
                    m_radarTeam2.gameObject.SetActive(!bHide);

                }
            }
        }

        /// <summary>
        /// The coroutine is started only while the object is active in the hierarchy, because Unity
        /// cannot run coroutines on inactive objects.
        /// </summary>
        public void AnimateShoot(Bullet bullet)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(AnimateCannon());
            }
        }

        /// <summary>
        /// Recoil: the cannon jumps 0.5 units back along its world forward and then eases back over
        /// 0.5 s. Each frame lerps the current position by the elapsed fraction, so the return is
        /// faster than linear. At progress 0.5, half the remaining gap closes in that frame.
        /// </summary>
        IEnumerator AnimateCannon()
        {
            if (m_view != null && m_view.m_cannon != null)
            {
                float fStartTime = Time.time;

                // Resetting to rest first means a shot fired during a running recoil still starts
                // exactly 0.5 units back.
                m_view.m_cannon.localPosition = m_vCannonStartLocalPos;
                m_view.m_cannon.position = m_view.m_cannon.position - m_view.m_cannon.transform.forward * 0.5f;
                while (true)
                {
                    yield return null;
                    float fProgress = (Time.time - fStartTime) / 0.5f;

                    m_view.m_cannon.transform.localPosition = Vector3.Lerp(m_view.m_cannon.transform.localPosition, m_vCannonStartLocalPos, fProgress);
                    if (fProgress > 1.0f)
                    {
                        break;
                    }
                }
                // Snaps to rest because the last lerp step can stop short.
                m_view.m_cannon.transform.localPosition = m_vCannonStartLocalPos;
            }
        }

        protected override void OnStart()
        {
            // Starting the target at the spawn point keeps StopMoveInterpolation from moving the
            // tank before any server position arrives.
            m_vTargetPos = transform.position;
            m_animController.Init(this);
        }

        protected override void OnEnd()
        {
            base.OnEnd();
        }

        /// <summary>
        /// Called by the update queue joined in OnAttachItem. It does nothing while the object is
        /// inactive or before Item_SetProperty has created the view.
        /// </summary>
        public void DoUpdate()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (m_view == null)
            {
                return;
            }
            // At most one frame's step, so the first update, or one after the object was hidden,
            // does not cover the whole gap.
            float fDt = Mathf.Min(Time.time - m_fOldUpdateTime, Time.deltaTime);

            if (m_aiControll != null && m_eState == EItemStates.Active)
            {
                m_aiControll.OnUpdate(fDt);
            }
            // Enemies of the local player get the first radar marker and an enemy label.
            // Teammates, or any tank when there is no local player or avatar item, get the second
            // marker.
            if (!m_bHideFromRadar)
            {
                if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item != null && Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
                {
                    m_uiView.IsEnemy = true;

                    if (!m_radarTeam1.gameObject.activeInHierarchy)
                    {
                        m_radarTeam1.gameObject.SetActive(true);
                    }

                    if (m_radarTeam1.gameObject.activeInHierarchy)
                    {
                        m_radarTeam2.gameObject.SetActive(false);
                    }
                }
                else
                {
                    m_uiView.IsEnemy = false;

                    if (m_radarTeam1.gameObject.activeInHierarchy)
                    {
                        m_radarTeam1.gameObject.SetActive(false);
                    }

                    if (!m_radarTeam1.gameObject.activeInHierarchy)
                    {
                        m_radarTeam2.gameObject.SetActive(true);
                    }
                }
            }

            // A moving server state extrapolates from velocity; a stopped one only settles toward
            // the last server position.
            if (m_bNetMoved)
            {
                StartMoveInterpolation(fDt);
            }
            else
            {
                StopMoveInterpolation(fDt);
            }
            if (m_view.IsVisible)
            {
                // A fixed factor of 0.2 per update means the cannon turns faster at higher frame
                // rates.
                m_view.m_cannon.transform.rotation = Quaternion.Lerp(m_view.m_cannon.transform.rotation, m_vTargetLook, 0.2f);
                if (m_vSvVel.magnitude > 0.1f)
                {
                    // The hull is only turned while moving, by blending its forward 20% toward the
                    // velocity direction each update.
                    m_view.transform.rotation = Quaternion.LookRotation(Vector3.Lerp(m_view.transform.forward, m_vSvVel.normalized, 0.2f));
                }
            }
            // Scrolls the body texture by distance travelled. At speed 5 and fDt 0.02, the y
            // offset grows by 0.1 in that update.
            if (m_vSvVel.magnitude > 0.1f)
            {
                if (m_view.IsVisible && m_view.m_bodyRenderer != null)
                {
                    foreach (Material sMaterial in m_view.m_bodyRenderer.materials)
                    {
                        Vector2 uvoff = sMaterial.GetTextureOffset("_MainTex");
                        uvoff.y += m_vSvVel.magnitude * fDt;

                        sMaterial.SetTextureOffset("_MainTex", uvoff);
                    }
                }
            }

            // Recorded last, so the next update's fDt measures from the end of this one.
            m_fOldUpdateTime = Time.time;
        }

        /// <summary>
        /// A new material is made for each tank, so its team colours do not affect the others; it
        /// is destroyed on detach.
        /// </summary>
        protected override void OnAttachItem()
        {
            m_colorizeMaterial = new Material(Shader.Find("VC_Standard_Spec"));
            Item.Moved += Item_Moved;
            Item.LookingTo += Item_LookingTo;
            Item.StateChanged += Item_StateChanged;
            Item.Teleported += Item_Teleported;
            Item.SetProperty += Item_SetProperty;
            Item.VisibilityChanged += Item_VisibilityChanged;
            Item.PropertyChanged += Item_PropertyChanged;
            Item.OnShowEmoji += Item_OnShowEmoji;

            // From now on, the update queue drives DoUpdate.
            UpdateQueue.AddToUpdateQueue(this);

            (Item as AvatarItem).onChangeWeapon += Item_ChangeWepon;
            // The replicated state must be present as a byte, or .Value throws. The current
            // m_eState is passed as the old state, so on first attach the Dead-to-Deactivated
            // effects cannot fire.
            var rep = (Item as ForeignItem).Replication;

            byte iState = (rep["state"] as byte?).Value;
            Item_StateChanged((MMO.Common.EItemStates)(iState), m_eState);
        }

        /// <summary>
        /// Mirrors OnAttachItem: every subscription is removed, the tank leaves the queue and its
        /// own material is destroyed.
        /// </summary>
        protected override void OnDetachItem()
        {
            Item.Moved -= Item_Moved;
            Item.LookingTo -= Item_LookingTo;
            Item.StateChanged -= Item_StateChanged;
            Item.Teleported -= Item_Teleported;
            Item.SetProperty -= Item_SetProperty;
            Item.VisibilityChanged -= Item_VisibilityChanged;
            Item.PropertyChanged -= Item_PropertyChanged;
            Item.OnShowEmoji -= Item_OnShowEmoji;
            (Item as AvatarItem).onChangeWeapon -= Item_ChangeWepon;

            UpdateQueue.RemoveFromUpdateQueue(this);
            Destroy(m_colorizeMaterial);
        }

        /// <summary>
        /// Only the changed property is reapplied. hp refreshes the bar, move_speed is an int and
        /// damage_mult is a percentage (150 gives 1.5). Whatever changed, the colours are then
        /// reapplied for each of c0 and c1 that is present as a Vec4.
        /// </summary>
        private void Item_PropertyChanged(MMO.Client.Unity.Item item, string strName, object value)
        {
            if (strName == "hp")
            {
                UpdateHpView();
            }
            else
                if (strName == "move_speed")
                {
                    int? iMoveSpeed = Item.Property["move_speed"] as int?;
                    MoveSpeed = iMoveSpeed.Value;
                }
                else
                    if (strName == "damage_mult")
                    {
                        int? iDamageMult = Item.Property["damage_mult"] as int?;
                        DamageMult = iDamageMult.Value / 100.0f;
                    }

            MMO.Common.Mathv.Vec4 c0 = Item.Property["c0"] as MMO.Common.Mathv.Vec4;
            MMO.Common.Mathv.Vec4 c1 = Item.Property["c1"] as MMO.Common.Mathv.Vec4;
            if (c0 != null)
            {
                m_colorizeMaterial.SetColor("_FirstColor", new Color(c0.x, c0.y, c0.z, c0.w));
            }

            if (c1 != null)
            {
                m_colorizeMaterial.SetColor("_SecondColor", new Color(c1.x, c1.y, c1.z, c1.w));
            }
        }

        /// <summary>
        /// Bullets with a negative slot, or a slot without a controller, are ignored.
        /// </summary>
        public override void OnCastBullet(MMO.Client.Unity.Items.Bullet bullet)
        {
            if (bullet.SlotId < 0)
            {
                return;
            }

            if (m_weaponControllers[bullet.SlotId] != null)
            {
                m_weaponControllers[bullet.SlotId].OnCastBullet();
            }
        }

        /// <summary>
        /// Needs the view because weapon slots live on it. For each weapon index, a new weapon is
        /// instantiated from the factory prefab for its Id and parented at the slot with zero local
        /// pose. A removed weapon is destroyed. An existing weapon is destroyed and rebuilt even
        /// when unchanged. Finally all MeshRenderers, the new weapons included, get the shared
        /// colour material.
        /// </summary>
        private void Item_ChangeWepon()
        {
            if (View == null)
            {
                return;
            }
            ForeignItem fi = (Item as ForeignItem);
            for (int i = 0; i < fi.Weapons.Length; ++i)
            {
                if (m_weaponControllers[i] == null && fi.Weapons[i] != null)
                {
                    m_weaponControllers[i] = UnityEngine.Object.Instantiate(Factory.Instance.m_weapons[fi.Weapons[i].Id]);
                    m_weaponControllers[i].Init(fi.Weapons[i], View.GetWeaponSlot(i));
                    m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                    m_weaponControllers[i].transform.localPosition = Vector3.zero;
                    m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                }
                else if (m_weaponControllers[i] != null)
                {
                    if (fi.Weapons[i] == null)
                    {
                        UnityEngine.Object.Destroy(m_weaponControllers[i].gameObject);
                        m_weaponControllers[i] = null;
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(m_weaponControllers[i].gameObject);
                        m_weaponControllers[i] = null;
                        m_weaponControllers[i] = UnityEngine.Object.Instantiate(Factory.Instance.m_weapons[fi.Weapons[i].Id]);
                        m_weaponControllers[i].Init(fi.Weapons[i], View.GetWeaponSlot(i));
                        m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                        m_weaponControllers[i].transform.localPosition = Vector3.zero;
                        m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                    }
                }
            }
            Renderer[] renderers = GetComponentsInChildren<MeshRenderer>();
            foreach (Renderer r in renderers)
            {
                r.material = m_colorizeMaterial;
            }
        }

        /// <summary>
        /// Emoji are shown only to the avatar's teammates, and only when the label exists.
        /// </summary>
        private void Item_OnShowEmoji(string emoji)
        {
            if (NetGame.Instance.Avatar == null || Item == null)
            {
                return;
            }
            if (NetGame.Instance.Avatar.Team == Item.Team)
            {
                if (m_uiView != null)
                {
                    m_uiView.OnShowEmoji(emoji);
                }
            }
        }

        /// <summary>
        /// The label shows only when the tank is both visible and Active. Deactivating the whole
        /// object also makes DoUpdate return early.
        /// </summary>
        private void Item_VisibilityChanged(MMO.Client.Unity.Item item, bool bIsVisible)
        {
            if (m_uiView != null)
            {
                m_uiView.gameObject.SetActive(bIsVisible && m_eState == EItemStates.Active);
            }
            gameObject.SetActive(bIsVisible);
        }

        /// <summary>
        /// Runs the one-time setup: label under the canvas, named unless the item is a server AI;
        /// an AI controller for AI users; and the tank view from vehicleId. Unlike
        /// Item_PropertyChanged, it reads c0 and c1 without null checks. It then reapplies the
        /// current state and builds the weapons, and items with a static position lose their
        /// Rigidbody.
        /// </summary>
        private void Item_SetProperty(MMO.Client.Unity.Item item)
        {
            m_uiView = UnityEngine.Object.Instantiate(m_uiViewPrefab);
            m_uiView.Anchore = m_uiLableAnchore;
            m_uiView.transform.SetParent(Core.Game.Instance.Rules.m_canvas.transform, false);

            if (m_uiView != null)
            {
                if (item.IsServerAiUser == false)
                {
                    m_uiView.m_name.text = Core.Game.Instance.LocalizeString(item.Property[ItemPropertiesName.Name] as string);
                }
                else
                {
                    m_uiView.m_name.text = string.Empty;
                }
            }

            if (Item.IsAiUser)
            {
                m_aiControll = new AiControll(this);
            }
            int? iTypeId = Item.Property["vehicleId"] as int?;

            // The view is created as a child of this transform; its local offset is saved for
            // Item_Moved.
            m_view = Factory.Instance.InstanceTankView(iTypeId.Value, transform);
            m_viewOffset = m_view.transform.localPosition + new Vector3(0, 0.1f, 0);
            m_bInited = true;

            m_vCannonStartLocalPos = m_view.m_cannon.localPosition;

            MMO.Common.Mathv.Vec4 c0 = Item.Property["c0"] as MMO.Common.Mathv.Vec4;
            m_colorizeMaterial.SetColor("_FirstColor", new Color(c0.x, c0.y, c0.z, c0.w));
            MMO.Common.Mathv.Vec4 c1 = Item.Property["c1"] as MMO.Common.Mathv.Vec4;
            m_colorizeMaterial.SetColor("_SecondColor", new Color(c1.x, c1.y, c1.z, c1.w));

            // Same state as old and new, so only the Active branch matters here: it shows the new
            // label and enables colliders.
            Item_StateChanged(m_eState, m_eState);
            Item_ChangeWepon();

            if (item.Property.ContainsKey("move_speed"))
            {
                int? iMoveSpeed = Item.Property["move_speed"] as int?;
                MoveSpeed = iMoveSpeed.Value;
            }
            if (item.Property.ContainsKey("damage_mult"))
            {
                int? iDamageMult = Item.Property["damage_mult"] as int?;
                DamageMult = iDamageMult.Value / 100.0f;
            }

            if (Item.IsStaticPos)
            {
                Rigidbody rb = gameObject.GetComponent<Rigidbody>();
                UnityEngine.Object.Destroy(rb);
            }
            UpdateHpView();
        }

        private void Item_Teleported(MMO.Client.Unity.Item item)
        {
            // Rotation is taken as degrees about the y axis.
            transform.position = item.Position;
            transform.rotation = Quaternion.Euler(0, item.Rotation, 0);
        }

        /// <summary>
        /// Ignored before setup and while not Active. The error vector is recomputed on every
        /// message. A tank more than 10 units off (for example 12) jumps straight to the server
        /// position.
        /// </summary>
        private void Item_Moved(MMO.Client.Unity.Item item, MMO.Common.NetData.ItemMoved moved)
        {
            if (!m_bInited)
            {
                return;
            }
            if (State != MMO.Common.EItemStates.Active)
            {
                return;
            }

            if (m_bNetMoved != moved.m_bMove)
            {
                m_bNetMoved = moved.m_bMove;
            }
            m_vPosMistake = item.Position - transform.position;

            {
                m_vSvVel = new Vector3(moved.m_fSvVelX, 0, moved.m_fSvVelY);
                m_vTargetPos = Item.Position;
                Vector3 vNewTargetPos = (Item.Position - transform.position);
                vNewTargetPos.y = 0;
                vNewTargetPos.Normalize();
                m_vNewTargetRotation = vNewTargetPos;
                if (m_vPosMistake.magnitude > 10)
                {
                    transform.position = Item.Position;
                }
            }

            if (m_view != null)
            {
                m_view.transform.localPosition = m_viewOffset;
            }
        }

        /// <summary>
        /// Only Active tanks move. Velocity (4,0,0) and error (1,0,0) at fDt 0.02 move the tank 0.1
        /// along x. Height is pinned at 0.25, and the animation speed adds this frame's correction
        /// length.
        /// </summary>
        private void StartMoveInterpolation(float fDt)
        {
            if (State != EItemStates.Active)
            {
                return;
            }
            transform.position = transform.position + m_vSvVel * fDt + m_vPosMistake * fDt;
            transform.position = new Vector3(transform.position.x, 0.25f, transform.position.z);

            m_animController.UpdateSpeed(m_vSvVel.magnitude + (m_vPosMistake * fDt).magnitude);
        }

        /// <summary>
        /// Animation stops at once. Only when more than 2 units from the server position does the
        /// tank move straight toward it, at MoveSpeed per second; at MoveSpeed 5 and fDt 0.02 that
        /// is 0.1 units per update.
        /// </summary>
        private void StopMoveInterpolation(float fDt)
        {
            m_animController.UpdateSpeed(0.0f);
            if (Vector3.Distance(m_vTargetPos, transform.position) < 2)
            {
                return;
            }

            transform.position = transform.position + (m_vTargetPos - transform.position).normalized * MoveSpeed * fDt;
            transform.position = new Vector3(transform.position.x, 0.25f, transform.position.z);
        }

        private void Item_LookingTo(MMO.Client.Unity.Item item, Vector3 point)
        {
            if (!m_bInited)
            {
                return;
            }
            // The direction is measured from the item's position, not from the cannon.
            m_vTargetLook = Quaternion.LookRotation((point - item.Position).normalized);
        }

        /// <summary>
        /// Deactivated hides the label and object and disables the colliders on this object only.
        /// Dead hides the label, plays the death animation and a burning effect removed after 10 s,
        /// and notifies each weapon. Active revives, snaps to the server position, refreshes hp,
        /// rebuilds weapons and re-enables colliders.
        /// </summary>
        private void Item_StateChanged(MMO.Common.EItemStates newState, MMO.Common.EItemStates oldState)
        {
            m_eState = newState;

            // Reaching Deactivated straight from Dead removes the weapons and plays the wreck
            // effect.
            if (newState == MMO.Common.EItemStates.Deactivated)
            {
                if (m_uiView != null)
                {
                    m_uiView.gameObject.SetActive(false);
                }
                gameObject.SetActive(false);

                var col = GetComponents<Collider>();
                foreach (var c in col) { c.enabled = false; }

                if (oldState == EItemStates.Dead)
                {
                    for (int i = 0; i < m_weaponControllers.Length; ++i)
                    {
                        if (m_weaponControllers[i] != null)
                        {
                            Destroy(m_weaponControllers[i].gameObject);
                        }
                        m_weaponControllers[i] = null;
                    }
                    if (m_view.m_deathEffect != null)
                    {
                        var e = Instantiate(m_view.m_deathEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), m_view.transform.rotation);
                        AppEntry.DestroyGameObject(e.gameObject, 10.0f);
                    }

                }
            }
            // The Dead and Active branches both need the view, so before Item_SetProperty they
            // only record the state.
            if (newState == MMO.Common.EItemStates.Dead && m_view != null)
            {
                if (m_uiView != null)
                {
                    m_uiView.gameObject.SetActive(false);
                }
                m_animController.SetDead(true);
                if (m_view.m_deathBerningEffect != null)
                {
                    var e = Instantiate(m_view.m_deathBerningEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), m_view.transform.rotation);
                    AppEntry.DestroyGameObject(e.gameObject, 10.0f);
                }
                for (int i = 0; i < m_weaponControllers.Length; ++i)
                {
                    if (m_weaponControllers[i] != null)
                    {
                        m_weaponControllers[i].OnDeath();
                    }
                }
            }

            if (newState == EItemStates.Active && m_view != null)
            {
                m_animController.SetDead(false);
                transform.position = Item.Position;
                if (m_uiView != null)
                {
                    m_uiView.gameObject.SetActive(true);
                }
                gameObject.SetActive(true);
                UpdateHpView();
                Item_ChangeWepon();
                var col = GetComponents<Collider>();
                foreach (var c in col) { c.enabled = true; }
            }
        }

        /// <summary>
        /// Sets the bar to hp / hp.max, so 30 of 120 gives 0.25. Both values must be present as
        /// ints. The guard matters because the label is created in Item_SetProperty.
        /// </summary>
        private void UpdateHpView()
        {
            if (!m_bInited)
            {
                return;
            }
            int? maxHp = Item.Property["hp.max"] as int?;
            int? hp = Item.Property["hp"] as int?;
            m_uiView.SetHpProgress(hp.Value / (float)maxHp.Value);
        }

    }

}
