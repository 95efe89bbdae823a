/*
 * Runs the mech setup screen: a preview of the chosen mech with its weapon slots, a weapon picker
 * opened per slot, and a spawn button. Start creates a shared colorize material and selects the
 * default or stored mech. SelectMech replaces the preview, re-initializes every WeaponSlot under
 * m_slotRoot and applies the material. Opening a slot plays the slot and mech animations one way
 * and shows SelectSlotWeapon, and closing plays them back. Spawning sends the vehicle, each slot's
 * weapon and a spawn request to the game server in that order.
 */
using Core;
using LevelObjects;
using MMO.Client.Unity.Operations;
using MMO.Common.Operations;
using UnityEngine;
using UnityEngine.UI;
using Evt = MMO.Common.Events;
using FrameUi = UI;
using MMO.Client.Unity.Reseption;
using Utils.UiAnim;

namespace UI.MechSetup
{
    public class SetupWeapons : MonoBehaviour
    {
        public AnimFade m_slotRoot;
        public SelectSlotWeapon m_selectWeapon;
        public Transform m_pivot;
        public Camera m_renderCamera;
        public Transform m_buttonsPanel;
        public AnimPos m_mechView;

        /// <summary>
        /// Refreshed by SelectMech; OnPressSpawn reads each slot's weapon id from it.
        /// </summary>
        private WeaponSlot[] m_slots;
        
        private TankView m_mech;
        public TankView Mech { get { return m_mech; }}
        
        private int m_currMechId;
        public int CurrMechId { get { return m_currMechId; } set { m_currMechId = value; } }

        private Material m_colorizeMaterial;
        public Material MechMaterial { get { return m_colorizeMaterial; }}

        public void OnPressChangeSlot(WeaponSlot slot)
        {
            // Ignored while the picker is already open.
            if (m_selectWeapon.gameObject.activeInHierarchy)
            {
                return;
            }
            
            m_slotRoot.m_reverse = true;
            m_slotRoot.Play();
            m_mechView.m_reverse = false;
            m_mechView.Play();
            m_buttonsPanel.gameObject.SetActive(false);
            m_selectWeapon.gameObject.SetActive(true);
            m_selectWeapon.BeginChangeSlot(slot);
        }

        public void OnCloseChangeSlotDlg()
        {
            m_mechView.m_reverse = true;
            m_mechView.Play();
            m_slotRoot.m_reverse = false;
            m_slotRoot.Play();
            m_buttonsPanel.gameObject.SetActive(true);
        }


        public void OnPressSpawn()
        {
            // The colors sent are the stored ones, not the pickers' unsaved values.
            Cl2Sv_TryChangeVehicle.SendRequest(Core.Game.Instance.NetGame, CurrMechId, LocalStorage.Instance.m_primaryColor, LocalStorage.Instance.m_secondaryColor);
            foreach (WeaponSlot sl in m_slots)
            {
                Cl2Sv_EquipWeapon.SendRequest(Core.Game.Instance.NetGame, sl.WeaponDbId, (int)sl.m_slotType);                
            }
            
            // The screen hides only when the server answers SUCCESS; other codes leave it open.
            MMO.Client.Unity.Operations.Cl2Sv_TrySpawn.SendRequest(Game.Instance.NetGame, (handler, retCode) => {
                if (retCode == MMO.Common.EOpRet.SUCCESS)
                {
                    this.gameObject.SetActive(false);
                }
            });
            
            // One analytics event per slot, naming the equipped weapon.
            foreach (WeaponSlot sl in m_slots)
            {                
                string strName = StaticDb.Instance.weapon[sl.WeaponDbId].name.Value;
                Fabric.Answers.Answers.LogCustom("UseWeapon", new System.Collections.Generic.Dictionary<string, object>
                {
                    {"name", strName}
                });
            }
        }
        
        public void SelectMech(int id)
        {
            CurrMechId = id;
            // Only one preview mech exists at a time; the old one is destroyed first.
            if (m_mech != null)
            {
                Destroy(m_mech.gameObject);
                m_mech = null;             
            }
            
            m_mech = Instantiate(Factory.Instance.m_tanks[id]);
            m_mech.transform.SetParent(m_pivot, false);
            m_mech.transform.localPosition = Vector3.zero;
            m_mech.transform.localRotation = Quaternion.identity;
            
            // Slots are looked up again after each swap and told this screen is their owner.
            m_slots = m_slotRoot.gameObject.GetComponentsInChildren<WeaponSlot>();
            foreach (WeaponSlot sl in m_slots)
            {
                sl.Init(this);
            }

            UpdateMechColors();
            // The chosen mech is saved at once, whatever the account type.
            LocalStorage.Instance.m_selectedMech = id;
            LocalStorage.Instance.Save();
        }
        
        
        // колоризация
        public void UpdateMechColors()
        {
            // Every mesh renderer of the preview shares m_colorizeMaterial, so setting its colors
            // recolors the whole mech.
            Renderer[] arRenderers = Mech.GetComponentsInChildren<MeshRenderer>();
            foreach (Renderer r in arRenderers)
            {
                r.material = m_colorizeMaterial;
            }
        }
        
        void Start()
        {
            // The material must exist before SelectMech runs, as UpdateMechColors assigns it.
            m_colorizeMaterial = new Material(Shader.Find("VC_Standard_Spec"));
            
            // Non-VIP accounts always start with the default colors and vehicle; VIP accounts use
            // the stored ones.
            if (!Rc.Instance.IsVip)
            {
                m_colorizeMaterial.SetColor("_FirstColor", LocalStorage.DEF_PRIMARY);
                m_colorizeMaterial.SetColor("_SecondColor", LocalStorage.DEF_SECONDARY);
                SelectMech(LocalStorage.DEF_VEHICLE);
            }
            else
            {
                m_colorizeMaterial.SetColor("_FirstColor", LocalStorage.Instance.m_primaryColor);
                m_colorizeMaterial.SetColor("_SecondColor", LocalStorage.Instance.m_secondaryColor);
                SelectMech(LocalStorage.Instance.m_selectedMech);
            }

            m_selectWeapon.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // The render camera is moved to the scene root with unit scale at the origin.
            m_renderCamera.transform.parent = null;
            m_renderCamera.transform.localScale = Vector3.one;
            m_renderCamera.transform.position = Vector3.zero;
            m_renderCamera.gameObject.SetActive(true);            
        }
        
        private void OnDisable()
        {
            m_renderCamera.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Having been unparented in OnEnable, the camera is no longer destroyed with this
            // object, so it is destroyed here.
            Destroy(m_renderCamera.gameObject);
        }
    }
}
