/*
 * Sale screen for one vehicle offer taken from the connection's SalesInfo. Start takes the offer,
 * clears it on the source, and shows the vehicle with its price from the static database. Buying
 * opens a buy-money dialog when the player's money is below that price. Otherwise it sends a
 * purchase carrying the offer token and reloads the select-character scene once the answer comes,
 * whatever it is.
 */
using GarageCore;
using LevelObjects;
using MenuCore;
using SharedEntities;
using StaticData;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace UI
{
    public class SaleRoomScreen : MonoBehaviour
    {
        public Transform m_tankPivot;
        public Text m_price;
        public Transform m_buyMoneyDlgPref;

        MMO.Client.Unity.Reseption.SalesInfo m_saleInfo;

        TankView m_view;

        public void OnPressExit()
        {
            Application.LoadLevel("SelectCharacter");
        }

        public void OnPressBuy()
        {
            // Price and money are compared directly, so an equal amount allows the purchase.
            if (StaticDb.Instance.vehicle[m_saleInfo.vehicleId].price.Value > Reseption.RcClient.Instance.Rc.Money)
            {
                // The money dialog is parented with worldPositionStays false, so it keeps its
                // prefab layout under this screen.
                Transform trfm = Instantiate(m_buyMoneyDlgPref);
                trfm.SetParent(this.transform, false);
                return;
            }

            Reseption.RcClient.Instance.Rc.TryBuyVehicle(m_saleInfo.vehicleId, string.Empty, string.Empty, m_saleInfo.token,
            delegate(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
            {
                MMO.Client.Unity.Operations.TryBuyVehicle.Handler op = handler as MMO.Client.Unity.Operations.TryBuyVehicle.Handler;
                if (op.Response.m_bSuccess)
                {
                }
                // The scene is reloaded on success and failure alike; the success branch does
                // nothing of its own.
                Application.LoadLevel("SelectCharacter");
            }
            );
        }

        void OnDestroy()
        {

        }

        void Start()
        {
            m_saleInfo = MMO.Client.Unity.Reseption.Rc.Instance.SalesInfo;
            // Clearing the offer means a later visit to this screen finds none and falls back to
            // the values below.
            MMO.Client.Unity.Reseption.Rc.Instance.SalesInfo = null;
            // Debug
            if (null == m_saleInfo)
            {
                // With no offer, a fixed vehicle id and an empty token are used.
                m_saleInfo = new MMO.Client.Unity.Reseption.SalesInfo();
                m_saleInfo.token = string.Empty;
                m_saleInfo.vehicleId = 42;
            }

            m_view = Factory.Instance.InstanceTankView(m_saleInfo.vehicleId, m_tankPivot);
            m_view.EnableParticles(false);

            m_price.text = StaticDb.Instance.vehicle[m_saleInfo.vehicleId].price.Value.ToString();
        }
    }
}
