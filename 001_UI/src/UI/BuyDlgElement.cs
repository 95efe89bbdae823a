/*
 * Shows the store price of one product id and starts that product's purchase when pressed. If the
 * IAP service is not yet initialized, the price is filled in later by the init-complete callback,
 * or replaced with an error text when initialization reports failure.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class BuyDlgElement : MonoBehaviour
    {
        public string storeId;
        public Text   price;

        void Start()
        {
            if (Utils.IAP.Instance.IsInitialized())
            {
                price.text = Utils.IAP.Instance.GetPrice(storeId);
            }
            else
            {

                Utils.IAP.Instance.onInitComplite += delegate(bool isok)
                {
                    if (isok)
                    {
                        price.text = Utils.IAP.Instance.GetPrice(storeId);

                    } else price.text = "Price load error";
                };
            }
        }

        public void OnPressBuy()
        {
            Utils.IAP.Instance.TryBuy(storeId);
        }
    }
}
