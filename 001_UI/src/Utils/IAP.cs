using System;
using System.Collections.Generic;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Utils
{
    /// <summary>
    /// In-app purchases through the store. A paid purchase is confirmed with the reception server,
    /// which credits the account, and only then completed with the store; onOperationComplete
    /// gets the server's answer, or null when the store did not take the payment.
    /// </summary>
    public class IAP : IStoreListener
    {
        private static IAP s_instance;

        private static readonly string[] s_arProducts = { "gold_small", "gold_medium", "gold_large", "starter_pack" };

        public string STARTER_PACK = "starter_pack";

        private IStoreController m_controller;
        private bool m_bAnswered;
        /// <summary>
        /// Paid purchases the reception server has not confirmed yet.
        /// </summary>
        private List<Product> m_arPending = new List<Product>();

        public event Action<bool> onInitComplite;
        public event Action<IOperationHandler> onOperationComplete;

        public static IAP Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new IAP();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Init was called; the store may not have answered yet (see IsInitialized).
        /// </summary>
        public bool Inited { get; private set; }

        public void Init()
        {
            Inited = true;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var strId in s_arProducts)
            {
                builder.AddProduct(strId, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// The store has answered Init, with its products or with a failure.
        /// </summary>
        public bool IsInitialized()
        {
            return m_bAnswered;
        }

        /// <summary>
        /// The store's price text; empty when the store has no such product or gave none.
        /// </summary>
        public string GetPrice(string storeId)
        {
            if (m_controller == null)
            {
                return string.Empty;
            }
            Product product = m_controller.products.WithID(storeId);
            return product == null ? string.Empty : product.metadata.localizedPriceString;
        }

        public void TryBuy(string storeId)
        {
            if (m_controller == null)
            {
                Debug.LogError("IAP: store not initialized, can't buy " + storeId);
                RaiseComplete(null);
                return;
            }
            m_controller.InitiatePurchase(storeId);
        }

        /// <summary>
        /// Sends the paid purchases still unconfirmed to the reception server again.
        /// </summary>
        public void CompliteAllPurchase()
        {
            foreach (var product in m_arPending.ToArray())
            {
                ConfirmPurchase(product);
            }
        }

        void ConfirmPurchase(Product product)
        {
            MMO.Client.Unity.Operations.Cl2Rc_ConfirmPurchase.SendRequest(Rc.Instance, product.definition.id, product.receipt, delegate(IOperationHandler handler, EOpRet ret)
            {
                // A purchase the server refused or did not get stays pending for the next try.
                if (ret == EOpRet.SUCCESS && m_arPending.Remove(product))
                {
                    m_controller.ConfirmPendingPurchase(product);
                }
                RaiseComplete(handler);
            });
        }

        void RaiseComplete(IOperationHandler handler)
        {
            if (onOperationComplete != null)
            {
                onOperationComplete(handler);
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_controller = controller;
            m_bAnswered = true;
            if (onInitComplite != null)
            {
                onInitComplite(true);
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("IAP: store init failed: " + error);
            m_bAnswered = true;
            if (onInitComplite != null)
            {
                onInitComplite(false);
            }
        }

        /// <summary>
        /// The store took the payment: the purchase stays pending with the store until the
        /// reception server has credited it.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            m_arPending.Add(e.purchasedProduct);
            ConfirmPurchase(e.purchasedProduct);
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("IAP: purchase failed: " + reason);
            RaiseComplete(null);
        }
    }
}
