/*
 * Edits a mech's appearance inside the selection screen: two color pickers and next/previous
 * buttons that change the previewed vehicle on m_owner. Colors are loaded from local storage on
 * enable and pushed into the owner's preview material every frame. Save writes the vehicle and
 * colors to storage only for VIP accounts, otherwise it opens the gold purchase dialog; Cancel
 * restores the stored or default colors and the vehicle shown on enable.
 */
using Core;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.Reseption;
using UnityEngine;

namespace UI.MechSetup
{
    public class Customize : MonoBehaviour
    {
        public ChangeColor m_primaryColor;
        public ChangeColor m_secondaryColor;

        public SelectCharacterScreen m_owner;

        /// <summary>
        /// Vehicle selected when the panel opened, restored by OnPressCancel.
        /// </summary>
        private int m_startVehicelId;

        public void OnEnable()
        {
            m_primaryColor.CurrColor   = LocalStorage.Instance.m_primaryColor;
            m_secondaryColor.CurrColor = LocalStorage.Instance.m_secondaryColor;
            m_startVehicelId = m_owner.SelectedVehicle;
        }

        /// <summary>
        /// add counts the hidden vehicles skipped so far, and each hidden one retries with add + 1.
        /// With 4 vehicles and vehicle 3 selected, id 4 wraps to 0; if 0 is hidden, the retry gives
        /// 5, wrapped to 1.
        /// </summary>
        public void OnPressNextMech(int add = 0)
        {  
            int id = m_owner.SelectedVehicle + 1 + add;
            if (id >= Factory.Instance.m_tanks.Length)
            {
                id = id - Factory.Instance.m_tanks.Length;
            }

            if (StaticDb.Instance.vehicle[id].show_in_game.Value == 0)
            {
                OnPressNextMech(add + 1);
                return;
            }
            m_owner.ChangePreviewTank(id);
        }
        public void OnPressPrevMech(int add = 0)
        {
            // add goes negative on each retry; from vehicle 0 with 4 vehicles, id -1 wraps to 3.
            int id = m_owner.SelectedVehicle - 1 + add;
            if (id < 0)
            {
                id = Factory.Instance.m_tanks.Length + id;
            }
            
            if (StaticDb.Instance.vehicle[id].show_in_game.Value == 0)
            {
                OnPressPrevMech(add - 1);
                return;
            }
            
            m_owner.ChangePreviewTank(id);
        }
        
        void Update()
        {
            m_owner.ColorizeMaterial.SetColor("_FirstColor", m_primaryColor.CurrColor);
            m_owner.ColorizeMaterial.SetColor("_SecondColor", m_secondaryColor.CurrColor);
        }
        
        public void OnPressCancel()
        {
            if (Rc.Instance.IsVip)
            {
                m_owner.ColorizeMaterial.SetColor("_FirstColor", LocalStorage.Instance.m_primaryColor);
                m_owner.ColorizeMaterial.SetColor("_SecondColor", LocalStorage.Instance.m_secondaryColor);    
            }
            else
            {
                m_owner.ColorizeMaterial.SetColor("_FirstColor", LocalStorage.DEF_PRIMARY);
                m_owner.ColorizeMaterial.SetColor("_SecondColor", LocalStorage.DEF_SECONDARY);
            }
            m_owner.ChangePreviewTank(m_startVehicelId);
            m_owner.OnPressBack();
        }

        public void OnPressSave()
        {
            if (Rc.Instance.IsVip)
            {
                LocalStorage.Instance.m_selectedMech = m_owner.SelectedVehicle;
                LocalStorage.Instance.m_primaryColor = m_primaryColor.CurrColor;
                LocalStorage.Instance.m_secondaryColor = m_secondaryColor.CurrColor;
                LocalStorage.Instance.Save();
                m_owner.OnPressBack();    
            }
            else
            {
                m_owner.OnPressShowBuyGoldsDlg();
            }
            
        }
    }
}
