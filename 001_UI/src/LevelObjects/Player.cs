/*
 * Drives the locally controlled tank: it builds the tank model and weapons from server item
 * properties, reads joystick, gamepad and keyboard input each update, moves the rigidbody in
 * physics steps and reports movement and aim changes back to the item. Item events (property sets,
 * state changes, teleports, weapon changes) arrive through handlers subscribed in OnAttachItem and
 * removed in OnDetachItem. ChangeView must run before weapons or state visuals can be applied,
 * because they use the current view. DoUpdate computes desired direction and speed, FixedUpdate
 * applies them, and UpdateMoveView derives the real speed that DoUpdate sends to the network and
 * that steers the chase camera.
 */
using MMO.Client.Unity;
using MMO.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Utils;
using Utils.Joystick;

namespace LevelObjects
{
    public class Player : ItemView, IUpdatable
    {
        /// <summary>
        /// Post-rotation that makes the cannon's negative right axis point along the LookRotation
        /// direction, so the barrel aims at the target; FindTarget and the camera lean both treat
        /// -m_cannon.right as the barrel direction.
        /// </summary>
        static readonly UnityEngine.Quaternion CANNON_ROTATION = UnityEngine.Quaternion.Euler(0, 90, 0);

        public UnityEngine.Transform m_cameraPivotTeam1;
        public UnityEngine.Transform m_cameraPivotTeam2;
        public UnityEngine.Transform m_laserPrefab;
        public UnityEngine.LayerMask m_playerLaserTraceMask;
        public UI.ObjectLable m_uiViewPrefab;
        /// <summary>
        /// Offset from the tank to the camera, taken from the chosen team pivot in OnChangeTeam and
        /// added to the tank position wherever the camera is placed.
        /// </summary>
        public Vector3 m_vCameraPivotOffset;
        public Transform m_uiLableAnchore;
        public LayerMask m_targetsMask;

        /// <summary>
        /// Desired movement for FixedUpdate: its magnitude is MoveSpeed while input is held and
        /// zero otherwise.
        /// </summary>
        Vector3 m_viewOffset;
        Vector3 m_vTargetPos;
        bool m_bMove;
        Vector3 m_vOldPos;
        Vector3 m_vPosMistake;
        Vector3 m_vMoveSpeed;
        Vector3 m_vOldRequestVel;
        float m_fOldRequestVel;
        Vector3 m_vOldRequestView;
        Vector3 m_vCannonStartLocalPos;
        /// <summary>
        /// Last non-zero input direction on the ground plane; FixedUpdate keeps turning the hull
        /// toward it even after input stops.
        /// </summary>
        Vector3 m_vNewTargetRotation;
        float m_fOldUpdateTime;
        /// <summary>
        /// Moving flag last sent with RequestMove, compared with m_bMove to detect start and stop
        /// transitions.
        /// </summary>
        bool m_bNetMove;
        UnityEngine.Rigidbody m_rb;
        Vector3 m_vStartFrameRbPos;
        /// <summary>
        /// Measured rigidbody velocity from UpdateMoveView; this, not the desired speed, is what
        /// gets sent to the server.
        /// </summary>
        Vector3 m_vSpeed;

        float m_fLastShootTime;
        float m_fLastTargetingTime;

        int m_iPhysFrameId;
        int m_iCurrPhysFrameId;
        Vector3 m_vAnimCameraPos = Vector3.zero;
        Vector3 m_vAnimCameraCannonOffset = Vector3.zero;

        Vector3 m_vOldCannonTargetPos = Vector3.zero;

        private EItemStates m_eState = EItemStates.Deactivated;
        Scripts.Core.AnimController m_animController = new Scripts.Core.AnimController();

        UI.ObjectLable m_uiView;
        UnityEngine.Material m_colorizeMaterial;

        /// <summary>
        /// Indexed by weapon slot number, matching the item's Weapons array and View.GetWeaponSlot;
        /// a null entry means the slot is empty.
        /// </summary>
        Core.Weapon.WeaponController[] m_weaponControllers = new Core.Weapon.WeaponController[8];

        IUpdatable IUpdatable.next { get; set; }
        IUpdatable IUpdatable.prev { get; set; }

        public Camera ActiveCamera { get; set; }   

        public float HpProgress { get; private set; }

        public EItemStates State { get { return m_eState; } }

        public Core.Weapon.WeaponController[] Weapons {  get {return m_weaponControllers; } }


        /// <summary>
        /// Caches the rigidbody and creates the floating UI label under the game canvas before the
        /// base start logic runs.
        /// </summary>
        protected override void OnStart()
        {
            m_rb = GetComponent<Rigidbody>();

            m_animController.Init(this);

             m_uiView = Instantiate(m_uiViewPrefab);
            m_uiView.Anchore = m_uiLableAnchore;
            m_uiView.LocalPlayer = true;
            m_uiView.transform.SetParent(Core.Game.Instance.Rules.m_canvas.transform, false);

            base.OnStart();
        }

        /// <summary>
        /// Builds the shared tint material with custom colors for VIP accounts or the default pair
        /// otherwise, subscribes to item events, starts the aim-reporting coroutine and registers
        /// for DoUpdate calls.
        /// </summary>
        protected override void OnAttachItem()
        {
            m_colorizeMaterial = new Material(Shader.Find("VC_Standard_Spec"));
            if (MMO.Client.Unity.Reseption.Rc.Instance.IsVip)
            {
                m_colorizeMaterial.SetColor("_FirstColor", Core.LocalStorage.Instance.m_primaryColor);
                m_colorizeMaterial.SetColor("_SecondColor", Core.LocalStorage.Instance.m_secondaryColor);
            }
            else
            {
                m_colorizeMaterial.SetColor("_FirstColor", Core.LocalStorage.DEF_PRIMARY);
                m_colorizeMaterial.SetColor("_SecondColor", Core.LocalStorage.DEF_SECONDARY);
            }


            Item.Moved += Item_Moved;
            Item.StateChanged += Item_StateChanged;
            Item.Teleported += Item_Teleported;
            Item.PropertyChanged += Item_PropertyChanged;
            Item.SetProperty += Item_SetProperty;
            Item.OnShowEmoji += Item_OnShowEmoji;

            (Item as MMO.Client.Unity.Items.AvatarItem).onChangeWeapon += Item_ChangeWepon;

            StartCoroutine(UpdateViewDir());

            Core.Game.Instance.Rules.OnCreatePlayer(this);
            UpdateQueue.AddToUpdateQueue(this);
        }

        /// <summary>
        /// Undoes every subscription made in OnAttachItem and removes the player from the update
        /// queue.
        /// </summary>
        protected override void OnDetachItem()
        {
            Item.Moved -= Item_Moved;
            Item.StateChanged -= Item_StateChanged;
            Item.Teleported -= Item_Teleported;
            Item.PropertyChanged -= Item_PropertyChanged;
            Item.SetProperty -= Item_SetProperty;
            Item.OnShowEmoji -= Item_OnShowEmoji;
            (Item as MMO.Client.Unity.Items.AvatarItem).onChangeWeapon -= Item_ChangeWepon;

            UpdateQueue.RemoveFromUpdateQueue(this);
        }

        void Item_OnShowEmoji(string emoji)
        {
            if(m_uiView != null)
                m_uiView.OnShowEmoji(emoji);
        }
      
        /// <summary>
        /// Reacts to one changed property. damage_mult arrives as a percentage, so 150 becomes 1.5;
        /// move_speed overrides the speed derived from the vehicle.
        /// </summary>
        void Item_PropertyChanged(Item item, string name, object value)
        {
            if (name == "vehicleId")
            {
                // The value is assumed to be a boxed int; any other type makes iId null and .Value
                // throws.
                int? iId = value as int?;
                ChangeView(iId.Value);
                StaticData.vehicle _vehicle = StaticDb.Instance.vehicle[iId.Value];
                // Vehicle speed 0 to 100 maps linearly onto 1 to 8 and is truncated: speed 50
                // gives 1 + 7 * 0.5 = 4.5, stored as 4.
                MoveSpeed = (int)Lerp(1.0f, 8.0f, _vehicle.speed.Value / 100.0f);
            }
            else if (name == "team")
            {
                int? iTeam = value as int?;

                if (iTeam != null)
                {
                    OnChangeTeam(iTeam.Value);
                }
                else
                {
                    Debug.LogError("Invalid type");
                }

            }
            else if (name == "hp")
            {
                UpdateHpView();
            }
            else if (name == "move_speed")
            {
                int? iMoveSpeed = Item.Property["move_speed"] as int?;
                MoveSpeed = iMoveSpeed.Value;
            }
            else if (name == "damage_mult")
            {
                int? iDmgMult = Item.Property["damage_mult"] as int?;
                DamageMult = iDmgMult.Value / 100.0f;
            }
        }

        /// <summary>
        /// Linear interpolation without clamping, so progress above 1 gives values beyond fMax.
        /// </summary>
        static float Lerp(float fMin, float fMax, float fProgress)
        {
            return fMin + (fMax - fMin) * fProgress;
        }

        /// <summary>
        /// Applies a full property set at once. The vehicle goes first because building the view
        /// also creates weapons and colliders, and a move_speed present in the set then overrides
        /// the vehicle-derived speed.
        /// </summary>
        void Item_SetProperty(Item item)
        {
            if (item.Property.ContainsKey("vehicleId"))
            {
                int? iId = Item.Property["vehicleId"] as int?;
                ChangeView(iId.Value);


                StaticData.vehicle _vehicle = StaticDb.Instance.vehicle[iId.Value];
                MoveSpeed = (int)Lerp(1.0f, 8.0f, _vehicle.speed.Value / 100.0f);
            }
            // Each of team, move_speed and damage_mult present in the set is applied.
            if (item.Property.ContainsKey("team"))
            {
                Item_PropertyChanged(item, "team", item.Property["team"]);
            }
            if (item.Property.ContainsKey("move_speed"))
            {
                int? iMoveSpeed = Item.Property["move_speed"] as int?;
                MoveSpeed = iMoveSpeed.Value;
            }
            if (item.Property.ContainsKey("damage_mult"))
            {
                int? iDmgMult = Item.Property["damage_mult"] as int?;
                DamageMult = iDmgMult.Value / 100.0f;
            }
            // Runs even when hp keys are missing; UpdateHpView returns early in that case.
            UpdateHpView();
        }

        /// <summary>
        /// Replaces the tank model. The old view and every weapon controller are destroyed, because
        /// weapons are parented to the old view's slots and would go with it.
        /// </summary>
        private void ChangeView(int iId)
        {
            if (m_view != null)
            {
                Destroy(m_view.gameObject);

                for (int i = 0; i < m_weaponControllers.Length; i++)
                {
                    if (m_weaponControllers[i] != null)
                    {
                        Destroy(m_weaponControllers[i].gameObject);
                    }
                    m_weaponControllers[i] = null;
                }
            }

            // m_view must be assigned before Item_ChangeWepon below, which looks up weapon slots
            // on the new view.
            m_view = Factory.Instance.InstanceTankView(iId, transform);
            m_view.gameObject.layer = 15;



            m_viewOffset = m_view.transform.localPosition;
            m_vTargetPos = transform.position;

            // Rest position of the cannon, used by AnimateCannon to return it after recoil.
            m_vCannonStartLocalPos = m_view.m_cannon.localPosition;

            // The root keeps one BoxCollider sized from the view's collider; the view's own
            // collider is then disabled so only the root's is active.
            BoxCollider boxCol = gameObject.GetComponent<BoxCollider>();
            if (boxCol == null)
            {
                boxCol = gameObject.AddComponent<BoxCollider>();

            }

            BoxCollider viewcol = m_view.GetComponent<BoxCollider>();

            boxCol.center = viewcol.center;
            boxCol.size = viewcol.size;

            viewcol.enabled = false;

            Item_ChangeWepon();

            if (MMO.Client.Unity.Reseption.Rc.Instance.IsVip)
            {
                m_colorizeMaterial.SetColor("_FirstColor", Core.LocalStorage.Instance.m_primaryColor);
                m_colorizeMaterial.SetColor("_SecondColor", Core.LocalStorage.Instance.m_secondaryColor);
            }
            else
            {
                m_colorizeMaterial.SetColor("_FirstColor", Core.LocalStorage.DEF_PRIMARY);
                m_colorizeMaterial.SetColor("_SecondColor", Core.LocalStorage.DEF_SECONDARY);
            }
            // Every mesh renderer under the tank, weapons included, shares the one tint material.
            var renderers = GetComponentsInChildren<MeshRenderer>();

            foreach (var r in renderers)
            {
                r.material = m_colorizeMaterial;
            }

            // Reapplies the current state so a view built while dead or deactivated is shown,
            // hidden and collided accordingly.
            Item_StateChanged(m_eState, m_eState);
        }

        /// <summary>
        /// Snaps to the server position and yaw, then resets the camera lean so the camera jumps
        /// with the tank instead of sliding across the map.
        /// </summary>
        void Item_Teleported(Item item)
        {            
            transform.position = item.Position;
            transform.rotation = Quaternion.Euler(0, item.Rotation, 0);


            m_vAnimCameraCannonOffset = Vector3.zero;
            m_vAnimCameraPos = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;

            
            Camera.main.transform.position = transform.position + m_vCameraPivotOffset;
        }

        /// <summary>
        /// Syncs weapon controllers with the item's weapon list, one slot at a time. The item must
        /// be a MyItem, and its Weapons array may not be longer than the eight controller slots.
        /// </summary>
        void Item_ChangeWepon()
        {
            MMO.Client.Unity.Items.MyItem l_item = Item as MMO.Client.Unity.Items.MyItem;

            for (int i = 0; i < l_item.Weapons.Length; i++)
            {
                // An empty slot that now has a weapon gets a new controller, parented to the
                // matching view slot at zero local offset and rotation.
                if (m_weaponControllers[i] == null && l_item.Weapons[i] != null)
                {
                    m_weaponControllers[i] = Instantiate(Factory.Instance.m_weapons[l_item.Weapons[i].Id]);
                    m_weaponControllers[i].Init(l_item.Weapons[i], View.GetWeaponSlot(i));
                    m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                    m_weaponControllers[i].transform.localPosition = Vector3.zero;
                    m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                }
                else if (m_weaponControllers[i] != null)
                {

                    // An occupied slot is always rebuilt or cleared, even if the weapon is
                    // unchanged, so each call recreates every existing controller.
                    if (l_item.Weapons[i] == null)
                    {
                        Destroy(m_weaponControllers[i].gameObject);
                        m_weaponControllers[i] = null;
                    }
                    else
                    {
                        Destroy(m_weaponControllers[i].gameObject);
                        m_weaponControllers[i] = null;
                        m_weaponControllers[i] = Instantiate(Factory.Instance.m_weapons[l_item.Weapons[i].Id]);
                        m_weaponControllers[i].Init(l_item.Weapons[i], View.GetWeaponSlot(i));
                        m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                        m_weaponControllers[i].transform.localPosition = Vector3.zero;
                        m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                    }
                }
          
            }

            // Newly created weapon meshes receive the tint material here.
            var renderers = GetComponentsInChildren<MeshRenderer>();

            foreach (var r in renderers)
            {
                r.material = m_colorizeMaterial;
            }
        }

        /// <summary>
        /// Slot ids below zero are ignored; other ids index the slot array directly and only an
        /// occupied slot plays its fire effect.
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

        void Item_Moved(Item item, MMO.Common.NetData.ItemMoved moved)
        {
            m_vOldPos = transform.position;
            m_vPosMistake = item.Position;
        }

        /// <summary>
        /// Places the camera at the pivot for team 1, or team 2 for any other value, and records
        /// the pivot offset. Both pivots are destroyed afterwards, so later team changes keep the
        /// recorded offset and only re-notify the rules.
        /// </summary>
        void OnChangeTeam(int iTeam)
        {
            if (iTeam == 1)
            {
                if (m_cameraPivotTeam1 != null)
                {
                    Camera.main.transform.position = m_cameraPivotTeam1.position;
                    Camera.main.transform.rotation = m_cameraPivotTeam1.rotation;

                    m_vCameraPivotOffset = m_cameraPivotTeam1.position - transform.position;

                    Destroy(m_cameraPivotTeam1.gameObject);
                    Destroy(m_cameraPivotTeam2.gameObject);
                }
            }
            else
            {
                if (m_cameraPivotTeam2 != null)
                {
                    Camera.main.transform.position = m_cameraPivotTeam2.position;
                    Camera.main.transform.rotation = m_cameraPivotTeam2.rotation;

                    m_vCameraPivotOffset = m_cameraPivotTeam2.position - transform.position;

                    Destroy(m_cameraPivotTeam1.gameObject);
                    Destroy(m_cameraPivotTeam2.gameObject);
                }
            }

            m_vAnimCameraCannonOffset = Vector3.zero;
            m_vAnimCameraPos = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;


            Core.Game.Instance.Rules.OnCangePlayerTeam(this, iTeam);
        }

        /// <summary>
        /// Every 0.1 s, reports the cannon direction to the server as a point 10 units ahead, but
        /// only when the forward vector has moved more than 0.05 from the last reported one.
        /// </summary>
        IEnumerator UpdateViewDir()
        {
            while(true)
            {
                yield return new WaitForSeconds(0.1f);
                if (m_view == null)
                {
                    continue;
                }

                if ((m_vOldRequestView - m_view.m_cannon.forward).magnitude > 0.05f)
                {
                    m_vOldRequestView = m_view.m_cannon.forward;

                    Item.RequestLookToPoint(transform.position + m_view.m_cannon.forward * 10.0f);
                }
            }
        }

        /// <summary>
        /// Applies visuals and collision for the new state. Each of the three branches uses m_view,
        /// so a view must already exist.
        /// </summary>
        void Item_StateChanged(EItemStates newState, EItemStates oldState)
        {
            m_eState = newState;

            if(newState == EItemStates.Deactivated)
            {
                m_animController.SetDead(false);

                if (m_uiView != null)
                    m_uiView.gameObject.SetActive(false);

                m_view.gameObject.SetActive(false);

                var colliders = GetComponents<Collider>();

                foreach(var c in colliders)
                {
                    c.enabled = false;
                }

                // Coming from Dead, the wreck is cleared: weapons are destroyed and a death effect
                // is placed at ground height, removed after 10 seconds; the Active branch rebuilds
                // weapons later.
                if (oldState == EItemStates.Dead)
                {
                    for (int i = 0; i < m_weaponControllers.Length; i++)
                    {
                        if (m_weaponControllers[i] != null)
                        {
                            Destroy(m_weaponControllers[i].gameObject);
                        }
                        m_weaponControllers[i] = null;
                    }

                    if (m_view.m_deathEffect != null)
                    {
                        var obj = Instantiate(m_view.m_deathEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), m_view.transform.rotation);
                        EntryPoint.AppEntry.DestroyGameObject(obj.gameObject, 10);
                    }
                }

              

               
            }

            // On death the label is hidden, a burning effect is spawned for 10 seconds, the game
            // is notified, colliders are turned off and each weapon gets OnDeath.
            if (newState == EItemStates.Dead)
            {
                if (m_uiView != null)
                    m_uiView.gameObject.SetActive(false);
                m_animController.SetDead(true);

                if (m_view.m_deathBerningEffect != null)
                {
                    var obj = Instantiate(m_view.m_deathBerningEffect, new Vector3(transform.position.x, 0.1f, transform.position.z), m_view.transform.rotation);
                    EntryPoint.AppEntry.DestroyGameObject(obj.gameObject, 10);
                }

                Core.Game.Instance.OnDeathLocalPlayer();
                var colliders = GetComponents<Collider>();

                foreach (var c in colliders)
                {
                    c.enabled = false;
                }


                for (int i = 0; i < m_weaponControllers.Length; i++)
                {
                    if (m_weaponControllers[i] != null)
                    {
                        m_weaponControllers[i].OnDeath();
                    }
                }
            }

            // On respawn, position and motion bookkeeping are reset to the server position so no
            // stale velocity or target is carried over; a shield effect is attached for 5 seconds
            // and weapons are rebuilt.
            if (newState == EItemStates.Active)
            {
                m_animController.SetDead(false);
                if(m_uiView != null)
                    m_uiView.gameObject.SetActive(true);

                m_view.gameObject.SetActive(true);

                transform.position = Item.Position;
                m_vTargetPos = transform.position;
                m_vOldRequestVel = Vector3.zero;
                m_vPosMistake = Vector3.zero;
                m_bMove = false;

                m_vAnimCameraCannonOffset = Vector3.zero;
                m_vAnimCameraPos = transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset;

                var colliders = GetComponents<Collider>();

                foreach (var c in colliders)
                {
                    c.enabled = true;
                }
                var shield = Instantiate(Factory.Instance.m_respShieldEffect, transform.position, transform.rotation);
                shield.parent = transform;
                EntryPoint.AppEntry.DestroyGameObject(shield.gameObject, 5);

                Item_ChangeWepon();
            }

        }
      

        /// <summary>
        /// Needs both hp and hp.max; with hp 30 and hp.max 120 the progress is 0.25. A zero hp.max
        /// is not guarded here.
        /// </summary>
        void UpdateHpView()
        {
            if (!Item.Property.ContainsKey("hp.max") || !Item.Property.ContainsKey("hp"))
            {
                return;
            }

            int? iHpMax = Item.Property["hp.max"] as int?;
            int? iHp = Item.Property["hp"] as int?;

            float fHpProgress = (float)iHp.Value / iHpMax.Value;
            HpProgress = fHpProgress;

            if (m_uiView != null)
                m_uiView.SetHpProgress(fHpProgress);
        }

        /// <summary>
        /// Recoil effect: the cannon is pushed 0.5 units back along its forward axis, then pulled
        /// back to rest by lerping toward it as progress rises over 0.5 s.
        /// </summary>
        IEnumerator AnimateCannon()
        {
            var fStartTime = Time.time;
            m_view.m_cannon.localPosition = m_vCannonStartLocalPos;

            m_view.m_cannon.position = m_view.m_cannon.position - m_view.m_cannon.transform.forward * 0.5f;
            while (true)
            {
                yield return null;

                var fProgress = (Time.time - fStartTime) / 0.5f;

                m_view.m_cannon.transform.localPosition = Vector3.Lerp(m_view.m_cannon.transform.localPosition, m_vCannonStartLocalPos, fProgress);

                // The loop ends only after progress exceeds 1, and the final line puts the cannon
                // exactly at rest.
                if (fProgress > 1.0f)
                {
                    break;
                }
            }

            m_view.m_cannon.transform.localPosition = m_vCannonStartLocalPos;
        }

        /// <summary>
        /// Fires the alternate attack on every alt weapon in the given slot type, so two matching
        /// weapons both fire.
        /// </summary>
        public void TryAltAttack(Core.Weapon.ESlotType type)
        {
            foreach(var weapon in m_weaponControllers)
            {
                if (weapon != null && weapon.IsAlt && weapon.Slot.Type == type)
                {
                    weapon.AltAttack();
                }
            }
        }

        /// <summary>
        /// Fires the normal attack on every non-alt weapon in the given slot type.
        /// </summary>
        public void TryAttack(Core.Weapon.ESlotType type)
        {
            foreach (var weapon in m_weaponControllers)
            {
                if (weapon != null && !weapon.IsAlt && weapon.Slot.Type == type)
                {
                    weapon.Attack();
                }
            }
        }

        /// <summary>
        /// Applies the movement chosen in DoUpdate. Above 1 unit/s and only while Active, the tank
        /// moves along its current forward at that speed with height pinned to 0.25 and turns
        /// toward the target direction at up to 2000 degrees per second.
        /// </summary>
        public void FixedUpdate()
        {
            m_iPhysFrameId++;

            if (m_vMoveSpeed.magnitude > 1.0f && m_eState == EItemStates.Active)
            {
                var moveDelta = transform.forward * m_vMoveSpeed.magnitude * Time.fixedDeltaTime;
 
                var newPos = transform.position + moveDelta;
                newPos.y = 0.25f;
               
                m_rb.MoveRotation(Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_vNewTargetRotation), 2000.0f * Time.deltaTime));
                m_rb.MovePosition(newPos);

              

                m_animController.UpdateSpeed(moveDelta.magnitude);
            }
            else
            {
                // When not moving the hull still eases 20% per step toward the last input
                // direction, so it finishes turning after the stick is released.
                m_rb.MoveRotation(Quaternion.LookRotation(Vector3.Lerp(transform.forward, m_vNewTargetRotation, 0.2f)));
                m_animController.UpdateSpeed(0);
            }
            UpdateMoveView();
        }

        /// <summary>
        /// Measures real rigidbody speed, scrolls the body textures to match and moves the camera.
        /// </summary>
        void UpdateMoveView()
        {
            var vCurrPos = m_rb.position;

            var vFrameDelta = vCurrPos - m_vStartFrameRbPos;
            // The speed is recomputed once per physics step: the step counter advances in
            // FixedUpdate, and inside FixedUpdate Time.deltaTime is the fixed step length.
            if (m_iPhysFrameId != m_iCurrPhysFrameId)
            {
                m_vStartFrameRbPos = vCurrPos;
                m_vSpeed = (vFrameDelta * 1) / Time.deltaTime;

                m_iCurrPhysFrameId = m_iPhysFrameId;
            }

            var fMoveVel = m_vSpeed.magnitude;
            // Scrolls the body's main texture along y by speed times frame time, forward or
            // backward depending on whether velocity points along the view's forward; below 0.1
            // units/s nothing scrolls.
            if (m_view != null && m_view.m_bodyRenderer != null && fMoveVel > 0.1f)
            {
                var materials = m_view.m_bodyRenderer.materials;

                foreach (var mat in materials)
                {
                    Vector2 vMatTextOffset = mat.GetTextureOffset("_MainTex");

                    if (Vector3.Dot(m_vSpeed.normalized, m_view.transform.forward) > 0)
                    {
                        vMatTextOffset.y += fMoveVel * Time.deltaTime;
                    }
                    else
                    {
                        vMatTextOffset.y -= fMoveVel * Time.deltaTime;
                    }
                    mat.SetTextureOffset("_MainTex", vMatTextOffset);
                }
            }

            //update camera offset
            if (Time.time - m_fLastShootTime > 3.0f)
            {
                m_vAnimCameraCannonOffset = Vector3.Lerp(m_vAnimCameraCannonOffset, transform.forward * 17.0f, Time.deltaTime * 0.5f);
            }
            else
            {
                m_vAnimCameraCannonOffset = Vector3.Lerp(m_vAnimCameraCannonOffset, -m_view.m_cannon.right * 17.0f, Time.deltaTime * 2.0f);
            }

            // The camera follows the sum of tank position, pivot offset and lean, smoothed at rate
            // 5 per second rather than snapped.
            m_vAnimCameraPos = Vector3.Lerp(m_vAnimCameraPos, transform.position + m_vCameraPivotOffset + m_vAnimCameraCannonOffset, Time.deltaTime * 5.0f);

            Camera.main.transform.position = m_vAnimCameraPos;
        }

        /// <summary>
        /// Unsigned angle in degrees, 0 to 180, between dir and the line from the tank to target.
        /// </summary>
        private float CalcAngleToTarget(Vector3 dir, Transform target)
        {
            return Vector3.Angle(dir, target.position - transform.position);
        }

        /// <summary>
        /// Picks the living enemy within 65 units whose direction is closest to dir, ignoring
        /// anything more than 45 degrees off. Colliders need an attached rigidbody carrying a
        /// ForeignPlayer with a label, on a different team. On equal angles the later collider
        /// wins, because only strictly larger angles are skipped.
        /// </summary>
        private ForeignPlayer FindTarget(Vector3 dir)
        {
            ForeignPlayer target = null;
            float smallestAngle = 9999;

            var overlapColliders = Physics.OverlapSphere(transform.position, 65.0f, m_targetsMask, QueryTriggerInteraction.Ignore);

            foreach (var col in overlapColliders)
            {
                if (col.attachedRigidbody == null)
                {
                    continue;
                }

                var foreign = col.attachedRigidbody.GetComponent<ForeignPlayer>();
                if (foreign != null)
                {
                    if (foreign.State != EItemStates.Active) continue;

                    if (foreign.Lable == null)
                    {
                        continue;
                    }

                    if (foreign.Item.Team == Item.Team) continue;

                    var fAngle = CalcAngleToTarget(dir, foreign.transform);

                    if (fAngle > 45.0f) continue;

                    if (fAngle > smallestAngle) continue;

                    smallestAngle = fAngle;
                    target = foreign;
                }
            }

            return target;
        }

        /// <summary>
        /// Per-frame input step, run only while a view exists and the player is Active. It builds
        /// desired movement, sends movement to the server when it changes enough, aims the cannon
        /// and starts or stops fire.
        /// </summary>
        public void DoUpdate()
        {
            if (m_view == null)
            {
                return;
            }

            if (m_eState != EItemStates.Active)
            {
                return;
            }

            m_fOldUpdateTime = Time.time;

            // A tank that has fallen below -2 is put back at height 3 over the same x and z.
            if (transform.position.y < -2.0f)
            {
                transform.position = new Vector3(transform.position.x, 3, transform.position.z);
            }


            // Virtual joystick values and Unity axes are added together, so either device, or both
            // at once, can drive the tank.
            bool bUseNewInput = false;

            float fMoveX = Utils.Joystick.Joystick.GetValue("move").x;
            float fMoveY = Utils.Joystick.Joystick.GetValue("move").y;

            float fViewX = Utils.Joystick.Joystick.GetValue("attack").x;
            float fViewY = Utils.Joystick.Joystick.GetValue("attack").y;
            float fShoot = Utils.Joystick.Joystick.GetValue("attack").z;
            bUseNewInput = true;

            fMoveX += Input.GetAxis("Horizontal");
            fMoveY += Input.GetAxis("Vertical");

            fViewX += Input.GetAxis("TowerHorizontalGP");
            fViewY += Input.GetAxis("TowerVerticalGP");

            if (Input.GetKey(KeyCode.JoystickButton3) || Input.GetKey(KeyCode.JoystickButton4))
            {
                fShoot = 1.0f;
            }


            Vector3 vMoveSpeed = Vector3.zero;
            Vector3 vNewTargetRotation = Vector3.zero;

            // Stick values within 0.02 of zero count as no input.
            if (Mathf.Abs(fMoveY) > 0.02f || Mathf.Abs(fMoveX) > 0.02f)
            {
                Vector3 vForward = Camera.main.transform.forward;
                vForward.y = 0;
                vForward.Normalize();

                // Stick y becomes x and stick x becomes z, so x maps to camera forward and z to
                // camera right below: pushing straight up gives the flattened camera forward.
                vMoveSpeed = new Vector3(fMoveY, 0, fMoveX);
                vMoveSpeed.Normalize();

                vNewTargetRotation = vForward * vMoveSpeed.x * 3.0f + Camera.main.transform.right * vMoveSpeed.z * 3.0f;
                vNewTargetRotation.y = 0;
                vNewTargetRotation.Normalize();

                m_vTargetPos = transform.position + vNewTargetRotation;
                m_vNewTargetRotation = vNewTargetRotation;
                m_bMove = true;
            }
            else
            {
                m_bMove = false;
            }

            vMoveSpeed = Vector3.zero;

            if (m_bMove)
            {
                vMoveSpeed = vNewTargetRotation * MoveSpeed;

                m_vMoveSpeed = vNewTargetRotation * MoveSpeed;
            }
            else
            {
                m_vMoveSpeed = Vector3.zero;
            }

            // The moving flag sent to the server follows real speed: under 1 unit/s it counts as
            // stopped even while input is held.
            if (m_vSpeed.magnitude < 1.0f)
            {
                m_bMove = false;
            }

            // A move request is sent when the moving flag flips, the measured velocity turns more
            // than 1 degree, or its magnitude changes by more than 0.5. Standing still with both
            // old and new velocity under 0.1 sends nothing.
            if (m_bNetMove != m_bMove || Vector3.Angle(m_vOldRequestVel, m_vSpeed) > 1.0f || Mathf.Abs(m_fOldRequestVel - m_vSpeed.magnitude) > 0.5f)
            {
                bool bUpdate = true;

                if (!m_bNetMove && m_vOldRequestVel.magnitude < 0.1f && m_vSpeed.magnitude < 0.1f)
                {
                    bUpdate = false;
                }

                if (bUpdate)
                {
                    m_bNetMove = m_bMove;
                    m_fOldRequestVel = m_vSpeed.magnitude;
                    m_vOldRequestVel = m_vSpeed;
                    var vSpeedNew = m_vSpeed;
                    // The z component is copied into y before sending, so the server receives the
                    // ground-plane velocity with its second axis in y.
                    vSpeedNew.y = vSpeedNew.z;

                    Item.RequestMove(transform.position, vSpeedNew, m_bNetMove);
                }
            }

            Vector3 vForw = Camera.main.transform.forward;
            vForw.y = 0;
            vForw.Normalize();

            // The aim stick sets a point up to 5 units out, relative to the camera's flattened
            // forward and right axes.
            var weponTarget = transform.position + vForw * fViewY * 5.0f + Camera.main.transform.right * fViewX * 5.0f;

            Vector3 vToMouse = new Vector3(fViewX, 0, fViewY);

            // Three aiming modes: an active aim stick turns the cannon toward that direction or a
            // nearby enemy and remembers the input; for 5 s afterwards the remembered input keeps
            // steering it; otherwise the remembered direction drifts toward the move stick and the
            // cannon snaps to it.
            if (vToMouse.magnitude > 0.1f)
            {
                m_vOldCannonTargetPos = vToMouse;

                Vector3 vToTargetZ = (weponTarget - transform.position).normalized;

                // An enemy inside 45 degrees of the aim direction overrides the raw stick
                // direction, giving aim assist.
                var target = FindTarget(vToTargetZ);
                if (target != null)
                {
                    vToTargetZ = (target.transform.position - transform.position).normalized;
                }

                // The cannon turns at up to 2180 degrees per second instead of jumping.
                m_view.m_cannon.rotation = Quaternion.RotateTowards(m_view.m_cannon.rotation, Quaternion.LookRotation(vToTargetZ) * CANNON_ROTATION, 2180.0f * Time.deltaTime);
                m_fLastTargetingTime = Time.time;
            }
            else if (m_vOldCannonTargetPos.magnitude > 0.1f && Time.time - m_fLastTargetingTime < 5.0f)
            {
                Vector3 vNewTargetPos = vForw * m_vOldCannonTargetPos.z * 5.0f + Camera.main.transform.right * m_vOldCannonTargetPos.x * 5.0f;
                vNewTargetPos.Normalize();
                // Here targets are searched around the barrel's current direction rather than the
                // remembered input.
                var target = FindTarget(-m_view.m_cannon.right);
                if (target != null)
                {
                    vNewTargetPos = (target.transform.position - transform.position).normalized;
                }

                m_view.m_cannon.rotation = Quaternion.RotateTowards(m_view.m_cannon.rotation, Quaternion.LookRotation(vNewTargetPos) * CANNON_ROTATION, 2180.0f * Time.deltaTime);

            }
            else
            {
                if (new Vector3(fMoveX, 0, fMoveY).magnitude > 0.1f)
                {
                    m_vOldCannonTargetPos = Vector3.Lerp(m_vOldCannonTargetPos, new Vector3(fMoveX, 0, fMoveY), Time.deltaTime);
                }

                Vector3 vNewTargetPos = vForw * m_vOldCannonTargetPos.z * 5.0f + Camera.main.transform.right * m_vOldCannonTargetPos.x * 5.0f;
                vNewTargetPos.Normalize();

                var target = FindTarget(-m_view.m_cannon.right);
                if (target != null)
                {
                    vNewTargetPos = (target.transform.position - transform.position).normalized;
                }

                // A zero direction, with no remembered input and no target, leaves the cannon as
                // it is, since LookRotation needs a non-zero vector.
                if (vNewTargetPos.magnitude > 0.1f)
                {
                    m_view.m_cannon.rotation = Quaternion.LookRotation(vNewTargetPos) * CANNON_ROTATION;
                }
            }

            // Holding fire past 0.9 starts every non-alt weapon and records the time that drives
            // the camera lean; otherwise all of them are told to stop.
            if (fShoot > 0.9f || (Input.GetMouseButton(0) && bUseNewInput == false))
            {
                m_fLastShootTime = Time.time;
                foreach (var w in m_weaponControllers)
                {
                    if (w != null && !w.IsAlt)
                        w.BeginFire();
                }
            }
            else
            {
                foreach (var w in m_weaponControllers)
                {
                    if (w != null && !w.IsAlt)
                        w.EndFire(false);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                foreach (var w in m_weaponControllers)
                {
                    if (w != null && !w.IsAlt)
                        w.EndFire(false);
                }
            }

            // The right mouse button fires the alternate attacks of both top slots when the new
            // input mode is off.
            if (Input.GetMouseButton(1) && bUseNewInput  == false)
            {
                TryAltAttack(Core.Weapon.ESlotType.TOP_LEFT);
                TryAltAttack(Core.Weapon.ESlotType.TOP_RIGHT);
            }
        }
    }
}
