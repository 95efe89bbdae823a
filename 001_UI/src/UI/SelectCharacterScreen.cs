/*
 * Drives the vehicle selection screen: it switches between the main, garage and customise pages,
 * builds a 3D preview of the chosen vehicle with a weapon in every slot, and starts play either
 * alone or through the server-side group. Start creates the shared colour material, reads the
 * saved vehicle id and builds the first preview, then waits for the in-app store before completing
 * pending purchases. The selected id lives in m_iSelectedVehicleId. Before the Lobby scene loads,
 * the id is written to PlayerPrefs key "selected" and to Lobby.SelectedVehicle. In a group,
 * readiness is toggled with group action requests, and the scene change comes from the server's
 * group-state event.
 */
using UnityEngine;
using Core;
using Core.Weapon;
using UINavigation;
using UnityEngine.UI;
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.Operations;
using System.Collections.Generic;
using MMO.Client.Unity.Reseption;
using System;
using System.Collections;


/// <summary>
/// Pages the garage screen can show; m_eState is set to the matching value whenever a page opens,
/// and stays eNON_INIT (0) until then.
/// </summary>
public enum EGarageScreenState
{
    eNON_INIT = 0,
    eMAIN,
    eARSENAL,
    eGARAGE,
    eCASTOMIZE
}

namespace UI
{

    public class SelectCharacterScreen : MonoBehaviour
    {

        public Text m_playerName;
        public Text m_levelName;
        public Transform m_optionsDlgPref;
        public Transform m_changeNameDlg;
        public BuyCoinsDlg m_buyGoldsDlgPref;

        public Social.SocialDlg m_social;
        public Transform m_header;
        public Transform m_mainPage;
        public Transform m_garagePage;
        public Transform m_castomizePage;
        public Transform m_tankPivot;

        public Transform m_socialDlg;
        public Transform m_rateUsDlg;

        /// <summary>
        /// Set when an options dialog is spawned and cleared by Update once that dialog object has
        /// been destroyed, so it tracks whether an options dialog currently exists.
        /// </summary>
        bool m_bShowOptions;
        Transform m_optionsDlg;
        Utils.IAP m_inapp;
        EGarageScreenState m_eState;
        LevelObjects.TankView m_currSelectedTankView;
        /// <summary>
        /// Created once in Start and assigned to every mesh renderer of the preview tank and its
        /// weapons, so changing its colours recolours the whole preview at once.
        /// </summary>
        Material m_colorizeMaterial;
        /// <summary>
        /// Id of the previewed vehicle: loaded in Start from PlayerPrefs, changed through
        /// SelectedVehicle, and used when returning to the main page and when starting a match.
        /// </summary>
        int m_iSelectedVehicleId;
        //--------------------------------------------------------------------------------------------
        public Material ColorizeMaterial { get { return m_colorizeMaterial; } }
        //--------------------------------------------------------------------------------------------
        public int SelectedVehicle
        {
            get { return m_iSelectedVehicleId; }
            set { m_iSelectedVehicleId = value; }
        }
        //--------------------------------------------------------------------------------------------
        public void ChangePreviewTank(int iId)
        {

            // Only one preview exists at a time: the previous tank object is destroyed before the
            // new one is spawned under m_tankPivot.
            if (m_currSelectedTankView != null)
            {
                Destroy(m_currSelectedTankView.gameObject);
            }
            SelectedVehicle = iId;


           
            m_currSelectedTankView = LevelObjects.Factory.Instance.InstanceTankView(iId, m_tankPivot);
            // Local scale is reset to one, so the preview takes its size from the pivot it is
            // parented to.
            m_currSelectedTankView.transform.localScale = Vector3.one;

            // Every mesh renderer gets the material created in Start, replacing whatever material
            // the prefab had.
            Renderer[] renderers = m_currSelectedTankView.GetComponentsInChildren<MeshRenderer>();
            foreach (Renderer rend in renderers)
            {
                rend.material = m_colorizeMaterial;
            }
            foreach (WeaponSlot weaponSlotView in m_currSelectedTankView.m_weaponSlots)
            {
                // The saved weapon index is looked up by the slot's type cast to int, so
                // m_mechSlots needs an entry for every slot type used on a tank.
                int iWeaponIndex = LocalStorage.Instance.m_mechSlots[(int)weaponSlotView.Type];
                // A negative index, or one missing from StaticDb, falls back to GetDefault. The
                // lookup asks for an alternate weapon when the slot is TOP_LEFT or TOP_RIGHT. For
                // example, a stored -1 on a TOP_LEFT slot yields the first Factory weapon whose
                // is_alt flag is true.
                if (!IsValid(iWeaponIndex))
                {
                    iWeaponIndex = GetDefault(weaponSlotView.m_type == ESlotType.TOP_LEFT || weaponSlotView.m_type == ESlotType.TOP_RIGHT);
                }
               
                // The weapon prefab is parented with worldPositionStays false and then zeroed, so
                // it sits exactly on the slot's transform.
                WeaponView weaponView = Instantiate(LevelObjects.Factory.Instance.m_weapons[iWeaponIndex].m_viewPref);
                weaponView.transform.SetParent(weaponSlotView.transform, false);
                weaponView.transform.localPosition = Vector3.zero;
                weaponView.transform.localRotation = Quaternion.identity;

                Renderer[] weaponRenderers = weaponView.GetComponentsInChildren<MeshRenderer>();
                foreach (Renderer rend in weaponRenderers)
                {
                    rend.material = m_colorizeMaterial;
                }
                
            }

        }

        /// <summary>
        /// A weapon index counts as valid when it is non-negative and StaticDb has a weapon entry
        /// under that key.
        /// </summary>
        bool IsValid(int id)
        {
            if (id < 0 || !StaticDb.Instance.weapon.ContainsKey(id)) return false;
            return true;
        }

        /// <summary>
        /// Scans Factory weapons in index order and skips null entries. It returns the first weapon
        /// whose StaticDb is_alt flag equals isSlotAlt, or 14 if none matches. The Factory index i
        /// is also used as the StaticDb key, so the code relies on both describing the same weapon.
        /// </summary>
        int GetDefault(bool isSlotAlt)
        {
            for (int i = 0; i < LevelObjects.Factory.Instance.m_weapons.Length; i++)
            {
                WeaponController weapController = LevelObjects.Factory.Instance.m_weapons[i];
                if (weapController == null) continue;

                StaticData.weapon weapDesc = StaticDb.Instance.weapon[i];

                bool isWeapAlt = weapDesc.is_alt.Value;
                // True when both flags are set or both are clear, meaning the weapon's kind
                // matches the slot's kind.
                if (isWeapAlt && isSlotAlt || !isWeapAlt && !isSlotAlt) return i;
            }
            return 14;
        }

        /// <summary>
        /// Returns to the main page, hides the side dialogs and rebuilds the preview from
        /// m_iSelectedVehicleId. A vehicle chosen through SelectedVehicle while another page was
        /// open therefore shows up here.
        /// </summary>
        public void OnPressBack()
        {
            m_rateUsDlg.gameObject.SetActive(false);
            m_socialDlg.gameObject.SetActive(false);
            m_mainPage.gameObject.SetActive(true);
            m_garagePage.gameObject.SetActive(false);
            m_castomizePage.gameObject.SetActive(false);

            m_eState = EGarageScreenState.eMAIN;

            ChangePreviewTank(m_iSelectedVehicleId);
        }

        /// <summary>
        /// The garage page is activated before GarageView.ShowVehicle is called on it.
        /// </summary>
        public void OnOpenGarageAndSelectVehicle(int id)
        {
            OnOpenGarage();
            UI.Garage.GarageView gw = m_garagePage.GetComponent<UI.Garage.GarageView>();
            gw.ShowVehicle(id);
           
        }

        public void OnOpenGarage()
        {
            m_rateUsDlg.gameObject.SetActive(false);
            m_socialDlg.gameObject.SetActive(false);
            
            m_mainPage.gameObject.SetActive(false);
            m_garagePage.gameObject.SetActive(true);
            m_castomizePage.gameObject.SetActive(false);

            m_eState = EGarageScreenState.eGARAGE;
        }

        public void OnOpenCastomize()
        {
            m_mainPage.gameObject.SetActive(false);
            m_garagePage.gameObject.SetActive(false);
            m_castomizePage.gameObject.SetActive(true);
         
            m_eState = EGarageScreenState.eCASTOMIZE;
        }


        public void OnPressOpenFb()
        {
            m_socialDlg.gameObject.SetActive(true);
        }

        public void OnOpenChangeNameDlg()
        {
            m_changeNameDlg.gameObject.SetActive(true);
        }
        
        public void OnCloseChangeNameDlg()
        {
            m_changeNameDlg.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each call instantiates a new options dialog as a child of this screen; Update clears
        /// m_bShowOptions once that dialog is destroyed.
        /// </summary>
        public void OnShowOptionsDlg()
        {
            m_optionsDlg = Instantiate(m_optionsDlgPref);
            m_optionsDlg.SetParent(transform, false);
            m_bShowOptions = true;
        }
        
        public void OnPressShowSocialBtn()
        {
            m_social.gameObject.SetActive(!m_social.gameObject.activeInHierarchy);
        }

        public void OnPressBackSocialBtn()
        {
            m_header.gameObject.SetActive(true);
            m_social.gameObject.SetActive(false);
        }
		
		/// <summary>
		/// Only acts inside a group, where it flips the local player's ready state. The member
		/// whose accountId matches ours sends START_NOT_READ if already ready and START_READ
		/// otherwise. Null slots and other members are skipped.
		/// </summary>
		public void OnPressStartReady()
        {
            if (Reseption.RcClient.Instance.Rc.Group != null)
            {
                Lobby.SelectedVehicle = SelectedVehicle;
                foreach (var member in Reseption.RcClient.Instance.Rc.Group.Members)
                {
                    if (member == null)
                    {
                        continue;
                    }
                    if (member.accountId != Reseption.RcClient.Instance.Rc.AccountId)
                    {
                        continue;
                    }
                    if(member.ready)
                        Cl2Rc_GroupAction.SendRequest(Reseption.RcClient.Instance.Rc, EGroupAction.START_NOT_READ, null);
                    else
                        Cl2Rc_GroupAction.SendRequest(Reseption.RcClient.Instance.Rc, EGroupAction.START_READ, null);
                }

                // The chosen vehicle is persisted, so the next Start restores it.
                PlayerPrefs.SetInt("selected", SelectedVehicle);
                PlayerPrefs.Save();
            }
		}
		
		
		/// <summary>
		/// Subscribed in Start. When the server reports the group as LOADING, this client loads the
		/// Lobby scene; in a group, OnPressStartDeathmatch relies on this instead of loading the
		/// scene itself.
		/// </summary>
		public void OnChangeGroupState(MMO.Common.NetData.Rc2Cl_ChangeGroupState data)
        {
			if(data.m_state == (int)Group.State.LOADING)
			{
				Application.LoadLevel("Lobby");
			}
		}
        public void OnPressStartBtn()
        {
            OnPressStartDeathmatch();
        }
     
        /// <summary>
        /// Alone, the vehicle is saved and the Lobby loads directly. In a group, only the member at
        /// Members[0] is treated as leader and can start, and only when at least one non-null
        /// member is ready. The START request is sent and the scene change waits for
        /// OnChangeGroupState.
        /// </summary>
        public void OnPressStartDeathmatch()
        {
            Lobby.SelectedVehicle = SelectedVehicle;
            if (Reseption.RcClient.Instance.Rc.Group == null)
            {
                PlayerPrefs.SetInt("selected", SelectedVehicle);
                PlayerPrefs.Save();
                Application.LoadLevel("Lobby");
            }
            else
            {
                bool bIsLeader = false;
                var members = Reseption.RcClient.Instance.Rc.Group.Members;
                if (members[0].accountId == Reseption.RcClient.Instance.Rc.AccountId) 
                {
                    bIsLeader = true;
                }

                if (!bIsLeader)
                {
                    return;
                }
                bool hasReady = false;
                foreach (var member in members)
                {
                    if (member == null)
                    {
                        continue;
                    }
                    if (member.ready) hasReady = true;
                }
                if (hasReady)
                {
                    Cl2Rc_GroupAction.SendRequest(Reseption.RcClient.Instance.Rc, EGroupAction.START, null);
                }
            }
            
            
        }
        
        public void OnPressShowAchievements()
        {
            if (!UM_GameServiceManager.Instance.IsConnected)
            {
                UM_GameServiceManager.Instance.Connect();
            }

            UM_GameServiceManager.Instance.ShowAchievementsUI();
        }

        public void OnChangePlayerName()
        {
            m_playerName.text = Game.Instance.LocalizeString(Rc.Instance.UserName);
        }

        public void OnPressShowBuyGoldsDlg()
        {
            BuyCoinsDlg dlg = Instantiate(m_buyGoldsDlgPref);
            dlg.transform.SetParent(transform, false);
        }

      

        /// <summary>
        /// Runs once as a coroutine. The colour material must exist before ChangePreviewTank
        /// assigns it, and the selected id must be read before the preview is built.
        /// </summary>
        IEnumerator Start()
        {
            if (!Utils.IAP.Instance.Inited)
            {
                Utils.IAP.Instance.Init();
            }

            // Custom colours from LocalStorage apply only to VIP players; everyone else gets the
            // LocalStorage defaults.
            m_colorizeMaterial = new Material(Shader.Find("VC_Standard_Spec"));
            if (Rc.Instance.IsVip)
            {
                m_colorizeMaterial.SetColor("_FirstColor", LocalStorage.Instance.m_primaryColor);
                m_colorizeMaterial.SetColor("_SecondColor", LocalStorage.Instance.m_secondaryColor);
            }
            else
            {
                m_colorizeMaterial.SetColor("_FirstColor", LocalStorage.DEF_PRIMARY);
                m_colorizeMaterial.SetColor("_SecondColor", LocalStorage.DEF_SECONDARY);
            }

            // Group-state events reach OnChangeGroupState until OnDestroy unsubscribes. Entering
            // the screen while in a group resets this player's ready flag with START_NOT_READ.
            Reseption.RcClient.Instance.Rc.OnChangeGroupState += OnChangeGroupState;
            if (Reseption.RcClient.Instance.Rc.Group != null)
            {
                Cl2Rc_GroupAction.SendRequest(Reseption.RcClient.Instance.Rc, EGroupAction.START_NOT_READ, null);
            }



            System.GC.Collect();
            Application.targetFrameRate = 50;

            // The saved choice wins; Rc.Instance.SelectedVechicleId is used only when no
            // "selected" key exists.
            m_iSelectedVehicleId = PlayerPrefs.GetInt("selected",Rc.Instance.SelectedVechicleId);
            
            
            ChangePreviewTank(m_iSelectedVehicleId);


            m_playerName.text = Game.Instance.LocalizeString(Rc.Instance.UserName);


            LevelObjects.Factory.Instance.Cleanup();
            System.GC.Collect();
            Fabric.Answers.Answers.LogLogin("guid", true);
            m_inapp = Utils.IAP.Instance;
            // Polls every 0.1 s until the store reports it is initialised, then completes pending
            // purchases. The rate-us logic below runs only after that.
            while (true)
            {

                if (!m_inapp.IsInitialized())
                {
                    yield return new WaitForSeconds(0.1f);
                }
                else
                {
                    m_inapp.CompliteAllPurchase();
                    break;
                }
            }

            // Visit counter: stored values 0 to 6 just increment. A stored 7 shows the dialog and
            // resets the counter to -100, which the increment makes -99. The dialog therefore
            // first appears on the eighth visit, then again after 106 visits without it.
            int rateusCount = PlayerPrefs.GetInt("rateus", 0);
            if (rateusCount > 6)
            {
                m_rateUsDlg.gameObject.SetActive(true);
                rateusCount = -100;
            }

            rateusCount++;
            PlayerPrefs.SetInt("rateus", rateusCount);
            PlayerPrefs.Save();
        }

        private void OnDestroy()
        {
			Reseption.RcClient.Instance.Rc.OnChangeGroupState -= OnChangeGroupState;
        }

        /// <summary>
        /// Checked every frame: a dropped server connection sends the player back to the Start
        /// scene.
        /// </summary>
        void Update()
        {
            if (Reseption.RcClient.Instance.Rc.ConnectState == ERcConnectState.DISCONNECT)
            {
                Application.LoadLevel("Start");
            }

            if (m_bShowOptions && m_optionsDlg == null)
            {
                m_bShowOptions = false;
            }
        }
    }
}
